/*
 * Declares three user32.dll entry points and the sequential-layout structs they fill. Together
 * they let managed code get a window's device context, its window and client rectangles, and the
 * cursor position.
 */
namespace Obratia.Soa.Application.Interop
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// User32 declarations for screenshots and the cursor position (Windows only).
    /// </summary>
    public static class User32
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        /// <summary>
        /// SetLastError = true keeps the Win32 error code, so after a false return
        /// Marshal.GetLastWin32Error can report why.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowInfo(IntPtr hWnd, out WINDOWINFO pwi);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Right and bottom are edges, not width and height, so width is right minus left.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWINFO
    {
        public uint cbSize;
        public RECT rcWindow;
        public RECT rcClient;
        public uint dwStyle;
        public uint dwExStyle;
        public uint dwWindowStatus;
        public uint cxWindowBorders;
        public uint cyWindowBorders;
        public ushort atomWindowType;
        public ushort wCreatorVersion;
    }
}
