/*
 * Tests the Copy File add-in's static FileCopier.Copy, which copies a clip into a folder and
 * returns the written path, or null when nothing was copied. The extern alias and the using
 * aliases pick that add-in's types, which have the same full names as the types the Avid MXF tests
 * use. Each test starts from a fresh temporary folder: clip.mov there holds "new", and an "old"
 * clip.mov already sits in its out subfolder. Dispose deletes the folder with everything in it.
 */
extern alias FileCopyAddIn;

using System;
using System.IO;
using Xunit;
using FileAlreadyExistsAction = FileCopyAddIn::Obratia.Soa.Application.Pipeline.Plugins.FileAlreadyExistsAction;
using FileCopier = FileCopyAddIn::Obratia.Soa.Application.Pipeline.Plugins.FileCopier;
using SettingsViewModel = FileCopyAddIn::Obratia.Soa.Application.Pipeline.Plugins.SettingsViewModel;
using Publish = Obratia.Soa.Application.Pipeline.Vocabulary.Publish;

namespace PipelineControl.Tests.Plugins
{
    /// <summary>
    /// The copy that the Copy File add-in makes of each written clip.
    /// </summary>
    public class FileCopyTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string clip;

        public FileCopyTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "out"));
            clip = Path.Combine(folder, "clip.mov");
            File.WriteAllText(clip, "new");
            File.WriteAllText(Path.Combine(folder, "out", "clip.mov"), "old");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Theory]
        [InlineData(FileAlreadyExistsAction.ReplaceExistingFile, "clip.mov")]
        [InlineData(FileAlreadyExistsAction.MakeNewFileNameUnique, "clip-000.mov")]
        [InlineData(FileAlreadyExistsAction.DontCopyTheFile, null)]
        public void ExistingCopyIsTreatedAsTheSettingSays(FileAlreadyExistsAction action, string written)
        {
            // The last argument turns the date suffix off, so every row collides with
            // out/clip.mov.
            string path = FileCopier.Copy(clip, Path.Combine(folder, "out"), action, false);

            Assert.Equal(written, path == null ? null : Path.GetFileName(path));
            // When the copy is skipped the path is null, so the check reads the existing
            // out/clip.mov and expects it unchanged.
            Assert.Equal(written == null ? "old" : "new", File.ReadAllText(path ?? Path.Combine(folder, "out", "clip.mov")));
        }

        [Fact]
        public void DateFollowsTheNameAfterAnUnderscore()
        {
            // DontCopyTheFile still yields a path here because the dated name differs from the
            // existing clip.mov, so nothing collides. An underscore, not a hyphen as in the Avid
            // copy, puts the date after the name.
            string path = FileCopier.Copy(clip, Path.Combine(folder, "out"), FileAlreadyExistsAction.DontCopyTheFile, true);

            Assert.Matches(@"^clip_\d{4}-\d{2}-\d{2} \d{1,2}-\d{2}-\d{2}\.mov$", Path.GetFileName(path));
        }

        [Fact]
        public void EditingASettingTheNodeLackedLeavesTheDefaults()
        {
            var edited = new SettingsViewModel(new Publish());
            string copyFolder = edited.CopyFilePath;
            edited.CopyFilePath = folder;
            edited.AppendDateAndTime = true;

            var other = new SettingsViewModel(new Publish());
            // The fresh view must still show the first view's starting folder, with
            // AppendDateAndTime off.
            Assert.Equal(copyFolder, other.CopyFilePath);
            Assert.False(other.AppendDateAndTime);
        }
    }
}
