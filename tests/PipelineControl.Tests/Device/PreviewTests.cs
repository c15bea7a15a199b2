using System;
using System.Collections.Generic;
using Obratia.Soa.Net;
using Obratia.Soa.Pipeline;
using Xunit;

namespace PipelineControl.Tests.Engines
{
    public class PreviewTests
    {
        [Fact]
        public void PreviewReceivesFramesAndTheTapesTimeCode()
        {
            using (Pipeline pipeline = new Pipeline())
            {
                TriggerEngine engine = new TriggerEngine { Presentation = pipeline.Presentation, Container = new EssenceContainer() };
                List<int> sizes = new List<int>();
                engine.FrameReceived += frame => { if (frame is RtpVideoFrame) lock (sizes) sizes.Add(frame.Length); };
                List<string> log = new List<string>();
                engine.SessionError += (s, e) => { lock (log) log.Add(e.Exception.ToString()); };
                engine.StateChanged += (s, e) => { lock (log) log.Add(e.State.ToString()); };
                engine.StartPreview();
                try
                {
                    // On timeout, the state and error log and the frame count become the failure
                    // message.
                    Assert.True(Pipeline.Wait(() => engine.Time != null && sizes.Count >= 10), String.Join("\n", log) + " frames " + sizes.Count);
                    Obratia.Soa.Media.TimeCode time = engine.Time;
                    int tape = pipeline.Device.Deck.Position;
                    Assert.Equal(EngineOperation.Preview, engine.Operation);
                    // The engine's time is read before the deck position, so it may trail the tape
                    // by up to 25 frames (one second) but never lead it.
                    Assert.InRange(time.TotalFrames, tape - 25, tape);
                    Assert.Equal(25, time.Modulus);
                    lock (sizes)
                        Assert.All(sizes, size => Assert.Equal(144000, size));
                }
                finally
                {
                    engine.Stop();
                }
            }
        }
    }
}
