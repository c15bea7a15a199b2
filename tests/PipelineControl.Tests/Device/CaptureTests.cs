/*
 * Captures short clips from an in-process device into each supported container through a trigger
 * engine and reads each file back with that format's own reader. Capture builds a TriggerEngine on
 * a Pipeline's presentation, starts a manual trigger once the engine has a time, waits for the
 * clip to close, and stops the engine in a finally block. AssertFrames then checks the frame count
 * and that start plus count lands on the clip's end. Other tests cover stopping a clip early, a
 * time-code break splitting the capture, and a device that stops sending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obratia.Soa.IO;
using Obratia.Soa.Media;
using Obratia.Soa.Media.Mxf;
using Obratia.Soa.Pipeline;
using PipelineDevice;
using Xunit;
using BinaryReader = Obratia.Soa.IO.BinaryReader;
using Mp4Reader = Obratia.Soa.Media.Mp4.Reader;
using TifoReader = Obratia.Soa.Media.Tifo.Reader;

namespace PipelineControl.Tests.Engines
{
    /// <summary>
    /// A manual trigger of a trigger engine captures 25 frames from the stand-in into each container;
    /// the file is read back. The trigger starts the clip on the frame after the engine's time, which
    /// may already be past when the clip is added, so the file holds the clip's last frames: its start
    /// time code and frame count add up to the clip's end.
    /// </summary>
    public class CaptureTests
    {
        /// <summary>
        /// The number of frames each manual clip asks for; AssertFrames accepts up to five fewer
        /// because the clip may start late.
        /// </summary>
        private const int Frames = 25;

        /// <summary>
        /// Captures a clip with a manual trigger and gives it back once its writer has closed.
        /// </summary>
        internal static Clip Capture(Pipeline pipeline, Container container)
        {
            // Session errors arrive through an event and are added under a lock; they are joined
            // into the failure messages so a timeout shows why it happened.
            List<string> errors = new List<string>();
            // The container's path is set to the pipeline's folder so the file is written where
            // Pipeline.Dispose deletes it.
            container.Path = pipeline.Folder;
            TriggerEngine engine = new TriggerEngine { Presentation = pipeline.Presentation, Container = container };
            engine.SessionError += (s, e) => { lock (errors) errors.Add(e.Exception.Message); };
            ManualTrigger trigger = new ManualTrigger(engine);
            engine.Triggers.Add(trigger);
            engine.StartCapture();
            try
            {
                // The clip starts from the engine's time, so the test first waits for one, polling
                // every 50 ms for at most ten seconds.
                Assert.True(Pipeline.Wait(() => engine.Time != null), String.Join("\n", errors));
                trigger.Start("clip", Frames, 1);
                Clip clip = trigger.Clip;
                // Waiting on Failed as well lets a failed clip end the wait at once, so the next
                // assertion reports the wrong state instead of a timeout.
                Assert.True(Pipeline.Wait(() => clip.State == ClipState.Closed || clip.State == ClipState.Failed), String.Join("\n", errors));
                Assert.Equal(ClipState.Closed, clip.State);
                return clip;
            }
            finally
            {
                // Stopping in finally ends the capture session even when an assertion above
                // throws.
                engine.Stop();
            }
        }

        private static void AssertFrames(Clip clip, long count, int start)
        {
            // A count below 20, or above the 25 frames asked for, fails.
            Assert.InRange(count, Frames - 5, Frames);
            // Example: a clip starting at frame 90000 whose first two frames had already passed
            // gives count 23 and start 90002, and 90002 + 23 equals 90000 + 25.
            Assert.Equal(clip.Start.TotalFrames + Frames, start + count);
        }

        /// <summary>
        /// A captured file added to a print list is read as the list reads it: by the reader of its
        /// extension, on the print engine with the document's presentation. Each reads back the start
        /// and length it holds; an essence file holds no time code.
        /// </summary>
        [Theory]
        [InlineData(typeof(MovContainer), true)]
        [InlineData(typeof(MxfGenericContainer), true)]
        [InlineData(typeof(MxfAtomContainer), true)]
        [InlineData(typeof(TifoContainer), true)]
        [InlineData(typeof(Obratia.Soa.Pipeline.EssenceContainer), false)]
        public void CapturedFileReadsBackItsStartAndLengthForAPrintList(Type kind, bool timeCode)
        {
            using (Pipeline pipeline = new Pipeline())
            {
                // Activator creates each container through its parameterless constructor; Capture
                // then sets its path.
                Clip clip = Capture(pipeline, (Container)Activator.CreateInstance(kind));
                PrintEngine engine = new PrintEngine { Presentation = pipeline.Presentation };
                // The reader is chosen from the clip's path; the start and duration asserted below
                // are taken from the reader after ReadIndex, not from the 29.97 drop-frame time
                // code and 0 given to this clip.
                using (Obratia.Soa.Pipeline.Reader reader = Obratia.Soa.Pipeline.Reader.CreateReaderFromClip(new Clip(engine, new TimeCode(29.97, true), 0) { Path = clip.Path }))
                {
                    reader.ReadIndex();
                    // An essence file has no time code, so its expected start is derived from the
                    // duration; this makes the sum check always hold and leaves only the
                    // frame-count range to test.
                    AssertFrames(clip, reader.Duration, timeCode ? reader.Start.TotalFrames : clip.Start.TotalFrames + Frames - reader.Duration);
                }
            }
        }

        [Fact]
        public void ManualTriggerCapturesMxfOp1a()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                Clip clip = Capture(pipeline, new MxfGenericContainer());
                // The device's transport is expected to include the SMPTE time-code RTP header
                // extension.
                Assert.Contains(";extmap=urn:ietf:params:rtp-hdrext:smpte-tc", pipeline.Device.Transport);
                using (FileStream file = File.OpenRead(clip.Path))
                {
                    OperationalPattern1AReader reader = new OperationalPattern1AReader();
                    reader.ReadHeaderPartition(file);
                    Assert.Equal(UL.MXF_OPERATIONAL_PATTERN_1A_MULTITRACK, reader.Header.OperationalPattern);
                    // Exactly one CDCI descriptor among the source package's file descriptors must
                    // be coded as 625-line DV 25.
                    Assert.Equal(UL.IEC_DV_25_625_PICTURE_CODING, reader.GetSourcePackageFileDescriptors().OfType<CDCIEssenceDescriptor>().Single().GetPictureEssenceCoding());
                    Assert.Equal(25.0, reader.GetFrameRate());
                    AssertFrames(clip, reader.GetDuration(), reader.GetStartingTimeCode().TotalFrames);
                }
            }
        }

        [Fact]
        public void ManualTriggerCapturesMov()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                Clip clip = Capture(pipeline, new MovContainer());
                using (FileStream file = File.OpenRead(clip.Path))
                {
                    Obratia.Soa.Media.Mp4.Movie movie = new Mp4Reader().ReadMovie(file);
                    // Exactly one track must hold an image description, and its data format is
                    // expected to read dvcp.
                    Assert.Equal("dvcp", Enumerable.Range(0, movie.TrackCount).Select(i => movie.GetTrack(i).Media.GetSampleDescription(0))
                        .OfType<Obratia.Soa.Media.Mp4.ImageDescription>().Single().DataFormat.ToString());
                }
                // Start and frame count come from LogTests.StartAndFrames, which reads the first
                // time-code sample and the number of video samples.
                int[] startAndFrames = LogTests.StartAndFrames(clip.Path);
                AssertFrames(clip, startAndFrames[1], startAndFrames[0]);
            }
        }

        // A MOV of two mono sound tracks without captions, stopped well before its preallocated
        // length: the file is cut back to the end of its last sample, the second track's.
        [Fact]
        public void ManualTriggerStoppedEarlyCutsTheMovToItsData()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                Presentation presentation = pipeline.Presentation;
                // Two one-channel audio tracks replace the presentation's audio tracks so the MOV
                // holds two sound tracks; the caption track is turned off below.
                presentation.AudioTracks = new List<Presentation.AudioTrack> { new Presentation.AudioTrack(presentation.AudioFormat, 1), new Presentation.AudioTrack(presentation.AudioFormat, 1) };
                TriggerEngine engine = new TriggerEngine { Presentation = presentation, Container = new MovContainer { Path = pipeline.Folder, InsertCaptionTrack = false } };
                ManualTrigger trigger = new ManualTrigger(engine);
                engine.Triggers.Add(trigger);
                engine.StartCapture();
                Clip clip;
                try
                {
                    Assert.True(Pipeline.Wait(() => engine.Time != null));
                    // Asking for 3000 frames makes the clip far longer than the test lets it run,
                    // so the stop below cuts it short.
                    trigger.Start("clip", 3000, 1);
                    clip = trigger.Clip;
                    // The trigger is stopped once the clip has reached 25 frames, and before the
                    // engine itself is stopped.
                    Assert.True(Pipeline.Wait(() => clip.CurrentFrame >= Frames));
                    trigger.Stop();
                }
                finally
                {
                    engine.Stop();
                }
                using (FileStream file = File.OpenRead(clip.Path))
                {
                    Obratia.Soa.Media.Mp4.Movie movie = new Mp4Reader().ReadMovie(file);
                    // The end of the data is the largest offset plus size of any track's last
                    // sample; any preallocated space left after it would make the file longer.
                    long end = Enumerable.Range(0, movie.TrackCount).Select(i => movie.GetTrack(i).Media).Max(m => m.GetSampleOffset(m.SampleCount - 1) + m.GetSampleSize(m.SampleCount - 1));
                    Assert.Equal(end, file.Length);
                }
            }
        }

        [Fact]
        public void ManualTriggerCapturesAvidOpAtomMxf()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                Clip clip = Capture(pipeline, new MxfAtomContainer());
                using (FileStream file = File.OpenRead(clip.Path))
                {
                    OperationalPatternAtomReader reader = new OperationalPatternAtomReader();
                    reader.ReadHeaderPartition(file);
                    Assert.Equal(UL.MXF_OPERATIONAL_PATTERN_ATOM_MULTIPLE_ESSENCE, reader.Header.OperationalPattern);
                    // 144000 matches the FrameSize that the Pipeline's default Format gives the
                    // device.
                    Assert.Equal(144000u, reader.GetDataLength());
                    Assert.Equal(25.0, reader.GetFrameRate());
                    // The start is kept only as the file package clip's start position, which Obratia.Soa.Media's
                    // reader does not give back.
                    Assert.InRange(reader.GetTrackSequence(reader.GetMaterialPackageTrack()).GetDuration(), Frames - 5, Frames);
                }
                // The folder must hold exactly two files whose names are clip0 followed by one
                // more character and .mxf.
                Assert.Equal(2, Directory.GetFiles(pipeline.Folder, "clip0?.mxf").Length);
            }
        }

        [Fact]
        public void ManualTriggerCapturesTifo()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                Clip clip = Capture(pipeline, new TifoContainer());
                using (FileStream file = File.OpenRead(clip.Path))
                {
                    TifoReader reader = new TifoReader(file);
                    reader.BeginRead();
                    // The first track's format is expected to be the Avid variant of PAL DV.
                    Assert.Equal((uint)VideoFormat.DvPalAvid, reader.Tracks[0].Format);
                    List<Obratia.Soa.Media.Tifo.VideoFrame> video = new List<Obratia.Soa.Media.Tifo.VideoFrame>();
                    // Frames are read until ReadFrame returns null; only video frames are
                    // collected, and the time code of the first one is the start.
                    for (Obratia.Soa.Media.Tifo.Frame frame = reader.ReadFrame(false); frame != null; frame = reader.ReadFrame(false))
                        if (frame is Obratia.Soa.Media.Tifo.VideoFrame)
                            video.Add((Obratia.Soa.Media.Tifo.VideoFrame)frame);
                    AssertFrames(clip, video.Count, video[0].TimeCode.TotalFrames);
                }
            }
        }

        [Fact]
        public void ManualTriggerCapturesSV3()
        {
            // A 720x576 Motion JPEG format at 25 frames a second, non-drop, takes the place of the
            // DV format so the SV3 container receives JPEG frames.
            Format jpeg = new Format { Video = "jpeg", Width = 720, Height = 576, Clock = 25, Duration = 1, Modulus = 25, Drop = false };
            using (Pipeline pipeline = new Pipeline(jpeg, VideoFormat.MotionJpegA))
            {
                Clip clip = Capture(pipeline, new SV3Container());
                // The control file: size, rate, frame count, codec, audio, then the time code
                // discontinuities (frame, hours, minutes, seconds, frames), the first at frame 0.
                BinaryReader control = new BinaryReader(File.OpenRead(System.IO.Path.ChangeExtension(clip.Path, "vcc")), ByteOrder.BigEndian);
                using (control)
                {
                    Assert.Equal(Obratia.Soa.Media.SV3.VidCacheControlHeader.Signature, control.ReadBytes(8));
                    control.ReadBytes(8);
                    uint count = control.ReadUInt32();
                    Assert.Equal((uint)Obratia.Soa.Media.SV3.VideoCodec.MotionJPEG, control.ReadUInt32());
                    control.ReadBytes(4 * 5);
                    // The 1 and 0 that follow match a single time-code discontinuity at frame 0;
                    // its four bytes of hours, minutes, seconds and frames are read next.
                    Assert.Equal(1, control.ReadInt32());
                    Assert.Equal(0u, control.ReadUInt32());
                    byte[] start = control.ReadBytes(4);
                    // The digits are converted with the device's own Format, so the start in
                    // frames uses the same rate as the clip.
                    AssertFrames(clip, count, pipeline.Device.Format.FromDigits(start[0], start[1], start[2], start[3]));
                }
                byte[] cache = File.ReadAllBytes(System.IO.Path.ChangeExtension(clip.Path, "vid"));
                // Bytes 16 and 17 of the .vid cache are expected to hold the JPEG start-of-image
                // marker.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, cache.Skip(16).Take(2));
            }
        }

        [Fact]
        public void ManualTriggerCapturesRawEssence()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                Clip clip = Capture(pipeline, new Obratia.Soa.Pipeline.EssenceContainer());
                byte[] essence = File.ReadAllBytes(clip.Path);
                // The essence file is expected to be 144000-byte frames one after another, so its
                // length is a whole number of frames and each frame begins with the same four
                // bytes.
                Assert.Equal(0, essence.Length % 144000);
                for (int at = 0; at < essence.Length; at += 144000)
                    Assert.Equal(new byte[] { 0x1F, 0x07, 0x00, 0xBF }, essence.Skip(at).Take(4));
                Assert.InRange(essence.Length / 144000, Frames - 5, Frames);
            }
        }
    
        [Fact]
        public void TimeCodeBreakSplitsTheCaptureIntoTwoClips()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                Obratia.Soa.Pipeline.EssenceContainer container = new Obratia.Soa.Pipeline.EssenceContainer { Path = pipeline.Folder };
                TriggerEngine engine = new TriggerEngine { Presentation = pipeline.Presentation, Container = container };
                BreakTrigger trigger = new BreakTrigger(engine);
                engine.Triggers.Add(trigger);
                // TriggerDocumentViewModel's session-event handler resets the trigger whose clip closes.
                engine.SessionEvent += (s, e) => { if ((e is ClipCloseEventArgs || e is ClipErrorEventArgs) && trigger.Clip == ((ClipEventArgs)e).Clip) trigger.Reset(); };
                engine.StartCapture();
                try
                {
                    Assert.True(Pipeline.Wait(() => engine.Time != null));
                    trigger.Start("take", 1000);
                    Clip first = trigger.Clip;
                    Assert.True(Pipeline.Wait(() => first.CurrentFrame >= 5));
                    // 02:00:00:00 is 180000 frames at 25 frames a second, an hour past the tape's
                    // 01:00:00:00 start.
                    int second = pipeline.Device.Format.FromDigits(2, 0, 0, 0);
                    pipeline.Device.Deck.Break(second);
                    // The wait ends only when a different clip is open and the engine's time is
                    // more than five frames past the break, so the first clip has had time to
                    // close.
                    Assert.True(Pipeline.Wait(() => trigger.Clip != first && trigger.Clip.State == ClipState.Opened && engine.Time.TotalFrames > second + 5));
                    Assert.Equal(ClipState.Closed, first.State);
                    // The new clip is expected to start exactly on the frame of the break.
                    Assert.Equal(second, trigger.Clip.Start.TotalFrames);
                    trigger.Stop();
                }
                finally
                {
                    engine.Stop();
                }
                string[] files = Directory.GetFiles(pipeline.Folder).Select(System.IO.Path.GetFileName).OrderBy(f => f).ToArray();
                Assert.Equal(2, files.Length);
                Assert.Equal("take.essence", files[0]);
                Assert.EndsWith("_02-00-00-00.essence", files[1]);
                // Each file must hold at least five 144000-byte frames, matching the five frames
                // each clip was allowed to reach.
                Assert.All(files, f => Assert.True(new FileInfo(System.IO.Path.Combine(pipeline.Folder, f)).Length >= 5 * 144000));
            }
        }

        [Fact]
        public void DeviceGoingSilentEndsTheSessionWithAnError()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                // With Retries set to 1, the test waits for the Retry state, which the engine is
                // expected to reach once the device stops sending.
                TriggerEngine engine = new TriggerEngine { Presentation = pipeline.Presentation, Container = new MovContainer { Path = pipeline.Folder }, Retries = 1 };
                List<EngineErrorEventArgs> errors = new List<EngineErrorEventArgs>();
                engine.SessionError += (s, e) => { lock (errors) errors.Add(e); };
                engine.StartCapture();
                try
                {
                    Assert.True(Pipeline.Wait(() => engine.Time != null));
                    // Silent is set only after the engine has a time, so the error comes from a
                    // capture that is already running.
                    pipeline.Device.Silent = true;
                    Assert.True(Pipeline.Wait(() => engine.State == EngineState.Retry));
                    lock (errors)
                        Assert.Equal(EngineOperation.Capture, Assert.Single(errors).Operation);
                }
                finally
                {
                    engine.Stop();
                }
            }
        }
    }
}
