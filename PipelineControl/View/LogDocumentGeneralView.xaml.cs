/*
 * Edits a log document's mark-in, mark-out and duration time codes and its tape name against a
 * LogDocumentViewModel. Edits in each TimeCodeEntry flow through ValueChanged into the matching
 * view-model property. PropertyChanged notices for the three time codes flow back by reloading all
 * three entries. A reload unhooks ValueChanged first, so writing the entries does not echo back
 * into the view model. The view model last subscribed to is kept in a field, so the
 * PropertyChanged subscription moves with the data context.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for LogDocumentGeneralView.xaml
	/// </summary>
	public partial class LogDocumentGeneralView
	{
		/// <summary>
		/// Holds the three time-code entries so their ValueChanged handler can be attached and
		/// detached together.
		/// </summary>
		private readonly List<TimeCodeEntry> timeCodeControls = new List<TimeCodeEntry>();
		/// <summary>
		/// The view model whose PropertyChanged this view is subscribed to, or null when it holds
		/// none.
		/// </summary>
		private LogDocumentViewModel logDocumentViewModel;

		public LogDocumentGeneralView()
		{
			InitializeComponent();

			// The mark buttons use Click handlers rather than command bindings, so the matching
			// entry can be refreshed right after the command runs.
			MarkInCommand.Click += OnMarkInCommandClick;
			MarkOutCommand.Click += OnMarkOutCommandClick;

			GoMarkInCommand.SetBinding(Button.CommandProperty, new Binding("CueDeviceToMarkInCommand"));
			GoMarkOutCommand.SetBinding(Button.CommandProperty, new Binding("CueDeviceToMarkOutCommand"));

			LockDuration.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("LockDuration"));

			timeCodeControls.Add(MarkIn);
			timeCodeControls.Add(MarkOut);
			timeCodeControls.Add(Duration);
			timeCodeControls.ForEach(tc => tc.ValueChanged += OnTimeCodeEntryValueChanged);
			
			// Two-way with a PropertyChanged trigger, so each keystroke writes the text to
			// WorkingClip.Tape.
			Tape.SetBinding(TextBox.TextProperty, new Binding("WorkingClip.Tape") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
			
			Error.SetBinding(TextBlock.TextProperty, new Binding("Error"));

			// ClipName gets its own data context, the FileNameTokensViewModel of the current
			// context, so its bindings resolve against that object.
			ClipName.SetBinding(DataContextProperty, new Binding("FileNameTokensViewModel"));

			MarkInCommand.ToolTip = Properties.Resources.MarkInToolTip;
			MarkOutCommand.ToolTip = Properties.Resources.MarkOutToolTip;
			GoMarkInCommand.ToolTip = Properties.Resources.CueDeviceToStartTimeToolTip;
			GoMarkOutCommand.ToolTip = Properties.Resources.CueDeviceToEndTimeToolTip;
			
			LockDuration.ToolTip = Properties.Resources.LockDurationToolTip;
			Tape.ToolTip = Properties.Resources.TapeToolTip;
		}

		~LogDocumentGeneralView()
		{
		}

		/// <summary>
		/// The time codes are refreshed on every new view model, and the subscription moves to it
		/// from any view model held before.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.Property.Name == DataContextProperty.Name)
			{
				var viewModel = DataContext as LogDocumentViewModel;
				if (viewModel == null)
				{
					if (logDocumentViewModel != null)
					{
						logDocumentViewModel.PropertyChanged -= OnViewModelPropertyChanged;
						logDocumentViewModel = null;
					}
				}
				else
				{
					// The entries are reloaded even when the same view model is set again; only
					// the subscription step is skipped then.
					UpdateTimeCodeControlsFromViewModel();
					// A reference comparison prevents subscribing twice to a view model that is
					// already held.
					if (logDocumentViewModel != viewModel)
					{
						if (logDocumentViewModel != null)
						{
							logDocumentViewModel.PropertyChanged -= OnViewModelPropertyChanged;
						}
						viewModel.PropertyChanged += OnViewModelPropertyChanged;
						logDocumentViewModel = viewModel;
					}
				}
			}

			base.OnPropertyChanged(e);
		}

		private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Each of the three time-code names reloads all three entries; any other property name
			// is ignored.
			if (e.PropertyName == "MarkInTimeCode")
			{
				UpdateTimeCodeControlsFromViewModel();
			}
			else if (e.PropertyName == "MarkOutTimeCode")
			{
				UpdateTimeCodeControlsFromViewModel();
			}
			else if (e.PropertyName == "DurationTimeCode")
			{
				UpdateTimeCodeControlsFromViewModel();
			}
		}

		private void OnMarkOutCommandClick(object sender, RoutedEventArgs e)
		{
			var context = DataContext as LogDocumentViewModel;
			if (context != null)
			{
				// The command runs first, so the entry then shows the mark-out time code that the
				// command left on the view model.
				context.MarkOutCommand.Execute(null);
				MarkOut.Value = context.MarkOutTimeCode;
			}
		}

		private void OnMarkInCommandClick(object sender, RoutedEventArgs e)
		{
			var context = DataContext as LogDocumentViewModel;
			if (context != null)
			{
				context.MarkInCommand.Execute(null);
				MarkIn.Value = context.MarkInTimeCode;
			}
		}

		private void OnTimeCodeEntryValueChanged(object sender, TimeCodeChangedArgs e)
		{
			var context = DataContext as LogDocumentViewModel;
			if (context != null)
			{
				// The sender is matched by reference to the three entries; any other sender
				// changes nothing.
				if (sender == MarkIn)
				{
					context.MarkInTimeCode = MarkIn.Value;
				}
				else if (sender == MarkOut)
				{
					context.MarkOutTimeCode = MarkOut.Value;
				}
				else if (sender == Duration)
				{
					context.DurationTimeCode = Duration.Value;
				}
			}
		}

		private void UpdateTimeCodeControlsFromViewModel()
		{
			var context = DataContext as LogDocumentViewModel;
			if (context != null)
			{
				// Unhooking before writing the values keeps these programmatic updates from being
				// sent back to the view model as user edits.
				timeCodeControls.ForEach(tc => tc.ValueChanged -= OnTimeCodeEntryValueChanged);
				MarkIn.Value = context.MarkInTimeCode;
				MarkOut.Value = context.MarkOutTimeCode;
				Duration.Value = context.DurationTimeCode;
				// Re-attaching here restores the same single subscription per entry that the
				// constructor set up.
				timeCodeControls.ForEach(tc => tc.ValueChanged += OnTimeCodeEntryValueChanged);
			}
		}
	}
}
