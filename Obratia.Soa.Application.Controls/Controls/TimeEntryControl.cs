using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Obratia.Soa.Media;
using System.Windows.Input;
using System.Windows.Threading;
using System.Media;
using System.ComponentModel;

namespace Obratia.Soa.Application.Controls
{
    /// <summary>
    /// Represents a control that can be used to display the current timecode
    /// field.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public class TimeEntryControl : Control
    {
        /// <summary>
        /// Four zero fields give every style's parse in UpdateTimeFields at least as many pieces as
        /// it reads.
        /// </summary>
        private const string DefValue = "00:00:00:00";

        /// <summary>
        /// The list of constants used by the time entry control.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
        public class Consts
        {
            /// <summary>
            /// The maximum value allowed for the time entry control hour (23).
            /// </summary>
            public const int MaxHours = 23;

            /// <summary>
            /// The maximum value allowed for the time enter control minute (59).
            /// </summary>
            public const int MaxMinutes = 59;

            /// <summary>
            /// The maximum value allowed for the time entry control second (59).
            /// </summary>
            public const int MaxSeconds = 59;

            /// <summary>
            /// The minimum value allowed for the time entry control hour (0).
            /// </summary>
            public const int MinHourValue = 0;

            /// <summary>
            /// The minimum value allowed for the time entry control minute (0).
            /// </summary>
            public const int MinMinuteValue = 0;

            /// <summary>
            /// The minimum value allowed for the time entry control second (0).
            /// </summary>
            public const int MinSecondValue = 0;

            /// <summary>
            /// The minimum value allowed for the frame field (0).
            /// </summary>
            public const int MinFrameValue = 0;

            /// <summary>
            /// Default Frame Rate
            /// </summary>
            public const double DefaultFrameRate = 30.00;

            /// <summary>
            /// NTSC Frame Rate
            /// </summary>
            public const double NTSCFrameRate = 29.97;

            /// <summary>
            /// PAL Frame Rate
            /// </summary>
            public const double PalFrameRate = 25;
        }

        /// <summary>
        /// The type of control specific to the time entry control to display.
        /// </summary>
        public enum ControlStyles
        {
            /// <summary>
            /// Language-independent format "00:00:00".
            /// Displays hours, minutes, and seconds only.
            /// </summary>
            HoursMinutesSeconds,

            /// <summary>
            /// Language-independent format "00:00".
            /// Display minutes and seconds only.
            /// </summary>
            MinutesSeconds,

            /// <summary>
            /// Language independent format "00".
            /// Display seconds only.
            /// </summary>
            Seconds,

            /// <summary>
            /// Language-independent format "00:00:00:00".
            /// Display hours, minutes, seconds, and frames.
            /// </summary>
            HoursMinutesSecondsFrames,

            /// <summary>
            /// Language-independent format "00:00:00:00".
            /// Display hours, minutes, seconds, and frames.
            /// Removes the @ fps display entirely, and you can't change the framerate.
            /// </summary>
            HoursMinutesSecondsFramesHideFps,

            /// <summary>
            /// Language-independent format "00:00:00"
            /// Display minutes, seconds, and frames.
            /// </summary>
            MinutesSecondsFrames,

            /// <summary>
            /// Language-independent format "00:00:00"
            /// Display seconds and frames only.
            /// </summary>
            SecondsFrames,

            /// <summary>
            /// Language-independent format "00"
            /// Display frames only.
            /// </summary>
            Frames
        }

        /// <summary>
        /// Specifies the styles that can be used by this control.
        /// </summary>
        public static readonly DependencyProperty ControlStyleProperty =
          DependencyProperty.Register("ControlStyle",
                                      typeof(ControlStyles),
                                      typeof(TimeEntryControl),
                                      new PropertyMetadata(ControlStyles.HoursMinutesSeconds));

        /// <summary>
        /// Gets or sets whether the status is drop-frame or non-drop-frame.
        /// </summary>
        /// <value>
        /// The default value is false.
        /// </value>
        public bool IsDropFrame
        {
            get
            {
                return this._isDropFrame;
            }
            set
            {
                // Drop-frame is only kept for HoursMinutesSecondsFrames; other styles ignore the
                // value. For that style, SecondColon must exist, so the template has to be applied
                // first.
                if (this.ControlStyle != ControlStyles.HoursMinutesSecondsFrames)
                    return;

                this._isDropFrame = value;
                // Uses the same ';' separator that UpdateTimeText writes and UpdateTimeFields
                // detects.
                this.SecondColon.Text = this._isDropFrame ? ";" : ":";
            }
        }
        private bool _isDropFrame;

        /// <summary>
        /// Gets or sets the frame rate.  This is used when the time is displayed
        /// in Frames coordinate instead of time coordinate.
        /// </summary>
        /// <value>
        /// The default value is 30.00. Common values for this property are 23.976, 24, 25, 
        /// 29.97, 30, 50, 59.94, and 60. 
        /// </value>
        public double FrameRate
        {
            get { return this._frameRate; }
            set { this._frameRate = value; }
        }
        private double _frameRate = Consts.DefaultFrameRate;

        /// <summary>
        /// Gets or sets whether the time is currently being updated.
        /// </summary>
        public bool IsUpdatingTime
        {
            get
            {
                return this._isUpdatingTime;
            }
            set
            {
                this._isUpdatingTime = value;
            }
        }
        /// <summary>
        /// While true, new SelectedTime values don't reach the fields, Text or the
        /// SelectedTimeChanged event.
        /// </summary>
        private bool _isUpdatingTime = false;

        /// <summary>
        /// Gets or sets the maximum number of hours allowed for entry.
        /// </summary>
        /// <value>
        /// The default value is 23.
        /// </value>
        public int MaxHours
        {
            get { return this._maxHours; }
            set { this._maxHours = value; }
        }
        private int _maxHours = Consts.MaxHours;

        /// <summary>
        /// Gets or sets the maximum number of minutes allowed for entry.
        /// </summary>
        /// <value>
        /// The default value is 59.
        /// </value>
        public int MaxMinutes
        {
            get { return this._maxMinutes; }
            set { this._maxMinutes = value; }
        }
        private int _maxMinutes = Consts.MaxMinutes;

        /// <summary>
        /// Gets or sets the maximum number of seconds allowed for entry.
        /// </summary>
        /// <value>
        /// The default value is 59.
        /// </value>
        public int MaxSeconds
        {
            get { return this._maxSeconds; }
            set { this._maxSeconds = value; }
        }
        private int _maxSeconds = Consts.MaxSeconds;

        /// <summary>
        /// Gets the maximum number of frames allowed for entry given the FrameRate.
        /// </summary>
        /// <value>
        /// The maximum value is (FrameRate - 1)
        /// </value>
        public int MaxFrames
        {
            // Frame numbers run from 0 to the rounded rate minus one. For example, 29.97 rounds to
            // 30, giving 29. 23.976 gives 23, and 59.94 gives 59.
            get { return (int)Math.Round(this.FrameRate) - 1; }
        }

        /// <summary>
        /// Gets or sets the current hour.
        /// </summary>
        /// <value>
        /// The default value is 0, and the accepted values are whole numbers
        /// from 0 to MaxHours.
        /// </value>
        public int Hours
        {
            get { return this._hours; }
            set 
            { 
                this._hours = value;
                // Requires the template to be applied, since HourTextBox is set only in
                // OnApplyTemplate. Writing the box fires its TextChanged handler, which may clamp
                // the value and commit it. The same holds for the minute, second and frame setters
                // below.
                this.HourTextBox.Text = string.Format("{0:d2}", this._hours);
            }
        }
        private int _hours = 0;

        /// <summary>
        /// Gets or sets the current minute.
        /// </summary>
        /// <value>
        /// The default value is 0, and the accepted values are whole numbers
        /// from 0 to MaxMinutes.
        /// </value>
        public int Minutes
        {
            get { return this._minutes; }
            set 
            { 
                this._minutes = value;
                this.MinuteTextBox.Text = string.Format("{0:d2}", this._minutes);
            }
        }
        private int _minutes = 0;

        /// <summary>
        /// Gets or sets the current second.
        /// </summary>
        /// <value>
        /// The default value is 0, and the accepted values are whole numbers
        /// from 0 to MaxSeconds.
        /// </value>
        public int Seconds
        {
            get { return this._seconds; }
            set 
            { 
                this._seconds = value;
                this.SecondTextBox.Text = string.Format("{0:d2}", this._seconds);
            }
        }
        private int _seconds = 0;

        /// <summary>
        /// Gets or sets the current frame.
        /// </summary>
        /// <value> 
        /// The default value is 0, and the accepted values are whole numbers
        /// from 0 to MaxFrames.
        /// </value>
        public int Frames
        {
            get { return this._frames; }
            set 
            { 
                this._frames = value;
                this.FrameTextBox.Text = string.Format("{0:d2}", this._frames);
            }
        }
        private int _frames = 0;

        /// <summary>
        /// Gets or sets the time style used to display this control.
        /// </summary>
        /// <value>
        /// The default value is ControlStyles.HoursMinutesSeconds
        /// </value>
        public ControlStyles ControlStyle
        {
            get { return (ControlStyles)GetValue(ControlStyleProperty); }
            set 
            { 
                this.SetValue(ControlStyleProperty, value);
                // This runs only when the style is set through this CLR property. Bindings, styles
                // and XAML set the dependency property directly and skip it, which is why
                // OnApplyTemplate also calls UpdateControls.
                UpdateControls();
            }
        }

        /// <summary>
        /// Gets or set the control that currently has the focus.
        /// </summary>
        public TextBox FocusedControl
        {
            get { return this._focusedControl; }
            set { this._focusedControl = value; }
        }
        /// <summary>
        /// Set by each field's GotFocus handler. It is the field the Up and Down buttons step.
        /// </summary>
        private TextBox _focusedControl = null;

        /// <summary>
        /// Gets or sets the underlying text value of the control.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The underlying value of the control.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
                typeof(string),
                typeof(TimeEntryControl),
                new FrameworkPropertyMetadata(DefValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(OnTextChanged)));

