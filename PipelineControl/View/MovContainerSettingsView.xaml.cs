/*
 * Binds the MOV container settings check boxes and radio buttons to same-named properties of the
 * inherited data context and gives the two container type buttons tooltips.
 */
namespace Obratia.Soa.Application.Pipeline.View
{
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for MovContainerSettingsView.xaml
    /// </summary>
    public partial class MovContainerSettingsView : BaseView
    {
        /// <summary>
        /// Initialize a new MovContainerSettingsView class
        /// </summary>
        public MovContainerSettingsView()
        {
            // The named controls are created here, so this call must run before any of the
            // bindings below.
            InitializeComponent();

            // hook up the settings radio buttons
            OpenType.SetBinding(ToggleButton.IsCheckedProperty, "Open");
            ClosedType.SetBinding(ToggleButton.IsCheckedProperty, "Closed");

            // No source is set, so each binding follows whatever data context the view receives
            // later.
            InsertCaptionTrack.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("InsertCaptionTrack"));
            EnableTimeCodeTrack.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("EnableTimeCodeTrack"));
            TimecodeCoherence.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("TimecodeCoherence"));

            OpenType.ToolTip = Properties.Resources.OpenToolTip;
            ClosedType.ToolTip = Properties.Resources.ClosedToolTip;
        }
    }
}
