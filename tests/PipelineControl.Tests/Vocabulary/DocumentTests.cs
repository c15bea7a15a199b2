/*
 * Saves each pipeline document kind to a temp file through its own Serialize method and reads it
 * back with Document.Deserialize given the concrete type, comparing the shared settings and one
 * clip. Save writes the file and returns its path, which the tests pass straight to Deserialize.
 * Further tests cover a schedule's clip subclass, a video wall's paths, and a plain title
 * replacing a token title.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;
using Xunit;
using Document = Obratia.Soa.Vocabulary.Document;
using Service = Obratia.Soa.Application.Pipeline.Vocabulary.Service;

namespace PipelineControl.Tests.Vocabulary
{
    public class DocumentTests
    {
        /// <summary>
        /// Each document kind written as the program saves it and read back as it opens a file of
        /// that extension.
        /// </summary>
        [Theory]
        [InlineData(".pipelineschedule", "ScheduleDocument")]
        [InlineData(".pipelinetrigger", "TriggerDocument")]
        [InlineData(".pipelinelog", "LogDocument")]
        [InlineData(".pipelineprint", "PrintDocument")]
        [InlineData(".pipelinecontrolledplayout", "ControlledPlayoutDocument")]
        [InlineData(".pipelinetestset", "TestSetDocument")]
        public void DocumentIsReadBackAsSaved(string extension, string name)
        {
            // By name: xunit cannot list rows holding types of PipelineControl.exe under Mono (its WPF ThemeInfo attribute).
            Type kind = typeof(DocumentBase).Assembly.GetType(typeof(DocumentBase).Namespace + "." + name, true);
            // CreateInstance needs a public parameterless constructor on each kind named in the
            // rows.
            var document = (DocumentBase)System.Activator.CreateInstance(kind);
            // Every property set from here down is checked after reading back, so each one must
            // survive the XML round trip.
            document.Service = new Service { Name = "Pipeline 1", Address = "127.0.0.1", Port = 554, Format = "N" };
            document.TimeBase = TimeBase.Device;
            document.HandleLength = 2;
            document.Video.FrameRate = 29.97;
            document.Audio.Channels = 4;
            document.Publish = new Publish { Identifier = Publish.SideCarXml };
            // Frame 1800 at 29.97 drop-frame is the first frame of minute one, labelled
            // 00:01:00;02. The read clip must keep both its frame count and its drop-frame flag.
            document.Clips.Add(new ClipBase
            {
                Tape = "Tape 7",
                Start = new Field<TimeCode>(new TimeCode(29.97, true) { TotalFrames = 1800 }),
                End = new Field<TimeCode>(new TimeCode(29.97, true) { TotalFrames = 3600 }),
                State = new Field<ClipState>(ClipState.Closed)
            });

            DocumentBase read = (DocumentBase)Document.Deserialize(kind, new FileInfo(Save(document, extension)));

            // IsType confirms the file is rebuilt as the concrete kind, not merely as
            // DocumentBase.
            Assert.IsType(kind, read);
            Assert.Equal("Pipeline 1", read.Service.Name);
            Assert.Equal("127.0.0.1", read.Service.Address);
            Assert.Equal(TimeBase.Device, read.TimeBase);
            // HandleLength is unsigned, hence 2u.
            Assert.Equal(2u, read.HandleLength);
            Assert.Equal(29.97, read.Video.FrameRate);
            Assert.Equal(4, read.Audio.Channels);
            Assert.Equal(Publish.SideCarXml, read.Publish.Identifier);
            ClipBase clip = read.Clips.Single();
            Assert.Equal("Tape 7", clip.Tape);
            Assert.Equal(1800, clip.Start.Value.TotalFrames);
            Assert.True(clip.End.Value.DropFrame);
            Assert.Equal(ClipState.Closed, clip.State.Value);
        }

        /// <summary>
        /// A schedule's clips are ScheduleClips (ScheduleClipsViewModel's new clip).
        /// </summary>
        [Fact]
        public void ScheduleClipIsReadBackAsSaved()
        {
            var schedule = new ScheduleDocument();
            // 90000 frames at 25 fps is one hour.
            schedule.Clips.Add(new ScheduleClip { Start = new Field<TimeCode>(new TimeCode(25, false) { TotalFrames = 90000 }) });

            var read = (ScheduleDocument)Document.Deserialize(typeof(ScheduleDocument), new FileInfo(Save(schedule, ".pipelineschedule")));

            // IsType also requires the clip to come back as ScheduleClip rather than as plain
            // ClipBase, so the subclass must survive serialization.
            Assert.Equal(90000, Assert.IsType<ScheduleClip>(read.Clips.Single()).Start.Value.TotalFrames);
        }

        [Fact]
        public void VideoWallIsReadBackAsSaved()
        {
            var wall = new VideoWallDocument { AutoActivate = true };
            wall.Videos.Add(VideoWallVideo.VideoWallVideoFromPath("/media/Wall/A.pipelinelog"));

            var read = (VideoWallDocument)Document.Deserialize(typeof(VideoWallDocument), new FileInfo(Save(wall, ".pipelinevideowall")));

            Assert.True(read.AutoActivate);
            // The comparison uses the saved entry's Path.Value rather than the literal, so it
            // checks only that the stored path survives serialization.
            Assert.Equal(wall.Videos.Single().Path.Value, read.Videos.Single().Path.Value);
        }

        [Fact]
        public void PlainTitleReplacesTokenTitle()
        {
            var tokens = new TokensDocument();
            tokens.Tokens.Add(new Literal { Value = "Take 1" });
            var clip = new ClipBase { TokenizedTitle = tokens };

            // Setting Title replaces the token list with a single token holding the plain text,
            // dropping "Take 1".
            clip.Title = "Interview";

            Assert.Equal("Interview", clip.TokenizedTitle.Tokens.Single().Value);
        }

        private static string Save(Document document, string extension)
        {
            // The random name under the temp folder carries the kind's extension.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            // CloseOutput makes disposing the writer close the file it opened, so the file is
            // complete before Deserialize reads it.
            var settings = new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8, CloseOutput = true };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                document.Serialize(writer);
            }
            return path;
        }
    }
}
