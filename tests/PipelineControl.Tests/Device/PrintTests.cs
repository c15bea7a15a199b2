using System;
using System.Collections.Generic;
using System.Linq;
using Obratia.Soa.Pipeline;
using PipelineDevice;
using Xunit;
using ClipFiles = PipelineControl.Tests.Pipeline.ClipFiles;
using EditMode = Obratia.Soa.Pipeline.DeviceMessage.EditMode;
using EditFlags = Obratia.Soa.Pipeline.DeviceMessage.EditFlags;

namespace PipelineControl.Tests.Engines
{
    public class PrintTests
    {
        /// <summary>
        /// The print engine runs the deck's auto edit (presets, edit preset or its extended form,
        /// auto edit) and feeds it the clip: what the deck records between the in and out points is
        /// the clip, frame for frame; audio goes on tape in assemble mode, not in a video insert.
        /// </summary>
        [Theory]
        [InlineData(EditMode.Assemble, EditFlags.None)]
        [InlineData(EditMode.InsertV1, EditFlags.DigitalAudio1)]
        public void ClipIsPrintedToTapeFrameForFrame(EditMode mode, EditFlags flags)
        {
            using (Pipeline pipeline = new Pipeline())
            using (ClipFiles files = new ClipFiles(new MovContainer(), pipeline.Presentation))
            {
                // The deck jumps to the preroll point while the engine waits: no discontinuity error.
                PrintEngine engine = new PrintEngine { Presentation = pipeline.Presentation, Container = new MovContainer(), IgnoreDiscontinuities = true };
                List<string> errors = new List<string>();
                engine.SessionError += (s, e) => { lock (errors) errors.Add(e.Exception.ToString()); };
                engine.SessionEvent += (s, e) => { if (e is DeviceEventArgs) lock (errors) errors.Add(e.GetType().Name); };
                engine.Device.Mode = mode;
                engine.Device.Flags = flags;
                engine.Device.Preroll = 1;
                Clip clip = PlayoutTests.ClipFile(files, engine, 10);
                engine.Add(clip);
                engine.StartPlayout();
                try
                {
                    Assert.True(Pipeline.Wait(() => engine.Device.State == PrintEngine.DeviceController.ControllerState.Done && engine.State == EngineState.Idle), String.Join("\n", errors));
                }
                finally
                {
                    engine.Stop();
                }
                lock (errors)
                    Assert.Empty(errors);
                Format format = pipeline.Device.Format;
                ReceivedFrame[] tape = pipeline.Device.Received.Where(f => f.Recorded).ToArray();
                Assert.Equal(Enumerable.Range(0, 10).Select(i => format.ToText(clip.Start.TotalFrames + i) + " " + i),
                    tape.Where(f => f.Media == "video").Select(f => f.Requested + " " + (f.Payload.Length == 144000 ? f.Payload[0] : -1)));
                Assert.Equal(mode == EditMode.Assemble ? 10 : 0, tape.Count(f => f.Media == "audio" && f.Payload.Length == 2 * 2 * 1920));
            }
        }
    }
}
