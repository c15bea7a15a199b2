/*
 * Mirrors the document's clip collection as ClipViewModels in the same order, and exposes them
 * both as they are and through a collection view that the table sorts and filters.
 * OnClipsCollectionChanged replays each change of the document's collection by index. Deleting and
 * clearing therefore go through the document, never to the view model list directly. The commands
 * here act on SelectedClipViewModel, while each ClipViewModel's own commands call the same
 * internal methods with itself. The document model's Activated flag gates editing and playback,
 * and its change is pushed to every clip.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Pipeline;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Vocabulary;
using DeckCommand = Obratia.Soa.Application.Pipeline.Model.DocumentModel.PlaybackEngineAndDeckCommand;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// The clip list of a document: one ClipViewModel per document clip, kept in step with the
    /// document, shown through a view that sorts and filters; the clip commands act on the
    /// selected clip.
    /// </summary>
    public class ClipsViewModel : BaseViewModel, IDisposable
    {
        private readonly DocumentModel documentModel;
        /// <summary>
        /// The view models in document order. The collection view sorts and filters on top of this
        /// list without reordering it.
        /// </summary>
        private readonly ObservableCollection<ClipViewModel> clipViewModels = new ObservableCollection<ClipViewModel>();
        private readonly DisposableListCollectionView clipViewModelCollectionView;
        private ClipViewModel selectedClipViewModel;
        private bool activeFilter;
        private double tabularThumbnailImageSourceHeight = 45.0;
        private ICommand deleteClipCommand;
        private ICommand editClipCommand;
        private ICommand showClipCommand;
        private ICommand recaptureClipCommand;
        private ICommand playClipCommand;
        private ICommand pauseClipCommand;
        private ICommand stopClipCommand;

        public ClipsViewModel(DocumentModel documentModel)
        {
            this.documentModel = documentModel;
            foreach (ClipBase clip in documentModel.Document.Clips)
            {
                clipViewModels.Add(new ClipViewModel(clip, this));
            }
            // The view is built after the initial fill and follows later changes to the same
            // collection.
            clipViewModelCollectionView = new DisposableListCollectionView(clipViewModels);
            // Subscribing after the initial fill means the handler sees only later changes.
            documentModel.Document.Clips.CollectionChanged += OnClipsCollectionChanged;
            documentModel.PropertyChanged += OnDocumentModelPropertyChanged;
        }

        public DocumentModel DocumentModel
        {
            get { return documentModel; }
        }

        public IEnumerable ClipViewModels
        {
            get { return clipViewModels; }
        }

        public CollectionView ClipViewModelCollectionView
        {
            get { return clipViewModelCollectionView; }
        }

        public ClipViewModel SelectedClipViewModel
        {
            get { return selectedClipViewModel; }
            set
            {
                // Setting the same clip again raises nothing.
                if (selectedClipViewModel != value)
                {
                    selectedClipViewModel = value;
                    OnPropertyChanged("SelectedClipViewModel");
                }
            }
        }

        /// <summary>
        /// The summed length of the clips.
        /// </summary>
        public TimeSpan TotalDuration
        {
            // Sums each clip's full length in ticks, and an empty list gives zero. Example: clips
            // of 10 and 5 minutes give 15 minutes.
            get { return TimeSpan.FromTicks(clipViewModels.Sum(c => c.Duration.Ticks)); }
        }

        /// <summary>
        /// Capturing or playing out.
        /// </summary>
        public bool IsEngineActive
        {
            get { return documentModel.Activated; }
        }

        /// <summary>
        /// The clips may be changed only while the document is not activated.
        /// </summary>
        public bool EnableControls
        {
            get { return !documentModel.Activated; }
        }

        /// <summary>
        /// Whether the table shows only the active clips (the view applies the filter).
        /// </summary>
        public bool ActiveFilter
        {
            get { return activeFilter; }
            set
            {
                // The change is raised on every set, even when the value is unchanged.
                activeFilter = value;
                OnPropertyChanged("ActiveFilter");
            }
        }

        public double TabularThumbnailImageSourceHeight
        {
            get { return tabularThumbnailImageSourceHeight; }
            set
            {
                tabularThumbnailImageSourceHeight = value;
                OnPropertyChanged("TabularThumbnailImageSourceHeight");
                // Each clip's tabular size derives from this height, so both its height and its
                // width are raised on every clip.
                foreach (ClipViewModel clipViewModel in clipViewModels)
                {
                    clipViewModel.OnPropertyChanged("TabularThumbnailImageSourceHeight");
                    clipViewModel.OnPropertyChanged("TabularThumbnailImageSourceWidth");
                }
            }
        }

        #region List
        public void ClearAllClips()
        {
            // The view models follow through OnClipsCollectionChanged once the document reports
            // the change.
            documentModel.Document.Clips.Clear();
        }

        /// <summary>
        /// Shows only the clips of the tape; null shows all.
        /// </summary>
        public void SetTapeFilter(string tape)
        {
            // Replaces any earlier filter with a test on the clip's tape name, compared exactly
            // and case-sensitively.
            clipViewModelCollectionView.Filter = tape == null ? null : (Predicate<object>)(o => ((ClipViewModel)o).Clip.Tape == tape);
        }

        public void SortClipsByCreatedTime(bool newestFirst)
        {
            // The property path is resolved on each ClipViewModel through its Clip property.
            Sort("Clip.CreationDateTime", newestFirst ? ListSortDirection.Descending : ListSortDirection.Ascending);
        }

        public void SortClipsByStartTime()
        {
            // "Start" is the time of day from the scheduler interface, not the time code.
            Sort("Start", ListSortDirection.Ascending);
        }

        public void Refresh()
        {
            clipViewModelCollectionView.Refresh();
        }

        private void Sort(string propertyName, ListSortDirection direction)
        {
            // Clearing first keeps a single sort key, so a new sort replaces the old one instead
            // of becoming a secondary key.
            clipViewModelCollectionView.SortDescriptions.Clear();
            clipViewModelCollectionView.SortDescriptions.Add(new SortDescription(propertyName, direction));
        }

        /// <summary>
        /// Where the clip lies on the tape; a captured clip's own time code is the tape's.
        /// </summary>
        internal virtual TimeCode GetTapeMarkIn(ClipViewModel clipViewModel)
        {
            // Virtual, so a derived list can give tape positions that differ from the clip's own
            // time code.
            return clipViewModel.StartTimeCode;
        }
        #endregion

        #region Clip commands
        public ICommand DeleteClipCommand
        {
            // The list commands read SelectedClipViewModel at each call, so they follow the
            // selection. CanChangeClip refuses a null selection.
            get { return deleteClipCommand ?? (deleteClipCommand = new RelayCommand(p => DeleteClip(SelectedClipViewModel), p => CanChangeClip(SelectedClipViewModel))); }
        }

        public ICommand EditClipCommand
        {
            get { return editClipCommand ?? (editClipCommand = new RelayCommand(p => EditClip(SelectedClipViewModel), p => CanChangeClip(SelectedClipViewModel))); }
        }

        public ICommand ShowClipCommand
        {
            // Needs a selection with a file path, like the clip's own command.
            get { return showClipCommand ?? (showClipCommand = new RelayCommand(p => ShowClip(SelectedClipViewModel), p => SelectedClipViewModel != null && !string.IsNullOrEmpty(SelectedClipViewModel.Clip.Path))); }
        }

        public ICommand RecaptureClipCommand
        {
            get { return recaptureClipCommand ?? (recaptureClipCommand = new RelayCommand(p => RecaptureClip(SelectedClipViewModel), p => CanRecaptureClip(SelectedClipViewModel))); }
        }

        public ICommand PlayClipCommand
        {
            get { return playClipCommand ?? (playClipCommand = new RelayCommand(p => PlayClip(SelectedClipViewModel), p => CanPlayClip(SelectedClipViewModel))); }
        }

        public ICommand PauseClipCommand
        {
            get { return pauseClipCommand ?? (pauseClipCommand = new RelayCommand(p => PauseClip(), p => CanPlayClip(SelectedClipViewModel))); }
        }

        public ICommand StopClipCommand
        {
            get { return stopClipCommand ?? (stopClipCommand = new RelayCommand(p => StopClip(), p => CanPlayClip(SelectedClipViewModel))); }
        }

        internal bool CanChangeClip(ClipViewModel clipViewModel)
        {
            // Requires a clip and a document that is not activated.
            return clipViewModel != null && EnableControls;
        }

        internal void DeleteClip(ClipViewModel clipViewModel)
        {
            // The matching view model is removed by the collection-changed handler, not here.
            documentModel.Document.Clips.Remove(clipViewModel.Clip);
        }

        /// <summary>
        /// Asks the view for the clip information dialog.
        /// </summary>
        internal virtual void EditClip(ClipViewModel clipViewModel)
        {
            FireDisplayDialog(new EditClipArgs(clipViewModel));
        }

        /// <summary>
        /// Opens the clip's folder with the clip's file selected.
        /// </summary>
        internal void ShowClip(ClipViewModel clipViewModel)
        {
            // The path is quoted so that a path with spaces reaches the explorer as one argument.
            System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + clipViewModel.Clip.Path + "\"");
        }

        /// <summary>
        /// A clip that was written, failed or cancelled is captured again at the next activation.
        /// </summary>
        internal bool CanRecaptureClip(ClipViewModel clipViewModel)
        {
            return CanChangeClip(clipViewModel) &&
                (clipViewModel.ClipState == ClipState.Closed || clipViewModel.ClipState == ClipState.Failed || clipViewModel.ClipState == ClipState.Cancelled);
        }

        internal void RecaptureClip(ClipViewModel clipViewModel)
        {
            ClipBase clip = clipViewModel.Clip;
            // The clip returns to Waiting with its error and both progress values cleared. The
            // clip's change events then refresh its view model.
            clip.State = new Field<ClipState>(ClipState.Waiting);
            clip.LastError = null;
            clip.ReceiverProgress = 0;
            clip.WriterProgress = 0;
        }

        /// <summary>
        /// A clip with a file is reviewed (its file played out and previewed) while the document
        /// neither captures nor plays out; pause goes to the review's transport and stop ends it.
        /// </summary>
        internal bool CanPlayClip(ClipViewModel clipViewModel)
        {
            return clipViewModel != null && !string.IsNullOrEmpty(clipViewModel.Clip.Path) && !documentModel.Activated;
        }

        internal void PlayClip(ClipViewModel clipViewModel)
        {
            documentModel.Review(clipViewModel.Clip);
        }

        internal void PauseClip()
        {
            // Pause is sent as a deck command with no argument.
            documentModel.SendDeviceCommand(new PlaybackEngineAndDeckCommandArgs(DeckCommand.Pause, null));
        }

        internal void StopClip()
        {
            // Stop only ends a review. With no clip under review, nothing is stopped.
            if (documentModel.ClipBeingReviewed != null)
            {
                documentModel.StopPlayback();
            }
        }
        #endregion

        #region Event handlers
        private void OnClipsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // New clips are inserted at their document indices, in order. Example: two
                    // clips added at index 3 go to 3 and 4.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        clipViewModels.Insert(e.NewStartingIndex + i, new ClipViewModel((ClipBase)e.NewItems[i], this));
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        // Each removal shifts the next old item into the same index, so removing
                        // at OldStartingIndex once per old item clears the whole range. Example:
                        // two clips removed at 5 means RemoveAt(5) twice.
                        clipViewModels.RemoveAt(e.OldStartingIndex);
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    clipViewModels.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                default:
                    // Other actions, such as a reset or a replace, rebuild the whole list from the
                    // document.
                    clipViewModels.Clear();
                    foreach (ClipBase clip in documentModel.Document.Clips)
                    {
                        clipViewModels.Add(new ClipViewModel(clip, this));
                    }
                    break;
            }
            // Runs after every kind of change so that the list and total bindings refresh.
            OnClipsChanged();
        }

        /// <summary>
        /// Called after the document's clips changed.
        /// </summary>
        protected virtual void OnClipsChanged()
        {
            OnPropertyChanged("ClipViewModels");
            OnPropertyChanged("TotalDuration");
        }

        protected virtual void OnDocumentModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Activated")
            {
                OnPropertyChanged("IsEngineActive");
                OnPropertyChanged("EnableControls");
                // Iterates over a copy, so a handler that changes the list during the notification
                // cannot break the loop.
                foreach (ClipViewModel clipViewModel in clipViewModels.ToList())
                {
                    // Each clip's EnableControls reads the list's value, so the change has to be
                    // raised on each clip.
                    clipViewModel.OnPropertyChanged("EnableControls");
                }
            }
        }
        #endregion

        public virtual void Dispose()
        {
            // Unhooking stops the document from keeping this object alive and from calling into it
            // after disposal.
            documentModel.Document.Clips.CollectionChanged -= OnClipsCollectionChanged;
            documentModel.PropertyChanged -= OnDocumentModelPropertyChanged;
            // The clip view models themselves are not disposed here.
            clipViewModelCollectionView.Dispose();
        }
    }

    /// <summary>
    /// The clip list of one kind of document.
    /// </summary>
    public class ClipsViewModel<T> : ClipsViewModel where T : DocumentModel
    {
        public ClipsViewModel(T documentModel)
            : base(documentModel)
        {
        }

        public new T DocumentModel
        {
            // The cast succeeds because the only constructor takes a T.
            get { return (T)base.DocumentModel; }
        }
    }
}
