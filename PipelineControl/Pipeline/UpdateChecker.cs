using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Obratia.Soa.Application.Pipeline.Properties;

namespace Obratia.Soa.Application.Pipeline.Pipeline
{
    /// <summary>
    /// Reads the version file at the UpdateLocation setting on a worker thread and reports
    /// whether a newer version than this one exists. The file holds the latest version on its
    /// first line; the lines after it are the message shown when this copy is out of date.
    /// </summary>
    public class UpdateChecker
    {
        public UpdateChecker()
        {
            worker.DoWork += (sender, e) => e.Result = CheckForUpdate();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                UpdateCheckCompletedHandler handler = UpdateCheckCompleted;
                if (handler != null)
                {
                    handler(this, new UpdateCheckCompletedEventArgs((UpdateCheckResult)e.Result));
                }
            };
        }

        public event UpdateCheckCompletedHandler UpdateCheckCompleted;

        public bool IsBusy
        {
            get { return worker.IsBusy; }
        }

        /// <summary>
        /// Starts a check unless one is running; UpdateCheckCompleted gives the result.
        /// </summary>
        public void AsyncCheckForUpdate()
        {
            if (!worker.IsBusy)
            {
                worker.RunWorkerAsync();
            }
        }

        private static UpdateCheckResult CheckForUpdate()
        {
            var result = new UpdateCheckResult
            {
                CheckDate = DateTime.Now,
                CurrentVersion = typeof(UpdateChecker).Assembly.GetName().Version
            };

            try
            {
                using (var client = new WebClient())
                using (var reader = new StringReader(client.DownloadString(Settings.Default.UpdateLocation)))
                {
                    result.LatestVersion = new Version(reader.ReadLine().Trim());
                    result.Message = reader.ReadToEnd().Trim();
                }
            }
            catch (Exception ex)
            {
                result.Error = ex;
            }

            return result;
        }

        private readonly BackgroundWorker worker = new BackgroundWorker();
    }

    public class UpdateCheckResult
    {
        public DateTime CheckDate { get; set; }

        public Version CurrentVersion { get; set; }

        public Version LatestVersion { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Why the check failed, or null.
        /// </summary>
        public Exception Error { get; set; }
    }

    public class UpdateCheckCompletedEventArgs : EventArgs
    {
        public UpdateCheckCompletedEventArgs(UpdateCheckResult result)
        {
            Result = result;
        }

        public UpdateCheckResult Result { get; private set; }
    }
}
