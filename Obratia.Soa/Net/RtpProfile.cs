/*
 * Base for a payload format that sets packet and frame sizes, media type and timing, and owns the
 * pools of packets and frames used by RtpFrame. The Acquire methods take an object from the
 * matching queue and create one through NewPacket or NewFrame when the queue is empty; the Release
 * methods put it back. Each pool is guarded by locking the profile, and neither pool has a size
 * limit.
 */
using System;
using System.Collections.Generic;

namespace Obratia.Soa.Net
{
    [CLSCompliant(false)]
    public abstract class RtpProfile
    {
        private long scale;
        private Queue<RtpPacket> packets;
        private Queue<RtpFrame> frames;

        public RtpProfile(long scale)
        {
            this.scale = scale;
            packets = new Queue<RtpPacket>(64);
            frames = new Queue<RtpFrame>(128);
        }

        public virtual long TimeScale
        {
            get { return scale; }
        }

        protected virtual RtpPacket NewPacket()
        {
            return new RtpPacket();
        }

        internal RtpPacket AcquirePacket()
        {
            RtpPacket packet;

            lock (this)
            {
                if (packets.Count == 0)
                {
                    // An empty pool is refilled with one new object, so acquiring never waits for
                    // a release.
                    packets.Enqueue(NewPacket());
                }

                packet = packets.Dequeue();
            }

            return packet;
        }

        internal void ReleasePacket(RtpPacket packet)
        {
            lock (this)
            {
                packets.Enqueue(packet);
            }
        }

        internal RtpFrame AcquireFrame()
        {
            RtpFrame frame;

            lock (this)
            {
                if (frames.Count == 0)
                {
                    frames.Enqueue(NewFrame());
                }

                frame = frames.Dequeue();
            }

            return frame;
        }

        internal void ReleaseFrame(RtpFrame frame)
        {
            lock (this)
            {
                frames.Enqueue(frame);
            }
        }

        public abstract int PacketSize { get; }
        public abstract int FrameSize { get; }
        public abstract SdpMediaType MediaType { get; }
        public abstract long GetTime(int frame);

        protected abstract RtpFrame NewFrame();
    }
}
