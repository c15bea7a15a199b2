internal partial class Module1 {
    /// <summary>
    /// The msvcrt imports below use the Cdecl calling convention, and SetLastError keeps the Win32
    /// error code readable after each call.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("msvcrt.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* arg0);

    /// <summary>
    /// The @ prefix lets this import use new, a C# keyword, as its name; arg0 is the byte count.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("msvcrt.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint arg0);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe IppStatus ippiYCbCr420ToBGR_709HDTV_8u_P3C4R(byte** arg0, int* arg1, byte* arg2, int arg3, IppiSize arg4, byte arg5);

    /// <summary>
    /// MapViewOfFile maps a view of the section handle in arg0 into this process; arg2 and arg3
    /// form the starting offset and arg4 is the byte count.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* MapViewOfFile(void* arg0, uint arg1, uint arg2, uint arg3, uint arg4);

    /// <summary>
    /// For CreateFileMappingW, arg3 and arg4 are the high and low halves of the section size, and a
    /// null arg5 gives an unnamed section.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CreateFileMappingW(void* arg0, _SECURITY_ATTRIBUTES* arg1, uint arg2, uint arg3, uint arg4, char* arg5);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe IppStatus ippiDCT8x8InvLSClip_16s8u_C1R(short* arg0, byte* arg1, int arg2, short arg3, byte arg4, byte arg5);

    /// <summary>
    /// memset fills arg2 bytes at arg0 with the low byte of arg1 and returns arg0.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("msvcrt.dll", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* memset(void* arg0, int arg1, uint arg2);

    /// <summary>
    /// Zeroes the two 32-bit fields of the decoder state: offset 0 holds the destination pixel
    /// pointer and offset 4 the section handle, both read back by the methods below.
    /// </summary>
    internal static unsafe Obratia.Soa.Codecs.CNativeDecoderImpl* ConstructDecoderImpl(Obratia.Soa.Codecs.CNativeDecoderImpl* t)
    {
      *(int*) t = 0;
      *(int*) ((nint) t + 4) = 0;
      return t;
    }

    /// <summary>
    /// Stores a caller-owned output pointer at offset 0 and leaves the handle at offset 4
    /// untouched, so that field stays zero or keeps an earlier section.
    /// </summary>
    internal static unsafe void SetDestination(Obratia.Soa.Codecs.CNativeDecoderImpl* t, byte* pRGBOutputBuffer) => *(int*) t = (int) pRGBOutputBuffer;

    /// <summary>
    /// Passing -1 as the file handle backs the section with the paging file; the new handle goes to
    /// offset 4, and the mapped view of the whole section becomes the pixel pointer at offset 0.
    /// </summary>
    internal static unsafe void SetDestination(Obratia.Soa.Codecs.CNativeDecoderImpl* t, int width, int height, int stride)
    {
      // Example: height 67 and stride 240 give 67 * 240 * 4 = 64320 bytes, at four bytes per Bgr32
      // pixel.
      int size = height * stride * sizeof (int);
      *(int*) ((nint) t + 4) = (int) Module1.CreateFileMappingW((void*) -1, (_SECURITY_ATTRIBUTES*) null, 4U, 0U, (uint) size, (char*) null);
      *(int*) t = (int) Module1.MapViewOfFile((void*) *(int*) ((nint) t + 4), 983071U, 0U, 0U, (uint) size);
    }

    /// <summary>
    /// The DnxHD decoder is cast to the shared decoder state, so its first eight bytes must hold
    /// the same two fields; the same pointer is returned.
    /// </summary>
    internal static unsafe Obratia.Soa.Codecs.DnxHD.CNativeDnxHDDecoder* ConstructDnxHDDecoder(Obratia.Soa.Codecs.DnxHD.CNativeDnxHDDecoder* t)
    {
      Module1.ConstructDecoderImpl((Obratia.Soa.Codecs.CNativeDecoderImpl*) t);
      return t;
    }

    /// <summary>
    /// Offset 0 holds the source pointer, offset 4 a 32-bit bit window and offset 8 starts at 32;
    /// pSource must stay valid while the stream is read.
    /// </summary>
    internal static unsafe Obratia.Soa.Codecs.CBitStream* ConstructBitStream(Obratia.Soa.Codecs.CBitStream* t, byte* pSource)
    {
      *(int*) t = (int) pSource;
      *(int*) ((nint) t + 4) = 0;
      *(int*) ((nint) t + 8) = 32;
      *(int*) t = (int) pSource;
      // ec runs with zero only after all three fields are set.
      Module1.ec(t, 0);
      return t;
    }

    /// <summary>
    /// Subtraction binds tighter than the shift, so the window moves right by 32 - bitCount: a
    /// window of 0xB0000000 with bitCount 4 yields 0xB. C# masks a uint shift count to five bits,
    /// so bitCount 0 returns the whole window, not zero.
    /// </summary>
    internal static unsafe uint PeekBits(Obratia.Soa.Codecs.CBitStream* t, int bitCount) => (uint) *(int*) ((nint) t + 4) >> 32 - bitCount;

    internal static unsafe uint GetBits(Obratia.Soa.Codecs.CBitStream* t, int bitCount)
    {
      // The value comes from the window as it stood on entry, before ec is called with bitCount.
      uint bits = (uint) *(int*) ((nint) t + 4) >> 32 - bitCount;
      Module1.ec(t, bitCount);
      return bits;
    }
}

