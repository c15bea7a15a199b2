/*
 * Binds the capture tab's controls to its data context in code and gives some of them tooltips
 * from the resources. Each check box and text box binds to the data context property of its own
 * name, while the file name tokens control gets a whole view model as its data context.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Capture tab of the options dialog (CaptureOptionsViewModel); the file name tokens are edited
	/// by a FileNameTokensView over its FileNameTokensOptionsViewModel.
	/// </summary>
	public partial class CaptureOptionsView
	{
		public CaptureOptionsView()
		{
			// The named controls are created here, so all bindings and tooltips must be set after
			// this call.
			InitializeComponent();

			AutoEjectTape.SetBinding(ToggleButton.IsCheckedProperty, new Binding("AutoEjectTape"));
			IgnoreLostFrames.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IgnoreLostFrames"));
			OnlyCaptureServoLockFrames.SetBinding(ToggleButton.IsCheckedProperty, new Binding("OnlyCaptureServoLockFrames"));
			LiteralDuration.SetBinding(ToggleButton.IsCheckedProperty, new Binding("LiteralDuration"));
			AlertBitstreamErrors.SetBinding(ToggleButton.IsCheckedProperty, new Binding("AlertBitstreamErrors"));
			DefaultClipName.SetBinding(TextBox.TextProperty, new Binding("DefaultClipName"));
			DefaultScheduleClipDuration.SetBinding(TextBox.TextProperty, new Binding("DefaultScheduleClipDuration"));
			CaptureFrameOffset.SetBinding(TextBox.TextProperty, new Binding("CaptureFrameOffset"));
			HistorySize.SetBinding(TextBox.TextProperty, new Binding("HistorySize"));
			// Binding DataContext rather than a value hands the nested view the
			// FileNameTokensOptionsViewModel, so that view's own bindings resolve against that
			// object.
			FileNameTokens.SetBinding(DataContextProperty, new Binding("FileNameTokensOptionsViewModel"));

			AutoEjectTape.ToolTip = Properties.Resources.AutomaticallyEjectsTapeToolTip;
			IgnoreLostFrames.ToolTip = Properties.Resources.CaptureIgnoreLostFramesToolTip;
			OnlyCaptureServoLockFrames.ToolTip = Properties.Resources.CaptureIgnoreFramesWhenServoNotLockedToolTip;
			CaptureFrameOffset.ToolTip = Properties.Resources.CaptureOffsetToolTip;
			HistorySize.ToolTip = Properties.Resources.HistorySizeToolTip;
		}
	}
}
