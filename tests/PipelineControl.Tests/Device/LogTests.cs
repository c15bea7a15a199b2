using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
using Xunit;
using Mp4 = Obratia.Soa.Media.Mp4;

namespace PipelineControl.Tests.Engines
{
    public class LogTests
    {
        /// <summary>Start time code and frame count of a MOV clip (its time-code sample and video samples).</summary>
        internal static int[] StartAndFrames(string path)
        {
            using (FileStream file = File.OpenRead(path))
            {
                Mp4.Movie movie = new Mp4.Reader().ReadMovie(file);
                Mp4.Media[] media = Enumerable.Range(0, movie.TrackCount).Select(i => movie.GetTrack(i).Media).ToArray();
                Mp4.Media video = media.Single(m => m.GetSampleDescription(0) is Mp4.ImageDescription);
                Mp4.Media timeCode = media.Single(m => m.GetSampleDescription(0) is Mp4.Apple.TimeCodeDescription);
                byte[] sample = new byte[4];
                file.Position = timeCode.GetSampleOffset(0);
                file.Read(sample, 0, 4);
                return new[] { sample[0] << 24 | sample[1] << 16 | sample[2] << 8 | sample[3], (int)video.SampleCount };
            }
        }

        /// <summary>
        /// A log engine on the device, one second of preroll, no postroll, capturing the clips to
        /// MOV; it accepts the tape name and takes manual control when offered, and logs the device
        /// events and session errors. The test body runs while it captures.
        /// </summary>
        static void Log(Pipeline pipeline, Func<LogEngine, Clip[]> clips, Action<LogEngine, List<string>> body)
        {
            LogEngine engine = new LogEngine { Presentation = pipeline.Presentation, Container = new MovContainer { Path = pipeline.Folder } };
            List<string> events = new List<string>();
            engine.SessionError += (s, e) => { lock (events) events.Add(e.Exception.ToString()); };
            engine.SessionEvent += (s, e) =>
            {
                DeviceTapeNameEventArgs name = e as DeviceTapeNameEventArgs;
                if (name != null)
                    name.Accepted = true;
                if (e is DeviceManualAlertEventArgs)
                    ((DeviceManualAlertEventArgs)e).Manual = true;
                if (e is DeviceEventArgs)
                    lock (events) events.Add(e.GetType().Name + (name != null ? " " + name.Name : e is DeviceFailureEventArgs ? " " + ((DeviceFailureEventArgs)e).Failure : ""));
            };
            engine.Device.Preroll = 1;
            engine.Device.Postroll = 0;
            engine.Device.Proximity = 0;
            engine.Device.AutoEject = true;
            foreach (Clip clip in clips(engine))
                engine.Add(clip);
            engine.StartCapture();
            try
            {
                body(engine, events);
            }
            finally
            {
                engine.Stop();
            }
        }

        static bool Done(LogEngine engine)
        {
            return engine.Device.State == LogEngine.DeviceController.ControllerState.Done && engine.State == EngineState.Idle;
        }

        /// <summary>
        /// The log engine asks for the tape, cues the deck to each logged clip less the preroll,
        /// plays, captures the clip between its in and out points, stops, and ejects the tape at the
        /// end: two clips ten seconds apart on the tape are captured in two passes.
        /// </summary>
        [Fact]
        public void LoggedClipsAreCapturedFromTheDeck()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                TimeCode first = TimeCode.Parse("01:00:10:00@25"), second = TimeCode.Parse("01:00:20:00@25");
                Log(pipeline, log => new[] { new Clip(log, second, 10) { Name = "second", Tape = "A001" }, new Clip(log, first, 10) { Name = "first", Tape = "A001" } }, (engine, events) =>
                {
                    Assert.True(Pipeline.Wait(() => Done(engine)), String.Join("\n", events));
                    lock (events)
                        Assert.Equal(new[] { "DeviceTapeNameEventArgs A001" }, events);
                });
                Assert.True(pipeline.Device.Deck.TapeOut);
                Assert.Equal(new[] { first.TotalFrames, 10 }, StartAndFrames(Path.Combine(pipeline.Folder, "first.mov")));
                Assert.Equal(new[] { second.TotalFrames, 10 }, StartAndFrames(Path.Combine(pipeline.Folder, "second.mov")));
            }
        }

        /// <summary>
        /// With the deck's RS-422 cable out and the time code not taken from the device, the engine
        /// offers manual control; taken, it sends the deck nothing and captures the clip as the
        /// operator plays the tape through it (here the tape plays on from the start).
        /// </summary>
        [Fact]
        public void ManualControlCapturesWhenTheDeckIsNotConnected()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                pipeline.Presentation.TimeBase = TimeBase.Auto;
                pipeline.Device.Deck.Disconnected = true;
                TimeCode start = new TimeCode(25, false) { TotalFrames = pipeline.Device.Deck.Position + 50 };
                Log(pipeline, log => new[] { new Clip(log, start, 10) { Name = "manual", Tape = "A001" } }, (engine, events) =>
                {
                    Assert.True(Pipeline.Wait(() => Done(engine)), String.Join("\n", events));
                    lock (events)
                        Assert.Equal(new[] { "DeviceManualAlertEventArgs", "DeviceTapeNameEventArgs A001" }, events);
                });
                Assert.False(pipeline.Device.Deck.TapeOut);
                Assert.Equal(new[] { start.TotalFrames, 10 }, StartAndFrames(Path.Combine(pipeline.Folder, "manual.mov")));
            }
        }

        /// <summary>A deck switched to local while it plays a clip fails the capture as a local failure.</summary>
        [Fact]
        public void DeckSwitchedToLocalIsADeviceFailure()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                Log(pipeline, log => new[] { new Clip(log, TimeCode.Parse("01:00:10:00@25"), 10) { Name = "local", Tape = "A001" } }, (engine, events) =>
                {
                    Assert.True(Pipeline.Wait(() => engine.Device.State == LogEngine.DeviceController.ControllerState.Play), String.Join("\n", events));
                    pipeline.Device.Deck.Local = true;
                    Assert.True(Pipeline.Wait(() => engine.Device.State == LogEngine.DeviceController.ControllerState.Failure), String.Join("\n", events));
                    lock (events)
                        Assert.Equal(new[] { "DeviceTapeNameEventArgs A001", "DeviceFailureEventArgs Local" }, events);
                });
            }
        }
    }
}
