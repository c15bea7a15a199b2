/*
 * Builds a VideoProfile for raw video by making each new frame a RawVideoFrame tied to this
 * profile.
 */
using System;
using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
  [CLSCompliant(false)]
  public class RawVideoProfile : VideoProfile
  {
    public RawVideoProfile(int size, long scale, long duration) : base(size, scale, duration)
    {
    }

    protected override RtpFrame NewFrame()
    {
      return new RawVideoFrame(this);
    }
  }
}
