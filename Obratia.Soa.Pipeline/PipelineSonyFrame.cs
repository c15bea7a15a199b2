/*
 * Application RTP frame tied to a PipelineSonyProfile, adding nothing beyond its base.
 */
using System;

using Obratia.Soa.Net;

namespace Obratia.Soa.Pipeline
{
    [CLSCompliant(false)]
    public class PipelineSonyFrame : 
        RtpApplicationFrame
    {
        public PipelineSonyFrame(PipelineSonyProfile profile) :
            base(profile)
        {
        }
    }
}
