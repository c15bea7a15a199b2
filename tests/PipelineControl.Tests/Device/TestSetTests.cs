using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Obratia.Soa.Media;
using Obratia.Soa.Net;
using Obratia.Soa.Pipeline;
using Xunit;

namespace PipelineControl.Tests.Engines
{
    /// <summary>
    /// A test set's items on its trigger engine, wired as TestSetDocumentModel wires them (the model
    /// holds WPF types and does not load under Mono): an item's clip starts at the first video frame
    /// its capture receives, the writer's close stops the engine, and the next item starts on the
    /// first Idle with no operation after an item's start. The engine raises Idle at every start
    /// too, yet each item captures its frames, one after the other.
    /// </summary>
    public class TestSetTests
    {
        private const int Frames = 25;

        [Fact]
        public void ItemsCaptureOneAfterTheOther()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                TriggerEngine engine = new TriggerEngine { Presentation = pipeline.Presentation, Container = new MovContainer { Path = pipeline.Folder } };
                List<TimeCode> starts = new List<TimeCode>();
                Clip pending = null;
                bool running = false;
                int idle = 0, items = 0;
                ManualResetEvent done = new ManualResetEvent(false);
                Action start = () =>
                {
                    engine.Clear();
                    running = true;
                    pending = new Clip(engine, new TimeCode(pipeline.Presentation.FrameRate, false), Frames) { Path = Path.Combine(pipeline.Folder, "item" + items++ + ".mov") };
                    engine.StartCapture();
                };
                engine.FrameReceived += frame =>
                {
                    Clip clip = pending;
                    if (clip != null && frame is RtpVideoFrame)
                    {
                        pending = null;
                        clip.Start = frame.TimeCode;
                        clip.End = frame.TimeCode + clip.Duration;
                        lock (starts) starts.Add(frame.TimeCode);
                        engine.Add(clip);
                    }
                };
                engine.SessionEvent += (s, e) => { if (e is WriterCloseEventArgs || e is ClipErrorEventArgs || e is EngineErrorEventArgs) engine.Stop(); };
                engine.StateChanged += (s, e) =>
                {
                    if (e.State == EngineState.Idle)
                        Interlocked.Increment(ref idle);
                    if (running && e.State == EngineState.Idle && e.Operation == EngineOperation.None)
                    {
                        running = false;
                        // The model pauses five seconds on its dispatcher; one lets the stand-in's session settle.
                        ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(1000); if (items < 2) start(); else done.Set(); });
                    }
                };
                start();
                Assert.True(done.WaitOne(60000));
                Assert.Equal(2, starts.Count);
                Assert.Equal(new[] { starts[0].TotalFrames, Frames }, LogTests.StartAndFrames(Path.Combine(pipeline.Folder, "item0.mov")));
                Assert.Equal(new[] { starts[1].TotalFrames, Frames }, LogTests.StartAndFrames(Path.Combine(pipeline.Folder, "item1.mov")));
                Assert.True(starts[1] > starts[0] + Frames);
                Assert.Equal(4, idle);
            }
        }
    }
}
