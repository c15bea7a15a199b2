/*
 * Runs the update check against a local version file by pointing the shared UpdateLocation setting
 * at that file's URI, and restores the setting afterward. The first row writes a version line and
 * a message line. It expects both to be read back, with the version newer than the running one.
 * The second row writes no file and expects a WebException and no version.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Pipeline;
using Xunit;

namespace PipelineControl.Tests.Settings
{
    public class SettingsTests
    {
        /// <summary>
        /// The settings class is reached by reflection: its full name is looked up in the
        /// OptionsModel assembly, then its static Default property is read.
        /// </summary>
        private static readonly ApplicationSettingsBase Settings = (ApplicationSettingsBase)typeof(OptionsModel).Assembly
            .GetType("Obratia.Soa.Application.Pipeline.Properties.Settings").GetProperty("Default").GetValue(null);

        [Theory]
        [InlineData("99.1.2\nPipeline Control 99.1.2 is available.\n", null, "99.1.2", "Pipeline Control 99.1.2 is available.", true)]
        [InlineData(null, "WebException", null, null, false)]
        public void UpdateCheckReadsTheVersionFileTheSettingPointsAt(string versionFile, string error, string latest, string message, bool outOfDate)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            if (versionFile != null)
            {
                File.WriteAllText(path, versionFile);
            }
            // The old value is kept so the finally block can put it back; this one settings
            // instance is shared by the whole process.
            object location = Settings["UpdateLocation"];
            Settings["UpdateLocation"] = new Uri(path).AbsoluteUri;
            try
            {
                var checker = new UpdateChecker();
                var completed = new ManualResetEvent(false);
                UpdateCheckResult result = null;
                checker.UpdateCheckCompleted += (sender, args) => { result = args.Result; completed.Set(); };
                checker.AsyncCheckForUpdate();
                // The check completes on another thread, so the test waits up to 10 seconds on the
                // event before touching result.
                Assert.True(completed.WaitOne(10000));

                Assert.Equal(error, result.Error == null ? null : result.Error.GetType().Name);
                Assert.Equal(latest, result.LatestVersion == null ? null : result.LatestVersion.ToString());
                Assert.Equal(message, result.Message);
                // With no latest version, as in the second row, the comparison yields false.
                Assert.Equal(outOfDate, result.CurrentVersion < result.LatestVersion);
            }
            finally
            {
                Settings["UpdateLocation"] = location;
                File.Delete(path);
            }
        }
    }
}
