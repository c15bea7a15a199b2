/*
 * Writes QuickTime movies into a MemoryStream with Mp4.Writer and reads them back with Mp4.Reader.
 * Tracks, media, data references and sample descriptions are set up first. Then the file type box
 * is written, the media data box is opened, samples are written and registered by their stream
 * offsets, and the box is closed. Finally each track gets its edit and the movie box goes last.
 * The reader reads from position zero, and the tests compare descriptions, sample counts, sizes,
 * offsets and durations with what was written, including durations beyond 32 bits.
 */
using System.IO;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Mp4;
using Obratia.Soa.Media.Mp4.Apple;
using Xunit;

namespace PipelineControl.Tests.Media
{
    public class MovTests
    {
        // Three DV frames of different sizes, 1920 stereo samples per frame and a time code track
        // starting at 10:00:00:00, written with Mp4.Writer into one stream and read back.
        [Fact]
        public void MovieWrittenByWriterReadsBackWithItsTracksSamplesAndTimeCode()
        {
            MemoryStream stream = new MemoryStream();
            // The movie time scale is 600 units per second, as the duration check below shows.
            Writer writer = new Writer(FileType.QuickTimeFileType, 0x20050300, 600);
            // One reference is shared by all three media: their samples are written into this same
            // stream and read back by offset.
            AliasDataReference reference = new AliasDataReference(null) { SelfContained = true };

            Track video = writer.Movie.NewTrack();
            video.Width = 720;
            video.Height = 576;
            ImageDescription image = new ImageDescription(BoxType.dvcp) { Width = 720, Height = 576 };
            image.Extensions.Add(new PixelAspectRatio { HorizontalSpacing = 16, VerticalSpacing = 15 });
            // A video time scale of 25 makes each frame one unit.
            Obratia.Soa.Media.Mp4.Media videoMedia = video.NewMedia(Obratia.Soa.Media.Mp4.Media.VideoMediaType, 25);
            videoMedia.AddDataReference(reference);
            videoMedia.AddSampleDescription(image);

            Track sound = writer.Movie.NewTrack();
            // Bytes per frame is 2 channels times 2 bytes.
            SoundDescriptionV1 audio = new SoundDescriptionV1(BoxType.sowt) { Channels = 2, BitsPerSample = 16, SampleRate = 48000, SamplesPerPacket = 1, BytesPerPacket = 2, BytesPerFrame = 4, BytesPerSample = 2 };
            Obratia.Soa.Media.Mp4.Media soundMedia = sound.NewMedia(Obratia.Soa.Media.Mp4.Media.SoundMediaType, 48000);
            soundMedia.AddDataReference(reference);
            soundMedia.AddSampleDescription(audio);

            Track timeCode = writer.Movie.NewTrack();
            Obratia.Soa.Media.Mp4.Media timeCodeMedia = timeCode.NewMedia(Obratia.Soa.Media.Mp4.Media.TimeCodeMediaType, 25);
            timeCodeMedia.AddDataReference(reference);
            // Its arguments read back as time scale, frame duration, modulus and drop frame, the
            // order the TimeCode constructor below takes them.
            timeCodeMedia.AddSampleDescription(new TimeCodeDescription(25, 1, 25, false));
            timeCodeMedia.Information.TimeCodeMediaInfo = new TimeCodeMediaInfo();

            writer.WriteFileType(stream, 0);
            writer.OpenMediaData(stream, stream.Position);
            // One 4-byte time code sample lasting 3 units covers the three video frames at scale
            // 25.
            timeCodeMedia.AddSampleReferences(1, stream.Position, 4, 3, 0);
            // 10:00:00:00 at 25 fps is 36000 s × 25 = 900000, stored big-endian.
            stream.Write(new byte[] { 0x00, 0x0d, 0xbb, 0xa0 }, 0, 4);      // 900000 frames
            long secondAudio = 0;
            for (int i = 0; i < 3; i++)
            {
                // Frames are 1000, 1001 and 1002 bytes, and byte j of frame i holds i + j, so
                // frame 2 begins 2, 3, 4.
                byte[] frame = new byte[1000 + i];
                for (int j = 0; j < frame.Length; j++)
                    frame[j] = (byte)(i + j);
                videoMedia.AddSampleReferences(1, stream.Position, (uint)frame.Length, 1, 0);
                stream.Write(frame, 0, frame.Length);
                // This is where the second frame's audio starts, used to check a sample offset
                // later.
                if (i == 1)
                    secondAudio = stream.Position;
                // 48000 / 25 gives 1920 samples per frame, each 4 bytes lasting one unit.
                soundMedia.AddSampleReferences(1920, stream.Position, 4, 1, 0);
                stream.Write(new byte[1920 * 4], 0, 1920 * 4);
            }
            writer.CloseMediaData(stream, stream.Position, true);
            // Each track's edit spans its whole media duration.
            video.AddMedia(0, videoMedia.Duration);
            sound.AddMedia(0, soundMedia.Duration);
            timeCode.AddMedia(0, timeCodeMedia.Duration);
            writer.WriteMovie(stream, stream.Position);

            stream.Position = 0;
            Reader reader = new Reader();
            Assert.Equal(FileType.QuickTimeFileType, reader.ReadFileType(stream).Brand);
            stream.Position = 0;
            Movie movie = reader.ReadMovie(stream);

            Assert.Equal(3, movie.TrackCount);
            // Three frames of 1/25 s at scale 600 give 72 units.
            Assert.Equal(600 * 3 / 25, movie.Duration);

            Obratia.Soa.Media.Mp4.Media readVideo = movie.GetTrack(0).Media;
            ImageDescription readImage = (ImageDescription)readVideo.GetSampleDescription(0);
            Assert.Equal("dvcp", readImage.DataFormat.ToString());
            Assert.Equal(576, readImage.Height);
            Assert.Equal(15u, ((PixelAspectRatio)readImage.Extensions[0]).VerticalSpacing);
            Assert.Equal(3, readVideo.SampleCount);
            byte[] second = new byte[readVideo.GetSampleSize(2)];
            stream.Position = readVideo.GetSampleOffset(2);
            stream.Read(second, 0, second.Length);
            Assert.Equal(1002, second.Length);
            Assert.Equal(new byte[] { 2, 3, 4 }, new[] { second[0], second[1], second[2] });

            Obratia.Soa.Media.Mp4.Media readSound = movie.GetTrack(1).Media;
            SoundDescriptionV1 readAudio = (SoundDescriptionV1)readSound.GetSampleDescription(0);
            Assert.Equal(AudioFormat.Sowt, (AudioFormat)readAudio.DataFormat.Value);
            Assert.Equal(48000u, readAudio.SampleRate);
            Assert.Equal(4u, readAudio.BytesPerFrame);
            Assert.Equal(3 * 1920, readSound.SampleCount);
            // Sample 1925 is the sixth of the second frame's audio, 5 × 4 bytes past its start.
            Assert.Equal(secondAudio + 5 * 4, readSound.GetSampleOffset(1920 + 5));

            Obratia.Soa.Media.Mp4.Media readTimeCode = movie.GetTrack(2).Media;
            TimeCodeDescription description = (TimeCodeDescription)readTimeCode.GetSampleDescription(0);
            Assert.NotNull(readTimeCode.Information.TimeCodeMediaInfo);
            byte[] sample = new byte[4];
            stream.Position = readTimeCode.GetSampleOffset(0);
            stream.Read(sample, 0, 4);
            TimeCode start = new TimeCode(description.TimeScale, description.FrameDuration, description.Modulus, description.DropFrame);
            // The four big-endian bytes rebuild the 900000 frames, which format back as ten hours.
            start.TotalFrames = sample[0] << 24 | sample[1] << 16 | sample[2] << 8 | sample[3];
            Assert.Equal("10:00:00:00", start.ToString("00:00:00:00"));
        }