        private static void OnTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var control = (TimeEntryControl)obj;
            // Text is parsed back into the fields before listeners hear of the change, so handlers
            // see fields that match the new Text.
            control.UpdateTimeFields();

            // Raise a new event representing the change in value
            var value = new RoutedPropertyChangedEventArgs<string>((string)args.OldValue, (string)args.NewValue, TextChangedEvent);
            control.OnValueChanged(value);
        }

        public static readonly RoutedEvent TextChangedEvent =
            EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<string>), typeof(TimeEntryControl));

        public event RoutedPropertyChangedEventHandler<string> TextChanged
        {
            add
            {
                AddHandler(TextChangedEvent, value);
            }
            remove
            {
                RemoveHandler(TextChangedEvent, value);
            }
        }

        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<string> args)
        {
            // The event arguments are typed as string, so this compares string values.
            if (args.NewValue != args.OldValue)
            {
                RaiseEvent(args);
            }
        }

        /// <summary>
        /// Gets or sets the time that is currently selected.
        /// </summary>
        /// <value>
        /// The default value is a zero, non-drop-frame timecode at 29.97 fps.
        /// </value>
        public TimeCode SelectedTime
        {
            get { return (TimeCode)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        /// <summary>
        /// Provides the underlying DependencyProperty for the SelectedTime
        /// property.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register("SelectedTime",
            typeof(TimeCode),
            typeof(TimeEntryControl),
            new UIPropertyMetadata(new TimeCode(Consts.NTSCFrameRate, false),
                                       new PropertyChangedCallback(SelectedTimePropertyChanged)));

        private static void SelectedTimePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimeEntryControl control = (TimeEntryControl)sender;
            TimeCode newTime = (TimeCode)(e.NewValue);
            TimeCode oldTime = (TimeCode)(e.OldValue);

            // While the fields below are written, their TextChanged handlers can call
            // UpdateTimeText, which sets SelectedTime again. The flag makes that nested callback
            // skip its work, so the change doesn't recurse.
            if (control.IsUpdatingTime == false)
            {
                control.IsUpdatingTime = true;
                if (Convert.ToInt32(control.Hours) != newTime.Hours)
                {
                    if (control.ControlStyle == ControlStyles.HoursMinutesSecondsFrames || control.ControlStyle == ControlStyles.HoursMinutesSecondsFramesHideFps)
                    {
                        control.Hours = newTime.Hours;
                    }
                    else
                    {
                        int hours = (newTime.Hours % 12 == 0) ? 12 : newTime.Hours % 12;

                        control.Hours = hours;
                    }
                }
                if (Convert.ToInt32(control.Minutes) != newTime.Minutes)
                {
                    control.Minutes = newTime.Minutes;
                }
                if (Convert.ToInt32(control.Seconds) != newTime.Seconds)
                {
                    control.Seconds = newTime.Seconds;
                }
                if (Convert.ToInt32(control.Frames) != newTime.Frames)
                {
                    control.Frames = newTime.Frames;
                }

                control.IsUpdatingTime = false;

                // Passes the new SelectedTime. OnTimeSelectedChanged raises the event only when
                // the frame count differs.
                control.OnTimeSelectedChanged(control.SelectedTime, oldTime);

                string TextTime;

                switch (control.ControlStyle)
                {
                    case ControlStyles.HoursMinutesSecondsFrames:
                    case ControlStyles.HoursMinutesSecondsFramesHideFps:
                        string TimeCodeFormat = TimeCode.LongTimeCodeFormat;
                        if (control.IsDropFrame)
                        {
                            // string.Replace changes nothing if LongTimeCodeFormat has no ":00@",
                            // and the text then keeps ':' before the frames.
                            TimeCodeFormat = TimeCodeFormat.Replace(":00@", ";00@");
                        }
                        TextTime = control.SelectedTime.ToString(TimeCodeFormat);
                        control.Text = TextTime;
                        break;

                    case ControlStyles.MinutesSeconds:
                        control.Text = string.Format("{0:d2}:{1:d2}", newTime.Minutes, newTime.Seconds);
                        break;

                    case ControlStyles.Seconds:
                        control.Text = string.Format("{0:d2}", newTime.Seconds);
                        break;

                    case ControlStyles.Frames:
                        control.Text = string.Format("{0:d2}", newTime.Frames);
                        break;

                    case ControlStyles.MinutesSecondsFrames:
                        control.Text = string.Format("{0:d2}:{1:d2}:{2:d2}", newTime.Minutes, newTime.Seconds, newTime.Frames);
                        break;

                    case ControlStyles.SecondsFrames:
                        control.Text = string.Format("{0:d2}:{1:d2}", newTime.Seconds, newTime.Frames);
                        break;

                    default:
                        // Formatting with milliseconds and then cutting at the '.' truncates
                        // rather than rounds. 13.999 seconds shows as 13.
                        TextTime = control.SelectedTime.ToString("00:00:00.000"); // e.g. 00:00:13.999
                        TextTime = TextTime.Remove(TextTime.IndexOf('.'));
                        control.Text = TextTime;
                        break;
                }
            }
        }

        /// <summary>
        /// To show that the timecode entry value has an error within it.
        /// </summary>
        public bool DisplayErrorState
        {
            get { return (bool)GetValue(DisplayErrorStateProperty); }
            set { SetValue(DisplayErrorStateProperty, value);}
        }

        /// <summary>
        /// Provides the underlying DependencyProperty for the DisplayErrorState
        /// property.
        /// </summary>
        public static readonly DependencyProperty DisplayErrorStateProperty =
            DependencyProperty.Register("DisplayErrorState", typeof(bool), typeof(TimeEntryControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Raised when a new time is selected.
        /// </summary>
        public static readonly RoutedEvent SelectedTimeChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedTimeChanged", RoutingStrategy.Bubble,
            typeof(TimeSelectedChangedEventHandler), typeof(TimeEntryControl));

        /// <summary>
        /// Raised when a new time is selected.
        /// </summary>
        [Category("Behavior")]
        public event TimeSelectedChangedEventHandler SelectedTimeChanged
        {
            add
            {
                AddHandler(SelectedTimeChangedEvent, value);
            }
            remove
            {
                RemoveHandler(SelectedTimeChangedEvent, value);
            }
        }

        /// <summary>
        /// Provides arguments during a TimeSelectedChanged event.
        /// </summary>
        public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
        {
            /// <summary>
            /// Gets or sets the new selected time.
            /// </summary>
            public TimeCode NewTime { get; set; }
            /// <summary>
            /// Gets or sets the old selected time.
            /// </summary>
            public TimeCode OldTime { get; set; }

            /// <summary>
            /// Initializes a new instance of the class.
            /// </summary>
            /// <param name="routedEvent"></param>
            public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
        }

        /// <summary>
        /// Represents the method that handles a TimeSelectedChanged event.
        /// </summary>
        public delegate void TimeSelectedChangedEventHandler(object sender, TimeSelectedChangedRoutedEventArgs e);

        static TimeEntryControl()
        {
            // Points the control at its theme style. Without it, the control falls back to
            // Control's style, has no PART_ template, and finds no fields.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeEntryControl), new FrameworkPropertyMetadata(typeof(TimeEntryControl)));
        }

        public TimeEntryControl() { }

        #region Template Methods

        TextBox HourTextBox;
        TextBox MinuteTextBox;
        TextBox SecondTextBox;
        TextBox FrameTextBox;

        TextBlock HourColon;
        TextBlock MinuteColon;
        TextBlock SecondColon;

        Border SpinnerControl;
        RepeatButton UpButton;
        RepeatButton DownButton;

        ComboBox FrameRateCombobox;
        TextBlock FpsLabel;

        /// <summary>
        /// Initialize the time entry control. This gets called each time the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // In the designer no parts are looked up. The boxes stay null, so UpdateControls and
            // UpdateTimeFields return at their null checks.
            if (DesignerProperties.GetIsInDesignMode(this) == false)
            {
                // The template must supply every one of these parts. A missing or wrongly typed
                // part leaves a null here, and wiring the handlers below throws.
                HourTextBox = Template.FindName("PART_HourTextBox", this) as TextBox;
                MinuteTextBox = Template.FindName("PART_MinuteTextBox", this) as TextBox;
                SecondTextBox = Template.FindName("PART_SecondTextBox", this) as TextBox;
                FrameTextBox = Template.FindName("PART_FrameTextBox", this) as TextBox;

                HourColon = Template.FindName("PART_HourColon", this) as TextBlock;
                MinuteColon = Template.FindName("PART_MinuteColon", this) as TextBlock;
                SecondColon = Template.FindName("PART_SecondColon", this) as TextBlock;

                SpinnerControl = Template.FindName("PART_SpinnerControl", this) as Border;
                UpButton = Template.FindName("PART_UpButton", this) as RepeatButton;
                DownButton = Template.FindName("PART_DownButton", this) as RepeatButton;

                FrameRateCombobox = Template.FindName("PART_FrameRateCombobox", this) as ComboBox;
                FpsLabel = Template.FindName("PART_FpsLabel", this) as TextBlock;

                // The items are boxed doubles. This lets the picker's handler cast SelectedItem to
                // double and lets UpdateTimeFields select an entry by its value.
                double[] comboFramerateEntries = {1, 3, 5, 10, 15, 20,
                    23.976, 24, Consts.PalFrameRate, Consts.NTSCFrameRate, Consts.DefaultFrameRate, 50,
                    59.94, 60};

                FrameRateCombobox.ItemsSource = comboFramerateEntries;

                UpButton.Click += new RoutedEventHandler(UpButton_Click);
                DownButton.Click += new RoutedEventHandler(DownButton_Click);

                PreviewKeyDown += new KeyEventHandler(TimeEntryControl_PreviewKeyDown);

                HourTextBox.TextChanged += new TextChangedEventHandler(HourTextBox_TextChanged);
                HourTextBox.GotFocus += new RoutedEventHandler(HourTextBox_GotFocus);
                HourTextBox.LostFocus += new RoutedEventHandler(HourTextBox_LostFocus);
                HourTextBox.PreviewKeyDown += new KeyEventHandler(HourTextBox_PreviewKeyDown);
                HourTextBox.PreviewTextInput += new TextCompositionEventHandler(HourTextBox_PreviewTextInput);
                HourTextBox.SelectionChanged += new RoutedEventHandler(TextBox_SelectionChanged);
                HourTextBox.Drop += new DragEventHandler(HourTextBox_Drop);

                MinuteTextBox.TextChanged += new TextChangedEventHandler(MinuteTextBox_TextChanged);
                MinuteTextBox.GotFocus += new RoutedEventHandler(MinuteTextBox_GotFocus);
                MinuteTextBox.LostFocus += new RoutedEventHandler(MinuteTextBox_LostFocus);
                MinuteTextBox.PreviewKeyDown += new KeyEventHandler(MinuteTextBox_PreviewKeyDown);
                MinuteTextBox.PreviewTextInput += new TextCompositionEventHandler(MinuteTextBox_PreviewTextInput);
                MinuteTextBox.SelectionChanged += new RoutedEventHandler(TextBox_SelectionChanged);
                MinuteTextBox.Drop += new DragEventHandler(MinuteTextBox_Drop);

                SecondTextBox.TextChanged += new TextChangedEventHandler(SecondTextBox_TextChanged);
                SecondTextBox.GotFocus += new RoutedEventHandler(SecondTextBox_GotFocus);
                SecondTextBox.LostFocus += new RoutedEventHandler(SecondTextBox_LostFocus);
                SecondTextBox.PreviewKeyDown += new KeyEventHandler(SecondTextBox_PreviewKeyDown);
                SecondTextBox.PreviewTextInput += new TextCompositionEventHandler(SecondTextBox_PreviewTextInput);
                SecondTextBox.SelectionChanged += new RoutedEventHandler(TextBox_SelectionChanged);
                SecondTextBox.Drop += new DragEventHandler(SecondTextBox_Drop);

                FrameTextBox.TextChanged += new TextChangedEventHandler(FrameTextBox_TextChanged);
                FrameTextBox.GotFocus += new RoutedEventHandler(FrameTextBox_GotFocus);
                FrameTextBox.LostFocus += new RoutedEventHandler(FrameTextBox_LostFocus);
                FrameTextBox.PreviewKeyDown += new KeyEventHandler(FrameTextBox_PreviewKeyDown);
                FrameTextBox.PreviewTextInput += new TextCompositionEventHandler(FrameTextBox_PreviewTextInput);
                FrameTextBox.SelectionChanged += new RoutedEventHandler(TextBox_SelectionChanged);
                FrameTextBox.Drop += new DragEventHandler(FrameTextBox_Drop);

                FrameRateCombobox.SelectionChanged += new SelectionChangedEventHandler(FrameRateCombobox_SelectionChanged);

                // Visibility is set first, then Text is parsed into the fields. Text may have been
                // set before the template existed, when UpdateTimeFields returned early.
                this.UpdateControls();
                this.UpdateTimeFields();
            }
        }

        private void HourTextBox_Drop(object sender, DragEventArgs e)
        {
            //cancel drop operation (previewDrop won't cancel the normal drop, so the +toText will show up)
            e.Handled = true;
            e.Effects = DragDropEffects.None;
        }

        private void MinuteTextBox_Drop(object sender, DragEventArgs e)
        {
            //cancel drop operation (previewDrop won't cancel the normal drop, so the +toText will show up)
            e.Handled = true;
            e.Effects = DragDropEffects.None;
        }

        private void SecondTextBox_Drop(object sender, DragEventArgs e)
        {
            //cancel drop operation (previewDrop won't cancel the normal drop, so the +toText will show up)
            e.Handled = true;
            e.Effects = DragDropEffects.None;
        }

        private void FrameTextBox_Drop(object sender, DragEventArgs e)
        {
            //cancel drop operation (previewDrop won't cancel the normal drop, so the +toText will show up)
            e.Handled = true;
            e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// Updates the time entry control selection in the display.
        /// </summary>
        private void UpdateControls()
        {
            if (this.HourTextBox == null)
                return; // no parent yet

            // The previously focused field may now be hidden. Clearing it makes the next Up or
            // Down pick a target through SetFocusedControl.
            this.FocusedControl = null;

            switch (this.ControlStyle)
            {
                case ControlStyles.HoursMinutesSeconds:
                    this.HourTextBox.Visibility = Visibility.Visible;
                    this.HourColon.Visibility = Visibility.Visible;
                    this.MinuteTextBox.Visibility = Visibility.Visible;
                    this.MinuteColon.Visibility = Visibility.Visible;
                    this.SecondTextBox.Visibility = Visibility.Visible;
                    // The second colon separates seconds from frames, so it is hidden whenever
                    // frames are.
                    this.SecondColon.Visibility = Visibility.Hidden;
                    this.FrameTextBox.Visibility = Visibility.Hidden;
                    this.FrameRateCombobox.Visibility = Visibility.Hidden;
                    this.FpsLabel.Visibility = Visibility.Hidden;
                    break;

                case ControlStyles.MinutesSeconds:
                    this.HourTextBox.Visibility = Visibility.Hidden;
                    this.HourColon.Visibility = Visibility.Hidden;
                    this.MinuteTextBox.Visibility = Visibility.Visible;
                    this.MinuteColon.Visibility = Visibility.Visible;
                    this.SecondTextBox.Visibility = Visibility.Visible;
                    this.SecondColon.Visibility = Visibility.Hidden;
                    this.FrameTextBox.Visibility = Visibility.Hidden;
                    this.FrameRateCombobox.Visibility = Visibility.Hidden;
                    this.FpsLabel.Visibility = Visibility.Hidden;
                    break;

                case ControlStyles.Seconds:
                    this.HourTextBox.Visibility = Visibility.Hidden;
                    this.HourColon.Visibility = Visibility.Hidden;
                    this.MinuteTextBox.Visibility = Visibility.Hidden;
                    this.MinuteColon.Visibility = Visibility.Hidden;
                    this.SecondTextBox.Visibility = Visibility.Visible;
                    this.SecondColon.Visibility = Visibility.Hidden;
                    this.FrameTextBox.Visibility = Visibility.Hidden;
                    this.FrameRateCombobox.Visibility = Visibility.Hidden;
                    this.FpsLabel.Visibility = Visibility.Hidden;
                    break;

                case ControlStyles.HoursMinutesSecondsFrames:
                    this.HourTextBox.Visibility = Visibility.Visible;
                    this.HourColon.Visibility = Visibility.Visible;
                    this.MinuteTextBox.Visibility = Visibility.Visible;
                    this.MinuteColon.Visibility = Visibility.Visible;
                    this.SecondTextBox.Visibility = Visibility.Visible;
                    this.SecondColon.Visibility = Visibility.Visible;
                    this.FrameTextBox.Visibility = Visibility.Visible;
                    this.FrameRateCombobox.Visibility = Visibility.Visible;
                    this.FpsLabel.Visibility = Visibility.Visible;
                    break;

                case ControlStyles.HoursMinutesSecondsFramesHideFps:
                    this.HourTextBox.Visibility = Visibility.Visible;
                    this.HourColon.Visibility = Visibility.Visible;
                    this.MinuteTextBox.Visibility = Visibility.Visible;
                    this.MinuteColon.Visibility = Visibility.Visible;
                    this.SecondTextBox.Visibility = Visibility.Visible;
                    this.SecondColon.Visibility = Visibility.Visible;
                    this.FrameTextBox.Visibility = Visibility.Visible;
                    this.FrameRateCombobox.Visibility = Visibility.Hidden;
                    this.FpsLabel.Visibility = Visibility.Hidden;
                    break;

                case ControlStyles.MinutesSecondsFrames:
                    this.HourTextBox.Visibility = Visibility.Hidden;
                    this.HourColon.Visibility = Visibility.Hidden;
                    this.MinuteTextBox.Visibility = Visibility.Visible;
                    this.MinuteColon.Visibility = Visibility.Visible;
                    this.SecondTextBox.Visibility = Visibility.Visible;
                    this.SecondColon.Visibility = Visibility.Visible;
                    this.FrameTextBox.Visibility = Visibility.Visible;
                    this.FrameRateCombobox.Visibility = Visibility.Hidden;
                    this.FpsLabel.Visibility = Visibility.Hidden;
                    break;

                case ControlStyles.SecondsFrames:
                    this.HourTextBox.Visibility = Visibility.Hidden;
                    this.HourColon.Visibility = Visibility.Hidden;
                    this.MinuteTextBox.Visibility = Visibility.Hidden;
                    this.MinuteColon.Visibility = Visibility.Hidden;
                    this.SecondTextBox.Visibility = Visibility.Visible;
                    this.SecondColon.Visibility = Visibility.Visible;
                    this.FrameTextBox.Visibility = Visibility.Visible;
                    this.FrameRateCombobox.Visibility = Visibility.Hidden;
                    this.FpsLabel.Visibility = Visibility.Hidden;
                    break;

                case ControlStyles.Frames:
                    this.HourTextBox.Visibility = Visibility.Hidden;
                    this.HourColon.Visibility = Visibility.Hidden;
                    this.MinuteTextBox.Visibility = Visibility.Hidden;
                    this.MinuteColon.Visibility = Visibility.Hidden;
                    this.SecondTextBox.Visibility = Visibility.Hidden;
                    this.SecondColon.Visibility = Visibility.Hidden;
                    this.FrameTextBox.Visibility = Visibility.Visible;
                    this.FrameRateCombobox.Visibility = Visibility.Hidden;
                    this.FpsLabel.Visibility = Visibility.Hidden;
                    break;
            }
        }

        private void FrameRateCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // UpdateTimeFields sets SelectedItem to the current FrameRate. This equality check
            // makes that sync a no-op, so parsing doesn't trigger a second update from here.
            if (this.FrameRate == (double)this.FrameRateCombobox.SelectedItem)
            {
                return;
            }

            this.FrameRate = (double)this.FrameRateCombobox.SelectedItem;

            //need to re-check any frames values, since they're limited to the framerate
            FrameTextBox_TextChanged(null, null);

            //update and notify
            this.UpdateTimeText();
        }

        private void TextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Checks on the preview input of every character. Just numbers allowed, 
        /// and cancels input of characters that put the field out of bounds.
        /// </summary>
        private void HourTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (! ValidateText(e.Text))
            {
                SystemSounds.Beep.Play();
                e.Handled = true; //don't actually input this
                return;
            }
            else if (HourTextBox.Text.Length == 2)
            {
                //wants to replace the whole field, because there's already 2 characters here
                HourTextBox.SelectionStart = HourTextBox.CaretIndex;
                HourTextBox.SelectionLength = 1;
            }

            //look for too-big entries
            if (ConvertToInt32(HourTextBox.Text) > MaxHours)
            {
                SystemSounds.Beep.Play();
                HourTextBox.Text = MaxHours.ToString();

                e.Handled = true; //don't actually input this
            }
        }
        
        /// <summary>
        /// Checks on the preview input of every character. Just numbers allowed, 
        /// and cancels input of characters that put the field out of bounds.
        /// </summary>
        private void MinuteTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (! ValidateText(e.Text))
            {
                SystemSounds.Beep.Play();
                e.Handled = true; //don't actually input this
                return;
            }
            else if (MinuteTextBox.Text.Length == 2)
            {
                //wants to replace the whole field, because there's already 2 characters here
                MinuteTextBox.SelectionStart = MinuteTextBox.CaretIndex;
                MinuteTextBox.SelectionLength = 1;
            }


            //look for too-big entries
            if (ConvertToInt32(MinuteTextBox.Text) > MaxMinutes)
            {
                SystemSounds.Beep.Play();
                MinuteTextBox.Text = MaxMinutes.ToString();

                e.Handled = true; //don't actually input this
            }
        }

        /// <summary>
        /// Checks on the preview input of every character. Just numbers allowed, 
        /// and cancels input of characters that put the field out of bounds.
        /// </summary>
        private void SecondTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (! ValidateText(e.Text))
            {
                SystemSounds.Beep.Play();
                e.Handled = true; //don't actually input this
                return;
            }
            else if (SecondTextBox.Text.Length == 2)
            {
                //wants to replace the whole field, because there's already 2 characters here
                SecondTextBox.SelectionStart = SecondTextBox.CaretIndex;
                SecondTextBox.SelectionLength = 1;
            }
            
            
            //look for too-big entries
            if (ConvertToInt32(SecondTextBox.Text) > MaxSeconds)
            {
                SystemSounds.Beep.Play();
                SecondTextBox.Text = this.MaxMinutes.ToString();

                e.Handled = true; //don't actually input this
            }
        }

        /// <summary>
        /// Checks on the preview input of every character. Just numbers allowed, 
        /// and cancels input of characters that put the field out of bounds.
        /// </summary>
        private void FrameTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (! ValidateText(e.Text))
            {
                SystemSounds.Beep.Play();
                e.Handled = true; //don't actually input this
                return;
            }
            else if (FrameTextBox.Text.Length == 2)
            {
                //wants to replace the whole field, because there's already 2 characters here
                FrameTextBox.SelectionStart = FrameTextBox.CaretIndex;
                FrameTextBox.SelectionLength = 1;
            }

            
            //look for too-big entries
            if (ConvertToInt32(FrameTextBox.Text) > MaxFrames)
            {
                SystemSounds.Beep.Play();
                FrameTextBox.Text = String.Format("{0:d2}", MaxFrames); 
                
                e.Handled = true; //don't actually input this
            }
        }

        void TimeEntryControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Oem1 is the ';' / ':' key on a US layout. ';' with no modifier turns drop-frame on,
            // and Shift (':') turns it off, matching the separator each mode shows. Other modifier
            // combinations change nothing but still swallow the key.
            if (e.Key == Key.Oem1)
            {
                // In other styles the key goes on to the focused box, where PreviewTextInput
                // rejects it with a beep.
                if (this.ControlStyle != ControlStyles.HoursMinutesSecondsFrames)
                {
                    //not supported for this control style
                    return;
                }

                bool wasDF = IsDropFrame;

                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    IsDropFrame = false;
                }
                else if (Keyboard.Modifiers == ModifierKeys.None)
                {
                    IsDropFrame = true;
                }

                // Text is rebuilt only when the mode really changed, so a repeated key press
                // raises no change events.
                if (IsDropFrame != wasDF)
                {
                    //the value actually changed, notify of it
                    UpdateTimeText();
                }

                // Handled here on the control's tunnelling PreviewKeyDown, so the separator never
                // reaches the text boxes.
                e.Handled = true;
            }
        }

        private void HourTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                // Up and Down reuse the spin buttons' Click handlers, so the keyboard and the
                // mouse share the same wrap and commit logic.
                UpButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                e.Handled = true;
            }

            if (e.Key == Key.Down)
            {
                DownButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

                e.Handled = true;
            }

            // The hour box is the first field, so it only moves right. The frame box is the last,
            // so it only moves left.
            if (e.Key == Key.Right && HourTextBox.CaretIndex == 2)
            {
                Keyboard.Focus(MinuteTextBox);
                e.Handled = true;
            }
        }        

        private void MinuteTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                UpButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

                e.Handled = true;
            }
            // The Up branch falls into the else below, but none of its keys match Up, so nothing
            // more happens.
            if (e.Key == Key.Down)
            {
                DownButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

                e.Handled = true;
            }
            else
            {
                if (e.Key == Key.Left && MinuteTextBox.CaretIndex == 0)
                {
                    Keyboard.Focus(HourTextBox);
                    e.Handled = true;
                }
                else
                {
                    if (e.Key == Key.Right && MinuteTextBox.CaretIndex == 2)
                    {
                        Keyboard.Focus(SecondTextBox);

                        e.Handled = true;
                    }
                }
            }
        }
        
        private void SecondTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                UpButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

                e.Handled = true;
            }
            if (e.Key == Key.Down)
            {
                DownButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

                e.Handled = true;
            }
            else
            {
                if (e.Key == Key.Left && SecondTextBox.CaretIndex == 0)
                {
                    Keyboard.Focus(MinuteTextBox);
                    e.Handled = true;
                }
                else
                {
                    if (e.Key == Key.Right && SecondTextBox.CaretIndex == 2)
                    {
                        Keyboard.Focus(FrameTextBox);

                        e.Handled = true;
                    }
                }
            }
        }
        
        private void FrameTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                UpButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

                e.Handled = true;
            }
            if (e.Key == Key.Down)
            {
                DownButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

                e.Handled = true;
            }
            else if (e.Key == Key.Left && FrameTextBox.CaretIndex == 0)
            {
                Keyboard.Focus(SecondTextBox);

                e.Handled = true;
            }
        }

        private void FrameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving a field commits its text into Text and SelectedTime.
            UpdateTimeText();
        }

        private void FrameTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.FocusedControl = FrameTextBox;
            // Selecting everything on focus lets the next typed digit replace the whole value.
            FrameTextBox.SelectAll();
        }

        private void SecondTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateTimeText();
        }

        private void SecondTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.FocusedControl = SecondTextBox;
            SecondTextBox.SelectAll();
        }

        private void MinuteTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateTimeText();
        }

        private void MinuteTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.FocusedControl = MinuteTextBox;
            MinuteTextBox.SelectAll();
        }

        private void HourTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateTimeText();
        }

        private void HourTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.FocusedControl = HourTextBox;
            HourTextBox.SelectAll();
        }

        private void FrameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clamps values that got past PreviewTextInput, and frames left too large after a rate
            // change. Setting Text here re-enters this handler once with an in-range value.
            if (ConvertToInt32(FrameTextBox.Text) > MaxFrames)
            {
                SystemSounds.Beep.Play();
                FrameTextBox.Text = String.Format("{0:d2}", MaxFrames);
            }

            // The frame box is the last field, so filling it commits the value instead of moving
            // focus. Text set in code can leave the caret elsewhere, and then nothing is committed
            // here.
            if (FrameTextBox.CaretIndex == 2)	//update the time when this field is full
            {
                UpdateTimeText();
            }
        }

        private void SecondTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ConvertToInt32(SecondTextBox.Text) > MaxSeconds)
            {
                SystemSounds.Beep.Play();
                SecondTextBox.Text = MaxSeconds.ToString();

                UpdateTimeText();
            }

            // When the frame box is hidden, focus has nowhere to go, so the value is committed
            // here. Otherwise the seconds box's LostFocus commits it.
            if (SecondTextBox.CaretIndex == 2) //auto advance to next field when this one is full
            {
                Keyboard.Focus(FrameTextBox);
                if (FrameTextBox.Visibility != System.Windows.Visibility.Visible)
                {
                    UpdateTimeText();
                }
            }
        }

        private void MinuteTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ConvertToInt32(MinuteTextBox.Text) > MaxMinutes)
            {
                SystemSounds.Beep.Play();
                MinuteTextBox.Text = MaxMinutes.ToString();

                UpdateTimeText();
            }

            // No commit here. The minute box's LostFocus handler commits the value when focus
            // moves on.
            if (MinuteTextBox.CaretIndex == 2) //auto advance to next field when this once is full
            {
                Keyboard.Focus(SecondTextBox);
            }
        }

        private void HourTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ConvertToInt32(HourTextBox.Text) > MaxHours)
            {
                SystemSounds.Beep.Play();
                HourTextBox.Text = MaxHours.ToString();

                UpdateTimeText();
            }

            if (HourTextBox.CaretIndex == 2) //auto advance to next field when this one is full
            {
                Keyboard.Focus(MinuteTextBox);
            }
        }

        /// <summary>
        /// Converts a string to an Integer, or if it throws an exception, returns 0 instead.
        /// </summary>
        /// <param name="text">Text to convert.</param>
        /// <returns>The integer represented by that text.</returns>
        private Int32 ConvertToInt32(string text)
        {
            // Maps every conversion failure to 0: "" or "ab" throws FormatException and
            // "99999999999" throws OverflowException, and both give 0. A null string gives 0 from
            // Convert itself.
            try
            {
                return Convert.ToInt32(text);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// True only while UpdateTimeFields is running.
        /// </summary>
        private bool _updatingTimeFields;

        /// <summary>
        /// Updates the time entry control selection in the display.
        /// </summary>
        private void UpdateTimeText()
        {
            // Stops re-entry while UpdateTimeFields is writing the fields. Those setters fire the
            // text boxes' TextChanged handlers, which call this method. Without the guard, a parse
            // of Text would rebuild and overwrite Text and SelectedTime halfway through, from
            // fields that are only partly updated.
            if (this._updatingTimeFields)
            {
                return; //don't kill us with recursion
            }
            
            // Each setter rewrites its box with two digits, so "7" becomes "07". Each write also
            // fires that box's TextChanged handler.
            this.Hours = ConvertToInt32(this.HourTextBox.Text);
            this.Minutes = ConvertToInt32(this.MinuteTextBox.Text);
            this.Seconds = ConvertToInt32(this.SecondTextBox.Text);
            this.Frames = ConvertToInt32(this.FrameTextBox.Text);

            switch (this.ControlStyle)
            {
                case ControlStyles.HoursMinutesSeconds:
                    this.Text = string.Format("{0:d2}:{1:d2}:{2:d2}", 
                        this.Hours, this.Minutes, this.Seconds);
                    break;

                case ControlStyles.MinutesSeconds:
                    this.Text = string.Format("{0:d2}:{1:d2}", 
                        this.Minutes, this.Seconds);
                    break;

                case ControlStyles.Seconds:
                    this.Text = string.Format("{0:d2}", 
                        this.Seconds);
                    break;

                case ControlStyles.Frames:
                    this.Text = String.Format("{0:d2}", 
                        this.Frames);
                    break;

                case ControlStyles.HoursMinutesSecondsFrames:
                case ControlStyles.HoursMinutesSecondsFramesHideFps:
                    char sep = (IsDropFrame) ? ';' : ':';
                    this.Text = string.Format("{0:d2}:{1:d2}:{2:d2}{3}{4:d2}@{5}", this.Hours, this.Minutes, this.Seconds, sep, this.Frames, this.FrameRate);
                    break;

                case ControlStyles.MinutesSecondsFrames:
                    this.Text = string.Format("{0:d2}:{1:d2}:{2:d2}", this.Minutes, this.Seconds, this.Frames);
                    break;

                case ControlStyles.SecondsFrames:
                    this.Text = string.Format("{0:d2}:{1:d2}", this.Seconds, this.Frames);
                    break;
            }

            //update the selected field, no matter which field is selected
            TimeCode tc = new TimeCode(this.FrameRate, this.IsDropFrame);
            // Hours, minutes and seconds go in as whole seconds, and frames are added separately
            // as a frame count. For example, 01:02:03:04 gives 3600 + 120 + 3 = 3723 seconds, then
            // 4 more frames.
            double seconds = this.Hours * 60 * 60;
            seconds += this.Minutes * 60;
            seconds += this.Seconds;

            tc.AddSeconds(seconds);
            tc.TotalFrames += this.Frames;
            // This fires SelectedTimePropertyChanged, which writes the fields and Text once more
            // from the new timecode.
            this.SelectedTime = tc;
        }

        /// <summary>
        /// Updates the time entry control fields in the display.
        /// </summary>
        private void UpdateTimeFields()
        {
            // Text can change before the template is applied. Its value is then parsed from
            // OnApplyTemplate instead.
            if (this.HourTextBox == null)
                return; // No parent yet

            // Set before any field is written, because each field setter raises that box's
            // TextChanged handler. The catch below takes every exception, so the flag is cleared
            // at the end in both the success and failure paths.
            this._updatingTimeFields = true;

            try
            {
                List<string> pieces = new List<string>();

                // Split the on some delimiter (or multiple delimiters) and clean up the values
                pieces.AddRange(this.Text.Split(':', ';', '@'));

                // Only the first four pieces lose a fractional part, such as "13.999" becoming
                // "13". The frame-rate piece keeps its decimals.
                for (int i = 0; i < Math.Min(pieces.Count, 4); i++)
                {
                    int subSecondValueDelim = pieces[i].IndexOf('.');
                    if (subSecondValueDelim != -1)
                        pieces[i] = pieces[i].Substring(0, subSecondValueDelim);
                }

                switch (this.ControlStyle)
                {
                    case ControlStyles.HoursMinutesSeconds:
                        this.Hours = int.Parse(pieces[0]);
                        this.Minutes = int.Parse(pieces[1]);
                        this.Seconds = int.Parse(pieces[2]);
                        break;

                    case ControlStyles.MinutesSeconds:
                        this.Minutes = int.Parse(pieces[0]);
                        this.Seconds = int.Parse(pieces[1]);
                        break;

                    case ControlStyles.Seconds:
                        this.Seconds = int.Parse(pieces[0]);
                        break;

                    case ControlStyles.Frames:
                        this.Frames = int.Parse(pieces[0]);
                        break;

                    case ControlStyles.HoursMinutesSecondsFrames:
                    case ControlStyles.HoursMinutesSecondsFramesHideFps:
                        // The rate is taken only from text that carries an '@' part. Text without
                        // one resets FrameRate to 30 rather than keeping the previous rate.
                        if (pieces.Count > 4 && this.Text.IndexOf('@') != -1)
                        {
                            this.FrameRate = Double.Parse(pieces[4]);
                        }
                        else
                        {
                            this.FrameRate = Consts.DefaultFrameRate;
                        }

                        // Set before the fields. The IsDropFrame setter ignores the value unless
                        // the style is HoursMinutesSecondsFrames, so for
                        // HoursMinutesSecondsFramesHideFps the flag keeps its old value.
                        this.IsDropFrame = (this.Text.IndexOf(';') != -1);

                        this.Hours = int.Parse(pieces[0]);
                        this.Minutes = int.Parse(pieces[1]);
                        this.Seconds = int.Parse(pieces[2]);
                        this.Frames = int.Parse(pieces[3]);

                        // Keeps the picker in step with the parsed rate. The picker's
                        // SelectionChanged handler then returns early, because FrameRate already
                        // equals the selected item.
                        this.FrameRateCombobox.SelectedItem = this.FrameRate;

                        break;

                    case ControlStyles.MinutesSecondsFrames:
                        this.Minutes = int.Parse(pieces[0]);
                        this.Seconds = int.Parse(pieces[1]);
                        this.Frames = int.Parse(pieces[2]);
                        break;

                    case ControlStyles.SecondsFrames:
                        this.Seconds = int.Parse(pieces[0]);
                        this.Frames = int.Parse(pieces[1]);
                        break;
                }
            }
            catch (Exception exception)
            {
                // The value of the property could not be parsed, report it
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Threading.ThreadStart(delegate
                {
                    MessageBox.Show("Error parsing '" + this.Text + "':\n\n" + exception.Message);
                }));
            }

            this._updatingTimeFields = false;
        }

        /// <summary>
        /// Gets the Maximum allowed value for a specified field.
        /// </summary>
        /// <param name="field">Field to retrieve the Max value for.</param>
        /// <returns>Maximum value.</returns>
        private int GetMaxFieldValue(TextBox field)
        {
            // A box that isn't one of the four fields gets a maximum of 0, so stepping it always
            // gives 00.
            int maxValue = 0;
            if (field == HourTextBox)
            {
                maxValue = MaxHours;
            }
            else if (field == MinuteTextBox)
            {
                maxValue = MaxMinutes;
            }
            else if (field == SecondTextBox)
            {
                maxValue = MaxSeconds;
            }
            else if (field == FrameTextBox)
            {
                maxValue = MaxFrames;
            }
            return maxValue;
        }
        /// <summary>
        /// Up Button clicked event handler.
        /// </summary>
        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.FocusedControl == null)
            {
                // SetFocusedControl relies on the GotFocus handlers to fill FocusedControl. If
                // focus can't move to the chosen box, FocusedControl stays null for the lines
                // below.
                SetFocusedControl();
            }
            else
            {
                // Brings focus back to the field after a click on the spin button. GotFocus then
                // selects all of its text.
                this.FocusedControl.Focus();
            }

            int newValue = ConvertToInt32(this.FocusedControl.Text);

            //increment value, or go back to the minimum.
            newValue = newValue < this.GetMaxFieldValue(this.FocusedControl) ? newValue + 1 : 0;

            this.FocusedControl.Text = String.Format("{0:d2}", newValue);
            this.UpdateTimeText();
        }        

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.FocusedControl == null)
            {
                SetFocusedControl();
            }
            else
            {
                this.FocusedControl.Focus();
            }

            int newValue = ConvertToInt32(this.FocusedControl.Text);

            //decrement value, or wrap around to the maximum.
            newValue = (newValue == 0) ? GetMaxFieldValue(this.FocusedControl) : newValue - 1;

            this.FocusedControl.Text = String.Format("{0:d2}", newValue);
            this.UpdateTimeText();
        }        

        private bool ValidateText(string text)
        {
            // Preview input is always a single character, so we're
            // accepting keystrokes that could result in a valid
            // number, or need to be removed.

            decimal result;
            // Accepts any text that parses as a decimal in the current culture. A single digit
            // passes, while letters and separators such as ':' or ';' fail.
            return decimal.TryParse(text, out result);
        }

        /// <summary>
        /// Sets the focused control based on the ControlType presented.
        /// </summary>
        private void SetFocusedControl()
        {
            // With no field chosen, the spin buttons act on the smallest visible unit: frames when
            // frames are shown, seconds otherwise.
            switch (this.ControlStyle)
            {
                case ControlStyles.HoursMinutesSeconds:
                    Keyboard.Focus(SecondTextBox);
                    break;

                case ControlStyles.MinutesSeconds:
                    Keyboard.Focus(SecondTextBox);
                    break;

                case ControlStyles.Seconds:
                    Keyboard.Focus(SecondTextBox);
                    break;

                case ControlStyles.Frames:
                    Keyboard.Focus(FrameTextBox);
                    break;

                case ControlStyles.HoursMinutesSecondsFrames:
                case ControlStyles.HoursMinutesSecondsFramesHideFps:
                    Keyboard.Focus(FrameTextBox);
                    break;

                case ControlStyles.MinutesSecondsFrames:
                    Keyboard.Focus(FrameTextBox);
                    break;

                case ControlStyles.SecondsFrames:
                    Keyboard.Focus(FrameTextBox);
                    break;
            }
        }

        #endregion Template Methods

        #region Event-related Methods

        /// <summary>
        /// Fire the OnTimeSelectedChanged event.
        /// </summary>
        /// <param name="newTime">New selected time.</param>
        /// <param name="oldTime">Previous selected time.</param>
        protected void OnTimeSelectedChanged(TimeCode newTime, TimeCode oldTime)
        {
            TimeSelectedChangedRoutedEventArgs args = new TimeSelectedChangedRoutedEventArgs(TimeEntryControl.SelectedTimeChangedEvent);
            args.NewTime = newTime;
            args.OldTime = oldTime;

            // Raising our event
            if (args.NewTime.TotalFrames != args.OldTime.TotalFrames)
            {
                RaiseEvent(args);
            }
        }

        #endregion Event-related Methods
    }
}
