/*
 * Collects RTP packets into one media frame and splits a frame back into packets, with frames and
 * packets pooled by the owning RtpProfile. Assemble is fed packets in arrival order. The first
 * packet fixes the payload type, timestamp, synchronization source and header extension. The
 * marker packet triggers copying all payloads into the frame buffer, which is skipped when a
 * sequence gap was seen. Segment goes the other way and cuts the buffer into packets numbered from
 * the current sequence. Lifetime is reference counted: the static Acquire hands out a pooled frame
 * with a count of one, and the last Release returns it to the profile.
 */
using System;
using System.Collections.Generic;
using Obratia.Soa.Media;

namespace Obratia.Soa.Net
{
    [CLSCompliant(false)]
    public class RtpFrame
    {
        private RtpProfile profile;
        /// <summary>
        /// Next expected sequence number: after each assembled packet it is one past that packet's
        /// number, and Segment numbers new packets from it.
        /// </summary>
        private ushort sequence;
        private uint synchronization;
        /// <summary>
        /// Payload type taken from the first assembled packet and stamped on every packet Segment
        /// produces.
        /// </summary>
        private int type;
        private long time;
        private RtpHeaderExtension extension;
        private List<RtpPacket> packets;
        private bool discontinuous;
        private byte[] buffer;
        private int length;
        private TimeCode timeCode;
        private object tag;
        /// <summary>
        /// Guarded by locking the frame itself; it reaches zero when the frame goes back to the
        /// profile's pool.
        /// </summary>
        private int referenceCount;

        public RtpFrame(RtpProfile profile)
        {
            this.profile = profile;
            this.sequence = 0;
            this.extension = new RtpHeaderExtension();
            // Packets held by this frame until Clear returns them to the profile.
            this.packets = new List<RtpPacket>(64);
            this.buffer = null;
            this.length = 0;
        }

        public virtual SdpMediaType MediaType
        {
            get
            {
                return SdpMediaType.Unknown;
            }
        }

        public RtpProfile Profile
        {
            get { return profile; }
        }

        public UInt16 SequenceNumber
        {
            get { return sequence; }
            set { sequence = value; }
        }

        public UInt32 SynchronizationSource
        {
            get { return synchronization; }
        }

        public Int64 Time
        {
            get { return time; }
            set { time = value; }
        }

        public bool IsDiscontinuous
        {
            get { return discontinuous; }
            protected set { discontinuous = value; }
        }

        public int Length
        {
            get { return length; }
            set
            {
                // Allocates lazily, so setting Length before the buffer is first read still has a
                // capacity to check against.
                if(buffer == null)
                {
                    buffer = AllocateBuffer();
                }

                // The valid range is 0 up to the buffer size, which is profile.FrameSize unless
                // AllocateBuffer is overridden.
                if (value < 0 || value > buffer.Length)
                {
                    throw new ArgumentOutOfRangeException();
                }

                length = value;
            }
        }

        public byte [] Buffer
        {
            get 
            {
                if(buffer == null)
                {
                    buffer = AllocateBuffer();
                }

                return buffer;
            }
            set
            {
                throw new InvalidOperationException("remove this");
            }
        }

        public RtpHeaderExtension HeaderExtension
        {
            get
            {
                return extension;
            }
        }

        public static RtpFrame Acquire(RtpProfile profile)
        {
            RtpFrame frame = profile.AcquireFrame();

            lock(frame)
            {
                // A pooled frame may carry a count from earlier use, so the count is reset rather
                // than incremented.
                frame.referenceCount = 1;
            }

            return frame;
        }

        public void Acquire()
        {
            lock (this)
            {
                referenceCount++;
            }
        }

        public void Release()
        {
            lock(this)
            {
                if (referenceCount == 0)
                {
                    // Releasing more times than acquired throws instead of letting the count go
                    // negative.
                    throw new IndexOutOfRangeException();
                }

                referenceCount--;

                if (referenceCount == 0)
                {
                    // Extensions are dropped before the frame returns to the pool, so its next
                    // user starts without them.
                    HeaderExtension.RemoveAllExtensions();
                    profile.ReleaseFrame(this);
                }
            }
        }

