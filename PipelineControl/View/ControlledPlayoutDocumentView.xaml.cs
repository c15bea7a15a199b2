/*
 * Wires a controlled-playout document tab to its view model and to an MCS station that may be
 * plugged in at any time. The constructor binds the tab's switches, transport buttons and jog
 * wheel to view-model properties and commands, and forwards jog wheel events to the view model's
 * Jog, Shuttle and Stop commands. On load the view subscribes to the view model's PropertyChanged
 * and to the shared ConnectedMCSStation plug and unplug events, and takes whatever station is
 * already attached; on unload it reverses this. The ConnectedStation setter moves station handlers
 * from the old station to the new one, so station buttons drive the view model. Jog mode is
 * mirrored both ways between the station's IsJogging flag and the view model's JogMode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Controls;
using Obratia.Soa.Application.Pipeline.Devices;
using System;
using Obratia.Soa.Application.Pipeline.Model;
using System.Windows.Media.Imaging;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.Properties;
using System.ComponentModel;

namespace Obratia.Soa.Application.Pipeline.View
{
    public partial class ControlledPlayoutDocumentView : DocumentView
    {
        /// <summary>
        /// One frozen animation shared by every instance; it holds the status icon fully visible
        /// and then fades it to transparent over a four-second timeline.
        /// </summary>
        static readonly DoubleAnimationUsingKeyFrames opacityAnim;
        private MCSStation connectedStation;

        static ControlledPlayoutDocumentView()
        {
            opacityAnim = new DoubleAnimationUsingKeyFrames();
            opacityAnim.Duration = new Duration(TimeSpan.FromSeconds(4.0));
            // An acceleration ratio of 0.9 makes the animation clock speed up over most of the
            // duration, so the key times below are reached on an accelerating clock rather than at
            // their plain wall-clock seconds.
            opacityAnim.AccelerationRatio = 0.9;
            // The discrete frame at zero snaps opacity back to 1 even if a previous run left the
            // icon faded out.
            opacityAnim.KeyFrames.Add(new DiscreteDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.0))));
            opacityAnim.KeyFrames.Add(new DiscreteDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(2250))));
            opacityAnim.KeyFrames.Add(new LinearDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4.0))));
            // Freezing makes the instance unmodifiable, so the single static animation can be
            // shared by every view.
            opacityAnim.Freeze();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlledPlayoutDocumentView"/> class.
        /// </summary>
        public ControlledPlayoutDocumentView()
        {
            InitializeComponent();

            // These bindings name no Source, so they resolve against whatever DataContext the view
            // is given later; a path the DataContext lacks leaves the target unset rather than
            // throwing.
            this.Activated.SetBinding(LightSwitch.IsCheckedProperty, new Binding("Activated"));

            this.ControlledPlayoutClips.ContentTemplate = GetDataTemplate(typeof(ControlledPlayoutClipsView), typeof(ControlledPlayoutClipsViewModel));
            this.ControlledPlayoutClips.SetBinding(ContentControl.ContentProperty, new Binding("ClipsViewModel"));

			this.WebServicePort.SetBinding(TextBox.TextProperty, new Binding("WebServicePort"));

            this.WebServiceEnabled.SetBinding(CheckBox.IsCheckedProperty, new Binding("WebServiceEnabled"));

            this.RS422Enabled.SetBinding(CheckBox.IsCheckedProperty, new Binding("RS422Enabled"));

            this.ManualEnabled.SetBinding(CheckBox.IsCheckedProperty, new Binding("ManualEnabled"));

			// One Binding object is applied to four targets, so ControlsEnabled enables or
			// disables the three control-station checkboxes and the port box together.
			var enabler = new Binding("ControlsEnabled");
			{
				this.ManualEnabled.SetBinding(CheckBox.IsEnabledProperty, enabler);
				this.RS422Enabled.SetBinding(CheckBox.IsEnabledProperty, enabler);
				this.WebServiceEnabled.SetBinding(CheckBox.IsEnabledProperty, enabler);
				this.WebServicePort.SetBinding(TextBox.IsEnabledProperty, enabler);
			}

            this.CloseDocument.SetBinding(Button.CommandProperty, new Binding("CloseCommand"));

            this.Rewind.SetBinding(Button.CommandProperty, new Binding("ShuttleCommand"));
            // Rewind, FastForward, Play and ReversePlay all use ShuttleCommand and differ only in
            // the fixed ShuttleEventArgs value passed with it; Stop has its own command.
            this.Rewind.CommandParameter = new ShuttleEventArgs(-2.0);

            this.FastForward.SetBinding(Button.CommandProperty, new Binding("ShuttleCommand"));
            this.FastForward.CommandParameter = new ShuttleEventArgs(2.0);
 
            this.Play.SetBinding(Button.CommandProperty, new Binding("ShuttleCommand"));
            this.Play.CommandParameter = new ShuttleEventArgs(1.0);

            this.ReversePlay.SetBinding(Button.CommandProperty, new Binding("ShuttleCommand"));
            this.ReversePlay.CommandParameter = new ShuttleEventArgs(-1.0);

            this.Stop.SetBinding(Button.CommandProperty, new Binding("StopCommand"));

            // These handlers are attached here and again in OnLoaded after a removal; removal
            // matches on target and method, so the wheel never holds two copies. Shuttled is not
            // touched by OnLoaded or OnUnloaded, so it stays attached for the view's lifetime.
            this.JogWheel.Rotated += new RotatedRoutedEventHandler(this.OnJogWheelRotated);
            this.JogWheel.Shuttled += new ShuttledRoutedEventHandler(this.OnJogWheelShuttled);
            this.JogWheel.ShuttleEnded += new RoutedEventHandler(this.OnJogWheelShuttleEnded);

            // The wheel only reads JogMode; when the checkbox below writes JogMode through its
            // two-way binding, the change flows back here and switches the wheel's mode.
            var jogModeToJogWheelModeBinding = new Binding("JogMode")
            {
                Mode = BindingMode.OneWay
            };
            JogWheel.SetBinding(JogWheel.ModeProperty, jogModeToJogWheelModeBinding);

            var jogModeBinding = new Binding("JogMode")
            {
                Converter = new JogModeToBoolConverter(),
                Mode = BindingMode.TwoWay
            };
            this.JogMode.SetBinding(CheckBox.IsCheckedProperty, jogModeBinding);

            // Bound to the checkbox's own IsChecked, not the view model, so the label follows the
            // checkbox: checked shows "Jog", unchecked or null shows "Shuttle".
            var modeToTextBinding = new Binding("IsChecked")
            {
                Source = JogMode,
                Converter = new IsCheckedToTextConverter(),
                Mode = BindingMode.OneWay
            };
            this.JogModeText.SetBinding(TextBlock.TextProperty, modeToTextBinding);

            // Connected MCS Station binding
            var MCSStationBinding = new Binding()
            {
                Source = Obratia.Soa.Application.Pipeline.Devices.ConnectedMCSStation.Instance,
                Path = new System.Windows.PropertyPath("Station"),
                Converter = new MCSStationToTextConverter()
            };
            // Reads the Station property of the shared ConnectedMCSStation instance; the converter
            // turns a null station into the not-connected text and any station into text built
            // from its port name.
            this.ConnectedShuttle.SetBinding(TextBlock.TextProperty, MCSStationBinding);

            // Loaded can fire again each time the tab is shown. OnUnloaded detaches itself and
            // OnLoaded re-attaches it, so each load is paired with exactly one unload.
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;

            // Tooltips
            this.CloseDocument.ToolTip = Properties.Resources.CloseTabToolTip;
            this.WebServiceEnabled.ToolTip = Properties.Resources.WebServiceControlStationToolTip;
            this.ManualEnabled.ToolTip = Properties.Resources.ManualControlStationToolTip;
            this.RS422Enabled.ToolTip = Properties.Resources.RS422ControlStationToolTip;
        }

        /// <summary>
        /// Gets or sets the MCS station that is connected to the tab
        /// </summary>
        private MCSStation ConnectedStation
        {
            get
            {
                return this.connectedStation;
            }
            set
            {
                // Assigning the station already held does nothing, which keeps its handlers from
                // being attached twice.
                if (this.connectedStation != value)
                {
                    var oldConnectedStation = this.connectedStation;
                    if (oldConnectedStation != null)
                    {
                        // Handlers come off the old station first so a station that has been
                        // replaced or unplugged can no longer drive this view.
                        oldConnectedStation.IsJoggingChanged -= OnMCSStationIsJoggingChanged;
                        oldConnectedStation.CommandReceived -= this.OnMCSStationCommandReceived;
                    }

                    this.connectedStation = value;

                    if (this.connectedStation != null)
                    {
                        // If the DataContext is not a ControlledPlayoutDocumentViewModel, the
                        // station keeps its current jogging state.
                        var controlledPlayoutViewModel = this.DataContext as ControlledPlayoutDocumentViewModel;
                        if (controlledPlayoutViewModel != null)
                        {
                            // The station's jogging state is pushed from the view model before
                            // IsJoggingChanged is attached, so a change event raised by this
                            // assignment does not reach this view's handler and rewrite JogMode.
                            this.connectedStation.IsJogging = controlledPlayoutViewModel.JogMode == Obratia.Soa.Application.Controls.JogMode.Jog;
                        }

                        this.connectedStation.IsJoggingChanged += OnMCSStationIsJoggingChanged;
                        this.connectedStation.CommandReceived += this.OnMCSStationCommandReceived;
                    }
                }
            }
        }

        /// <summary>
        /// When the view receives a dialog call, check to see if it is a request
        /// to deactivate a clip that needs to have its write operations stopped,
        /// or a firmware update message to show.
        /// </summary>
        protected override bool OnDisplayDialog(object sender, object info)
        {
            // The base result is ignored; this override returns true only for the two dialog types
            // it shows itself.
            base.OnDisplayDialog(sender, info);

            if (info is RequestDeactivationArg)
            {
                var arg = (info as RequestDeactivationArg);

                MessageBoxResult result = Obratia.Soa.Application.Pipeline.Controls.MessageBox.Show(
                    System.Windows.Application.Current.MainWindow,
                    Properties.Resources.ClipBeingWrittenMessage,
                    Properties.Resources.ClipBeingWrittenCaption,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Hand);

                // The Activated switch is set to the indeterminate state whichever answer the user
                // gives.
                this.Activated.IsChecked = null;

                // Deactivation is forced only when the user answers Yes; No or closing the box
                // leaves ForceDeactivation false.
                arg.ForceDeactivation = (result == MessageBoxResult.Yes);

                return true;
            }
            else if (info is UpdateFirmwareMessageBoxInfo)
            {
                var dialogArg = info as UpdateFirmwareMessageBoxInfo;
                Obratia.Soa.Application.Pipeline.Controls.MessageBox.Show(
                    System.Windows.Application.Current.MainWindow,
                    dialogArg.Message,
                    dialogArg.Caption,
                    MessageBoxButton.OK, 
                    MessageBoxImage.Exclamation);

                return true;
            }

            // Any other info object is reported as not handled.
            return false;
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only JogMode changes are sent on to the station; the view model's other property
            // changes are ignored here.
            if (e.PropertyName == "JogMode")
            {
                if (this.ConnectedStation != null)
                {
                    var controlledPlayoutViewModel = this.DataContext as ControlledPlayoutDocumentViewModel;
                    this.ConnectedStation.IsJogging = (controlledPlayoutViewModel.JogMode == Obratia.Soa.Application.Controls.JogMode.Jog);
                }
            }
        }

        /// <summary>
        /// Each jog wheel handler sends its event on to the matching view-model command and does
        /// nothing while the DataContext is not a ControlledPlayoutDocumentViewModel.
        /// </summary>
        private void OnJogWheelRotated(object sender, RotatedEventArgs args)
        {
            var controlledPlayoutViewModel = this.DataContext as ControlledPlayoutDocumentViewModel;
            if (controlledPlayoutViewModel != null)
            {
                controlledPlayoutViewModel.JogCommand.Execute(args);
            }
        }

        private void OnJogWheelShuttled(object sender, ShuttleEventArgs args)
        {
            var controlledPlayoutViewModel = this.DataContext as ControlledPlayoutDocumentViewModel;
            if (controlledPlayoutViewModel != null)
            {
                controlledPlayoutViewModel.ShuttleCommand.Execute(args);
            }
        }

        private void OnJogWheelShuttleEnded(object sender, RoutedEventArgs e)
        {
            var controlledPlayoutViewModel = this.DataContext as ControlledPlayoutDocumentViewModel;
            if (controlledPlayoutViewModel != null)
            {
                // Releasing the shuttle ring stops playback through StopCommand with no parameter.
                controlledPlayoutViewModel.StopCommand.Execute(null);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps each handler attached once, however many times the view
            // is loaded.
            this.Unloaded -= OnUnloaded;
            this.Unloaded += OnUnloaded;

            this.JogWheel.Rotated -= new RotatedRoutedEventHandler(this.OnJogWheelRotated);
            this.JogWheel.Rotated += new RotatedRoutedEventHandler(this.OnJogWheelRotated);
            this.JogWheel.ShuttleEnded -= new RoutedEventHandler(this.OnJogWheelShuttleEnded);
            this.JogWheel.ShuttleEnded += new RoutedEventHandler(this.OnJogWheelShuttleEnded);

            // The result is used without a null check, so the DataContext must already be a
            // ControlledPlayoutDocumentViewModel when the view loads.
            var viewModel = (this.DataContext as ControlledPlayoutDocumentViewModel);
            viewModel.PropertyChanged += OnViewModelPropertyChanged;

            // Picks up a station that was plugged in before this tab loaded; the value may be null
            // when none is attached.
            this.ConnectedStation = Obratia.Soa.Application.Pipeline.Devices.ConnectedMCSStation.Instance.Station;

            Obratia.Soa.Application.Pipeline.Devices.ConnectedMCSStation.Instance.MCSStationPlugged += OnMCSStationPluggedIn;
            Obratia.Soa.Application.Pipeline.Devices.ConnectedMCSStation.Instance.MCSStationUnplugged += OnMCSStationUnplugged;
        }

        /// <summary>
        /// Cleans up bindings and event handlers that were set up in this class
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The view unsubscribes from its own Unloaded event; OnLoaded subscribes it again on the next load.
            this.Unloaded -= OnUnloaded;

            this.JogWheel.Rotated -= new RotatedRoutedEventHandler(this.OnJogWheelRotated);
            this.JogWheel.ShuttleEnded -= new RoutedEventHandler(this.OnJogWheelShuttleEnded);

            Obratia.Soa.Application.Pipeline.Devices.ConnectedMCSStation.Instance.MCSStationPlugged -= OnMCSStationPluggedIn;
            Obratia.Soa.Application.Pipeline.Devices.ConnectedMCSStation.Instance.MCSStationUnplugged -= OnMCSStationUnplugged;
            // Going through the setter also removes the IsJoggingChanged and CommandReceived
            // handlers from the station.
            this.ConnectedStation = null;

            // Checked for null here because the DataContext may already have been cleared when the
            // view unloads.
            var viewModel = (this.DataContext as ControlledPlayoutDocumentViewModel);
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
        }

        private void OnMCSStationUnplugged(object sender, MCSStationArgs e)
        {
            // The setter handles all subscription changes; the icon shows the unplugged image and
            // then fades out.
            this.ConnectedStation = null;
            this.ShowMCSStatusIcon(false);
        }

        private void OnMCSStationPluggedIn(object sender, MCSStationArgs e)
        {
            // The new station gets this tab's jog mode and handlers through the setter before the
            // plugged icon is shown.
            this.ConnectedStation = e.Station;
            this.ShowMCSStatusIcon(true);
        }

        /// <summary>
        /// Handle MCS Station commands received.
        /// </summary>
        private void OnMCSStationCommandReceived(object sender, StationCommandArgs e)
        {
            var controlledPlayoutViewModel = this.DataContext as ControlledPlayoutDocumentViewModel;
            // Rewind, FastForward and Play from the station use the view model's dedicated
            // commands, not the ShuttleCommand and fixed values that the on-screen buttons use.
            switch (e.Command)
            {
                case StationCommand.Rewind:
                    controlledPlayoutViewModel.RewindCommand.Execute(null);
                    break;

                case StationCommand.FastForward:
                    controlledPlayoutViewModel.FastForwardCommand.Execute(null);
                    break;

                case StationCommand.Stop:
                    controlledPlayoutViewModel.StopCommand.Execute(null);
                    break;

                case StationCommand.Play:
                    controlledPlayoutViewModel.PlayCommand.Execute(null);
                    break;

                case StationCommand.Jog:
                    // e.Data must hold a boxed int; it is unboxed and widened, so a Data value of
                    // 3 becomes 3.0. Any other boxed type throws InvalidCastException. The amount
                    // goes through the wheel's Rotate command with the wheel as target, not
                    // straight to JogCommand.
                    JogWheel.Rotate.Execute((double)(int)e.Data, JogWheel);
                    break;

                // Station commands not listed above are ignored.
                default:
                    break;
            }
        }

        private void ShowMCSStatusIcon(bool devicePluggedIn)
        {
            // Relative URIs are used, so the images resolve against the application's base
            // location.
            string imagePath = devicePluggedIn ? @"..\Resources\MCSPlugged.png" : @"..\Resources\MCSUnplugged.png";

            this.MCSPluggedStatusImage.Source = new BitmapImage(new Uri(imagePath, UriKind.Relative));
            // BeginAnimation replaces any fade still running, and the first key frame resets
            // opacity to 1, so each plug or unplug shows the icon again before it fades.
            this.MCSPluggedStatus.BeginAnimation(OpacityProperty, opacityAnim);
        }

        /// <summary>
        /// Updates the jog mode of the view model when the jogging state of the station changes.
        /// </summary>
        private void OnMCSStationIsJoggingChanged(object sender, EventArgs e)
        {
            if (this.ConnectedStation != null)
            {
                var controlledPlayoutViewModel = this.DataContext as ControlledPlayoutDocumentViewModel;
                // Mirrors the station's jog or shuttle state into the view model; this drives the
                // checkbox, its label and the wheel through their bindings.
                controlledPlayoutViewModel.JogMode = this.ConnectedStation.IsJogging ? Obratia.Soa.Application.Controls.JogMode.Jog : Obratia.Soa.Application.Controls.JogMode.Shuttle;
            }
        }

        /// <summary>
        /// This class handles binding the state of a jog mode enum value to a checkbox
        /// </summary>
        private class JogModeToBoolConverter : System.Windows.Data.IValueConverter
        {
            /// <summary>
            /// Unboxes the value as JogMode, so a null or non-JogMode value throws; Jog gives true
            /// and every other mode gives false, never null.
            /// </summary>
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                bool? returnValue = new bool? (false);
                JogMode mode = (JogMode)value;
                if (mode == Obratia.Soa.Application.Controls.JogMode.Jog)
                {
                    returnValue = new bool?(true);
                }
                return returnValue;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                JogMode jogMode = Obratia.Soa.Application.Controls.JogMode.Shuttle;
                bool? temp = (bool?)value;
                // Unchecked and indeterminate (null) both map back to Shuttle; only true maps to
                // Jog.
                if (temp ?? false)
                {
                    jogMode = Obratia.Soa.Application.Controls.JogMode.Jog;
                }
                return jogMode;
            }
        }

        /// <summary>
        /// This class handles translating the state of a checkbox to one of a pair of strings.
        /// </summary>
        private class IsCheckedToTextConverter : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // TextBlock.Text asks for string, so this check passes for the label binding and
                // fails for any other target type.
                if (targetType != typeof(String))
                {
                    throw new ArgumentException("targetType must be a String value");
                }
                string retVal = "Shuttle";
                // A value that is not a bool becomes null through the as-cast and is shown as
                // "Shuttle".
                bool? tempVal = value as bool?;
                if (tempVal ?? false)
                {
                    retVal = "Jog";
                }
                return retVal;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// This class handles translating the device name to the current message displayed on the connected MCS shuttle.
        /// </summary>
        private class MCSStationToTextConverter : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (targetType != typeof(String))
                {
                    throw new ArgumentException("targetType must be a String value");
                }

                // A null value, or one that is not an MCSStation, gives the not-connected resource
                // text; otherwise the connected format string is filled with the station's
                // PortName.
                string retVal = Properties.Resources.MCSStationNotConnected;
                MCSStation station = value as MCSStation;
                if (station != null)
                {
                    retVal = String.Format(Properties.Resources.MCSStationConnected, station.PortName);
                }
                return retVal;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Both text converters serve one-way display bindings only, so converting back
                // throws NotSupportedException.
                throw new System.NotSupportedException();
            }
        }
    }
}
