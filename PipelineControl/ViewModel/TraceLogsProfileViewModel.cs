/*
 * Wraps every "*.log" file in a per-user local application data folder as a
 * TraceLogProfileViewModel at construction, and exports each log's text as an in-memory stream
 * keyed by its file name. The folder is listed and each file is read once. A missing folder or an
 * unreadable file throws out of the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obratia.Soa.Application.Pipeline;

using WPFExtensions.Collections.ObjectModel;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class TraceLogsProfileViewModel : MainSupportInfoProfileViewModel
    {
        private readonly string traceLogsDir;

        private readonly DispatchedObservableCollection<TraceLogProfileViewModel> traceLogViewModels;

        public TraceLogsProfileViewModel()
        {
            // Plain concatenation supplies the separator explicitly, giving LocalApplicationData
            // followed by "\Obratia\Pipeline Control".
            this.traceLogsDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                                "\\Obratia\\Pipeline Control";
            this.traceLogViewModels = new DispatchedObservableCollection<TraceLogProfileViewModel>();

            // Directory.GetFiles returns full paths. Path.Combine with an absolute second argument
            // returns that argument unchanged, so each path reaches the item as found.
            List<string> traceLogs = new List<string>(Directory.GetFiles(this.traceLogsDir, "*.log"));
            traceLogs
                .ForEach(log => traceLogViewModels.Add(
                    new TraceLogProfileViewModel(Path.Combine(traceLogsDir, log))));

        }

        public IEnumerable<TraceLogProfileViewModel> TraceLogProfileViewModels
        {
            get
            {
                return traceLogViewModels;
            }
        }

        public override string Header
        {
            get { return "Trace Logs"; }
        }

        public override void GetOutputFiles(out Dictionary<string, Stream> outputFiles)
        {
            outputFiles = new Dictionary<string, Stream>();
            // File names from one directory listing are distinct, so the Add calls below cannot
            // collide on a key.
            foreach (var traceLog in TraceLogProfileViewModels)
            {
                var output = new MemoryStream();
                var outputWriter = new StreamWriter(output);
                outputWriter.Write(traceLog.FileContents);
                // Each writer is left undisposed so its MemoryStream stays open for the caller,
                // positioned at its end.
                outputWriter.Flush();

                outputFiles.Add(traceLog.FileName, output);
            }
        }
    }
}
