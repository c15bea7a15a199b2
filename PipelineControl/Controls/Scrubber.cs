/*
 * A WPF range control with two edges, a start value and an end value on the range
 * Minimum..Maximum. A templated DoubleTrack shows the two edges as thumbs, which can be dragged,
 * nudged with arrow keys or moved through the routed commands. Each value is kept both here and in
 * the track: StartValue/EndValue changes are pushed into the track, and the track's
 * SelectedRangeChanged event copies its values back. Each side writes only when the values differ.
 * Drag, key and command edits all go through OnModifyStart or OnModifyEnd, which change the track
 * and record which edge moved last, so edits are dropped until a template supplies the track.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Obratia.Soa.Application.Pipeline.Controls.Primitives;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// The template may leave out either part; without PART_Outline no outline sizing happens, and
    /// without PART_DoubleTrack every value edit from drags, keys or commands is dropped.
    /// </summary>
    [TemplatePart(Name = "PART_Outline", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_DoubleTrack", Type = typeof(DoubleTrack))]
    public class Scrubber : RangeBase
    {
        #region Fields
        /// <summary>
        /// Null until a template with PART_DoubleTrack is applied, and assigned only through the
        /// DoubleTrack property so the SelectedRangeChanged subscription follows the instance.
        /// </summary>
        private DoubleTrack doubleTrack;
        private FrameworkElement outline;

        /// <summary>
        /// Which edge OnModifyStart or OnModifyEnd moved most recently; ChangeStartOrEnd uses it
        /// when neither thumb has focus. Setting StartValue or EndValue directly, for example
        /// through a binding, does not update it.
        /// </summary>
        private LastValueChanged lastValueChanged = LastValueChanged.StartValue;

        // Command statics
        private static RoutedCommand decreaseStartLarge;
        private static RoutedCommand decreaseStartSmall;
        private static RoutedCommand decreaseEndLarge;
        private static RoutedCommand decreaseEndSmall;
        
        private static RoutedCommand increaseStartLarge;
        private static RoutedCommand increaseStartSmall;
        private static RoutedCommand increaseEndLarge;
        private static RoutedCommand increaseEndSmall;
        /// <summary>
        /// Created once per type in the static constructor and bound at class level, so every
        /// Scrubber handles them with itself as the sender.
        /// </summary>
        private static RoutedCommand changeStartOrEnd;
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Besides being copied into the track, this gates arrow-key handling, since OnKeyDown
        /// reacts to Left and Right only when it is Horizontal.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
                DependencyProperty.Register("Orientation", typeof(Orientation), typeof(Scrubber), new FrameworkPropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Interval and Delay are shared with RepeatButton; nothing in this class reads them, so
        /// they only carry values for the template to use.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
                RepeatButton.IntervalProperty.AddOwner(typeof(Scrubber));

        public static readonly DependencyProperty DelayProperty =
                RepeatButton.DelayProperty.AddOwner(typeof(Scrubber));

        /// <summary>
        /// Uses the track's property identity with its own metadata here: default 0, two-way
        /// binding by default, and an arrange pass on change, which also resizes the outline.
        /// </summary>
        public static readonly DependencyProperty StartValueProperty =
                DoubleTrack.StartValueProperty.AddOwner(typeof(Scrubber),
                new FrameworkPropertyMetadata(0.0d, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnStartValuePropertyChanged));

        /// <summary>
        /// Default 1, with the same options as StartValue, so with the default Maximum of 10 the
        /// initial selection covers 0 to 1.
        /// </summary>
        public static readonly DependencyProperty EndValueProperty =
                DoubleTrack.EndValueProperty.AddOwner(typeof(Scrubber),
                new FrameworkPropertyMetadata(1.0d, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEndValuePropertyChanged));

        /// <summary>
        /// Bubbles after every StartValue change, whether it came from a binding, a drag, a key or
        /// a command, and whether or not a track is attached.
        /// </summary>
        public static readonly RoutedEvent StartValueChangedEvent =
                EventManager.RegisterRoutedEvent("StartValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Scrubber));

        public static readonly RoutedEvent EndValueChangedEvent =
                EventManager.RegisterRoutedEvent("EndValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Scrubber));

        #endregion

        #region Constructors
        public Scrubber()
        {
        }

        static Scrubber()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Scrubber), new FrameworkPropertyMetadata(typeof(Scrubber)));

            // Continue lets directional and Tab navigation move through the thumbs and then carry
            // on to the next element instead of cycling or stopping inside the control.
            KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(Scrubber), new FrameworkPropertyMetadata(KeyboardNavigationMode.Continue));
            KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(Scrubber), new FrameworkPropertyMetadata(KeyboardNavigationMode.Continue));

            // Default range is 0 to 10; later changes trigger a measure pass and reach the track
            // through OnMinimumChanged and OnMaximumChanged.
            RangeBase.MinimumProperty.OverrideMetadata(typeof(Scrubber), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            RangeBase.MaximumProperty.OverrideMetadata(typeof(Scrubber), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            // Only the default and measure flag are set; nothing in this class reads Value, since
            // the selection lives in StartValue and EndValue.
            RangeBase.ValueProperty.OverrideMetadata(typeof(Scrubber), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

            // Thumb drag events bubble up from the template's thumbs and are caught here at class
            // level; of the three, only DragDelta changes values.
            EventManager.RegisterClassHandler(typeof(Scrubber), Thumb.DragStartedEvent, new DragStartedEventHandler(OnThumbDragStarted));
            EventManager.RegisterClassHandler(typeof(Scrubber), Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnThumbDragDelta));
            EventManager.RegisterClassHandler(typeof(Scrubber), Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnThumbDragCompleted));
            // The final true makes this run even after a thumb has already handled the press, so
            // clicking a thumb still gives the control keyboard focus for the arrow keys.
            EventManager.RegisterClassHandler(typeof(Scrubber), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);

            InitializeCommands();
        }

        /// <summary>
        /// Creates the nine commands and binds each one to a static handler; each handler casts the
        /// sender back to Scrubber and does nothing for other senders.
        /// </summary>
        private static void InitializeCommands()
        {
            decreaseStartLarge = new RoutedCommand("DecreaseStartLarge", typeof(Scrubber));
            decreaseStartSmall = new RoutedCommand("DecreaseStartSmall", typeof(Scrubber));

            decreaseEndLarge = new RoutedCommand("DecreaseEndLarge", typeof(Scrubber));
            decreaseEndSmall = new RoutedCommand("DecreaseEndSmall", typeof(Scrubber));

            increaseStartLarge = new RoutedCommand("IncreaseStartLarge", typeof(Scrubber));
            increaseStartSmall = new RoutedCommand("IncreaseStartSmall", typeof(Scrubber));

            increaseEndLarge = new RoutedCommand("IncreaseEndLarge", typeof(Scrubber));
            increaseEndSmall = new RoutedCommand("IncreaseEndSmall", typeof(Scrubber));

            changeStartOrEnd = new RoutedCommand("ChangeStartOrEnd", typeof(Scrubber));

            CommandManager.RegisterClassCommandBinding(typeof(Scrubber), new CommandBinding(decreaseStartLarge, OnDecreaseStartLarge));
            CommandManager.RegisterClassCommandBinding(typeof(Scrubber), new CommandBinding(decreaseStartSmall, OnDecreaseStartSmall));

            CommandManager.RegisterClassCommandBinding(typeof(Scrubber), new CommandBinding(decreaseEndLarge, OnDecreaseEndLarge));
            CommandManager.RegisterClassCommandBinding(typeof(Scrubber), new CommandBinding(decreaseEndSmall, OnDecreaseEndSmall));

            CommandManager.RegisterClassCommandBinding(typeof(Scrubber), new CommandBinding(increaseStartLarge, OnIncreaseStartLarge));
            CommandManager.RegisterClassCommandBinding(typeof(Scrubber), new CommandBinding(increaseStartSmall, OnIncreaseStartSmall));

            CommandManager.RegisterClassCommandBinding(typeof(Scrubber), new CommandBinding(increaseEndLarge, OnIncreaseEndLarge));
            CommandManager.RegisterClassCommandBinding(typeof(Scrubber), new CommandBinding(increaseEndSmall, OnIncreaseEndSmall));

            CommandManager.RegisterClassCommandBinding(typeof(Scrubber), new CommandBinding(changeStartOrEnd, OnChangeStartOrEnd));
        }

        #endregion

        #region Events
        public event RoutedEventHandler StartValueChanged
        {
            add { AddHandler(StartValueChangedEvent, value); }
            remove { RemoveHandler(StartValueChangedEvent, value); }
        }

        public event RoutedEventHandler EndValueChanged
        {
            add { AddHandler(EndValueChangedEvent, value); }
            remove { RemoveHandler(EndValueChangedEvent, value); }
        }
        #endregion

        #region Properties
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public int Interval
        {
            get { return (int)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        public int Delay
        {
            get { return (int)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        public double StartValue
        {
            get { return (double)GetValue(StartValueProperty); }
            set { SetValue(StartValueProperty, value); }
        }

        public double EndValue
        {
            get { return (double)GetValue(EndValueProperty); }
            set { SetValue(EndValueProperty, value); }
        }

        /// <summary>
        /// A plain property, not a dependency property, so it cannot be bound or styled; when true,
        /// drag deltas are snapped as CoerceThumbDragValueChange shows.
        /// </summary>
        public bool SnapToLargeChange
        { 
            get;
            set;
        }

        private LastValueChanged LastValueModified
        {
            get { return lastValueChanged; }
        }

        /// <summary>
        /// Null and the already held instance are ignored. For a new track the handler is removed
        /// from the old one first, so a re-applied template does not leave a discarded track still
        /// writing into this control's values.
        /// </summary>
        private DoubleTrack DoubleTrack
        {
            get { return doubleTrack; }
            set
            {
                if (doubleTrack != value && value != null)
                {
                    if (doubleTrack != null)
                    {
                        doubleTrack.SelectedRangeChanged -= new System.Windows.RoutedEventHandler(OnDoubleTrackSelectedRangeChanged);
                    }

                    doubleTrack = value;

                    // Range is copied before Start/End so the track bounds are in place when the
                    // values are assigned. Later Minimum and Maximum changes are forwarded by the
                    // range overrides; Orientation is copied only once.
                    doubleTrack.Maximum = this.Maximum;
                    doubleTrack.Minimum = this.Minimum;
                    doubleTrack.StartValue = this.StartValue;
                    doubleTrack.EndValue = this.EndValue;
                    doubleTrack.Orientation = this.Orientation;

                    doubleTrack.SelectedRangeChanged += new System.Windows.RoutedEventHandler(OnDoubleTrackSelectedRangeChanged);
                }
            }
        }

        /// <summary>
        /// Null is ignored, so once set the outline is replaced only by another element, never
        /// cleared.
        /// </summary>
        private FrameworkElement Outline
        {
            get { return outline; }
            set
            {
                if (outline != value && value != null)
                {
                    outline = value;
                }
            }
        }

        /// <summary>
        /// Public so templates and key bindings can invoke the commands; execution reaches the
        /// class bindings registered in InitializeCommands.
        /// </summary>
        public static RoutedCommand DecreaseStartLarge
        {
            get { return decreaseStartLarge; }
        }

        public static RoutedCommand DecreaseStartSmall
        {
            get { return decreaseStartSmall; }
        }

        public static RoutedCommand DecreaseEndLarge
        {
            get { return decreaseEndLarge; }
        }

        public static RoutedCommand DecreaseEndSmall
        {
            get { return decreaseEndSmall; }
        }

        public static RoutedCommand IncreaseStartLarge
        {
            get { return increaseStartLarge; }
        }

        public static RoutedCommand IncreaseStartSmall
        {
            get { return increaseStartSmall; }
        }

        public static RoutedCommand IncreaseEndLarge
        {
            get { return increaseEndLarge; }
        }

        public static RoutedCommand IncreaseEndSmall
        {
            get { return increaseEndSmall; }
        }

        public static RoutedCommand ChangeStartOrEnd
        {
            get { return changeStartOrEnd; }
        }
        #endregion

        #region Private Enums
        private enum LastValueChanged
        {
            StartValue,
            EndValue
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Looks up both named parts each time a template is applied; a part that is missing or of
        /// the wrong type leaves the previously held one, if any, in place.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            DoubleTrack doubleTrack = GetTemplateChild("PART_DoubleTrack") as DoubleTrack;
            if (doubleTrack != null)
            {
                this.DoubleTrack = doubleTrack;
            }

            FrameworkElement outline = GetTemplateChild("PART_Outline") as FrameworkElement;
            if (outline != null)
            {
                this.Outline = outline;
            }
        }

        /// <summary>
        /// Keeps the track's range in step after the one-time copy made when the track was
        /// attached.
        /// </summary>
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            if (DoubleTrack != null)
            {
                DoubleTrack.Maximum = newMaximum;
            }
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            if (DoubleTrack != null)
            {
                DoubleTrack.Minimum = newMinimum;
            }
        }

        /// <summary>
        /// The outline is sized after the base arrange so that the track and thumb sizes it reads
        /// come from this pass.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size result = base.ArrangeOverride(arrangeBounds);

            SizeAndPositionOutline();

            return result;
        }

        /// <summary>
        /// When a thumb has focus, Left or Right moves that edge by SmallChange through the
        /// matching command and marks the key handled. Other keys, or no focused thumb, leave the
        /// event unhandled. The base class is called in every case.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (Orientation == Orientation.Horizontal && DoubleTrack != null)
            {
                switch (e.Key)
                {
                    case Key.Right:
                        // Skipped when no track part is available, as before OnApplyTemplate.
                        if(DoubleTrack.StartThumb.IsFocused)
                        {
                            IncreaseStartSmall.Execute(null, this);
                            e.Handled = true;
                        }
                        else if (DoubleTrack.EndThumb.IsFocused)
                        {
                            IncreaseEndSmall.Execute(null, this);
                            e.Handled = true;
                        }
                        break;
                    case Key.Left:
                        if (DoubleTrack.StartThumb.IsFocused)
                        {
                            DecreaseStartSmall.Execute(null, this);
                            e.Handled = true;
                        }
                        else if (DoubleTrack.EndThumb.IsFocused)
                        {
                            DecreaseEndSmall.Execute(null, this);
                            e.Handled = true;
                        }
                        break;
                }
            }
            
            base.OnKeyDown(e);
        }
        #endregion

        #region Event Triggers
        private void OnRaiseStartValueChanged()
        {
            RaiseEvent(new RoutedEventArgs(StartValueChangedEvent));
        }

        private void OnRaiseEndValueChanged()
        {
            RaiseEvent(new RoutedEventArgs(EndValueChangedEvent));
        }
        #endregion

        #region Modification Methods
        /// <summary>
        /// Adds to the track's value, not to StartValue; StartValue catches up only through
        /// OnDoubleTrackSelectedRangeChanged. Without a track, both the change and the last-edge
        /// record are dropped.
        /// </summary>
        private void OnModifyStart(double amount)
        {
            if (DoubleTrack != null)
            {
                DoubleTrack.StartValue += amount;
                lastValueChanged = LastValueChanged.StartValue;
            }
        }

        /// <summary>
        /// Same as OnModifyStart for the end edge.
        /// </summary>
        private void OnModifyEnd(double amount)
        {
            if (DoubleTrack != null)
            {
                DoubleTrack.EndValue += amount;
                lastValueChanged = LastValueChanged.EndValue;
            }
        }

        /// <summary>
        /// Only the horizontal drag distance is used, whatever the Orientation; the track converts
        /// it from pixels to value units, and it is then optionally snapped. Drags from elements
        /// other than the two track thumbs are ignored.
        /// </summary>
        private void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;

            if (thumb != null)
            {
                if (DoubleTrack != null)
                {
                    double valueChange = DoubleTrack.PixelLengthToValueRange(e.HorizontalChange);

                    valueChange = CoerceThumbDragValueChange(valueChange);

                    if (thumb == DoubleTrack.StartThumb)
                    {
                        OnModifyStart(valueChange);
                    }
                    else if (thumb == DoubleTrack.EndThumb)
                    {
                        OnModifyEnd(valueChange);
                    }
                }
            }            
        }

        private void OnSelectedRangeChanged()
        {
            if (DoubleTrack != null)
            {
                if (this.StartValue != DoubleTrack.StartValue)
                {
                    DoubleTrack.StartValue = StartValue;
                }

                if (this.EndValue != DoubleTrack.EndValue)
                {
                    DoubleTrack.EndValue = EndValue;
                }
            }
        }

        /// <summary>
        /// Runs after every StartValue change. The equality check keeps a value that came from the
        /// track from being written straight back into it.
        /// </summary>
        private void OnStartValueChanged()
        {
            if (DoubleTrack != null)
            {
                if (StartValue != DoubleTrack.StartValue)
                {
                    DoubleTrack.StartValue = StartValue;
                }
            }

            OnRaiseStartValueChanged();
        }

        private void OnEndValueChanged()
        {
            if (DoubleTrack != null)
            {
                if (this.EndValue != DoubleTrack.EndValue)
                {
                    DoubleTrack.EndValue = EndValue;
                }
            }

            OnRaiseEndValueChanged();
        }

        /// <summary>
        /// Copies the track's values into the dependency properties, which re-enters
        /// OnStartValueChanged and OnEndValueChanged; the values then match, so that pass does not
        /// write to the track again. Reads the field, which this handler is only ever attached to
        /// once it is set.
        /// </summary>
        private void OnDoubleTrackSelectedRangeChanged(object sender, RoutedEventArgs e)
        {
            if (StartValue != doubleTrack.StartValue)
            {
                StartValue = doubleTrack.StartValue;
            }

            if (EndValue != doubleTrack.EndValue)
            {
                EndValue = doubleTrack.EndValue;
            }
        }

        /// <summary>
        /// With SnapToLargeChange off the change passes through unchanged. With it on and
        /// LargeChange 1, a delta of 0.6 becomes 1, -0.7 becomes -1, 0.3 becomes 0 and 1.5 stays
        /// 1.5. Each drag event is snapped on its own, so small deltas that become 0 are discarded
        /// rather than added up.
        /// </summary>
        private double CoerceThumbDragValueChange(double valueChange)
        {
            double result = valueChange;

            if (SnapToLargeChange)
            {
                double absValueChange = Math.Abs(valueChange);
                double absLargeChange = Math.Abs(this.LargeChange);

                if (absValueChange >= (absLargeChange / 2) && absValueChange < absLargeChange)
                {
                    result = (valueChange > 0) ? this.LargeChange : -this.LargeChange;
                }
                else if (absValueChange > absLargeChange)
                {
                    result = valueChange;
                }
                else
                {
                    result = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Fits the outline between the two thumbs with a 2-pixel inset at top and bottom;
        /// Canvas.SetLeft/SetTop take effect only if its parent is a Canvas. Example: a 200×30
        /// track with 10-pixel thumbs gives a 180×26 outline at left 10, top 2.
        /// </summary>
        private void SizeAndPositionOutline()
        {
            if (Outline != null && DoubleTrack != null)
            {
                double leftThumbWidth = DoubleTrack.StartThumb.ActualWidth;
                double rightThumbWidth = DoubleTrack.EndThumb.ActualWidth;

                Outline.Width = DoubleTrack.ActualWidth - leftThumbWidth - rightThumbWidth;
                Outline.Height = DoubleTrack.ActualHeight - 4;

                Canvas.SetLeft(Outline, leftThumbWidth);
                Canvas.SetTop(Outline, 2);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Static metadata callback that hands off to the instance, which syncs the track and
        /// raises StartValueChanged.
        /// </summary>
        private static void OnStartValuePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Scrubber scrubber = obj as Scrubber;
            if (scrubber != null)
            {
                scrubber.OnStartValueChanged();
            }
        }

        private static void OnEndValuePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Scrubber scrubber = obj as Scrubber;
            if (scrubber != null)
            {
                scrubber.OnEndValueChanged();
            }
        }

        /// <summary>
        /// On a left press, focuses the control if focus is not already inside it. The event is
        /// marked handled only when focusing succeeds, and a handled state set earlier is never
        /// cleared.
        /// </summary>
        private static void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                Scrubber scrubber = sender as Scrubber;

                if (scrubber != null)
                {
                    if (!scrubber.IsKeyboardFocusWithin)
                    {
                        bool focusResult = scrubber.Focus();
                        e.Handled = focusResult || e.Handled;
                    }
                }
            }
        }

        private static void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
        }

        private static void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            Scrubber scrubber = sender as Scrubber;

            if (scrubber != null)
            {
                scrubber.OnThumbDragDelta(e);
            }
        }

        private static void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
        }
        #endregion

        #region Command Handlers
        /// <summary>
        /// The Decrease and Increase handlers share one pattern: sign the step, LargeChange or
        /// SmallChange, and pass it to OnModifyStart or OnModifyEnd.
        /// </summary>
        private static void OnDecreaseStartLarge(object sender, ExecutedRoutedEventArgs e)
        {
            Scrubber scrubber = sender as Scrubber;
            if (scrubber != null)
            {
                double amount = -scrubber.LargeChange;
                scrubber.OnModifyStart(amount);
            }
        }

        private static void OnDecreaseStartSmall(object sender, ExecutedRoutedEventArgs e)
        {
            Scrubber scrubber = sender as Scrubber;
            if (scrubber != null)
            {
                double amount = -scrubber.SmallChange;
                scrubber.OnModifyStart(amount);
            }
        }

        private static void OnDecreaseEndSmall(object sender, ExecutedRoutedEventArgs e)
        {
            Scrubber scrubber = sender as Scrubber;
            if (scrubber != null)
            {
                double amount = -scrubber.SmallChange;
                scrubber.OnModifyEnd(amount);
            }
        }

        private static void OnDecreaseEndLarge(object sender, ExecutedRoutedEventArgs e)
        {
            Scrubber scrubber = sender as Scrubber;
            if (scrubber != null)
            {
                double amount = -scrubber.LargeChange;
                scrubber.OnModifyEnd(amount);
            }
        }

        private static void OnIncreaseStartLarge(object sender, ExecutedRoutedEventArgs e)
        {
            Scrubber scrubber = sender as Scrubber;
            if (scrubber != null)
            {
                scrubber.OnModifyStart(scrubber.LargeChange);
            }
        }

        private static void OnIncreaseStartSmall(object sender, ExecutedRoutedEventArgs e)
        {
            Scrubber scrubber = sender as Scrubber;
            if (scrubber != null)
            {
                scrubber.OnModifyStart(scrubber.SmallChange);
            }
        }

        private static void OnIncreaseEndLarge(object sender, ExecutedRoutedEventArgs e)
        {
            Scrubber scrubber = sender as Scrubber;
            if (scrubber != null)
            {
                scrubber.OnModifyEnd(scrubber.LargeChange);
            }
        }

        private static void OnIncreaseEndSmall(object sender, ExecutedRoutedEventArgs e)
        {
            Scrubber scrubber = sender as Scrubber;
            if (scrubber != null)
            {
                scrubber.OnModifyEnd(scrubber.SmallChange);
            }
        }
        

        /// <summary>
        /// Narrows the selection by one LargeChange from one edge: the start moves up or the end
        /// moves down. With no thumb focused it uses the edge moved last. Example: start 2, end 8,
        /// LargeChange 1 and the end thumb focused give end 7.
        /// </summary>
        private static void OnChangeStartOrEnd(object sender, ExecutedRoutedEventArgs e)
        {
            Scrubber scrubber = sender as Scrubber;
            if (scrubber != null)
            {
                if (scrubber.DoubleTrack != null)
                {
                    Thumb startThumb = scrubber.DoubleTrack.StartThumb;
                    Thumb endThumb = scrubber.DoubleTrack.EndThumb;

                    // Both thumbs must exist; otherwise nothing changes.
                    if(startThumb != null && endThumb != null)
                    {
                        if(startThumb.IsFocused)
                        {
                            scrubber.OnModifyStart(scrubber.LargeChange);
                        }
                        else if(endThumb.IsFocused)
                        {
                            scrubber.OnModifyEnd(-scrubber.LargeChange);
                        }
                        else
                        {
                            // The field starts as StartValue, so on a fresh control the start edge
                            // moves.
                            if (scrubber.LastValueModified == LastValueChanged.StartValue)
                            {
                                scrubber.OnModifyStart(scrubber.LargeChange);
                            }
                            else
                            {
                                scrubber.OnModifyEnd(-scrubber.LargeChange);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
