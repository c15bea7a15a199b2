using System;
using System.IO;
using System.Linq;
using Obratia.Soa.Net;
using Obratia.Soa.Pipeline;
using Xunit;

namespace PipelineControl.Tests.Pipeline
{
    public class JpegVideoFrameTests
    {
        class Frame : JpegVideoFrame
        {
            public Frame(JpegVideoProfile profile) : base(profile) { }
            public bool Add(RtpPacket packet) { return Assemble(packet); }
        }

        static RtpPacket Packet(ushort sequence, bool marker, byte[] payload)
        {
            RtpPacket packet = new RtpPacket(new JpegPayload());
            byte[] header = { 0x80, (byte)((marker ? 0x80 : 0) | 26), (byte)(sequence >> 8), (byte)sequence, 0, 0, 0, 0, 0, 0, 0, 0 };
            System.Buffer.BlockCopy(header, 0, packet.Buffer, 0, 12);
            System.Buffer.BlockCopy(payload, 0, packet.Buffer, 12, payload.Length);
            packet.Length = 12 + payload.Length;
            packet.Read();
            return packet;
        }

        static int IndexOf(byte[] data, params byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= data.Length; i++)
                if (data.Skip(i).Take(pattern.Length).SequenceEqual(pattern))
                    return i;
            return -1;
        }

        // An RFC 2435 frame of type 1 (4:2:0), 64 x 48, in two packets: the JPEG headers are made
        // again in front of the scan data, with the tables of the quality factor (the standard
        // tables at 50) or the tables sent in the first packet (quality 255).
        [Theory]
        [InlineData(JpegVideoFrame.Style.Fixed, 50)]
        [InlineData(JpegVideoFrame.Style.SuppressDHT, 255)]
        public void PacketsMakeAJpegPictureOfTheirScanData(JpegVideoFrame.Style style, byte quality)
        {
            byte[] scan = Enumerable.Range(0, 1000).Select(i => (byte)(i % 200)).ToArray();
            byte[] tables = Enumerable.Range(0, 128).Select(i => (byte)(i + 1)).ToArray();
            MemoryStream first = new MemoryStream();
            first.Write(new byte[] { 0, 0, 0, 0, 1, quality, 64 / 8, 48 / 8 }, 0, 8);
            if (quality >= 128)
            {
                first.Write(new byte[] { 0, 0, 0, 128 }, 0, 4);
                first.Write(tables, 0, 128);
            }
            first.Write(scan, 0, 600);
            byte[] second = new byte[] { 0, 0, 600 >> 8, 600 & 0xff, 1, quality, 64 / 8, 48 / 8 }.Concat(scan.Skip(600)).ToArray();

            Frame frame = new Frame(new JpegVideoProfile(64 * 48 * 2, 25, 1, style));
            Assert.False(frame.Add(Packet(0, false, first.ToArray())));
            Assert.True(frame.Add(Packet(1, true, second)));
            byte[] jpeg = frame.Buffer.Take(frame.Length).ToArray();

            Assert.Equal(new byte[] { 0xff, 0xd8 }, jpeg.Take(2));
            byte[] luma = quality >= 128 ? tables.Take(64).ToArray() : new byte[] { 16, 11, 12, 14, 12, 10, 16, 14 };
            Assert.True(IndexOf(jpeg, new byte[] { 0xff, 0xdb, 0, 67, 0 }.Concat(luma).ToArray()) > 0);
            Assert.True(IndexOf(jpeg, 0xff, 0xc0, 0, 17, 8, 0, 48, 0, 64, 3, 0, 0x22) > 0);
            Assert.Equal(style == JpegVideoFrame.Style.Fixed, IndexOf(jpeg, 0xff, 0xc4) > 0);
            int sos = IndexOf(jpeg, 0xff, 0xda);
            Assert.Equal(scan.Concat(new byte[] { 0xff, 0xd9 }), jpeg.Skip(sos + 2 + 12));
        }
    }
}
