using System;
using System.Collections.Generic;
using System.Linq;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
using PipelineDevice;
using Xunit;
using ClipFiles = PipelineControl.Tests.Pipeline.ClipFiles;

namespace PipelineControl.Tests.Engines
{
    /// <summary>
    /// Playout to the stand-in in RECORD sessions: the device pulls each frame with a control
    /// frame and keeps what it receives. The clips are MOV files of DV 25 whose frames hold their
    /// index in every byte (ClipFiles).
    /// </summary>
    public class PlayoutTests
    {
        /// <summary>A clip file of the frames at 10:00:00:00, for the engine.</summary>
        internal static Clip ClipFile(ClipFiles files, Engine engine, int frames)
        {
            TimeCode start = TimeCode.Parse("10:00:00:00@25");
            Clip written = files.Write("clip", start, frames);
            Assert.Empty(files.Errors);
            return new Clip(engine, start, frames) { Name = "clip", Path = written.Path };
        }

        /// <summary>Video frames the device received that carry media, as (time code, first byte).</summary>
        internal static List<Tuple<string, int>> Video(Device device)
        {
            return device.Received.Where(f => f.Media == "video" && f.Payload.Length > 1000).Select(f => Tuple.Create(f.TimeCode, (int)f.Payload[0])).ToList();
        }

        [Fact]
        public void ManualStationJogsAndPlaysTheClip()
        {
            using (Pipeline pipeline = new Pipeline())
            using (ClipFiles files = new ClipFiles(new MovContainer(), pipeline.Presentation))
            {
                ControlledPlayoutEngine engine = new ControlledPlayoutEngine { Presentation = pipeline.Presentation, Container = new MovContainer() };
                List<string> errors = new List<string>();
                engine.SessionError += (s, e) => { lock (errors) errors.Add(e.Exception.ToString()); };
                ManualControlStation station = new ManualControlStation(engine);
                engine.ControlStations.Add(station);
                Clip clip = ClipFile(files, engine, 50);
                engine.Add(clip);
                engine.SetCurrentAndNextQueueingClips(clip, null);
                engine.StartPlayout();
                try
                {
                    Format format = pipeline.Device.Format;
                    Func<int, Tuple<string, int>> frame = i => Tuple.Create(format.ToText(clip.Start.TotalFrames + i), i);
                    Assert.True(Pipeline.Wait(() => Video(pipeline.Device).Contains(frame(0))), String.Join("\n", errors));
                    station.Jog(5);
                    Assert.True(Pipeline.Wait(() => Video(pipeline.Device).Contains(frame(5))), String.Join("\n", errors));
                    station.Shuttle(1);
                    Assert.True(Pipeline.Wait(() => Video(pipeline.Device).Contains(frame(20))), String.Join("\n", errors));
                    List<Tuple<string, int>> sent = Video(pipeline.Device);
                    Assert.Equal(Enumerable.Range(5, 16).Select(frame), sent.Skip(sent.LastIndexOf(frame(5))).Take(16));
                    Assert.DoesNotContain(sent, f => f.Item2 > 0 && f.Item2 < 5);
                }
                finally
                {
                    engine.Stop();
                }
                lock (errors)
                    Assert.Empty(errors);
            }
        }
    }
}
