using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OperationalPatternAtomReader = Obratia.Soa.Media.Mxf.OperationalPatternAtomReader;
using Obratia.Soa.Net;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
using Xunit;

namespace PipelineControl.Tests.Pipeline
{
    public class ContainerTests
    {
        static readonly Presentation Raw240 = ClipFiles.Presentation(VideoFormat.Raw, HorizontalResolution.S320, VerticalResolution.p240, 25);

        // Each MOV writer style on SAN storage (the ring buffer): 30 frames at 10:00:00:00, read
        // back from the middle by time code.
        [Theory]
        [InlineData("open")]
        [InlineData("closed")]
        [InlineData("segmented")]
        public void MovClipWrittenByEachStyleReadsBackFramesByTimeCode(string style)
        {
            MovContainer container = new MovContainer();
            container.Style = style == "open" ? MovWriter.Open : style == "closed" ? MovWriter.Closed : MovWriter.Segmented;
            using (ClipFiles files = new ClipFiles(container, Raw240))
            {
                TimeCode start = TimeCode.Parse("10:00:00:00@25");
                Clip clip = files.Write("clip", start, 30);
                Assert.Empty(files.Errors);
                Assert.Equal(ClipState.Closed, clip.State);

                Clip part = new Clip(files.Engine, start + 10, 5) { Path = clip.Path };
                int[][] read = files.Read(part, 5);
                Assert.Empty(files.Errors);
                Assert.Equal(new[] { 10, 11, 12, 13, 14 }, read[0]);
                Assert.Equal(new[] { 10, 11, 12, 13, 14 }, read[1]);
            }
        }
    
        // 29.97 frames per second with two stereo tracks of 24 bit little-endian sound: the
        // channels go into two sound tracks, in the 1602, 1601... sample cadence, and come back.
        [Fact]
        public void MovClipSplitsChannelsIntoAudioTracksAtNtscCadence()
        {
            Presentation presentation = ClipFiles.Presentation(VideoFormat.DvNtsc, HorizontalResolution.C720, VerticalResolution.i480, 29.97);
            presentation.AudioFormat = AudioFormat.In24LittleEndian;
            presentation.Channels = 4;
            presentation.AudioTracks = new List<Presentation.AudioTrack> { new Presentation.AudioTrack(presentation.AudioFormat, 2), new Presentation.AudioTrack(presentation.AudioFormat, 2) };
            MovContainer container = new MovContainer();
            container.Style = MovWriter.Closed;
            using (ClipFiles files = new ClipFiles(container, presentation))
            {
                TimeCode start = TimeCode.Parse("01:00:00;00");
                Clip clip = files.Write("clip", start, 31);
                Assert.Empty(files.Errors);

                int[][] read = files.Read(new Clip(files.Engine, start + 20, 5) { Path = clip.Path }, 5);
                Assert.Empty(files.Errors);
                Assert.Equal(new[] { 20, 21, 22, 23, 24 }, read[0]);
                Assert.Equal(new[] { 20, 21, 22, 23, 24 }, read[1]);
                Obratia.Soa.Media.Mp4.Movie movie;
                using (FileStream stream = File.OpenRead(clip.Path))
                    movie = new Obratia.Soa.Media.Mp4.Reader().ReadMovie(stream);
                Assert.Equal(2, Enumerable.Range(0, movie.TrackCount).Count(i => movie.GetTrack(i).Media.MediaType == Obratia.Soa.Media.Mp4.Media.SoundMediaType));
            }
        }

        // MXF OP-1a (SMPTE 379M generic container, DV 25 PAL with AES3 sound) on SAN storage,
        // open (header written once) and closed (footer, then the header rewritten). The reader
        // gives the frame of the time code asked for, not of its own position.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MxfGenericContainerClipReadsBackFramesByTimeCode(bool closed)
        {
            MxfGenericContainer container = new MxfGenericContainer();
            container.Style = closed ? MxfGenericContainerWriter.Closed : MxfGenericContainerWriter.Open;
            Presentation presentation = ClipFiles.Presentation(VideoFormat.DVC25_25_PAL, HorizontalResolution.C720, VerticalResolution.i576, 25);
            using (ClipFiles files = new ClipFiles(container, presentation))
            {
                TimeCode start = TimeCode.Parse("10:00:00:00@25");
                Clip clip = files.Write("clip", start, 20);
                Assert.Empty(files.Errors);
                Assert.Equal(ClipState.Closed, clip.State);

                Clip part = new Clip(files.Engine, start + 5, 3) { Path = clip.Path };
                int[][] read = files.Read(part, 3);
                Assert.Empty(files.Errors);
                Assert.Equal(new[] { 5, 6, 7 }, read[0]);
                Assert.Equal(new[] { 5, 6, 7 }, read[1]);

                Reader reader = container.GetReader(clip);
                reader.ReadIndex();
                reader.BeginMedia(start + 5);
                Assert.Equal(12, reader.GetFrameForTimeCode(start + 12));
                reader.EndMedia();
            }
        }
    
