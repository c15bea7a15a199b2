/*
 * Declares MediaSetGraphicsMode, which sets a media handler's drawing mode; the RgbColor goes to
 * the native call by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime
{
    public class MediaHandlers
    {
        // Public Method(s)
        [DllImport("QTMLClient.dll", EntryPoint = "MediaSetGraphicsMode")]
        public static extern ComponentResult MediaSetGraphicsMode(
            IntPtr handler,
            [MarshalAs(UnmanagedType.I4)] int mode,
            ref RgbColor color);

    }
}
