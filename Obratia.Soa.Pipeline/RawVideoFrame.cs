/*
 * An RTP video frame for uncompressed video that assembles only when the length matches the
 * profile's frame size.
 */
using System;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
  [CLSCompliant(false)]
  public class RawVideoFrame : RtpVideoFrame
  {
    /// <summary>
    /// Each 8-bit size is width times height times two, e.g. 720 * 480 * 2 = 691200.
    /// </summary>
    public const int YUV422b8w720h480 = 691200;
    public const int YUV422b8w720h486 = 699840;
    public const int YUV422b8w720h576 = 829440;

    /// <summary>
    /// The 10-bit sizes are the 8-bit sizes times four thirds, e.g. 691200 * 4 / 3 = 921600.
    /// </summary>
    public const int YUV422b10w720h480 = YUV422b8w720h480 * 4 / 3;
    public const int YUV422b10w720h486 = YUV422b8w720h486 * 4 / 3;
    public const int YUV422b10w720h576 = YUV422b8w720h576 * 4 / 3;

    private RawVideoProfile profile;

    public RawVideoFrame(RawVideoProfile profile) : base (profile)
    {
      this.profile = profile;
    }

    protected override void Assemble(int length)
    {
      // Any other length returns without calling the base, so the frame stays unassembled.
      if (length != profile.FrameSize)
        return;

      base.Assemble(length);
    }
  }
}
