/*
 * Writes a version 4 TIFO file with a DV video track and a PCM audio track into memory, then reads
 * it back with Reader. The writer needs its tracks, parameters and duration set before BeginWrite.
 * Frames follow, and Close finishes the file. The reader is checked for track formats, sizes and
 * field order, the parameter name, one video and one audio frame, and null once frames run out.
 */
using System.IO;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Tifo;
using Xunit;

namespace PipelineControl.Tests.Media
{
    public class TifoTests
    {
        // A version 4 file with a DV video track and a PCM track, a parameter, one frame each.
        [Fact]
        public void FileWrittenByWriterReadsBackTracksFramesAndTimeCode()
        {
            MemoryStream stream = new MemoryStream();
            Writer writer = new Writer(Tifo.Version4, stream);
            VideoTrack video = new VideoTrack((uint)VideoFormat.DvNtsc, 720, 480, 10, 11, 29.97, VideoTrack.FieldOrder.LowerFieldFirst);
            AudioTrack audio = new AudioTrack((uint)TifoAudioFormat.Pcm16LittleEndian, 2, 16, 2, 48000);
            writer.AddTrack(video);
            writer.AddTrack(audio);
            writer.Parameters.Add(new Parameter("clip", new byte[] { 1, 2, 3 }));
            // The duration is one frame at 29.97 fps.
            writer.Duration = 1 / 29.97;
            writer.BeginWrite();

            // This time code is drop-frame, so it is written with ';' before the frames field.
            TimeCode time = new TimeCode(29.97, true);
            time.FromString("01:02:03;04");
            // The buffer has four bytes but a length of 3, so only 9, 8, 7 should come back.
            writer.WriteFrame(new VideoFrame(video, VideoFrame.Type.I, 0, 0, 1 / 29.97, new byte[] { 9, 8, 7, 6 }, 3) { TimeCode = time });
            // Two samples in 8 bytes; its duration is 2 / 48000 seconds.
            writer.WriteFrame(new AudioFrame(audio, 1, 2, 0, 0, 2 / 48000.0, new byte[] { 1, 0, 2, 0, 3, 0, 4, 0 }, 8));
            writer.Close();

            Reader reader = new Reader(new MemoryStream(stream.ToArray()));
            reader.BeginRead();
            Assert.Equal(2, reader.Tracks.Count);
            VideoTrack readVideo = (VideoTrack)reader.Tracks[0];
            // Written as DvNtsc, the track reads back as Dvc.
            Assert.Equal((uint)VideoFormat.Dvc, readVideo.Format);
            Assert.Equal(480, readVideo.Height);
            Assert.Equal(VideoTrack.FieldOrder.LowerFieldFirst, readVideo.Order);
            Assert.Equal((uint)TifoAudioFormat.Pcm16LittleEndian, reader.Tracks[1].Format);
            Assert.Equal("clip", reader.Parameters[0].Name);

            VideoFrame frame = (VideoFrame)reader.ReadFrame(false);
            Assert.Equal(VideoFrame.Type.I, frame.FrameType);
            // The format string uses ';' too, so a drop-frame time code reads back unchanged.
            Assert.Equal("01:02:03;04", frame.TimeCode.ToString("00:00:00;00"));
            Assert.Equal(new byte[] { 9, 8, 7 }, frame.Buffer);
            AudioFrame sound = (AudioFrame)reader.ReadFrame(false);
            Assert.Equal(2, sound.Samples);
            Assert.Equal(8, sound.Buffer.Length);
            // After the last frame the reader returns null.
            Assert.Null(reader.ReadFrame(false));
        }
    }
}
