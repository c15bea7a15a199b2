/*
 * Exposes the CoreFoundation allocator, string-creation and release calls that QTMLClient.dll
 * exports, so managed code can create CFString references and free them.
 */
using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime
{
    public class CoreFoundation
    {
        #region Public Method(s)
        [DllImport("QTMLClient.dll", EntryPoint = "CFRelease")]
        public static extern void CFRelease(IntPtr reference);

        [DllImport("QTMLClient.dll", EntryPoint = "CFAllocatorGetDefault")]
        public static extern IntPtr CFAllocatorGetDefault();

        /// <summary>
        /// The managed string is marshalled as a null-terminated ANSI buffer, and the caller owns
        /// the returned reference and must pass it to CFRelease.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "CFStringCreateWithCString")]
        public static extern IntPtr CFStringCreateWithCString(IntPtr allocator, [MarshalAs(UnmanagedType.LPStr)] string value, CFStringEncoding encoding);
        #endregion
    }
}
