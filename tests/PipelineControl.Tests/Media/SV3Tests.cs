/*
 * Writes an SV3 cache data file and its control file into memory streams, then parses the bytes
 * directly with a big-endian BinaryReader instead of a cache reader. The cache file is checked for
 * its signature and then each frame in the order written. The control file is checked field by
 * field: its header is written twice, and only one discontinuity record follows it.
 */
using System.IO;
using Obratia.Soa.IO;
using BinaryReader = Obratia.Soa.IO.BinaryReader;
using Obratia.Soa.Media;
using Obratia.Soa.Media.SV3;
using Xunit;

namespace PipelineControl.Tests.Media
{
    public class SV3Tests
    {
        // The cache data file (signature, video and audio frames) and the control file (header
        // written first to reserve its place and again at the end, one time code discontinuity).
        [Fact]
        public void CacheAndControlFilesWrittenReadBack()
        {
            MemoryStream cache = new MemoryStream();
            VideoCacheWriter writer = new VideoCacheWriter(cache);
            writer.BeginWrite();
            // The buffer is five bytes but its length is 4, so only the first four are written, as
            // the read-back shows.
            writer.WriteFrame(new VideoFrame(new byte[] { 0xff, 0xd8, 0xff, 0xd9, 0 }, 4));
            writer.WriteFrame(new AudioFrame(new byte[] { 1, 2, 3, 4 }, 4));
            writer.Close();

            // A fresh stream over a copy of the bytes starts reading at position 0.
            BinaryReader reader = new BinaryReader(new MemoryStream(cache.ToArray()), ByteOrder.BigEndian);
            Assert.Equal(Frame.Signature, reader.ReadBytes(8));
            VideoFrame video = new VideoFrame(null, 0);
            video.Read(reader);
            Assert.Equal(new byte[] { 0xff, 0xd8, 0xff, 0xd9 }, video.Buffer);
            AudioFrame audio = new AudioFrame(null, 0);
            audio.Read(reader);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, audio.Buffer);

            MemoryStream control = new MemoryStream();
            VideoCacheControlWriter controlWriter = new VideoCacheControlWriter(control);
            controlWriter.Header.FrameWidth = 720;
            controlWriter.Header.NumFrames = 25;
            controlWriter.WriteHeader();
            TimeCode time = new TimeCode(25, false);
            time.FromString("10:00:00:12");
            controlWriter.WriteTimecodeDiscontinuity(new TimecodeDiscontinuity(7, time));
            controlWriter.WriteHeader();
            byte[] bytes = control.ToArray();

            reader = new BinaryReader(new MemoryStream(bytes), ByteOrder.BigEndian);
            Assert.Equal(VidCacheControlHeader.Signature, reader.ReadBytes(8));
            Assert.Equal(720, reader.ReadUInt16());
            // Skips 2 + 4 header bytes that the test does not set.
            reader.ReadBytes(2 + 4);
            Assert.Equal(25u, reader.ReadUInt32());
            // MotionJPEG is never set here, so it is the writer's default codec.
            Assert.Equal((uint)VideoCodec.MotionJPEG, reader.ReadUInt32());
            reader.ReadBytes(4 * 5);
            // The count reads 1 because the second WriteHeader overwrote the first after the
            // discontinuity was added.
            Assert.Equal(1, reader.ReadInt32());
            // The header is 8 + 2 + 6 + 4 + 4 + 20 + 4 = 48 bytes, and one 8-byte record follows.
            // A total of 56 shows the second header replaced the first rather than being appended.
            Assert.Equal(48 + 8, bytes.Length);
            // The record is frame 7 as a big-endian 32-bit value, then the time code's hours,
            // minutes, seconds and frames, one byte each.
            Assert.Equal(new byte[] { 0, 0, 0, 7, 10, 0, 0, 12 }, reader.ReadBytes(8));
        }
    }
}
