using System;
using System.ComponentModel;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Threading;
using System.Collections.ObjectModel;
using System.ServiceModel;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Application.Controls;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.Model;
using DocumentModel = Obratia.Soa.Application.Pipeline.Model.DocumentModel;
using MessageBox = Obratia.Soa.Application.Pipeline.Controls.MessageBox;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// Provides a UI adapted view of the MVC model for a PipelineView window.
    /// </summary>
    /// <remarks>
    /// The DocumentViewModel class provides a layer below the control layer within the
    /// MVC pattern.  It adapts the interaction between the Controls and the
    /// DocumentModels.
    /// </remarks> 

    public abstract class DocumentViewModel : BaseViewModel, IDisposable
    {
        #region Member Variables
        /// <summary>
        /// Unique identifier need to disambiguate window implementations.
        /// </summary>
        private Guid identifier = Guid.NewGuid();

        /// <summary>
        /// Document model wrapped by this view model.
        /// </summary>
        private DocumentModel model;

        /// <summary>
        /// Command used to close the document.
        /// </summary>
        private ICommand closeCommand;

        /// <summary>
        /// A temporary place to hold error information for presentation by the view.
        /// </summary>
        private ErrorEventArgs errorToDisplay;

        /// <summary>
        /// Set by the concrete Activate so that Deactivate can restore the state the engine was in:
        /// preview resumes if it was previewing, otherwise the engine is stopped.
        /// </summary>
        protected bool wasPreviewingWhenActivated;

        /// <summary>
        /// Built once in the constructor from OnGenerateInputBindings and never rebuilt, so
        /// bindings that depend on later state will not appear.
        /// </summary>
        readonly List<InputBinding> inputBindings = new List<InputBinding>();
        #endregion Member Variables

        #region Constructor
        /// <summary>
        /// Constructs a DocumentViewModel using a DocumentModel.
        /// </summary>
        /// <param name="model">Model that the initial ViewModel refers to.</param>
        public DocumentViewModel(DocumentModel model, ClipsViewModel clipsViewModel)
        {
            //
            // Setup the model and register property change events
            //
            this.model = model;
            this.clipsViewModel = clipsViewModel;
            // These subscriptions keep this view model reachable from the model until Dispose
            // removes them.
            this.model.PropertyChanged += new PropertyChangedEventHandler(OnDocumentModelPropertyChanged);
            this.model.ErrorOccurred += new EventHandler<ErrorEventArgs>(OnModelErrorOccurred);

            // This is a virtual call made from the base constructor, so an override runs before
            // the derived constructor body and must not rely on fields that body sets.
            inputBindings.AddRange(OnGenerateInputBindings());

            // Activate is abstract, so for auto-activated documents the derived Activate runs
            // here, before the derived constructor body has run.
            if (this.model.Document.AutoActivate == true)
            {
                // The video settings are pushed to the model before activation so the engine is
                // configured from the document's saved format.
                Model.UpdateVideo(Model.Document.Video.Format, Model.Document.Video.VerticalResolution, Model.Document.Video.HorizontalResolution, Model.Document.Video.FrameRate);
                Activate();
            }
        }
        #endregion Constructor

        #region Destructor
        /// <summary>
        /// Destructor, eliminates PropertyChanged event registration.
        /// </summary>
        ~DocumentViewModel()
        {
            // Dispose touches the model and the clips view model, and the finalizer runs on the
            // finalizer thread in no guaranteed order relative to those objects.
            Dispose();
        }
        #endregion Destructor

        #region Properties

        /// <summary>
        /// Returns docuemnt's GUID.
        /// </summary>
        public Guid Identifier
        {
            get
            {
                return identifier;
            }
        }

        /// <summary>
        /// Returns the document model.
        /// </summary>
        public DocumentModel Model
        {
            get
            {
                return model;
            }
        }

        /// <summary>
        /// Plain field with no change notification, so bindings will not see later changes made
        /// through the setter.
        /// </summary>
        protected bool isDisplayingTabular;
        public bool IsDisplayingTabular 
        {
            get 
            { 
                return this.isDisplayingTabular; 
            }
            set 
            { 
                this.isDisplayingTabular = value; 
            }
        }

        /// <summary>
        /// Returns the name of the model to display on the document name tab.
        /// </summary>
        public String DisplayName
        {
            get
            {
                // Shown when the model has no path yet.
                string displayName = "{Untitled}";
                if (model.Path != null)
                {
                    displayName = System.IO.Path.GetFileNameWithoutExtension(model.Path);
                }
                // Names longer than 40 characters keep the first and last 20 characters around
                // "...". For example, a 50-character name becomes 20 + 3 + 20 = 43 characters.
                if (displayName.Length > 40)
                {
                    displayName = displayName.Substring(0, 20) + "..." + displayName.Substring(displayName.Length - 20, 20);
                }

                // The trailing "*" marks unsaved changes; DisplayName is re-raised when Path or
                // IsDirty changes.
                string dirtyindicator = model.IsDirty ? "*" : "";
                return displayName + dirtyindicator;
            }
        }
        /// <summary>
        /// Returns the document name tab text display color
        /// </summary>
        public SolidColorBrush DisplayColor
        {
            get
            {
                SolidColorBrush fontColor = Brushes.White;
                if (errorToDisplay != null)
                {
                    fontColor = Brushes.Red;
                }
                return fontColor;
            }
        }

        /// <summary>
        /// Returns the document type image for display on the document name tab.
        /// </summary>
        public ImageSource DocumentImage
        {
			get
			{
                // WPF only honours the decode size and source when they are set between BeginInit
                // and EndInit. A new image is created on every get.
                BitmapImage bi = new BitmapImage();
                bi.DecodePixelWidth = 32;
                bi.DecodePixelHeight = 32;
                bi.BeginInit();

                // A model type not listed here reaches EndInit without a UriSource.
                if (Model is ScheduleDocumentModel)
                {
                    bi.UriSource = new Uri("pack://application:,,,/Resources/ScheduledRecordIcon.png", UriKind.RelativeOrAbsolute);
                }
                else if (Model is LogDocumentModel)
                {
                    bi.UriSource = new Uri("pack://application:,,,/Resources/LogAndCaptureIcon.png", UriKind.RelativeOrAbsolute);
                } 
                else if (Model is TriggerDocumentModel)
                {
                    bi.UriSource = new Uri("pack://application:,,,/Resources/TriggerIcon.png", UriKind.RelativeOrAbsolute);
                } 
                else if (Model is PrintDocumentModel)
                {
                    bi.UriSource = new Uri("pack://application:,,,/Resources/PrintToTapeIcon.png", UriKind.RelativeOrAbsolute);
                } 
                else if (Model is ControlledPlayoutDocumentModel)
                {
                    bi.UriSource = new Uri("pack://application:,,,/Resources/ControlledPlayoutIcon.png", UriKind.RelativeOrAbsolute);
                }
                else if (Model is TestSetDocumentModel)
                {
                    bi.UriSource = new Uri("pack://application:,,,/Resources/TestSetIcon.png", UriKind.RelativeOrAbsolute);
                }
                bi.EndInit();
				return bi;
			}
        }
        /// <summary>
        /// Returns the tool tip text for the document tab (displayed where the mouse is hovering on the document type iamge).
        /// </summary>
        public string DocumentImageToolTip
        {
            get
            {
                string tooltip = "Unknown document type";
                if (Model is ScheduleDocumentModel)
                {
                    tooltip = "Schedule document";
                }
                else if (Model is LogDocumentModel)
                {
                    tooltip = "Log and Capture document";
                }
                else if (Model is TriggerDocumentModel)
                {
                    tooltip = "Trigger document";
                }
                else if (Model is PrintDocumentModel)
                {
                    tooltip = "Print to Tape document";
                }
                else if (Model is ControlledPlayoutDocumentModel)
                {
                    tooltip = "Controlled Playout document";
                } 
                else if (Model is TestSetDocumentModel)
                {
                    tooltip = "Test Set document";
                } 
                return tooltip;
            }
        }
        /// <summary>
        /// Returns the error to display; setting it also refreshes DisplayColor (red while an error is set, white otherwise).
        /// </summary>
        public ErrorEventArgs ErrorToDisplay
        {
            get
            {
                return errorToDisplay;
            }
            set
            {
                // Reference comparison, so assigning the same error instance twice does not raise
                // the events again.
                if (errorToDisplay != value)
                {
                    errorToDisplay = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ErrorToDisplay"));
                    OnPropertyChanged(new PropertyChangedEventArgs("DisplayColor"));
                }
            }
        }

        public ICollection InputBindings
        {
            get { return inputBindings; }
        }
        #endregion Properties
        #region Public Methods
        public void Preview()
        {
            model.Preview();
        }

        /// <summary>
        /// Getter/setter for IsPreviewing - sets the Menu IsCheced status
        /// </summary>
        public bool IsPreviewing
        {
            get
            {
                return model.IsPreviewing;
            }
            // The value is routed through the main window's PreviewCommand rather than the model,
            // so it affects whatever document that command targets.
            set
            {
                (System.Windows.Application.Current as App).MainWindowViewModel.PreviewCommand.Execute(value);
            }
        }

        /// <summary>
        /// Getter/setter for this.Model.Activated
        /// </summary>
        public bool Activated
        {
            get
            {
                return this.Model.Activated;
            }
            set
            {
                // Activation may not happen if the user cancels the path-conflict prompt. The
                // change notification is still raised so the bound control resets to the model's
                // real state.
                if (value == true)
                {
                    TryToActivate();
                }
                else if(DoesUserReallyWantToDeactivate())
                {
                    Deactivate();
                }

                RaiseActivatedChanged();
            }
        }

        private void TryToActivate()
        {
            bool activate = false;

            var mainWindowViewModel = (System.Windows.Application.Current as App).MainWindowViewModel;
            // Lists other documents that are already activated. The path filter is applied in the
            // next query.
            var activatedDocumentsWithTheSamePath = from doc in mainWindowViewModel.DocumentViewModels.OfType<DocumentViewModel>()
                                                    where doc.Activated && doc != this
                                                    select doc;

            var pathConflicts = from doc in activatedDocumentsWithTheSamePath
                                where doc.Model.Container.Path == this.Model.Container.Path
                                select doc;

            // Both queries are deferred, so each Count() below re-runs the enumeration over
            // DocumentViewModels.
            bool existingDocumentsReadyForCapture = (from doc in pathConflicts
                                                     where doc.Model.CaptureEngine != null
                                                     select doc).Count() > 0;

            bool activationRequestIsReadyForCapture = this.Model.CaptureEngine != null;

            //If there is a possibility that conflicting clip names might be used
            if (pathConflicts.Count() > 0 &&
                activationRequestIsReadyForCapture &&
                existingDocumentsReadyForCapture)
            {
                //Prompt the user if it really wants to proceed
                var result = MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                             Properties.Resources.PathConflictMessage,
                                             Properties.Resources.PathConflictCaption,
                                             MessageBoxButton.OKCancel,
                                             MessageBoxImage.Hand);
                if (result == MessageBoxResult.OK)
                {
                    activate = true;
                }
            }
            else
            {
                activate = true;
            }

            if (activate)
            {
                Activate();
            }
        }

        private bool AnyClipsBeingCaptured
        {
            get
            {
                // If ClipViewModels is not an ObservableCollection<ClipViewModel>, this cast
                // yields null and the query throws.
                ObservableCollection<ClipViewModel> clipViewModels = this.clipsViewModel.ClipViewModels as ObservableCollection<ClipViewModel>;

                ClipViewModel activeClip =
                (from ClipViewModel clipViewModel in clipViewModels
                 where ClipState.Opened == clipViewModel.ClipState || ClipState.Closing == clipViewModel.ClipState
                 select clipViewModel).FirstOrDefault();

                return (activeClip != null);
            }
        }

        public bool ControlsEnabled
        {
            get { return !this.Activated; }
        }

        protected bool CanActivate
        {
            // This getter has a side effect: it shows a modal message box when it returns false,
            // so read it only where that prompt is wanted.
            get
            {
                if (model.ClipBeingReviewed != null)
                {
                    //
                    // Disallow Activation while reviewing
                    //
                    MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                    Properties.Resources.ActivateWhileReviewingMessage,
                                    Properties.Resources.ActivateWhileReviewingCaption,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                    return false;
                }

                return true;
            }
        }

        public abstract void Activate();

        /// <summary>
        /// Deactivation
        /// </summary>
        public virtual void Deactivate()
        {
            //
            // Deactivate by returning to preview or stopping
            //
            if (wasPreviewingWhenActivated)
            {
                // Returns to preview only when preview was running at activation time. Otherwise
                // the engine is stopped.
                model.StartPreview();
            }
            else
            {
                model.Stop();
            }
            RaiseActivatedChanged();
        }

        /// <summary>
        /// Deactivates the model regardless of its state.
        /// </summary>
        public void ForceDeactivate()
        {
            // Deactivate already raises the change notification, so this is a second, queued
            // notification. It skips the capture prompt that the Activated setter applies.
            Deactivate();
            RaiseActivatedChanged();
        }
        #endregion
        
        #region Protected Methods

        /// <summary>
        /// Internal PropertyChanged event handling for the DocumentModel when 'Path', 'IsDirty', 'IsPreviewing' or 'Activated' properties change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnDocumentModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Application.Current can be null during shutdown or outside a WPF app. In that case
            // the notifications are dropped.
            if (System.Windows.Application.Current != null)
            {
                // Model events may arrive on a worker thread, so notifications are posted to the
                // UI dispatcher. They therefore run later and are not synchronous with the change.
                System.Windows.Application.Current.Dispatcher.BeginInvoke((ThreadStart)delegate
                {
                    if (e.PropertyName == "Path" || e.PropertyName == "IsDirty")
                    {
                        OnPropertyChanged(new PropertyChangedEventArgs("DisplayName"));
                    }
                    if (e.PropertyName == "IsPreviewing")
                    {
                        OnPropertyChanged(new PropertyChangedEventArgs("IsPreviewing"));
                    }
                    if (e.PropertyName == "Activated")
                    {
                        OnPropertyChanged(new PropertyChangedEventArgs("Activated"));
                        OnPropertyChanged(new PropertyChangedEventArgs("ControlsEnabled"));
                    }
                });
            }
        }

        protected virtual IEnumerable<InputBinding> OnGenerateInputBindings()
        {
            List<InputBinding> bindings = new List<InputBinding>();
            return bindings;
        }
        #endregion Protected Methods

        #region Command Methods
        /// <summary>
        /// Returns close command.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand(
                    param => OnRequestClose(),
                    param => OnRequestCanClose());
                }
                return closeCommand;
            }
        }

        /// <summary>
        /// Determines if the ViewModel can be closed immediately.
        /// </summary>
        /// <returns>True if closing should proceed.</returns>
        private bool OnRequestCanClose()
        {
            // CanExecute is re-queried by the command manager. OnRequestClose checks Activated
            // again because the state may have changed since that query.
            return !Activated;
        }

        /// <summary>
        /// Called when the ViewModel has been requested to close.
        /// </summary>
        private void OnRequestClose()
        {
            //
            // Only deactivated documents close; unsaved changes are confirmed first
            //
            if (!Activated)
            {
                if (model.IsDirty)
                {
                    // Choosing No keeps the document open and does nothing else.
                    if (MessageBoxResult.No == MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                                               Properties.Resources.CloseWhileDirtyMessage,
                                                               Properties.Resources.CloseWhileDirtyCaption,
                                                               MessageBoxButton.YesNo,
                                                               MessageBoxImage.Hand))
                    {
                    }
                    else
                    {
                        Close();
                    }
                }
                else
                {
                    Close();
                }
            }
        }
        #endregion Command Methods

        #region Event Handlers

        /// <summary>
        /// Handles the error occurred event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnModelErrorOccurred(object sender, Obratia.Soa.Pipeline.ErrorEventArgs e)
        {
            ErrorToDisplay = e;
            // ErrorToDisplay already raises DisplayColor when the error changes. This extra
            // notification also fires when the same error instance is reported again.
            OnPropertyChanged(new PropertyChangedEventArgs("DisplayColor"));
        }

        #endregion Event Handlers

        /// <summary>
        /// Prompts the user if it really wants to deactivate the model
        /// It will also have the option to force the deactivation
        /// </summary>
        /// <returns></returns>
        private bool DoesUserReallyWantToDeactivate()
        {
            bool deactivate = true;
            if (AnyClipsBeingCaptured)
            {
                var arg = new RequestDeactivationArg();
                FireDisplayDialog(arg);
                deactivate = arg.ForceDeactivation;
            }

            return deactivate;
        }

        private void RaiseActivatedChanged()
        {
            if (System.Windows.Application.Current != null)
            {
                // Posted to the dispatcher for the same reason as the model notifications, so it
                // is safe to call from any thread.
                System.Windows.Application.Current.Dispatcher.BeginInvoke((ThreadStart)delegate
                {
                    OnPropertyChanged("Activated");
                    OnPropertyChanged("ControlsEnabled");
                });
            }
        }

        #region Close DocumentViewModel

        /// <summary>
        /// Tells the DocumentModel to close and perform any cleanup.
        /// </summary>
        public void Close()
        {
            //
            // Attempt to close the model
            //
            model.Close();
        }

        #endregion

        #region IDocumentViewModel

        /// <summary>
        /// Returns a collection of ClipViewModels.
        /// </summary>
        public ClipsViewModel ClipsViewModel
        {
            get
            {
                return this.clipsViewModel;
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Release managed and unmanaged resources held by the DocumentViewModel.
        /// </summary>
        public virtual void Dispose()
        {
            //
            // Release the managed resources.
            //
            if (model != null)
            {
                // A new delegate built from the same method and target matches the one that was
                // added, so removal succeeds.
                model.PropertyChanged -= new PropertyChangedEventHandler(OnDocumentModelPropertyChanged);
                model.ErrorOccurred -= new System.EventHandler<Obratia.Soa.Pipeline.ErrorEventArgs>(OnModelErrorOccurred);    
            }

            if (clipsViewModel != null)
            {
                // This view model owns the clips view model passed to its constructor and disposes
                // it here.
                clipsViewModel.Dispose();
            }

            // Derived overrides that call this base method get finalization suppressed here.
            GC.SuppressFinalize(this);
        }

        #endregion
        protected ClipsViewModel clipsViewModel;
    }

    public abstract class DocumentViewModel<T> : DocumentViewModel where T : DocumentModel
    {
        public DocumentViewModel(T model, ClipsViewModel clipsViewModel): base(model, clipsViewModel)
        {
        }

        public new T Model
        {
            get
            {
                // The cast is safe because the constructor accepts only a T.
                return (T)base.Model;
            }
        }
    }
}
