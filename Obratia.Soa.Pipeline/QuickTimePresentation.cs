/*
 * Builds two lazily cached tables of video and audio format choices and turns a Presentation into
 * a QuickTime image description handle. Each table starts as one list per value of its category
 * enum, made by NewTable. AddVideo and AddAudio parse a format's name into its enum member and
 * append an entry at the category's index, keeping the name as the entry's quality. The first get
 * of VideoFormats or AudioFormats fills its static field, and later gets return those same arrays.
 * CreateImageDescription reads the four-character code, width and height from the Presentation it
 * is given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Obratia.Soa.Media;
using Obratia.Soa.Media.QuickTime;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// The video and audio formats the program offers, by category, as the configuration banner
  /// lists them: category, then resolution and rate, then quality. VideoFormats and AudioFormats
  /// are indexed by the category's value, and the quality of an entry is its format's name.
  /// </summary>
  public static class QuickTimePresentation
  {
    /// <summary>
    /// Each value's integer is its slot in VideoFormats, so the values must stay sequential from 0.
    /// Only HD, DV25, DV50, DVCPRO, XDCAMIMX, XDCAMHD and Uncompressed receive entries, and every
    /// other slot holds an empty array.
    /// </summary>
    public enum VideoCategory
    {
      HD,
      HDV,
      DV25,
      DV50,
      DVCPRO,
      XDCAMIMX,
      HDCAM,
      XDCAMHD,
      Uncompressed,
      None,
      HDCAMSR,
      MPEG2Main,
      PAL,
      NTSC,
      FilmNTSC,
      BTA,
      PSF,
      PSFPAL,
      HDi,
      _720NTSC,
      _720PAL,
      _1080PAL
    }

    /// <summary>
    /// BigEndian (slot 0) holds Twos and In24, and LittleEndian (slot 1) holds Sowt and
    /// In24LittleEndian.
    /// </summary>
    public enum AudioCategory
    {
      BigEndian,
      LittleEndian
    }

    /// <summary>
    /// One offered video choice: the format, resolutions and rate a Presentation is set to when
    /// this entry is picked, plus the category slot it is filed under.
    /// </summary>
    public struct Video
    {
      private VideoFormat format;
      private HorizontalResolution horizontalResolution;
      private VerticalResolution verticalResolution;
      private double frameRate;
      private int quality;
      private VideoCategory category;
      private string name;

      /// <param name="quality">Compression quality (65536 is lossless).</param>
      /// <param name="name">Name shown as the entry's quality.</param>
      public Video(VideoFormat format, HorizontalResolution horizontalResolution, VerticalResolution verticalResolution, double frameRate, int quality, VideoCategory category, string name)
      {
        this.format = format;
        this.horizontalResolution = horizontalResolution;
        this.verticalResolution = verticalResolution;
        this.frameRate = frameRate;
        this.quality = quality;
        this.category = category;
        this.name = name;
      }

      public VideoFormat Format { get { return format; } }
      public HorizontalResolution HorizontalResolution { get { return horizontalResolution; } }
      public VerticalResolution VerticalResolution { get { return verticalResolution; } }
      public double FrameRate { get { return frameRate; } }
      public VideoCategory Category { get { return category; } }
      public string Quality { get { return name; } }
    }

    public struct Audio
    {
      private AudioFormat format;
      private int channels;
      private int sampleRate;
      private AudioCategory category;
      private string name;

      public Audio(AudioFormat format, int channels, int sampleRate, AudioCategory category, string name)
      {
        this.format = format;
        this.channels = channels;
        this.sampleRate = sampleRate;
        this.category = category;
        this.name = name;
      }

      public AudioFormat Format { get { return format; } }
      public int Channels { get { return channels; } }
      public int SampleRate { get { return sampleRate; } }
      public AudioCategory Category { get { return category; } }
      public string Quality { get { return name; } }
    }

    private static Video[][] videoFormats;
    private static Audio[][] audioFormats;

    public static Video[][] VideoFormats
    {
      get
      {
        if (videoFormats == null)
        {
          List<Video>[] table = NewTable<Video>(typeof(VideoCategory));
          // Through Presentation, Ntsc gives Modulus 30, TimeScale 30000 and FrameDuration 1001,
          // and Pal gives TimeScale 25 and FrameDuration 1. The 59.94 rate used below gives 60000
          // and 1001.
          const double Ntsc = 29.97, Pal = 25.0;

          AddVideo(table, VideoCategory.DV25, HorizontalResolution.C720, VerticalResolution.i480, Ntsc, "DvNtsc");
          AddVideo(table, VideoCategory.DV25, HorizontalResolution.C720, VerticalResolution.i576, Pal, "DvPal");
          AddVideo(table, VideoCategory.DV25, HorizontalResolution.C720, VerticalResolution.i480, Ntsc, "DvcProNtsc");
          AddVideo(table, VideoCategory.DV25, HorizontalResolution.C720, VerticalResolution.i576, Pal, "DvcProPal");
          AddVideo(table, VideoCategory.DV50, HorizontalResolution.C720, VerticalResolution.i480, Ntsc, "DvcPro50Ntsc");
          AddVideo(table, VideoCategory.DV50, HorizontalResolution.C720, VerticalResolution.i576, Pal, "DvcPro50Pal");
          AddVideo(table, VideoCategory.DVCPRO, HorizontalResolution.A1280, VerticalResolution.i1080, Ntsc, "DvcProHd1080i60");
          AddVideo(table, VideoCategory.DVCPRO, HorizontalResolution.A1440, VerticalResolution.i1080, Pal, "DvcProHd1080i50");
          AddVideo(table, VideoCategory.DVCPRO, HorizontalResolution.A1280, VerticalResolution.p1080, Ntsc, "DvcProHd1080p30");
          AddVideo(table, VideoCategory.DVCPRO, HorizontalResolution.A1440, VerticalResolution.p1080, Pal, "DvcProHd1080p25");
          AddVideo(table, VideoCategory.DVCPRO, HorizontalResolution.A960, VerticalResolution.p720, 59.94, "DvcProHd720p60");
          AddVideo(table, VideoCategory.DVCPRO, HorizontalResolution.A960, VerticalResolution.p720, 50.0, "DvcProHd720p50");
          // Each pass adds an NTSC entry and then a PAL one, so the order is Imx30Ntsc, Imx30Pal,
          // Imx40Ntsc and so on. NTSC IMX is stored at 486 lines, where DV uses 480.
          foreach (string imx in new string[] { "Imx30", "Imx40", "Imx50" })
          {
            AddVideo(table, VideoCategory.XDCAMIMX, HorizontalResolution.C720, VerticalResolution.i486, Ntsc, imx + "Ntsc");
            AddVideo(table, VideoCategory.XDCAMIMX, HorizontalResolution.C720, VerticalResolution.i576, Pal, imx + "Pal");
          }
          AddVideo(table, VideoCategory.XDCAMHD, HorizontalResolution.S1920, VerticalResolution.i1080, Ntsc, "XdcamHd422_1080i60");
          AddVideo(table, VideoCategory.XDCAMHD, HorizontalResolution.S1920, VerticalResolution.i1080, Pal, "XdcamHd422_1080i50");
          // Seven codecs with four entries each give 28 HD entries, all with square-pixel widths.
          // A Dnx8S entry at 1920 by 1080 makes Presentation.FrameSize pick the 1080 size.
          foreach (string hd in new string[] { "Dnx10", "Dnx8H", "Dnx8S", "AppleProRes422Hq", "AppleProRes422", "AppleProRes422Lt", "AppleProRes422Proxy" })
          {
            AddVideo(table, VideoCategory.HD, HorizontalResolution.S1920, VerticalResolution.i1080, Ntsc, hd);
            AddVideo(table, VideoCategory.HD, HorizontalResolution.S1920, VerticalResolution.i1080, Pal, hd);
            AddVideo(table, VideoCategory.HD, HorizontalResolution.S1280, VerticalResolution.p720, 59.94, hd);
            AddVideo(table, VideoCategory.HD, HorizontalResolution.S1280, VerticalResolution.p720, 50.0, hd);
          }
          // Raw and Raw10 get six entries each. For Raw10 at 720 by 486, FrameSize is (720 + 47) /
          // 48 = 15 groups, times 128 bytes, times 486 lines, which is 933120 bytes.
          foreach (string raw in new string[] { "Raw", "Raw10" })
          {
            AddVideo(table, VideoCategory.Uncompressed, HorizontalResolution.C720, VerticalResolution.i486, Ntsc, raw);
            AddVideo(table, VideoCategory.Uncompressed, HorizontalResolution.C720, VerticalResolution.i576, Pal, raw);
            AddVideo(table, VideoCategory.Uncompressed, HorizontalResolution.S1920, VerticalResolution.i1080, Ntsc, raw);
            AddVideo(table, VideoCategory.Uncompressed, HorizontalResolution.S1920, VerticalResolution.i1080, Pal, raw);
            AddVideo(table, VideoCategory.Uncompressed, HorizontalResolution.S1280, VerticalResolution.p720, 59.94, raw);
            AddVideo(table, VideoCategory.Uncompressed, HorizontalResolution.S1280, VerticalResolution.p720, 50.0, raw);
          }

          // The field is assigned only after the whole table is built. If Enum.Parse throws on a
          // name, the field stays null and the next get builds the table again.
          videoFormats = Array.ConvertAll(table, list => list.ToArray());
        }
        return videoFormats;
      }
    }

    public static Audio[][] AudioFormats
    {
      get
      {
        if (audioFormats == null)
        {
          List<Audio>[] table = NewTable<Audio>(typeof(AudioCategory));
          // Four channel counts times four formats give 16 entries, 8 per category. They are
          // ordered by channel count first, and all of them are at 48000 Hz because AddAudio fixes
          // that rate.
          foreach (int channels in new int[] { 2, 4, 8, 16 })
          {
            AddAudio(table, AudioCategory.BigEndian, channels, "Twos");
            AddAudio(table, AudioCategory.BigEndian, channels, "In24");
            AddAudio(table, AudioCategory.LittleEndian, channels, "Sowt");
            AddAudio(table, AudioCategory.LittleEndian, channels, "In24LittleEndian");
          }

          audioFormats = Array.ConvertAll(table, list => list.ToArray());
        }
        return audioFormats;
      }
    }

    /// <summary>
    /// A QuickTime image description handle of the presentation's video (its codec, size and a
    /// 72 dpi, 24-bit picture), as QuickTime's decompressors take it; the caller disposes it with
    /// Memory.DisposeHandle.
    /// </summary>
    public static IntPtr CreateImageDescription(Presentation presentation)
    {
      // Width and Height are cast to short, which holds the largest width listed here, 1920. Size
      // is the marshaled size of ImageDescription, and it also sets how many bytes the handle
      // gets.
      ImageDescription description = new ImageDescription
      {
        Size = Marshal.SizeOf(typeof(ImageDescription)),
        CodecType = (OSType) presentation.QuickTimeFourCC.Value,
        Width = (short) presentation.Width,
        Height = (short) presentation.Height,
        HorizontalResolution = new Fixed(72),
        VerticalResolution = new Fixed(72),
        FrameCount = 1,
        Name = new byte[32],
        Depth = 24,
        ColorTable = -1
      };
      // The handle is read as a pointer to the block's address, so the structure is written into
      // that block and not over the handle itself. Passing false skips freeing an earlier
      // structure, because the block is newly allocated.
      IntPtr handle = Memory.NewHandleClear(description.Size);
      Marshal.StructureToPtr(description, Marshal.ReadIntPtr(handle), false);
      return handle;
    }

    /// <summary>
    /// The table has one slot per enum value, and each slot starts with an empty list so the Add
    /// helpers can append without checking for null.
    /// </summary>
    private static List<T>[] NewTable<T>(Type categories)
    {
      List<T>[] table = new List<T>[Enum.GetValues(categories).Length];
      for (int i = 0; i < table.Length; i++)
        table[i] = new List<T>();
      return table;
    }

    private static void AddVideo(List<Video>[] table, VideoCategory category, HorizontalResolution horizontal, VerticalResolution vertical, double rate, string format)
    {
      // The format string must match a VideoFormat member exactly, or Enum.Parse throws. Every
      // video entry gets quality 65536.
      table[(int) category].Add(new Video((VideoFormat) Enum.Parse(typeof(VideoFormat), format), horizontal, vertical, rate, 65536, category, format));
    }

    private static void AddAudio(List<Audio>[] table, AudioCategory category, int channels, string format)
    {
      // Every audio entry is fixed at 48000 Hz, whatever its format or channel count.
      table[(int) category].Add(new Audio((AudioFormat) Enum.Parse(typeof(AudioFormat), format), channels, 48000, category, format));
    }
  }
}
