/*
 * Displays one clip as a card whose parts are all bound in code to the DataContext: title, path,
 * start and end times, a two-value progress bar, swatch and state brushes, thumbnail, transport
 * buttons and context menu commands. Several parts size or hide themselves from the control's own
 * ActualHeight rather than from view model data. Loaded attaches to a ClipViewModel's
 * DisplayContextMenu and PropertyChanged events and builds the glow storyboard, and Unloaded
 * detaches them again. When the view model reports ClipState as Failed, the glow effect pulses.
 */
namespace Obratia.Soa.Application.Pipeline.View
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Shapes;
    using Obratia.Soa.Application.Pipeline.Controls;
    using Obratia.Soa.Application.Pipeline.ViewModel;
    using Obratia.Soa.Pipeline;
    using System.Threading;

    /// <summary>
    /// Interaction logic for ClipView.xaml
    /// </summary>
    public partial class ClipView : UserControl
    {
        /// <summary>
        /// View model captured in Loaded so that Unloaded detaches the same instance it subscribed
        /// to, even if DataContext has changed since; null while the control is unloaded.
        /// </summary>
        private ClipViewModel viewModel;
        /// <summary>
        /// Rebuilt on every Loaded by SetupGlowStoryboard and started by OnViewModelPropertyChanged
        /// when ClipState becomes Failed.
        /// </summary>
        private Storyboard glowStoryboard;
        public ClipView()
        {
            InitializeComponent();

            // Hook up bindings.
            // Populate the header with the clip title view
            this.Title.SetBinding(ContentControl.ContentProperty, new Binding("Title"));
            // Bindings with no Source resolve against the DataContext, so Title's content is the
            // view model's Title object and this template renders it as a ClipTitleView.
            this.Title.ContentTemplate = BaseView.GetDataTemplate(typeof(ClipTitleView), typeof(ClipTitleViewModel));

            this.Path.SetBinding(TextBlock.TextProperty, new Binding("Clip.Path"));
            // The path text's visibility follows this control's own ActualHeight through a
            // converter built with 32, so it reacts to the card's height rather than to view model
            // data.
            this.Path.SetBinding(UIElement.VisibilityProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(ClipView.ActualHeightProperty),
                Converter = new DoubleToVisibilityConverter(32)
            }); 

            this.StartTime.SetBinding(TextBlock.TextProperty, new Binding("StartTime"));
            this.EndTime.SetBinding(TextBlock.TextProperty, new Binding("EndTime"));
            // OneWay because the bar only displays progress; the receiver progress goes to the
            // bar's second value and the writer progress to its main Value.
            this.Progress.SetBinding(DoubleProgressBar.SecondValueProperty, new Binding("Clip.ReceiverProgress") {Mode = BindingMode.OneWay});
            this.Progress.SetBinding(RangeBase.ValueProperty, new Binding("Clip.WriterProgress") { Mode = BindingMode.OneWay });

            this.SwatchBorder.SetBinding(Border.BorderBrushProperty, new Binding("SwatchBrush"));
            // DisplaySwatch switches the swatch border between a 4-unit and a zero thickness, so
            // the swatch brush stays bound while the swatch is hidden.
            this.SwatchBorder.SetBinding(Border.BorderThicknessProperty, new Binding("DisplaySwatch") {Converter = new BoolToObjectConverter(new Thickness(4), new Thickness(0))});

            this.ClipBorder.SetBinding(Border.BorderBrushProperty, new Binding("BorderBrush"));

            this.State.SetBinding(Shape.FillProperty, new Binding("StateBrush"));
            Binding sizeBinding = new Binding()
            {
                Source = this,
                Path = new PropertyPath(ClipView.ActualHeightProperty),
                Converter = new DoubleToDoubleConverter(64, 16, 32)
            };
            // The same height-driven binding feeds both Height and Width, which keeps the state
            // shape square as the card's height changes.
            this.State.SetBinding(HeightProperty, sizeBinding);
            this.State.SetBinding(WidthProperty, sizeBinding);

            this.Thumbnail.SetBinding(Image.SourceProperty, new Binding("ThumbnailImageSource"));
            this.Thumbnail.SetBinding(HeightProperty, new Binding("ThumbnailImageSourceHeight"));
            this.Thumbnail.SetBinding(WidthProperty, new Binding("ThumbnailImageSourceWidth"));
            Binding thumbnailVisibilityBinding = new Binding()
            {
                Source = this,
                Path = new PropertyPath(ClipView.ActualHeightProperty),
                Converter = new DoubleToVisibilityConverter(64)
            };
            // One height-driven visibility binding is shared by the thumbnail, the progress bar
            // and the transport controls so they appear and disappear together.
            this.Thumbnail.SetBinding(UIElement.VisibilityProperty, thumbnailVisibilityBinding);
            this.Progress.SetBinding(UIElement.VisibilityProperty, thumbnailVisibilityBinding);
            this.Controls.SetBinding(UIElement.VisibilityProperty, thumbnailVisibilityBinding);

            this.Play.SetBinding(Button.CommandProperty, new Binding("PlayCommand"));
            this.Stop.SetBinding(Button.CommandProperty, new Binding("StopCommand"));
            this.Pause.SetBinding(Button.CommandProperty, new Binding("PauseCommand"));

            this.Delete.SetBinding(MenuItem.CommandProperty, new Binding("DeleteClipCommand"));
            this.Edit.SetBinding(MenuItem.CommandProperty, new Binding("EditClipCommand"));
            this.Show.SetBinding(MenuItem.CommandProperty, new Binding("ShowClipCommand"));
            this.Recapture.SetBinding(MenuItem.CommandProperty, new Binding("RecaptureClipCommand"));
            this.PrintClip.SetBinding(MenuItem.CommandProperty, new Binding("PrintClipCommand"));
            this.StateToolTip.SetBinding(ContentControl.ContentProperty, new Binding("StateToolTip"));

            // Subscriptions are paired with Unloaded so a view removed from the tree stops
            // listening to its view model and a view that is loaded again subscribes again.
            this.Loaded += ClipView_Loaded;
            Unloaded += new RoutedEventHandler(ClipView_Unloaded);

        }

        void ClipView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.viewModel != null)
            {
                this.viewModel.DisplayContextMenu -= OnDisplayContextMenu;
                this.viewModel.PropertyChanged -= OnViewModelPropertyChanged;

                // Clearing the field lets a later Loaded pick up whatever DataContext is current
                // at that time.
                this.viewModel = null;
            }
        }
        /// <summary>
        /// Event handler that is hooked up in the constructor.
        /// </summary>
        private void ClipView_Loaded(object sender, RoutedEventArgs e)
        {
            // Force all clips to fill 100% width of their parent.
            FrameworkElement container = VisualTreeHelper.GetParent(this) as FrameworkElement;
            
            if (container != null)
            {
                // Only the immediate visual parent is changed; a parent that is not a
                // FrameworkElement is left alone.
                container.HorizontalAlignment = HorizontalAlignment.Stretch;
            }

            ClipViewModel viewModel = this.DataContext as ClipViewModel;
            // A DataContext of any other type leaves the field null, so no events are attached and
            // the glow never starts.
            if (viewModel != null)
            {
                this.viewModel = viewModel;
                this.viewModel.DisplayContextMenu += OnDisplayContextMenu; 
                this.viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }


            // Called on each load, so a view that is unloaded and loaded again gets a fresh name
            // scope and storyboard.
            this.SetupGlowStoryboard();

        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ClipState")
            {
                // Queuing on the dispatcher runs the check and Begin on this control's thread
                // whatever thread raised the event, and after the current work finishes, so
                // glowStoryboard already exists; the delegate re-reads DataContext and ClipState
                // when it runs instead of using the sender.
                Dispatcher.BeginInvoke((ThreadStart)delegate
                {
                    ClipViewModel viewModel = this.DataContext as ClipViewModel;
                    if (viewModel != null && viewModel.ClipState == ClipState.Failed)
                    {
                        // Begin with this as the containing object resolves the target name
                        // GlowEffect through the name scope set on this control.
                        this.glowStoryboard.Begin(this);
                    }
                });
            }
        }

        private void SetupGlowStoryboard()
        {
            NameScope scope = new NameScope();
            // A new NameScope per call means registering GlowEffect never meets a name left from
            // an earlier load; it is attached to the control, the glow, the animation and the
            // storyboard so the TargetName lookup finds StateGlow.
            NameScope.SetNameScope(this, scope);
            NameScope.SetNameScope(this.StateGlow, scope);

            scope.RegisterName("GlowEffect", this.StateGlow);

            DoubleAnimation glowSizeAnimation = new DoubleAnimation()
            {
                To = 20.0f,
                Duration = new Duration(TimeSpan.FromMilliseconds(550))
            };
            NameScope.SetNameScope(glowSizeAnimation, scope);
            glowSizeAnimation.SetValue(Storyboard.TargetNameProperty, "GlowEffect");
            // Animates the GlowSize of StateGlow from its current value to 20 over 550 ms.
            glowSizeAnimation.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(OuterGlowBitmapEffect.GlowSizeProperty));

            // AutoReverse makes each pass 1100 ms (550 up, 550 back), and five repeats give about
            // 5.5 seconds of pulsing; AccelerationRatio 0.9 spends the first 90% of each pass
            // speeding up.
            this.glowStoryboard = new Storyboard()
            {                
                AccelerationRatio = 0.9,
                AutoReverse = true,                
                RepeatBehavior = new RepeatBehavior(5)
            };
            NameScope.SetNameScope(this.glowStoryboard, scope);
            this.glowStoryboard.Children.Add(glowSizeAnimation);
        }

        private void OnDisplayContextMenu(object sender, EventArgs e)
        {
            // Relies on ClipBorder having a ContextMenu; the view model raises DisplayContextMenu
            // to open it from code.
            this.ClipBorder.ContextMenu.IsOpen = true;
        }
    }
}
