/*
 * Code-behind for a print document tab that wires its controls to a view model by data binding and
 * shows modal message boxes when the view model asks for them. The constructor binds each control
 * by path against the inherited DataContext. The track check boxes read and write flags under
 * Model.Document, and PrintOptionsEnabled enables or disables them together. OnDisplayDialog
 * receives a request object and picks a message and caption by its runtime type and enum value.
 * For a deactivation request, it hands the user's Yes or No back through that same object. Each
 * message box is owned by the application's main window.
 */
using System.ServiceModel;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Obratia.Soa.Vocabulary;
using Obratia.Soa.Media;
using Obratia.Soa.Pipeline;

using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.ViewModel;

using MessageBox = Obratia.Soa.Application.Pipeline.Controls.MessageBox;


namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for PrintDocumentView.xaml
    /// </summary>
    public partial class PrintDocumentView : DocumentView
    {
        #region Constructor.

        public PrintDocumentView()
        {
            InitializeComponent();
            CloseDocument.ToolTip = Properties.Resources.CloseTabToolTip;

            // ToggleButton.IsChecked binds two-way by default, so toggling the button writes the
            // view model's Activated property as well as showing it.
            Activated.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Activated"));             

            // The clips area takes its template from BaseView's lookup for the PrintClipsView and
            // PrintClipsViewModel pair, so the ClipsViewModel object bound as content is rendered
            // through that view.
            PrintClips.ContentTemplate = BaseView.GetDataTemplate(typeof(PrintClipsView), typeof(PrintClipsViewModel));
            PrintClips.SetBinding(ContentControl.ContentProperty, new Binding("ClipsViewModel"));
            CloseDocument.SetBinding(Button.CommandProperty, new Binding("CloseCommand"));

            // SelectedIndex binds two-way by default, so the position of the chosen entry is
            // written to PrintType as an index; reordering the entries changes which value the
            // view model receives.
            PrintType.SetBinding(Selector.SelectedIndexProperty, new Binding("PrintType"));
            // Both this selector and the close command follow the view model's state, and
            // ControlsEnabled switches this selector off as a whole.
            PrintType.SetBinding(Button.IsEnabledProperty, new Binding("ControlsEnabled"));

            // Each track check box follows the same pattern: IsChecked binds two-way to one flag
            // of Model.Document and IsEnabled to the shared PrintOptionsEnabled, so turning that
            // one property off locks every track option at once.
            Preview.SetBinding(CheckBox.IsCheckedProperty, new Binding("Model.Document.Preview"));
            Preview.SetBinding(CheckBox.IsEnabledProperty, new Binding("PrintOptionsEnabled"));
            Preview.ToolTip = Properties.Resources.PreviewEditToolTip;

            Video.SetBinding(CheckBox.IsCheckedProperty, new Binding("Model.Document.VideoTrack"));
            Video.SetBinding(CheckBox.IsEnabledProperty, new Binding("PrintOptionsEnabled"));
            Video.ToolTip = Properties.Resources.VideoTrackToolTip;

            Audio1.SetBinding(CheckBox.IsCheckedProperty, new Binding("Model.Document.AnalogAudioTrack1"));
            Audio1.SetBinding(CheckBox.IsEnabledProperty, new Binding("PrintOptionsEnabled"));
            Audio1.ToolTip = Properties.Resources.AnalogAudioTrack1ToolTip;

            Audio2.SetBinding(CheckBox.IsCheckedProperty, new Binding("Model.Document.AnalogAudioTrack2"));
            Audio2.SetBinding(CheckBox.IsEnabledProperty, new Binding("PrintOptionsEnabled"));
            Audio2.ToolTip = Properties.Resources.AnalogAudioTrack2ToolTip;

            DA1.SetBinding(CheckBox.IsCheckedProperty, new Binding("Model.Document.DigitalAudioTrack1"));
            DA1.SetBinding(CheckBox.IsEnabledProperty, new Binding("PrintOptionsEnabled"));
            DA1.ToolTip = Properties.Resources.DigitalAudioTrack1ToolTip;

            DA2.SetBinding(CheckBox.IsCheckedProperty, new Binding("Model.Document.DigitalAudioTrack2"));
            DA2.SetBinding(CheckBox.IsEnabledProperty, new Binding("PrintOptionsEnabled"));
            DA2.ToolTip = Properties.Resources.DigitalAudioTrack2ToolTip;

            DA3.SetBinding(CheckBox.IsCheckedProperty, new Binding("Model.Document.DigitalAudioTrack3"));
            DA3.SetBinding(CheckBox.IsEnabledProperty, new Binding("PrintOptionsEnabled"));
            DA3.ToolTip = Properties.Resources.DigitalAudioTrack3ToolTip;

            DA4.SetBinding(CheckBox.IsCheckedProperty, new Binding("Model.Document.DigitalAudioTrack4"));
            DA4.SetBinding(CheckBox.IsEnabledProperty, new Binding("PrintOptionsEnabled"));
            DA4.ToolTip = Properties.Resources.DigitalAudioTrack4ToolTip;

        }
        ~PrintDocumentView()
        {
        }

        #endregion

        /// <summary>
        /// Tests info against each known request type in order; info of any other type, or null,
        /// shows nothing. The result of the base call is ignored and every path returns true.
        /// </summary>
        protected override bool OnDisplayDialog(object sender, object info)
        {
            base.OnDisplayDialog(sender, info);
            if (info is RequestDeactivationArg)
            {
                var arg = info as RequestDeactivationArg;
                // This is the only branch whose outcome leaves the method, passed back through arg
                // rather than the return value.
                var result = MessageBox.Show(System.Windows.Application.Current.MainWindow, Properties.Resources.ClipBeingWrittenMessage, Properties.Resources.ClipBeingWrittenCaption,
                    MessageBoxButton.YesNo, MessageBoxImage.Error);
                // A null IsChecked puts the Activated toggle into its indeterminate state whatever
                // the user answers.
                Activated.IsChecked = null;
                // ForceDeactivation becomes true only for Yes; any other result leaves it false.
                arg.ForceDeactivation = (result == MessageBoxResult.Yes);
            }
            else if (info is DeviceFailureEventArgs)
            {
                DeviceFailureEventArgs args = info as DeviceFailureEventArgs;
                string message = "";
                string caption = "";
                // Failure values without a case of their own fall through to default and get the
                // same timeout text as Timeout.
                switch (args.Failure)
                {
                    case DeviceFailure.Abort:
                        message = Properties.Resources.DeviceAbortMessage;
                        caption = Properties.Resources.DeviceAbortCaption;
                        break;
                    case DeviceFailure.Command:
                        message = Properties.Resources.DeviceCommandMessage;
                        caption = Properties.Resources.DeviceCommandCaption;
                        break;
                    case DeviceFailure.Local:
                        message = Properties.Resources.DeviceLocalFailureMessage;
                        caption = Properties.Resources.DeviceLocalFailureCaption;
                        break;
                    case DeviceFailure.Timeout:
                    default:
                        message = Properties.Resources.DeviceTimeoutMessage;
                        caption = Properties.Resources.DeviceTimeoutCaption;
                        break;
                }
                MessageBox.Show(System.Windows.Application.Current.MainWindow, message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

                // Only for a Command failure, and only after the user has dismissed the box, the
                // calling thread blocks for 3000 ms before the method returns.
                if (args.Failure == DeviceFailure.Command)
                {
                    //timing issue.
                    System.Threading.Thread.Sleep(3000);
                }
            }
            else if (info is DeviceAlertEventArgs)
            {
                DeviceAlertEventArgs args = info as DeviceAlertEventArgs;
                string message = "";
                string caption = "";

                // Alert values without a case of their own fall through to default and get the
                // disconnected text, like Disconnected.
                switch (args.Alert)
                {
                    case DeviceAlert.Local:
                        message = Properties.Resources.DeviceLocalMessage;
                        caption = Properties.Resources.DeviceLocalCaption;
                        break;
                    case DeviceAlert.RecordInhibited:
                        message = Properties.Resources.DeviceRecordInhibitedMessage;
                        caption = Properties.Resources.DeviceRecordInhibitedCaption;
                        break;
                    case DeviceAlert.TapeOut:
                        message = Properties.Resources.DeviceTapeOutMessage;
                        caption = Properties.Resources.DeviceTapeOutCaption;
                        break;
                    case DeviceAlert.Disconnected:
                    default:
                        message = Properties.Resources.DeviceDisconnectedMessage;
                        caption = Properties.Resources.DeviceDisconnectedCaption;
                        break;
                }
                MessageBox.Show(System.Windows.Application.Current.MainWindow, message, caption, MessageBoxButton.OK, MessageBoxImage.Error);            
            }
            else if (info is NoTrackSelectedMessageBoxInfo)
            {
                // Message and caption come from the info object rather than from resources, and
                // are shown as a warning.
                NoTrackSelectedMessageBoxInfo args = info as NoTrackSelectedMessageBoxInfo;
                MessageBox.Show(System.Windows.Application.Current.MainWindow, args.Message, args.Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (info is UpdateFirmwareMessageBoxInfo)
            {
                UpdateFirmwareMessageBoxInfo args = info as UpdateFirmwareMessageBoxInfo;
                MessageBox.Show(System.Windows.Application.Current.MainWindow, args.Message, args.Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            return true;

        }

    }
}
