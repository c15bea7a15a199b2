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
        /// The log engine asks for the tape, cues the deck to each logged clip less the preroll,
        /// plays, captures the clip between its in and out points, stops, and ejects the tape at the
        /// end: two clips ten seconds apart on the tape are captured in two passes.
        /// </summary>
        [Fact]
        public void LoggedClipsAreCapturedFromTheDeck()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                LogEngine engine = new LogEngine { Presentation = pipeline.Presentation, Container = new MovContainer { Path = pipeline.Folder } };
                List<string> events = new List<string>();
                engine.SessionError += (s, e) => { lock (events) events.Add(e.Exception.ToString()); };
                engine.SessionEvent += (s, e) =>
                {
                    DeviceTapeNameEventArgs name = e as DeviceTapeNameEventArgs;
                    if (name != null)
                        name.Accepted = true;
                    if (e is DeviceEventArgs)
                        lock (events) events.Add(e.GetType().Name + (name != null ? " " + name.Name : ""));
                };
                engine.Device.Preroll = 1;
                engine.Device.Postroll = 0;
                engine.Device.Proximity = 0;
                engine.Device.AutoEject = true;
                TimeCode first = TimeCode.Parse("01:00:10:00@25"), second = TimeCode.Parse("01:00:20:00@25");
                engine.Add(new Clip(engine, second, 10) { Name = "second", Tape = "A001" });
                engine.Add(new Clip(engine, first, 10) { Name = "first", Tape = "A001" });
                engine.StartCapture();
                try
                {
                    Assert.True(Pipeline.Wait(() => engine.Device.State == LogEngine.DeviceController.ControllerState.Done && engine.State == EngineState.Idle), String.Join("\n", events));
                }
                finally
                {
                    engine.Stop();
                }
                lock (events)
                    Assert.Equal(new[] { "DeviceTapeNameEventArgs A001" }, events);
                Assert.True(pipeline.Device.Deck.TapeOut);
                Assert.Equal(new[] { first.TotalFrames, 10 }, StartAndFrames(Path.Combine(pipeline.Folder, "first.mov")));
                Assert.Equal(new[] { second.TotalFrames, 10 }, StartAndFrames(Path.Combine(pipeline.Folder, "second.mov")));
            }
        }
    }
}
