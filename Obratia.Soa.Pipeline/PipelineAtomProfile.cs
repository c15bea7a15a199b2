/*
 * Profile for an application-type stream of atom frames. It reserves a fixed 65536-byte frame
 * buffer and creates PipelineAtomFrame instances, inheriting time handling from Profile.
 */
using System;

using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    [CLSCompliant(false)]
    public class PipelineAtomProfile :
        Profile
    {
        public PipelineAtomProfile(long scale, long duration) : 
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
            return new PipelineAtomFrame(this);
        }
    }
}
