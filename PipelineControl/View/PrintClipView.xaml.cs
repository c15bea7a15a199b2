/*
 * Connects a clip's view model to a tile that shows its path, progress, thumbnails, state and a
 * two-ended scrubber with start and end time code editors. Most display values come from bindings
 * set in the constructor, but the scrubber and the time code editors are synced by hand in both
 * directions. A user edit is written to the model as a fraction or time code, and model changes
 * are queued on the dispatcher and written back to the controls with their handlers detached, so
 * no change echoes back. Handlers are attached on Loaded and detached on Unloaded, and a
 * DataContext change while loaded runs both again against the new model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Media;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for PrintClipView.xaml
    /// </summary>
    public partial class PrintClipView : UserControl
    {
        /// <summary>
        /// Tunnelling event raised on this control when a press lands on the scrubber or a time
        /// code editor, so ancestors see it before this control and can stop dragging the tile
        /// while the user scrubs.
        /// </summary>
        public static readonly RoutedEvent PreviewRequestDisableDraggingEvent = EventManager.RegisterRoutedEvent("PreviewRequestDisableDragging", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(PrintClipView));
        public event RoutedEventHandler PreviewDisableDragging
        {
            add { AddHandler(PreviewRequestDisableDraggingEvent, value); }
            remove { RemoveHandler(PreviewRequestDisableDraggingEvent, value); }
        }
    
        /// <summary>
        /// Counterpart raised on the button release that ends such a press, so dragging can be
        /// turned back on; the two are raised in matching pairs through isScrubbing.
        /// </summary>
        public static readonly RoutedEvent PreviewRequestEnableDraggingEvent = EventManager.RegisterRoutedEvent("PreviewRequestEnableDragging", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(PrintClipView));
        public event RoutedEventHandler PreviewRequestEnableDragging
        {
            add { AddHandler(PreviewRequestEnableDraggingEvent, value); }
            remove { RemoveHandler(PreviewRequestEnableDraggingEvent, value); }
        }

        /// <summary>
        /// Model whose handlers were attached on Loaded; Unloaded detaches from this reference
        /// rather than the current DataContext, which may already point elsewhere.
        /// </summary>
        private ClipViewModel clipViewModel = null;

        public PrintClipView()
        {
            InitializeComponent();

            // Use the load/unload view events to reduce memory.
            this.Loaded += new RoutedEventHandler(PrintClipView_Loaded);
            this.Unloaded += new RoutedEventHandler(PrintClipView_Unloaded);

            // Binding paths are relative and have no source, so they resolve against the
            // DataContext, which is expected to be a clip view model.
            this.Path.SetBinding(TextBlock.TextProperty, new Binding("Clip.Path"));
            this.Progress.SetBinding(DoubleProgressBar.SecondValueProperty, new Binding("Clip.ReceiverProgress") { Mode = BindingMode.OneWay });
            this.Progress.SetBinding(DoubleProgressBar.ValueProperty, new Binding("Clip.WriterProgress") { Mode = BindingMode.OneWay });
            this.SwatchBorder.SetBinding(Border.BorderBrushProperty, new Binding("SwatchBrush"));
            // The border thickness comes from DisplaySwatch through a converter built with a
            // uniform 4.0 thickness.
            this.SwatchBorder.SetBinding(Border.BorderThicknessProperty, new Binding("DisplaySwatch") { Converter = new BoolToObjectConverter(new Thickness(4.0)) });
            this.ClipBorder.SetBinding(Border.BorderBrushProperty, new Binding("BorderBrush"));
            this.Thumbnail.SetBinding(Image.SourceProperty, new Binding("ThumbnailImageSource"));
            this.Thumbnail.SetBinding(Image.HeightProperty, new Binding("ThumbnailImageSourceHeight"));
            this.Thumbnail.SetBinding(Image.WidthProperty, new Binding("ThumbnailImageSourceWidth"));
            this.EndThumbnail.SetBinding(Image.SourceProperty, new Binding("MarkOutThumbnailImageSource"));
            this.EndThumbnail.SetBinding(Image.HeightProperty, new Binding("ThumbnailImageSourceHeight"));
            this.EndThumbnail.SetBinding(Image.WidthProperty, new Binding("ThumbnailImageSourceWidth"));

            this.Play.SetBinding(Button.CommandProperty, new Binding("PlayCommand"));
            this.Stop.SetBinding(Button.CommandProperty, new Binding("StopCommand"));
            this.Pause.SetBinding(Button.CommandProperty, new Binding("PauseCommand"));

            this.Delete.SetBinding(MenuItem.CommandProperty, new Binding("DeleteClipCommand"));
            this.Show.SetBinding(MenuItem.CommandProperty, new Binding("ShowClipCommand"));
            this.Recapture.SetBinding(MenuItem.CommandProperty, new Binding("RecaptureClipCommand"));

            this.Duration.SetBinding(TextBlock.TextProperty, new Binding("PrintClipDurationText"));
            this.ClipStartTimeCode.SetBinding(IsEnabledProperty, new Binding("EnableControls"));
            this.ClipEndTimeCode.SetBinding(IsEnabledProperty, new Binding("EnableControls"));
            this.Scrubber.SetBinding(IsEnabledProperty, new Binding("EnableControls"));
            this.State.SetBinding(Rectangle.FillProperty, new Binding("StateBrush"));
            // The source is this control, not the DataContext, so the state marker follows the
            // tile's rendered height through the converter.
            Binding stateSizeBinding = new Binding()
            {
                Source = this,
                Path = new PropertyPath("ActualHeight"),
                Converter = new DoubleToDoubleConverter(64.0, 16.0, 32.0)
            };
            // The same binding feeds both height and width, so the marker's two sides always get
            // the same value.
            this.State.SetBinding(Rectangle.HeightProperty, stateSizeBinding);
            this.State.SetBinding(Rectangle.WidthProperty, stateSizeBinding);
            this.State.SetBinding(Rectangle.VisibilityProperty, new Binding("FailedVisibility"));
            this.StateToolTip.SetBinding(ContentControl.ContentProperty, new Binding("StateToolTip"));
        }

        /// <summary>
        /// Every handler attached in the loaded path is removed here, and the
        /// model reference is dropped. The loaded and unloaded handlers stay attached, so a
        /// view that is unloaded and then loaded again subscribes anew.
        /// </summary>
        private void PrintClipView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a newly built delegate works because delegates to the same method on the
            // same target compare equal, so this detaches the one added on Loaded.
            Scrubber.StartValueChanged -= new RoutedEventHandler(OnScrubberStartValueChanged);
            Scrubber.EndValueChanged -= new RoutedEventHandler(OnScrubberEndValueChanged);
            ClipStartTimeCode.ValueChanged -= new EventHandler<Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs>(OnClipStartTimeCodeValueChanged);
            ClipEndTimeCode.ValueChanged -= new EventHandler<Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs>(OnClipEndTimeCodeValueChanged);
            if (clipViewModel != null)
            {
                clipViewModel.PropertyChanged -= new PropertyChangedEventHandler(OnViewModelPropertyChanged);
                clipViewModel.DisplayDialog -= OnDisplayDialog;
                clipViewModel = null;
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Each rectangle is in its control's own coordinates, starting at 0,0, so the hit test
            // uses the mouse position relative to that control.
            Rect scrubberRect = new Rect(new Point(0.0, 0.0), Scrubber.RenderSize);
            Rect clipStartRect = new Rect(new Point(0.0, 0.0), ClipStartTimeCode.RenderSize);
            Rect clipEndRect = new Rect(new Point(0.0, 0.0), ClipEndTimeCode.RenderSize);

            // A disabled control does not count, so pressing on a greyed-out scrubber still lets
            // the tile be dragged.
            bool scrubbing = scrubberRect.Contains(e.GetPosition(Scrubber)) && Scrubber.IsEnabled;
            scrubbing |= clipStartRect.Contains(e.GetPosition(ClipStartTimeCode)) && ClipStartTimeCode.IsEnabled;
            scrubbing |= clipEndRect.Contains(e.GetPosition(ClipEndTimeCode)) && ClipEndTimeCode.IsEnabled;
    
            if (scrubbing)
            {
                this.isScrubbing = true;
                this.RaiseEvent(new RoutedEventArgs(PreviewRequestDisableDraggingEvent));
            }
    
            // The base call runs whether or not scrubbing began, and the event is not marked
            // handled, so the scrubber still gets the press.
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Only a release that follows a scrubbing press raises the enable event, so an
            // unrelated release never re-enables dragging.
            if (this.isScrubbing)
            {
                this.isScrubbing = false;
                this.RaiseEvent(new RoutedEventArgs(PreviewRequestEnableDraggingEvent));
            }
    
            base.OnPreviewMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Set only by a press that hit an enabled scrubber or time code editor, and cleared by the
        /// next left button release.
        /// </summary>
        bool isScrubbing = false;


        private void PrintClipView_Loaded(object sender, RoutedEventArgs e)
        {
            // Workaround for canvas none-sizing issue
            // what we are basically doing is re-initializing this particular container to a state where
            // it can calculate its own size
            FrameworkElement parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
            if (parent != null)
            {
                // Stretches the parent so it can size this view.
                parent.HorizontalAlignment = HorizontalAlignment.Stretch;
            }

            ClipViewModel viewModel = this.DataContext as ClipViewModel;
            if (viewModel != null)
            {
                clipViewModel = viewModel;
                // Removing before adding keeps a single DisplayDialog subscription, even when
                // OnPropertyChanged has already attached one for this model.
                viewModel.DisplayDialog -= OnDisplayDialog;
                viewModel.DisplayDialog += OnDisplayDialog;
                viewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnViewModelPropertyChanged);
    
                // Model positions are fractions of the scrubber's span; with Minimum 0, Maximum
                // 100 and ScrubberStartPercent 0.25, StartValue becomes 25.
                double MaxMinusMin = Math.Abs(Scrubber.Maximum - Scrubber.Minimum);
                this.Scrubber.StartValue = viewModel.ScrubberStartPercent * MaxMinusMin;
                this.Scrubber.EndValue = viewModel.ScrubberEndPercent * MaxMinusMin;
    
                // Attached only after the initial values are set, so the assignments above do not
                // write straight back to the model.
                this.Scrubber.StartValueChanged += new RoutedEventHandler(OnScrubberStartValueChanged);
                this.Scrubber.EndValueChanged += new RoutedEventHandler(OnScrubberEndValueChanged);
    
                // SmallChange becomes one frame's share of the span, e.g. a span of 100 over 250
                // frames gives 0.4 per step; with zero frames it is left as it was.
                if (viewModel.TotalFrames != 0)
                {
                    Scrubber.SmallChange = MaxMinusMin / (double)viewModel.TotalFrames;
                }
    
                // As with the scrubber, each editor's value is set before its ValueChanged handler
                // is attached.
                ClipStartTimeCode.Value = viewModel.StartTimeCode;
                ClipStartTimeCode.ValueChanged += new EventHandler<Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs>(OnClipStartTimeCodeValueChanged);
                
               ClipEndTimeCode.Value = viewModel.EndTimeCode;
               ClipEndTimeCode.ValueChanged += new EventHandler<Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs>(OnClipEndTimeCodeValueChanged);
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The update is queued on the application dispatcher at Normal priority rather than
            // run inline, so the controls are changed on that dispatcher's thread after the
            // raising call returns.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                (ThreadStart)delegate()
                {
                    // The DataContext is read when the queued work runs, not when the event was
                    // raised; if it is no longer a clip view model nothing is updated.
                    ClipViewModel viewModel = this.DataContext as ClipViewModel;
                    if (viewModel != null)
                    {
                        // The fraction and the time code of an end are kept in step, so a change
                        // to either refreshes both the editor and the scrubber thumb for that end;
                        // any other property name is ignored.
                        if (e.PropertyName == "ScrubberStartPercent" || e.PropertyName == "StartTimeCode")
                        {
                            UpdateClipStartFromViewModel();
                            UpdateScrubberStartFromViewModel();
                        }
                        else
                        {
                            if (e.PropertyName == "ScrubberEndPercent" || e.PropertyName == "EndTimeCode")
                            {
                                UpdateClipEndFromViewModel();
                                UpdateScrubberEndFromViewModel();
                            }
                        }
                    }
                }
            );
        }

        #region Event Listeners

        private void OnScrubberStartValueChanged(object sender, RoutedEventArgs e)
        {
            ClipViewModel viewModel = this.DataContext as ClipViewModel;
            if (viewModel != null)
            {
                // Inverse of the mapping on Loaded: a StartValue of 25 on a span of 100 stores
                // 0.25 in the model.
                double maxMinusMin = Math.Abs(Scrubber.Maximum - Scrubber.Minimum);
                double startPercent = Scrubber.StartValue / maxMinusMin;
                viewModel.ScrubberStartPercent = startPercent;
            }
        }

        private void OnScrubberEndValueChanged(object sender, RoutedEventArgs e)
        {
            ClipViewModel viewModel = this.DataContext as ClipViewModel;
            if (viewModel != null)
            {
                double maxMinusMin = Math.Abs(Scrubber.Maximum - Scrubber.Minimum);
                double endPercent = Scrubber.EndValue / maxMinusMin;
                viewModel.ScrubberEndPercent = endPercent;
            }
        }

        /// <summary>
        /// Leads to a model change that is queued back through OnViewModelPropertyChanged, where
        /// the compare in UpdateClipStartFromViewModel stops it when the editor already holds that
        /// value.
        /// </summary>
        private void OnClipStartTimeCodeValueChanged(object sender, Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs e)
        {
            ClipViewModel viewModel = this.DataContext as ClipViewModel;
            if (viewModel != null)
            {
                // Detached while the model is written, so any change the write makes to this
                // editor during the assignment does not re-enter this handler.
                this.ClipStartTimeCode.ValueChanged -= new EventHandler<Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs>(OnClipStartTimeCodeValueChanged);
                viewModel.StartTimeCode = this.ClipStartTimeCode.Value;
                this.ClipStartTimeCode.ValueChanged += new EventHandler<Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs>(OnClipStartTimeCodeValueChanged);
            }
        }

        private void OnClipEndTimeCodeValueChanged(object sender, Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs e)
        {
            ClipViewModel viewModel = this.DataContext as ClipViewModel;
            if (viewModel != null)
            {
                this.ClipEndTimeCode.ValueChanged -= new EventHandler<Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs>(OnClipEndTimeCodeValueChanged);
                viewModel.EndTimeCode = this.ClipEndTimeCode.Value;
                this.ClipEndTimeCode.ValueChanged += new EventHandler<Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs>(OnClipEndTimeCodeValueChanged);
            }
        }

        #endregion // Event Listeners

        #region ViewModel Updating

        /// <summary>
        /// Writes the model's start time code into the editor only when it differs, with the
        /// editor's handler detached so the write is not sent back to the model.
        /// </summary>
        private void UpdateClipStartFromViewModel()
        {
            ClipViewModel viewModel = this.DataContext as ClipViewModel;
            if (viewModel != null)
            {
                TimeCode timeCode = viewModel.StartTimeCode;
                if (this.ClipStartTimeCode.Value != timeCode)
                {
                    this.ClipStartTimeCode.ValueChanged -= new EventHandler<Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs>(OnClipStartTimeCodeValueChanged);
                    this.ClipStartTimeCode.Value = timeCode;
                    this.ClipStartTimeCode.ValueChanged += new EventHandler<Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs>(OnClipStartTimeCodeValueChanged);
                }
            }
        }

        private void UpdateClipEndFromViewModel()
        {
            ClipViewModel viewModel = this.DataContext as ClipViewModel;
            if (viewModel != null)
            {
                TimeCode timeCode = viewModel.EndTimeCode;
                if (this.ClipEndTimeCode.Value != timeCode)
                {
                    this.ClipEndTimeCode.ValueChanged -= new EventHandler<Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs>(OnClipEndTimeCodeValueChanged);
                    this.ClipEndTimeCode.Value = timeCode;
                    this.ClipEndTimeCode.ValueChanged += new EventHandler<Obratia.Soa.Application.Pipeline.ViewModel.TimeCodeChangedArgs>(OnClipEndTimeCodeValueChanged);
                }
            }
        }

        /// <summary>
        /// Converts the model's start fraction back to a scrubber value and assigns it only on a
        /// change; detaching the handler during the write keeps view and model from updating each
        /// other in a loop.
        /// </summary>
        private void UpdateScrubberStartFromViewModel()
        {
            ClipViewModel viewModel = this.DataContext as ClipViewModel;
            if (viewModel != null)
            {
                double maxMinusMin = Math.Abs(Scrubber.Maximum - Scrubber.Minimum);
                double scrubberStart = viewModel.ScrubberStartPercent * maxMinusMin;
                // Exact double comparison; a value that matches skips the write and its event
                // entirely.
                if (Scrubber.StartValue != scrubberStart)
                {
                    Scrubber.StartValueChanged -= new RoutedEventHandler(OnScrubberStartValueChanged);
                    Scrubber.StartValue = scrubberStart;
                    Scrubber.StartValueChanged += new RoutedEventHandler(OnScrubberStartValueChanged);
                }
            }
        }

        /// <summary>
        /// Same as the start side, using ScrubberEndPercent and EndValue.
        /// </summary>
        private void UpdateScrubberEndFromViewModel()
        {
            ClipViewModel viewModel = this.DataContext as ClipViewModel;
            if (viewModel != null)
            {
                double maxMinusMin = Math.Abs(Scrubber.Maximum - Scrubber.Minimum);
                double scrubberEnd = viewModel.ScrubberEndPercent * maxMinusMin;
                if (Scrubber.EndValue != scrubberEnd)
                {
                    Scrubber.EndValueChanged -= new RoutedEventHandler(OnScrubberEndValueChanged);
                    Scrubber.EndValue = scrubberEnd;
                    Scrubber.EndValueChanged += new RoutedEventHandler(OnScrubberEndValueChanged);
                }
            }
        }

        #endregion

        #region Dialog

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only DataContext changes are acted on; every other property passes through to the
            // base alone.
            if (e.Property.Name == FrameworkElement.DataContextProperty.Name)
            {
                // Moves the dialog subscription from the old model to the new one, so requests
                // from the old model stop reaching this view.
                ClipViewModel viewModel = e.OldValue as ClipViewModel;
                if (viewModel != null)
                {
                    viewModel.DisplayDialog -= OnDisplayDialog;
                }
                viewModel = e.NewValue as ClipViewModel;
                if (viewModel != null)
                {
                    viewModel.DisplayDialog += OnDisplayDialog;
                }
                // While loaded, the unload and load steps run again to move every handler to the
                // new model; neither reads its event arguments, so null is passed. Unloaded
                // detaches from clipViewModel and Loaded removes before adding, so the new model
                // ends up with one dialog handler.
                if (this.IsLoaded)
                {
                    PrintClipView_Unloaded(this, null);
                    PrintClipView_Loaded(this, null);
                }
            }
        }

        /// <summary>
        /// Display a dialog in response to a view model request.
        /// </summary>
        /// <param name="info">Contains information about the dialog.</param>
        protected bool OnDisplayDialog(object sender, object info)
        {
            // Only a string pair is shown, with the main window as owner and the pair's Value
            // passed before its Key; true tells the model a message box was shown, and any other
            // payload returns false with nothing shown.
            if (info is KeyValuePair<string, string>)
            {
                KeyValuePair<string, string> keyValue = (KeyValuePair<string, string>)info;
                Obratia.Soa.Application.Pipeline.Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow,
                    keyValue.Value,
                    keyValue.Key,
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return true;
            }
            return false;
        }

        #endregion
    }
}
