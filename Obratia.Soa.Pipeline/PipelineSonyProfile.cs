/*
 * Profile for an application-type stream. It gives each frame a fixed 65536-byte buffer, creates
 * PipelineSonyFrame instances and inherits time scale and duration handling from Profile.
 */
using System;

using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    [CLSCompliant(false)]
    public class PipelineSonyProfile :
        Profile
    {
        public PipelineSonyProfile(long scale, long duration) : 
            base(scale, duration)
        {
        }

        public override int FrameSize
        {
            get { return 65536; }
         }

        public override SdpMediaType MediaType
        {
            get { return SdpMediaType.Application; }
        }

        protected override RtpFrame NewFrame()
        {
            return new PipelineSonyFrame(this);
        }
    }
}