        // Avid OP-Atom (one MXF file per essence) on SAN storage: the video file holds each frame
        // at the offset its index gives, and every audio channel has its own file. The open style
        // first lays out the whole clip (100 frames, past the ring buffer) and is cut to the 10
        // frames written.
        [Fact]
        public void MxfAtomContainerClipWritesOneFilePerEssence()
        {
            MxfAtomContainer container = new MxfAtomContainer();
            container.StorageModel = StorageModel.SAN;
            Presentation presentation = ClipFiles.Presentation(VideoFormat.IEC_DV25_625_50, HorizontalResolution.C720, VerticalResolution.i576, 25);
            using (ClipFiles files = new ClipFiles(container, presentation))
            {
                Clip clip = files.Write("clip", TimeCode.Parse("10:00:00:00@25"), 10, 100);
                Assert.Empty(files.Errors);
                Assert.Equal(ClipState.Closed, clip.State);
                Assert.Equal(1 + presentation.Channels, clip.MediaFilePaths.Count);
                Assert.InRange(new FileInfo(clip.Path).Length, 10 * 144000, 11 * 144000);

                using (FileStream stream = File.OpenRead(clip.Path))
                {
                    OperationalPatternAtomReader reader = new OperationalPatternAtomReader();
                    reader.ReadHeaderPartition(stream);
                    reader.ReadBodyPartition(stream);
                    Assert.Equal(10, reader.GetTrackSequence(reader.GetMaterialPackageTrack()).GetDuration());
                    Assert.Equal(144000u, reader.GetDataLength());
                    stream.Position = reader.GetDataOffset(stream, 7);
                    Assert.Equal(7, stream.ReadByte());
                }
            }
        }

        // A reference movie over an Avid OP-Atom clip of two mono tracks: its video samples start
        // at the video file's essence and its first sound track's at the first channel file's.
        [Fact]
        public void ReferenceMovieStartsAtTheMxfAtomEssence()
        {
            MxfAtomContainer container = new MxfAtomContainer();
            Presentation presentation = ClipFiles.Presentation(VideoFormat.IEC_DV25_625_50, HorizontalResolution.C720, VerticalResolution.i576, 25);
            presentation.AudioTracks = new List<Presentation.AudioTrack> { new Presentation.AudioTrack(AudioFormat.Twos, 1), new Presentation.AudioTrack(AudioFormat.Twos, 1) };
            using (ClipFiles files = new ClipFiles(container, presentation))
            {
                TimeCode start = TimeCode.Parse("10:00:00:00@25");
                Clip clip = new Clip(files.Engine, start, 5) { Name = "clip", Path = Path.Combine(files.Directory, "clip.mxf") };
                MxfAtomWriter mxf = (MxfAtomWriter)container.GetWriter(clip, start, 5);
                mxf.WriteIndex(start);
                clip.Path = Path.Combine(files.Directory, "clip.mov");
                ReferenceMovWriter mov = (ReferenceMovWriter)new MovContainer { Style = MovWriter.Reference, Path = files.Directory }.GetWriter(clip, start, 5);
                mov.ReferenceWriter = mxf;
                mov.WriteIndex(start);
                mov.BeginMedia(start);
                mov.EndMedia();
                mxf.BeginMedia(start);
                mxf.EndMedia();

                Obratia.Soa.Media.Mp4.Movie movie;
                using (FileStream stream = File.OpenRead(clip.Path))
                    movie = new Obratia.Soa.Media.Mp4.Reader().ReadMovie(stream);
                var tracks = Enumerable.Range(0, movie.TrackCount).Select(i => movie.GetTrack(i).Media);
                Assert.Equal(mxf.VideoBaseOffset, tracks.First(m => m.MediaType == Obratia.Soa.Media.Mp4.Media.VideoMediaType).GetSampleOffset(0));
                Assert.Equal(mxf.AudioBaseOffsets[0], tracks.First(m => m.MediaType == Obratia.Soa.Media.Mp4.Media.SoundMediaType).GetSampleOffset(0));
            }
        }

