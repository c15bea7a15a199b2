/*
 * Checks RTP frame assembly and segmentation with a small profile whose 20-byte packets leave 8
 * payload bytes after the 12-byte header. Packet builds raw RFC 3550 packets and parses them with
 * Read, and Frame exposes the protected Assemble as Add. Before assembly each frame's
 * SequenceNumber is set to the first packet it expects. The tests join packets up to the marker,
 * drop a frame on a sequence gap, and run a full segment, write, read and reassemble round trip.
 */
using System;
using System.Text;
using Obratia.Soa.Net;
using Xunit;

namespace PipelineControl.Tests.Soa
{
    public class RtpFrameTests
    {
        private class Profile : RtpProfile
        {
            public Profile() : base(90000) { }
            /// <summary>
            /// PacketSize counts the whole packet, header included; GetTime returns the frame index
            /// unchanged.
            /// </summary>
            public override int PacketSize { get { return 20; } }
            public override int FrameSize { get { return 1024; } }
            public override SdpMediaType MediaType { get { return SdpMediaType.Video; } }
            public override long GetTime(int frame) { return frame; }
            /// <summary>
            /// NewFrame is how RtpFrame.Acquire hands out Frame instances, which the tests then
            /// cast to.
            /// </summary>
            protected override RtpFrame NewFrame() { return new Frame(this); }
        }

        private class Frame : RtpFrame
        {
            public Frame(RtpProfile profile) : base(profile) { }
            public bool Add(RtpPacket packet) { return Assemble(packet); }
        }

        /// <summary>
        /// An RFC 3550 packet as it comes off the wire: V=2, payload type 96, timestamp 9000, SSRC 7.
        /// </summary>
        private static RtpPacket Packet(ushort sequence, bool marker, byte[] tail, bool extended = false, bool padded = false)
        {
            RtpPacket packet = new RtpPacket();
            // In byte 0, 0x80 is version 2, with 0x20 added for padding and 0x10 for an extension.
            // Byte 1 holds the marker bit plus payload type 96. Then come the sequence number
            // big-endian, timestamp 0x00002328 (9000) and SSRC 7.
            byte[] header = { (byte)(0x80 | (padded ? 0x20 : 0) | (extended ? 0x10 : 0)), (byte)((marker ? 0x80 : 0) | 96),
                (byte)(sequence >> 8), (byte)sequence, 0, 0, 0x23, 0x28, 0, 0, 0, 7 };
            Buffer.BlockCopy(header, 0, packet.Buffer, 0, 12);
            // tail holds everything after the fixed header: extension, payload and padding.
            Buffer.BlockCopy(tail, 0, packet.Buffer, 12, tail.Length);
            packet.Length = 12 + tail.Length;
            packet.Read();
            return packet;
        }

        /// <summary>
        /// Joins ASCII strings and byte arrays in order; any other part type fails the cast.
        /// </summary>
        private static byte[] Bytes(params object[] parts)
        {
            var result = new System.Collections.Generic.List<byte>();
            foreach (object part in parts)
                result.AddRange(part is string ? Encoding.ASCII.GetBytes((string)part) : (byte[])part);
            return result.ToArray();
        }

        [Fact]
        public void PacketsUpToTheMarkerMakeOneFrameWithTheFirstPacketsExtension()
        {
            Profile profile = new Profile();
            Frame frame = (Frame)RtpFrame.Acquire(profile);
            frame.SequenceNumber = 10;
            // One-byte extension element id 1 with 3 data bytes, then the payload.
            byte[] first = Bytes(new byte[] { 0xBE, 0xDE, 0, 1, 0x12, 5, 6, 7 }, "abc");
            // Padding bit: the last byte counts the two padding bytes.
            byte[] second = Bytes("de", new byte[] { 0, 2 });

            // No marker yet, so Add returns false and the frame stays open.
            Assert.False(frame.Add(Packet(10, false, first, extended: true)));
            // The marker ends the frame, and the two padding bytes are stripped, leaving "de".
            Assert.True(frame.Add(Packet(11, true, second, padded: true)));

            Assert.Equal("abcde", Encoding.ASCII.GetString(frame.Buffer, 0, frame.Length));
            Assert.Equal(9000, frame.Time);
            Assert.Equal(7u, frame.SynchronizationSource);
            Assert.Equal(new byte[] { 5, 6, 7 }, frame.HeaderExtension.GetExtension(1));
            // After packets 10 and 11, SequenceNumber names the next expected packet, 12.
            Assert.Equal(12, frame.SequenceNumber);
        }

        [Fact]
        public void SequenceGapDropsTheFrame()
        {
            Frame frame = (Frame)RtpFrame.Acquire(new Profile());
            frame.SequenceNumber = 20;

            frame.Add(Packet(20, false, Bytes("abc")));
            // Packet 21 is missing. The marker still completes the frame, but it comes back empty
            // and flagged discontinuous.
            Assert.True(frame.Add(Packet(22, true, Bytes("de"))));

            Assert.Equal(0, frame.Length);
            Assert.True(frame.IsDiscontinuous);
        }

        [Fact]
        public void SegmentedFrameWrittenAndReadBackGivesTheSameFrame()
        {
            Profile profile = new Profile();
            Frame sent = (Frame)RtpFrame.Acquire(profile);
            byte[] data = Encoding.ASCII.GetBytes("0123456789abcdefghij");
            Buffer.BlockCopy(data, 0, sent.Buffer, 0, data.Length);
            sent.Length = data.Length;
            // Starting at 65535 makes the second and third packets wrap to 0 and 1.
            sent.SequenceNumber = 65535;
            // A one-byte element with id 2 is added before Segment; ExtendPacket then puts the
            // extension on the first packet.
            sent.HeaderExtension.AddExtension(new byte[] { 9 }, 2);
            sent.Segment();
            sent.HeaderExtension.ExtendPacket(sent.Packets[0]);

            Frame received = (Frame)RtpFrame.Acquire(profile);
            received.SequenceNumber = 65535;
            bool done = false;
            foreach (RtpPacket packet in sent.Packets)
            {
                // Each packet is written to bytes, copied into a fresh packet and read again, as a
                // receiver would get it off the wire.
                packet.Write();
                RtpPacket copy = new RtpPacket();
                Buffer.BlockCopy(packet.Buffer, 0, copy.Buffer, 0, packet.Length);
                copy.Length = packet.Length;
                copy.Read();
                // done keeps the result of the last Add, which must be the one that completes the
                // frame.
                done = received.Add(copy);
            }

            // 8 payload bytes per 20-byte packet: three packets, the sequence wrapping past 65535.
            Assert.Equal(3, sent.Count);
            Assert.True(done);
            Assert.Equal("0123456789abcdefghij", Encoding.ASCII.GetString(received.Buffer, 0, received.Length));
            Assert.Equal(new byte[] { 9 }, received.HeaderExtension.GetExtension(2));
        }
    }
}
