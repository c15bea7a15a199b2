/*
 * Code-behind for the generic container settings, extending the atom view's open, closed and VANC
 * bindings with a None type and VBI controls. Each VBI range control has a text echo of the same
 * property. The insert toggle for each area enables its range controls. The type toggles get
 * tooltip text from the assembly's resource strings.
 */
using System.Windows;
using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for MxfGenericContainerSettingsView.xaml
	/// </summary>
	public partial class MxfGenericContainerSettingsView
	{
		public MxfGenericContainerSettingsView()
		{
			InitializeComponent();

			OpenType.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("Open"));
			ClosedType.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("Closed"));
			// None is a third type choice, bound to its own view-model property beside Open and
			// Closed.
			None.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("None"));

			VancSize.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, new System.Windows.Data.Binding("VancSize"));
			// VancSize is enabled only while InsertVanc is true, mirroring the atom container
			// view.
			VancSize.SetBinding(System.Windows.UIElement.IsEnabledProperty, new System.Windows.Data.Binding("InsertVanc"));
			VancSizeDisplay.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("VancSize"));

			InsertVanc.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("InsertVanc"));

			VbiLine.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, new System.Windows.Data.Binding("VbiLine"));
			// The start line and the line count both bind IsEnabled to InsertVbi, so unchecking
			// InsertVbi disables the two controls together.
			VbiLine.SetBinding(System.Windows.UIElement.IsEnabledProperty, new System.Windows.Data.Binding("InsertVbi"));
			// The display text reads the same VbiLine property as the range control, so it updates
			// as the value moves.
			VbiLineDisplay.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("VbiLine"));

			VbiLineCount.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, new System.Windows.Data.Binding("VbiLineCount"));
			VbiLineCount.SetBinding(System.Windows.UIElement.IsEnabledProperty, new System.Windows.Data.Binding("InsertVbi"));
			VbiLineCountDisplay.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("VbiLineCount"));

			InsertVbi.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("InsertVbi"));

			// Only the open and closed toggles get tooltips here, taken from localized resources
			// rather than XAML.
			OpenType.ToolTip = Properties.Resources.OpenToolTip;
			ClosedType.ToolTip = Properties.Resources.ClosedToolTip;
		}
	}
}