        // The MXF containers take only mono tracks, whichever track is not; the one-file-per-
        // essence containers answer an empty track list (the audio panel's two-per-track layout
        // of one channel) with no instead of throwing.
        [Fact]
        public void MxfContainersTakeOnlyMonoTracks()
        {
            var monoThenStereo = new List<Presentation.AudioTrack> { new Presentation.AudioTrack(AudioFormat.Int16Little, 1), new Presentation.AudioTrack(AudioFormat.Int16Little, 2) };
            Assert.False(new MxfGenericContainer().SupportsAudioTracks(monoThenStereo));
            Assert.False(new MxfAtomContainer().SupportsAudioTracks(monoThenStereo));
            Assert.False(new MxfAvidContainer().SupportsAudioTracks(monoThenStereo));
            Assert.False(new MxfAtomContainer().SupportsAudioTracks(new List<Presentation.AudioTrack>()));
            Assert.False(new MxfAvidContainer().SupportsAudioTracks(new List<Presentation.AudioTrack>()));
        }
    
        // Tifo on SAN storage (DV 25 NTSC stored under the Avid DV code), read back in order,
        // with and without audio tracks.
        [Fact]
        public void TifoClipReadsBackFramesInOrder()
        {
            Presentation presentation = ClipFiles.Presentation(VideoFormat.DvNtsc, HorizontalResolution.C720, VerticalResolution.i480, 29.97);
            using (ClipFiles files = new ClipFiles(new TifoContainer(), presentation))
            {
                TimeCode start = TimeCode.Parse("01:00:00;00");
                Clip clip = files.Write("clip", start, 12);
                Assert.Empty(files.Errors);
                Assert.Equal(ClipState.Closed, clip.State);

                // The container gives no reader; the reader comes from the file's extension and
                // reads the frames in file order.
                Reader reader = Reader.CreateReaderFromClip(clip);
                reader.ReadIndex();
                reader.BeginMedia(start);
                int[][] read = files.Read(reader, start, 3);
                Assert.Equal(new[] { 0, 1, 2 }, read[0]);
                Assert.Equal(new[] { 0, 1, 2 }, read[1]);

                presentation.AudioTracks = new List<Presentation.AudioTrack>();
                reader = Reader.CreateReaderFromClip(files.Write("silent", start, 12));
                reader.ReadIndex();
                reader.BeginMedia(start);
                Assert.Equal(new[] { 0, 1, 2 }, files.Read(reader, start, 3)[0]);
            }
        }

        // SV3 (Motion JPEG A): the frame index file points at each frame's length in the cache file, and
        // the control file's header counts the frames.
        [Fact]
        public void Sv3ClipIndexesEachFrameInTheCacheFile()
        {
            Presentation presentation = ClipFiles.Presentation(VideoFormat.MotionJpegA, HorizontalResolution.C720, VerticalResolution.i486, 29.97);
            presentation.AudioFormat = AudioFormat.Sowt;
            using (ClipFiles files = new ClipFiles(new SV3Container(), presentation))
            {
                Clip clip = files.Write("clip", TimeCode.Parse("01:00:00;00"), 4);
                Assert.Empty(files.Errors);
                Assert.Equal(ClipState.Closed, clip.State);

                byte[] control = File.ReadAllBytes(Path.ChangeExtension(clip.Path, "vcc"));
                Assert.Equal(4, control[16] << 24 | control[17] << 16 | control[18] << 8 | control[19]);
                byte[] index = File.ReadAllBytes(Path.ChangeExtension(clip.Path, "vfi"));
                byte[] cache = File.ReadAllBytes(Path.ChangeExtension(clip.Path, "vid"));
                Assert.Equal(8 + 4 * 8, index.Length);
                for (int frame = 0; frame < 4; frame++)
                    Assert.Equal(frame, cache[System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt64(index, 8 + 8 * frame)) + 4]);
            }
        }

        // Raw essence on SAN storage: the video frames one after another, read back in order by
        // the essence reader, with silent audio.
        [Fact]
        public void EssenceClipReadsBackVideoFramesInOrder()
        {
            EssenceContainer container = new EssenceContainer();
            container.StorageModel = StorageModel.SAN;
            Presentation presentation = ClipFiles.Presentation(VideoFormat.DVPAL, HorizontalResolution.C720, VerticalResolution.i576, 25);
            using (ClipFiles files = new ClipFiles(container, presentation))
            {
                TimeCode start = TimeCode.Parse("10:00:00:00@25");
                Clip clip = files.Write("clip", start, 5);
                Assert.Empty(files.Errors);
                Assert.Equal(5 * 144000, new FileInfo(clip.Path).Length);

                Reader reader = Reader.CreateReaderFromClip(clip);
                Assert.Equal(5, reader.Duration);
                reader.ReadIndex();
                reader.BeginMedia(start);
                PcmAudioFrame audio = (PcmAudioFrame)RtpFrame.Acquire(container.GetAudioProfile(presentation));
                audio.Samples = 1920;
                for (int frame = 0; frame < 5; frame++)
                {
                    RtpVideoFrame video = (RtpVideoFrame)RtpFrame.Acquire(container.GetVideoProfile(presentation));
                    reader.ReadMedia(start + frame, video, audio, null);
                    Assert.Equal(frame, video.Buffer[0]);
                    Assert.Equal(0, audio.Buffer[0]);
                }
                reader.EndMedia();
            }
        }

