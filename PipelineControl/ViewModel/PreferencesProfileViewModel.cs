/*
 * Reads the application's config file beside the executing assembly on a background thread,
 * exposes its text as Preferences, and hands that text out as an in-memory stream keyed by the
 * config file name. The constructor starts the read and does not wait for it. Preferences stays
 * empty until the read finishes, and a failed read only traces the exception message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class PreferencesProfileViewModel : MainSupportInfoProfileViewModel
    {
        private readonly string configFilePath;

        private string preferencesString = string.Empty;

        public PreferencesProfileViewModel()
        {
            string appDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The path is fixed at construction, so every read and the output file name refer to
            // the config file in the running assembly's directory.
            this.configFilePath = Path.Combine(appDir, "PipelineControl.exe.config");

            // The thread is never joined, so GetOutputFiles called before the read completes
            // writes the initial empty string.
            Thread thread = new Thread(new ThreadStart(ReadAppConfigFileThread));
            thread.Start();
        }

        public string Preferences
        {
            get
            {
                return preferencesString;
            }

            private set
            {
                // The setter runs on the reader thread, so OnPropertyChanged is invoked from that
                // thread rather than the one that created the view model.
                if (preferencesString != value)
                {
                    preferencesString = value;
                    OnPropertyChanged("Preferences");
                }
            }
        }

        public override string Header
        {
            get { return "Preferences"; }
        }

        public override void GetOutputFiles(out Dictionary<string, Stream> outputFiles)
        {
            outputFiles = new Dictionary<string, Stream>();

            var output = new MemoryStream();
            var outputWriter = new StreamWriter(output);
            outputWriter.Write(Preferences);
            // Flush moves the buffered text into the MemoryStream. The writer is not disposed,
            // because disposing it would also close the stream being returned, which is left
            // positioned at its end.
            outputWriter.Flush();

            outputFiles.Add(Path.GetFileName(configFilePath), output);
        }

        private void ReadAppConfigFileThread()
        {
            try
            {
                Preferences = File.ReadAllText(this.configFilePath);
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(PipelineControl.TraceError, e.Message);
            }
        }
    }
}
