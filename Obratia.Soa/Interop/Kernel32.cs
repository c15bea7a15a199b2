/*
 * P/Invoke declarations for kernel32 calls that keep the system or display awake, pin a thread to
 * chosen processors, open files and set a file's valid data length.
 */
namespace Obratia.Soa.Interop
{
    using System;
    using System.IO;
    using System.Security;
    using System.Runtime.InteropServices;

    public static class Kernel32
    {
        [DllImport("kernel32.dll")]
        public static extern ExecutionState SetThreadExecutionState(ExecutionState state);

        [DllImport("kernel32.dll")]
        public static extern UIntPtr SetThreadAffinityMask(IntPtr thread, UIntPtr mask);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentThread();

        /// <summary>
        /// SetLastError = true keeps the Win32 error so that Marshal.GetLastWin32Error can read it
        /// after these calls fail.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateFile(string path, FileAccess access, FileShare share, IntPtr security, FileMode mode, int attributes, IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetFileValidData(IntPtr handle, long length);
    }
}
