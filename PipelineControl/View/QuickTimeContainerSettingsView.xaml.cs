/*
 * Builds the QuickTime container settings view and ties its three type toggle buttons to
 * data-context properties.
 */
using System.Windows.Controls.Primitives;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for QuickTimeContainerSettingsView.xaml
    /// </summary>
    public partial class QuickTimeContainerSettingsView : BaseView
    {
        public QuickTimeContainerSettingsView()
        {
            // Must run before the bindings below, since it creates the named toggle buttons.
            InitializeComponent();

            // Each path resolves against the view's DataContext, so the checked state follows that
            // property.
            OpenType.SetBinding(ToggleButton.IsCheckedProperty, "Open");
            SegmentedType.SetBinding(ToggleButton.IsCheckedProperty, "Segmented");
            ClosedType.SetBinding(ToggleButton.IsCheckedProperty, "Closed");
        }
    }
}
