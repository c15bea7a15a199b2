/*
 * Declares SizeWindow from QTMLClient.dll. Width and height are 16-bit shorts, so sizes above
 * 32767 cannot be passed.
 */
using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime
{
    public class MacWindows
    {
        // Methods
        [DllImport("QTMLClient.dll", EntryPoint = "SizeWindow")]
        public static extern void SizeWindow(IntPtr window, short width, short height, byte update);

    }
}