namespace Obratia.Soa.Codecs.DnxHD {
    public class NativeDnxHDDecoder : Obratia.Soa.Codecs.DnxHD.DnxHDDecoder, Obratia.Soa.Codecs.NativeDecoder {
        /// <summary>
        /// Native state read through the shared decoder layout, with the destination pointer at
        /// offset 0 and the section handle at offset 4.
        /// </summary>
        private unsafe Obratia.Soa.Codecs.DnxHD.CNativeDnxHDDecoder* m_pNativeDecoder;

        public virtual unsafe void SetDestination(int width, int height, int stride)
        {
          // The section is sized from fixed values, 240 by 67, with the width also passed as the
          // stride; the width, height and stride arguments are not read.
          int imageWidth = 240;
          int imageHeight = 67;
          Module1.SetDestination((Obratia.Soa.Codecs.CNativeDecoderImpl*) this.m_pNativeDecoder, imageWidth, imageHeight, imageWidth);
        }

        /// <summary>
        /// Only replaces the destination pointer and creates no section, so GetImageSource still
        /// needs a handle set by the sized overload.
        /// </summary>
        public virtual unsafe void SetDestination(System.IntPtr dest) => Module1.SetDestination((Obratia.Soa.Codecs.CNativeDecoderImpl*) this.m_pNativeDecoder, (byte*) (void*) dest);

        /// <summary>
        /// Wraps the section handle at offset 4 with the same fixed 240 by 67 size, which must
        /// match the size the section was created with.
        /// </summary>
        public virtual unsafe System.Windows.Media.ImageSource GetImageSource()
        {
          int imageWidth = 240;
          int imageHeight = 67;
          System.Windows.Media.PixelFormat bgr32 = System.Windows.Media.PixelFormats.Bgr32;
          // The stride is imageWidth * 4 = 960 bytes per row for 32-bit pixels, and the last
          // argument is the byte offset into the section.
          System.Windows.Media.Imaging.BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromMemorySection(new System.IntPtr(*(int*) ((nint) this.m_pNativeDecoder + 4)), imageWidth, imageHeight, bgr32, imageWidth * 4, 0);
          return bitmapSource;
        }
    }
}

namespace Obratia.Soa.Codecs {
    /// <summary>
    /// Callers first set or create the output buffer through a SetDestination overload, then read
    /// the decoded pixels as an image.
    /// </summary>
    internal interface NativeDecoder {
        void SetDestination(int width, int height, int stride);
        void SetDestination(System.IntPtr dest);
        System.Windows.Media.ImageSource GetImageSource();
    }
}
