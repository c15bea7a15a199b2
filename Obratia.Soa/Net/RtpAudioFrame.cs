/*
 * Frame base class for audio media that reports its media type as audio and requires subclasses to
 * expose a sample count alongside the packet assembly from RtpFrame.
 */
using System;

namespace Obratia.Soa.Net
{
    [CLSCompliant(false)]
    public abstract class RtpAudioFrame : RtpFrame
    {
        public RtpAudioFrame(RtpProfile profile) : base(profile)
        {
        }

        public override SdpMediaType MediaType
        {
            get
            {
                return SdpMediaType.Audio;
            }
        }

        public abstract int Samples { get; set; }
    }
}
