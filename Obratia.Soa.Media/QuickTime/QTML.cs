/*
 * Wraps QuickTime for Windows startup and shutdown plus a few platform bridge calls. Initialize
 * has to succeed before other QuickTime calls, and Terminate undoes it; SCComponent pairs them in
 * its constructor and Dispose. Ports come from CreatePortAssociation on a native window and go
 * back through DestroyPortAssociation.
 */
using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime
{
    public class QTML
    {
        // Enumerator(s)
        [Flags]
        public enum Options : int
        {
            Default = 0x0000,
            NoSound = 0x0001,
            UseGDI = 0x0002,
            DisableDirectSound = 0x0004,
            UseExclusiveFullScreenMode = 0x0008,
            DisableDDClippers = 0x0010,
            EnableDoubleBufferedSurface = 0x0040
        }

        // Public Method(s)
        [DllImport("QTMLClient.dll", EntryPoint = "InitializeQTML")]
        public static extern OSErr Initialize(Options options);

        [DllImport("QTMLClient.dll", EntryPoint = "TerminateQTML")]
        public static extern void Terminate();

        [DllImport("QTMLClient.dll", EntryPoint = "CreatePortAssociation")]
        public static extern IntPtr CreatePortAssociation(IntPtr window, IntPtr storage, int flags);

        [DllImport("QTMLClient.dll", EntryPoint = "NativeEventToMacEvent")]
        public static extern void NativeEventToMacEvent(ref Msg message, ref EventRecord record);

        [DllImport("QTMLClient.dll", EntryPoint = "DestroyPortAssociation")]
        public static extern void DestroyPortAssociation(IntPtr port);

        /// <summary>
        /// response holds the selector's value only when the returned OSErr is noErr.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "Gestalt")]
        public static extern OSErr Gestalt(GestaltSelector selector, out int response);
    }
}
