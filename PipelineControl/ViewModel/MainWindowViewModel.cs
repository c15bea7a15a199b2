namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Web;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml;
    using System.Xml.Linq;
    using Microsoft.Win32;
    using Model;
    using Pipeline;
    using Soa;
    using Soa.Media;
    using Vocabulary;

    /// <summary>
    /// The view model for the application.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class MainWindowViewModel : BaseViewModel, IDisposable, IDefaultService, IMasterService
    {
        /// <summary>
        /// Binding objects that allow the user to press a key to do something.
        /// </summary>
        private List<InputBinding> inputBindings = new List<InputBinding>();

        /// <summary>
        /// The main model object.
        /// </summary>
        private MainModel model;

        #region Banner Properties

        /// <summary>
        /// ViewModel for the configuration banner which displays the state of the engine and the input application.
        /// </summary>
        private ConfigurationBannerViewModel configurationBannerViewModel;

        /// <summary>
        /// The video model object that monitors the video.
        /// </summary>
        private VideoMonitorViewModel videoMonitorViewModel;

        /// <summary>
        /// The video model object that monitors the audio.
        /// </summary>
        private AudioMonitorViewModel audioMonitorViewModel;

        /// <summary>
        /// ViewModel that monitors the engines state.
        /// </summary>
        private EngineStateViewModel engineStateViewModel;

        /// <summary>
        /// ViewModel that monitors the playout status of the pipeline.
        /// </summary>
        private StatusViewModel statusViewModel;

        /// <summary>
        /// ViewModel that monitors the diagnostics.
        /// </summary>
        private DiagnosticMonitorViewModel diagnosticMonitorViewModel;

        /// <summary>
        /// ViewModel that monitors incoming transmissions.
        /// </summary>
        private TransmissionMonitorViewModel transmissionMonitorViewModel;

        #endregion

        /// <summary>
        /// Collection of view models of document viewmodels to be displayed in the tabs at the top of the UI.
        /// </summary>
        private DisposableCollectionView<DocumentViewModel> documents;

        /// <summary>
        /// A val used in the login dialog to show or hide the login password.
        /// </summary>
        private bool isSecretRevealed = false;

        /// <summary>
        /// Command invoked to close the application.
        /// </summary>
        private ICommand closeCommand;

        /// <summary>
        /// Command invoked to create a new Schedule document.
        /// </summary>
        private ICommand newScheduleDocumentCommand;

        /// <summary>
        /// Command invoked to create a new Log document.
        /// </summary>
        private ICommand newLogDocumentCommand;

        /// <summary>
        /// Command invoked to create a new Trigger document.
        /// </summary>
        private ICommand newTriggerDocumentCommand;

        /// <summary>
        /// Command invoked to create a new Print document.
        /// </summary>
        private ICommand newPrintDocumentCommand;

        /// <summary>
        /// Command invoked to create  a new print document with the currently selected clip
        /// </summary>
        private ICommand printClipDocumentCommand;

        /// <summary>
        /// Command invoked to create a new Controlled Playout document.
        /// </summary>
        private ICommand newControlledPlayoutDocumentCommand;

        /// <summary>
        /// Command invoked to create a new Test Set document.
        /// </summary>
        private ICommand newTestSetDocumentCommand;

        /// <summary>
        /// Command invoked to open anew document.
        /// </summary>
        private ICommand openDocumentCommand;

        /// <summary>
        /// Command invoked to save the active document to a file.  Display the file dialog if the file is new.
        /// </summary>
        private ICommand saveDocumentCommand;

        /// <summary>
        /// Command invoked to save the active document to a file using the file dialog
        /// </summary>
        private ICommand saveAsDocumentCommand;

        /// <summary>
        /// Command invoked to save all documents to a file.
        /// </summary>
        private ICommand saveAllDocumentsCommand;

        /// <summary>
        /// Command invoked when sending play, pause, or stop to the document. 
        /// </summary>
        private ICommand sendDeviceCommandCommand;

        /// <summary>
        /// Command invoked when saving a document as a template.
        /// </summary>
        private ICommand saveSettingsAsTemplateCommand;

        /// <summary>
        /// Command invoked when clearing the current template.
        /// </summary>
        private ICommand clearTemplateCommand;

        /// <summary>
        /// Command invoked when exporting an EDL.
        /// </summary>
        private ICommand exportPipelineEDLCommand;

        /// <summary>
        /// Command invoked when importing an EDL.
        /// </summary>
        private ICommand importPipelineEDLCommand;

        /// <summary>
        /// Command invoked when exporting a Final Cut Pro XML.
        /// </summary>
        private ICommand exportFinalCutProXMLCommand;

        /// <summary>
        /// Command invoked when importing a Final Cut Pro XML.
        /// </summary>
        private ICommand importFinalCutProXMLCommand;

        /// <summary>
        /// Command invoked to open the application options dialog.
        /// </summary>
        private ICommand optionsCommand;

        /// <summary>
        /// Command invoked to open a Video Wall document
        /// </summary>
        private ICommand videoWallCommand;

        /// <summary>
        /// Command invoked to open the Name/Path Editor window
        /// </summary>
        private ICommand labelEditorCommand;

        /// <summary>
        /// Command invoked to toggle the Preview state of the pipeline.
        /// </summary>
        private ICommand previewCommand;

        /// <summary>
        /// Command invoked to toggle the play state of the pipeline.
        /// </summary>
        private ICommand activateCommand;

        /// <summary>
        /// Command invoked to display the about dialog.
        /// </summary>
        private ICommand aboutCommand;

        /// <summary>
        /// Command invoked to display a window with application version, build configuration, current document contents, and import/export EDLs for runtime debugging aids.
        /// </summary>
        private ICommand gatherSupportInfoCommand;

        /// <summary>
        /// Command invoked to open the Pipeline Control User's Guide.
        /// </summary>
        private ICommand showUserGuideCommand;

        /// <summary>
        /// Command invoked to switch between open pipeline documents using key bindings.
        /// </summary>
        private ICommand switchDocumentCommand;

        /// <summary>
        /// Command invoked to an always disable command.  This is used when the command source should always be disabled.
        /// </summary>
        private ICommand alwaysDisabledCommand;

        /// <summary>
        /// Command that reveals the password or not.
        /// </summary>
        private ICommand secretCommand;

        /// <summary>
        /// Command that moves a document tab to a new position depending upon the neighbor.
        /// </summary>
        private ICommand moveDocumentCommand;

        /// <summary>
        /// Holds the list of recent documents.
        /// </summary>
        private MostRecentFiles mruList;

        #region Video Wall Properties
        /// <summary>
        /// Holds the video wall view model.
        /// </summary>
        private VideoWallViewModel videoWallViewModel;

        #endregion 
        /// <summary>
        /// Holds the label editor view model.
        /// </summary>
        private LabelEditorViewModel labelEditorViewModel;

        /// <summary>
        /// Contains the service host object that allows the user to issues commands to Pipeline using a restfull interface.
        /// </summary>
        private WebServiceHost host = null;


        /// <summary>
        /// Initializes a new instance of the MainWindowViewModel class.
        /// </summary>
        /// <param name="model">The input main model.</param>
        public MainWindowViewModel(MainModel model)
        {
            this.model = model;

            this.documents = new DisposableCollectionView<DocumentViewModel>(new ObservableCollection<DocumentViewModel>());
            this.documents.CurrentChanged += this.documentCollectionView_CurrentChanged;
            this.model.Documents.CollectionChanged += this.Documents_CollectionChanged;

            this.CheckForUpdate();

            this.transmissionMonitorViewModel = new TransmissionMonitorViewModel(MainModel.TransmissionReceiverModel);

            for (int index = 1; index < 9; index++)
            {
                this.inputBindings.Add(new KeyBinding(this.SwitchDocumentCommand, Key.D0 + index, ModifierKeys.Control) { CommandParameter = index });
            }

            this.inputBindings.Add(new KeyBinding(this.SaveDocumentCommand, Key.S, ModifierKeys.Control));
            this.inputBindings.Add(new KeyBinding(this.SaveAsDocumentCommand, Key.A, ModifierKeys.Control));
            this.inputBindings.Add(new KeyBinding(this.NewScheduleDocumentCommand, Key.N, ModifierKeys.Control));
            this.inputBindings.Add(new KeyBinding(this.NewLogDocumentCommand, Key.L, ModifierKeys.Control));
            this.inputBindings.Add(new KeyBinding(this.NewTriggerDocumentCommand, Key.R, ModifierKeys.Control));
            this.inputBindings.Add(new KeyBinding(this.NewPrintDocumentCommand, Key.P, ModifierKeys.Control));
            this.inputBindings.Add(new KeyBinding(this.NewControlledPlayoutDocumentCommand, Key.T, ModifierKeys.Control));
            this.inputBindings.Add(new KeyBinding(this.NewTestSetDocumentCommand, Key.E, ModifierKeys.Control));

            this.inputBindings.Add(new KeyBinding(this.OpenDocumentCommand, Key.O, ModifierKeys.Control));

            // Playback gestures that are skipped while a text field has focus (see SkipTextBoxKeyGesture class)
            this.inputBindings.Add(new InputBinding(this.SendDeviceCommandCommand, new Input.SkipTextBoxKeyGesture(Key.Pause)) { CommandParameter = DocumentModel.PlaybackEngineAndDeckCommand.TogglePlay });
            this.inputBindings.Add(new InputBinding(this.SendDeviceCommandCommand, new Input.SkipTextBoxKeyGesture(Key.Space)) { CommandParameter = DocumentModel.PlaybackEngineAndDeckCommand.TogglePlay });
            this.inputBindings.Add(new InputBinding(this.SendDeviceCommandCommand, new Input.SkipTextBoxKeyGesture(Key.K)) { CommandParameter = DocumentModel.PlaybackEngineAndDeckCommand.Stop });
            this.inputBindings.Add(new InputBinding(this.SendDeviceCommandCommand, new Input.SkipTextBoxKeyGesture(Key.J)) { CommandParameter = DocumentModel.PlaybackEngineAndDeckCommand.Rewind });
            this.inputBindings.Add(new InputBinding(this.SendDeviceCommandCommand, new Input.SkipTextBoxKeyGesture(Key.L)) { CommandParameter = DocumentModel.PlaybackEngineAndDeckCommand.FastForward });
            this.inputBindings.Add(new KeyBinding(this.SecretCommand, Key.T, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift));

            //VTR - reverse one frame
            this.inputBindings.Add(new InputBinding(this.SendDeviceCommandCommand, new Input.SkipTextBoxKeyGesture(Key.OemOpenBrackets)) { CommandParameter = DocumentModel.PlaybackEngineAndDeckCommand.StepBackward });
            
            //VTR - forward one frame
            this.inputBindings.Add(new InputBinding(this.SendDeviceCommandCommand, new Input.SkipTextBoxKeyGesture(Key.Oem6)) { CommandParameter = DocumentModel.PlaybackEngineAndDeckCommand.StepForward });

            //VTR - go to first frame
            this.inputBindings.Add(new KeyBinding(this.SendDeviceCommandCommand, Key.OemOpenBrackets, ModifierKeys.Control) { CommandParameter = DocumentModel.PlaybackEngineAndDeckCommand.GoToStart });
            
            //VTR - go to last frame
            this.inputBindings.Add(new KeyBinding(this.SendDeviceCommandCommand, Key.Oem6, ModifierKeys.Control) { CommandParameter = DocumentModel.PlaybackEngineAndDeckCommand.GoToEnd });

            this.StartService();
        }

        /// <summary>
        /// Gets the label editor view model.
        /// </summary>
        public LabelEditorViewModel LabelEditorViewModel
        {
            get { return this.labelEditorViewModel; }
            set { this.labelEditorViewModel = value; }
        }

        /// <summary>
        /// Gets the video wall view model.
        /// </summary>
        public VideoWallViewModel VideoWallViewModel
        {
            get { return this.videoWallViewModel; }
            set { this.videoWallViewModel = value; }
        }
        
        /// <summary>
        /// Gets the input bindings.
        /// </summary>
        public List<InputBinding> InputBindings
        {
            get { return this.inputBindings; }
        }

        /// <summary>
        /// Gets the main model.
        /// </summary>
        public MainModel Model
        {
            get { return this.model; }
        }

        #region Destructor
        /// <summary>
        /// Finalizes an instance of the MainWindowViewModel class.
        /// </summary>
        ~MainWindowViewModel()
        {
            // calls the Dispose method
            this.Dispose();
        }

        #endregion

        /// <summary>
        /// Gets the configuration banner view model.
        /// </summary>
        public ConfigurationBannerViewModel ConfigurationBannerViewModel
        {
            get
            {
                return this.configurationBannerViewModel;
            }
        }

        /// <summary>
        /// Gets the video monitor view model.
        /// </summary>
        public VideoMonitorViewModel VideoMonitorViewModel
        {
            get
            {
                return this.videoMonitorViewModel;
            }
        }

        /// <summary>
        /// Gets the audio monitor view model.
        /// </summary>
        public AudioMonitorViewModel AudioMonitorViewModel
        {
            get
            {
                return this.audioMonitorViewModel;
            }
        }

        /// <summary>
        /// Gets the engine state view model.
        /// </summary>
        public EngineStateViewModel EngineStateViewModel
        {
            get
            {
                return this.engineStateViewModel;
            }
        }

        /// <summary>
        /// Gets the status view model.
        /// </summary>
        public StatusViewModel StatusViewModel
        {
            get
            {
                return this.statusViewModel;
            }
        }

        /// <summary>
        /// Gets the diagnostic monitor view model.
        /// </summary>
        public DiagnosticMonitorViewModel DiagnosticMonitorViewModel
        {
            get
            {
                return this.diagnosticMonitorViewModel;
            }
        }

        /// <summary>
        /// Gets the transmission monitor view model.
        /// </summary>
        public TransmissionMonitorViewModel TransmissionMonitorViewModel
        {
            get
            {
                return this.transmissionMonitorViewModel;
            }
        }
        
        /// <summary>
        /// Gets the command that tells a view to switch between open documents.
        /// </summary>
        public ICommand SwitchDocumentCommand
        {
            get
            {
                if (this.switchDocumentCommand == null)
                {
                    this.switchDocumentCommand = new RelayCommand(param => this.OnRequestSwitchDocument(param), param => this.OnCanSwitchDocument(param));
                }

                return this.switchDocumentCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to that the command source should always be disabled.
        /// </summary>
        public ICommand AlwaysDisabledCommand
        {
            get
            {
                if (this.alwaysDisabledCommand == null)
                {
                    this.alwaysDisabledCommand = new RelayCommand(param => param.Equals(0), param => false);
                }

                return this.alwaysDisabledCommand;
            }
        }

        #region application commands

        /// <summary>
        /// Gets the command that closes the window.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (this.closeCommand == null)
                {
                    this.closeCommand = new RelayCommand(param => this.OnRequestClose(), param => this.OnCanClose());
                }

                return this.closeCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to new a new schedule document.
        /// </summary>
        public ICommand NewScheduleDocumentCommand
        {
            get
            {
                if (this.newScheduleDocumentCommand == null)
                {
                    this.newScheduleDocumentCommand = new RelayCommand(param => this.OnRequestNewScheduleDocument());
                }

                return this.newScheduleDocumentCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to new a new log document.
        /// </summary>
        public ICommand NewLogDocumentCommand
        {
            get
            {
                if (this.newLogDocumentCommand == null)
                {
                    this.newLogDocumentCommand = new RelayCommand(param => this.OnRequestNewLogDocument());
                }

                return this.newLogDocumentCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to new a new trigger document.
        /// </summary>
        public ICommand NewTriggerDocumentCommand
        {
            get
            {
                if (this.newTriggerDocumentCommand == null)
                {
                    this.newTriggerDocumentCommand = new RelayCommand(param => this.OnRequestNewTriggerDocument());
                }

                return this.newTriggerDocumentCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to open a new print document.
        /// </summary>
        public ICommand NewPrintDocumentCommand
        {
            get
            {
                if (this.newPrintDocumentCommand == null)
                {
                    this.newPrintDocumentCommand = new RelayCommand(param => this.OnRequestNewPrintDocument());
                }

                return this.newPrintDocumentCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to create a new print document from the currently selected clip.
        /// </summary>
        public ICommand PrintClipCommand
        {
            get
            {
                if (this.printClipDocumentCommand == null)
                {
                    this.printClipDocumentCommand = new RelayCommand(param => this.OnRequestPrintClip(), param => this.OnCanRequestPrintClip());
                }

                return this.printClipDocumentCommand;
            }
        }
       

        /// <summary>
        /// Gets the title for the pipeline window.
        /// </summary>
        public string WindowTitle
        {
            get
            {
                // we get teh application title (For the Window title)
                string title = Properties.Resources.AppName;
                Assembly thisAssembly = Assembly.GetExecutingAssembly();
                object[] atts = thisAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (atts != null && atts.Length > 0)
                {
                    title = ((AssemblyTitleAttribute)atts[0]).Title;
                }

                string versionInfo = thisAssembly.GetName().Version.ToString(4);
                atts = thisAssembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
                if (atts != null && atts.Length > 0)
                {
                    versionInfo = ((AssemblyInformationalVersionAttribute)atts[0]).InformationalVersion;
                }

                atts = thisAssembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
                if (atts != null && atts.Length > 0)
                {
                    versionInfo = versionInfo + " (" + ((AssemblyFileVersionAttribute)atts[0]).Version + ")";
                }

                // if it is from the build it will contain the build number
                string fullTitle = title + " " + versionInfo;

                return fullTitle;
            }
        }

        /// <summary>
        /// Command invoked when new clip to be printed must be created
        /// </summary>
        private void OnRequestPrintClip()
        {

            ClipBase currentClip = this.CurrentDocumentViewModel.ClipsViewModel.SelectedClipViewModel.Clip;
            
            PrintDocumentModel printClipDocument = new PrintDocumentModel(this.model);
            printClipDocument.Document.PrintType = Vocabulary.PrintDocument.PrintTypes.Iframe;
            TimeCode newMarkInTimecode = currentClip.Start.Value.Clone();

            TimeCode newMarkOutTimeCode = newMarkInTimecode.Clone();
            TimeCodeTime desiredDuration = new TimeCodeTime();
            desiredDuration.Hours = 0;
            desiredDuration.Minutes = 0;
            desiredDuration.Seconds = 3;                

            desiredDuration.Frames = 0;
            newMarkOutTimeCode.FromTime(desiredDuration);

            printClipDocument.Document.DocumentMarkIn = new Soa.Vocabulary.Field<TimeCode>(newMarkInTimecode);

            this.model.Documents.Add(printClipDocument);
            printClipDocument.Document.Clips.Add(new ClipBase() { LegacyTitle = currentClip.LegacyTitle, TokenizedTitle = currentClip.TokenizedTitle, Path = currentClip.Path, Start = currentClip.Start, MarkIn = currentClip.Start, End = currentClip.End, MarkOut = currentClip.End, Thumbnail = currentClip.Thumbnail == null ? null : currentClip.Thumbnail.Clone() as byte[]});
            printClipDocument.IsDirty = false;
            

        }

        /// <summary>
        /// Command invoked to determine if the print clip document operation can take place
        /// </summary>
        /// <returns>True if the operation can be completed, otherwise returns false.</returns>
        private bool OnCanRequestPrintClip()
        {
            if (this.CurrentDocumentViewModel == null)
                return false;

            var video = this.CurrentDocumentViewModel.Model.Document.Video;

            if (video != null && video.Format == VideoFormat.None) //can't print without a video format
                return false;

            if (this.CurrentDocumentViewModel.ClipsViewModel.SelectedClipViewModel != null)
            {
                var cliptemp = this.CurrentDocumentViewModel.ClipsViewModel.SelectedClipViewModel;
                if(!string.IsNullOrEmpty(cliptemp.Clip.Path))
                {
                    var clipextension = Path.GetExtension(cliptemp.Clip.Path);
                    clipextension = clipextension.ToUpper();
                    if(clipextension == ".TIFO") //can't print TIFO files
                        return false;
                }
            }
                                                                            

            return this.CurrentDocumentViewModel.ClipsViewModel.SelectedClipViewModel != null && !string.IsNullOrEmpty(this.CurrentDocumentViewModel.ClipsViewModel.SelectedClipViewModel.Clip.Path) ;
        }

        /// <summary>
        /// Gets the command that tells a view to new a new controlled playout document.
        /// </summary>
        public ICommand NewControlledPlayoutDocumentCommand
        {
            get
            {
                if (this.newControlledPlayoutDocumentCommand == null)
                {
                    this.newControlledPlayoutDocumentCommand = new RelayCommand(param => this.OnRequestNewControlledPlayoutDocument());
                }

                return this.newControlledPlayoutDocumentCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to new a new test set document.
        /// </summary>
        public ICommand NewTestSetDocumentCommand
        {
            get
            {
                if (this.newTestSetDocumentCommand == null)
                {
                    this.newTestSetDocumentCommand = new RelayCommand(param => this.OnRequestNewTestSetDocument());
                }

                return this.newTestSetDocumentCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to open a saved document.
        /// </summary>
        public ICommand OpenDocumentCommand
        {
            get
            {
                if (this.openDocumentCommand == null)
                {
                    this.openDocumentCommand = new RelayCommand(param => this.OnRequestOpenDocument(param as string));
                }

                return this.openDocumentCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to close the active document.
        /// </summary>
        public ICommand CloseDocumentCommand
        {
            get
            {
                if (this.CurrentDocumentViewModel != null)
                {
                    return this.CurrentDocumentViewModel.CloseCommand;
                }

                return this.AlwaysDisabledCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells the view to save the active document.  Display the file dialog if the file has not been saved.
        /// </summary>
        public ICommand SaveDocumentCommand
        {
            get
            {
                if (this.saveDocumentCommand == null)
                {
                    this.saveDocumentCommand = new RelayCommand(param => this.OnRequestSaveDocument(), param => this.OnCanSwitchDocument(1));
                }

                return this.saveDocumentCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells the view to save the active document using the file dialog.
        /// </summary>
        public ICommand SaveAsDocumentCommand
        {
            get
            {
                if (this.saveAsDocumentCommand == null)
                {
                    this.saveAsDocumentCommand = new RelayCommand(param => this.OnRequestSaveAsDocument(), param => this.OnCanSwitchDocument(1));
                }

                return this.saveAsDocumentCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells the view to save all documents.
        /// </summary>
        public ICommand SaveAllDocumentsCommand
        {
            get
            {
                if (this.saveAllDocumentsCommand == null)
                {
                    this.saveAllDocumentsCommand = new RelayCommand(param => this.OnRequestSaveAllDocuments(), param => this.OnCanSwitchDocument(1));
                }

                return this.saveAllDocumentsCommand;
            }
        }

        /// <summary>
        /// Gets the command to tell the underlying model to send a play, pause, or stop command.
        /// </summary>
        public ICommand SendDeviceCommandCommand
        {
            get
            {
                if (this.sendDeviceCommandCommand == null)
                {
                    this.sendDeviceCommandCommand = new RelayCommand(param => this.OnRequestSendDeviceCommand(param), param => this.OnCanSendDeviceCommand(param));
                }

                return this.sendDeviceCommandCommand;
            }
        }

        /// <summary>
        /// Gets the command to tell the model that the user pushed the secret key combination.
        /// </summary>
        public ICommand SecretCommand
        {
            get
            {
                if (this.secretCommand == null)
                {
                    this.secretCommand = new RelayCommand(param => this.OnRequestSecretCommand(param) );
                }
                return this.secretCommand;
            }
        }

        /// <summary>
        /// Gets the command to tell the model that a document tab needs to be moved to a new position.
        /// </summary>
        public ICommand MoveDocumentCommand
        {
            get
            {
                if (this.moveDocumentCommand == null)
                {
                    this.moveDocumentCommand = new RelayCommand(param => this.OnMoveDocumentCommand(param as Decorators.MoveItemEventArgs), param => this.OnCanMoveDocument(param as Decorators.MoveItemEventArgs) );
                }

                return this.moveDocumentCommand;
            }
        }

        /// <summary>
        /// The view model can tell the views to reveal the password by writing *.
        /// </summary>
        /// <param name="param">The input event args.</param>
        private void OnRequestSecretCommand(object param)
        {
            this.isSecretRevealed = true;
            this.OnPropertyChanged("IsSecretRevealed");
        }

        /// <summary>
        /// Gets a value indicating whether the secret was revealed.
        /// </summary>
        public bool IsSecretRevealed
        {
            get { return this.isSecretRevealed; }
        }

        /// <summary>
        /// Gets the command that tells a view to save the active document as a template.
        /// </summary>
        public ICommand SaveSettingsAsTemplateCommand
        {
            get
            {
                if (this.saveSettingsAsTemplateCommand == null)
                {
                    this.saveSettingsAsTemplateCommand = new RelayCommand(param => this.SaveSettingsAsTemplate(), param => this.OnCanSwitchDocument(1));
                }

                return this.saveSettingsAsTemplateCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to clear the template.
        /// </summary>
        public ICommand ClearTemplateCommand
        {
            get
            {
                if (this.clearTemplateCommand == null)
                {
                    this.clearTemplateCommand = new RelayCommand(param => this.ClearTemplate(), param => this.CanClearTemplate());
                }

                return this.clearTemplateCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to export an EDL.
        /// </summary>
        public ICommand ExportPipelineEDLCommand
        {
            get
            {
                if (this.exportPipelineEDLCommand == null)
                {
                    this.exportPipelineEDLCommand = new RelayCommand(param => this.ExportPipelineEDL(), param => this.OnCanSwitchDocument(1));
                }

                return this.exportPipelineEDLCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to export a Final Cut Pro XML.
        /// </summary>
        public ICommand ExportFinalCutProXMLCommand
        {
            get
            {
                if (this.exportFinalCutProXMLCommand == null)
                {
                    this.exportFinalCutProXMLCommand = new RelayCommand(param => this.ExportFinalCutProXML(), param => this.OnCanSwitchDocument(1));
                }

                return this.exportFinalCutProXMLCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to import an EDL.
        /// </summary>
        public ICommand ImportPipelineEDLCommand
        {
            get
            {
                if (this.importPipelineEDLCommand == null)
                {
                    this.importPipelineEDLCommand = new RelayCommand(param => this.ImportPipelineEDL(), param => this.OnCanImportClips());
                }

                return this.importPipelineEDLCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to import a Final Cut Pro XML.
        /// </summary>
        public ICommand ImportFinalCutProXMLCommand
        {
            get
            {
                if (this.importFinalCutProXMLCommand == null)
                {
                    this.importFinalCutProXMLCommand = new RelayCommand(param => this.ImportFinalCutProXML(), param => this.OnCanImportClips());
                }

                return this.importFinalCutProXMLCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to open the options dialog.
        /// </summary>
        public ICommand OptionsCommand
        {
            get
            {
                if (this.optionsCommand == null)
                {
                    this.optionsCommand = new RelayCommand(param => this.OnDisplayOptionsDialog());
                }

                return this.optionsCommand;
            }
        }
        /// <summary>
        /// Gets the command that tells a view to open the video wall window.
        /// </summary>
        public ICommand VideoWallCommand
        {
            get
            {
                if (this.videoWallCommand == null)
                {
                    this.videoWallCommand = new RelayCommand(param => this.OnDisplayVideoWallWindow(param as string), param => this.OnCanDisplayVideoWallWindow());
                }
                return this.videoWallCommand;
            }
        }
        /// <summary>
        /// Gets the command that tells a view to open the Label Editor dialog.
        /// </summary>
        public ICommand LabelEditorCommand
        {
            get
            {
                if (this.labelEditorCommand == null)
                {
                    this.labelEditorCommand = new RelayCommand(param => this.OnDisplayLabelEditor(), param => this.OnCanDisplayLabelEditor());
                }
                return this.labelEditorCommand;
            }
        }

        #endregion application commands

        #region clip commands

        /// <summary>
        /// Gets the command that tells a view to add a new clip.
        /// </summary>
        public ICommand NewClipCommand
        {
            get
            {
                if (documents.CurrentItem == null)
                {
                    return this.AlwaysDisabledCommand;
                }

                var clipsViewModel = documents.CurrentItem.ClipsViewModel;
                if ( clipsViewModel is ScheduleClipsViewModel )
                {
                    return (clipsViewModel as ScheduleClipsViewModel).NewClipCommand;
                }
                else if ( clipsViewModel is ControlledPlayoutClipsViewModel)
                {
                    return (clipsViewModel as ControlledPlayoutClipsViewModel).RequestAddClipCommand;
                }
                else if (clipsViewModel is PrintClipsViewModel)
                {
                    return (clipsViewModel as PrintClipsViewModel).RequestAddClipCommand;
                }

                return this.AlwaysDisabledCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to set the mark in for a clip.
        /// </summary>
        public ICommand ClipSetMarkInCommand
        {
            get
            {
                ICommand result = null;
                var logDocumentViewModel = this.documents.CurrentItem as LogDocumentViewModel;
                if (logDocumentViewModel == null)
                {
                    result = this.AlwaysDisabledCommand;
                }
                else
                {
                    result = logDocumentViewModel.MarkInCommand;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to set the mark out for a clip.
        /// </summary>
        public ICommand ClipSetMarkOutCommand
        {
            get
            {
                ICommand result = null;
                var logDocumentViewModel = this.documents.CurrentItem as LogDocumentViewModel;
                if (logDocumentViewModel == null)
                {
                    result = this.AlwaysDisabledCommand;
                }
                else
                {
                    result = logDocumentViewModel.MarkOutCommand;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to new log the mark in and mark out for a clip.
        /// </summary>
        public ICommand LogClipCommand
        {
            get
            {
                ICommand result = null;
                var logDocumentViewModel = this.documents.CurrentItem as LogDocumentViewModel;
                if (logDocumentViewModel == null)
                {
                    result = this.AlwaysDisabledCommand;
                }
                else
                {
                    result = logDocumentViewModel.LogCommand;
                }

                return result;
            }
        }


        /// <summary>
        /// Gets the command that tells a view to new log the mark in and mark out for a clip without using the timecode pickers
        /// </summary>
		public ICommand QuickMarkCommand
		{
			get
			{
				ICommand result = null;
				var logDocumentViewModel = this.documents.CurrentItem as LogDocumentViewModel;
				if ( logDocumentViewModel == null )
				{
					result = this.AlwaysDisabledCommand;
				}
				else
				{
					result = logDocumentViewModel.QuickMarkCommand;
				}

				return result;
			}
		}

        /// <summary>
        /// Gets the command that tells a view to seek the mark in for a clip.
        /// </summary>
        public ICommand ClipGoToMarkInCommand
        {
            get
            {
                ICommand result = null;
                var logDocumentViewModel = this.documents.CurrentItem as LogDocumentViewModel;
                var printDocumentViewModel = this.documents.CurrentItem as PrintDocumentViewModel;
                if (logDocumentViewModel != null)
                {
                    result = logDocumentViewModel.CueDeviceToMarkInCommand;
                }
                else if (printDocumentViewModel != null) // support for print documents
                {
                    result = (printDocumentViewModel.ClipsViewModel as PrintClipsViewModel).CueDeviceToMarkInCommand;
                }
                else
                {
                    result = this.AlwaysDisabledCommand;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to seek to the mark in for clip.
        /// </summary>
        public ICommand ClipGoToMarkOutCommand
        {
            get
            {
                ICommand result = null;
                var logDocumentViewModel = this.documents.CurrentItem as LogDocumentViewModel;
                if (logDocumentViewModel == null)
                {
                    result = this.AlwaysDisabledCommand;
                }
                else
                {
                    result = logDocumentViewModel.CueDeviceToMarkOutCommand;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to delete the selected clip.
        /// </summary>
        public ICommand DeleteClipCommand
        {
            get
            {
                ICommand result = null;
                if (this.CurrentDocumentViewModel == null)
                {
                    result = this.AlwaysDisabledCommand;
                }
                else
                {
                    result = this.CurrentDocumentViewModel.ClipsViewModel.DeleteClipCommand;
                }    

                return result;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to display the selected clip.
        /// </summary>
        public ICommand ShowClipCommand
        {
            get
            {
                ICommand result = null;
                if (this.CurrentDocumentViewModel == null)
                {
                    result = this.AlwaysDisabledCommand;
                }
                else
                {
                    result = this.CurrentDocumentViewModel.ClipsViewModel.ShowClipCommand;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to recapture the video file for a clip.
        /// </summary>
        public ICommand RecaptureClipCommand
        {
            get
            {
                ICommand result = null;
                if (this.CurrentDocumentViewModel == null)
                {
                    result = this.AlwaysDisabledCommand;
                }
                else
                {
                    result = this.CurrentDocumentViewModel.ClipsViewModel.RecaptureClipCommand;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to open the edit clip dialog.
        /// </summary>
        public ICommand EditClipCommand
        {
            get
            {
                ICommand result = null;
                if (CurrentDocumentViewModel == null)
                {
                    result = AlwaysDisabledCommand;
                }
                else if (this.CurrentDocumentViewModel is LogDocumentViewModel)
                {
                    result = (this.CurrentDocumentViewModel as LogDocumentViewModel).EditClipCommand;
                }
                else
                {
                    result = this.CurrentDocumentViewModel.ClipsViewModel.EditClipCommand;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to play all the clips.
        /// </summary>
        public ICommand PlayClipCommand
        {
            get
            {
                ICommand result = null;
                if (CurrentDocumentViewModel == null)
                {
                    result = AlwaysDisabledCommand;
                }
                else
                {
                    result = CurrentDocumentViewModel.ClipsViewModel.PlayClipCommand;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to pause all the clips.
        /// </summary>
        public ICommand PauseClipCommand
        {
            get
            {
                ICommand result = null;
                if (CurrentDocumentViewModel == null)
                {
                    result = AlwaysDisabledCommand;
                }
                else
                {
                    result = CurrentDocumentViewModel.ClipsViewModel.PauseClipCommand;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to stop playing all the clips.
        /// </summary>
        public ICommand StopClipCommand
        {
            get
            {
                ICommand result = null;
                if (CurrentDocumentViewModel == null)
                {
                    result = AlwaysDisabledCommand;
                }
                else
                {
                    result = CurrentDocumentViewModel.ClipsViewModel.StopClipCommand;
                }

                return result;
            }
        }
        
        #endregion clip commands

        #region preview commands

        /// <summary>
        /// Gets the command that tells a view to preview the pipeline.
        /// </summary>
        public ICommand PreviewCommand
        {
            get
            {
                if (this.previewCommand == null)
                {
                    this.previewCommand = new RelayCommand(param => this.OnTogglePreviewPipeline(), param => this.OnCanSwitchDocument(1));
                }

                return this.previewCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells a view to toggle the activation of the pipeline.
        /// </summary>
        public ICommand ActivateCommand
        {
            get
            {
                if (this.activateCommand == null)
                {
                    this.activateCommand = new RelayCommand(param => this.OnActivatePipeline(param), param => this.OnCanSwitchDocument(1));
                }

                return this.activateCommand;
            }
        }

        #endregion preview commands

        #region help commands

        /// <summary>
        /// Gets the command that tells the view to request the about dialog.
        /// </summary>
        public ICommand AboutCommand
        {
            get
            {
                if (this.aboutCommand == null)
                {
                    this.aboutCommand = new RelayCommand(param => this.OnRequestAbout());
                }

                return this.aboutCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells the view to gather support information.
        /// </summary>
        public ICommand GatherSupportInfoCommand
        {
            get
            {
                if (this.gatherSupportInfoCommand == null)
                {
                    this.gatherSupportInfoCommand = new RelayCommand(param => this.OnGatherSupportInfo());
                }

                return this.gatherSupportInfoCommand;
            }
        }

        /// <summary>
        /// Gets the command that tells the view to shows the user guide.
        /// </summary>
        public ICommand ShowUserGuideCommand
        {
            get
            {
                if (this.showUserGuideCommand == null)
                {
                    this.showUserGuideCommand = new RelayCommand(param => this.OnShowUserGuide());
                }

                return this.showUserGuideCommand;
            }
        }

        #endregion help commands

        /// <summary>
        /// Gets the list of documents to be shown in the pipeline tabs.
        /// </summary>
        public IEnumerable DocumentViewModels
        {
            get
            {
                // we always have at least one document

                if (this.documents.Count == 0)
                {
                    return new TaskSelectionDocumentViewModel[] { new TaskSelectionDocumentViewModel(this) };
                }


                return this.documents;
            }
        }

        /// <summary>
        /// Gets recent documents
        /// </summary>
        public ReadOnlyObservableCollection<string> RecentDocuments
        {
            get
            {
                if (this.mruList == null)
                {
                    this.mruList = new MostRecentFiles("RecentFiles");
                    // Until we monitor it we fire a message when it has been updated
                    ((INotifyCollectionChanged)this.mruList.RecentFiles).CollectionChanged += (sender, args) => this.OnPropertyChanged(new PropertyChangedEventArgs("RecentDocuments"));

                    // Fire a message to tell listeners that this is now valid
                    this.OnPropertyChanged(new PropertyChangedEventArgs("RecentDocuments"));
                }

                return this.mruList.RecentFiles;
            }
        }

        /// <summary>
        /// Gets a value indicating whether any document is currently active.
        /// </summary>
        public bool HasActiveDocuments
        {
            get
            {
                var documentCollection = this.documents.SourceCollection as ObservableCollection<DocumentViewModel>;
                var removeResult = documentCollection.FirstOrDefault(docViewModel => docViewModel.Activated);
                return removeResult != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether there are any dirty documents that need saving.
        /// </summary>
        public bool HasDirtyDocuments
        {
            get
            {
                var documentCollection = this.documents.SourceCollection as ObservableCollection<DocumentViewModel>;
                var removeResult = documentCollection.FirstOrDefault(docViewModel => docViewModel.Model.IsDirty); // Model.IsDirty rather than IsDirty as TaskSelectionViewModel returns false (icon doesn't light up or prompt for discard)
                var show = this.VideoWallViewModel != null ? this.VideoWallViewModel.IsDirty : false;

                return removeResult != null || show;
            }
        }

        /// <summary>
        /// Clears the dirty bits from all documents.
        /// </summary>
        public void ClearDirtyDocuments()
        {
            var documentCollection = this.documents.SourceCollection as ObservableCollection<DocumentViewModel>;
            foreach (DocumentViewModel document in documentCollection)
            {
                document.Model.IsDirty = false;
            }
            if (this.VideoWallViewModel != null && this.VideoWallViewModel.IsDirty)
                this.VideoWallViewModel.ClearIsDirty();
        }

        /// <summary>
        /// Handles the current changed event on the documents collection view.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void documentCollectionView_CurrentChanged(object sender, EventArgs e)
        {
            // the current document has changed, we now need to rehook all of the sub-view models to the new document
            DocumentViewModel documentToChange = this.documents.CurrentItem;
            if (documentToChange != null && documentToChange.Model != null)
            {
                bool dirty = documentToChange.Model.IsDirty;

                this.InitializeViewModel(ref this.configurationBannerViewModel, new ConfigurationBannerViewModel(documentToChange.Model));
                this.InitializeViewModel(ref this.audioMonitorViewModel, new AudioMonitorViewModel(documentToChange.Model));
                this.InitializeViewModel(ref this.videoMonitorViewModel, new VideoMonitorViewModel(documentToChange.Model));
                this.InitializeViewModel(ref this.engineStateViewModel, new EngineStateViewModel(documentToChange.Model, this));
                this.InitializeViewModel(ref this.statusViewModel, new StatusViewModel(documentToChange));
                this.InitializeViewModel(ref this.diagnosticMonitorViewModel, new DiagnosticMonitorViewModel(documentToChange.Model));


                documentToChange.Model.IsDirty = dirty;
            }

            // because we changed all of the sub-view models, we need to notify the views so they can update their bindings
            this.OnPropertyChanged(new PropertyChangedEventArgs("NewClipCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("EditClipCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("DeleteClipCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("ShowClipCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("RecaptureClipCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("PlayClipCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("PauseClipCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("StopClipCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("CloseDocumentCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("ClipGoToMarkInCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("ClipGoToMarkOutCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("QuickMarkCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("LogClipCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("ClipSetMarkOutCommand"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("ClipSetMarkInCommand"));

            this.OnPropertyChanged(new PropertyChangedEventArgs("CurrentDocumentViewModel"));
        }

        /// <summary>
        /// Helper method that initializes a refViewModel to the newViewModel.
        /// </summary>
        /// <typeparam name="T">The type of view model to initialize.</typeparam>
        /// <param name="refViewModel">The reference view model.</param>
        /// <param name="newViewModel">The new view model to assign to the reference view model.</param>
        private void InitializeViewModel<T>(ref T refViewModel, T newViewModel)
            where T : BaseViewModel
        {
            if (refViewModel != null)
            {
                (refViewModel as IDisposable).Dispose();
            }

            refViewModel = newViewModel;

            try
            {
                this.OnPropertyChanged(new PropertyChangedEventArgs(typeof(T).Name));
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(PipelineControl.TraceError, string.Format("MainWindowViewModel: InitializeViewModel Error: {0}", e.Message));
            }
        }

        /// <summary>
        /// Handles the documents collection changed event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        private void Documents_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<DocumentViewModel> documentCollection = this.documents.SourceCollection as ObservableCollection<DocumentViewModel>;
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (DocumentModel documentModelToAdd in e.NewItems)
                {
                    DocumentViewModel viewModelToAdd = null;

                    // ugly switching code
                    if (documentModelToAdd is ScheduleDocumentModel)
                    {
                        viewModelToAdd = new ScheduleDocumentViewModel(documentModelToAdd as ScheduleDocumentModel);
                    }

                    if (documentModelToAdd is LogDocumentModel)
                    {
                        viewModelToAdd = new LogDocumentViewModel(documentModelToAdd as LogDocumentModel);
                    }

                    if (documentModelToAdd is TriggerDocumentModel)
                    {
                        viewModelToAdd = new TriggerDocumentViewModel(documentModelToAdd as TriggerDocumentModel);
                    }

                    if (documentModelToAdd is PrintDocumentModel)
                    {
                        viewModelToAdd = new PrintDocumentViewModel(documentModelToAdd as PrintDocumentModel);
                    }

                    if (documentModelToAdd is ControlledPlayoutDocumentModel)
                    {
                        viewModelToAdd = new ControlledPlayoutDocumentViewModel(documentModelToAdd as ControlledPlayoutDocumentModel);
                    }

                    if (documentModelToAdd is TestSetDocumentModel)
                    {
                        viewModelToAdd = new TestSetDocumentViewModel(documentModelToAdd as TestSetDocumentModel);
                    }

                    // once we converted the model to a view model, we add it to the view model but also move the current to that document
                    if (viewModelToAdd != null)
                    {
                        documentCollection.Add(viewModelToAdd);
                        this.documents.MoveCurrentTo(viewModelToAdd);
                    }
                }
            }

            if (e.OldItems != null && e.OldItems.Count != 0)
            {
                foreach (DocumentModel documentModel in e.OldItems)
                {
                    var documentToRemove = documentCollection.Where(p => p.Model == documentModel).ToList<DocumentViewModel>();
                    foreach (DocumentViewModel documentViewModel in documentToRemove)
                    {
                        documentCollection.Remove(documentViewModel);
                        documentViewModel.Model.StopEngine();
                        documentViewModel.Model.Dispose();
                        documentViewModel.Dispose();
                    }
                }
            }

            // clear out the sub-view models if no documents are left
            if (this.documents.Count == 0)
            {
                this.InitializeViewModel<ConfigurationBannerViewModel>(ref this.configurationBannerViewModel, null);
                this.InitializeViewModel<AudioMonitorViewModel>(ref this.audioMonitorViewModel, null);
                this.InitializeViewModel<VideoMonitorViewModel>(ref this.videoMonitorViewModel, null);
                this.InitializeViewModel<EngineStateViewModel>(ref this.engineStateViewModel, null);
                this.InitializeViewModel<StatusViewModel>(ref this.statusViewModel, null);
                this.InitializeViewModel<DiagnosticMonitorViewModel>(ref this.diagnosticMonitorViewModel, null);
            }

            // because we changed the documents collection, we need to notify the views so that the search task selection documents can be added or removed
            if (this.documents.Count <= 1)
            {
                this.OnPropertyChanged(new PropertyChangedEventArgs("DocumentViewModels"));
            }
        }

        /// <summary>
        /// Gets the currently active document view model.
        /// </summary>
        public DocumentViewModel CurrentDocumentViewModel
        {
            get { return this.documents.CurrentItem; }
        }

        #region command methods

        /// <summary>
        /// Tells the model to send a device command.
        /// </summary>
        /// <param name="parameter">The input command, play, pause, or stop.</param>
        private void OnRequestSendDeviceCommand(object parameter)
        {
            PlaybackEngineAndDeckCommandArgs playbackEngineAndDeckCommandArgs = new PlaybackEngineAndDeckCommandArgs((DocumentModel.PlaybackEngineAndDeckCommand)parameter, null);
            this.CurrentDocumentViewModel.Model.SendDeviceCommand(playbackEngineAndDeckCommandArgs);
        }

        /// <summary>
        /// Determines if the user can send device commands.
        /// </summary>
        /// <param name="parameter">The parameters to test.</param>
        /// <returns>Whether the user can send the device commands.</returns>
        private bool OnCanSendDeviceCommand(object parameter)
        {
            if (this.CurrentDocumentViewModel == null)
            {
                return false;
            }

            return this.CurrentDocumentViewModel.Model.CanSendDeviceCommand((DocumentModel.PlaybackEngineAndDeckCommand)parameter);
        }

        /// <summary>
        /// Handler for the request switch document command.
        /// </summary>
        /// <param name="parameter">The input parameter, which is the index.</param>
        private void OnRequestSwitchDocument(object parameter)
        {
            this.documents.MoveCurrentToPosition((int)parameter - 1);
        }

        /// <summary>
        /// Determines if the user can import clips from the EDLs.
        /// </summary>
        /// <returns>If the user can import clips.</returns>
        private bool OnCanImportClips()
        {
            // Import requires an open document that has a capture engine
            return this.documents.Count > 0 && this.CurrentDocumentViewModel.Model.CaptureEngine != null ;
        }

        /// <summary>
        /// Handler for the can execute switch document command.
        /// </summary>
        /// <param name="parameter">The input parameter, which is the index.</param>
        /// <returns>Whether the attempted ran command is valid.</returns>
        private bool OnCanSwitchDocument(object parameter)
        {
            return this.documents.Count >= (int)parameter;
        }

        /// <summary>
        /// Handles the request close event.  This checks to see if a document is active or is dirty.
        /// If a document is active, the user is unable to close the application.  A dirty document 
        /// prompts the user to close or not.
        /// </summary>
        private void OnRequestClose()
        {
            if (this.HasActiveDocuments)
            {
                Controls.MessageBox.Show(Application.Current.MainWindow, Properties.Resources.DocumentActiveMessage, Properties.Resources.DocumentActiveCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else if (this.HasDirtyDocuments)
            {   
                MessageBoxResult result = Controls.MessageBox.Show(Application.Current.MainWindow, Properties.Resources.CloseWhileDirtyMessage, Properties.Resources.CloseWhileDirtyCaption, MessageBoxButton.YesNo, MessageBoxImage.Hand);

                if (result.Equals(MessageBoxResult.Yes))
                {
                    this.ClearDirtyDocuments();
                    base.FireRequestClose();
                }
            }
            else
            {
                // no active or no dirty documents, yay, close the application
                base.FireRequestClose();
            }
        }

        /// <summary>
        /// Handler for the can request close command.  
        /// </summary>
        /// <returns>Whether the application can close.</returns>
        private bool OnCanClose()
        {
            return true;
        }

        /// <summary>
        /// Shuts down the pipeline engines.
        /// </summary>
        internal void ShutdownEngines()
        {
            // Before we shutdown engine, we dispose the MainModel's PipelineServiceBrowser
            // so it doesn't leak listeners for service & domain added/removed events.
            MainModel.PipelineServiceBrowser.Close();

            // All engine references are shutdown (via document model)
            // so the pipeline engines won't throw soa exceptions when it closes instead of just crashing.
            Trace.WriteLineIf(PipelineControl.TraceInfo, "Shutting down engines");
            foreach (DocumentViewModel documentViewModel in this.documents)
            {
                documentViewModel.Model.StopEngine();
                documentViewModel.Model.Dispose();
            }

            if (this.audioMonitorViewModel != null)
            {
                this.audioMonitorViewModel.Dispose();
            }
        }

        /// <summary>
        /// Handles the new schedule document event.
        /// </summary>
        private void OnRequestNewScheduleDocument()
        {
            ScheduleDocumentModel documentModel = new ScheduleDocumentModel(this.model);
            this.model.Documents.Add(documentModel);
            documentModel.IsDirty = false; // This prevents deleted clips from causing a request to close when the application is closed.
        }

        /// <summary>
        /// Handles the new log document event.
        /// </summary>
        private void OnRequestNewLogDocument()
        {
            LogDocumentModel documentModel = new LogDocumentModel(this.model);
            this.model.Documents.Add(documentModel);
            documentModel.IsDirty = false; // This prevents deleted clips from causing a request to close when the application is closed.
        }

        /// <summary>
        /// Handles the new trigger document event.
        /// </summary>
        private void OnRequestNewTriggerDocument()
        {
            TriggerDocumentModel documentModel = new TriggerDocumentModel(this.model);
            this.model.Documents.Add(documentModel);
            documentModel.IsDirty = false; // This prevents deleted clips from causing a request to close when the application is closed.
        }

        /// <summary>
        /// Handles the new print document event.
        /// </summary>
        private void OnRequestNewPrintDocument()
        {
            var printModel = new PrintDocumentModel(this.model); 
            this.model.Documents.Add(printModel);
            printModel.IsDirty = false;
        }

        /// <summary>
        /// Handles the new test set document event.
        /// </summary>
        private void OnRequestNewTestSetDocument()
        {
            TestSetDocumentModel documentModel = new TestSetDocumentModel(this.model);
            this.model.Documents.Add(documentModel);
            documentModel.IsDirty = false;
        }

        /// <summary>
        /// Handles the new controlled playout document event.
        /// </summary>
        private void OnRequestNewControlledPlayoutDocument()
        {
            ControlledPlayoutDocumentModel documentModel = new ControlledPlayoutDocumentModel(this.model);
            this.model.Documents.Add(documentModel);
            documentModel.IsDirty = false; 
        }

        /// <summary>
        /// Handles the request open document event.
        /// </summary>
        /// <param name="filePath">The file path to open.</param>
        private void OnRequestOpenDocument(string filePath)
        {
            var actualFilePath = filePath;

            // this means that there is no file path or empty file path was passed in, we need to display the file dialog
            if (string.IsNullOrEmpty(actualFilePath))
            {
                var filePaths = this.DisplayOpenFileDialog();
                if (filePaths != null)
                {
                    foreach (var path in filePaths)
                    {
                        this.OpenDocument(path);
                    }
                }
            }
            else
            {
                this.OpenDocument(actualFilePath);
            }

        }

        private string[] DisplayOpenFileDialog()
        {
            OpenFileDialog fileOpenDialog = new OpenFileDialog();
            fileOpenDialog.CheckFileExists = true;
            fileOpenDialog.CheckPathExists = true;
            fileOpenDialog.Multiselect = true;
            fileOpenDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            fileOpenDialog.Filter = "Pipeline Files|*.pipelineschedule;*.pipelinetrigger;*.pipelinelog;*.pipelineprint;*.pipelinecontrolledplayout;*.pipelinetestset;*.pipelinevideowall";

            bool? showDialog = fileOpenDialog.ShowDialog();

            string[] filePaths = (showDialog.HasValue && showDialog.Value) ? fileOpenDialog.FileNames : null;
            return filePaths;
        }

        private DocumentViewModel OpenDocument(string filePath)
        {
            var documentCollection = this.documents.SourceCollection as ObservableCollection<DocumentViewModel>;
            DocumentViewModel foundDocument = documentCollection.FirstOrDefault(viewModel => viewModel.Model.Path == filePath);
            if (foundDocument == null)
            {
                // good, it hasn't been opened yet, we can go ahead and load it
                DeserializeDocument(filePath, true);
            }
            else if (foundDocument.Model.IsDirty)
            {
                // found the document but it needs to be saved, prompt the user
                MessageBoxResult choice = Controls.MessageBox.Show(Application.Current.MainWindow, Properties.Resources.DiscardChangesMessage, Properties.Resources.DiscardChangesCaption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (choice == MessageBoxResult.Yes)
                {
                    // they want to throw away changes, so we close the document
                    foundDocument.Close();

                    // then we re-open it
                    DeserializeDocument(filePath, true);
                }
                else
                {
                    // they do not want to discard thier changes, so just re-focus the correct document
                    this.documents.MoveCurrentTo(foundDocument);
                }
            }
            else
            {
                // since it is a document we are already tracking, we just need to set the new document to focus
                this.documents.MoveCurrentTo(foundDocument);
            }
            
            return foundDocument;
        }

        /// <summary>
        /// Deserializes a document from a path.
        /// </summary>
        /// <param name="filePath">The path to load from.</param>
        /// <param name="displayDialog">Whether to display the dialog on error or not.</param>
        /// <returns>The document model added.</returns>
        private DocumentModel DeserializeDocument(string filePath, bool displayDialog)
        {
            DocumentModelDeserializer docModelDeserializer = new DocumentModelDeserializer();
            DocumentModel documentModel = null;
            
            try
            {
                if (filePath.EndsWith(".pipelinevideowall"))
                {
                    VideoWallCommand.Execute(filePath);
                    return null;
                }

                documentModel = docModelDeserializer.Deserialize(filePath, this.model);

                if (documentModel == null)
                {
                    throw new IOException("Could not load document using provided path.");
                }

                documentModel.Path = filePath;
                this.model.Documents.Add(documentModel);

                // update the recent used files
                this.mruList.Add(filePath);

                Application.Current.MainWindow.Dispatcher.BeginInvoke(new ThreadStart(() => 
                {
                    documentModel.IsDirty = false;
                }), DispatcherPriority.Background);
            }
            catch (Exception e)
            {
                if (displayDialog)
                {
                    // display the dialog
                    Controls.MessageBox.Show(Application.Current.MainWindow, e.Message, Properties.Resources.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Hand);                   
                }
                else
                {
                    throw e;
                }
            }

            return documentModel;
        }

        /// <summary>
        /// Handles the request save document command.
        /// </summary>
        private void OnRequestSaveDocument()
        {
            if (this.CurrentDocumentViewModel != null)
            {
                string filePathToSave = this.CurrentDocumentViewModel.Model.Path;
                if (string.IsNullOrEmpty(filePathToSave))
                {
                    filePathToSave = this.ShowSaveFileDialog();
                }

                this.SaveDocument(filePathToSave);
            }
        }

        /// <summary>
        /// Handles the request save as document command.
        /// </summary>
        private void OnRequestSaveAsDocument()
        {
            string filePathToSave = this.ShowSaveFileDialog();
            this.SaveDocument(filePathToSave);
        }

        /// <summary>
        /// Handles the request save all documents command.
        /// </summary>
        private void OnRequestSaveAllDocuments()
        {
            List<DocumentViewModel> docViewModels = this.DocumentViewModels.OfType<DocumentViewModel>().ToList<DocumentViewModel>();
            List<DocumentViewModel> neverSavedDocuments = new List<DocumentViewModel>();

            foreach (DocumentViewModel documentViewModel in docViewModels)
            {
                if (documentViewModel != null && documentViewModel.Model.IsDirty)
                {
                    var path = documentViewModel.Model.Path;

                    if (!string.IsNullOrEmpty(path))
                    {
                        // we already have a path to save this document to
                        this.SaveDocument(path, documentViewModel);
                    }
                    else
                    {
                        // otherwise, we need to track which documents need to display the file dialog
                        neverSavedDocuments.Add(documentViewModel);
                    }
                }
            }

            if (neverSavedDocuments.Count > 0)
            {
                Controls.MessageBox.Show(Application.Current.MainWindow, string.Format(Properties.Resources.NeverSavedDocumentsMessage, neverSavedDocuments.Count), Properties.Resources.NeverSaveDocumentsCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        /// <summary>
         /// Handles the import pipeline EDL.
         /// </summary>
        private void ImportPipelineEDL()
        {
            if (this.CurrentDocumentViewModel != null)
            {
                OpenFileDialog fileOpenDialog = new OpenFileDialog();
                fileOpenDialog.CheckFileExists = true;
                fileOpenDialog.CheckPathExists = true;
                fileOpenDialog.Multiselect = false;
                fileOpenDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                fileOpenDialog.Filter = "EDL File|*.edl";

                if (fileOpenDialog.ShowDialog() == true)
                {
                    // read the edl file
                    StreamReader sr = new StreamReader(fileOpenDialog.FileName);
                    List<ClipBase> clipsToImport = new List<ClipBase>();
                    ClipBase clip = null;
                    string line;
                    bool dropFrameException = false;

                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.Length > 5)
                        {
                            try
                            {
							    int clipToConstruct;
								int.TryParse( line.Substring(0, 4), out clipToConstruct ); 
							    if (clipToConstruct > 0)
								{
									// this is a new clip line
									if (clip != null)
									{
										// we add the previous clip that we cached to the array
										clipsToImport.Add(clip);
									}
								    double frameRate = CurrentDocumentViewModel.Model.Presentation.FrameRate;

								    // here we try to figure out the time code format
								    bool isDropFrame = line.Substring(28, 11).Contains(';');
                                    TimeCode startTimeCode = new TimeCode( frameRate, isDropFrame );
                                    TimeCode endTimeCode = new TimeCode( frameRate, isDropFrame );

							        // if there are multiple time code formats we need to specify the format for the strings                                   
                                    startTimeCode.FromString(line.Substring(28, 11));
                                    endTimeCode.FromString(line.Substring(40, 11));
								    
									clip = new ClipBase() { Start = new Soa.Vocabulary.Field<TimeCode>(startTimeCode), End = new Soa.Vocabulary.Field<TimeCode>(endTimeCode) };
											
									// this is the reel name
									clip.Tape = line.Substring(5, 6).Trim();
								}
							}
							catch (ArgumentException)
							{
                                // this happens if the document is set to a frame rate that does not support drop frame timecode but the clip(s) are set to drop frame
                                dropFrameException = true;
							}
                            catch (Exception)
                            {
							}
							
							// lines that start with * followed by other characters other than white space are comments
							// clip comments are formatted like this:
							// * CLIP clip title
							// or
							// * FROM CLIP NAME clip title
							// with no characters are placeholders on prior lines and are not needed (except to create a new clip)
							if (line.StartsWith("*CLIP") && clip != null)
							{
								clip.LegacyTitle = line.Substring(7).TrimEnd();
							}
							
							if (line.StartsWith("* FROM CLIP NAME") && clip != null)
							{
								clip.LegacyTitle = line.Substring(19).TrimEnd();
							}
							
							// we also add a metadata type to specify the name for the tape
							// *OBRATIA_METADATA: TAPENAME tape name goes here
							if (line.StartsWith("*OBRATIA_METADATA: TAPENAME") && clip != null)
							{
								string tapeName = line.Substring(31).TrimStart().TrimEnd();
								if(tapeName != null && tapeName.Length > 0)
								{
									clip.Tape = tapeName;
								}
							}

                        }
                    }

                    // we make sure the last clip has been added
                    if (clip != null)
                    {
                        clipsToImport.Add(clip);
                    }

                    // we need to dtermine if this is a log viewmodel or not, if is not we cannnot add overlaps
                    bool isLogViewModel = this.CurrentDocumentViewModel is LogDocumentViewModel;

                    // sanity check to make sure the clips do not overlap with existing clips
                    bool didSkipClip = false;
                    foreach (ClipBase clipToCheck in clipsToImport)
                    {
                        bool doesOverlapClip = false;

                        foreach (ClipBase existingClip in this.CurrentDocumentViewModel.Model.Document.Clips)
                        {
                            if (this.Intersects(existingClip, clipToCheck))
                            {
                                doesOverlapClip = true;
                                break;
                            }
                        }

                        didSkipClip |= doesOverlapClip;

                        if (!doesOverlapClip || isLogViewModel)
                        {
                            this.CurrentDocumentViewModel.Model.Document.Clips.Add(clipToCheck);
                        }
                    }

                    if (didSkipClip && !isLogViewModel)
                    {
                        Controls.MessageBox.Show(Application.Current.MainWindow, "At least one of the clips was not imported as it overlapped another clip", Properties.Resources.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    if (dropFrameException)
                    {
                        Controls.MessageBox.Show(Application.Current.MainWindow, "At least one of the clips was not imported as it was formatted incorrectly.  The most likely cause is that one of the clips is marked as drop frame but the document is set to a frame rate that does not support drop frame timecode.", Properties.Resources.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    this.CurrentDocumentViewModel.OnPropertyChanged("Tapes");
                }
            }
        }

        /// <summary>
        /// Determines if the two clips intersect each other.
        /// </summary>
        /// <param name="thisClip">One clip.</param>
        /// <param name="thatClip">Another clip.</param>
        /// <returns>Whether this clip intersects with that clip.</returns>
        private bool Intersects(ClipBase thisClip, ClipBase thatClip)
        {
            bool thisIsClose = thisClip.End.Value < thisClip.Start.Value;
            TimeSpan thisStart = thisClip.Start.Value.ToTimeSpan();
            TimeCode thisEndClone = thisClip.Start.Value.Clone();
            thisEndClone.TotalFrames = thisEndClone.Midnight;
            TimeSpan thisEnd = thisIsClose ? thisEndClone.ToTimeSpan() : thisClip.End.Value.ToTimeSpan();
            TimeSpan thisZero = TimeSpan.FromHours(0);
            TimeSpan? thisClose = thisIsClose ? (TimeSpan?)thisClip.End.Value.ToTimeSpan() : null;
            bool thatIsClose = thatClip.End.Value < thatClip.Start.Value;
            TimeSpan thatStart = thatClip.Start.Value.ToTimeSpan();
            TimeCode thatEndClone = thatClip.Start.Value.Clone();
            thatEndClone.TotalFrames = thatEndClone.Midnight;
            TimeSpan thatEnd = thatIsClose ? thatEndClone.ToTimeSpan() : thatClip.End.Value.ToTimeSpan();
            TimeSpan thatZero = TimeSpan.FromHours(0);
            TimeSpan? thatClose = thatIsClose ? (TimeSpan?)thatClip.End.Value.ToTimeSpan() : null;

            bool intersects = thisStart < thatEnd && thisEnd > thatStart;
            if (thisIsClose && !thatIsClose)
            {
                intersects |= thisZero < thatEnd && thisClose > thatStart;
            }
            else if (!thisIsClose && thatIsClose)
            {
                intersects |= thatZero < thisEnd && thatClose > thisStart;
            }
            else if (thisIsClose)
            {
                if (thatIsClose)
                {
                    intersects = true;
                }
            }

            return intersects;
        }

        /// <summary>
        /// Handles the import FCP XML command.
        /// </summary>
        private void ImportFinalCutProXML()
        {
            if (this.CurrentDocumentViewModel != null)
            {
                OpenFileDialog fileOpenDialog = new OpenFileDialog();
                fileOpenDialog.CheckFileExists = true;
                fileOpenDialog.CheckPathExists = true;
                fileOpenDialog.Multiselect = false;
                fileOpenDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                fileOpenDialog.Filter = "Final Cut Pro XML File|*.xml";

                if (fileOpenDialog.ShowDialog() == true)
                {
                    try
                    {
                        XElement root;
                        XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                        using (XmlReader reader = XmlReader.Create(fileOpenDialog.FileName, readerSettings))
                        {
                            root = XElement.Load(reader);
                        }

                        var clipElements = root.Elements("clip");

                        bool didSkipClip = false;

                        foreach (var clipElement in clipElements)
                        {
                            var timeBase = int.Parse(clipElement.Element("timecode").Element("rate").Element("timebase").Value);
                            var isNtsc = bool.Parse(clipElement.Element("timecode").Element("rate").Element("ntsc").Value);
                            var frameRate = isNtsc ? timeBase / 1.001 : timeBase;

                            var startTimeCode = new TimeCode(frameRate, isNtsc);
                            var endTimeCode = new TimeCode(frameRate, isNtsc);

                            startTimeCode.FromString(clipElement.Element("timecode").Element("string").Value);
                            endTimeCode.TotalFrames = startTimeCode.TotalFrames + int.Parse(clipElement.Element("duration").Value);

                            var fileUrl = new Uri(clipElement.Element("file").Element("pathurl").Value);
                            var clip = new ClipBase() 
                                { 
                                    LegacyTitle = clipElement.Element("name").Value, 
                                    Path = fileUrl.LocalPath, 
                                    Start = new Soa.Vocabulary.Field<TimeCode>(startTimeCode), 
                                    End = new Soa.Vocabulary.Field<TimeCode>(endTimeCode) 
                                };

                            bool doesOverlapClip = false;

                            foreach (ClipBase existingClip in this.CurrentDocumentViewModel.Model.Document.Clips)
                            {
                                if (this.Intersects(existingClip, clip))
                                {
                                    doesOverlapClip = true;
                                    break;
                                }
                            }

                            didSkipClip |= doesOverlapClip;

                            if (!doesOverlapClip)
                            {
                                this.CurrentDocumentViewModel.Model.Document.Clips.Add(clip);
                            }
                        }

                        if (didSkipClip)
                        {
                            Controls.MessageBox.Show(Application.Current.MainWindow, "At least one of the clips was not imported as it overlapped another clip", Properties.Resources.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                    catch (Exception e)
                    {
                        Controls.MessageBox.Show(Application.Current.MainWindow, e.Message, Properties.Resources.ErrorCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the export EDL pipeline.
        /// </summary>
        private void ExportPipelineEDL()
        {
            if (this.CurrentDocumentViewModel != null)
            {
                SaveFileDialog fileSaveDialog = new SaveFileDialog();
                fileSaveDialog.AddExtension = true;
                fileSaveDialog.DefaultExt = "edl";
                fileSaveDialog.Filter = "EDL File (*.edl)|*.edl";
                if (fileSaveDialog.ShowDialog() == true)
                {
                    StreamWriter edl = new StreamWriter(fileSaveDialog.FileName, false, Encoding.ASCII);
                    edl.WriteLine();
                    edl.WriteLine("EDL file for Pipeline EDL Monitor");
                    edl.WriteLine("Produced by Pipeline Control for Windows");
                    edl.WriteLine("SMPTE FRAME CODE");

                    edl.WriteLine();
                    int clipNumber = 1;
                    foreach (ClipBase clip in this.CurrentDocumentViewModel.Model.Document.Clips)
                    {
                        string clipTitle = this.GetClipExportName(clip);
                        edl.WriteLine(string.Format("{0:0000} Reel01 A12V   C        {1} {2} {1} {2}", clipNumber++, clip.Start.Value.ToString("00:00:00;00"), clip.End.Value.ToString("00:00:00;00")));
                        edl.WriteLine("*CLIP: " + clipTitle);
                        edl.WriteLine("*OBRATIA_METADATA: BEGIN");

                        if (clip.Tape != null)
                        {
                            edl.WriteLine("*OBRATIA_METADATA: TAPENAME    " + clip.Tape);
                        }
                        edl.WriteLine("*OBRATIA_METADATA: DESCRIPTION ");
                        edl.WriteLine("*OBRATIA_METADATA: SCENE       ");
                        edl.WriteLine("*OBRATIA_METADATA: TAKE        ");
                        edl.WriteLine("*OBRATIA_METADATA: NOTES       ");

                        if (this.CurrentDocumentViewModel.Model.Document.Service != null)
                        {
                            edl.WriteLine("*OBRATIA_METADATA: PIPELINE    " + this.CurrentDocumentViewModel.Model.Document.Service.Name);
                        }

                        edl.WriteLine("*OBRATIA_METADATA: END");
                        edl.WriteLine();
                    }

                    edl.Close();
                }
            }
        }

        private void ExportFinalCutProXML()
        {
            if (this.CurrentDocumentViewModel != null)
            {
                var clips = this.CurrentDocumentViewModel.Model.Document.Clips.Select(c => this.ClipToFinalCutProXML(c));
                var doc = new XDocument(new XDocumentType("xmeml", null, null, null), new XElement("xmeml", new object[] { 
                    new XAttribute("version", "1"), 
                    new XElement("importoptions", new object[] { 
                        new XElement("createnewproject", "FALSE"), 
                        new XElement("defsequencepresetname", "DV NTSC 48 kHz"), 
                        new XElement("displaynonfatalerrors", "FALSE"), 
                        new XElement("filterreconnectmediafiles", "TRUE"), 
                        new XElement("filterincludemarkers", "TRUE"), 
                        new XElement("filterincludeeffects", "TRUE"), 
                        new XElement("filterincludesequencesettings", "TRUE") 
                        }), 
                    clips 
                    }));

                SaveFileDialog fileSaveDialog = new SaveFileDialog();
                fileSaveDialog.AddExtension = true;
                fileSaveDialog.DefaultExt = "xml";
                fileSaveDialog.Filter = "Final Cut Pro XML File (*.xml)|*.xml";
                if (fileSaveDialog.ShowDialog() == true)
                {
                    doc.Save(fileSaveDialog.FileName);
                }
            }
        }

        private string GetClipExportName(ClipBase c)
        {
            string clipTitle = Path.GetFileNameWithoutExtension(c.Path);
            if (string.IsNullOrEmpty(clipTitle))
            {
                if (c.TokenizedTitle != null)
                {
                    clipTitle = c.TokenizedTitle.FlattenTokens();
                }
                else if (!string.IsNullOrEmpty(c.Title))
                {
                    clipTitle = c.Title;
                }
                else
                {
                    clipTitle = "A Clip";
                }
            }

            return clipTitle;
        }

        /// <summary>
        /// IMPORTANT - ClipBase time code is actually storing drop frame in Lifted clip information... be-careful as future modificataions occur here
        /// </summary>
        /// <param name="c">The clip to convert.</param>
        /// <returns>XElement representing Final Cut Pro video clip</returns>
        private XElement ClipToFinalCutProXML(ClipBase c)
        {
            string container = this.CurrentDocumentViewModel.Model.Container.Path;
            string name = GetClipExportName(c);
            string file = name + "." + this.CurrentDocumentViewModel.Model.Container.Extension;
            return new XElement("clip", new object[] { 
			    new XElement("name", name), 
			    new XElement("rate", new object[] { 
				    new XElement("ntsc", !(Math.Floor(c.Start.Value.FrameRate) == Math.Ceiling(c.Start.Value.FrameRate))), 
				    new XElement("timebase", c.Start.Value.Modulus) 
			    }), 
			    new XElement("duration", (c.End.Value - c.Start.Value).TotalFrames), 
			    new XElement("file", new object[] { 
				    new XElement("pathurl", new Uri(string.IsNullOrEmpty(c.Path) ? container + "/" + file : c.Path).AbsoluteUri), 
				    new XElement("media", new object[] { 
					    new XElement("video", null), 
					    new XElement("audio", new XElement("trackcount", this.CurrentDocumentViewModel.Model.Document.Audio.Channels)) 
				    }), 
				    new XElement("timecode", new object[] { 
					    new XElement("string", c.Start.Value), 
					    new XElement("source", "source"), 
					    new XElement("reel", null) 
				    }) 
			    }), 
			    new XElement("logginginfo", new object[] { 
				    new XElement("description", null), 
				    new XElement("scene", null), 
				    new XElement("shottake", null), 
				    new XElement("lognote", null) 
			    }), 
			    new XElement("timecode", new object[] { 
				    new XElement("string", c.Start.Value), 
				    new XElement("source", "source"), 
				    new XElement("rate", new object[] { 
					    new XElement("ntsc", !(Math.Floor(c.Start.Value.FrameRate) == Math.Ceiling(c.Start.Value.FrameRate))), 
					    new XElement("timebase", c.Start.Value.Modulus) 
				    }), 
				    new XElement("reel", null) 
			    }), 
			    new XElement("media", 
				    new XElement("video", 
					    new XElement("media", 
						    new XElement("track", 
							    new XElement("clipitem", new object[] { 
								    new XElement("name", Path.GetFileNameWithoutExtension(c.Path)), 
								    new XElement("duration", (c.End.Value - c.Start.Value).TotalFrames), 
								    new XElement("rate", new object[] { 
									    new XElement("ntsc", !(Math.Floor(c.Start.Value.FrameRate) == Math.Ceiling(c.Start.Value.FrameRate))), 
									    new XElement("timebase", c.Start.Value.Modulus) 
								    }), 
								    new XElement("anamorphic", null), 
								    new XElement("masterclipid", null), 
								    new XElement("file", 
									    new XElement("pathurl", new Uri(string.IsNullOrEmpty(c.Path) ? container + "/" + file : c.Path).AbsoluteUri)), 
								    new XElement("sourcetrack", 
									    new XElement("mediatype", "video"))})))))});
        }

        /// <summary>
        /// Saves the current document as a template.
        /// </summary>
        private void SaveSettingsAsTemplate()
        {
            if (this.CurrentDocumentViewModel != null)
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string templatePath = Path.Combine(appData, "Obratia\\template.pipeline");
                string documentContent = this.CurrentDocumentViewModel.Model.Document.Serialize();
                
                // template will be written everywhere in the Document XML element except Start, End, and ControlMode
                var doc = XElement.Parse(documentContent);
                var docNs = doc.Name.Namespace;
                var element = new XElement(docNs + "Template");
                element.Add(doc.Element(docNs + "Service")); // no localization
                element.Add(doc.Element(docNs + "Video"));
                element.Add(doc.Element(docNs + "Audio"));
                element.Add(doc.Element(docNs + "Container"));
                element.Add(doc.Element(docNs + "TimeBase"));
                element.Add(doc.Element(docNs + "HandleLength"));
                element.Add(doc.Element(docNs + "Publish"));
                element.Add(doc.Element(docNs + "ManualTrigger_Duration"));

                string pathOnly = Path.GetDirectoryName(templatePath);
                if (!Directory.Exists(pathOnly))
                {
                    Directory.CreateDirectory(pathOnly);
                }

                element.Save(templatePath);
            }
        }

        /// <summary>
        /// Clears any template information that is available.
        /// </summary>
        private void ClearTemplate()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string templatePath = Path.Combine(appData, "Obratia\\template.pipeline");

            try
            {
                File.Delete(templatePath);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Determines whether there is anything in the template to clear.
        /// </summary>
        /// <returns>Whether the template can be cleared.</returns>
        private bool CanClearTemplate()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string templatePath = System.IO.Path.Combine(appData, "Obratia\\template.pipeline");
            return File.Exists(templatePath);
        }

        /// <summary>
        /// Handles the request about window event.
        /// </summary>
        private void OnRequestAbout()
        {
            View.AboutDialog aboutDialog = new View.AboutDialog();
            aboutDialog.Owner = Application.Current.MainWindow;
            aboutDialog.DataContext = new AboutViewModel();

            aboutDialog.ShowDialog();
        }

        /// <summary>
        /// Handles the gather support info event.
        /// </summary>
        private void OnGatherSupportInfo()
        {
            View.SupportInfoWindow supportInfoWindow = new View.SupportInfoWindow();
            supportInfoWindow.Owner = Application.Current.MainWindow;
            SupportInfoViewModel supportInfoViewModel = new SupportInfoViewModel(this.Model);
            supportInfoWindow.DataContext = supportInfoViewModel;

            supportInfoWindow.ShowDialog();
            supportInfoViewModel.Dispose();
        }

        /// <summary>
        /// Handles the request user guide event.
        /// </summary>
        private void OnShowUserGuide()
        {
            Process.Start(Properties.Settings.Default.UserGuideUrl);
        }

        /// <summary>
        /// Handles the request to activate the pipeline.
        /// </summary>
        /// <param name="param">Should be a bool? indicating if to play or not.</param>
        private void OnActivatePipeline(object param)
        {
            bool? isPlaying = param as bool?;
            if (isPlaying == null)
            {
                return;
            }

            if (this.CurrentDocumentViewModel != null)
            {
                this.CurrentDocumentViewModel.Activated = isPlaying.Value;
            }
        }

        /// <summary>
        /// Helper method that displays the save file dialog.
        /// </summary>
        /// <returns>The file to save to.</returns>
        private string ShowSaveFileDialog()
        {
            SaveFileDialog fileSaveDialog = new SaveFileDialog();
            fileSaveDialog.AddExtension = true;
            string filePathToSave = string.Empty;

            if (this.CurrentDocumentViewModel != null)
            {
                if (this.CurrentDocumentViewModel is ScheduleDocumentViewModel)
                {
                    fileSaveDialog.DefaultExt = "pipelineschedule";
                    fileSaveDialog.Filter = "Pipeline Schedule file (*.pipelineschedule)|*.pipelineschedule";
                }

                if (this.CurrentDocumentViewModel is TriggerDocumentViewModel)
                {
                    fileSaveDialog.DefaultExt = "pipelinetrigger";
                    fileSaveDialog.Filter = "Pipeline Trigger file (*.pipelinetrigger)|*.pipelinetrigger";
                }

                if (this.CurrentDocumentViewModel is LogDocumentViewModel)
                {
                    fileSaveDialog.DefaultExt = "pipelinelog";
                    fileSaveDialog.Filter = "Pipeline Log file (*.pipelinelog)|*.pipelinelog";
                }

                if (this.CurrentDocumentViewModel is PrintDocumentViewModel)
                {
                    fileSaveDialog.DefaultExt = "pipelineprint";
                    fileSaveDialog.Filter = "Pipeline Print file (*.pipelineprint)|*.pipelineprint";
                }

                if (this.CurrentDocumentViewModel is ControlledPlayoutDocumentViewModel)
                {
                    fileSaveDialog.DefaultExt = "pipelinecontrolledplayout";
                    fileSaveDialog.Filter = "Pipeline Controlled Playout file (*.pipelinecontrolledplayout)|*.pipelinecontrolledplayout";
                }

                if (this.CurrentDocumentViewModel is TestSetDocumentViewModel)
                {
                    fileSaveDialog.DefaultExt = "pipelinetestset";
                    fileSaveDialog.Filter = "Pipeline Test Set file (*.pipelinetestset)|*.pipelinetestset";
                }

                bool? showDialog = fileSaveDialog.ShowDialog();
                if (showDialog.HasValue && showDialog.Value)
                {
                    filePathToSave = fileSaveDialog.FileName;
                }
            }

            return filePathToSave;
        }
        
        /// <summary>
        /// Handles the request to preview the pipeline.
        /// </summary>
        private void OnTogglePreviewPipeline()
        {
            if (this.CurrentDocumentViewModel == null)
            {
                return;
            }

            if (!this.CurrentDocumentViewModel.IsPreviewing)
            {
                // we play the pipeline and enable audio and video
                if (!this.CurrentDocumentViewModel.Model.Document.EnableVideoPreview && !this.CurrentDocumentViewModel.Model.Document.EnableAudioPreview)
                {
                    this.CurrentDocumentViewModel.Model.Document.EnableVideoPreview = true;
                    this.CurrentDocumentViewModel.Model.Document.EnableAudioPreview = true;
                }

                if (!this.CurrentDocumentViewModel.Model.PreviewRequested)
                {
                    this.CurrentDocumentViewModel.Model.Preview();
                }
            }
            else
            {
                if (this.CurrentDocumentViewModel.Model.EngineState == Soa.Pipeline.EngineState.Active)
                {
                    this.CurrentDocumentViewModel.Model.Document.EnableVideoPreview = false;
                    this.CurrentDocumentViewModel.Model.Document.EnableAudioPreview = false;
                    return;
                }

                if (this.CurrentDocumentViewModel.Model.EngineState == Soa.Pipeline.EngineState.Setup || this.CurrentDocumentViewModel.Model.EngineState == Soa.Pipeline.EngineState.Connected)
                {
                    this.CurrentDocumentViewModel.Model.StopEngine();
                }
                else
                {
                    // the engine must be playing back a file
                    this.CurrentDocumentViewModel.Model.StopPlayback();
                }
            }
        }

        /// <summary>
        /// Helper method that saves the current document view model.
        /// </summary>
        /// <param name="filePathToSave">The file path to save to.</param>
        private void SaveDocument(string filePathToSave)
        {
            this.SaveDocument(filePathToSave, this.CurrentDocumentViewModel);
        }

        /// <summary>
        /// Helper method that saves the document view model.
        /// </summary>
        /// <param name="filePathToSave">The file path to save to.</param>
        /// <param name="docViewModel">The document view model to save to.</param>
        private void SaveDocument(string filePathToSave, DocumentViewModel docViewModel)
        {
            if (!string.IsNullOrEmpty(filePathToSave))
            {
                Trace.WriteLineIf(PipelineControl.TraceVerbose, string.Format("Saving document to: {0}", filePathToSave));
                this.SerializeDocument(filePathToSave, docViewModel);
                this.mruList.Add(filePathToSave);
            }
        }

        /// <summary>
        /// Helper method that serializes to an xml file.
        /// </summary>
        /// <param name="filepath">The input xml file.</param>
        /// <param name="docViewModel">The document view model to save.</param>
        private void SerializeDocument(string filepath, DocumentViewModel docViewModel)
        {
            Application.Current.MainWindow.Dispatcher.Invoke(new ThreadStart(() =>
            {
                this.FireRequestUIUpdate();
            }), DispatcherPriority.Normal);

            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.OmitXmlDeclaration = false;
                settings.Encoding = Encoding.UTF8;
                settings.CloseOutput = true;
                using (XmlWriter xmlWriter = XmlWriter.Create(filepath, settings))
                {
                    if (docViewModel != null)
                    {
                        // Update path to new location and then when saved set IsDirty to false... So it doesn't double save because the app
                        // was closed and the dirty model thought it needed to be save too.
                        docViewModel.Model.Path = filepath;
                        docViewModel.Model.Document.Serialize(xmlWriter);
                        docViewModel.Model.IsDirty = false;
                    }
                    
                    xmlWriter.Close();
                }
            }
            catch (Exception e)
            {
                if (docViewModel != null)
                {
                    docViewModel.Model.FireErrorOccurred(e);
                }
            }
        }

        /// <summary>
        /// Displays the applicaiton options dialog.
        /// </summary>
        private void OnDisplayOptionsDialog()
        {
            var vm = new ApplicationOptionsViewModel(MainModel.OptionsModel, this.model.UpdateChecker);

            new View.OptionsDialog
                {
                    DataContext = vm,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.ShowDialog();
            
            // Determine what we'll do about a service in progress
            if ( host != null && (host.BaseAddresses[0].Port != MainModel.OptionsModel.WebServicePort || MainModel.OptionsModel.WebServiceEnabled == false) )
            {
                this.StopService();
            }
            if ( host == null && MainModel.OptionsModel.WebServiceEnabled == true ) 
            {
                this.StartService();
            }
        }

        private void OnDisplayVideoWallWindow(string filePath)
        {
            if (this.OnCanDisplayVideoWallWindow())
            {   
                this.videoWallViewModel = new VideoWallViewModel(this);

                if (!string.IsNullOrEmpty(filePath))
                {
                    this.videoWallViewModel.OpenCommand.Execute(filePath);
                } 

                var temp = new View.VideoWallWindow()
                    {
                        DataContext = videoWallViewModel,
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    };
                    

                temp.Show();
            }
        }

        private bool OnCanDisplayVideoWallWindow()
        {
            return this.videoWallViewModel == null;

        }
        /// <summary>
        /// Displays the key editor window.
        /// </summary>
        private void OnDisplayLabelEditor()
        {
            if (this.OnCanDisplayLabelEditor())
            {
                this.labelEditorViewModel = new LabelEditorViewModel(this);
                this.labelEditorViewModel.PropertyChanged += new PropertyChangedEventHandler(this.labelEditorViewModel_PropertyChanged);

                new View.LabelEditorWindow()
                    {
                        DataContext = this.labelEditorViewModel,
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen
                    }.Show();
            }
        }

        /// <summary>
        /// Refreshes the name/path (label) cache for the pipeline documents when the label files change.
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">notification trigger</param>
        private void labelEditorViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "LabelFiles") 
            { 
                var documentCollection = this.documents.SourceCollection as ObservableCollection<DocumentViewModel>;
                foreach (DocumentViewModel document in documentCollection)
                {
                    document.Model.OnPropertyChanged(new PropertyChangedEventArgs("LabelFiles"));
                }
            }
        }

        /// <summary>
        /// Determines whether the label editor can be displayed.
        /// </summary>
        /// <returns>Whether the label editor can be dispalyed</returns>
        private bool OnCanDisplayLabelEditor()
        {
            return this.labelEditorViewModel == null;
        }
        #endregion command methods

        /// <summary>
        /// Invoked once the check for update is completed.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="args">Event args, and args specific containing the check for update info.</param>
        private void OnCheckForUpdateCompleted(object sender, UpdateCheckCompletedEventArgs args)
        {
            this.model.UpdateChecker.UpdateCheckCompleted -= this.OnCheckForUpdateCompleted;
            Properties.Settings.Default.LastUpdateCheck = args.Result.CheckDate;

            // display the result when the check failed or a newer version is available
            if (args.Result.Error != null || args.Result.CurrentVersion < args.Result.LatestVersion)
            {
                var vm = new UpdateCheckResultsViewModel(args.Result);
                Controls.MessageBox.Show(Application.Current.MainWindow, vm.Message, vm.Caption);
            }
        }

        /// <summary>
        /// Checks the update cheer to determine if we should check for update, and if so it performs the check asynchronously.
        /// </summary>
        private void CheckForUpdate()
        {
            var options = Properties.Settings.Default.UpdateCheckInterval;
            if (options != UpdateCheckInterval.Never)
            {
                int intervalSeconds = (int)options;
                double lastCheckSeconds = DateTime.Now.Subtract(Properties.Settings.Default.LastUpdateCheck).TotalSeconds;

                if (lastCheckSeconds >= intervalSeconds)
                {
                    model.UpdateChecker.UpdateCheckCompleted += this.OnCheckForUpdateCompleted;
                    model.UpdateChecker.AsyncCheckForUpdate();
                }
            }
        }

        /// <summary>
        /// Handles the event for a document tab needing to be moved to a new position.
        /// </summary>
        /// <param name="args">The input event args.</param>
        private void OnMoveDocumentCommand(Decorators.MoveItemEventArgs args)
        {
            if (this.OnCanMoveDocument(args))
            {
                var documentCollection = this.documents.SourceCollection as ObservableCollection<DocumentViewModel>;
                DocumentViewModel newItem = args.Item as DocumentViewModel;
                DocumentViewModel neighbor = args.Neighbor as DocumentViewModel;
                int oldIndex = documentCollection.IndexOf(newItem);
                int newIndex = documentCollection.IndexOf(neighbor);
                int dragIndex = newIndex;

                // Adjust for offset created by removing the dragged item from it's previous position.
                if (args.Position == Adorners.SlotPosition.Before)
                {
                    if (newIndex > oldIndex)
                    {
                        --dragIndex;
                    }
                }
                else
                {
                    if (newIndex < oldIndex)
                    {
                        ++dragIndex;
                    }
                }

                if (dragIndex >= documentCollection.Count)
                {
                    dragIndex = documentCollection.Count - 1;
                }

                if (dragIndex < 0)
                {
                    dragIndex = 0;
                }

                documentCollection.Move(oldIndex, dragIndex);
                this.documents.MoveCurrentTo(newItem);
            }
        }

        /// <summary>
        /// Determimes if the document tab can be moved to a new postiion.
        /// </summary>
        /// <param name="args">The input event args.</param>
        /// <returns>Whether the document can be moved to a postion based on the input args.</returns>
        private bool OnCanMoveDocument(Decorators.MoveItemEventArgs args)
        {
            bool result = false;

            if (args != null)
            {
                result = args.Item is DocumentViewModel;
                result = result && args.Neighbor != null; 
                if (args.Neighbor != null)
                {
                    result = result && (args.Neighbor is DocumentViewModel);
                }

                result = result && this.documents.Contains(args.Item);
            }

            return result;
        }

        /// <summary>
        /// Stop the web services.
        /// </summary>
        public void StopService()
        {
            if (host != null)
            {
                host.Close();
                host = null;
            }
        }

        /// <summary>
        /// Starts web services.
        /// </summary>
        public void StartService()
        {
            if (!MainModel.OptionsModel.WebServiceEnabled)
            {
                Trace.WriteLineIf(Soa.Namespace.TraceVerbose, "Master web service is disabled", "StartService");
                return;
            }
            try
            {
                UriBuilder baseAddress = new UriBuilder("http", Environment.MachineName, (int)MainModel.OptionsModel.WebServicePort);
                host = new WebServiceHost(this, new Uri[] { baseAddress.Uri });
                host.AddServiceEndpoint(typeof(IDefaultService), new WebHttpBinding(), "");
                host.AddServiceEndpoint(typeof(IDefaultService), new WebHttpBinding(), "Help");
                host.AddServiceEndpoint(typeof(IMasterService), new WebHttpBinding(), "Master");

                host.Open();
                Trace.WriteLineIf(Soa.Namespace.TraceVerbose, string.Format("web service started on port: {0}", MainModel.OptionsModel.WebServicePort), "WebServiceTrigger.StartService");
            }
            catch (Exception)
            {
                // A host that failed to open is faulted; it is dropped so a later start makes a new one.
                if (host != null)
                {
                    host.Abort();
                    host = null;
                }
                Trace.WriteLineIf(Soa.Namespace.TraceVerbose, "Could not start web service", "WebServiceTrigger.StartService");
            }
        }

        /// <summary>
        /// Called to add a new training document
        /// </summary>
        /// <param name="path">The path for the document to be added.</param>
        /// <returns>XML status message showing whether it was added successfully or not</returns>
        public Message Add(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return GetStatus(HttpStatusCode.BadRequest, "A document path must be provided.");
            }

            try
            {
                DocumentModel model = this.DeserializeDocument(path, false);
                DocumentViewModel viewModel = this.documents.SourceCollection.OfType<DocumentViewModel>().Where(d => d.Model == model).FirstOrDefault();
                return Status(viewModel.Identifier.ToString());
            }
            catch (Exception ex)
            {
                return GetStatus(HttpStatusCode.BadRequest, ex.Message);
            }

        }

        /// <summary>
        /// Called to remove a training document
        /// </summary>
        /// <param name="uuid">Unique identifier for the document to be removed</param>
        /// <returns>XML status message showing whether it was removed or not</returns>
        public Message Remove(string uuid)
        {
            Guid identifier = Guid.Empty;
            if (uuid != null)
            {
                identifier = new Guid(uuid);
            }

            DocumentViewModel document = this.documents.SourceCollection.OfType<DocumentViewModel>().Where(d => d.Identifier == identifier).FirstOrDefault();
            if (document != null)
            {
                document.Close();
            }

            return this.Status(uuid);
        }

        /// <summary>
        /// Called to activate a training document
        /// </summary>
        /// <param name="uuid">Unique identifier for the document to be activated</param>
        /// <returns>XML status message showing whether it was activated or not</returns>
        public Message Activate(string uuid)
        {
            Guid identifier = Guid.Empty;
            if (uuid != null)
            {
                identifier = new Guid(uuid);
            }

            DocumentViewModel document = this.documents.SourceCollection.OfType<DocumentViewModel>().Where(d => d.Identifier == identifier).FirstOrDefault();
            if (document != null)
            {
                document.Activate();
            }

            return this.Status(uuid);
        }

        /// <summary>
        /// Called to deactivate a training document
        /// </summary>
        /// <param name="uuid">Unique identifier for the document to be deactivated</param>
        /// <returns>XML status message showing whether it was deactivated or not</returns>
        public Message Deactivate(string uuid)
        {
            Guid identifier = Guid.Empty;
            if (uuid != null)
            {
                identifier = new Guid(uuid);
            }

            DocumentViewModel document = this.documents.SourceCollection.OfType<DocumentViewModel>().Where(d => d.Identifier == identifier).FirstOrDefault();
            if (document != null)
            {
                document.Deactivate();
            }

            return Status(uuid);
        }

        /// <summary>
        /// Builds a message containing the http status code and description.
        /// </summary>
        /// <param name="statusCode">The 3 digit http status code.</param>
        /// <param name="statusDescription">A short description of the code.</param>
        /// <returns>Services responds with the XML message if the document exists and the GUID if they do not exists using a Http response object</returns>
        private Message GetStatus(HttpStatusCode statusCode, string statusDescription)
        {
            HttpResponseMessageProperty property = new HttpResponseMessageProperty();
            property.StatusCode = statusCode;
            property.StatusDescription = statusDescription;
            property.Headers.Add("Error", statusDescription);
            Message msg = GetResponseMessage(property);

            return msg;
        }

        /// <summary>
        /// Gets the status of a training document if it is available in the pipeline. 
        /// </summary>
        /// <param name="uuid">Unique ID for the training document.</param>
        /// <returns>Services responds with the XML message if the document exists and the GUID if they do not exists using a Http response object</returns>
        public Message Status(string uuid)
        {
            Guid identifier = Guid.Empty;
            HttpResponseMessageProperty property = new HttpResponseMessageProperty();
            if (uuid != null)
            {
                identifier = new Guid(uuid);
            }

            if (identifier == Guid.Empty)
            {
                // with no aguments we return a full list of GUID's
                foreach (DocumentViewModel viewModel in this.documents)
                {
                    property.Headers.Add("UUID", viewModel.Identifier.ToString());
                }
            }
            else
            {
                DocumentViewModel document = this.documents.SourceCollection.OfType<DocumentViewModel>().Where(d => d.Identifier == identifier).FirstOrDefault();
                if (document == null)
                {
                    property.StatusCode = HttpStatusCode.NotFound;
                    property.StatusDescription = "Not Found";
                }
                else
                {
                    property.Headers.Add("UUID", document.Identifier.ToString());

                    string state = string.Empty;
                    if (document.Activated == true)
                    {
                        state = "Active";
                    }
                    else if (document.Model.EngineOperation == Soa.Pipeline.EngineOperation.None)
                    {
                        state = "Not active";
                    }
                    else
                    {
                        state = "Activating";
                    }

                    property.Headers.Add("State", state);
                    if (document is ScheduleDocumentViewModel)
                    {
                        property.Headers.Add("Type", "SCH");
                    }
                    else if (document is TriggerDocumentViewModel)
                    {
                        property.Headers.Add("Type", "TRG");
                    }
                    else if (document is LogDocumentViewModel)
                    {
                        property.Headers.Add("Type", "LNC");
                    }
                    else if (document is PrintDocumentViewModel)
                    {
                        property.Headers.Add("Type", "PTT");
                    }
                    else if (document is ControlledPlayoutDocumentViewModel)
                    {
                        property.Headers.Add("Type", "CPO");
                    }


                    property.Headers.Add("Pipeline", document.Model.Presentation.Host);

                    if (document.ErrorToDisplay != null)
                    {
                        property.Headers.Add("Error", document.ErrorToDisplay.Error.Message);
                    }
                }
            }

            return GetResponseMessage(property);
        }

        private Message GetResponseMessage(HttpResponseMessageProperty property)
        {
            XElement element = new XElement("Response", property.Headers.AllKeys.Select(w => property.Headers.GetValues(w).Select(value => new XElement(w, value))));
            Message msg = Message.CreateMessage(MessageVersion.None, string.Empty, element);
            try
            {
                msg.Properties.Add(HttpResponseMessageProperty.Name, property);
            }
            catch (Exception)
            {
            }

            return msg;
        }

        /// <summary>
        /// Tells Silve Lignht to allow cross domain using a Client-Access-Policy.xml.
        /// </summary>
        /// <returns>Message containing the policy information.</returns>
        public Message ClientAccessPolicy()
        {
            Trace.WriteLineIf(Soa.Namespace.TraceVerbose, "invoked", "WebServiceTrigger.ClientAccessPolicy");
            XmlReader reader = XmlReader.Create(new StringReader(@"<?xml version='1.0' encoding='utf-8'?>
<access-policy>
 <cross-domain-access>
  <policy>
      <allow-from http-request-headers='*'>
                <domain uri='http://*' />
                <domain uri='https://*' />
      </allow-from>
   <grant-to>
    <resource path='/' include-subpaths='true'/>
   </grant-to>
  </policy>
 </cross-domain-access>
</access-policy>"));
            return Message.CreateMessage(MessageVersion.None, "", reader);
        }

        /// <summary>
        /// Called fromt the web page to load the help web page.
        /// </summary>
        /// <returns>Html stream containing the web page.</returns>
        public Stream Documentation()
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = "text/html";
            return new MemoryStream(Encoding.UTF8.GetBytes(Properties.Resources.Master));
        }

        /// <summary>
        /// IDisposable.Dispose implementation
        /// </summary>
        public void Dispose()
        {
            this.documents.Dispose();
            model.UpdateChecker.UpdateCheckCompleted -= this.OnCheckForUpdateCompleted;
            GC.SuppressFinalize(this);
        }
    }

}
