/*
 * Collects interop declarations for QuickTime imaging: offscreen graphics worlds, sequence
 * decompression, image description extensions, component properties, and Win32 file-mapping calls
 * from kernel32. A decompression session starts with DecompressSequenceBeginS, which yields a
 * sequence id. Each frame then goes through DecompressSequenceFrameS with that id, and
 * CDSequenceEnd releases the id. Component properties are read in two steps:
 * QTGetComponentPropertyInfo reports the byte size, the caller allocates that much, and
 * QTGetComponentProperty fills the buffer. ImageCodec holds the extension type codes passed to the
 * extension calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime
{
    public class ImageCompression
    {
        #region Constructor(s)
        public ImageCompression()
        {
        }
        #endregion

        #region Variables
        [DllImport("QTMLClient.dll", EntryPoint = "QTNewGWorld")]
        public static extern OSErr QTNewGWorld(out IntPtr world, OSType format, ref Rect bounds, IntPtr table, IntPtr device, int flags);

        /// <summary>
        /// Unlike QTNewGWorld, this places the pixels in caller memory at baseAddr with rowBytes
        /// bytes per row, so that buffer must stay allocated as long as the world is in use.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "QTNewGWorldFromPtr")]
        public static extern OSErr QTNewGWorldFromPtr(out IntPtr world, OSType format, ref Rect bounds, IntPtr table, IntPtr device, int flags, IntPtr baseAddr, int rowBytes);

        /// <summary>
        /// The returned pixel map is what GetPixBaseAddr expects, not the world itself.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "GetGWorldPixMap")]
        public static extern IntPtr GetGWorldPixMap(IntPtr world);

        [DllImport("QTMLClient.dll", EntryPoint = "GetPixBaseAddr")]
        public static extern IntPtr GetPixBaseAddr(IntPtr pixMap);

        [DllImport("QTMLClient.dll", EntryPoint = "QTMLRegisterInterruptSafeThread")]
        public static extern OSErr QTMLRegisterInterruptSafeThread(int threadID);

        [DllImport("QTMLClient.dll", EntryPoint = "QTMLUnregisterInterruptSafeThread")]
        public static extern OSErr QTMLUnregisterInterruptSafeThread();

        [DllImport("QTMLClient.dll", EntryPoint = "QTMLYieldCPU")]
        public static extern OSErr QTMLYieldCPU();

        [DllImport("QTMLClient.dll", EntryPoint = "QTMLYieldCPUTime")]
        public static extern OSErr QTMLYieldCPUTime(int milliSeconds, UInt32 flags);

        /// <summary>
        /// Size and alignment go by reference so the codec writes its preferred values into the
        /// caller's variables.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "ImageCodecGetPreferredChunkSizeAndAlignment")]
        public static extern OSErr ImageCodecGetPreferredChunkSizeAndAlignment(IntPtr component, IntPtr handle, Fixed frame, Fixed data, ref int size, ref int alignment);

        /// <summary>
        /// The returned sequence id is the handle that DecompressSequenceFrameS and CDSequenceEnd
        /// take. Pointer arguments such as bounds, matrix and mask are raw IntPtr values, so the
        /// caller marshals any structure behind them.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "DecompressSequenceBeginS")]
        public static extern OSErr DecompressSequenceBeginS(
            out int sequence,
            IntPtr description,
            IntPtr data,
            int size,
            IntPtr port,
            IntPtr device,
            IntPtr bounds,
            IntPtr matrix,
            short mode,
            IntPtr mask,
            int flags,
            CodecQuality accuracy,
            IntPtr component);

        [DllImport("QTMLClient.dll", EntryPoint = "DecompressSequenceFrameS")]
        public static extern OSErr DecompressSequenceFrameS(
            int sequence,
            IntPtr data,
            int size,
            CodecFlags @in,
            out CodecFlags @out,
            IntPtr completion);

        [DllImport("QTMLClient.dll", EntryPoint = "CDSequenceEnd")]
        public static extern OSErr CDSequenceEnd(int sequence);

        [DllImport("QTMLClient.dll", EntryPoint = "AddImageDescriptionExtension")]
        public static extern OSErr AddImageDescriptionExtension(IntPtr description, IntPtr extension, UInt32 type);
        
        [DllImport("QTMLClient.dll", EntryPoint = "GetImageDescriptionExtension")]
        public static extern OSErr GetImageDescriptionExtension(IntPtr description, ref IntPtr extension, UInt32 type, UInt32 index);

        /// <summary>
        /// size is the byte count of the buffer at value, and the class plus the identifier
        /// together pick the property.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "QTSetComponentProperty")]
        public static extern OSStatus QTSetComponentProperty(
            IntPtr component,
            QTPropertyClass kind,
            QTPropertyIdentifier identifier,
            int size,
            IntPtr value);

        [DllImport("QTMLClient.dll", EntryPoint = "QTGetComponentPropertyInfo")]
        public static extern OSStatus QTGetComponentPropertyInfo(
            IntPtr component,
            QTPropertyClass kind,
            QTPropertyIdentifier identifier,
            out QTPropertyValueType type,
            out int size,
            out ComponentPropertyFlags flags);

        /// <summary>
        /// used receives how many bytes the component actually wrote, which can be fewer than size.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "QTGetComponentProperty")]
        public static extern OSStatus QTGetComponentProperty(
            IntPtr component,
            QTPropertyClass kind,
            QTPropertyIdentifier identifier,
            int size,
            IntPtr value,
            out int used);

        /// <summary>
        /// SetLastError lets a caller read the Win32 error through Marshal.GetLastWin32Error when a
        /// zero handle comes back.
        /// </summary>
        [DllImport("kernel32", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr CreateFileMapping(
            IntPtr hFile,
            IntPtr lpAttributes,
            int flProtect,
            int dwMaximumSizeLow,
            int dwMaximumSizeHigh,
            string lpName);

        [DllImport("kernel32", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// The file offset is split into two 32-bit halves. Each view must later be released with
        /// UnmapViewOfFile, and the mapping handle with CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr MapViewOfFile(
            IntPtr hFileMappingObject,
            UInt32 dwDesiredAccess,
            UInt32 dwFileOffsetHigh,
            UInt32 dwFileOffsetLow,
            UInt32 dwNumberOfBytesToMap);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);
        #endregion
    }

    /// <summary>
    /// Holds the four-character extension types used as the type argument of
    /// AddImageDescriptionExtension and GetImageDescriptionExtension.
    /// </summary>
    public class ImageCodec
    {
        //Constructors
        public ImageCodec()
        { }

        //Extensions
        public static uint PixelAspectRatioImageDescriptionExtension = 0x70617370;  //"pasp" 
        public static uint FieldInfoImageDescriptionExtension = 0x6669656C;         //"fiel" 
        public static uint CleanApertureImageDescriptionExtension = 0x636C6170;     //"clap" 
    }
}
