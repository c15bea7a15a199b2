using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Interop
{
    /// <summary>
    /// Gdi32 declarations.
    /// </summary>
    public static class Gdi32
    {
        /// <summary>
        /// Frees a GDI object, such as a bitmap handle from Bitmap.GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
