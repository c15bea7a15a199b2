/*
 * Code-behind for the atom container settings, binding its controls to the DataContext. Two
 * toggles carry the open and closed type, a range control and a text echo carry the VANC size, and
 * a toggle turns VANC insertion on.
 */
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for MxfAtomContainerSettingsView.xaml
	/// </summary>
	public partial class MxfAtomContainerSettingsView
	{
		public MxfAtomContainerSettingsView()
		{
			InitializeComponent();

			OpenType.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("Open"));
			ClosedType.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("Closed"));

			VancSize.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, new System.Windows.Data.Binding("VancSize"));
			// InsertVanc drives both this control's IsEnabled and the InsertVanc toggle, so the
			// size control can only be edited while VANC insertion is checked.
			VancSize.SetBinding(System.Windows.UIElement.IsEnabledProperty, new System.Windows.Data.Binding("InsertVanc"));
			VancSizeDisplay.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("VancSize"));

			// IsChecked and RangeBase.Value bind two-way by default, so toggle and control edits
			// flow back to the view model.
			InsertVanc.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("InsertVanc"));

		}

	}
}
