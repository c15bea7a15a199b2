/*
 * Binds a clip list, transport buttons and time-code fields to a PrintClipsViewModel taken from
 * DataContext, and routes drag-and-drop through two decorators. The view model checks and converts
 * incoming drops, accepted drops go to AddClipCommand, and drags inside the list go to
 * MoveClipCommand. The padding, lead-in, trailer and first-clip-start fields sync in both
 * directions, and each write into a control detaches its ValueChanged handler first so the write
 * does not echo back. When DataContext changes, event subscriptions and input gestures move from
 * the old view model to the new one. A rejected drop dims the list and shows a message over the
 * drag area until the drop finishes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Obratia.Soa.Application.Pipeline.Controls;
using Obratia.Soa.Application.Pipeline.Decorators;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using MessageBox = Obratia.Soa.Application.Pipeline.Controls.MessageBox;

namespace Obratia.Soa.Application.Pipeline.View
{
	public partial class PrintClipsView : BaseClipsView
	{
		/// <summary>
		/// Draws an orange text message over the adorned element; it is not hit-test visible, so
		/// mouse and drag input still reach the list underneath.
		/// </summary>
		private class ErrorMessageAdorner : Adorner
		{
			/// <summary>
			/// Looked up once in the constructor; GetAdornerLayer only finds a layer once the
			/// element is in a visual tree, which is why the adorner is built in OnLoaded.
			/// </summary>
			private AdornerLayer adornerLayer;

			private string errorMessage = string.Empty;

			public string ErrorMessage
			{
				get
				{
					return errorMessage;
				}
				set
				{
					// A null assignment is ignored, so the previous message stays and
					// FormattedText in OnRender always gets a string.
					if (value != null)
					{
						errorMessage = value;
					}
				}
			}

			public ErrorMessageAdorner(UIElement adornedElement)
				: base(adornedElement)
			{
				adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
				base.IsHitTestVisible = false;
			}

			public void Show()
			{
				// Removing before adding keeps repeated Show calls from stacking several copies of
				// the adorner in the layer.
				adornerLayer.Remove(this);
				adornerLayer.Add(this);
				// Update makes the layer lay out and redraw its adorners, so the message appears
				// right away.
				adornerLayer.Update();
			}

			public void Hide()
			{
				adornerLayer.Remove(this);
			}

			/// <summary>
			/// Text is wrapped to the adorned element's current width, capped at its height,
			/// centred horizontally and drawn from its top-left corner in 32-unit Arial.
			/// </summary>
			protected override void OnRender(DrawingContext dc)
			{
				Typeface typeface = new Typeface("Arial");
				double num = 32.0;
				FormattedText formattedText = new FormattedText(ErrorMessage, base.Dispatcher.Thread.CurrentCulture, FlowDirection.LeftToRight, typeface, num, Brushes.Orange);
				double width = base.AdornedElement.RenderSize.Width;
				double height = base.AdornedElement.RenderSize.Height;
				formattedText.TextAlignment = TextAlignment.Center;
				formattedText.Trimming = TextTrimming.None;
				formattedText.MaxTextWidth = width;
				formattedText.MaxTextHeight = height;
				dc.DrawText(formattedText, new Point(0.0, 0.0));
			}
		}

		/// <summary>
		/// Created in OnLoaded; the drop callbacks that use it assume the view has already loaded.
		/// </summary>
		private ErrorMessageAdorner invalidClipAdorner;

		/// <summary>
		/// Remembers the view model this view subscribed to, so the subscriptions can be removed
		/// when DataContext changes; most handlers read DataContext directly instead.
		/// </summary>
		private PrintClipsViewModel printClipsViewModel;

		public PrintClipsView()
		{
			InitializeComponent();
			base.Loaded += OnLoaded;
			// Drags handle ClipViewModel items already in the list, while drops expect ClipBase
			// data; with automatic dropping off, each drop is handed to
			// OnDropDecoratorDropRequested.
			DragDecorator.ItemType = typeof(ClipViewModel);
			DragDecorator.MoveItemRequested += OnMoveItemRequested;
			DropDecorator.ItemType = typeof(ClipBase);
			DropDecorator.AutomaticDropEnabled = false;
            DropDecorator.CanDropDataDelegate = OnCanAcceptDropData;
            DropDecorator.ConvertDataObjectDelegate = OnConvertDropData;
            DropDecorator.DropRequested += OnDropDecoratorDropRequested;
            DropDecorator.DropObjectNotSupported += OnDropDecoratorDropObjectNotSupported;
			DropDecorator.DropFinished += OnDropDecoratorDropFinished;
			DataTemplate itemTemplate = GetDataTemplate(typeof(PrintClipView), typeof(ClipViewModel));
			PrintClipsList.ItemTemplate = itemTemplate;
			// These binding paths are relative and resolve against whatever DataContext is set
			// later.
			PrintClipsList.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ClipViewModelCollectionView"));
			PrintClipsList.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedClipViewModel"));
			PrintClipsList.SetBinding(MarkInListBox.IsWritingFramesProperty, new Binding("Activated"));
			PrintClipsList.SetBinding(MarkInListBox.CurrentTapeTimeProperty, new Binding("DocumentModel.CurrentTimeCode"));
			PrintClipsList.SetBinding(MarkInListBox.ReceivedDelayProperty, new Binding("ReceivedDelay"));
			PrintClipsList.SetBinding(MarkInListBox.DocumentMarkInProperty, new Binding("MarkInTimeCode"));
			PrintClipsList.SetBinding(MarkInListBox.DocumentMarkOutProperty, new Binding("MarkOutTimeCode"));
			AddClipCommand.ToolTip = Properties.Resources.AddClipToDocumentToolTip;
			AddClipCommand.SetBinding(ButtonBase.CommandProperty, new Binding("RequestAddClipCommand"));
			RemoveClipCommand.ToolTip = Properties.Resources.RemoveClipFromDocumentToolTip;
			RemoveClipCommand.SetBinding(ButtonBase.CommandProperty, new Binding("RemoveClipCommand"));
			Play.SetBinding(ButtonBase.CommandProperty, new Binding("PlayClipCommand"));
			Pause.SetBinding(ButtonBase.CommandProperty, new Binding("PauseClipCommand"));
			Stop.SetBinding(ButtonBase.CommandProperty, new Binding("StopClipCommand"));
			// Preview handlers on the view receive the clip views' disable and enable requests for
			// dragging before the clips themselves do.
			AddHandler(PrintClipView.PreviewRequestDisableDraggingEvent, new RoutedEventHandler(OnRequestDisableDragging));
			AddHandler(PrintClipView.PreviewRequestEnableDraggingEvent, new RoutedEventHandler(OnRequestEnableDragging));
			FirstClipStart.ToolTip = Properties.Resources.DocumentStartTimeCodeToolTip;
			LeadIn.ToolTip = Properties.Resources.LeadInToolTip;
			ClipPadding.ToolTip = Properties.Resources.PaddingToolTip;
			Trailer.ToolTip = Properties.Resources.TrailerToolTip;
			MarkInCommand.SetBinding(ButtonBase.CommandProperty, new Binding("SetMarkInFromTapeCommand"));
			MarkInCommand.ToolTip = Properties.Resources.DocumentStartTimeFromTapeToolTip;
			GoMarkInCommand.SetBinding(ButtonBase.CommandProperty, new Binding("CueDeviceToMarkInCommand"));
			GoMarkInCommand.ToolTip = Properties.Resources.CueDeviceToStartTimeToolTip;
			DocumentEndText.SetBinding(TextBlock.TextProperty, new Binding("DocumentEndText"));
		}

		~PrintClipsView()
		{
		}

        /// <summary>
        /// Only DataContext changes matter here. In both branches the old view model is
        /// unsubscribed and the gestures are cleared; a context that is not a PrintClipsViewModel
        /// leaves the field null.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (!(e.Property.Name == FrameworkElement.DataContextProperty.Name))
			{
				return;
			}
            
            var printClipsVMNew = DataContext as PrintClipsViewModel;

            if (printClipsVMNew == null)
            {
                if (printClipsViewModel != null)
                {
                    printClipsViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                    printClipsViewModel.RequestRefreshUI -= OnRequestRefreshUI;
                }
                InputBindings.Clear();
                printClipsViewModel = null;
                return;
            }

            if (printClipsViewModel != null)
            {
                printClipsViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                printClipsViewModel.RequestRefreshUI -= OnRequestRefreshUI;
            }
            InputBindings.Clear();
            // DataContext already holds the new view model at this point, so each Update method
            // fills its control from it.
            UpdateFirstClipStartFromViewModel();
			printClipsVMNew.PropertyChanged += OnViewModelPropertyChanged;
			printClipsVMNew.RequestRefreshUI += OnRequestRefreshUI;
			UpdatePaddingFromViewModel();
			UpdateLeadInFromViewModel();
			UpdateTrailerFromViewModel();
			// Gestures come from the view model, so clearing first keeps one set per view model
			// instead of piling them up across DataContext changes.
			InputBindings.AddRange(printClipsVMNew.InputGestures);
			printClipsViewModel = printClipsVMNew;
		}

        /// <summary>
        /// Handles an add-clip request with a file picker and a cannot-add notice with an error
        /// box; every request type, handled or not, is also passed to the base.
        /// </summary>
        protected override bool OnDisplayDialog(object sender, object info)
        {
            if (info is RequestAddClipArgs)
            {
                var args = info as RequestAddClipArgs;

                var fileDialog = new OpenFileDialog()
                {
                    CheckFileExists = true,
                    CheckPathExists = true,
                    Multiselect = true,
                    InitialDirectory = args.InitialFolder,
                    Filter = "Media Files|*.mov;*.mxf"
                };

                // ShowDialog returns a nullable bool; if the dialog is cancelled or closed,
                // ClipPaths keeps whatever value it had before.
                if (fileDialog.ShowDialog() ?? false)
                {
                    // With Multiselect on, FileNames holds every selected .mov or .mxf path.
                    args.ClipPaths = fileDialog.FileNames;
                }
            } else if (info is CannotAddClipArgs)
            {
                var args = info as CannotAddClipArgs;
                MessageBox.Show(System.Windows.Application.Current.MainWindow,
                    args.Reason,
                    Properties.Resources.CouldNotAddClipCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }

            return base.OnDisplayDialog(sender, info);
        }
        
        /// <summary>
        /// Adjusts the document start time that is displayed in the GUI to match the MarkInTimeCode in the view model
        /// </summary>
        private void UpdateFirstClipStartFromViewModel()
        {
            var viewModel = DataContext as PrintClipsViewModel;
            if (viewModel != null)
            {
                // Detaching before the write keeps this update from running
                // OnTimeCodeEntryValueChanged, which would send the same value back through
                // MarkInCommand; the equality check also skips writes that change nothing.
                FirstClipStart.ValueChanged -= OnTimeCodeEntryValueChanged;
                if (viewModel.MarkInTimeCode != FirstClipStart.Value)
                {
                    FirstClipStart.Value = viewModel.MarkInTimeCode;
                }
                FirstClipStart.ValueChanged += OnTimeCodeEntryValueChanged;
            }
        }

		/// <summary>
		/// Dispatches on the property name; note that "Leader" feeds the LeadIn control. Names not
		/// listed are ignored.
		/// </summary>
		private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Padding")
			{
				UpdatePaddingFromViewModel();
				return;
			}
			if (e.PropertyName == "Leader")
			{
				UpdateLeadInFromViewModel();
				return;
			}

			if (e.PropertyName == "Trailer")
			{
				UpdateTrailerFromViewModel();
				return;
			}

			if (e.PropertyName == "EnableControls")
			{
				// This local shadows the field and reads the current DataContext.
				var printClipsViewModel = (DataContext as PrintClipsViewModel);
			    if (printClipsViewModel != null) UpdateDragEnabled(printClipsViewModel.EnableControls);
				return;
			}

			if (e.PropertyName == "MarkInTimeCode")
			{
				UpdateFirstClipStartFromViewModel();
			}
		}

		/// <summary>
		/// Runs only for user edits, because model-driven writes detach it first; it sends the
		/// control's value rather than the event arguments.
		/// </summary>
		private void OnTimeCodeEntryValueChanged(object sender, TimeCodeChangedArgs e)
		{
		    var printClipsViewModel = (DataContext as PrintClipsViewModel);
		    if (printClipsViewModel != null)
		    {
		        printClipsViewModel.MarkInCommand.Execute(FirstClipStart.Value);
		    }
		}

		/// <summary>
		/// Runs once, since it unsubscribes itself; the adorner needs the adorner layer that exists
		/// after loading.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			base.Loaded -= OnLoaded;
			invalidClipAdorner = new ErrorMessageAdorner(DragDecorator);
			invalidClipAdorner.ErrorMessage = Properties.Resources.InvalidPrintClipError;
			// EnableControls gates dropping and the controls panel here; dragging follows it
			// through OnViewModelPropertyChanged.
			DropDecorator.SetBinding(ItemsControlDropDecorator.DropEnabledProperty, new Binding("EnableControls"));
			ControlsPanel.SetBinding(UIElement.IsEnabledProperty, new Binding("EnableControls"));
			// The converter inverts IsCrash, so when IsCrash is true the start field and the
			// mark-in button are disabled.
			FirstClipStart.SetBinding(UIElement.IsEnabledProperty, new Binding("IsCrash")
			{
				Converter = new BoolToOppositeBoolConverter()
			});
			MarkInCommand.SetBinding(UIElement.IsEnabledProperty, new Binding("IsCrash")
			{
				Converter = new BoolToOppositeBoolConverter()
			});
		}

		private void OnRequestRefreshUI(object sender, EventArgs e)
		{
			PrintClipsList.RequestRender();
		}

		/// <summary>
		/// Acts only while controls are enabled. It turns dragging off and selects the clip that
		/// raised the request, which works only when OriginalSource is the PrintClipView itself.
		/// </summary>
		private void OnRequestDisableDragging(object sender, RoutedEventArgs e)
		{
            var printClipsViewModel = (DataContext as PrintClipsViewModel);
            if (printClipsViewModel != null && printClipsViewModel.EnableControls)
            {
                UpdateDragEnabled(false);
                var view = e.OriginalSource as PrintClipView;
                if (view != null)
                {
                    var viewModel = view.DataContext as ClipViewModel;
                    if (viewModel != null)
                    {
                        printClipsViewModel.SelectedClipViewModel = viewModel;
                    }
                }
            }
		}

		/// <summary>
		/// The EnableControls check keeps a clip's request from turning dragging on while the view
		/// model has the controls disabled.
		/// </summary>
		private void OnRequestEnableDragging(object sender, RoutedEventArgs e)
		{
			var printClipsViewModel = (DataContext as PrintClipsViewModel);
		    if (printClipsViewModel != null && printClipsViewModel.EnableControls)
		    {
		        UpdateDragEnabled(true);
		    }
		}

		/// <summary>
		/// Shows the list dimmed with whichever message OnCanAcceptDropData last set.
		/// </summary>
		private void OnDropDecoratorDropObjectNotSupported(object sender, RoutedEventArgs e)
		{
			DimPrintClips();
		}

        /// <summary>
        /// Called when a drop is requested.  This will add a ClipViewModel to the list of clips.
        /// </summary>
        private void OnDropDecoratorDropRequested(object sender, DropRequestedEventArgs args)
        {
            var printClipsViewModel = (DataContext as PrintClipsViewModel);
            if (printClipsViewModel != null)
            {
                printClipsViewModel.AddClipCommand.Execute(args);
            }
        }

		/// <summary>
		/// Restores full opacity and removes the message, which ends the dimming started by
		/// DropObjectNotSupported.
		/// </summary>
		private void OnDropDecoratorDropFinished(object sender, RoutedEventArgs e)
		{
			BrightenPrintClips();
		}

        /// <summary>
        /// Verifies whether the data dropped into the view can be accepted.
        /// </summary>
        private bool OnCanAcceptDropData(IDataObject data)
        {
            var printClipsViewModel = (DataContext as PrintClipsViewModel);

            var isDataSupported = true;
            var isWithinTimeLimit = true;

            if (printClipsViewModel != null)
            {
                isDataSupported = printClipsViewModel.IsDataObjectSupported(data);
                isWithinTimeLimit = !printClipsViewModel.DataObjectExceedsTimeLimit(data);
            }

            if (!isDataSupported)
            {
                // This only sets the text; DimPrintClips displays it later if the drop is
                // rejected.
                invalidClipAdorner.ErrorMessage = Properties.Resources.InvalidPrintClipError;
            }
            else if (!isWithinTimeLimit)
            {
                invalidClipAdorner.ErrorMessage = Properties.Resources.ExceedsPrintDocumentMaxTimeLimit;
            }

            return isDataSupported && isWithinTimeLimit;
        }

        /// <summary>
        /// Returns null when there is no view model to convert with.
        /// </summary>
        private object OnConvertDropData(IDataObject data, Type targetType)
        {
            object convertedValue = null;
            var printClipsViewModel = (DataContext as PrintClipsViewModel);
            if (printClipsViewModel != null)
            {
                convertedValue = printClipsViewModel.ConvertDataObject(data, targetType);
            }
            return convertedValue;
        }

		/// <summary>
		/// Reordering within the list is passed to the view model's move command.
		/// </summary>
		private void OnMoveItemRequested(object sender, MoveItemEventArgs args)
		{
			var printClipsViewModel = (DataContext as PrintClipsViewModel);
            if (printClipsViewModel != null)
            {
                printClipsViewModel.MoveClipCommand.Execute(args);
            }
		}

		private void OnLeadInValueChanged(object sender, TimeCodeChangedArgs e)
		{
		    var printClipsViewModel = (DataContext as PrintClipsViewModel);
		    if (printClipsViewModel != null)
		    {
                // The handler is detached while Leader is assigned, so a write-back into LeadIn
                // during that assignment does not call this method again.
                LeadIn.ValueChanged -= OnLeadInValueChanged;
		        printClipsViewModel.Leader = LeadIn.Value; 
                LeadIn.ValueChanged += OnLeadInValueChanged;
		    }
		}

		private void OnPaddingValueChanged(object sender, TimeCodeChangedArgs e)
		{
            var printClipsViewModel = (DataContext as PrintClipsViewModel);
            if (printClipsViewModel != null)
		    {
                // Same pattern as the lead-in handler, applied to Padding.
                ClipPadding.ValueChanged -= OnPaddingValueChanged;
                printClipsViewModel.Padding = ClipPadding.Value;
                ClipPadding.ValueChanged += OnPaddingValueChanged;
            }
		}

		private void OnTrailerValueChanged(object sender, TimeCodeChangedArgs e)
		{
            var printClipsViewModel = (DataContext as PrintClipsViewModel);
            if (printClipsViewModel != null)
		    {
                // Same pattern as the lead-in handler, applied to Trailer.
                Trailer.ValueChanged -= OnTrailerValueChanged;
                printClipsViewModel.Trailer = Trailer.Value;
                Trailer.ValueChanged += OnTrailerValueChanged;
            }
		}

		private void DimPrintClips()
		{
			// The animation has only a target value, so it starts from the current opacity, and
			// BeginAnimation replaces a running brighten. For example, a list halfway through
			// brightening fades from about 0.75 down to 0.5.
			var doubleAnimation = new DoubleAnimation(0.5, new Duration(TimeSpan.FromMilliseconds(250.0)));
			PrintClipsList.BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
			invalidClipAdorner.Show();
		}

		private void BrightenPrintClips()
		{
			// Returns to full opacity over 250 ms from wherever the dimming animation had reached.
			var doubleAnimation = new DoubleAnimation(1.0, new Duration(TimeSpan.FromMilliseconds(250.0)));
			PrintClipsList.BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
			invalidClipAdorner.Hide();
		}

		/// <summary>
		/// The control is written with its handler detached, so syncing from the model does not
		/// write Padding back.
		/// </summary>
		private void UpdatePaddingFromViewModel()
        {
            var printClipsViewModel = (DataContext as PrintClipsViewModel);
            if (printClipsViewModel != null)
            {
                ClipPadding.ValueChanged -= OnPaddingValueChanged;
                ClipPadding.Value = printClipsViewModel.Padding;
                ClipPadding.ValueChanged += OnPaddingValueChanged;
            }
		}

		/// <summary>
		/// Same detached write for the lead-in control, fed from the view model's Leader.
		/// </summary>
		private void UpdateLeadInFromViewModel()
		{
			var printClipsViewModel = (DataContext as PrintClipsViewModel);
            if (printClipsViewModel != null)
            {
                LeadIn.ValueChanged -= OnLeadInValueChanged;
                LeadIn.Value = printClipsViewModel.Leader;
                LeadIn.ValueChanged += OnLeadInValueChanged;
            }
		}

		/// <summary>
		/// Same detached write for the trailer control.
		/// </summary>
		private void UpdateTrailerFromViewModel()
		{
			var printClipsViewModel = (DataContext as PrintClipsViewModel);
            if (printClipsViewModel != null)
            {
                Trailer.ValueChanged -= OnTrailerValueChanged;
                Trailer.Value = printClipsViewModel.Trailer;
                Trailer.ValueChanged += OnTrailerValueChanged;
            }
		}

		/// <summary>
		/// Affects only dragging; dropping is controlled separately by the EnableControls binding
		/// set in OnLoaded.
		/// </summary>
		private void UpdateDragEnabled(bool enableDrag)
		{
			DragDecorator.DragEnabled = enableDrag;
		}
	}
}
