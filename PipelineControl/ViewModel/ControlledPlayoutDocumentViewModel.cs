using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Pipeline;
using Obratia.Soa.Application.Controls;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Application.Pipeline.Model;
using System.Linq;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class ControlledPlayoutDocumentViewModel : DocumentViewModel<ControlledPlayoutDocumentModel>, IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Play command bound to the user interface
        /// </summary>
        private ICommand playCommand;

        /// <summary>
        /// Stop command bound to the user interface
        /// </summary>
        private ICommand stopCommand;

        /// <summary>
        /// Jog command bound to the user interface
        /// </summary>
        private ICommand jogCommand;

        /// <summary>
        /// Shuttle command bound to the user interface
        /// </summary>
        private ICommand shuttleCommand;

        /// <summary>
        /// Rewind command bound to the user interface
        /// </summary>
        private ICommand rewindCommand;

        /// <summary>
        /// Fast Forward command bound to the user interface
        /// </summary>
        private ICommand fastForwardCommand;

        /// <summary>
        /// Indicates whether or not the view model is in Jog mode or Shuttle mode. Jog mode 
        /// is displayed by default
        /// </summary>
        JogMode jogMode;

        #endregion

        #region Initialization

        /// <summary>
        /// Instantiates a new instance of a ControlledPlayoutDocumentViewModel
        /// </summary>
        /// <param name="model">The controlled playout model that this view model wraps</param>
        public ControlledPlayoutDocumentViewModel(ControlledPlayoutDocumentModel model)
            : base(model, new ControlledPlayoutClipsViewModel(model))
        {
            // opts is not used further in this constructor.
            var opts = MainModel.OptionsModel;

            // Subscribes to its own notifications. Dispose removes this subscription.
            this.PropertyChanged += OnBaseViewModelPropertyChanged;
        }

        #endregion

        #region Controlled Playout Options

        /// <summary>
        /// Indicates whether or not the manual control station is enabled
        /// </summary>
        public bool ManualEnabled
        {
            get
            {
                return Model.Document.ManualEnabled;
            }
            set
            {
                Model.Document.ManualEnabled = value;
            }
        }

        /// <summary>
        /// Returns the port value for the web service control station
        /// </summary>
        public string WebServicePort
        {
            get
            {
                return Model.Document.WebServicePort.ToString();
            }
            set
            {
                // UInt16.Parse throws on non-numeric text, on values outside 0 to 65535, and on
                // null.
                Model.Document.WebServicePort = UInt16.Parse(value);
            }
        }

        /// <summary>
        /// Indicates whether or not the web service control station is enabled
        /// </summary>
        public bool WebServiceEnabled
        {
            get
            {
                return Model.Document.WebServiceEnabled;
            }
            set
            {
                Model.Document.WebServiceEnabled = value;
            }
        }

        /// <summary>
        /// Indicates whether or not the rs422 control station is enabled
        /// </summary>
        public bool RS422Enabled
        {
            get
            {
                return Model.Document.RS422Enabled;
            }
            set
            {
                Model.Document.RS422Enabled = value;
            }
        }

        #endregion

        #region Activation

        /// <summary>
        /// Required by DocumentViewModel.  Prepares the engine for playout and begins monitoring.
        /// </summary>
        public override void Activate()
        {
            // CanActivate may show a modal prompt before returning false.
            if (!CanActivate)
                return;

            // If the service is out of date then display the appropraite message
            var serviceName = Model.Document.Service != null ? Model.Document.Service.Name : string.Empty;
            var service = MainModel.PipelineServiceBrowser.Pipelines.FirstOrDefault(p => p.Name == serviceName);

            if (service != null)
            {
                var temp = service.Version.Split('.');
                // The major and minor version parts are compared in order, so any version up to
                // 2.5 (such as 2.5 and 1.9) is blocked but 3.0 and 2.6 are not. A non-numeric part makes
                // int.Parse throw here, outside the try block.
                if (temp.Length >= 2 && (int.Parse(temp[0]) < 2 || (int.Parse(temp[0]) == 2 && int.Parse(temp[1]) <= 5)))
                {
                    FireDisplayDialog(new UpdateFirmwareMessageBoxInfo());
                    return;
                }
            }

            //
            // Configure control stations
            //
            ControlledPlayoutEngine engine = Model.PlayoutEngine as ControlledPlayoutEngine;

            // Stations are rebuilt from the document's current flags on every activation, so
            // options edited while deactivated take effect on the next activation.
            engine.ControlStations.Clear();

            if (Model.Document.ManualEnabled)
            {
                engine.ControlStations.Add(new ManualControlStation(engine));
            }

            if (Model.Document.WebServiceEnabled)
            {
                engine.ControlStations.Add(new WebServiceControlStation(engine, Model.Document.WebServicePort));
            }

            if (Model.Document.RS422Enabled)
            {
                engine.ControlStations.Add(new RS422ControlStation(engine));
            }

            // RS422 control and local deck control are treated as mutually exclusive.
            Model.RS422IsConnected = Model.Document.RS422Enabled;
            Model.DeckIsLocal = !Model.Document.RS422Enabled;

            // Must be captured before Stop runs below, because Deactivate relies on it to restore
            // preview.
            wasPreviewingWhenActivated = Model.EngineOperation == EngineOperation.Preview &&
                                         Model.EngineState != EngineState.Idle;

            
            try
            {
                // The engine is stopped before being re-initialised. Initialising, adding clips
                // and starting playout must happen in this order.
                if (Model.EngineState != EngineState.Idle)
                {
                    Model.Stop();
                }
                Model.InitializeEngine();
                Model.AddClips();
                // The engine reads from the first clip the play list gives it.
                ((ControlledPlayoutClipsViewModel)clipsViewModel).QueueFirstClips();
                engine.StartPlayout();
            }
            catch (Exception ex)
            {
                // Failures are reported through the model's error event, which turns the document
                // tab red. Failures are not rethrown.
                Trace.WriteLineIf(PipelineControl.TraceError, string.Format("ControlledPlayoutDocumentViewModel: Activate Error: {0}", ex.Message));
                Model.FireErrorOccurred(ex);
            }

            OnPropertyChanged("ControlsEnabled");
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the BaseViewModel.PropertyChanged event
        /// </summary>
        /// <param name="sender">The document view model raising the event</param>
        /// <param name="e">The property changed event args</param>
        void OnBaseViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //
            // If the Activated property has changed we need to make sure that the commands are re-evaluated
            //
            if (e.PropertyName == "Activated")
            {
                // RelayCommand CanExecute results change with the engine state, so the buttons are
                // asked to re-query.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        #endregion 

        #region Command Interface

        /// <summary>
        /// Gets the Play command of the view model
        /// </summary>
        public ICommand PlayCommand
        {
            get
            {
                if (playCommand == null)
                {
                    playCommand = new RelayCommand(
                        param => OnPlayCommand(),
                        param => OnCanControlCommand());
                }
                return playCommand;
            }
        }

        /// <summary>
        /// Gets the Stop command of the view model
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                if (stopCommand == null)
                {
                    stopCommand = new RelayCommand(
                        param => this.OnStopCommand(),
                        param => this.OnCanControlCommand());
                }
                return stopCommand;
            }
        }

        /// <summary>
        /// Gets the Jog command of the view model
        /// </summary>
        public ICommand JogCommand
        {
            get
            {
                if (jogCommand == null)
                {
                    jogCommand = new RelayCommand(
                        param => this.OnJogCommand(param as RotatedEventArgs),
                        param => this.OnCanControlCommand());
                }
                return jogCommand;
            }
        }

        /// <summary>
        /// Gets the Shuttle command of the view model
        /// </summary>
        public ICommand ShuttleCommand
        {
            get
            {
                if (shuttleCommand == null)
                {
                    shuttleCommand = new RelayCommand(
                        param => this.OnShuttleCommand(param as ShuttleEventArgs),
                        param => this.OnCanControlCommand());
                }
                return shuttleCommand;
            }
        }

        /// <summary>
        /// Gets the Rewind command of the view model
        /// </summary>
        public ICommand RewindCommand
        {
            get
            {
                if (rewindCommand == null)
                {
                    rewindCommand = new RelayCommand(
                        param => this.OnRewindCommand(),
                        param => this.OnCanControlCommand());
                }
                return rewindCommand;
            }
        }

        /// <summary>
        /// Gets the Fast Forward command of the view model
        /// </summary>
        public ICommand FastForwardCommand
        {
            get
            {
                if (fastForwardCommand == null)
                {
                    fastForwardCommand = new RelayCommand(
                        param => this.OnFastForwardCommand(),
                        param => this.OnCanControlCommand());
                }
                return fastForwardCommand;
            }
        }

        #endregion Command Interface

        #region Properties

        /// <summary>
        /// Indicates whether or not the view model is in Jog mode or Shuttle mode. Jog mode 
        /// is displayed by default
        /// </summary>
        public JogMode JogMode
        {
            get
            {
                return jogMode;
            }
            set
            {
                if (jogMode != value)
                {
                    jogMode = value;
                    OnPropertyChanged("JogMode");
                }
            }
        }

        /// <summary>
        /// Gets the manual control station in the ControlledPlayoutEngine, and returns null
        /// if the manual control station could not be found.
        /// </summary>
        ManualControlStation ManualControlStation
        {
            get
            {
                ControlledPlayoutEngine engine = Model.PlayoutEngine as ControlledPlayoutEngine;
                // Returns null when manual control is disabled, because Activate then adds no
                // ManualControlStation.
                return engine.ControlStations.Where(s => s is ManualControlStation).FirstOrDefault() as ManualControlStation;
            }
        }

        #endregion

        #region Command Handlers

        /// <summary>
        /// Handles the execution of the Play command
        /// </summary>
        void OnPlayCommand()
        {
            // Handlers re-check the guard because commands may be invoked directly without
            // CanExecute being consulted.
            if (!OnCanControlCommand())
                return;

            var manual = ManualControlStation;

            if (manual != null)
            {
                // Play maps to shuttle speed 1, stop to 0, and rewind and fast forward to -2 and
                // +2.
                manual.Shuttle(1);
            }
        }

        /// <summary>
        /// Handles the execution of the Stop command
        /// </summary>
        void OnStopCommand()
        {
            if (!OnCanControlCommand())
                return;

            var manual = ManualControlStation;

            if (manual != null)
            {
                manual.Shuttle(0);
            }
        }

        /// <summary>
        /// Handles the execution of the Jog command
        /// </summary>
        /// <param name="args">The RoatedEventArgs sent with the action request</param>
        void OnJogCommand(RotatedEventArgs args)
        {
            if (!OnCanControlCommand())
                return;

            var manual = ManualControlStation;

            if (manual != null)
            {
                // Anticlockwise rotation becomes a negative jog. For example, 15 degrees
                // anticlockwise gives Jog(-15).
                var spd = args.Direction == RotateDirection.Clockwise ? args.DegreesRotated : 0 - args.DegreesRotated;
                manual.Jog(spd);
            }
        }

        /// <summary>
        /// Handles the execution of the Shuttle command
        /// </summary>
        /// <param name="args">The ShuttleEventArgs sent with the action request</param>
        void OnShuttleCommand(ShuttleEventArgs args)
        {
            if (!OnCanControlCommand())
                return;

            var manual = ManualControlStation;

            if (manual != null)
            {
                // A parameter that is not a ShuttleEventArgs arrives as null and throws here.
                manual.Shuttle(args.ShuttleSpeed);
            }
        }

        /// <summary>
        /// Handles the execution of the Rewind command
        /// </summary>
        void OnRewindCommand()
        {
            if (!OnCanControlCommand())
                return;

            var manual = ManualControlStation;

            if (manual != null)
            {
                manual.Shuttle(-2);
            }
        }

        /// <summary>
        /// Handles the execution of the FastForward command
        /// </summary>
        void OnFastForwardCommand()
        {
            if (!OnCanControlCommand())
                return;

            var manual = ManualControlStation;

            if (manual != null)
            {
                manual.Shuttle(2);
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Returns true if the command methods can execute
        /// </summary>
        /// <returns></returns>
        private bool OnCanControlCommand()
        {
            // Commands can only execute if the engine is playing out and the manual control station is enabled
            return (Model.PlayoutEngine.State == EngineState.Active) && ManualEnabled;
        }
        #endregion 

        #region IDisposable

        /// <summary>
        /// Releases all managed and unmanaged resources
        /// </summary>
        public override void Dispose()
        {
            //
            // Release the managed resources
            //
            PropertyChanged -= OnBaseViewModelPropertyChanged;

            base.Dispose();

            // The base Dispose already calls this. Calling it again is harmless.
            GC.SuppressFinalize(this);
        }

        #endregion
    }


    /// <summary>
    /// Data required to fire a message box when the user tries to activate an out
    /// of date plugin.
    /// </summary>
    public class UpdateFirmwareMessageBoxInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UpdateFirmwareMessageBoxInfo()
        {
        }

        public string Message
        {
            get
            {
                return Resources.UpdateFirmwareMessage;
            }
        }

        public string Caption
        {
            get
            {
                return Resources.UpdateFirmwareCaption;
            }
        }
    }
}
