/*
 * Shows one wall item: its name, image, two level meters, time code and status, all bound by path
 * to the item's view model, plus a context menu for removal, activation, capture and properties.
 * Removal is announced as a bubbling routed event, so an ancestor performs the actual removal.
 * Commands and the wiggle handler are wired once, on first load, because they need the view model
 * from DataContext. After that, the view model can trigger a short rotating wiggle through
 * RequestWiggle. Properties opens a modal window on the same view model and flags it while the
 * dialog is open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Obratia.Soa.Application.Pipeline.ViewModel;

namespace Obratia.Soa.Application.Pipeline.View
{
	/// <summary>
	/// Carries no data beyond the event identity; handlers can find the originating item through
	/// the args' Source.
	/// </summary>
	public class RemoveFromWallArgs : RoutedEventArgs
	{
		public RemoveFromWallArgs() : base(VideoWallItemView.RemoveFromWallEvent) {}
	}

	public partial class VideoWallItemView : UserControl
	{
		/// <summary>
		/// The bubble strategy lets any ancestor element handle removal for all items with one
		/// handler.
		/// </summary>
		public static readonly RoutedEvent RemoveFromWallEvent = EventManager.RegisterRoutedEvent("RemoveFromWall", RoutingStrategy.Bubble, typeof(RemoveFromWallEventHandler), typeof(VideoWallItemView));

		public event RemoveFromWallEventHandler RemoveFromWall
		{
			add { AddHandler(RemoveFromWallEvent, value); }
			remove { RemoveHandler(RemoveFromWallEvent, value); }
		}

		public VideoWallItemView()
		{
			InitializeComponent();
			DocumentName.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("DisplayName"));
			Image.SetBinding(System.Windows.Controls.Image.SourceProperty, new System.Windows.Data.Binding("ImageSource"));
			// OneWay means the image size follows the view model and is never written back.
			System.Windows.Data.Binding binding = new System.Windows.Data.Binding("ImageSourceWidth") { Mode = System.Windows.Data.BindingMode.OneWay};
			Image.SetBinding(System.Windows.Controls.Image.WidthProperty, binding);
			binding = new System.Windows.Data.Binding("ImageSourceHeight") { Mode = System.Windows.Data.BindingMode.OneWay};
			Image.SetBinding(System.Windows.Controls.Image.HeightProperty, binding);

			// Each channel meter uses three rectangles bound to the same average level, and
			// MaxHeight caps each one: green at GreenLevel, yellow at YellowLevel, red at the
			// image height. With GreenLevel 40, YellowLevel 70 and a level of 55, for example,
			// green is clipped to 40 while yellow and red draw 55.
			Channel1ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevel1"));
			Channel1ProgressBarGreen.SetBinding(Rectangle.MaxHeightProperty, new System.Windows.Data.Binding("GreenLevel"));
			Channel1ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevel1"));
			Channel1ProgressBarYellow.SetBinding(Rectangle.MaxHeightProperty, new System.Windows.Data.Binding("YellowLevel"));
			Channel1ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevel1"));
			Channel1ProgressBarRed.SetBinding(Rectangle.MaxHeightProperty, new System.Windows.Data.Binding("ImageSourceHeight"));

			Channel2ProgressBarGreen.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevel2"));
			Channel2ProgressBarGreen.SetBinding(Rectangle.MaxHeightProperty, new System.Windows.Data.Binding("GreenLevel"));
			Channel2ProgressBarYellow.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevel2"));
			Channel2ProgressBarYellow.SetBinding(Rectangle.MaxHeightProperty, new System.Windows.Data.Binding("YellowLevel"));
			Channel2ProgressBarRed.SetBinding(Rectangle.HeightProperty, new System.Windows.Data.Binding("AverageLevel2"));
			Channel2ProgressBarRed.SetBinding(Rectangle.MaxHeightProperty, new System.Windows.Data.Binding("ImageSourceHeight"));

			TimeCodeText.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("CurrentTimeCodeText"));
			// StatusColor drives both the status area's visibility, through
			// NullToVisibilityConverter, and the status text color.
			StatusGrid.SetBinding(Grid.VisibilityProperty, new System.Windows.Data.Binding("StatusColor") { Converter = new NullToVisibilityConverter() });
			StatusText.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("StatusText"));
			StatusText.SetBinding(TextBlock.ForegroundProperty, new System.Windows.Data.Binding("StatusColor"));

			RemoveMenuItem.Click += OnRemoveFromWallClick;
			PropertiesMenuItem.Click += OnPropertiesClick;
			Loaded += OnLoaded;
		}

		void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Detaching first keeps a later reload from rebuilding the animation or subscribing to
			// RequestWiggle a second time.
			Loaded -= OnLoaded;
			SetupWiggleAnimation();
			var vm = DataContext as VideoWallItemViewModel;
			// If the DataContext is not a VideoWallItemViewModel at first load, the menu commands
			// stay unset and wiggle requests are never received.
			if(vm != null)
			{
				vm.RequestWiggle += OnRequestWiggle;
				// Each command gets the view model as its parameter, so the command knows which
				// item to act on.
				ActivateMenuItem.Command = VideoWallCommands.ActivateWallItem;
				ActivateMenuItem.CommandParameter = vm;
				DeactivateMenuItem.Command = VideoWallCommands.DeactivateWallItem;
				DeactivateMenuItem.CommandParameter = vm;
				StartCaptureMenuItem.Command = VideoWallCommands.StartCapture;
				StartCaptureMenuItem.CommandParameter = vm;
				StopCaptureMenuItem.Command = VideoWallCommands.StopCapture;
				StopCaptureMenuItem.CommandParameter = vm;
			}
		}
		
		void OnRequestWiggle(object sender, EventArgs args)
		{
			// Passing this as the containing object lets the target name WiggleRotation resolve in
			// the name scope built by SetupWiggleAnimation.
			wiggleStoryboard.Begin(this);
		}

		Storyboard wiggleStoryboard;
		void SetupWiggleAnimation()
		{
			// A name scope on this control is needed because the storyboard targets the transform
			// by name, which must be registered in a scope.
			NameScope nScope = new NameScope();
			NameScope.SetNameScope(this, nScope);
			
			var rotation = new RotateTransform { Angle = 0, CenterX = 0, CenterY = 0 };
			// Replaces any RenderTransform already on this control; with CenterX and CenterY at 0,
			// the rotation pivots on the top-left corner.
			this.RenderTransform = rotation;
			NameScope.SetNameScope(rotation, nScope);
			nScope.RegisterName("WiggleRotation", rotation);

			DoubleAnimationUsingKeyFrames daukf = new DoubleAnimationUsingKeyFrames();
			// The angle goes from 0 to 5 degrees by 0.125 s, back to 0 at 0.25 s, to -5 at 0.5 s
			// and back to 0 at 0.625 s. One cycle therefore lasts 0.625 s, and three repeats last
			// 1.875 s.
			daukf.KeyFrames.Add(new LinearDoubleKeyFrame(5, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.125))));
			daukf.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.25))));
			daukf.KeyFrames.Add(new LinearDoubleKeyFrame(-5, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))));
			daukf.KeyFrames.Add(new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.625))));
			NameScope.SetNameScope(daukf, nScope);

			Storyboard.SetTargetName(daukf, "WiggleRotation");
			Storyboard.SetTargetProperty(daukf, new PropertyPath(RotateTransform.AngleProperty));
			// FillBehavior.Stop returns the angle to its base value of 0 once the three repeats
			// finish.
			wiggleStoryboard = new Storyboard() { FillBehavior = FillBehavior.Stop, RepeatBehavior = new RepeatBehavior(3) };
			NameScope.SetNameScope(wiggleStoryboard, nScope);
			wiggleStoryboard.Children.Add(daukf);
		}

		void OnRemoveFromWallClick(object sender, RoutedEventArgs e)
		{
			// The event starts bubbling from this control; the view itself removes nothing.
			RaiseEvent(new RemoveFromWallArgs());
		}

		void OnPropertiesClick(object sender, RoutedEventArgs e)
		{
			var ppw = new VideoWallItemPropertiesWindow();
			ppw.Owner = Window.GetWindow(this);
			// The DataContext must be a VideoWallItemViewModel, because the as-cast yields null
			// otherwise and the next line throws.
			VideoWallItemViewModel vm = DataContext as VideoWallItemViewModel;
			vm.IsPropertyDialogOpen = true;
			ppw.Title = vm.DisplayName + " Properties";
			ppw.DataContext = vm;
			// ShowDialog blocks until the window closes, so IsPropertyDialogOpen stays true for as
			// long as the dialog is open.
			ppw.ShowDialog();
			vm.IsPropertyDialogOpen = false;
		}
	}
}
