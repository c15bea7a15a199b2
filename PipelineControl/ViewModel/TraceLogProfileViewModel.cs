/*
 * Reads the whole text of one log file once, at construction, and exposes its path, file name and
 * contents. Later writes to the file are not reflected, and an exception from opening or reading
 * the file propagates to whoever creates the view model.
 */
using System.IO;


namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class TraceLogProfileViewModel : DispatchedViewModel
    {
        private string logFilePath;

        private string logFileContents;

        public TraceLogProfileViewModel(string logFilePath)
        {
            this.logFilePath = logFilePath;
            // FileShare.ReadWrite allows the open to succeed while another stream or process still
            // has the file open for writing.
            using (var logFile = File.Open(this.logFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var logStreamReader = new StreamReader(logFile))
                {
                    FileContents = logStreamReader.ReadToEnd();
                }
            }
        }

        public string Path
        {
            get
            {
                return logFilePath;
            }
        }

        public string FileName
        {
            get
            {
                // Derived from Path on each read, so it always matches the stored path.
                return System.IO.Path.GetFileName(Path);
            }
        }

        public string FileContents
        {
            get
            {
                return logFileContents;
            }

            private set
            {
                if (logFileContents != value)
                {
                    logFileContents = value;
                    OnPropertyChanged("FileContents");
                }
            }
        }
    }
}