        public List<RtpPacket> Packets
        {
            get
            {
                return packets;
            }
        }

        public TimeCode TimeCode
        {
            get { return timeCode; }
            set { timeCode = value; }
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        public int Count
        {
            get { return packets.Count; }
        }

        public RtpPacket this [int index]
        {
            get { return packets[index]; }
        }

        public void Clear()
        {
            // Returns each packet to the profile's pool; the packets must not be used after this.
            foreach(RtpPacket packet in packets)
            {
                profile.ReleasePacket(packet);
            }

            packets.Clear();
        }

        protected virtual byte[] AllocateBuffer()
        {
            return new byte[profile.FrameSize];
        }

        protected internal virtual bool Assemble(RtpPacket packet)
        {
            // For the first packet of a frame, records its header fields and resets the gap flag.
            if (packets.Count == 0)
            {
                type = packet.PayloadType;
                time = packet.TimeStamp;
                extension.Initialize(packet);
                synchronization = packet.SynchronizationSource;
                discontinuous = false;
            }

            // The sequence carries over from the previous packet, even across frames, so the first
            // packet is also checked against the last one seen; a new frame holding 0 marks a
            // first packet numbered 100 as discontinuous.
            if(sequence != packet.SequenceNumber)
            {
                discontinuous = true;
            }

            sequence = packet.SequenceNumber;
            // ushort arithmetic wraps, so 65535 is followed by 0, as RTP numbering expects.
            sequence++;
            packets.Add(packet);

            // Without the marker the frame is still incomplete, and false tells the caller to keep
            // feeding packets.
            if (!packet.IsMarker)
            {
                return false;
            }

            int count = 0;

            for(int i = 0; i < packets.Count; i++)
            {
                count += packets[i].Payload.Length;
            }

            if (buffer == null)
            {
                buffer = AllocateBuffer();
            }

            // Length stays 0 when the copy is skipped, which is how a gapped, empty or oversized
            // frame shows up; payloads totalling 5000 bytes against a 4096-byte buffer leave
            // Length at 0.
            length = 0;

            if (!discontinuous && count > 0 && count <= buffer.Length)
            {
                Assemble(count);
            }

            // The packets are released whether or not their payloads were copied, and true reports
            // the frame as finished.
            Clear();

            return true;
        }

        protected virtual void Assemble(int length)
        {
            int index = 0;

            foreach (RtpPacket packet in packets)
            {
                // Payloads are laid end to end in packet order, starting at the buffer's first
                // byte.
                System.Buffer.BlockCopy(packet.Payload.Buffer, packet.Payload.Offset, buffer, index, packet.Payload.Length);

                index += packet.Payload.Length;
            }

            this.length = length;
        }

        public virtual void Segment()
        {
            // Returns any existing packets to the pool before building new ones.
            Clear();

            RtpPacket packet = null;

            int offset = 0;

            // A do-while loop, so even an empty frame produces one packet, and that packet carries
            // the marker.
            do
            {
                packet = profile.AcquirePacket();

                packet.ProtocolVersion = 2;
                packet.IsPadded = false;
                packet.IsExtended = false;
                packet.ContributionCount = 0;
                packet.IsMarker = false;
                packet.PayloadType = type;
                packet.SequenceNumber = sequence++;
                // The 64-bit time is truncated to the 32-bit RTP timestamp field.
                packet.TimeStamp = (uint) time;
                packet.SynchronizationSource = 0;

                // Room per packet is the profile's packet size minus this packet's header; a
                // packet size of 1400 with a 12-byte header leaves 1388 bytes.
                int count = profile.PacketSize - packet.GetHeaderLength();

                // The offset advances by what SetPayload reports, and the loop ends once the
                // offset reaches length.
                offset += packet.Payload.SetPayload(buffer, length, offset, count);

                packets.Add(packet);
            }
            while (offset < length);

            // Only the last packet gets the marker, which is what Assemble waits for.
            packet.IsMarker = true;
        }
    }
}