        static Writer BufferWriter(ClipFiles files, string path)
        {
            Clip clip = new Clip(files.Engine, TimeCode.Parse("10:00:00:00@25"), 1) { Path = path };
            return files.Engine.Container.GetWriter(clip, clip.Start, 1);
        }

        // The disk buffer of a buffered container, its ring 2 MiB (CircularStreamSize 21): while
        // the copy lags (behind a first stream still open), a write over bytes not yet copied is
        // refused; the bytes it holds are copied once the copy gets there.
        [Fact]
        public void CircularDiskBufferRefusesToOverwriteBytesNotYetCopied()
        {
            using (ClipFiles files = new ClipFiles(new EssenceContainer(), Raw240))
            {
                Obratia.Soa.Pipeline.Buffer buffer = new Obratia.Soa.Pipeline.Buffer { Path = files.Directory, CircularStreamSize = 21 };
                buffer.Start();
                WriterStream first = buffer.GetWriterStream(BufferWriter(files, Path.Combine(files.Directory, "first.bin")));
                WriterStream second = buffer.GetWriterStream(BufferWriter(files, Path.Combine(files.Directory, "second.bin")));
                byte[][] data = { Enumerable.Repeat((byte)1, 1 << 20).ToArray(), Enumerable.Repeat((byte)2, 1 << 20).ToArray() };
                try
                {
                    foreach (byte[] megabyte in data)
                    {
                        second.Write(megabyte, 0, megabyte.Length);
                        second.Commit(second.Length);
                    }
                    Assert.Throws<IOException>(() => second.Write(new byte[1 << 20], 0, 1 << 20));
                }
                finally
                {
                    first.Close();
                    second.Close();
                    buffer.Stop();
                }
                Assert.Equal(data[0].Concat(data[1]), File.ReadAllBytes(Path.Combine(files.Directory, "second.bin")));
            }
        }

        // The disk buffer's copy goes on after a clip path in a missing folder: that stream's
        // error is reported, its temporary file removed, and the next stream copied.
        [Fact]
        public void DiskBufferCopiesTheNextStreamAfterATargetThatCannotBeCreated()
        {
            using (ClipFiles files = new ClipFiles(new EssenceContainer(), Raw240))
            {
                string temp = Path.Combine(files.Directory, "temp");
                Directory.CreateDirectory(temp);
                Obratia.Soa.Pipeline.Buffer buffer = new Obratia.Soa.Pipeline.Buffer { Path = temp };
                buffer.Start();
                WriterStream first = buffer.GetWriterStream(BufferWriter(files, Path.Combine(files.Directory, "first.bin")));
                byte[] data = { 1, 2, 3 };
                foreach (string path in new[] { Path.Combine(files.Directory, "missing", "clip.bin"), Path.Combine(files.Directory, "clip.bin") })
                {
                    WriterStream stream = buffer.GetWriterStream(BufferWriter(files, path));
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
                first.Close();
                buffer.Stop();

                Assert.Equal(data, File.ReadAllBytes(Path.Combine(files.Directory, "clip.bin")));
                Assert.Empty(Directory.GetFiles(temp));
                Assert.Single(files.Errors);
            }
        }

        class BufferedTestContainer : BufferedContainer
        {
            public override string Name { get { return "buffered"; } }
            public override string Extension { get { return "bin"; } }
            public override bool SupportsVideo(VideoFormat format, HorizontalResolution horizontal, VerticalResolution vertical, double rate) { return true; }
            public override RtpProfile GetVideoProfile(Presentation presentation) { return null; }
        }

        // A buffered container's Stop also stops the storage its Start started (NAS: the copy
        // thread).
        [Fact]
        public void BufferedContainerStopStopsItsStorage()
        {
            BufferedTestContainer container = new BufferedTestContainer { StorageModel = StorageModel.NAS, Path = Path.GetTempPath() };
            container.Start();
            container.Stop();
            bool active = container.Storage.IsActive;
            container.Storage.Stop();
            Assert.False(active);
        }
    }
}
