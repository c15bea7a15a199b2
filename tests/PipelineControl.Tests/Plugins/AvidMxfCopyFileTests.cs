/*
 * Exercises the Avid MXF add-in's copy. xUnit builds a new instance for each test, so every test
 * gets two fresh temporary folders: the constructor creates them and writes a source clip holding
 * "new", and Dispose deletes both folders with everything in them. The theory runs the synchronous
 * copy against a target file that already exists. The other tests poll the background copy until
 * its dated file appears, expect a missing target folder to fail in the constructor, and check
 * that a settings view over a fresh Publish keeps its edits to itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Obratia.Soa.Application.Pipeline.Plugins;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Xunit;

namespace PipelineControl.Tests.Plugins
{
    /// <summary>
    /// The copy that the Avid MXF add-in starts for each media file of a closed clip.
    /// </summary>
    public class AvidMxfCopyFileTests : IDisposable
    {
        /// <summary>
        /// Guid names keep tests and runs from sharing folders; source holds the clip and target
        /// receives the copies.
        /// </summary>
        private readonly string source = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public AvidMxfCopyFileTests()
        {
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(source, "clip.mxf"), "new");
        }

        public void Dispose()
        {
            Directory.Delete(source, true);
            Directory.Delete(target, true);
        }

        [Theory]
        [InlineData(FileAlreadyExistsAction.ReplaceExistingFile, "clip.mxf", "new")]
        [InlineData(FileAlreadyExistsAction.MakeNewFileNameUnique, "clip-000.mxf", "new")]
        [InlineData(FileAlreadyExistsAction.DontCopyTheFile, "clip.mxf", "old")]
        public void ExistingTargetIsTreatedAsTheSettingSays(FileAlreadyExistsAction action, string written, string text)
        {
            // Writing "old" into the target first makes every row collide: replace overwrites it,
            // unique writes clip-000.mxf beside it, and don't-copy leaves "old" in place.
            File.WriteAllText(Path.Combine(target, "clip.mxf"), "old");

            new FileCopier(Path.Combine(source, "clip.mxf"), Path.Combine(target, "clip.mxf")) { FileExistsAction = action }.AvidMxfCopyFile();

            Assert.Equal(text, File.ReadAllText(Path.Combine(target, written)));
        }

        [Fact]
        public void CopyRunsInTheBackgroundWithTheDateAppended()
        {
            // The async call returns before the copy lands. The loop below therefore polls up to
            // 400 times at 50 ms, about 20 seconds, and stops at the first file it sees.
            new AvidMxfCopyFileAction(Path.Combine(source, "clip.mxf"), target) { AppendDateAndTime = true }.AsyncAvidMxfCopyFile();

            string[] copies = new string[0];
            for (int i = 0; i < 400 && copies.Length == 0; i++)
            {
                Thread.Sleep(50);
                copies = Directory.GetFiles(target);
            }
            // Single fails if more than one file appeared. The date follows a hyphen as
            // year-month-day, a space, then hour, minutes and seconds joined by hyphens; the hour
            // may have one digit.
            Assert.Matches(@"^clip-\d{4}-\d{2}-\d{2} \d{1,2}-\d{2}-\d{2}\.mxf$", Path.GetFileName(copies.Single()));
        }

        [Fact]
        public void MissingFolderIsReportedBeforeTheCopyStarts()
        {
            // The target folder does not exist, so the constructor itself throws and no copy is
            // started.
            var error = Assert.Throws<ArgumentException>(() => new AvidMxfCopyFileAction(Path.Combine(source, "none.mxf"), Path.Combine(target, "none")));

            Assert.StartsWith("Directory to copy to does not exist!", error.Message);
        }

        [Fact]
        public void EditingASettingTheNodeLackedLeavesTheDefaults()
        {
            var edited = new SettingsViewModel(new Publish());
            string folder = edited.MxfCopyFilePath;
            edited.MxfCopyFilePath = target;
            edited.AppendDateAndTime = true;

            // A second view over another fresh Publish must still show the first view's starting
            // folder, with AppendDateAndTime off.
            var other = new SettingsViewModel(new Publish());
            Assert.Equal(folder, other.MxfCopyFilePath);
            Assert.False(other.AppendDateAndTime);
        }
    }
}
