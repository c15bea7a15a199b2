/*
 * Builds a VideoProfile for JPEG over RTP. It gives the base profile JpegPayload packets and
 * JpegVideoFrame frames, and it stores a frame style that defaults to Fixed.
 */
using System;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
  [CLSCompliant(false)]
  public class JpegVideoProfile : VideoProfile
  {
    private JpegVideoFrame.Style style;

    public JpegVideoProfile(int size, long scale, long duration) : base(size, scale, duration)
    {
      style = JpegVideoFrame.Style.Fixed;
    }

    public JpegVideoProfile(int size, long scale, long duration, JpegVideoFrame.Style style) : base(size, scale, duration)
    {
      this.style = style;
    }

    public JpegVideoFrame.Style Style
    {
      get
      {
        return style;
      }
    }

    public override bool HasVariableLengthFrames
    {
      get
      {
        // True for the Fixed and SuppressDHT styles and false for any other, so the three-argument
        // constructor yields true.
        return (style == JpegVideoFrame.Style.Fixed) || (style == JpegVideoFrame.Style.SuppressDHT);
      }
    }

    protected override RtpPacket NewPacket()
    {
      return new RtpPacket(new JpegPayload());
    }

    protected override RtpFrame NewFrame()
    {
      return new JpegVideoFrame(this);
    }
  }
}
