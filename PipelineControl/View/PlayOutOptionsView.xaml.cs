/*
 * Code-behind for playout options. Frame queue, frame offset and preroll skip each have a range
 * control whose Minimum, Maximum and Value bind to view-model properties. Each also has a text
 * echo bound to a separate value property. A toggle binds to IgnoreLostFramesOnPlayout, and
 * tooltips come from resource strings.
 */
using Obratia.Soa.Application.Pipeline.Properties;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for PlayoutOptionsView.xaml
	/// </summary>
	public partial class PlayOutOptionsView
	{
		public PlayOutOptionsView()
		{
			InitializeComponent();

			// The bounds come from the view model, and RangeBase coerces Value into them: with
			// MinFrameQueue 2 and MaxFrameQueue 10, a FrameQueue of 12 shows as 10.
			FrameQueue.SetBinding(System.Windows.Controls.Primitives.RangeBase.MinimumProperty, new System.Windows.Data.Binding("MinFrameQueue"));
			FrameQueue.SetBinding(System.Windows.Controls.Primitives.RangeBase.MaximumProperty, new System.Windows.Data.Binding("MaxFrameQueue"));
			FrameQueue.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, new System.Windows.Data.Binding("FrameQueue"));
			// The echo binds FrameValue, not FrameQueue, so its text comes from the view model
			// rather than the raw slider value.
			FrameValue.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("FrameValue"));

			FrameOffset.SetBinding(System.Windows.Controls.Primitives.RangeBase.MinimumProperty, new System.Windows.Data.Binding("MinFrameOffset"));
			FrameOffset.SetBinding(System.Windows.Controls.Primitives.RangeBase.MaximumProperty, new System.Windows.Data.Binding("MaxFrameOffset"));
			FrameOffset.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, new System.Windows.Data.Binding("FrameOffset"));
			// FrameOffsetValue is likewise a separate property from FrameOffset.
			FrameOffsetValue.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("FrameOffsetValue"));

			// IsChecked binds two-way by default, so unchecking writes straight back to
			// IgnoreLostFramesOnPlayout.
			IgnoreLostFrames.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("IgnoreLostFramesOnPlayout"));

			PrerollSkip.SetBinding(System.Windows.Controls.Primitives.RangeBase.MinimumProperty, new System.Windows.Data.Binding("MinPrerollSkip"));
			PrerollSkip.SetBinding(System.Windows.Controls.Primitives.RangeBase.MaximumProperty, new System.Windows.Data.Binding("MaxPrerollSkip"));
			PrerollSkip.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, new System.Windows.Data.Binding("PrerollSkip"));
			// PrerollSkipValue is separate from PrerollSkip, like the other two echoes.
			PrerollSkipValue.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("PrerollSkipValue"));

			// These tooltips come from localized resources and are set after the bindings.
			FrameQueue.ToolTip = Properties.Resources.PlayoutSizeToolTip;
			FrameOffset.ToolTip = Properties.Resources.PlayoutOffsetToolTip;
			IgnoreLostFrames.ToolTip = Properties.Resources.PlayoutIgnoreLostFramesToolTip;

		}
	}
}
