using System;
using System.Collections.Generic;
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Describes the streams of one Pipeline channel: where the session is (host and channel name),
  /// its time base, and the video, audio and application formats, with the sizes and rates the
  /// profiles, writers and readers derive from them.
  /// </summary>
  public class Presentation
  {
    /// <summary>
    /// An audio track of the session: a number of its channels carrying one format.
    /// </summary>
    public class AudioTrack
    {
      private AudioFormat format;
      private int channels;

      public AudioTrack(AudioFormat format, int channels)
      {
        this.format = format;
        this.channels = channels;
      }

      public AudioFormat Format
      {
        get { return format; }
        set { format = value; }
      }

      public int Channels
      {
        get { return channels; }
        set { channels = value; }
      }
    }

    private string host;
    private string pipeline;
    private TimeBase timeBase;
    private VideoFormat videoFormat;
    private HorizontalResolution horizontalResolution;
    private VerticalResolution verticalResolution;
    private double frameRate = 29.97;
    private AudioFormat audioFormat = AudioFormat.Twos;
    private int channels = 2;
    private int sampleRate = 48000;
    private List<AudioTrack> audioTracks;
    private ApplicationFormat applicationFormat = ApplicationFormat.Atom;

    /// <summary>
    /// Gets or sets the device's host name or address (with ":port" when the session is not on
    /// the default port).
    /// </summary>
    public string Host
    {
      get { return host; }
      set { host = value; }
    }

    /// <summary>
    /// Gets or sets the name of the Pipeline channel, the path of its session.
    /// </summary>
    public string Pipeline
    {
      get { return pipeline; }
      set { pipeline = value; }
    }

    /// <summary>
    /// Gets the address of the channel's session.
    /// </summary>
    public Uri GetUri()
    {
      return new Uri("rtsp://" + host + "/" + Uri.EscapeDataString(pipeline ?? String.Empty));
    }

    public TimeBase TimeBase
    {
      get { return timeBase; }
      set { timeBase = value; }
    }

    public ApplicationFormat ApplicationFormat
    {
      get { return applicationFormat; }
      set { applicationFormat = value; }
    }

    #region Video

    public VideoFormat VideoFormat
    {
      get { return videoFormat; }
      set { videoFormat = value; }
    }

    public HorizontalResolution HorizontalResolution
    {
      get { return horizontalResolution; }
      set { horizontalResolution = value; }
    }

    public VerticalResolution VerticalResolution
    {
      get { return verticalResolution; }
      set { verticalResolution = value; }
    }

    public double FrameRate
    {
      get { return frameRate; }
      set { frameRate = value; }
    }

    /// <summary>
    /// Gets the frames per second rounded, the frame count of one time code second.
    /// </summary>
    public int Modulus
    {
      get { return (int) Math.Round(frameRate); }
    }

    /// <summary>
    /// Gets the time scale: as for time codes, the rounded rate times 1000 for the 1000/1001
    /// rates (with a frame duration of 1001), else the rate itself (with a frame duration of 1).
    /// </summary>
    public long TimeScale
    {
      get { return IsFractional ? Modulus * 1000L : Modulus; }
    }

    public long FrameDuration
    {
      get { return IsFractional ? 1001L : 1L; }
    }

    private bool IsFractional
    {
      get { return Math.Abs(frameRate - Modulus) > 0.001; }
    }

    /// <summary>
    /// Gets the stored lines, the number in the resolution's name (i1080 is 1080).
    /// </summary>
    public int Height
    {
      get { return verticalResolution == VerticalResolution.Unknown ? 0 : Int32.Parse(verticalResolution.ToString().Substring(1)); }
    }

    /// <summary>
    /// Gets the stored pixels per line, the number in the resolution's name, except A427: 320
    /// pixels shown as 427.
    /// </summary>
    public int Width
    {
      get
      {
        if (horizontalResolution == HorizontalResolution.Unknown)
          return 0;
        if (horizontalResolution == HorizontalResolution.A427)
          return 320;
        return Int32.Parse(horizontalResolution.ToString().Substring(1));
      }
    }

    /// <summary>
    /// Gets the pixel aspect ratio's width: the first letter of the resolution's name tells the
    /// picture shape, S for square pixels, C for a 4:3 picture, A for a 16:9 picture.
    /// </summary>
    public int PixelWidth
    {
      get { return GetPixelAspectRatio()[0]; }
    }

    public int PixelHeight
    {
      get { return GetPixelAspectRatio()[1]; }
    }

    private int[] GetPixelAspectRatio()
    {
      long width = 1, height = 1;
      char shape = horizontalResolution.ToString()[0];
      if (Width > 0 && Height > 0 && shape != 'S')
      {
        // The picture's width over height (16:9 or 4:3) over the stored width over height.
        width = Height * (shape == 'A' ? 16 : 4);
        height = Width * (shape == 'A' ? 9 : 3);
        long a = width, b = height;
        while (b != 0)
        {
          long t = a % b;
          a = b;
          b = t;
        }
        width /= a;
        height /= a;
      }
      return new int[] { (int) width, (int) height };
    }

    public int DisplayWidth
    {
      get { return (int) Math.Round((double) Width * PixelWidth / PixelHeight); }
    }

    public int DisplayHeight
    {
      get { return Height; }
    }

    /// <summary>
    /// Gets the bytes of one video frame (the largest for formats of variable size), or 0 when
    /// the format cannot be carried at this resolution.
    /// </summary>
    public int FrameSize
    {
      get
      {
        bool ntsc = Height == 480 || Height == 486;
        switch (videoFormat)
        {
          case VideoFormat.Raw:
            return Width * Height * 2;
          case VideoFormat.Raw10:
            // v210 packs 48 pixels in 128 bytes.
            return (Width + 47) / 48 * 128 * Height;
          case VideoFormat.DvNtsc:
          case VideoFormat.DvcProNtsc:
            return DvcVideoFrame.Q25i60;
          case VideoFormat.DvPal:
          case VideoFormat.DvcProPal:
            return DvcVideoFrame.Q25i50;
          case VideoFormat.DvcPro50Ntsc:
            return DvcVideoFrame.Q50i60;
          case VideoFormat.DvcPro50Pal:
            return DvcVideoFrame.Q50i50;
          case VideoFormat.DvcProHd1080i60:
          case VideoFormat.DvcProHd1080p30:
            return DvcVideoFrame.Q100i60;
          case VideoFormat.DvcProHd1080i50:
          case VideoFormat.DvcProHd1080p25:
            return DvcVideoFrame.Q100i50;
          case VideoFormat.DvcProHd720p60:
            return DvcVideoFrame.Q100p60;
          case VideoFormat.DvcProHd720p50:
            return DvcVideoFrame.Q100p50;
          case VideoFormat.Imx30Ntsc:
            return ImxVideoFrame.Q30i60;
          case VideoFormat.Imx30Pal:
            return ImxVideoFrame.Q30i50;
          case VideoFormat.Imx40Ntsc:
            return ImxVideoFrame.Q40i60;
          case VideoFormat.Imx40Pal:
            return ImxVideoFrame.Q40i50;
          case VideoFormat.Imx50Ntsc:
            return ImxVideoFrame.Q50i60;
          case VideoFormat.Imx50Pal:
            return ImxVideoFrame.Q50i50;
          case VideoFormat.ImxD10_50_Aligned:
          case VideoFormat.ImxD10_50_Fixed:
            return ntsc ? ImxVideoFrame.Q50i60 : ImxVideoFrame.Q50i50;
          case VideoFormat.Dnx10:
          case VideoFormat.Dnx8H:
            return Height == 1080 ? DnxVideoFrame.HQ1080 : Height == 720 ? DnxVideoFrame.HQ720 : 0;
          case VideoFormat.Dnx8S:
            return Height == 1080 ? DnxVideoFrame.SQ1080 : Height == 720 ? DnxVideoFrame.SQ720 : 0;
          case VideoFormat.Dnx8L:
            return Height == 1080 ? DnxVideoFrame.LQ1080 : 0;
          case VideoFormat.AppleProRes422Hq:
            return GetProResFrameSize(ProResVideoFrame.HQ720x486, ProResVideoFrame.HQ720x576, ProResVideoFrame.HQ960x720, ProResVideoFrame.HQ1280x720, ProResVideoFrame.HQ1440x1080, ProResVideoFrame.HQ1920x1080);
          case VideoFormat.AppleProRes422:
            return GetProResFrameSize(ProResVideoFrame.SQ720x486, ProResVideoFrame.SQ720x576, ProResVideoFrame.SQ960x720, ProResVideoFrame.SQ1280x720, ProResVideoFrame.SQ1440x1080, ProResVideoFrame.SQ1920x1080);
          case VideoFormat.AppleProRes422Lt:
            return GetProResFrameSize(ProResVideoFrame.LT720x486, ProResVideoFrame.LT720x576, ProResVideoFrame.LT960x720, ProResVideoFrame.LT1280x720, ProResVideoFrame.LT1440x1080, ProResVideoFrame.LT1920x1080);
          case VideoFormat.AppleProRes422Proxy:
            return GetProResFrameSize(ProResVideoFrame.PROXY720x486, ProResVideoFrame.PROXY720x576, ProResVideoFrame.PROXY960x720, ProResVideoFrame.PROXY1280x720, ProResVideoFrame.PROXY1440x1080, ProResVideoFrame.PROXY1920x1080);
          case VideoFormat.Jpeg:
          case VideoFormat.MotionJpegA:
          case VideoFormat.Data:
            // Compressed pictures of variable size: room for an 8 bit 4:2:2 picture.
            return Width * Height * 2;
          case VideoFormat.AvcIntra:
          case VideoFormat.Mpeg2Video:
          case VideoFormat.XdcamHd422_1080i50:
          case VideoFormat.XdcamHd422_1080i60:
            return Width * Height;
        }
        return 0;
      }
    }

    private int GetProResFrameSize(int s486, int s576, int s720, int s1280, int s1440, int s1920)
    {
      switch (Width * 10000 + Height)
      {
        case 7200486: return s486;
        case 7200576: return s576;
        case 9600720: return s720;
        case 12800720: return s1280;
        case 14401080: return s1440;
        case 19201080: return s1920;
      }
      return 0;
    }

    /// <summary>
    /// Gets the four-character code of the video format as QuickTime sample descriptions hold it.
    /// The IMX variants without a code of their own are IMX 50.
    /// </summary>
    public FourCharacterCode QuickTimeFourCC
    {
      get
      {
        if (videoFormat == VideoFormat.ImxD10_50_Aligned || videoFormat == VideoFormat.ImxD10_50_Fixed)
          return new FourCharacterCode((uint) (Height == 576 ? VideoFormat.Imx50Pal : VideoFormat.Imx50Ntsc));
        return new FourCharacterCode((uint) videoFormat);
      }
    }

    #endregion

    #region Audio

    public AudioFormat AudioFormat
    {
      get { return audioFormat; }
      set { audioFormat = value; }
    }

    /// <summary>
    /// Gets or sets the number of audio channels of the session.
    /// </summary>
    public int Channels
    {
      get { return channels; }
      set { channels = value; }
    }

    public int SampleRate
    {
      get { return sampleRate; }
      set { sampleRate = value; }
    }

    /// <summary>
    /// Gets the bits of one sample of the audio format.
    /// </summary>
    public int BitsPerSample
    {
      get
      {
        switch (audioFormat)
        {
          case AudioFormat.Twos:
          case AudioFormat.Sowt:
          case AudioFormat._16bitLSBMono_48kHz:
          case AudioFormat._16bitLSBMono_48kHz_Other:
          case AudioFormat._16bitMSBMono_48kHz:
            return 16;
          case AudioFormat.AudioFormat20BitPCM:
            return 20;
        }
        return 24;
      }
    }

    /// <summary>
    /// Gets the bytes of one sample of one channel.
    /// </summary>
    public int SampleSize
    {
      get { return (BitsPerSample + 7) / 8; }
    }

    /// <summary>
    /// Gets the audio samples of a number of video frames, e.g. 5 frames at 29.97 and 48 kHz give
    /// 8008.
    /// </summary>
    public long FramesToSamples(int frames)
    {
      return (long) frames * FrameDuration * sampleRate / TimeScale;
    }

    /// <summary>
    /// Gets or sets the audio tracks; without a layout set, one track holds every channel.
    /// </summary>
    public List<AudioTrack> AudioTracks
    {
      get { return audioTracks ?? new List<AudioTrack> { new AudioTrack(audioFormat, channels) }; }
      set { audioTracks = value; }
    }

    #endregion
  }
}