        // Two samples of 4000000000 units at the movie's scale of 600: the media, track, movie and
        // edit durations pass 32 bits, so their boxes take the 64-bit layout, sized as written,
        // and the movie reads back.
        [Fact]
        public void MovieLongerThan32BitDurationsReadsBack()
        {
            MemoryStream stream = new MemoryStream();
            Writer writer = new Writer(FileType.QuickTimeFileType, 0x20050300, 600);
            Track video = writer.Movie.NewTrack();
            // Giving the media the movie's scale of 600 makes media, track, movie and edit
            // durations all equal.
            Obratia.Soa.Media.Mp4.Media media = video.NewMedia(Obratia.Soa.Media.Mp4.Media.VideoMediaType, 600);
            media.AddDataReference(new AliasDataReference(null) { SelfContained = true });
            media.AddSampleDescription(new ImageDescription(BoxType.dvcp) { Width = 720, Height = 576 });

            writer.WriteFileType(stream, 0);
            writer.OpenMediaData(stream, stream.Position);
            for (int i = 0; i < 2; i++)
            {
                // Two samples of 4000000000 units total 8000000000, past the 32-bit limit of
                // 4294967295.
                media.AddSampleReferences(1, stream.Position, 4, 4000000000u, 0);
                stream.Write(new byte[4], 0, 4);
            }
            writer.CloseMediaData(stream, stream.Position, true);
            video.AddMedia(0, media.Duration);
            long moov = stream.Position;
            writer.WriteMovie(stream, stream.Position);

            // The movie box declares the bytes written for it.
            byte[] size = new byte[4];
            stream.Position = moov;
            stream.Read(size, 0, 4);
            // The movie box is last in the stream, so its big-endian size field must equal the
            // bytes from its start to the end.
            Assert.Equal(stream.Length - moov, size[0] << 24 | size[1] << 16 | size[2] << 8 | size[3]);

            stream.Position = 0;
            Movie movie = new Reader().ReadMovie(stream);
            // The durations come back whole, so they were stored in 64-bit fields.
            Assert.Equal(8000000000L, movie.Duration);
            Assert.Equal(8000000000L, movie.GetTrack(0).Duration);
            Assert.Equal(8000000000L, movie.GetTrack(0).Media.Duration);
            Assert.Equal(8000000000L, movie.GetTrack(0).Edit.EditList[0].Duration);
            Assert.Equal(2, movie.GetTrack(0).Media.SampleCount);
        }
    }
}
