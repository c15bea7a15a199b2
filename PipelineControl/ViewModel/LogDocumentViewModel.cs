/*
 * Drives a clip-logging screen. The operator sets in and out timecodes from a capture engine's
 * current time, grabs a thumbnail, edits labels and a tokenized title, and logs the result as a
 * clip in the model's document. A single working clip holds all mark, duration and label state. It
 * is either the model's own working clip or, while a logged clip is being edited, an XML-cloned
 * copy of that clip. The three timecode setters keep in, out and duration consistent and report
 * every change through one flag-driven notifier, while Activate configures the engine and starts
 * capture over the logged clips of the selected tape.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Vocabulary;
using Obratia.Soa.Vocabulary.Tokens;
using Obratia.Soa.Pipeline;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// Serves as the data context for logging and as its own IDataErrorInfo source, so title
    /// validation errors come back through the indexer and Error on this object.
    /// </summary>
    public class LogDocumentViewModel : DocumentViewModel<LogDocumentModel>, IDataErrorInfo
    {
        /// <summary>
        /// Bit flags naming view properties to notify; FirePropertyChanged maps each bit to one or
        /// more notifications, and ~None sets every bit to refresh all of them at once.
        /// </summary>
        [Flags]
        enum PropertyChange
        {
            None = 0x0,
            MarkIn = 0x1,
            MarkOut = 0x2,
            Duration = 0x4,
            WorkingClipAndLabels = 0x8,
            WorkingClip = 0x10,
            EditMode = 0x20,
            MarkInImageSource = 0x40,
            ClipTitle = 0x80
        }

        /// <summary>
        /// When true, moving one mark shifts the other by the same amount, so the clip length stays
        /// fixed.
        /// </summary>
        bool lockDuration;
        ICommand markInCommand;
        ICommand markOutCommand;
        ICommand logCommand;
        ICommand editOKCommand;
        ICommand editCancelCommand;
        ICommand editClipCommand;
        ICommand cueDeviceToMarkInCommand;
        ICommand cueDeviceToMarkOutCommand;
        ICommand refreshImageCommand;
        ICommand clearImageCommand;
        ICommand clearAllClipsCommand;
        ICommand quickMarkCommand;
        /// <summary>
        /// The clip the screen reads and writes; it is the same reference as Model.WorkingClip
        /// unless a logged clip is being edited.
        /// </summary>
        ClipBase workingClip;
        FileNameTokensViewModel fileTokensViewModel = new FileNameTokensViewModel();
        /// <summary>
        /// The logged clip chosen for editing; it stays unchanged while its clone is edited, so
        /// Cancel simply drops the clone and OK can remove this object from the document.
        /// </summary>
        ClipBase editClip;
        /// <summary>
        /// Tape name that filters the clip list and is passed to AddClips on activation; null means
        /// every tape.
        /// </summary>
        string selectedTape;

        public LogDocumentViewModel(LogDocumentModel model) : base(model, new LogClipsViewModel(model))
        {
            // Subscribed for the view model's lifetime and removed in Dispose, which the finalizer
            // also calls.
            Model.CaptureEngine.SessionEvent += Engine_SessionEvent;
            // Passing null binds the screen to the model's working clip, fills in default labels
            // and raises every notification.
            this.WorkingClip = null;
            fileTokensViewModel.PropertyChanged += OnFileTokensViewModelPropertyChanged;
            clipsViewModel.SortClipsByCreatedTime(true);
        }

        /// <summary>
        /// Each command is created on first read and cached, so bindings and key gestures share one
        /// instance.
        /// </summary>
        public ICommand MarkInCommand
        {
            get
            {
                if (markInCommand == null)
                {
                    markInCommand = new RelayCommand((param) => this.OnMarkInCommand());
                }
                return markInCommand;
            }
        }
        public ICommand MarkOutCommand
        {
            get
            {
                if (markOutCommand == null)
                {
                    markOutCommand = new RelayCommand((param) => this.OnMarkOutCommand());
                }
                return markOutCommand;
            }
        }
        public ICommand LogCommand
        {
            get
            {
                if (logCommand == null)
                {
                    logCommand = new RelayCommand((param) => this.OnLogClip(), (param) => this.OnCanLogClip());
                }
                return logCommand;
            }
        }
        public ICommand EditOKCommand
        {
            get
            {
                if (editOKCommand == null)
                {
                    // OK is enabled only while the working clip's title passes validation, that
                    // is, while the validator returns an empty message.
                    editOKCommand = new RelayCommand((param) => this.OnEditOK(), (param) => String.IsNullOrEmpty(ValidateWorkingClipTitle()));
                }
                return editOKCommand;
            }
        }
        public ICommand EditCancelCommand
        {
            get
            {
                if (editCancelCommand == null)
                {
                    editCancelCommand = new RelayCommand((param) => this.OnEditCancel());
                }
                return editCancelCommand;
            }
        }
        public ICommand RefreshImageCommand
        {
            get
            {
                if (refreshImageCommand == null)
                {
                    refreshImageCommand = new RelayCommand((param) => this.OnRefreshImage());
                }
                return refreshImageCommand;
            }
        }

        /// <summary>
        /// The same instance for the object's lifetime; FirePropertyChanged replaces its token
        /// document when the title changes.
        /// </summary>
        public FileNameTokensViewModel FileNameTokensViewModel
        {
            get
            {
                return fileTokensViewModel;
            }

        }

        public ICommand ClearAllClipsCommand
        {
            get
            {
                if (clearAllClipsCommand == null)
                {
                    clearAllClipsCommand = new RelayCommand((param) => OnClearAllClips(), (param) => OnCanClearAllClips());
                }
                return clearAllClipsCommand;
            }
        }

        public ICommand ClearImageCommand
        {
            get
            {
                if (clearImageCommand == null)
                {
                    clearImageCommand = new RelayCommand((param) => this.OnClearImage());
                }
                return clearImageCommand;
            }
        }

        ~LogDocumentViewModel()
        {
            this.Dispose();
        }

        public LogDocument LogDocument
        {
            get
            {
                return this.Model.Document;
            }
        }

        /// <summary>
        /// Builds a timecode at the same frame rate and total frame count but with the given
        /// drop-frame flag, so the position is kept and only its notation changes.
        /// </summary>
        private TimeCode Convert(TimeCode timeCode, bool useDropFrameFormat)
        {
            TimeCode convertedTimeCode = new TimeCode(timeCode.FrameRate, useDropFrameFormat)
            {
                TotalFrames = timeCode.TotalFrames
            };
            return convertedTimeCode;
        }

        public ICommand EditClipCommand
        {
            get
            {
                if (editClipCommand == null)
                {
                    editClipCommand = new RelayCommand((param) => this.OnEditClip(), (param) => this.CanEditClip());
                }
                return editClipCommand;
            }
        }
        private void OnEditClip()
        {
            // Rechecks CanEditClip so a direct call does nothing without a selection or while
            // capturing; the dialog receives the selected clip view model.
            if (CanEditClip())
            {
                var clipViewModel = this.clipsViewModel.SelectedClipViewModel;
                if (clipViewModel != null)
                {
                    var editArgs = new EditClipArgs(clipViewModel);
                    this.FireDisplayDialog(editArgs);
                }
            }
        }

        private bool CanEditClip()
        {
            // Editing needs a selection while the engine is idle or only previewing, never during
            // capture.
            return (this.clipsViewModel.SelectedClipViewModel != null)
                && ((this.Model.EngineState == EngineState.Idle) || (this.Model.EngineOperation == EngineOperation.Preview));
        }

        // Commands
        private void OnMarkInCommand()
        {
            if (this.Model.CaptureEngine.Time != null)
            {
                DoMarkIn(this.Model.CaptureEngine.Time);
            }
        }

        private void DoMarkIn(TimeCode timeCode)
        {
            // When in and out sit on the same frame, the out point moves first so both land on the
            // new time and the clip stays zero length. For example, with both marks at 0 and a
            // mark-in at frame 900, both end at 900; without LockDuration, setting only the in
            // point would leave out at 0, behind the in point.
            var previousDuration = this.DurationTimeCode;
            if (previousDuration.TotalFrames == 0)
            {
                this.MarkOutTimeCode = timeCode;
            }
            this.MarkInTimeCode = timeCode;
            // Each new in point also grabs the current frame as the clip's thumbnail, which
            // OnCanLogClip requires.
            RefreshMarkInImage();
        }

        private void OnMarkOutCommand()
        {
            if (this.Model.CaptureEngine.Time != null)
            {
                this.MarkOutTimeCode = this.Model.CaptureEngine.Time;
            }
        }

        /// <summary>
        /// One key cycles through marking. With no marks it sets the in point; with in at or after
        /// out it sets the out point; with a valid range it starts the next range at the old out
        /// point and ends it at the current time. For example, in 10s, out 20s and engine at 35s
        /// gives in 20s, out 35s. Every branch then tries to log, which succeeds only if
        /// OnCanLogClip passes.
        /// </summary>
        private void OnQuickMarkCommand()
        {
            if (this.Model.CaptureEngine.Time != null)
            {
                if ((this.MarkInTimeCode.TotalFrames == 0) && (this.MarkOutTimeCode.TotalFrames == 0) && (this.DurationTimeCode.TotalFrames == 0))
                {
                    OnMarkInCommand();
                }
                else if (this.MarkInTimeCode >= this.MarkOutTimeCode)
                {
                    OnMarkOutCommand();
                }
                else
                {
                    DoMarkIn(this.MarkOutTimeCode);
                    OnMarkOutCommand();
                }
                OnLogClip();
            }
        }

        /// <summary>
        /// Logging is refused while editing an existing clip, while the document is activated,
        /// without a thumbnail, or while the title fails validation.
        /// </summary>
        private bool OnCanLogClip()
        {
            if (this.EditMode)
            {
                return false;
            }

            bool canLog = this.Model.CaptureEngine != null;
            var markIn = this.Model.WorkingClip.Start.Value;
            var markOut = this.Model.WorkingClip.End.Value;
            canLog = canLog && ((this.WorkingClip.Thumbnail != null) && !this.Activated);
            canLog = canLog && (String.IsNullOrEmpty(ValidateWorkingClipTitle()));
            return canLog;
        }

        private void OnEditOK()
        {
            if (!String.IsNullOrEmpty(ValidateWorkingClipTitle()))
            {
                return;
            }
            // Titles must be unique among the document's clips. A match with the clip under edit
            // itself is allowed, and so is any match when the edited clip's tokenized title has
            // unique tokens.
            var existingClip = this.Model.Document.Clips.Where(c => c.Title == this.workingClip.Title).FirstOrDefault();
            bool hasUniqueTokens = (this.editClip.TokenizedTitle != null) && (this.editClip.TokenizedTitle.HasUniqueTokens);
            if ((existingClip != null) && (existingClip != this.editClip) && (!hasUniqueTokens))
            {
                Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, Resources.DuplicateClipNameOnThisTapeMessage, Resources.DuplicateClipNameOnThisTapeCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The copy takes over the original's creation time, so the re-sort by creation time
            // puts it back in the original's place.
            this.workingClip.CreationDateTime = this.editClip.CreationDateTime;
            // The edited copy replaces the original object in the document, and empty labels are
            // pruned before it is stored.
            this.Model.Document.Clips.Remove(this.editClip);
            RemoveEmptyLabelsFromWorkingClip();
            this.Model.Document.Clips.Add(this.workingClip);
            // Returning to the model's working clip ends edit mode; Tapes is raised because an
            // edited tape name can change the set of tapes.
            this.WorkingClip = null;
            this.clipsViewModel.SortClipsByCreatedTime(true);
            this.OnPropertyChanged("Tapes");

        }
        /// <summary>
        /// Removes empty labels - the label will be restored when a mark in image is regenerated.
        /// </summary>
        private void RemoveEmptyLabelsFromWorkingClip()
        {
            this.workingClip.Labels = this.workingClip.Labels.Where(l => l.Parameters.Where(p => p.ValueString != "").Count() > 0).ToList();
        }

        private void OnEditCancel()
        {
            this.WorkingClip = null;
        }

        private void OnLogClip()
        {
            if (this.OnCanLogClip())
            {
                // The model's working clip itself goes into the document, and the model then
                // creates a fresh working clip from it; resetting WorkingClip rebinds the screen
                // to that new clip.
                this.Model.Document.Clips.Add(this.Model.WorkingClip);
                this.Model.CreateNewWorkingClip(this.WorkingClip);
                this.WorkingClip = null;
                this.OnPropertyChanged("Tapes");
            }
        }
        private void OnRefreshImage()
        {
            // Takes a new thumbnail, re-adds any default labels that were pruned, and refreshes
            // the label list.
            RefreshMarkInImage();
            AddMissingLabelsToWorkingClip();
            FirePropertyChanged(PropertyChange.WorkingClipAndLabels);
        }

        private void OnClearImage()
        {
            // Replaces the thumbnail with the bundled placeholder image converted to bytes; being
            // non-null, it still satisfies the thumbnail check in OnCanLogClip.
            this.workingClip.Thumbnail = DocumentModel.GetBitmapBytes(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/NoPreview.png")));
            this.OnPropertyChanged(new PropertyChangedEventArgs("MarkInImageSource"));
        }

        public bool EditMode
        {
            get
            {
                // A reference comparison that is true only while a cloned clip from the document
                // is being edited.
                return (this.workingClip != this.Model.WorkingClip);
            }
        }

        private bool OnCanClearAllClips()
        {
            // Clearing needs at least one clip and an idle or previewing engine, the same engine
            // rule as editing.
            return ((this.Model.CaptureEngine.State == EngineState.Idle) || (this.Model.CaptureEngine.Operation == EngineOperation.Preview)) && (this.Model.Document.Clips.Count > 0);
        }

        private void OnClearAllClips()
        {
            // The confirmation dialog appears only when unwritten clips exist; otherwise the list
            // is cleared at once. Both paths raise Tapes, since tape names come from the clips.
            if (AnyUnwrittenClips())
            {
                var messageArgs = new ClearUnwrittenClipsArgs();
                this.FireDisplayDialog(messageArgs);
                if (messageArgs.ClearClips)
                {
                    this.ClipsViewModel.ClearAllClips();
                    this.OnPropertyChanged("Tapes");
                }
            }
            else
            {
                this.ClipsViewModel.ClearAllClips();
                this.OnPropertyChanged("Tapes");
            }
        }

        public ClipBase WorkingClip
        {
            get
            {
                return this.workingClip;
            }
            set
            {
                // A null value always runs, even when the screen is already on the model's clip,
                // so it also serves as a full refresh.
                if ((this.workingClip != value) || value == null)
                {
                    if (value == null)
                    {
                        this.workingClip = this.Model.WorkingClip;
                    }
                    else
                    {
                        // The original is kept and a serialized copy is edited, so changes reach
                        // the document only through OnEditOK.
                        this.editClip = value;
                        this.workingClip = CloneClip(value);
                    }

                    this.AddMissingLabelsToWorkingClip();
                    // ~None sets every flag, refreshing all timecodes, the image, edit mode, the
                    // labels and the title tokens.
                    this.FirePropertyChanged(~PropertyChange.None);
                }
            }
        }

        public IEnumerable<object> WorkingClipAndLabels
        {
            get
            {
                // A fresh list is built on each read, with this view model as its first item ahead
                // of the working clip's labels.
                List<object> workingClipAndLabels = new List<object>(this.workingClip.Labels.OfType<object>());
                workingClipAndLabels.Insert(0, this);
                return workingClipAndLabels;
            }
        }
        public string Name
        {
            get
            {
                return "General";
            }
        }

        public ImageSource MarkInImageSource
        {
            get
            {
                // The image is rebuilt from the stored thumbnail bytes on every read.
                return DocumentModel.GetImageSource(this.WorkingClip.Thumbnail);
            }
        }

        public double MarkInImageSourceHeight
        {
            get
            {
                return 90.0;
            }
        }
        public double MarkInImageSourceWidth
        {
            get
            {
                // Width follows the display aspect ratio at a fixed height of 90. For example, a
                // 1920 by 1080 display gives 1.777… × 90 = 160. The cast makes the division
                // floating point, so the ratio is not truncated to a whole number.
                double aspectRatio = (double)this.Model.Presentation.DisplayWidth / this.Model.Presentation.DisplayHeight;
                return aspectRatio * this.MarkInImageSourceHeight;
            }
        }

        protected override void OnDocumentModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnDocumentModelPropertyChanged(sender, e);
            // Maps model property changes onto the view properties that depend on them.
            if ((e.PropertyName == "PreviewRequested") || (e.PropertyName == "Presentation"))
            {
                this.OnPropertyChanged("LogEnabled");
                this.OnPropertyChanged("MarkInImageSourceWidth");
                this.OnPropertyChanged("MarkInImageSourceHeight");
            }
            if (e.PropertyName == "WorkingClip")
            {
                // A change of the model's working clip raises every notification.
                this.FirePropertyChanged(~PropertyChange.None);
            }
            if (e.PropertyName == "LabelFiles")
            {
                // New label files change the default labels, so any absent ones are added to the
                // working clip before the list is refreshed.
                this.AddMissingLabelsToWorkingClip();
                this.FirePropertyChanged(PropertyChange.WorkingClipAndLabels);
            }
        }

        protected override IEnumerable<InputBinding> OnGenerateInputBindings()
        {
            var keyBindings = new List<InputBinding>() { 
                new InputBinding(QuickMarkCommand, new Input.SkipTextBoxKeyGesture(Key.M)), 
                new InputBinding(MarkInCommand, new Input.SkipTextBoxKeyGesture(Key.I)), 
                new InputBinding(MarkOutCommand, new Input.SkipTextBoxKeyGesture(Key.O)),  
                new InputBinding(LogCommand, new Input.SkipTextBoxKeyGesture(Key.P))  ,
                new InputBinding(CueDeviceToMarkInCommand, new Input.SkipTextBoxKeyGesture(Key.I, ModifierKeys.Shift)),
                new InputBinding(CueDeviceToMarkOutCommand, new Input.SkipTextBoxKeyGesture(Key.O, ModifierKeys.Shift))
            };
            return keyBindings;
        }

        void Engine_SessionEvent(object sender, EngineEventArgs e)
        {
            // Only tape name, alert and failure events become dialogs. Dispatcher.Invoke runs the
            // dialog on the UI thread and blocks the calling thread until it returns.
            if ((e is DeviceTapeNameEventArgs) || (e is DeviceAlertEventArgs) || (e is DeviceFailureEventArgs))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new ThreadStart(() => this.FireDisplayDialog(e)));
            }
        }


        public ICommand CueDeviceToMarkInCommand
        {
            get
            {
                if (cueDeviceToMarkInCommand == null)
                {
                    cueDeviceToMarkInCommand = new RelayCommand((param) => this.OnCueDeviceToMarkIn(), (param) => this.OnCanCueDevice());
                }
                return cueDeviceToMarkInCommand;
            }
        }
        public ICommand CueDeviceToMarkOutCommand
        {
            get
            {
                if (cueDeviceToMarkOutCommand == null)
                {
                    cueDeviceToMarkOutCommand = new RelayCommand((param) => this.OnCueDeviceToMarkOut(), (param) => this.OnCanCueDevice());
                }
                return cueDeviceToMarkOutCommand;
            }
        }
        public ICommand QuickMarkCommand
        {
            get
            {
                if (quickMarkCommand == null)
                {
                    quickMarkCommand = new RelayCommand((param) => OnQuickMarkCommand());
                }
                return quickMarkCommand;
            }
        }

        public bool LockDuration
        {
            get
            {
                return this.lockDuration;
            }
            set
            {
                // Raises a notification only on an actual change.
                if (this.lockDuration != value)
                {
                    this.lockDuration = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("LockDuration"));
                }
            }
        }
        public override void Activate()
        {
            if (!this.CanActivate)
            {
                return;
            }
            // Activation stops when no clips are logged. If any clip was already written (Closed),
            // the operator must confirm, and all progress is then reset to zero.
            if (this.Model.Document.Clips.Count == 0)
            {
                Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, Resources.ActivateWithNoClipsMessage, Resources.ActivateWithNoClipsCaption, MessageBoxButton.OK, MessageBoxImage.Stop);
                return;
            }
            else if (this.Model.Document.Clips.Where(c => c.State.Value == ClipState.Closed).Count() > 0)
            {
                if (Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow, Resources.ActivateWithCapturedClipsMessage, Resources.ActivateWithCapturedClipsCaption, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    return;
                }
                else
                {
                    foreach (var clip in this.Model.Document.Clips)
                    {
                        clip.ReceiverProgress = 0;
                        clip.WriterProgress = 0;
                    }
                }
            }
            // Records whether the engine was in an active preview before capture starts.
            this.wasPreviewingWhenActivated = (this.Model.EngineOperation == EngineOperation.Preview) && !(this.Model.EngineState == EngineState.Idle);
            var engine = this.Model.CaptureEngine as LogEngine;
            // Analyzers are cleared on each activation, so a break analyzer is added at most once,
            // and only when timecode break detection is on, using the document's threshold.
            engine.Analyzers.Clear();
            if (this.Model.Document.TimecodeBreakEnabled)
            {
                engine.Analyzers.Add(new BreakAnalyzer(engine) { FrameDiscontinuityThreshold = this.Model.Document.TimecodeBreakThreshold });
            }
            try
            {
                // The engine is initialized before preroll and postroll are set from the options.
                // Clips of the selected tape, or all tapes when null, are added before capture
                // starts. Any failure is traced and handed to the model rather than thrown.
                var options = MainModel.OptionsModel;
                this.Model.InitializeEngine();
                engine.Device.Preroll = options.Preroll;
                engine.Device.Postroll = options.Postroll;
                this.Model.AddClips(this.selectedTape);
                engine.StartCapture();
            }
            catch (Exception exc)
            {
                Trace.WriteLineIf(PipelineControl.TraceError, string.Format("LogDocumentViewModel: Activate Error: {0}", exc.Message));
                this.Model.FireErrorOccurred(exc);
            }
        }
        /// <summary>
        /// Deep-copies a clip by serializing it to an XML string and reading it back, so the copy
        /// shares no objects with the original; only what XmlSerializer writes for ClipBase carries
        /// over.
        /// </summary>
        private ClipBase CloneClip(ClipBase clipBase)
        {
            var textWriter = new StringWriter();
            var xmlTextWriter = new XmlTextWriter(textWriter);
            var serializer = new XmlSerializer(typeof(ClipBase));
            serializer.Serialize(xmlTextWriter, clipBase, null);

            XmlReader reader = new XmlTextReader(new StringReader(textWriter.ToString()));
            return serializer.Deserialize(reader) as ClipBase;
        }
        private void AddMissingLabelsToWorkingClip()
        {
            // Pruning first lets default labels replace emptied ones. A default is added only when
            // no existing label has the same Identifier, and it is added as a clone, so later
            // edits on the clip leave the model's defaults alone.
            RemoveEmptyLabelsFromWorkingClip();
            this.Model.GenerateDefaultMetadataLabels();
            this.workingClip.Labels.AddRange(
                this.Model.DefaultMetadataLabels
                .Select(l => l.Clone() as Label)
                .Where(l => !this.workingClip.Labels.Exists(k => k.Identifier == l.Identifier)));
        }

        private void FirePropertyChanged(PropertyChange properties)
        {
            if ((properties & PropertyChange.MarkIn) != PropertyChange.None)
            {
                this.OnPropertyChanged("MarkInTimeCode");
            }
            if ((properties & PropertyChange.Duration) != PropertyChange.None)
            {
                this.OnPropertyChanged("DurationTimeCode");
            }
            if ((properties & PropertyChange.MarkOut) != PropertyChange.None)
            {
                this.OnPropertyChanged("MarkOutTimeCode");
            }
            if ((properties & PropertyChange.WorkingClipAndLabels) != PropertyChange.None)
            {
                this.OnPropertyChanged("WorkingClipAndLabels");
            }
            if ((properties & PropertyChange.WorkingClip) != PropertyChange.None)
            {
                this.OnPropertyChanged("WorkingClip");
            }
            if ((properties & PropertyChange.EditMode) != PropertyChange.None)
            {
                this.OnPropertyChanged("EditMode");
            }
            if ((properties & PropertyChange.MarkInImageSource) != PropertyChange.None)
            {
                this.OnPropertyChanged("MarkInImageSource");
            }
            if ((properties & PropertyChange.ClipTitle) != PropertyChange.None)
            {
                this.OnPropertyChanged("ClipTitle");
                // A title change also pushes the clip's tokenized title into the tokens view
                // model, so the token editor shows the current clip's title.
                this.fileTokensViewModel.TokensDocument = this.workingClip.TokenizedTitle;
                this.OnPropertyChanged("FileNameTokensViewModel");
            }
        }

        public TimeCode MarkInTimeCode
        {
            get
            {
                return this.workingClip.Start.Value;
            }
            set
            {
                // The old length is captured before any change so it can be reapplied when
                // LockDuration is on.
                TimeCode oldMarkInTimeCode = this.workingClip.Start.Value;
                TimeCode existingEnd = this.workingClip.End.Value;
                TimeCode previousDuration = existingEnd - oldMarkInTimeCode;
                PropertyChange properties;
                // When the document has a fixed drop-frame mode, a value in the other mode is
                // refused, and MarkIn is re-raised so the view reverts to the stored time.
                if ((this.Model.IsDocumentDropFrame.HasValue) && (value.DropFrame ^ this.Model.IsDocumentDropFrame.Value))
                {
                    this.FirePropertyChanged(PropertyChange.MarkIn);
                    return;
                }
                if (oldMarkInTimeCode != value)
                {
                    properties = PropertyChange.MarkIn;

                    // Switching notation converts the stored out point and the saved length to the
                    // new mode, keeping their frame counts, so the arithmetic below does not mix
                    // modes.
                    if (oldMarkInTimeCode.DropFrame != value.DropFrame)
                    {
                        previousDuration = Convert(previousDuration, value.DropFrame);
                        this.workingClip.End.Value = Convert(existingEnd, value.DropFrame);
                        properties |= PropertyChange.MarkOut;
                    }
                    // Example: in 100, out 130 (length 30), new in 150. Locked gives out 180;
                    // unlocked leaves out at 130, and only the shown duration changes.
                    if (this.LockDuration)
                    {
                        this.workingClip.End.Value = value + previousDuration;
                        properties |= PropertyChange.MarkOut;
                    }
                    else
                    {
                        properties |= PropertyChange.Duration;
                    }
                    // The in point is written last, so the conversion and the lock above work from
                    // the old values.
                    this.workingClip.Start.Value = value;
                    this.FirePropertyChanged(properties);
                }
            }
        }
        public TimeCode DurationTimeCode
        {
            get
            {
                var start = this.workingClip.Start.Value;
                var end = this.workingClip.End.Value;
                // Derived and never stored: out minus in.
                var duration = end - start;

                return duration;
            }
            set
            {
                TimeCode existingStart = this.workingClip.Start.Value;
                TimeCode existingEnd = this.workingClip.End.Value;
                TimeCode oldDurationTimeCode = existingEnd - existingStart;
                PropertyChange properties;
                // Same drop-frame rule as the in point: a value in the other mode is refused and
                // the view reverts.
                if ((this.Model.IsDocumentDropFrame.HasValue) && (value.DropFrame ^ this.Model.IsDocumentDropFrame.Value))
                {
                    this.FirePropertyChanged(PropertyChange.Duration);
                    return;
                }
                if (oldDurationTimeCode != value)
                {
                    properties = PropertyChange.Duration;
                    // A notation change converts both stored marks, so the sum below uses one
                    // mode.
                    if (oldDurationTimeCode.DropFrame != value.DropFrame)
                    {
                        this.workingClip.Start.Value = Convert(existingStart, value.DropFrame);
                        properties |= PropertyChange.MarkIn;

                        this.workingClip.End.Value = Convert(existingEnd, value.DropFrame);
                        properties |= PropertyChange.MarkOut;
                    }
                    // Setting a duration always moves the out point and never the in point; for
                    // example, in 100 with duration 25 puts out at 125.
                    var offset = this.workingClip.Start.Value + value;
                    this.workingClip.End.Value = offset;
                    properties |= PropertyChange.MarkOut;
                    this.FirePropertyChanged(properties);
                }
            }
        }

        public TimeCode MarkOutTimeCode
        {
            get
            {
                return this.workingClip.End.Value;
            }
            set
            {
                TimeCode oldMarkOutTimeCode = this.workingClip.End.Value;
                // The length is taken before the change, for use when LockDuration is on.
                TimeCode oldDurationTimeCode = this.DurationTimeCode;
                PropertyChange properties;
                if ((this.Model.IsDocumentDropFrame != null) && (value.DropFrame ^ this.Model.IsDocumentDropFrame.Value))
                {
                    this.FirePropertyChanged(PropertyChange.MarkOut);
                    return;
                }
                if (oldMarkOutTimeCode != value)
                {
                    properties = PropertyChange.MarkOut;

                    // Converts the in point and the saved length to the new notation, keeping
                    // frame counts.
                    if (oldMarkOutTimeCode.DropFrame != value.DropFrame)
                    {
                        oldDurationTimeCode = Convert(oldDurationTimeCode, value.DropFrame);
                        this.workingClip.Start.Value = Convert(this.workingClip.Start.Value, value.DropFrame);
                        properties |= PropertyChange.MarkIn;
                    }

                    // Example: in 100, out 130, new out 200. Locked moves in to 170; unlocked
                    // keeps in at 100, and the duration becomes 100.
                    if (this.LockDuration)
                    {
                        this.workingClip.Start.Value = value - oldDurationTimeCode;
                        properties |= PropertyChange.MarkIn;
                    }
                    else
                    {
                        properties |= PropertyChange.Duration;
                    }
                    this.workingClip.End.Value = value;
                    this.FirePropertyChanged(properties);
                }
            }
        }
        private void RefreshMarkInImage()
        {
            // Needs both a current engine time and a preview image; otherwise the thumbnail stays
            // as it was.
            if ((this.Model.CaptureEngine.Time != null) && (this.Model.ImageSource != null))
            {
                this.workingClip.Thumbnail = DocumentModel.GetBitmapBytes(this.Model.ImageSource);
                this.OnPropertyChanged(new PropertyChangedEventArgs("MarkInImageSource"));
                this.OnPropertyChanged(new PropertyChangedEventArgs("LogEnabled"));
            }
        }

        private void OnCueDeviceToMarkIn()
        {
            if (OnCanCueDevice())
            {
                PlaybackEngineAndDeckCommandArgs command;
                // In edit mode the deck cues to the original clip's stored in point, not the
                // copy's possibly changed one.
                if (EditMode)
                {
                    command = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.GoToTimeCode, this.editClip.Start.Value);
                }
                else
                {
                    command = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.GoToTimeCode, this.workingClip.Start.Value);
                }
                this.Model.SendDeviceCommand(command);
            }
        }
        private void OnCueDeviceToMarkOut()
        {
            if (OnCanCueDevice())
            {
                PlaybackEngineAndDeckCommandArgs command;
                // Same choice as OnCueDeviceToMarkIn, using out points.
                if (EditMode)
                {
                    command = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.GoToTimeCode, this.editClip.End.Value);
                }
                else
                {
                    command = new PlaybackEngineAndDeckCommandArgs(DocumentModel.PlaybackEngineAndDeckCommand.GoToTimeCode, this.workingClip.End.Value);
                }
                this.Model.SendDeviceCommand(command);
            }
        }
        private bool OnCanCueDevice()
        {
            // Cueing is offered only while the deck's RS422 link is connected.
            return this.Model.RS422IsConnected;
        }

        public ObservableCollection<TapeViewModel> Tapes
        {
            get
            {
                // Rebuilt on each read: one "All Tapes" root whose children are the distinct tape
                // names of the document's clips.
                var tapeViewModels = new ObservableCollection<TapeViewModel>();
                tapeViewModels.Add(new TapeViewModel("All Tapes"));
                var tapeNames = this.Model.Document.Clips.Select(c => c.Tape).Distinct();
                var children = tapeNames.Select(s => new TapeViewModel(s)).ToList();
                tapeViewModels.First().Children = children;
                return tapeViewModels;
            }
        }

        public void TapeSelected(TapeViewModel tapeViewModel)
        {
            // Picking the root entry clears the filter by storing null.
            this.selectedTape = tapeViewModel.Name == "All Tapes" ? null : tapeViewModel.Name;
            clipsViewModel.SetTapeFilter(this.selectedTape);
        }

        string ValidateWorkingClipTitle()
        {

            // A title that XDocument.Parse accepts is reported valid at once; only titles that
            // fail to parse go through the filename checks.
            try
            {
                XDocument.Parse(this.WorkingClip.Title);
                return "";
            }
            catch (Exception)
            {
            }
            // Each failed filename check adds one line; the trimmed text is empty when the title
            // is valid, which callers treat as success.
            var validationResult = new StringBuilder();
            Pipeline.FilenameValidator validator = new Pipeline.FilenameValidator();
            if (!validator.Validate(this.WorkingClip.Title))
            {
                if (validator.HasInvalidChars)
                {
                    validationResult.AppendLine(Resources.IllegalClipNameError);
                }
                if (validator.IsNullOrEmpty)
                {
                    validationResult.AppendLine(Resources.ClipNameEmptyError);
                }
                if (validator.IsPastMaxLength)
                {
                    validationResult.AppendLine(Resources.ClipNameTooLongError);
                }
            }
            return validationResult.ToString().Trim();
        }

        bool AnyUnwrittenClips()
        {
            var clipViewModels = this.ClipsViewModel.ClipViewModelCollectionView.SourceCollection as ObservableCollection<ClipViewModel>;
            // Only clips still waiting to be written prompt the operator before clearing.
            return clipViewModels.Where(c => c.ClipState == ClipState.Waiting).Count() > 0;
        }

        private void OnFileTokensViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FileTokenString")
            {
                // Stores a clone of the token document, so the clip and the token editor never
                // share one instance.
                this.WorkingClip.TokenizedTitle = this.fileTokensViewModel.TokensDocument.Clone() as TokensDocument;
            }
        }

        public override void Dispose()
        {
            // Detaches from the engine and suppresses finalization, so the finalizer does not run
            // Dispose a second time.
            this.Model.CaptureEngine.SessionEvent -= Engine_SessionEvent;
            GC.SuppressFinalize(this);
            base.Dispose();
        }
        #region IDataErrorInfo Members

        public string Error
        {
            get
            {
                // The same message as the ClipTitle check, trimmed so that a valid title gives an
                // empty string.
                var error = new StringBuilder();
                error.AppendLine(ValidateWorkingClipTitle());
                return error.ToString().Trim();
            }
        }

        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                // Only ClipTitle is validated. Each read also raises Error and asks WPF to
                // re-query CanExecute, so the Log and OK commands follow the title's state.
                if (columnName == "ClipTitle")
                {
                    result = ValidateWorkingClipTitle();
                    this.OnPropertyChanged(new PropertyChangedEventArgs("Error"));
                }

                CommandManager.InvalidateRequerySuggested();
                return result;
            }
        }

        #endregion
    }
}
