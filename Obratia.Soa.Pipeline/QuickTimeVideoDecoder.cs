namespace Obratia.Soa.Pipeline
{
  using System;
  using System.Windows;
  using System.Windows.Threading;
  using System.Windows.Interop;
  using System.Windows.Media;
  using System.Windows.Media.Imaging;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.Runtime.InteropServices;
  using System.Security.Permissions;

  using Obratia.Soa.Net;
  using Obratia.Soa.Media.QuickTime;

  /// <summary>
  /// QuickTime decoder.
  /// </summary>
  public class QuickTimeVideoDecoder : VideoDecoder, IDisposable
  {
    /// <summary>
    /// Codec decompression sequence.
    /// </summary>
    private int sequence;

    /// <summary>
    /// Description of video data.
    /// </summary>
    private IntPtr description = IntPtr.Zero;

    /// <summary>
    /// QuickTime graphics world used by the decompression sequence for the current video track.
    /// </summary>
    private IntPtr port = IntPtr.Zero;

    /// <summary>
    /// Memory mapped file section.
    /// </summary>
    private IntPtr section = IntPtr.Zero;

    /// <summary>
    /// Video buffer base address.
    /// </summary>
    private IntPtr baseAddress = IntPtr.Zero;

    /// <summary>
    /// Scan line stride of the frame buffer.
    /// </summary>
    private int stride;

    /// <summary>
    /// Initializes a new instance of the QuickTimeVideoDecoder class.
    /// </summary>
    /// <param name="presentation">Presentation</param>
    public QuickTimeVideoDecoder(Presentation presentation) : base(presentation)
    {
      // Initialize both QuickTime for Windows and QuickTime statics.
      QTML.Initialize(QTML.Options.Default);
      Movies.EnterMovies();

      // Runs only after QTML and Movies are started, since it creates QuickTime objects.
      Initialize();
    }

    ~QuickTimeVideoDecoder()
    {
      Dispose();
    }

    public void Dispose()
    {
      if (this.description != IntPtr.Zero)
      {
        Memory.DisposeHandle(this.description);
        // Zeroing each field keeps a repeated call from releasing the same handle twice.
        this.description = IntPtr.Zero;
      }

      if (this.sequence != 0)
      {
        ImageCompression.CDSequenceEnd(this.sequence);
        this.sequence = 0;
      }

      if (this.port != IntPtr.Zero)
      {
        Quickdraw.DisposeGWorld(this.port);
        this.port = IntPtr.Zero;
      }

      // The view is unmapped before its section handle is closed.
      if (this.baseAddress != IntPtr.Zero)
      {
        ImageCompression.UnmapViewOfFile(this.baseAddress);
        this.baseAddress = IntPtr.Zero;
      }

      if (this.section != IntPtr.Zero)
      {
        ImageCompression.CloseHandle(this.section);
        this.section = IntPtr.Zero;
      }

      // Runs after every QuickTime object above has been released, in the reverse order of the
      // constructor's startup.
      Movies.ExitMovies();
      QTML.Terminate();

      // Keeps the finalizer from running Dispose again.
      GC.SuppressFinalize(this);
    }

    /// <summary>Initialize.</summary>
    public void Initialize()
    {
      this.description = QuickTimePresentation.CreateImageDescription(this.presentation);

      // Rounds the width up to a multiple of 16 pixels. At 4 bytes per pixel, width 100 gives 112
      // pixels, a 448-byte row, and a 100x50 frame needs 50 * 112 * 4 = 22400 bytes.
      this.stride = ((this.presentation.Width + 15) >> 4) << 4;
      int size = this.presentation.Height * this.stride * 4;
      // A handle of -1 backs the mapping with the paging file, not a disk file. The same section
      // later feeds GetImageSource.
      this.section = ImageCompression.CreateFileMapping(
        new IntPtr(-1),
        IntPtr.Zero,
        4, // PAGE_READWRITE 
        0,
        size,
        null);
      this.baseAddress = ImageCompression.MapViewOfFile(this.section, 983071, 0, 0, (uint)size);
      // The short casts wrap any dimension above 32767.
      Obratia.Soa.Media.QuickTime.Rect bounds = new Obratia.Soa.Media.QuickTime.Rect(0, 0, (short)presentation.Height, (short)presentation.Width);
      // The four-character pixel format code is packed with 'B' in the high byte. Row bytes must
      // match the stride used to size the mapping.
      OSErr result = ImageCompression.QTNewGWorldFromPtr(
        out this.port,
        (OSType)('B' << 24 |
        'G' << 16 |
        'R' << 8 |
        'A'),
        ref bounds,
        IntPtr.Zero,
        IntPtr.Zero,
        0,
        this.baseAddress,
        this.stride * 4);
      if (result != OSErr.NoError)
      {
        throw new QuickTimeException("Error creating graphics world", result);
      }

      // Needs the graphics world created above, because it is the destination that decoded frames
      // are drawn into.
      result = ImageCompression.DecompressSequenceBeginS(
        out this.sequence,
        this.description,
        IntPtr.Zero,
        0,
        this.port,
        IntPtr.Zero,
        IntPtr.Zero,
        IntPtr.Zero,
        0,
        IntPtr.Zero,
        0,
        0,
        IntPtr.Zero);
      if (result != OSErr.NoError)
      {
        throw new QuickTimeException("Error creating decompression sequence", result);
      }
    }

    /// <summary>Get an ImageSource of the current buffer.</summary>
    /// <returns>Image</returns>
    public ImageSource GetImageSource()
    {
      // The stride is passed in bytes, and offset 0 because the frame starts at the beginning of
      // the section.
      BitmapSource result = Imaging.CreateBitmapSourceFromMemorySection(
        this.section,
        this.presentation.Width,
        this.presentation.Height,
        PixelFormats.Bgr32,
        this.stride * 4,
        0);

      return result;
    }

    /// <summary>
    /// Decode frame into screen buffer.
    /// </summary>
    public void DecodeFrameIntoGWorld(byte[] buffer)
    {
      // Pinned so the codec reads from a fixed address for the whole call.
      GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
      IntPtr input = bufferHandle.AddrOfPinnedObject();
      CodecFlags flags = 0;
      OSErr result = 0;
      try
      {
        result = ImageCompression.DecompressSequenceFrameS(
          this.sequence,
          input,
          buffer.Length,
          0,
          out flags,
          IntPtr.Zero);
      }
      catch(Exception)
      {
        // QTML.qtml 8.1 on some machines intercepts an Integer Divide by Zero exception and
        // interprets the r=1 and c=0 QTML setjmp return values as QuickTime stack corruption
        // and throws an excepion. If we ignore the exception, the decompress sequence still 
        // proceeds correctly.
      }

      // Freed before any error is thrown, so a failed decode never leaves the buffer pinned.
      bufferHandle.Free();

      if (result != OSErr.NoError)
      {
        throw new QuickTimeException("Error decompressing image", result);
      }
    }

    /// <summary>
    /// Decode frame.
    /// </summary>
    /// <param name="frame">RTP video frame</param>
    /// <returns>Image</returns>
    [UIPermission(SecurityAction.Demand, Window = UIPermissionWindow.SafeTopLevelWindows)]
    public override Image DecodeFrame(RtpVideoFrame frame)
    {
      return DecodeFrame(frame.Buffer);
    }

    /// <summary>
    /// Decode frame.
    /// </summary>
    /// <param name="buffer">Frame buffer</param>
    /// <returns>Image</returns>
    [UIPermission(SecurityAction.Demand, Window = UIPermissionWindow.SafeTopLevelWindows)]
    public override Image DecodeFrame(byte[] buffer)
    {
      DecodeFrameIntoGWorld(buffer);
      // The bitmap wraps the mapped buffer directly. The next decode changes its pixels, and it
      // must not be used after Dispose unmaps the view.
      Bitmap result = new Bitmap(
        this.presentation.Width,
        this.presentation.Height,
        this.stride * 4,
        System.Drawing.Imaging.PixelFormat.Format32bppPArgb,
        this.baseAddress);

      return result;
    }

    /// <summary>
    /// Decode frame.
    /// </summary>
    /// <param name="frame">RTP video frame</param>
    /// <returns>ImageSource</returns>
    [UIPermission(SecurityAction.Demand, Window = UIPermissionWindow.SafeTopLevelWindows)]
    public override ImageSource DecodeFrameAsImageSource(RtpVideoFrame frame)
    {
      return DecodeFrameAsImageSource(frame.Buffer);
    }

    /// <summary>
    /// Decode frame.
    /// </summary>
    /// <param name="buffer">Frame buffer</param>
    /// <returns>ImageSource</returns>
    [UIPermission(SecurityAction.Demand, Window = UIPermissionWindow.SafeTopLevelWindows)]
    public override ImageSource DecodeFrameAsImageSource(byte[] buffer)
    {
      DecodeFrameIntoGWorld(buffer);
      return this.GetImageSource();
    }
  }
}
