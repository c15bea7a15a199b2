/*
 * Base for the pipeline profiles: it adds a per-frame duration to RtpProfile's time scale and
 * fixes the packet size at 65000 bytes. By default, frame times are the frame index times the
 * duration, and PcmAudioProfile overrides this to count in samples.
 */
using Obratia.Soa.Net;
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
    /// <summary>
    /// Profile base class.
    /// </summary>
    public abstract class Profile :
        RtpProfile
    {
        private long duration;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Profile(long scale, long duration) :
            base(scale)
        {
            this.duration = duration;
        }

        public override int PacketSize
        {
            get { return 65000; }
        }

        public virtual long FrameDuration
        {
            get { return duration; }
        }

        /// <summary>
        /// Works in time-scale units and is computed as a long: frame 3 with duration 1001 gives
        /// 3003.
        /// </summary>
        public override long GetTime(int frame)
        {
            return frame * duration;
        }
    }
}
