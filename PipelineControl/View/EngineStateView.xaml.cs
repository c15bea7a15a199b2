/*
 * Shows the engine state, a preview toggle with a coloured indicator and text, and a status
 * background that a converter switches between transparent and red on DocumentModel.IsRecording.
 * While recording, StatusBorder's opacity pulses. A change of EngineState, or the end of each
 * animation cycle, queues StartAnimation, which restarts the fade only if recording is still on.
 * The pulse therefore stops after the cycle in which recording ends.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
	public partial class EngineStateView : UserControl
	{
		private EngineStateViewModel viewModel;
		public EngineStateView ()
		{
			InitializeComponent ();

			EngineState.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("EngineState"));
			Preview.SetBinding (ButtonBase.CommandProperty, new System.Windows.Data.Binding ("PreviewCommand"));
			// OneWay means the checked state only mirrors DocumentModel.IsPreviewing; a click runs
			// PreviewCommand and never writes the flag.
			Preview.SetBinding (System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding ("DocumentModel.IsPreviewing") { Mode = System.Windows.Data.BindingMode.OneWay });
			PreviewIndicator.SetBinding (Shape.FillProperty, new System.Windows.Data.Binding ("DocumentModel.IsPreviewing") { Converter = new BoolToBrushConverter (new SolidColorBrush (Colors.Gray), new SolidColorBrush (Colors.Green)), Mode = System.Windows.Data.BindingMode.OneWay });			
			PreviewText.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("DocumentModel.IsPreviewingText"));
			
			Preview.Visibility = Visibility.Collapsed;
			DataContextChanged += EngineStateView_DataContextChanged;

			da.From = 1.0;
			da.To = 0.5;
			da.AutoReverse = true;
			da.Duration = new Duration (TimeSpan.FromSeconds (1));
			da.Completed += da_Completed;
			
			StatusBackground.SetBinding (Border.BackgroundProperty, new System.Windows.Data.Binding ("DocumentModel.IsRecording") { Converter = new BoolToBrushConverter (System.Windows.Media.Brushes.Transparent, System.Windows.Media.Brushes.Red) });
		}

		private void StartAnimation ()
		{
			// Queued on the application dispatcher so that the IsRecording check and the animation
			// start run on the UI thread, whichever thread raised the event.
			System.Windows.Application.Current.Dispatcher.BeginInvoke (new ThreadStart (() => {
				if (viewModel != null && viewModel.DocumentModel.IsRecording) {
					if (!da.IsSealed) {
						StatusBorder.BeginAnimation (Border.OpacityProperty, da);
					}
				}
			}));
		}

		void viewModel_PropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "EngineState") {
				StartAnimation ();
			}
		}

		void da_Completed (object sender, System.EventArgs e)
		{
			StartAnimation ();
		}
		/// <summary>
		/// Fades from 1.0 to 0.5 over one second and back again, so each cycle lasts two seconds
		/// before Completed fires.
		/// </summary>
		DoubleAnimation da = new DoubleAnimation ();

		void EngineStateView_DataContextChanged (object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			Preview.Visibility = DataContext == null ? Visibility.Collapsed : Visibility.Visible;

			// A DataContext that is not an EngineStateViewModel, null included, unsubscribes from
			// the held model and drops it.
			EngineStateViewModel model = DataContext as EngineStateViewModel;
			if (model == null) {
				if (viewModel != null) {
					viewModel.PropertyChanged -= viewModel_PropertyChanged;
					viewModel = null;
				}
			}
			else {
				viewModel = model;
				viewModel.PropertyChanged += viewModel_PropertyChanged;
			}
		}
	}
}
