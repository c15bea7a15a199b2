/*
 * Builds a clip card in code by binding its parts to properties and commands of the data context.
 * These parts are title, path, start and end times, two-value progress bar, colour swatch, state
 * marker, thumbnail, transport buttons and context-menu items. The title content is the Title
 * object, shown through the ClipTitleView template. Once loaded, the card makes its visual parent
 * stretch horizontally.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Interaction logic for LogClipView.xaml
	/// </summary>
	public partial class LogClipView
	{
		public LogClipView()
		{
			InitializeComponent();
			
			Title.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding("Title"));
			Title.ContentTemplate = BaseView.GetDataTemplate(typeof (ClipTitleView), typeof(ClipTitleViewModel));

			Path.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Clip.Path"));
			// This visibility follows the card's own rendered height, not the data context:
			// ActualHeight is passed through a DoubleToVisibilityConverter built with 32.0.
			Path.SetBinding(VisibilityProperty, new System.Windows.Data.Binding
			{
				Source = this,
				Path = new PropertyPath("ActualHeight"),
				Converter = new DoubleToVisibilityConverter(32.0)
			});

			StartTime.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("StartTime"));
			EndTime.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("EndTime"));

			// Both progress bindings are one-way, so the bar never writes back into the clip.
			// Receiver progress goes to the second value and writer progress to the main value.
			Progress.SetBinding(Obratia.Soa.Application.Pipeline.Controls.DoubleProgressBar.SecondValueProperty, new System.Windows.Data.Binding("Clip.ReceiverProgress") { Mode = System.Windows.Data.BindingMode.OneWay });
			Progress.SetBinding(RangeBase.ValueProperty, new System.Windows.Data.Binding("Clip.WriterProgress") { Mode = System.Windows.Data.BindingMode.OneWay });

			SwatchBorder.SetBinding(Border.BorderBrushProperty, new System.Windows.Data.Binding("SwatchBrush"));

			// DisplaySwatch is converted by a BoolToObjectConverter holding a uniform Thickness of
			// 4, which sets how wide the swatch border is drawn.
			SwatchBorder.SetBinding(Border.BorderThicknessProperty, new System.Windows.Data.Binding("DisplaySwatch")
			{
				Converter = new BoolToObjectConverter(new Thickness(4.0))
			});

			ClipBorder.SetBinding(Border.BorderBrushProperty, new System.Windows.Data.Binding("BorderBrush"));
			State.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding("StateBrush"));

			Thumbnail.SetBinding(Image.SourceProperty, new System.Windows.Data.Binding("ThumbnailImageSource"));
			// Height and width come from their own properties rather than from the image source,
			// so the view model controls the thumbnail's size.
			Thumbnail.SetBinding(HeightProperty, new System.Windows.Data.Binding("ThumbnailImageSourceHeight"));
			Thumbnail.SetBinding(WidthProperty, new System.Windows.Data.Binding("ThumbnailImageSourceWidth"));

			Play.SetBinding(Button.CommandProperty, new System.Windows.Data.Binding("PlayCommand"));
			Stop.SetBinding(Button.CommandProperty, new System.Windows.Data.Binding("StopCommand"));
			Pause.SetBinding(Button.CommandProperty, new System.Windows.Data.Binding("PauseCommand"));

			// The menu items get their commands by binding, like the transport buttons, so they
			// follow whichever clip is the data context.
			Delete.SetBinding(MenuItem.CommandProperty, new System.Windows.Data.Binding("DeleteClipCommand"));
			Edit.SetBinding(MenuItem.CommandProperty, new System.Windows.Data.Binding("EditClipCommand"));
			Show.SetBinding(MenuItem.CommandProperty, new System.Windows.Data.Binding("ShowClipCommand"));
			Recapture.SetBinding(MenuItem.CommandProperty, new System.Windows.Data.Binding("RecaptureClipCommand"));
			PrintClip.SetBinding(MenuItem.CommandProperty, new System.Windows.Data.Binding("PrintClipCommand"));
			StateToolTip.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding("StateToolTip"));
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Only the direct visual parent is changed, and only if it is a FrameworkElement. With
			// no parent, or a parent of another kind, nothing happens.
			var frameworkElement = VisualTreeHelper.GetParent(this) as FrameworkElement;
			if (frameworkElement != null)
			{
				frameworkElement.HorizontalAlignment = HorizontalAlignment.Stretch;
			}
		}
	}
}
