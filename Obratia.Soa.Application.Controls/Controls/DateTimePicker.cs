/*
 * Edits one DateTime through separate text fields for month name, day, year, 12-hour hour, minute,
 * second and AM/PM. It also offers up/down spinner buttons and a popup that hosts a Windows Forms
 * MonthCalendar. The Value dependency property drives the display: when it changes, OnValueChanged
 * copies its parts into the integer fields and text boxes through UpdateFields, then raises the
 * bubbling ValueChanged event. Key and text handlers on each field change those integers through
 * the Month/Day/Year/Hours/Minutes/Seconds setters, which rewrite and reselect the field text. The
 * handlers then call UpdateValue, which combines the integers into a new DateTime and writes it
 * back to Value. Template parts are found in OnApplyTemplate; UpdateFields and ApplyMode return
 * early until then, and Mode and ShowUpDown values set earlier are applied at that point.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Media;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Color = System.Drawing.Color;
using MonthCalendar = System.Windows.Forms.MonthCalendar;

namespace Obratia.Soa.Application.Controls
{
	[Description("Selects a date/time value")]
	public class DateTimePicker : Control
	{
		/// <summary>
		/// Shared by every instance, this supplies the months-in-year and days-in-month limits that
		/// the arrow keys, typed digits and month-letter search clamp against.
		/// </summary>
		protected static GregorianCalendar Calendar = new GregorianCalendar(GregorianCalendarTypes.USEnglish);
		/// <summary>
		/// The invariant format info supplies the English month names and the AM/PM designators, so
		/// the fields read the same whatever the current culture is.
		/// </summary>
		protected static DateTimeFormatInfo Format = DateTimeFormatInfo.InvariantInfo;
		/// <summary>
		/// DateTime.MinValue has year 1, so the initial value never trips the Year == 0 guard in
		/// UpdateValue.
		/// </summary>
		protected static DateTime DefaultValue = DateTime.MinValue;
		/// <summary>
		/// Read by ApplyMode to choose which fields, separators, spinner and popup button are
		/// shown.
		/// </summary>
		protected DateTimePickerMode mode;

		// Template controls
		private NumericTextBox yearTextBox;
		private TextBox monthTextBox;
		private NumericTextBox dayTextBox;
		private NumericTextBox hourTextBox;
		private NumericTextBox minuteTextBox;
		private NumericTextBox secondTextBox;
		private TextBox amPmTextBox;
		private TextBlock dayComma;
		private TextBlock minuteColon;
		private TextBlock secondColon;
		private ToggleButton popupButton;
		private Popup calendarPopup;
		private WindowsFormsHost monthCalendarHost;
		/// <summary>
		/// Created in code rather than taken from the template, and placed inside
		/// monthCalendarHost.
		/// </summary>
		private MonthCalendar monthCalendar;
		private Border spinnerControl;
		private RepeatButton upButton;
		private RepeatButton downButton;
		/// <summary>
		/// These parts are held apart from Value while the user edits. hours runs 0–23 even though
		/// the hour field shows a 12-hour clock, and year can briefly be 0 while digits are typed.
		/// </summary>
		protected int month;
		protected int day;
		protected int year;
		protected int hours;
		protected int minutes;
		protected int seconds;
		/// <summary>
		/// Stored so that a value set before the template exists can still be applied at the end of
		/// OnApplyTemplate.
		/// </summary>
		protected bool showUpDown = true;

		
		/// <summary>
		/// Value binds two-way by default, so a binding receives the user's edits without setting
		/// Mode=TwoWay. The default style key makes the theme style for this type supply the
		/// template that holds the PART_ elements.
		/// </summary>
		static DateTimePicker()
		{
			ValueProperty =
				DependencyProperty.Register(
					"Value",
					typeof(DateTime),
					typeof(DateTimePicker),
					new FrameworkPropertyMetadata(DefaultValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
						OnValueChanged));

			ValueChangedEvent =
					EventManager.RegisterRoutedEvent(
							"ValueChanged",
							RoutingStrategy.Bubble,
							typeof(RoutedPropertyChangedEventHandler<DateTime>),
							typeof(DateTimePicker));

			DefaultStyleKeyProperty.OverrideMetadata(
					typeof(DateTimePicker),
					new FrameworkPropertyMetadata(typeof(DateTimePicker)));
		}

		public DateTimePicker()
		{
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// With IsTabStop off, Tab lands in the inner fields rather than on the picker itself.
			this.IsTabStop = false;

			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				// Each as-cast yields null if a part is missing or has another type. The wiring
				// below dereferences every part with no null check, so the template must supply
				// all of them with these types.
				yearTextBox = Template.FindName("PART_yearTextBox", this) as NumericTextBox;
				monthTextBox = Template.FindName("PART_monthTextBox", this) as TextBox;
				dayTextBox = Template.FindName("PART_dayTextBox", this) as NumericTextBox;
				hourTextBox = Template.FindName("PART_hourTextBox", this) as NumericTextBox;
				minuteTextBox = Template.FindName("PART_minuteTextBox", this) as NumericTextBox;
				secondTextBox = Template.FindName("PART_secondTextBox", this) as NumericTextBox;
				amPmTextBox = Template.FindName("PART_amPmTextBox", this) as TextBox;
				dayComma = Template.FindName("PART_dayComma", this) as TextBlock;
				minuteColon = Template.FindName("PART_minuteColon", this) as TextBlock;
				secondColon = Template.FindName("PART_secondColon", this) as TextBlock;
				calendarPopup = Template.FindName("PART_calendarPopup", this) as Popup;
				spinnerControl = Template.FindName("PART_spinnerControl", this) as Border;
				upButton = Template.FindName("PART_upButton", this) as RepeatButton;
				downButton = Template.FindName("PART_downButton", this) as RepeatButton;
				popupButton = Template.FindName("PART_popupButton", this) as ToggleButton;
				monthCalendarHost = Template.FindName("PART_monthCalendarHost", this) as WindowsFormsHost;

				// With MaxSelectionCount 1, SelectionStart is the single picked day that
				// monthCalendar_DateSelected reads.
				monthCalendar = new MonthCalendar();
				monthCalendarHost.Child = monthCalendar;
				monthCalendar.MaxSelectionCount = 1;

				// The Windows Forms calendar is coloured directly with System.Drawing colours
				// whenever that resource can be found from this control.
				if (TryFindResource("WorkflowDesignerBackgroundBrush") != null)
				{
					monthCalendar.TitleForeColor = Color.White;
					monthCalendar.TitleBackColor = Color.FromArgb(255, 51, 51, 51);
					monthCalendar.BackColor = Color.FromArgb(255, 89, 89, 89);
					monthCalendar.TrailingForeColor = Color.Gray;
					monthCalendar.ForeColor = Color.White;
				}
				
				// The year field is the only one with a LostFocus handler, which expands two-digit
				// years.
				yearTextBox.PreviewKeyDown += yearTextBox_PreviewKeyDown;
				yearTextBox.PreviewTextInput += yearTextBox_PreviewTextInput;
				// All fields share one SelectionChanged handler, which keeps the whole field
				// selected.
				yearTextBox.SelectionChanged += textBox_SelectionChanged;
				yearTextBox.LostFocus += yearTextBox_LostFocus;

				monthTextBox.PreviewKeyDown += monthTextBox_PreviewKeyDown;
				monthTextBox.PreviewTextInput += monthTextBox_PreviewTextInput;
				monthTextBox.SelectionChanged += textBox_SelectionChanged;
				
				dayTextBox.PreviewKeyDown += dayTextBox_PreviewKeyDown;
				dayTextBox.PreviewTextInput += dayTextBox_PreviewTextInput;
				dayTextBox.SelectionChanged += textBox_SelectionChanged;

				hourTextBox.PreviewKeyDown += hourTextBox_PreviewKeyDown;
				hourTextBox.PreviewTextInput += hourTextBox_PreviewTextInput;
				hourTextBox.SelectionChanged += textBox_SelectionChanged;

				minuteTextBox.PreviewKeyDown += minuteTextBox_PreviewKeyDown;
				minuteTextBox.PreviewTextInput += minuteTextBox_PreviewTextInput;
				minuteTextBox.SelectionChanged += textBox_SelectionChanged;
				// The format pads to two digits, so 5 reads as 05. The key handlers below call
				// FormatText to reapply it after a setter writes the plain number.
				minuteTextBox.Format = "{0:d2}";

				secondTextBox.PreviewKeyDown += secondTextBox_PreviewKeyDown;
				secondTextBox.PreviewTextInput += secondTextBox_PreviewTextInput;
				secondTextBox.SelectionChanged += textBox_SelectionChanged;
				secondTextBox.Format = "{0:d2}";

				amPmTextBox.PreviewKeyDown += amPmTextBox_PreviewKeyDown;
				amPmTextBox.PreviewTextInput += amPmTextBox_PreviewTextInput;
				amPmTextBox.SelectionChanged += textBox_SelectionChanged;

				// Opening the popup focuses and captures the calendar. Mouse and key events on the
				// Windows Forms side decide when it closes.
				calendarPopup.Opened += calendarPopup_Opened;
				calendarPopup.Closed += calendarPopup_Closed;
				monthCalendar.MouseUp += monthCalendar_MouseUp;
				monthCalendar.PreviewKeyDown += monthCalendar_PreviewKeyDown;
				monthCalendar.MouseLeave += monthCalendar_MouseLeave;
				monthCalendar.DateSelected += monthCalendar_DateSelected;

				// Both buttons share one handler, which replays a click as an Up or Down key in
				// the focused field.
				upButton.Click += spinnerButton_Click;
				downButton.Click += spinnerButton_Click;
				// Set fixed width for all number fields so separators don't
				// move slightly when value changes from 1 to 2 digits.
				FormattedText ft = new FormattedText(
					"-September-",
					CultureInfo.InvariantCulture,
					FlowDirection.LeftToRight,
					new Typeface(monthTextBox.FontFamily.ToString()),
					monthTextBox.FontSize,
					Brushes.Black);

				// Each sample string is padded with dashes and measured in the field's own font.
				// "September" is the longest English month name. The month field gets a fixed
				// Width, while the other fields get equal MinWidth and MaxWidth.
				monthTextBox.Width = ft.Width + monthTextBox.Padding.Left + monthTextBox.Padding.Right;

				ft = new FormattedText(
					"-30-",
					CultureInfo.InvariantCulture,
					FlowDirection.LeftToRight,
					new Typeface(dayTextBox.FontFamily.ToString()),
					dayTextBox.FontSize,
					Brushes.Black);

				dayTextBox.MinWidth = ft.Width + dayTextBox.Padding.Left + dayTextBox.Padding.Right;
				dayTextBox.MaxWidth = dayTextBox.MinWidth;

				ft = new FormattedText(
					"-2000-",
					CultureInfo.InvariantCulture,
					FlowDirection.LeftToRight,
					new Typeface(yearTextBox.FontFamily.ToString()),
					yearTextBox.FontSize,
					Brushes.Black);

				yearTextBox.MinWidth = ft.Width + yearTextBox.Padding.Left + yearTextBox.Padding.Right;
				yearTextBox.MaxWidth = yearTextBox.MinWidth;

				ft = new FormattedText(
					"-00-",
					CultureInfo.InvariantCulture,
					FlowDirection.LeftToRight,
					new Typeface(hourTextBox.FontFamily.ToString()),
					hourTextBox.FontSize,
					Brushes.Black);

				hourTextBox.MinWidth = ft.Width + hourTextBox.Padding.Left + hourTextBox.Padding.Right;
				hourTextBox.MaxWidth = hourTextBox.MinWidth;

				// The text comes from the invariant AM designator but is measured with the current
				// culture.
				ft = new FormattedText(
					"--" + Format.AMDesignator,
					CultureInfo.CurrentCulture,
					FlowDirection.LeftToRight,
					new Typeface(amPmTextBox.FontFamily.ToString()),
					amPmTextBox.FontSize,
					Brushes.Black);

				amPmTextBox.MinWidth = ft.Width + amPmTextBox.Padding.Left + amPmTextBox.Padding.Right;
				amPmTextBox.MaxWidth = amPmTextBox.MinWidth;
				// ApplyMode sets spinner visibility from the mode, and the ShowUpDown assignment
				// after it can then collapse the spinner. The fields are filled from Value in
				// between.
				ApplyMode();
				this.UpdateFields();
				this.ShowUpDown = showUpDown;
			}
		}

		[Description("Gets or sets a value indicating whether the up/down spinner buttons are visible")]
		public bool ShowUpDown
		{
			get { return showUpDown; }
			set
			{
				showUpDown = value;
				// Before the template is applied the flag is only stored.
				if (spinnerControl == null) return;
				spinnerControl.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                SetSpinControlMargin();
			}
		}

		[Description("Gets or sets the mode (which fields are visible to user for editing)")]
		public DateTimePickerMode Mode
		{
			get
			{
				return mode;
			}
			set
			{
				// ApplyMode resets the spinner's visibility from the mode, so it can undo an
				// earlier ShowUpDown = false.
				mode = value;
				this.ApplyMode();
			}
		}

		[Description("Gets or sets the current DateTime value")]
		public DateTime Value
		{
			get 
			{ 
				return (DateTime)GetValue(ValueProperty); 
			}
			set 
			{
				SetValue(ValueProperty, value);
			}
		}

		public static readonly DependencyProperty ValueProperty;
		/// <summary>
		/// Fields are refreshed before the event is raised, so handlers see the new text. Edits
		/// made by the user come back through here too, because UpdateValue writes Value.
		/// </summary>
		private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			DateTimePicker picker = (DateTimePicker)obj;
			picker.UpdateFields();
			RoutedPropertyChangedEventArgs<DateTime> e = new RoutedPropertyChangedEventArgs<DateTime>(
				(DateTime)args.OldValue, (DateTime)args.NewValue, ValueChangedEvent);
			picker.OnValueChanged(e);
		}

		public static readonly RoutedEvent ValueChangedEvent;
		public event RoutedPropertyChangedEventHandler<DateTime> ValueChanged
		{
			add { AddHandler(ValueChangedEvent, value); }
			remove { RemoveHandler(ValueChangedEvent, value); }
		}

		/// <summary>
		/// Raising the routed event happens only here, so an override that skips the base call
		/// silences ValueChanged.
		/// </summary>
		protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<DateTime> args)
		{
			RaiseEvent(args);
		}

		[Browsable(false)]
		public int Month
		{
			get { return month; }
			set
			{
				// The number is shown as a month name, so 9 appears as September. The setter
				// applies no range check.
				month = value;
				monthTextBox.Text = Format.GetMonthName(month);

				monthTextBox.SelectAll();
			}
		}

		[Browsable(false)]
		public int Day
		{
			get { return day; }
			set
			{
				day = value;
				dayTextBox.Text = day + "";
				dayTextBox.SelectAll();
			}
		}

		[Browsable(false)]
		public int Year
		{
			get { return year; }
			set
			{
				year = value;
				yearTextBox.Text = year + "";
				yearTextBox.SelectAll();
			}
		}

		[Browsable(false)]
		public int Hours
		{
			get { return hours; }
			set
			{
				hours = value;

				// Converts 0–23 to a 12-hour display: 0 shows 12 AM, 12 shows 12 PM, 13 shows 1
				// PM.
				int hour;
				if (hours == 0)
					hour = 12;
				else if (hours > 12)
					hour = hours - 12;
				else
					hour = hours;

				hourTextBox.Text = hour + "";
				amPmTextBox.Text = hours >= 12 ? Format.PMDesignator : Format.AMDesignator;

				hourTextBox.SelectAll();
				amPmTextBox.SelectAll();
			}
		}

		[Browsable(false)]
		public int Minutes
		{
			get { return minutes; }
			set
			{
				minutes = value;
				minuteTextBox.Text = minutes + "";
				minuteTextBox.SelectAll();
			}
		}

		[Browsable(false)]
		public int Seconds
		{
			get { return seconds; }
			set
			{
				seconds = value;
				secondTextBox.Text = seconds + "";
				secondTextBox.SelectAll();
			}
		}

		protected override void OnGotFocus(RoutedEventArgs e)
		{
			// Focus goes to the first visible field: month in the date modes, hour in TimeOnly.
			if (monthTextBox.IsVisible)
				monthTextBox.Focus();
			else
				hourTextBox.Focus();
		}

		private void textBox_SelectionChanged(object sender, RoutedEventArgs e)
		{
			TextBox textBox = sender as TextBox;
			// A bare caret is turned back into a full selection, so every field stays wholly
			// highlighted.
			if (textBox.SelectionLength == 0)
				textBox.SelectAll();
		}

		private void spinnerButton_Click(object sender, RoutedEventArgs e)
		{
			// Uses the focused element of this control's focus scope, but only if it lies inside
			// this control. Otherwise it falls back to the first visible field.
			TextBox field = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) as TextBox;
			if (!IsChild(field))
				field = null;

			if (field == null)
				field = monthTextBox.IsVisible ? monthTextBox : hourTextBox;

			field.Focus();
			Key key = sender == upButton ? Key.Up : Key.Down;

			// A synthetic PreviewKeyDown is pushed through the input manager so the focused
			// field's own key handler does the increment or decrement.
			KeyEventArgs ev = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, key);
			ev.RoutedEvent = Keyboard.PreviewKeyDownEvent;
			InputManager.Current.ProcessInput(ev);
		}

		/// <summary>
		/// Walks visual parents up to the root and reports whether this picker is among them.
		/// </summary>
		private bool IsChild(DependencyObject element)
		{
			if (element == null) return false;

			while (true)
			{
				DependencyObject parent = VisualTreeHelper.GetParent(element);
				if (parent == null)
					return false;
				if (parent == this)
					return true;
				element = parent;
			}
		}

		private void yearTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// Only entries of one or two characters are expanded. Below 30 becomes 20xx, so 25
			// gives 2025 and 0 gives 2000. Other values below 100 become 19xx, so 75 gives 1975.
			// After adding 2000, the second test no longer matches.
			if (yearTextBox.Text.Length > 2)
				return;

			if (Year < 30)
			{
				Year += 2000;
				UpdateValue();
			}
			if (Year < 100)
			{
				Year += 1900;
				UpdateValue();
			}
		}

		private void yearTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (FocusTraversal(sender, e))
				return;

			if (e.Key == Key.Up)
			{
				// The year wraps between 9999 and 1. Day is clamped afterwards, so 29 February
				// 2024 with Up becomes 28 February 2025.
				if (Year == 9999)
					Year = 1;
				else
					Year++;

				// Must adjust day, month if necessary (leap year)
				int months = Calendar.GetMonthsInYear(Year);
				if (Month > months)
					Month = months;

				int days = Calendar.GetDaysInMonth(Year, Month);
				if (Day > days)
					Day = days;
				e.Handled = true;
			}
			if (e.Key == Key.Down)
			{
				if (Year == 1)
					Year = 9999;
				else
					Year--;

				// Must adjust day, month if necessary (leap year)
				int months = Calendar.GetMonthsInYear(Year);
				if (Month > months)
					Month = months;

				int days = Calendar.GetDaysInMonth(Year, Month);
				if (Day > days)
					Day = days;
				e.Handled = true;
			}
			// This runs for any key not taken by FocusTraversal, rebuilding Value from the parts
			// even when nothing moved.
			UpdateValue();
		}

		private void monthTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (FocusTraversal(sender, e))
				return;

			// Handle arrow keys
			if (e.Key == Key.Up)
			{
				// The month wraps from 12 to 1 and back, and the day is clamped. For example, 31
				// January with Up becomes 28 or 29 February.
				if (Month == Calendar.GetMonthsInYear(Year))
					Month = 1;
				else
					Month++;

				// Must adjust day if necessary
				int days = Calendar.GetDaysInMonth(Year, Month);
				if (Day > days)
					Day = days;
				e.Handled = true;
			}
			if (e.Key == Key.Down)
			{
				if (Month == 1)
					Month = Calendar.GetMonthsInYear(Year);
				else
					Month--;

				// Must adjust day if necessary
				int days = Calendar.GetDaysInMonth(Year, Month);
				if (Day > days)
					Day = days;
				e.Handled = true;
			}
			UpdateValue();
		}

		private void dayTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (FocusTraversal(sender, e))
				return;

			if (e.Key == Key.Up)
			{
				// The day wraps within the current month's length, with no carry into the month.
				if (Day == Calendar.GetDaysInMonth(Year, Month))
					Day = 1;
				else
					Day++;
				e.Handled = true;
			}
			if (e.Key == Key.Down)
			{
				if (Day == 1)
					Day = Calendar.GetDaysInMonth(Year, Month);
				else
					Day--;
				e.Handled = true;
			}
			UpdateValue();
		}

		private void hourTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Unlike the other fields, this one marks any traversal key as handled, including Tab
			// with modifiers other than Shift.
			if (FocusTraversal(sender, e))
			{
				e.Handled = true;
				return;
			}

			if (e.Key == Key.Up)
			{
				// Wrapping 23 to 0 crosses the AM/PM boundary, so 11 PM with Up shows 12 AM. 11 AM
				// with Up shows 12 PM.
				if (Hours == 23)
					Hours = 0;
				else
					Hours++;
				e.Handled = true;
			}
			if (e.Key == Key.Down)
			{
				if (Hours == 0)
					Hours = 23;
				else
					Hours--;
				e.Handled = true;
			}
			UpdateValue();
		}

		private void minuteTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (FocusTraversal(sender, e))
				return;

			if (e.Key == Key.Up)
			{
				// Minutes wrap from 59 to 0 without carrying into the hour.
				if (Minutes == 59)
					Minutes = 0;
				else
					Minutes++;
				minuteTextBox.FormatText();
				e.Handled = true;
			}
			if (e.Key == Key.Down)
			{
				if (Minutes == 0)
					Minutes = 59;
				else
					Minutes--;
				minuteTextBox.FormatText();
				e.Handled = true;
			}
			UpdateValue();
		}

		private void secondTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (FocusTraversal(sender, e))
				return;

			if (e.Key == Key.Up)
			{
				// Seconds wrap the same way, without carrying into the minute.
				if (Seconds == 59)
					Seconds = 0;
				else
					Seconds++;
				secondTextBox.FormatText();
				e.Handled = true;
			}
			if (e.Key == Key.Down)
			{
				if (Seconds == 0)
					Seconds = 59;
				else
					Seconds--;
				secondTextBox.FormatText();
				e.Handled = true;
			}
			UpdateValue();
		}

		private void amPmTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (FocusTraversal(sender, e))
				return;

			if (e.Key == Key.Up || e.Key == Key.Down)
			{
				// Either arrow flips the half-day, so Hours 9 (9 AM) becomes 21 (9 PM), and 21
				// goes back to 9.
				Hours += Hours < 12 ? 12 : -12;
				UpdateValue();
				e.Handled = true;
			}
		}

		private void dayTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			NumericTextBox field = sender as NumericTextBox;
			if (e.Text.Length == 1 && char.IsDigit(e.Text[0]))
			{
				bool valueSet = false;
				// A digit is appended only while an edit is under way and the text has room. If
				// the combined number exceeds the field's maximum, the typed digit starts over
				// alone. With "3" shown, typing 5 gives 35, which exceeds 31, so Day becomes 5.
				if (!field.NewEdit && field.Text.Length < field.MaxLength)
				{
					int newValue = int.Parse(field.Text + e.Text);
					if (newValue <= GetMaxValue(field))
					{
						Day = newValue;
						valueSet = true;
					}
				}
				if (!valueSet)
				{
					int newValue = int.Parse(e.Text);
					// A lone 0 is ignored, so Day never becomes 0.
					if (newValue != 0)
						Day = newValue;
				}
				// Clearing NewEdit makes the next digit append to this one.
				field.NewEdit = false;
				UpdateValue();
			}
			else
				SystemSounds.Beep.Play();
			// Every key press is swallowed, so the text box never receives raw text; the setters
			// write it instead.
			e.Handled = true;
		}

		private void yearTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			NumericTextBox field = sender as NumericTextBox;
			if (e.Text.Length == 1 && char.IsDigit(e.Text[0]))
			{
				bool valueSet = false;
				if (!field.NewEdit && field.Text.Length < field.MaxLength)
				{
					int newValue = int.Parse(field.Text + e.Text);
					if (newValue <= GetMaxValue(field))
					{
						Year = newValue;
						valueSet = true;
					}
				}
				if (!valueSet)
					Year = int.Parse(e.Text);

				// The clamp is skipped for year 0, which the calendar does not accept.
				if (Year != 0 && Day > Calendar.GetDaysInMonth(Year, Month))
					Day = Calendar.GetDaysInMonth(Year, Month);

				field.NewEdit = false;
				UpdateValue();
			}
			else
				SystemSounds.Beep.Play();
			e.Handled = true;
		}

		private void monthTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// The search starts at the month after the current one, wraps past December, and stops
			// after checking every month. The first name whose initial matches the typed letter
			// wins. From June, J gives July; J again gives January. A letter that matches no month
			// beeps.
			if (e.Text.Length == 1 && char.IsLetter(e.Text[0]))
			{
				// Month names are a pain!  Find a month name that matches what the user just typed in.
				int months = Calendar.GetMonthsInYear(Year);
				int stopAfter = Month == 1 ? months : Month - 1;
				int i = Month;
				do
				{
					i = (i % months) + 1;
					if (char.ToUpper(e.Text[0]) == Format.GetMonthName(i)[0])
					{
						// Found a month name that matches
						Month = i;
						int days = Calendar.GetDaysInMonth(Year, i);
						if (Day > days)
							Day = days;
						UpdateValue();
						e.Handled = true;
						return;
					}
				} while (i != stopAfter);
			}

			SystemSounds.Beep.Play();
			e.Handled = true;
		}

		private void hourTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			NumericTextBox field = sender as NumericTextBox;

			if (e.Text.Length == 1 && char.IsDigit(e.Text[0]))
			{
				bool valueSet = false;
				// With "1" shown, typing 2 gives 12, which is within the limit. Typing 5 gives 15,
				// which exceeds it, so the field restarts with 5.
				if (!field.NewEdit && field.Text.Length < field.MaxLength)
				{
					int newValue = int.Parse(field.Text + e.Text);
					// The combined number is limited to 12 because the field shows a 12-hour
					// clock. The parsed number is converted to Hours, which holds 0 to 23, keeping
					// the current AM or PM half.
					if (newValue <= GetMaxValue(field))
					{
						Hours = ToHours24(newValue);
						valueSet = true;
					}
				}
				if (!valueSet)
					Hours = ToHours24(int.Parse(e.Text));

				field.NewEdit = false;
				UpdateValue();
			}
			else
				SystemSounds.Beep.Play();
			e.Handled = true;
		}

		private int ToHours24(int hour12)
		{
			// 12 % 12 is 0, so 12 maps to 0 in the AM half and to 12 in the PM half. In the PM
			// half, typing 3 gives 15.
			return hour12 % 12 + (Hours >= 12 ? 12 : 0);
		}

		private void minuteTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			NumericTextBox field = sender as NumericTextBox;

			if (e.Text.Length == 1 && char.IsDigit(e.Text[0]))
			{
				bool valueSet = false;
				if (!field.NewEdit && field.Text.Length < field.MaxLength)
				{
					int newValue = int.Parse(field.Text + e.Text);
					if (newValue <= GetMaxValue(field))
					{
						Minutes = newValue;
						valueSet = true;
					}
				}
				if (!valueSet)
					Minutes = int.Parse(e.Text);

				field.NewEdit = false;
				UpdateValue();
			}
			else
				SystemSounds.Beep.Play();
			e.Handled = true;
		}

		private void secondTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			NumericTextBox field = sender as NumericTextBox;

			if (e.Text.Length == 1 && char.IsDigit(e.Text[0]))
			{
				bool valueSet = false;
				if (!field.NewEdit && field.Text.Length < field.MaxLength)
				{
					int newValue = int.Parse(field.Text + e.Text);
					if (newValue <= GetMaxValue(field))
					{
						Seconds = newValue;
						valueSet = true;
					}
				}
				if (!valueSet)
					Seconds = int.Parse(e.Text);

				field.NewEdit = false;
				UpdateValue();
			}
			else
				SystemSounds.Beep.Play();
			e.Handled = true;
		}

		private void amPmTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// The first letter of each designator (A or P for the invariant designators) is
			// compared without regard to case. Hours change only when the half-day actually
			// changes.
			if (e.Text.Length == 1 && char.ToUpper(e.Text[0]) == char.ToUpper(Format.AMDesignator[0]))
			{
				if (Hours >= 12)
				{
					Hours -= 12;
					UpdateValue();
				}
			}
			else if (e.Text.Length == 1 && char.ToUpper(e.Text[0]) == char.ToUpper(Format.PMDesignator[0]))
			{
				if (Hours < 12)
				{
					Hours += 12;
					UpdateValue();
				}
			}
			else
				SystemSounds.Beep.Play();
			e.Handled = true;
		}

		private void calendarPopup_Opened(object sender, EventArgs e)
		{
			// The calendar opens on the current Value.
			monthCalendar.SetDate(Value);
			// Focus and capture are queued at Background priority, so they run after the popup has
			// opened. Capture routes clicks outside the calendar back to it, where
			// monthCalendar_MouseUp closes the popup.
			this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
			{
				monthCalendar.Focus();
				monthCalendar.Capture = true;
			}));
		}

		private void calendarPopup_Closed(object sender, EventArgs e)
		{
			monthCalendar.Capture = false;
		}

		private void monthCalendar_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.Escape)
			{
				// Escape closes without committing, and Return commits the shown date. Both add a
				// window handler that marks the next Escape or Return reaching the window as
				// handled and then removes itself.
				calendarPopup.IsOpen = false;
				Window window = Utilities.FindParentControlOfType(this, typeof(Window)) as Window;
				if (window != null)
					window.PreviewKeyDown += window_PreviewKeyDown;
			}
			if (e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				monthCalendar_DateSelected(null, null);
				Window window = Utilities.FindParentControlOfType(this, typeof(Window)) as Window;
				if (window != null)
					window.PreviewKeyDown += window_PreviewKeyDown;
			}
		}

		void window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Only Escape and Return are swallowed, and only once, since the handler unsubscribes
			// itself.
			if (e.Key == Key.Escape || e.Key == Key.Return)
			{
				e.Handled = true;
				Window window = sender as Window;
				window.PreviewKeyDown -= window_PreviewKeyDown;
			}
		}

		private void monthCalendar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// With capture held, a release outside the calendar's client area still arrives here
			// and closes the popup.
			if (!monthCalendar.ClientRectangle.Contains(e.Location))
				calendarPopup.IsOpen = false;
		}

		private void monthCalendar_MouseLeave(object sender, EventArgs e)
		{
			// Capture is taken again whenever the mouse leaves while the popup is open, so outside
			// clicks keep reaching the calendar.
			if (calendarPopup.IsOpen)
				monthCalendar.Capture = true;
		}

		private void monthCalendar_DateSelected(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
			// Only the date parts are copied, so the time of day is kept. This also runs with null
			// arguments when Return is pressed.
			Year = monthCalendar.SelectionStart.Year;
			Month = monthCalendar.SelectionStart.Month;
			Day = monthCalendar.SelectionStart.Day;
			UpdateValue();
			calendarPopup.IsOpen = false;
		}

		protected void ApplyMode()
		{
			// This does nothing before the template is applied. Each mode then sets the visibility
			// of every part: the popup button is hidden only in TimeOnly, and the spinner only in
			// DateOnly.
			if (monthTextBox == null) return;
			switch (mode)
			{
				case DateTimePickerMode.DateAndTime:
					monthTextBox.Visibility = Visibility.Visible;
					dayTextBox.Visibility = Visibility.Visible;
					dayComma.Visibility = Visibility.Visible;
					yearTextBox.Visibility = Visibility.Visible;
					hourTextBox.Visibility = Visibility.Visible;
					minuteColon.Visibility = Visibility.Visible;
					minuteTextBox.Visibility = Visibility.Visible;
					secondColon.Visibility = Visibility.Visible;
					secondTextBox.Visibility = Visibility.Visible;
					amPmTextBox.Visibility = Visibility.Visible;
					spinnerControl.Visibility = Visibility.Visible;
					popupButton.Visibility = Visibility.Visible;
					break;
				case DateTimePickerMode.DateOnly:
					monthTextBox.Visibility = Visibility.Visible;
					dayTextBox.Visibility = Visibility.Visible;
					dayComma.Visibility = Visibility.Visible;
					yearTextBox.Visibility = Visibility.Visible;
					hourTextBox.Visibility = Visibility.Collapsed;
					minuteColon.Visibility = Visibility.Collapsed;
					minuteTextBox.Visibility = Visibility.Collapsed;
					secondColon.Visibility = Visibility.Collapsed;
					secondTextBox.Visibility = Visibility.Collapsed;
					amPmTextBox.Visibility = Visibility.Collapsed;
					spinnerControl.Visibility = Visibility.Collapsed;
					popupButton.Visibility = Visibility.Visible;
					break;
				case DateTimePickerMode.TimeOnly:
					monthTextBox.Visibility = Visibility.Collapsed;
					dayTextBox.Visibility = Visibility.Collapsed;
					dayComma.Visibility = Visibility.Collapsed;
					yearTextBox.Visibility = Visibility.Collapsed;
					hourTextBox.Visibility = Visibility.Visible;
					minuteColon.Visibility = Visibility.Visible;
					minuteTextBox.Visibility = Visibility.Visible;
					secondColon.Visibility = Visibility.Visible;
					secondTextBox.Visibility = Visibility.Visible;
					amPmTextBox.Visibility = Visibility.Visible;
					spinnerControl.Visibility = Visibility.Visible;
					popupButton.Visibility = Visibility.Collapsed;
					break;
			}
			SetSpinControlMargin();
			
		}

	    protected void SetSpinControlMargin()
        {
            Thickness margin = spinnerControl.Margin;
            // With the popup button visible, the spinner has no right margin; otherwise the right
            // margin copies the left one.
            margin.Right = popupButton.IsVisible ? 0 : margin.Left;
            spinnerControl.Margin = margin;
        }

		private bool FocusTraversal(object sender, KeyEventArgs e)
		{
			// The first and last fields depend on the mode. In DateOnly the last is the year, and
			// in TimeOnly the first is the hour.
			TextBox firstFocus = monthTextBox.IsVisible ? monthTextBox : hourTextBox;
			TextBox lastFocus = amPmTextBox.IsVisible ? amPmTextBox : yearTextBox;

			// Tab leaves the whole picker, moving from the AM/PM field forwards or from the month
			// field backwards. Tab with other modifiers is reported as traversal but left
			// unhandled.
			if (e.Key == Key.Tab)
			{
				if (Keyboard.Modifiers == ModifierKeys.None)
				{
					e.Handled = true;
					amPmTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				}
				else if (Keyboard.Modifiers == ModifierKeys.Shift)
				{
					e.Handled = true;
					monthTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
				}
				return true;
			}
			if (e.Key == Key.Right)
			{
				e.Handled = true;
				// Right on the last field wraps to the first, and Left on the first wraps to the
				// last.
				if (sender == lastFocus)
					firstFocus.Focus();
				else
					(sender as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				return true;
			}
			if (e.Key == Key.Left)
			{
				e.Handled = true;
				if (sender == firstFocus)
					lastFocus.Focus();
				else
					(sender as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
				return true;
			}
			return false;
		}

		protected int GetMaxValue(TextBox field)
		{
			// These are the upper limits for typed numbers. Hour is 12 because the field shows a
			// 12-hour clock, and an unknown field gets 0.
			if (field == monthTextBox)
				return Calendar.GetMonthsInYear(Year);
			if (field == dayTextBox)
				return Calendar.GetDaysInMonth(Year, Month);
			if (field == yearTextBox)
				return 9999;
			if (field == hourTextBox)
				return 12;
			if (field == minuteTextBox)
				return 59;
			if (field == secondTextBox)
				return 59;
			return 0;
		}

		protected void UpdateFields()
		{
			// UpdateFields returns early until the template parts exist.
			if (minuteTextBox == null) 
                 return;
			Month = Value.Month;
			Day = Value.Day;
			Year = Value.Year;
			Hours = Value.Hour;
			Minutes = Value.Minute;
			// Two-digit padding is reapplied only while UserEditing is not set on the field.
			if (!minuteTextBox.UserEditing)
				minuteTextBox.FormatText();
			Seconds = Value.Second;
			if (!secondTextBox.UserEditing)
				secondTextBox.FormatText();
		}

		protected void UpdateValue()
		{
			// Year 0 occurs only while digits are being typed, and building a DateTime from it
			// would fail.
			if (Year == 0)
				return;

			// The DateTime constructor rejects invalid combinations, which is why the handlers
			// clamp Day before calling this. Year 2024, Month 2, Day 29 is accepted.
			Value = new DateTime(Year, Month, Day, Hours, Minutes, Seconds);
		}
	}
}
