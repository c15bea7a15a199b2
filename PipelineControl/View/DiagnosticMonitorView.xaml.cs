/*
 * Shows diagnostic readings for a pipeline document and offers telnet, crash-log and
 * administration buttons, with every binding made in code against whatever DataContext is
 * assigned. The buttons run commands taken from the context, and the gauges and labels read
 * DocumentModel counters. The heap bar takes both its maximum and its value from the context, and
 * a content host renders the network-interface view model. The control stays collapsed, with its
 * buttons disabled, until a non-null DataContext arrives.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for DiagnosticMonitorView.xaml
	/// </summary>
	public partial class DiagnosticMonitorView : UserControl
	{
		public DiagnosticMonitorView ()
		{
			InitializeComponent ();
			
			Telnet.SetBinding (ButtonBase.CommandProperty, new System.Windows.Data.Binding ("TelnetCommand"));
			CrashLog.SetBinding (ButtonBase.CommandProperty, new System.Windows.Data.Binding ("LogCommand"));
			Administer.SetBinding (ButtonBase.CommandProperty, new System.Windows.Data.Binding ("AdministerCommand"));
			
			// OneWay keeps the bar from writing its value back to DocumentModel; the text block
			// beside it shows the same figure.
			ReceivedDelay.SetBinding (RangeBase.ValueProperty, new System.Windows.Data.Binding ("DocumentModel.ReceivedDelay") { Mode = System.Windows.Data.BindingMode.OneWay });
			ReceivedDelayValue.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("DocumentModel.ReceivedDelay"));
			
			DiskBuffer.SetBinding (RangeBase.ValueProperty, new System.Windows.Data.Binding ("DocumentModel.DiskBuffer") { Mode = System.Windows.Data.BindingMode.OneWay });
			DiskBufferValue.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("DocumentModel.DiskBuffer"));
			
			PipelineFrameQueue.SetBinding (RangeBase.ValueProperty, new System.Windows.Data.Binding ("DocumentModel.PipelineFrameQueue") { Mode = System.Windows.Data.BindingMode.OneWay });
			PipelineFrameQueueValue.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("DocumentModel.PipelineFrameQueue"));

			// Both ends of the heap bar come from the context: with HeapSize 512 and HeapUsed 128,
			// the bar is a quarter full.
			PipelineHeap.SetBinding (RangeBase.MaximumProperty, new System.Windows.Data.Binding ("HeapSize") { Mode = System.Windows.Data.BindingMode.OneWay });
			PipelineHeap.SetBinding (RangeBase.ValueProperty, new System.Windows.Data.Binding ("HeapUsed") { Mode = System.Windows.Data.BindingMode.OneWay });
			
			VideoQueue.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("VideoQueue"));
			AudioQueue.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("AudioQueue"));
			StatusQueue.SetBinding (TextBlock.TextProperty, new System.Windows.Data.Binding ("StatusQueue"));
			NetworkInterface.SetBinding (ContentControl.ContentProperty, new System.Windows.Data.Binding ("NetworkInterfaceViewModel"));
			// Whatever NetworkInterface holds is drawn with the template that
			// BaseView.GetDataTemplate builds from the view type and the view-model type.
			NetworkInterface.ContentTemplate = BaseView.GetDataTemplate (typeof(NetworkInterfaceView), typeof(NetworkInterfaceViewModel));
			
			Visibility = Visibility.Collapsed;
			DataContextChanged += DiagnosticMonitorView_DataContextChanged;
		}

		void DiagnosticMonitorView_DataContextChanged (object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			// Visibility and the enabled state of all three buttons follow one flag, so clearing
			// the DataContext hides the monitor and disables the buttons together.
			bool shouldBeVisible = DataContext != null;
			Visibility = shouldBeVisible ? Visibility.Visible : Visibility.Collapsed;
			Telnet.IsEnabled = CrashLog.IsEnabled = Administer.IsEnabled = shouldBeVisible;
		}

		private void Administer_Click (object sender, RoutedEventArgs e)
		{
			(DataContext as DiagnosticMonitorViewModel).Administer ();
		}

		private void Telnet_Click (object sender, RoutedEventArgs e)
		{
			(DataContext as DiagnosticMonitorViewModel).Telnet ();
		}
	}
}
