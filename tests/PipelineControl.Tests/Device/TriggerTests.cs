using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary.Tokens;
using Xunit;

namespace PipelineControl.Tests.Engines
{
    /// <summary>Triggers of a trigger engine capturing MOV clips from the device stand-in.</summary>
    public class TriggerTests
    {
        /// <summary>A trigger engine with the trigger, capturing; the test body runs while it does.</summary>
        static void Capture(Pipeline pipeline, Func<TriggerEngine, Trigger> trigger, Action<TriggerEngine, List<string>> body)
        {
            TriggerEngine engine = new TriggerEngine { Presentation = pipeline.Presentation, Container = new MovContainer { Path = pipeline.Folder } };
            List<string> errors = new List<string>();
            engine.SessionError += (s, e) => { lock (errors) errors.Add(e.Exception.ToString()); };
            engine.Triggers.Add(trigger(engine));
            engine.StartCapture();
            try
            {
                Assert.True(Pipeline.Wait(() => engine.Time != null), String.Join("\n", errors));
                body(engine, errors);
            }
            finally
            {
                engine.Stop();
            }
            lock (errors)
                Assert.Empty(errors);
        }

        /// <summary>
        /// An edit controller's REC and STOP, relayed by the device in its video frames, start and
        /// end a clip: it holds the frames from the one that carried REC to the one before STOP.
        /// </summary>
        [Fact]
        public void RS422RecordAndStopCaptureAClip()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                RS422Trigger trigger = null;
                Dictionary<int, int> commands = new Dictionary<int, int>();
                Capture(pipeline, engine =>
                {
                    engine.FrameReceived += frame =>
                    {
                        DeviceMessage message = frame is RtpVideoFrame ? engine.Client.ExtractSonyDevice(frame) : null;
                        if (message != null && message.Type == DeviceMessage.MessageType.TransportCommand)
                            lock (commands) commands[message.Identifier] = frame.TimeCode.TotalFrames;
                    };
                    trigger = new RS422Trigger(engine) { RequestNameDelegate = (out string name) => name = "take" };
                    return trigger;
                }, (engine, errors) =>
                {
                    pipeline.Device.Relay(new byte[] { 0x20, 0x02 });
                    Assert.True(Pipeline.Wait(() => trigger.Clip != null && trigger.Clip.CurrentFrame >= 10), String.Join("\n", errors));
                    Clip clip = trigger.Clip;
                    pipeline.Device.Relay(new byte[] { 0x20, 0x00 });
                    Assert.True(Pipeline.Wait(() => clip.State == ClipState.Closed), String.Join("\n", errors));
                    Assert.Null(trigger.Clip);
                });
                lock (commands)
                    Assert.Equal(new[] { commands[0x02], commands[0x00] - commands[0x02] }, LogTests.StartAndFrames(Path.Combine(pipeline.Folder, "take.mov")));
            }
        }

        /// <summary>
        /// The web service trigger, hosted on its port, serves its help page, and its record
        /// operations over HTTP start a clip, report it open with its tape and stop it, closed.
        /// </summary>
        [Fact]
        public void WebServiceStartAndStopCaptureAClip()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                ushort port = PlayoutTests.FreePort();
                Capture(pipeline, engine => new WebServiceTrigger(engine, port), (engine, errors) =>
                {
                    Assert.Contains("Record/start?name=", PlayoutTests.Get(port, "/"));
                    ILookup<string, string> started = PlayoutTests.Reply(PlayoutTests.Get(port, "/Record/start?name=web&tape=A001"));
                    Clip clip = engine[new Guid(started["UUID"].Single())];
                    Assert.True(Pipeline.Wait(() => clip.CurrentFrame >= 10), String.Join("\n", errors));
                    ILookup<string, string> status = PlayoutTests.Reply(PlayoutTests.Get(port, "/Record/status?uuid=" + clip.Identifier));
                    Assert.Equal(new[] { "Opened", "A001" }, new[] { status["State"].Single(), status["Tape"].Single() });
                    ILookup<string, string> stopped = PlayoutTests.Reply(PlayoutTests.Get(port, "/Record/stop?uuid=" + clip.Identifier));
                    Assert.Equal("Closed", stopped["State"].Single());
                    // The clip starts on the frame after the engine's time, which may be past when
                    // the clip is added.
                    int[] file = LogTests.StartAndFrames(clip.Path);
                    int start = TimeCode.Parse(started["Start"].Single()).TotalFrames;
                    Assert.InRange(file[0], start, start + 5);
                    Assert.InRange(file[1], 10, 25);
                });
            }
        }

        /// <summary>
        /// Debian's radicale serving the calendar /pipeline/calendar/ (any user name and password)
        /// on 127.0.0.1 from a storage folder of the test, holding one event of a second, two
        /// seconds from now; stopped on Dispose.
        /// </summary>
        sealed class CalendarServer : IDisposable
        {
            public readonly ushort Port = PlayoutTests.FreePort();
            public readonly string Event;
            readonly string folder = Path.Combine(Path.GetTempPath(), "radicale-" + Guid.NewGuid().ToString("N"));
            readonly Process process;

            public CalendarServer(DateTime start)
            {
                string calendar = Path.Combine(folder, "collection-root", "pipeline", "calendar");
                Directory.CreateDirectory(calendar);
                File.WriteAllText(Path.Combine(calendar, ".Radicale.props"), "{\"tag\": \"VCALENDAR\"}");
                Event = Path.Combine(calendar, "news.ics");
                string stamp = start.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'"), end = start.AddSeconds(1).ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'");
                File.WriteAllText(Event, "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//test//EN\r\nBEGIN:VEVENT\r\nUID:news-1\r\nDTSTAMP:" + stamp +
                    "\r\nDTSTART:" + stamp + "\r\nDTEND:" + end + "\r\nSUMMARY:News\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
                File.WriteAllText(Path.Combine(folder, "config"), "[server]\nhosts = 127.0.0.1:" + Port + "\n[auth]\ntype = none\n[storage]\nfilesystem_folder = " + folder + "\n[logging]\nlevel = warning\n");
                process = Process.Start(new ProcessStartInfo("radicale", "-C " + Path.Combine(folder, "config")) { UseShellExecute = false });
                Assert.True(Pipeline.Wait(() =>
                {
                    try { using (new TcpClient("127.0.0.1", Port)) return true; }
                    catch (SocketException) { return false; }
                }));
            }

            public void Dispose()
            {
                if (!process.HasExited)
                    process.Kill();
                process.WaitForExit();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// The calendar trigger, on the computer's clock, polls the calendar server from the first
        /// frame: the event becomes a clip named after it, captured from its start to its end, and
        /// the clip's state is written back as the event's description.
        /// </summary>
        [Fact]
        public void CalendarEventIsCaptured()
        {
            using (Pipeline pipeline = new Pipeline())
            using (CalendarServer server = new CalendarServer(DateTime.Now.AddSeconds(3)))
            {
                pipeline.Presentation.TimeBase = TimeBase.InternalClock;
                Clip clip = null;
                Capture(pipeline, engine => new CalDAVTrigger(engine, "http://127.0.0.1:" + server.Port + "/pipeline/calendar/", "pipeline", "")
                {
                    RequestNameDelegate = (out string name) => name = new TokensDocument { Tokens = { new External() } }.Serialize()
                }, (engine, errors) =>
                {
                    Assert.True(Pipeline.Wait(() => (clip = engine.ClipsSnapshot.FirstOrDefault()) != null), String.Join("\n", errors));
                    Assert.True(Pipeline.Wait(() => clip.State == ClipState.Closed && File.ReadAllText(server.Event).Contains("DESCRIPTION:Closed")), String.Join("\n", errors) + clip.State + File.ReadAllText(server.Event));
                });
                Assert.Equal(new[] { clip.Start.TotalFrames, 25 }, LogTests.StartAndFrames(clip.Path));
                Assert.StartsWith("News", Path.GetFileName(clip.Path));
            }
        }
    }
}
