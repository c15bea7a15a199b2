/*
 * Frame base class for application media that passes the profile to RtpFrame and reports its media
 * type as application.
 */
using System;

namespace Obratia.Soa.Net
{
    [CLSCompliant(false)]
    public abstract class RtpApplicationFrame : RtpFrame
    {
        public RtpApplicationFrame(RtpProfile profile) : base(profile)
        {
        }

        public override SdpMediaType MediaType
        {
            get
            {
                return SdpMediaType.Application;
            }
        }
    }
}
