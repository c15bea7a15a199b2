/*
 * Packages diagnostic data into a zip on the user's desktop. The constructor starts a background
 * thread that uses reflection to find every concrete support-profile type in the assembly, creates
 * one of each and adds it to a shared collection under a lock on this instance. ExportCommand
 * starts another thread that writes each profile's output streams and an XML serialization of
 * every open document into the zip, then publishes the resulting path through ExportedZipPath.
 * IsExporting is true while that thread runs, which makes CanExport refuse. OnDisposing disposes
 * the gathered profiles under the same lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Windows.Input;
using WPFExtensions.Collections.ObjectModel;

using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Vocabulary;

using Ionic.Zip;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// View model containing information on how to export the support zip file
    /// </summary>
    public class SupportInfoViewModel : DispatchedViewModel
    {
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="mainModel"></param>
        public SupportInfoViewModel(MainModel mainModel)
        {
            // The collection is created before the gathering thread starts, so the thread never
            // adds to a null field. The constructor can return before any profiles are present.
            profileViewModels = new DispatchedObservableCollection<DispatchedViewModel>();
            this.mainModel = mainModel;
            Thread gatherProfileThread =
                new Thread(new ThreadStart(GatherProfilesThread));
            gatherProfileThread.Start();
        }

        /// <summary>
        /// Contained profile view models
        /// </summary>
        public IEnumerable<DispatchedViewModel> ProfileViewModels
        {
            get
            {
                return profileViewModels;
            }
        }

        /// <summary>
        /// Case number associated with the request
        /// </summary>
        public string CaseNumber
        {
            get
            {
                return caseNumber;
            }
            set
            {
                // Setting an equal value raises no change notification.
                if (caseNumber != value)
                {
                    caseNumber = value;
                    OnPropertyChanged("CaseNumber");
                }
            }
        }

        /// <summary>
        /// Path text resulting from doing an export
        /// </summary>
        public string ExportedZipPathText
        {
            get
            {
                var text = string.Empty;
                // Stays empty until an export has saved successfully and set ExportedZipPath.
                if (!string.IsNullOrEmpty(ExportedZipPath))
                {
                    text = string.Format("Exported support information to: {0}", ExportedZipPath);
                }

                return text;
            }
        }

        /// <summary>
        /// Command to export a zip file with support information
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                if (exportCommand == null)
                {
                    // Created once on first read; CanExport gates execution on IsExporting.
                    exportCommand = new RelayCommand(
                        p => Export(), p => CanExport());
                }

                return exportCommand;
            }
        }

        /// <summary>
        /// Path to the exported zip
        /// </summary>
        public string ExportedZipPath
        {
            get
            {
                return exportedZipPath;
            }
            private set
            {
                if (exportedZipPath != value)
                {
                    exportedZipPath = value;
                    OnPropertyChanged("ExportedZipPath");
                    // ExportedZipPathText is derived from this value, so it is raised too.
                    OnPropertyChanged("ExportedZipPathText");
                }
            }
        }

        /// <summary>
        /// Flag that's set to true when a zip export is happening
        /// </summary>
        bool IsExporting
        {
            get
            {
                return isExporting;
            }
            set
            {
                if (isExporting != value)
                {
                    isExporting = value;
                    OnPropertyChanged("IsExporting");
                }
            }
        }
    
        /// <summary>
        /// Determine whether we are able to export currently
        /// </summary>
        /// <returns></returns>
        bool CanExport()
        {
            return !IsExporting;
        }

        /// <summary>
        /// Command handler to export a zip file with support information
        /// </summary>
        void Export()
        {
            // Checked again here because Execute can be called without a prior CanExecute query.
            if (CanExport())
            {
                Thread exportThread =
                    new Thread(new ThreadStart(ExportThread));
                exportThread.Start();
            }
        }

        /// <summary>
        /// Thread function to do an export
        /// </summary>
        void ExportThread()
        {
            // Set on the export thread itself. Every exception is caught below, so the flag is
            // cleared at the end of the method whether or not the export succeeded.
            IsExporting = true;

            ZipFile zipFile = null;
            try
            {
                // zip will be going on the desktop
                var fileName = @"Pipeline Support Info" + (!string.IsNullOrEmpty(CaseNumber) ? " " : string.Empty) + CaseNumber + "-" + DateTime.Now.ToString(@"yyyyMMddHHmmss") + ".zip";
                // The file name is "Pipeline Support Info", then a space and the case number when
                // one is set, then "-" and a local timestamp in yyyyMMddHHmmss form. With no case
                // number it reads "Pipeline Support Info-<timestamp>.zip".
                var path = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName);

                zipFile = new ZipFile(path);

                // Streams handed to the zip are kept here and closed only after Save, because the
                // zip reads entry streams when it is saved, not when entries are added.
                var streamsToClose = new List<Stream>();

                foreach (MainSupportInfoProfileViewModel profileViewModel in ProfileViewModels)
                {
                    Dictionary<string, Stream> outputFiles = null;
                    try
                    {
                        profileViewModel.GetOutputFiles(out outputFiles);

                        if (outputFiles != null)
                        {
                            foreach (var name in outputFiles.Keys)
                            {
                                var stream = outputFiles[name];

                                // Rewound so the entry gets the stream's full content even if the
                                // profile left its position at the end.
                                stream.Position = 0;
                                zipFile.AddEntry(name, stream);
                                streamsToClose.Add(stream);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failing profile is traced and skipped; the rest of the export
                        // continues.
                        System.Diagnostics.Trace.WriteLineIf(PipelineControl.TraceError, exception);
                    }
                }

                // now save off document models, if they have paths/names then use those
                // otherwise come up with unique path/names
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                xmlWriterSettings.OmitXmlDeclaration = false;
                xmlWriterSettings.Encoding = Encoding.UTF8;
                // With CloseOutput false, disposing the writer at the end of the using block
                // leaves the MemoryStream open, so it can still be read when the zip is saved.
                xmlWriterSettings.CloseOutput = false;

                // Counts only documents without a path, giving Untitled-000, Untitled-001 and so
                // on.
                uint fileNumber = 0;
                foreach (var documentModel in mainModel.Documents)
                {
                    try
                    {
                        // A clone of the document is serialized rather than the live instance.
                        DocumentBase document = documentModel.Document.Clone() as DocumentBase;

                        MemoryStream stream = new MemoryStream();
                        streamsToClose.Add(stream);

                        using (XmlWriter writer = XmlWriter.Create(stream, xmlWriterSettings))
                        {
                            // serialize the document into the stream
                            document.Serialize(writer);
                            writer.Flush();
                            // Rewound after flushing so the zip entry starts at the beginning of
                            // the serialized XML.
                            stream.Position = 0;

                            var filePath = documentModel.Path;
                            if (string.IsNullOrEmpty(filePath))
                            {
                                // If the second document without a path is a schedule, it becomes
                                // Untitled-001.pipelineschedule. A document model of a type not
                                // listed below gets no extension.
                                filePath = "Untitled-" + fileNumber.ToString("000");
                                if (documentModel is ScheduleDocumentModel)
                                {
                                    filePath += ".pipelineschedule";
                                }
                                else if (documentModel is TriggerDocumentModel)
                                {
                                    filePath += ".pipelinetrigger";
                                }
                                else if (documentModel is LogDocumentModel)
                                {
                                    filePath += ".pipelinelog";
                                }
                                else if (documentModel is PrintDocumentModel)
                                {
                                    filePath += ".pipelineprint";
                                }
                                else if (documentModel is ControlledPlayoutDocumentModel)
                                {
                                    filePath += ".pipelinecontrolledplayout";
                                }

                                fileNumber += 1;
                            }
                            else
                            {
                                // Only the file name is kept, so entries sit at the root of the
                                // zip.
                                filePath = System.IO.Path.GetFileName(documentModel.Path);
                            }

                            zipFile.AddEntry(filePath, stream);
                        }
                    }
                    catch (Exception exception)
                    {
                        // A document that fails to clone or serialize is traced and left out of
                        // the zip.
                        System.Diagnostics.Trace.WriteLineIf(PipelineControl.TraceError, exception);
                    }
                }

                zipFile.Comment = "Created " + DateTime.Now.ToLongDateString() + ", Obratia Inc.";
                zipFile.Save();

                // Set only after Save succeeds; the setter also raises ExportedZipPathText.
                ExportedZipPath = path;

                // now let any streams that we gathered close their streams if they are not handled in the documents
                streamsToClose.ForEach(s => s.Close());
            }
            catch (Exception exception)
            {
                // Any failure creating or saving the zip is traced, and ExportedZipPath then keeps
                // its earlier value.
                System.Diagnostics.Trace.WriteLineIf(PipelineControl.TraceError, exception);
            }
            finally
            {
                if (zipFile != null)
                {
                    // The zip object is disposed in every case, after Save or after a failure.
                    zipFile.Dispose();
                }
            }

            IsExporting = false;
        }

        void GatherProfilesThread()
        {
            // gather profile view model types
            Assembly currentAssembly = typeof(DispatchedViewModel).Assembly;

            // Selects every non-abstract type in this assembly that is assignable to
            // MainSupportInfoProfileViewModel, including that type itself if it is concrete.
            var types = 
                (from Type type in currentAssembly.GetTypes() 
                where typeof(MainSupportInfoProfileViewModel).IsAssignableFrom(type) && !type.IsAbstract 
                select type).ToList();

            // The lock on this instance is shared with OnDisposing, so disposal and adding never
            // run over the collection at the same time.
            lock (this)
            {
                foreach (var type in types)
                {
                    // Activator.CreateInstance needs a public parameterless constructor on each
                    // matched type.
                    var viewModel = Activator.CreateInstance(type) as DispatchedViewModel;
                    profileViewModels.Add(viewModel);
                }
            }
        }

        protected override void OnDisposing()
        {
            lock (this)
            {
                foreach (var profileViewModel in profileViewModels)
                {
                    profileViewModel.Dispose();
                }
            }

            GC.SuppressFinalize(this);
        }

        readonly DispatchedObservableCollection<DispatchedViewModel> profileViewModels;
        readonly MainModel mainModel;
        string caseNumber = string.Empty;
        ICommand exportCommand;
        bool isExporting;
        string exportedZipPath;
    }
}
