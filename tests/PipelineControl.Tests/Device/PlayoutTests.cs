using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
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

        /// <summary>
        /// A controlled playout engine with the station, started on a clip of 50 frames at
        /// 10:00:00:00; the test body runs while it plays out to the device.
        /// </summary>
        static void Playout(Func<ControlledPlayoutEngine, ControlStation> station, Action<Pipeline, Clip, List<string>> body)
        {
            using (Pipeline pipeline = new Pipeline())
            using (ClipFiles files = new ClipFiles(new MovContainer(), pipeline.Presentation))
            {
                ControlledPlayoutEngine engine = new ControlledPlayoutEngine { Presentation = pipeline.Presentation, Container = new MovContainer() };
                List<string> errors = new List<string>();
                engine.SessionError += (s, e) => { lock (errors) errors.Add(e.Exception.ToString()); };
                engine.ControlStations.Add(station(engine));
                Clip clip = ClipFile(files, engine, 50);
                engine.Add(clip);
                engine.SetCurrentAndNextQueueingClips(clip, null);
                engine.StartPlayout();
                try
                {
                    body(pipeline, clip, errors);
                }
                finally
                {
                    engine.Stop();
                }
                lock (errors)
                    Assert.Empty(errors);
            }
        }

        /// <summary>Whether the device received frame i of the clip (its time code and first byte).</summary>
        static bool Sent(Pipeline pipeline, Clip clip, int i)
        {
            return Video(pipeline.Device).Contains(Tuple.Create(pipeline.Device.Format.ToText(clip.Start.TotalFrames + i), i));
        }

        /// <summary>
        /// The manual station jogs the stopped engine five frames on, then plays: the device gets
        /// the clip's frames from there on, one per frame period, and none it skipped.
        /// </summary>
        [Fact]
        public void ManualStationJogsAndPlaysTheClip()
        {
            ManualControlStation station = null;
            Playout(engine => station = new ManualControlStation(engine), (pipeline, clip, errors) =>
            {
                Func<int, Tuple<string, int>> frame = i => Tuple.Create(pipeline.Device.Format.ToText(clip.Start.TotalFrames + i), i);
                Assert.True(Pipeline.Wait(() => Sent(pipeline, clip, 0)), String.Join("\n", errors));
                station.Jog(5);
                Assert.True(Pipeline.Wait(() => Sent(pipeline, clip, 5)), String.Join("\n", errors));
                station.Shuttle(1);
                Assert.True(Pipeline.Wait(() => Sent(pipeline, clip, 20)), String.Join("\n", errors));
                List<Tuple<string, int>> sent = Video(pipeline.Device);
                Assert.Equal(Enumerable.Range(5, 16).Select(frame), sent.Skip(sent.LastIndexOf(frame(5))).Take(16));
                Assert.DoesNotContain(sent, f => f.Item2 > 0 && f.Item2 < 5);
            });
        }

        /// <summary>
        /// An edit controller on the device's RS-422 port cues the engine up to a time code, plays and
        /// stops it; the engine answers as a VTR, whose status says cued, then playing.
        /// </summary>
        [Fact]
        public void RS422StationFollowsTheEditControllersCommands()
        {
            Playout(engine => new RS422ControlStation(engine), (pipeline, clip, errors) =>
            {
                Device device = pipeline.Device;
                device.Relay(new byte[] { 0x24, 0x31, 0x10, 0x00, 0x00, 0x10 });
                Assert.True(Pipeline.Wait(() => Sent(pipeline, clip, 10)), String.Join("\n", errors));
                ReceivedFrame cued = device.Received.First(f => f.Media == "video" && f.Payload.Length > 1000 && f.Payload[0] == 10);
                Assert.Equal(new byte[] { 0x7B, 0x20 }, cued.Sony.Take(2));
                Assert.Equal(0x01, cued.Sony[4] & 0x01);
                Assert.Equal(0x20, cued.Sony[3]);
                device.Relay(new byte[] { 0x20, 0x01 });
                Assert.True(Pipeline.Wait(() => Sent(pipeline, clip, 20)), String.Join("\n", errors));
                Assert.Equal(0x01, device.Received.Last(f => f.Media == "video" && f.Payload.Length > 1000).Sony[3]);
                device.Relay(new byte[] { 0x20, 0x00 });
                Assert.True(Pipeline.Wait(() => device.Received.Last(f => f.Media == "video").Sony[3] == 0x20));
                int stopped = Video(device).Last().Item2;
                System.Threading.Thread.Sleep(200);
                Assert.Equal(stopped, Video(device).Last().Item2);
            });
        }

        /// <summary>A free TCP port on this machine.</summary>
        internal static ushort FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return (ushort)port;
        }

        /// <summary>A GET to a web service on 127.0.0.1: the page it gives.</summary>
        internal static string Get(ushort port, string path)
        {
            using (WebClient client = new WebClient())
                return client.DownloadString("http://127.0.0.1:" + port + path);
        }

        /// <summary>The elements of a web service reply (Response) by name.</summary>
        internal static ILookup<string, string> Reply(string reply)
        {
            return XElement.Parse(reply).Elements().ToLookup(e => e.Name.LocalName, e => e.Value);
        }

        /// <summary>
        /// The web service station, hosted by the engine on its port, serves its help page, and its
        /// playout operations over HTTP jump into the clip, play and stop.
        /// </summary>
        [Fact]
        public void WebServiceStationJumpsPlaysAndStops()
        {
            ushort port = FreePort();
            Playout(engine => new WebServiceControlStation(engine, port), (pipeline, clip, errors) =>
            {
                Assert.True(Pipeline.Wait(() => Sent(pipeline, clip, 0)), String.Join("\n", errors));
                Assert.Contains("Playout/jump?uuid=", Get(port, "/"));
                Assert.Equal(clip.Identifier.ToString(), Reply(Get(port, "/Playout/jump?uuid=" + clip.Identifier + "&time=10:00:00:10"))["UUID"].Single());
                Assert.True(Pipeline.Wait(() => Sent(pipeline, clip, 10)), String.Join("\n", errors));
                Get(port, "/Playout/play");
                Assert.True(Pipeline.Wait(() => Sent(pipeline, clip, 20)), String.Join("\n", errors));
                Assert.Equal(new[] { clip.Identifier.ToString() }, Reply(Get(port, "/Playout/stop"))["UUID"]);
            });
        }
    }
}
