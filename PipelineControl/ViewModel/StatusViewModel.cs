/*
 * Builds the status-bar text for one document: a clip count, the total clip duration and an
 * estimated disk size, joined by commas, plus a storage-path label and a way to open that folder
 * in Explorer. Every value is recomputed on each read from the document view model, its
 * ClipsViewModel and the document model's Presentation and Container. The constructor subscribes
 * to change events of the clips view model and the document model. The handlers only raise
 * PropertyChanged so bindings re-read the text, and Dispose removes those subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.IO;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// View model for the status bar at the bottom of the main pipeline window
    /// </summary>
    public class StatusViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Status text
        /// </summary>
        public string StatusText
        {
            get
            {
                // Example result: "12 clips, 00:05:30.250 total time, estimated 1.50 GB required".
                return string.Format("{0}, {1}, {2}",
                NumberOfClips,
                TotalTimeString,
                DiskSpaceRequiredString);
            }
        }

        public void ShowStoragePathInExplorer()
        {
            // Returns quietly when there is no container or path. Unlike StoragePath, no default
            // path is used here, and an empty path fails the Directory.Exists check below.
            if (documentViewModel.Model.Container == null ||
                documentViewModel.Model.Container.Path == null)
            {
                return;
            }

            if (Directory.Exists(documentViewModel.Model.Container.Path))
            {
                // Explorer's /e switch followed by a comma and the path forms the command-line
                // argument.
                string argument = "/e, " + documentViewModel.Model.Container.Path;
                System.Diagnostics.Process.Start("Explorer.exe", argument);
            }
        }

        /// <summary>
        /// Text when displaying the path where files are written to
        /// </summary>
        public string StoragePath
        {
            get
            {
                // A missing container yields a fixed text instead of throwing.
                if (documentViewModel.Model.Container == null)
                {
                    return "Invalid container";
                }

                string path = documentViewModel.Model.Container.Path;
                if (String.IsNullOrEmpty(path))
                {
                    // No specified path in the current document, use the default for this computer
                    path =
                        Model.MainModel.OptionsModel.DefaultContainerStoragePath;
                }

                // GetFullPath makes a relative path absolute against the process's current
                // directory, so the shown path can differ from the stored text.
                return "Storage: " + Path.GetFullPath(path);
            }
        }

        /// <summary>
        /// Text used for the number of clips
        /// </summary>
        string NumberOfClips
        {
            get
            {
                // The count is read from the clip view model collection on every call, so it
                // reflects adds and removes once StatusText is raised again.
                var list =
                    documentViewModel.ClipsViewModel.ClipViewModels as ObservableCollection<ClipViewModel>;

                return list.Count.ToString() + " clips";
            }
        }

        /// <summary>
        /// Text used to display the total time for all the clips
        /// </summary>
        string TotalTimeString
        {
            get
            {
                TimeSpan duration = documentViewModel.ClipsViewModel.TotalDuration;
                // TotalHours is truncated to an integer so spans over a day keep counting hours: 1
                // day 2 h 3 min 4.005 s gives "26:03:04.005 total time".
                return string.Format("{0}:{1}:{2}.{3} total time",
                ((Int32)duration.TotalHours).ToString("00"), 
                duration.Minutes.ToString("00"), 
                duration.Seconds.ToString("00"),
                duration.Milliseconds.ToString("000"));
            }
        }

        /// <summary>
        /// Numeric value numbers of bytes required for this document to operate
        /// </summary>
        long DiskSpaceRequired
        {
            get
            {
                long size = 0;
                if (documentViewModel != null)
                {
                    Obratia.Soa.Pipeline.Presentation presentation = documentViewModel.Model.Presentation;
                    if (presentation != null)
                    {
                        // Frames are rounded up: a frame rate of 25 over 10.02 s gives 250.5,
                        // stored as 251 frames.
                        Int32 frames = (int)Math.Ceiling(presentation.FrameRate * 
                            documentViewModel.ClipsViewModel.TotalDuration.TotalSeconds);

                        // FrameSize is cast to long before multiplying, so the product is computed
                        // in 64 bits and large durations don't overflow Int32.
                        size += (long)presentation.FrameSize * frames;

                        // Audio bytes are sample size times channel count times the sample count
                        // that Presentation derives from the frame count.
                        long samples = presentation.FramesToSamples(frames);
                        size += (long)presentation.SampleSize * presentation.Channels * samples;
                    }
                }

                return size;
            }
        }

        /// <summary>
        /// String for displaying how much space is required
        /// </summary>
        string DiskSpaceRequiredString
        {
            get
            {
                long diskSpaceRequired = DiskSpaceRequired;
                string sizeCoefficient = "Bytes";
                double displaySize = diskSpaceRequired;

                // The thresholds are checked in ascending order and each match overwrites the
                // previous unit, so the largest fitting unit wins. For example, 1,572,864 bytes
                // passes the KB and MB checks and shows "estimated 1.50 MB required". Values under
                // 1024 stay in Bytes, still with two decimals.
                if (diskSpaceRequired >= (1024))
                {
                    displaySize = (double)diskSpaceRequired / 1024;
                    sizeCoefficient = "KB";
                }

                if (diskSpaceRequired >= (1048576))
                {
                    displaySize = (double)diskSpaceRequired / 1048576;
                    sizeCoefficient = "MB";
                }

                if (diskSpaceRequired >= (1073741824))
                {
                    displaySize = (double)diskSpaceRequired / 1073741824;
                    sizeCoefficient = "GB";
                }

                if (diskSpaceRequired >= 1099511627776)
                {
                    displaySize = (double)diskSpaceRequired / 1099511627776;
                    sizeCoefficient = "TB";
                }

                return string.Format("estimated {0} {1} required", displaySize.ToString("F2"), sizeCoefficient);
            }
        }

        /// <summary>
        /// Handler for when clips are added or removed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnClipsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("StatusText"));
        }

        void OnClipsViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only clip-list and duration changes affect the text; other property names are
            // ignored.
            if (e.PropertyName == "ClipViewModels" || e.PropertyName == "TotalDuration")
            {
                OnPropertyChanged(new PropertyChangedEventArgs("StatusText"));
            }
        }

        void OnDocumentModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is Model.DocumentModel)
            {
                if (e.PropertyName == "Presentation")
                {
                    OnPropertyChanged(new PropertyChangedEventArgs("StatusText"));
                }
                // A container change raises StoragePath as well, since that label reads the
                // container path.
                if (e.PropertyName == "Container")
                {
                    OnPropertyChanged(new PropertyChangedEventArgs("StatusText"));
                    OnPropertyChanged(new PropertyChangedEventArgs("StoragePath"));
                }
            }
        }

        /// <summary>
        /// A null document view model skips the subscriptions, and Dispose then has nothing to
        /// remove.
        /// </summary>
        public StatusViewModel(DocumentViewModel documentViewModel)
        {
            this.documentViewModel = documentViewModel;
            if (this.documentViewModel != null)
            {
                this.documentViewModel.ClipsViewModel.PropertyChanged += OnClipsViewModelPropertyChanged;
                this.documentViewModel.Model.PropertyChanged += OnDocumentModelPropertyChanged;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Removes the two handlers added in the constructor, so the document model and clips view
        /// model no longer reference this instance through their events.
        /// </summary>
        public void Dispose()
        {
            if (documentViewModel != null)
            {
                this.documentViewModel.ClipsViewModel.PropertyChanged -= OnClipsViewModelPropertyChanged;
                this.documentViewModel.Model.PropertyChanged -= OnDocumentModelPropertyChanged;
            }
        }

        #endregion

        private DocumentViewModel documentViewModel;
    }
}
