namespace Obratia.Soa.Application.Pipeline.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Data;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Threading;

	/// <summary>
	/// Calendar-style view of Event Items (content)
	/// </summary>
	[StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(EventSchedulerItem))]
    public class EventScheduler : System.Windows.Controls.ListBox
    {
		private ICommand selectFirstItemCommand;
		private ICommand selectLastItemCommand;
		private ICommand selectNextItemCommand;
		private ICommand selectPreviousItemCommand;
        private ICommand moveClipUpCommand;
        private ICommand moveClipDownCommand;
        private ICommand scrollToCurrentTimeCommand;
        private Dictionary<Key, ICommand> keyUpCommands;
        private Dictionary<Key, ICommand> keyDownCommands;
		private EventPanel itemPanel;
		private ScrollViewer scrollViewer;

		/// <summary>
		/// Seconds per pixel; the default of 121 means one pixel shows 121 seconds.
		/// </summary>
		public static readonly DependencyProperty TimeScaleProperty = DependencyProperty.Register("TimeScale", typeof(double), typeof(EventScheduler), new FrameworkPropertyMetadata(121d));

		/// <summary>
		/// HACK: Originally declared as Read-Only, but Read-Only DPs cannot be bound to!
		/// </summary>
		[Description("HACK: Originally declared as read-only, but read-only DPs cannot be bound to.")]
		public static readonly DependencyProperty VerticalOffsetPercentProperty = DependencyProperty.Register("VerticalOffsetPercent", typeof(double), typeof(EventScheduler), new FrameworkPropertyMetadata(0.0d));

		public static readonly DependencyProperty DesiredTimeIntervalProperty = DependencyProperty.Register("DesiredTimeInterval", typeof(TimeInterval), typeof(EventScheduler), new PropertyMetadata(TimeInterval.SixtyMinutes));

        public static readonly DependencyProperty IsInRecordingModeProperty = DependencyProperty.Register("IsInRecordingMode", typeof(bool), typeof(EventScheduler), new PropertyMetadata(false));
        public static readonly DependencyProperty IsInPreviewModeProperty = DependencyProperty.Register("IsInPreviewMode", typeof(bool), typeof(EventScheduler), new PropertyMetadata(false));
        public static readonly DependencyProperty CurrentFrameTimeProperty = DependencyProperty.Register("CurrentFrameTime", typeof(TimeSpan), typeof(EventScheduler), new FrameworkPropertyMetadata(TimeSpan.FromDays(0.0)));
        public static readonly DependencyProperty LastFrameWriteTimeProperty = DependencyProperty.Register("LastFrameWriteTime", typeof(TimeSpan), typeof(EventScheduler));
		
        // Mouse drag helper fields:
		Point lastMouseScrollPos = new Point();
		/// <summary>
		/// SystemIdle priority keeps auto-scroll ticks behind input and rendering.
		/// </summary>
		DispatcherTimer autoScrollTimer = new DispatcherTimer(DispatcherPriority.SystemIdle);
        TimeRangeSelectedDelegate ef;
        double offsetIntoClip = 0;
		ClipAdjuster clipAdjuster;
		DragDirection selectDirection;
		UserAction currentAction;

		readonly ToolTip clipToolTip = new ToolTip();
        
        /// <summary>
        /// Gets a command that when executed will select the first item that appears in the Scheduler.
        /// </summary>
        public ICommand SelectFirstItem { get { return selectFirstItemCommand; } }

        /// <summary>
        /// Gets a command that when executed will select the last item that appears in the Scheduler.
        /// </summary>
        public ICommand SelectLastItem { get { return selectLastItemCommand; } }

        /// <summary>
        /// Gets a command that when executed will select the next item that appears in the Scheduler.
        /// </summary>
        public ICommand SelectNextItem { get { return selectNextItemCommand; } }

        /// <summary>
        /// Gets a command that when executed will select the previous item that appears in the Scheduler.
        /// </summary>
        public ICommand SelectPreviousItem { get { return selectPreviousItemCommand; } }

        /// <summary>
        /// Gets a command that when executed will scroll the Schedule viewport to the current time.
        /// </summary>
        public ICommand ScrollToCurrentTime { get { return scrollToCurrentTimeCommand; } }

        private bool CanExecuteCommand
        {
            get 
            {
                // Commands are disabled while recording, so clips cannot be selected or moved with
                // keys during capture.
                return IsEnabled && !IsInRecordingMode;
            }
        }

        private bool CanScrollToCurrentTime
        {
            get { return true; }
        }

		private bool OnCanExecuteCommand() 
        {
            return CanExecuteCommand;
		}

		private void OnSelectFirstItem() 
        {
            if (CanExecuteCommand) 
            {
                // Sorts by Start before navigating, so next and previous follow timeline order,
                // not insertion order.
                SortItems();
                Items.MoveCurrentToFirst();
                ScrollIntoView(SelectedItem);
            }
		}

		private void OnSelectLastItem() 
        {
            if (CanExecuteCommand) 
            {
			    SortItems();
			    Items.MoveCurrentToLast();
                ScrollIntoView(SelectedItem);
            }
		}

		private void OnSelectNextItem() 
        {
            if (CanExecuteCommand) 
            {
			    SortItems();

                // Wraps around to the first item when already at the end.
                if (!Items.MoveCurrentToNext())
                {
                    Items.MoveCurrentToFirst();
                }

                ScrollIntoView(SelectedItem);
            }
		}

		private void OnSelectPreviousItem() 
        {
            if (CanExecuteCommand) 
            {
			    SortItems();

                // Wraps around to the last item when already at the start.
                if (!Items.MoveCurrentToPrevious())
                {
                    Items.MoveCurrentToLast();
                }

                ScrollIntoView(SelectedItem);
            }
		}

        private void OnMoveClipUp()
        {
            // A keyboard move steps by half the panel's interval in seconds; for a 60-unit
            // interval that is 30 seconds.
            TimeSpan offset = TimeSpan.FromSeconds((int)itemPanel.ActualTimeInterval / 2.0);
            
            offset = offset.Negate();
            MoveClip(offset);
        }

        private void OnMoveClipDown()
        {
            TimeSpan offset = TimeSpan.FromSeconds((int)itemPanel.ActualTimeInterval / 2.0);
            MoveClip(offset);
        }

        private void OnScrollToCurrentTime()
        {
            if (CanScrollToCurrentTime == true)
            {
                itemPanel.ScrollToCurrentTime();
            }
        }

        private void MoveClip(TimeSpan offset)
        {
            if (CanExecuteCommand == true)
            {
				IEventItem selectedItem = SelectedItem as IEventItem;

                if (selectedItem != null)
                {
					ScrollIntoView(SelectedItem);
					                               
                    ClipAdjuster adjuster = new MovingClipAdjuster(SelectedItem as IEventItem, Items);
                    adjuster.AdjustClip(offset);
                    
					// Release the adjuster -- just for good measure
                    adjuster.Dispose();
					itemPanel.InvalidateVisual();
                }
            }
        }

        private void SortItems()
        {
            Items.SortDescriptions.Clear();
            Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Start", ListSortDirection.Ascending));
        }
		
        /// <summary>
		/// Static constructor
		/// </summary>
		static EventScheduler()
        {
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EventScheduler), new FrameworkPropertyMetadata(typeof(EventScheduler)));

			ItemsPanelTemplate panelTemplate = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(EventPanel)));
			panelTemplate.Seal();
			ItemsControl.ItemsPanelProperty.OverrideMetadata(typeof(EventScheduler), new FrameworkPropertyMetadata(panelTemplate));
		
			// Hack-ette
			// Need to disable framework keyboard navigation or it will interfere with EventScheduler arrow keys
			KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(EventScheduler), new FrameworkPropertyMetadata(KeyboardNavigationMode.None));			
			KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(EventScheduler), new FrameworkPropertyMetadata(KeyboardNavigationMode.None));			
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		public EventScheduler() 
        {
			// Wireup events
			this.Loaded += new RoutedEventHandler(OnSchedulerLoaded);
            // Keeps SelectedItem tied to the view's current item, so the MoveCurrentTo* calls in
            // the selection commands change the selection.
            this.SetValue(Selector.IsSynchronizedWithCurrentItemProperty, true);

            // Initialize commands
            selectFirstItemCommand = new Obratia.Soa.Application.Pipeline.RelayCommand((param) => OnSelectFirstItem(), (param) => OnCanExecuteCommand());
            selectLastItemCommand = new Obratia.Soa.Application.Pipeline.RelayCommand((param) => OnSelectLastItem(), (param) => OnCanExecuteCommand());
            selectNextItemCommand = new Obratia.Soa.Application.Pipeline.RelayCommand((param) => OnSelectNextItem(), (param) => OnCanExecuteCommand());
            selectPreviousItemCommand = new Obratia.Soa.Application.Pipeline.RelayCommand((param) => OnSelectPreviousItem(), (param) => OnCanExecuteCommand());
            moveClipUpCommand = new Obratia.Soa.Application.Pipeline.RelayCommand((param) => OnMoveClipUp());
            moveClipDownCommand = new Obratia.Soa.Application.Pipeline.RelayCommand((param) => OnMoveClipDown());
            scrollToCurrentTimeCommand = new Obratia.Soa.Application.Pipeline.RelayCommand((param) => OnScrollToCurrentTime());

            keyUpCommands = new Dictionary<Key, ICommand>();
			keyUpCommands.Add(Key.Home, selectFirstItemCommand);
            keyUpCommands.Add(Key.End, selectLastItemCommand);
            keyUpCommands.Add(Key.PageUp, selectPreviousItemCommand);
            keyUpCommands.Add(Key.PageDown, selectNextItemCommand);

            keyDownCommands = new Dictionary<Key, ICommand>();
            // Home and End key-down are swallowed so the ListBox's own handling does not run; the
            // real action runs on key-up.
            keyDownCommands.Add(Key.Home, new NullCommand());
            keyDownCommands.Add(Key.End, new NullCommand());
            keyDownCommands.Add(Key.Up, moveClipUpCommand);
            keyDownCommands.Add(Key.Down, moveClipDownCommand);
		}

		/// <summary>
		/// Gets or sets the scale used to layout the schedule items. The scale is expressed in seconds/pixel.
		/// </summary>
		[Description("Gets or sets the scale used to layout the schedule items. The scale is expressed in seconds/pixel.")]
		public double TimeScale
        {
			get { return (double)GetValue(TimeScaleProperty); }
			set { SetValue(TimeScaleProperty, value); }
		}

		/// <summary>
		/// HACK: Originally declared as Read-Only, but Read-Only DPs cannot be bound to!
		/// </summary>
		public double VerticalOffsetPercent
        {
			get { return (double)GetValue(VerticalOffsetPercentProperty); }
			private set { SetValue(VerticalOffsetPercentProperty, value); }
		}

		/// <summary>
		/// Gets or sets the desired time interval to be drawn.
		/// </summary>
		[Description("Gets or sets the desired time interval to be drawn.")]
		public TimeInterval DesiredTimeInterval 
        {
			get { return (TimeInterval)GetValue(DesiredTimeIntervalProperty); }
			set { SetValue(DesiredTimeIntervalProperty, value); }
		}

        public bool IsInRecordingMode
        {
            get { return (bool)GetValue(IsInRecordingModeProperty); }
            set { SetValue(IsInRecordingModeProperty, value); }
        }

        public bool IsInPreviewMode
        {
            get { return (bool)GetValue(IsInPreviewModeProperty); }
            set { SetValue(IsInPreviewModeProperty, value); }
        }

        public TimeSpan CurrentFrameTime
        {
            get { return (TimeSpan)GetValue(CurrentFrameTimeProperty); }
            set { SetValue(CurrentFrameTimeProperty, value); }
        }

        public TimeSpan LastFrameWriteTime
        {
            get { return (TimeSpan)GetValue(LastFrameWriteTimeProperty); }
            set { SetValue(LastFrameWriteTimeProperty, value); }
        }
        
        public void SetVerticalOffsetPercent(double offsetPercent)
        {
			if (itemPanel != null)
			{
				// Scrollable range is content height minus viewport height; a fraction of 0.5 over
				// a 1000 px range gives offset 500.
				double children = itemPanel.ExtentHeight - itemPanel.ViewportHeight;
				double verticalOffset = offsetPercent * children;
				itemPanel.SetVerticalOffset(verticalOffset);
			}
		}

		/// <summary>
		/// OnApplyTemplate
		/// </summary>
		public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

			// Detaches from the old template's ScrollViewer; the new one is attached in the Loaded
			// handler.
			if (scrollViewer != null)
			{
	            scrollViewer.ScrollChanged -= new ScrollChangedEventHandler(OnScrollViewerScrollChanged);
			}

			scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
        }

		/// <summary>
		/// GetContainerForItemOverride
		/// </summary>
		protected override DependencyObject GetContainerForItemOverride()
        {
          	return new EventSchedulerItem();
		}

		/// <summary>
		/// IsItemItsOwnContainerOverride
		/// </summary>
		protected override bool IsItemItsOwnContainerOverride(object item)
        {
			return (item is EventSchedulerItem);
		}

		/// <summary>
		/// OnPropertyChanged
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) 
        {
			base.OnPropertyChanged(e);

			// Frames are received while in either preview or recording mode.
			if ((e.Property.Name == IsInRecordingModeProperty.Name) || (e.Property.Name == IsInPreviewModeProperty.Name))
            {
				if (itemPanel != null)
				{
                    itemPanel.IsReceivingFrames = (IsInPreviewMode || IsInRecordingMode);
				}
            }

			if ((e.Property.Name == Selector.SelectedItemProperty.Name) || (e.Property.Name == ListBox.SelectedItemsProperty.Name) || (e.Property.Name == Selector.SelectedValueProperty.Name))
            {
				 if (itemPanel != null)
				 {
					 itemPanel.InvalidateVisual();
				 }
			}
		}

		/// <summary>
		/// OnScrollViewerScrollChanged - called when the user scrolls the viewer manually.
		/// </summary>
        void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
			if (itemPanel != null)
			{
				VerticalOffsetPercent = itemPanel.VerticalOffsetPercent;
			}
        }

        /// <summary>
        /// OnSchedulerLoaded
        /// </summary>
        private void OnSchedulerLoaded(object sender, RoutedEventArgs e) 
        {
			// Observe the items collection to detect changes
			ICollectionView itemView = Items;

			itemView.CollectionChanged += OnItemCollectionChanged;

			// Get my items panel
			itemPanel = FindItemsPanel(this);

			if (itemPanel != null)
			{
				Binding binding = new Binding();
				binding.Source = this;
				binding.Path = new PropertyPath(TimeScaleProperty);
				binding.Mode = BindingMode.OneWay;

				itemPanel.SetBinding(EventPanel.TimeScaleProperty, binding);

				binding = new Binding();
				binding.Source = this;
				binding.Path = new PropertyPath(DesiredTimeIntervalProperty);
				binding.Mode = BindingMode.OneWay;

				itemPanel.SetBinding(EventPanel.DesiredTimeIntervalProperty, binding);

                binding = new Binding();
                binding.Source = this;
                binding.Path = new PropertyPath(CurrentFrameTimeProperty);
                binding.Mode = BindingMode.OneWay;

                itemPanel.SetBinding(EventPanel.CurrentFrameTimeProperty, binding);

                binding = new Binding();
                binding.Source = this;
                binding.Path = new PropertyPath(LastFrameWriteTimeProperty);
                binding.Mode = BindingMode.OneWay;

                // Binds through this control's LastFrameWriteTimeProperty as the target property
                // on the panel.
                itemPanel.SetBinding(LastFrameWriteTimeProperty, binding);

                itemPanel.IsReceivingFrames = (IsInRecordingMode || IsInPreviewMode);
			}

			if (scrollViewer != null)
			{
                scrollViewer.ScrollChanged += new ScrollChangedEventHandler(OnScrollViewerScrollChanged);
			}

            FocusManager.SetIsFocusScope(this, true);
        }

		EventPanel FindItemsPanel(Visual root) 
        {
			EventPanel itemsPanel = null;
			
            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(root); index++)
            {
				Visual child = VisualTreeHelper.GetChild(root, index) as Visual;

				if (child != null)
				{
					// Matches only a panel whose items owner is this control, so a nested
					// scheduler's panel is not taken.
					if ((child is EventPanel) && Object.ReferenceEquals(ItemsControl.GetItemsOwner(child), this))
                    {
						itemsPanel = child as EventPanel;
						break;
					}
				
                    EventPanel panel = FindItemsPanel(child);

					if (panel != null)
					{
						itemsPanel = panel;
						break;
					}
				}
			}

			return itemsPanel;
		}

        EventSchedulerItem GetItemContainer(IEventItem item) 
        {
			ItemContainerGenerator generator = ItemContainerGenerator;
			EventSchedulerItem result = generator.ContainerFromItem(item) as EventSchedulerItem;

			return result;
		}


        /// <summary>
        /// Fires when a selection of one or more IEventItems has occured, they can be retrieved from the base.SelectedItems collection
        /// </summary>
        public event TimeRangeSelectedDelegate TimeRangeSelected
        {
            add { ef += value; }
            remove { ef -= value; }
        }

		/// <summary>
		/// WrapAroundItemRightClicked
		/// </summary>
		#region WrapAroundItemRightClicked RoutedEvent

		// Expose an event that will be raised whenever a selected scheduler item is right clicked outside its element
		public static readonly RoutedEvent WrapAroundItemRightClickedEvent = EventManager.RegisterRoutedEvent("WrapAroundItemRightClicked", RoutingStrategy.Bubble, typeof(WrapAroundItemRightClickedHandler), typeof(EventScheduler));

		public event WrapAroundItemRightClickedHandler WrapAroundItemRightClicked
        {
			add    { AddHandler (WrapAroundItemRightClickedEvent, value); }
			remove { RemoveHandler (WrapAroundItemRightClickedEvent, value); }
		}
		#endregion

		/// <summary>
		/// OnMouseLeftButtonDown
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) 
        {
        
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
				// In recording mode a click only selects; clips cannot be moved or created.
				if (IsInRecordingMode == true)
				{
					IEventItem eventItem = EventItemMouseIsOver();

					if ((eventItem != null) && (SelectedItem != eventItem))
					{
						SelectedItem = eventItem;
					}
				}
				else
				{
					// Capture keeps move events coming when the pointer leaves the control, which
					// auto-scroll depends on.
					if (CaptureMouse())
					{
						clipAdjuster = MakeClipAdjuster(e);
						// Grab offset in content pixels from the clip start, or from the clip end
						// for a bottom resize. It lets the clip follow the pointer without jumping
						// to the point where it was grabbed.
						offsetIntoClip = e.GetPosition(this).Y + itemPanel.VerticalOffset;

						if (clipAdjuster != null)
						{
							offsetIntoClip -= (clipAdjuster.ItemToAdjust.Start.TotalSeconds) / TimeScale;
							
							if (clipAdjuster is EventScheduler.ResizeBottomClipAdjuster)
							{
								offsetIntoClip -= (clipAdjuster.ItemToAdjust.Duration.TotalSeconds) / TimeScale;
							}
						}

						// A press on empty space starts a time-range drag; a press on a clip
						// starts an adjustment.
						currentAction = (clipAdjuster != null)? UserAction.AdjustingClip : UserAction.SelectTimeRange;
					}
				}
			}
		}

		/// <summary>
		/// OnMouseRightButtonDown
		/// </summary>
		protected override void OnMouseRightButtonDown(MouseButtonEventArgs e) 
        {
        	if (Mouse.RightButton == MouseButtonState.Pressed)
            {
				IEventItem eventItem = EventItemMouseIsOver();
					
				// If item...
				if (eventItem != null)
				{
					// That's not selected...
					if (SelectedItem != eventItem)
					{
						// Select it
						SelectedItem = eventItem;
					}
					else
					{
						// Item was already selected, it will need to fire a
						// WrapAroundItemRightClicked, but only if the mouse pointer
						// isn't over the item's element
						EventSchedulerItem item = ItemContainerGenerator.ContainerFromItem(eventItem) as EventSchedulerItem;
							
						// The routed event fires only when the selected item is right-clicked away
						// from its own element, for example off its horizontal bounds.
						if ((item != null) && !item.IsMouseOver)
                        {
							RaiseEvent(new WrapAroundItemRightClickedArgs(item));
						}
					}
				}
			}

			base.OnMouseRightButtonDown(e);
		}

		/// <summary>
		/// OnMouseMove
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e) 
        {
			UpdateCursor(e);
			
            if ((Mouse.LeftButton == MouseButtonState.Pressed) && IsMouseCaptured)
            {
				switch (currentAction)
                {
					case UserAction.AdjustingClip:
						AdjustClip(e);
						break;
					
                    case UserAction.SelectTimeRange:
						FireTimeRangeSelected(e);
						break;
				}

				if (itemPanel != null)
				{
					itemPanel.InvalidateMeasure();
				}
			}
			if (itemPanel != null)
			{
				itemPanel.InvalidateVisual();
			}
		}

        protected override void OnIsMouseCapturedChanged(DependencyPropertyChangedEventArgs e)
        {
        }

		/// <summary>
		/// OnMouseLeftButtonUp
		/// </summary>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) 
        {
			currentAction = UserAction.None;
            
			if (IsMouseCaptured)
			{
				ReleaseMouseCapture();
			}

			if (clipAdjuster != null)
			{
                // Snap to-grid if control key is down
                if (Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    clipAdjuster.SnapToGrid();
                }

                clipAdjuster = null;
			}
			
            clipToolTip.IsOpen = false;
		}

		/// <summary>
		/// Raises the System.Windows.Controls.Primitives.Selector.SelectionChanged event.
		/// </summary>
		protected override void OnSelectionChanged(SelectionChangedEventArgs e) 
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                // Focuses the container of the first added item so arrow keys reach this control.
                EventSchedulerItem c = GetItemContainer(e.AddedItems[0] as IEventItem);
                if (c != null)
                {
                    c.Focus();
                }
            }

			base.OnSelectionChanged(e);
		}

		/// <summary>
		/// Attempts to make a clip adjuster for the item, if any, under the mouse
		/// </summary>
		ClipAdjuster MakeClipAdjuster(MouseButtonEventArgs e) 
        {
			ClipAdjuster result = null;

            IEventItem eventItem = EventItemMouseIsOver();

			if (eventItem != null)
            {
				double offset = (e.GetPosition(this).Y) + itemPanel.VerticalOffset;
				TimeSpan time = TimeSpan.FromSeconds(offset * TimeScale);
				// The edge grab zone is 7 px, turned into time at the current scale.
				TimeSpan margin = TimeSpan.FromSeconds(7 * TimeScale);
				
				// The start edge is tested before the end, so on a clip shorter than the two
				// margins the top edge wins.
				if (eventItem.WithinStart(time, margin))
                {
					result = new ResizeTopClipAdjuster(eventItem, Items);
				}
                else if (eventItem.WithinEnd(time, margin))
                {
					result = new ResizeBottomClipAdjuster(eventItem, Items);
				}
                else
                {
					result = new MovingClipAdjuster(eventItem, Items);
				}                


				result.MinDuration = TimeSpan.FromSeconds((int)itemPanel.ActualTimeInterval/2.0);
                
                SelectedItem = eventItem;
                EventSchedulerItem c = GetItemContainer(eventItem);
                c.Focus();
            }
			
			return result;
		}

		/// <summary>
		/// Returns whatever item, if any, is under the mouse
		/// </summary>
		IEventItem EventItemMouseIsOver() 
        {
			IEventItem activatedItem = null;
            Point mousePos = Mouse.GetPosition(this);
            mousePos.Y += itemPanel.VerticalOffset;
			// Converts the pointer's content position to a time for hit testing; the first item
			// that contains it and lies under the pointer horizontally is returned.
			TimeSpan time = TimeSpan.FromSeconds(mousePos.Y * TimeScale);
            
            // Iterate though our event items and see if
			// the mouse ptr is over one of them
			foreach (IEventItem eventItem in Items)
			{
				bool isMouseOver = eventItem.Contains(time);
				isMouseOver &= IsPointInItemHorizontalBound(mousePos, eventItem);
				
				if (isMouseOver)
				{
					activatedItem = eventItem;
					break;
				}
			}

			return activatedItem;
		}

        /// <summary>
        /// Raises the KeyDown event.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            ICommand command = null;

            keyDownCommands.TryGetValue(e.Key, out command);

            if (command != null)
            {
                e.Handled = true;
                command.Execute(null);
            }
		}

        /// <summary>
        /// Raises the KeyUp event.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            ICommand command = null;

            keyUpCommands.TryGetValue(e.Key, out command);

            if (command != null)
            {
                command.Execute(null);
                e.Handled = true;
            }
		}

		/// <summary>
		/// Determines whether the given mouse point is within the horizontal bounds of the event 
		/// item's element.
		/// </summary>
		bool IsPointInItemHorizontalBound(Point mousePos, IEventItem item)
        {
			UIElement element = ItemContainerGenerator.ContainerFromItem(item) as UIElement;
            // Expects the item to have a generated container; a virtualised or ungenerated item
            // gives null here.
            GeneralTransform toAncestor = element.TransformToAncestor(this);
			Point leftEdge = toAncestor.Transform(new Point(0, 0));
			Point rightEdge = toAncestor.Transform(new Point(element.RenderSize.Width, 0));

			return(mousePos.X >= leftEdge.X && mousePos.X <= rightEdge.X);
		}

		/// <summary>
		/// Updates the cursor depending on whether it's over an item and
		/// in the top portion of that item or over the bottom.
		/// </summary>
		void UpdateCursor(MouseEventArgs e) 
        {
			IEventItem eventItem = EventItemMouseIsOver();
			
			if (eventItem != null)
			{
				double offset = e.GetPosition(this).Y + itemPanel.VerticalOffset;
				TimeSpan time = TimeSpan.FromSeconds(offset * TimeScale);
				TimeSpan margin = TimeSpan.FromSeconds(7 * TimeScale);
				
				if (eventItem.WithinStart(time, margin))
				{
					Cursor = Cursors.SizeNS;
					return;
				}
				
                if (eventItem.WithinEnd(time, margin))
				{
					Cursor = Cursors.SizeNS;
					return;
				}

                Cursor = Cursors.SizeAll;
				return;
			}
			
            if (Mouse.LeftButton != MouseButtonState.Pressed)
				Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// Turns off the auto-scroll timer if it's on.
		/// </summary>
		void StopAutoScroll() 
        {
			if (autoScrollTimer.IsEnabled)
			{
				autoScrollTimer.Stop();
				// The Tick handler is detached on stop and attached again on start, so it never
				// stacks.
				autoScrollTimer.Tick -= new EventHandler(OnAutoScrollTimerTick);
			}
		}

		/// <summary>
		/// Turns on the auto-scroll timer if it isn't already on.
		/// </summary>
		void StartAutoScroll() 
        {
			if (!autoScrollTimer.IsEnabled)
			{
				lastMouseScrollPos = Mouse.GetPosition(this);
				autoScrollTimer.Interval = TimeSpan.FromMilliseconds(125);
				autoScrollTimer.Tick += new EventHandler(OnAutoScrollTimerTick);
				autoScrollTimer.Start();
			}
		}

		/// <summary>
		/// OnAutoScrollTimerTick
		/// </summary>
		void OnAutoScrollTimerTick(object sender, EventArgs e) 
        {
			if (Mouse.LeftButton == MouseButtonState.Pressed)
			{
	            DoAutoScroll();
			}
			else
			{
				StopAutoScroll();
			}
		}

		/// <summary>
		/// DoAutoScroll
		/// </summary>
		void DoAutoScroll()
        {
			Point mousePos = Mouse.GetPosition(this);
			Rect rectBounds = new Rect(new Point(), RenderSize);
			double dragDistance = mousePos.Y - lastMouseScrollPos.Y;
			lastMouseScrollPos = mousePos;
			// Scrolls only while the pointer is within 15 px outside the edge and not heading back
			// inward. It steps 10 px each 125 ms tick.
			bool mouseAboveBounds = (mousePos.Y < rectBounds.Top) && ((rectBounds.Top - mousePos.Y) <= 15) && (dragDistance <= 0);
			bool mouseBelowBounds = (mousePos.Y > rectBounds.Bottom) && ((mousePos.Y - rectBounds.Bottom) <= 15) && (dragDistance >= 0);

			if (mouseAboveBounds)
			{
				double offset = itemPanel.VerticalOffset - 10;
				itemPanel.SetVerticalOffset(offset);
			}

			else if (mouseBelowBounds)
			{
				double offset = itemPanel.VerticalOffset + 10;
				itemPanel.SetVerticalOffset(offset);
			}

			// Re-applies the clip adjustment after scrolling, because the pointer's content
			// position changed while the mouse did not move.
			AdjustClip(new MouseEventArgs(Mouse.PrimaryDevice, 0));
		}
                
		/// <summary>
		/// Called after the user edited the items collection (by adding or removing elements).
		/// </summary>
		void OnItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) 
        {
			// A range drag raises TimeRangeSelected; if a handler adds exactly one item in
			// response, that item is adopted here and sized for the rest of the drag.
			if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1)
            {
				IEventItem addedItem = e.NewItems[0] as IEventItem;
				
				if (addedItem != null)
                {
					if (currentAction == UserAction.SelectTimeRange)
                    {
						SelectedItem = addedItem;

						// start adjusting the new added item as if the user had 
                        // grabbed this brand new clip
						ItemEdge sizingEdge = (selectDirection == DragDirection.Down)? ItemEdge.Bottom : ItemEdge.Top;
						clipAdjuster = new CreateAndSizeClipAdjustor(addedItem, Items,  sizingEdge);

						// offsetIntoClip still holds the pixel where the drag began. Taking away
						// the new clip's start turns it into a grab offset within the clip, as for
						// a clip grabbed directly.
						offsetIntoClip -= (clipAdjuster.ItemToAdjust.Start.TotalSeconds) / TimeScale;
                        
						if (sizingEdge == ItemEdge.Top)
							offsetIntoClip -= (clipAdjuster.ItemToAdjust.Duration.TotalSeconds) / TimeScale;

						clipAdjuster.MinDuration = TimeSpan.FromSeconds((int)itemPanel.ActualTimeInterval/2.0);

						currentAction = UserAction.AdjustingClip;
					}
				
                    SelectedItem = addedItem;
				}
			}
		}

		/// <summary>
		/// Adjusts the clip that's currently being adjusted (if any) according to latest mouse pos 
		/// (if actually adjusting).
		/// </summary>
		void AdjustClip(MouseEventArgs e) 
        {
			if (clipAdjuster != null && currentAction == UserAction.AdjustingClip)
            {
				// Pixel distance of the pointer below the clip's current start; the clip start
				// moves as the drag goes on, so this is measured afresh against the live Start
				// each time.
				double offsetInto = e.GetPosition(this).Y + itemPanel.VerticalOffset - (clipAdjuster.ItemToAdjust.Start.TotalSeconds) / TimeScale;
				// Converts the pixel difference to seconds, rounded up to whole seconds. With
				// TimeScale 121 s/px, a 2.5 px difference gives 302.5, which becomes 303 seconds.
				double offset = Math.Ceiling((offsetInto - offsetIntoClip) * TimeScale);
				if (clipAdjuster is ResizeTopClipAdjuster)
                {
					TimeSpan newStartTime = clipAdjuster.ItemToAdjust.Start.Add(TimeSpan.FromSeconds((offset)));
					// Full span of the timeline in pixels, as given by MaxTime. It is used to
					// shift the grab offset when the start wraps past either end.
					double newOffset = clipAdjuster.ItemToAdjust.MaxTime.TotalSeconds / TimeScale;

					// A start before MinTime wraps around to the far end, so the grab offset is
					// moved by one full span to keep later drags measured against the wrapped
					// position.
					if (newStartTime < clipAdjuster.ItemToAdjust.MinTime) 
                    {
						offsetIntoClip -= newOffset;
					}

					if (newStartTime > clipAdjuster.ItemToAdjust.MaxTime) 
                    {
						offsetIntoClip += newOffset;
					}
				}
				clipAdjuster.AdjustClip(TimeSpan.FromSeconds((offset)));
				
                DisplayToolTip(clipAdjuster);
				
				Point currentMousePos = e.GetPosition(this);
				if (currentMousePos.Y > RenderSize.Height || (e.GetPosition(this).Y) < 0)
				{
					StartAutoScroll();
				}
				else
				{
					StopAutoScroll();
				}
			}
		}

		/// <summary>
		/// DisplayToolTip
		/// </summary>
		void DisplayToolTip(ClipAdjuster clipAdjuster)
		{
			if ((this.clipAdjuster != null) && (this.clipAdjuster is ResizeBottomClipAdjuster))
			{
				double x = Mouse.GetPosition(this).X;
				// Puts the tooltip at the clip's bottom edge in viewport pixels, the end time
				// scaled by TimeScale minus the scroll offset.
				double y = ((this.clipAdjuster.ItemToAdjust.End.TotalSeconds) / TimeScale) - itemPanel.VerticalOffset;
				
				clipToolTip.PlacementTarget = this;
				clipToolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.RelativePoint;
				clipToolTip.HorizontalOffset = x;
				clipToolTip.VerticalOffset = y;

				clipToolTip.Content = string.Format("{0} - {1}", this.clipAdjuster.ItemToAdjust.Start, this.clipAdjuster.ItemToAdjust.End);

				clipToolTip.IsOpen = true;
			}
		}

		/// <summary>
		/// Fires the TimeRangeSelected event for the mouse's current position (if actually selecting 
		/// a time range).
		/// </summary>
		void FireTimeRangeSelected(MouseEventArgs e) 
        {
			if (currentAction == UserAction.SelectTimeRange)
            {
				double offsetInto = e.GetPosition(this).Y + itemPanel.VerticalOffset - offsetIntoClip;
				double offset = offsetInto * TimeScale;

                // Fires only after the drag covers at least half of the panel's time interval in
                // seconds, and only when a handler is attached.
                if (Math.Abs(offset) >= 0.5 * (int)itemPanel.ActualTimeInterval && ef != null)
				{
					TimeSpan startTime = TimeSpan.FromSeconds((itemPanel.VerticalOffset + e.GetPosition(this).Y) * TimeScale);
					TimeSpan offsetTime = TimeSpan.FromSeconds(Math.Abs(offset));
					// For a downward drag the range starts back at the press point, so the
					// reported start is always the earlier edge.
					TimeSpan time = offset > 0 ? startTime.Subtract(offsetTime) : startTime;					

					selectDirection = offset > 0 ? DragDirection.Down : DragDirection.Up;

                    TimeRangeSelectedArgs args = new TimeRangeSelectedArgs(time, offsetTime);
					ef(this, args);
				}
			}
		}

		enum UserAction 
        {
			None,
			AdjustingClip,
			SelectTimeRange
		};

		enum DragDirection 
        {
			Down,
			Up
		};

		enum ItemEdge 
        {
			Bottom,
			Top
		};

		/// <summary>
		/// Null command used to suppress the keyboard events.
		/// </summary>
        private class NullCommand : ICommand
        {
            #region ICommand Members

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public void Execute(object parameter)
            {
            }

            #endregion
        }

        #region ClipAdjuster base class

        /// <summary>
        /// Used to adjust clips under the mouse.  Create a clip adjuster class for each type of adjustment
        /// </summary>
        private abstract class ClipAdjuster : IDisposable
        {            
            IEventItem itemToAdjust;
            List<IEventItem> eventItems;
            /// <summary>
            /// Defaults apply until a caller sets MinDuration; the scheduler sets it to half the
            /// panel's actual time interval.
            /// </summary>
            TimeSpan minDuration = TimeSpan.FromMinutes(5);
            TimeSpan maxDuration = TimeSpan.FromHours(12);

            /// <summary>
            /// Directions when scanning 
            /// </summary>
            protected enum Direction
            {
                Prev,
                Next
            }

            /// <summary>
            /// Adjust the clip by the amount of time pos
            /// </summary>
            public abstract bool AdjustClip(TimeSpan offset);

            /// <summary>
            /// Snap the clip to the nearest grid position
            /// </summary>
            public abstract void SnapToGrid();

            /// <summary>
            /// Takes a snapshot of the items that implement IEventItem, sorted by start; items
            /// added later are not seen. The base constructor runs before the null checks in
            /// subclasses, so a null items list throws NullReferenceException here, not
            /// ArgumentNullException.
            /// </summary>
            public ClipAdjuster(IEventItem itemToAdjust, IList items)
            {
                this.itemToAdjust = itemToAdjust;

                // Build list of entry items to adjust
                eventItems = new List<IEventItem>(items.Count);

                for (int i = 0; i < items.Count; i++)
                {
                    IEventItem ie = items[i] as IEventItem;
                                        
                    if (ie != null)
                    {
                        eventItems.Add(ie);
                    }
                }

                eventItems.Sort(EventItemComparison);
            }

            /// <summary>
            /// The finalizer only clears references; it releases no unmanaged state.
            /// </summary>
            ~ClipAdjuster()
            {
                Dispose();
            }

            /// <summary>
            /// Gets the item that the clip adjuster is adjusting
            /// </summary>
            public IEventItem ItemToAdjust
            {
                get { return itemToAdjust; }
            }

            List<IEventItem> Items
            {
                get { return eventItems; }
            }

            /// <summary>
            /// Gets or sets the minimum duration of a clip
            /// </summary>
            public virtual TimeSpan MinDuration
            {
                get { return minDuration; }
                set { minDuration = value; }
            }

            /// <summary>
            /// Gets the maximum duration of a clip
            /// </summary>
            public virtual TimeSpan MaxDuration
            {
                get { return maxDuration; }
            }

            /// <summary>
            /// Check to see if any of the other clips intersect the given start and duration.
            /// </summary>
            protected bool IntersectsAnyClips(TimeSpan start, TimeSpan duration)
            {
                // Ensure items are sorted by start
                eventItems.Sort(EventItemComparison);

                // Iterate through my list of events and see if any of them intersect the clip's
                // bounds
                List<IEventItem> intersectingItems = new List<IEventItem>();
                
                foreach (IEventItem item in eventItems)
                {
                    // The item being adjusted is excluded by reference so it never collides with
                    // itself.
                    if ((item != itemToAdjust) && item.Intersects(start, duration))
                    {
                        intersectingItems.Add(item);
                    }
                }

                return intersectingItems.Count > 0;
            }

            /// <summary>
            /// Returns the item that is positioned either immediately after -- or immediately 
            /// before -- the item being adjusted.
            /// </summary>
            protected IEventItem FindImmediateSibling(Direction dir)
            {
                // Ensure items are sorted by start
                eventItems.Sort(EventItemComparison);

                LinkedList<IEventItem> sortedItems = new LinkedList<IEventItem>(eventItems);
                LinkedListNode<IEventItem> itemNode = sortedItems.Find(itemToAdjust);
                // Wraps around: past the last item it returns the first, and before the first it
                // returns the last. The adjusted item must be in the list, otherwise itemNode is
                // null and this throws.
                LinkedListNode<IEventItem> targetNode = (dir == Direction.Next) ? itemNode.Next : itemNode.Previous;

                if (targetNode == null)
                {
                    targetNode = (dir == Direction.Next) ? sortedItems.First : sortedItems.Last;
                }

                return targetNode.Value;
            }

            /// <summary>
            /// Predicate method for sorting event items by start time.
            /// </summary>
            static int EventItemComparison(IEventItem a, IEventItem b)
            {
                if (a.Start < b.Start)
                {
                    return -1;
                }
                else if (a.Start > b.Start)
                {
                    return 1;
                }

                return 0;
            }

            /// <summary>
            /// Releases the references to the adjusted item and the item list.
            /// </summary>
            public void Dispose()
            {
                itemToAdjust = null;

                if (eventItems != null)
                {
                    eventItems.Clear();
                    eventItems = null;
                }
            }

        }

        #endregion

        #region MovingClipAdjuster adjuster

        /// <summary>
        /// Moves the entire clip without resizing 
        /// </summary>
        private class MovingClipAdjuster : ClipAdjuster
        {
            public MovingClipAdjuster(IEventItem itemToAdjust, IList items)
                : base(itemToAdjust, items)
            {
                if (itemToAdjust == null)
                {
                    throw new ArgumentNullException("itemToAdjust");
                }

                if (items == null)
                {
                    throw new ArgumentNullException("items");
                }
            }

            /// <summary>
            /// AdjustClip
            /// </summary>
            public override bool AdjustClip(TimeSpan offset)
            {
                bool result = true;

                TimeSpan newStart = ItemToAdjust.Start.Add(offset);
                TimeSpan duration = ItemToAdjust.Duration;
                
                Direction dir = (offset.Ticks < 0) ? Direction.Prev : Direction.Next;


                if (IntersectsAnyClips(newStart, duration) == true)
                {
                    // Can't move past another clip, so move as far as we can before clipping another item.
                    IEventItem siblingItem = FindImmediateSibling(dir);

                    // Picks a side of the neighbour by its midpoint, using duration shifted right
                    // by one (half). For a sibling at 60 min lasting 30 min, a new start after 75
                    // min lands at its end (90 min), otherwise at 60 min minus this clip's
                    // duration.
                    if (newStart > (siblingItem.Start + new TimeSpan(siblingItem.Duration.Ticks >> 1)))
                    {
                        // Past the sibling's middle, so place the clip right after it
                        newStart = siblingItem.End;
                    }
                    else
                    {
                        // Otherwise back up by the duration so that we're not colliding.
                        newStart = siblingItem.Start.Subtract(duration);
                    }

                    // Reports false when the collision leaves the clip where it already was.
                    result = (ItemToAdjust.Start != newStart);
                }
                
                if (newStart < ItemToAdjust.MinTime)
                {
                    // Wraps a start before MinTime around to the far end by adding it to MaxTime;
                    // a start of -10 minutes becomes MaxTime minus 10 minutes.
                    newStart = ItemToAdjust.MaxTime.Add(newStart);
                }

                // Even after placing the clip beside the sibling it may still hit another clip; in
                // that case nothing changes and false is returned.
                if (IntersectsAnyClips(newStart, duration) == false)
                {
                    ItemToAdjust.Start = newStart;
                    ItemToAdjust.Duration = duration;
                    
                    return result;
                }

                return false;
            }

            /// <summary>
            /// Snap the clip to nearest grid position.
            /// </summary>
            public override void SnapToGrid()
            {
                int minDurationSeconds = (int)MinDuration.TotalSeconds;
                // Adds half a grid step before the integer division so the start rounds to the
                // nearest multiple of MinDuration. With a 300 s grid and a start at 460 s,
                // 460+150=610, and 610/300*300 gives 600. A MinDuration under one second gives a
                // zero divisor and throws.
                int minStartSeconds = (int)ItemToAdjust.Start.TotalSeconds + (minDurationSeconds >> 1);
                int startSeconds = (minStartSeconds / minDurationSeconds) * minDurationSeconds;
                TimeSpan startTime = new TimeSpan(0, 0, startSeconds);

                // Adjust the clip by its difference from the time start time.
                AdjustClip(startTime - ItemToAdjust.Start);
            }
        }

        #endregion

        #region ResizeTopClipAdjuster adjuster

        /// <summary>
        /// Resize a clip as moving the top of the clip.  That is, the bottom edge of the clip does not move.
        /// </summary>
        private class ResizeTopClipAdjuster : ClipAdjuster
        {
            public ResizeTopClipAdjuster(IEventItem itemToAdjust, IList items)
                : base(itemToAdjust, items)
            {
                if (itemToAdjust == null)
                {
                    throw new ArgumentNullException("itemToAdjust");
                }

                if (items == null)
                {
                    throw new ArgumentNullException("items");
                }
            }

            /// <summary>
            /// AdjustClip
            /// </summary>
            public override bool AdjustClip(TimeSpan offset)
            {
                bool result = true;
                TimeSpan end = ItemToAdjust.End;
                TimeSpan newStart = ItemToAdjust.Start.Add(offset);

                if (newStart < ItemToAdjust.MinTime)
                {
                    // Same wrap-around as the moving adjuster: a negative start is counted back
                    // from MaxTime.
                    newStart = ItemToAdjust.MaxTime.Add(newStart);
                }

                TimeSpan newDuration = ItemToAdjust.Duration.Subtract(offset);

                if (IntersectsAnyClips(newStart, newDuration))
                {
                    // We can't move past a clip, so we'll shift the start time to intersect 
                    // with that clip
                    IEventItem siblingItem = FindImmediateSibling(Direction.Prev);
                    // Pins the start to the end of the previous clip, and keeps the end fixed by
                    // taking the start shift out of the duration.
                    newStart = siblingItem.End;
                    TimeSpan deltaStart = newStart.Subtract(ItemToAdjust.Start);

                    // Make sure the new duration is constant with the new start time
                    newDuration = ItemToAdjust.Duration.Subtract(deltaStart);
                    result = false;
                }

                // The duration limits are applied after the collision step, so a minimum duration
                // can still push the start back onto the previous clip.
                if (newDuration < MinDuration)
                {
                    // The end stays put: the start is recomputed from the fixed end.
                    newStart = end.Subtract(MinDuration);
                    newDuration = MinDuration;
                    result = false;
                }
                else if (newDuration > MaxDuration)
                {
                    newDuration = MaxDuration;
                    newStart = end.Subtract(newDuration);
                    result = false;
                }

                ItemToAdjust.Start = newStart;
                ItemToAdjust.Duration = newDuration;
                
                return result;
            }

            /// <summary>
            /// Snap the clip to nearest grid position.
            /// </summary>
            public override void SnapToGrid()
            {
                int minDurationSeconds = (int)MinDuration.TotalSeconds;
                int minStartSeconds = (int)ItemToAdjust.Start.TotalSeconds + (minDurationSeconds >> 1);
                // Rounds the start to the nearest MinDuration multiple in the same way as the
                // moving adjuster. The resize then moves the top edge by the difference.
                int startSeconds = (minStartSeconds / minDurationSeconds) * minDurationSeconds;
                TimeSpan startTime = new TimeSpan(0, 0, startSeconds);

                // Adjust the clip by its difference from the time start time.
                AdjustClip(startTime - ItemToAdjust.Start);
            }
        }

        #endregion

        #region ResizeBottomClipAdjuster adjuster

        /// <summary>
        /// Resize a clip as moving the bottom of the clip.  That is, the top edge of the clip does not move.
        /// </summary>
        private class ResizeBottomClipAdjuster : ClipAdjuster
        {
            public ResizeBottomClipAdjuster(IEventItem itemToAdjust, IList items)
                : base(itemToAdjust, items)
            {
                if (itemToAdjust == null)
                {
                    throw new ArgumentNullException("itemToAdjust");
                }

                if (items == null)
                {
                    throw new ArgumentNullException("items");
                }
            }

            /// <summary>
            /// AdjustClip
            /// </summary>
            public override bool AdjustClip(TimeSpan offset)
            {
                // Adjusting the bottom edge does not affect the start
                bool result = true;
                
                // For this adjuster the offset is the new duration itself, not a delta. The drag
                // code passes the distance from the clip start to the pointer.
                TimeSpan newDuration = offset;

                if (IntersectsAnyClips(ItemToAdjust.Start, newDuration))
                {
                    // We can't move past a clip, so we'll shift the duration to intersect 
                    // with that clip
                    IEventItem siblingItem = FindImmediateSibling(Direction.Next);
                    // Grows or shrinks the clip so its end meets the next clip's start exactly.
                    TimeSpan deltaDuration = siblingItem.Start.Subtract(ItemToAdjust.End);
                    newDuration = ItemToAdjust.Duration.Add(deltaDuration);
                    result = false;
                }

                if (newDuration < MinDuration)
                {
                    newDuration = MinDuration;
                    result = false;
                }
                else if (newDuration > MaxDuration)
                {
                    newDuration = MaxDuration;
                    result = false;
                }

                ItemToAdjust.Duration = newDuration;

                return result;
            }

            /// <summary>
            /// Snap the clip to nearest grid position.
            /// </summary>
            public override void SnapToGrid()
            {
                int minDurationSeconds = (int)MinDuration.TotalSeconds;
                // Rounds the end, not the start, to the nearest grid multiple. The difference from
                // the start is then passed as the new duration, because this adjuster treats its
                // offset as a duration.
                int minStartSeconds = (int)ItemToAdjust.End.TotalSeconds + (minDurationSeconds >> 1);
                int startSeconds = (minStartSeconds / minDurationSeconds) * minDurationSeconds;
                TimeSpan startTime = new TimeSpan(0, 0, startSeconds);

                // Adjust the clip by its difference from the time start time.
                AdjustClip(startTime - ItemToAdjust.Start);
            }
        }

        #endregion

        #region CreateAndSizeClipAdjustor Class

        /// <summary>
        /// Drives a just-created clip through a resize adjuster, so the drag that created it goes
        /// on sizing it from the chosen edge.
        /// </summary>
        private class CreateAndSizeClipAdjustor : ClipAdjuster
        {
            ClipAdjuster wrappedAdjustor;

            /// <summary>
            /// Keeps the wrapped adjuster's minimum in step, since it does the real resizing. If
            /// the edge were neither Bottom nor Top, wrappedAdjustor would stay null and every call
            /// would throw.
            /// </summary>
            public override TimeSpan MinDuration
            {
                get { return base.MinDuration; }
                set
                {
                    base.MinDuration = value;
                    wrappedAdjustor.MinDuration = value;
                }
            }

            public CreateAndSizeClipAdjustor(IEventItem itemToAdjust, IList items, ItemEdge sizingEdge)
                : base(itemToAdjust, items)
            {                
                switch (sizingEdge)
                {
                    case ItemEdge.Bottom:
                        wrappedAdjustor = new ResizeBottomClipAdjuster(itemToAdjust, items);
                        break;
                    case ItemEdge.Top:
                        wrappedAdjustor = new ResizeTopClipAdjuster(itemToAdjust, items);
                        break;
                    default:
                        return;
                }
            }

            /// <summary>
            /// AdjustClip
            /// </summary>
            public override bool AdjustClip(TimeSpan offset)
            {
                return wrappedAdjustor.AdjustClip(offset);
            }

            /// <summary>
            /// Snap the clip to nearest grid position.
            /// </summary>
            public override void SnapToGrid()
            {
                wrappedAdjustor.SnapToGrid();
            }

        }

        #endregion
    }
}
