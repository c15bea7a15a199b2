/*
 * Frame base class for video that reports its media type as video and treats every frame as a
 * keyframe unless a subclass says otherwise. It also carries optional caption bytes, which stay
 * null until set.
 */
using System;

namespace Obratia.Soa.Net
{
    [CLSCompliant(false)]
    public abstract class RtpVideoFrame : RtpFrame
    {
        private byte[] caption;

        public RtpVideoFrame(RtpProfile profile) : base(profile)
        {
            caption = null;
        }

        public override SdpMediaType MediaType
        {
            get
            {
                return SdpMediaType.Video;
            }
        }

        public virtual bool IsKeyframe
        {
            get
            {
                return true;
            }
        }

        public virtual byte[] CaptionData
        {
            get { return caption; }
            set { caption = value; }
        }
    }
}
