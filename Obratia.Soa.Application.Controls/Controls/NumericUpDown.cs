/*
 * A spin-box control that holds a double Value between MinValue and MaxValue, edited through the
 * PART_valueText text box or the PART_upButton and PART_downButton repeat buttons found in the
 * template. Typed and pasted input is checked by ValidateInsertText before it reaches the text
 * box. Parsed text flows back into Value through valueText_TextChanged, and each Value change
 * pushes formatted text out through UpdateTextField, with m_updatingText stopping that write from
 * feeding back. Increment sets the step, the rounding grid and the displayed decimal digits.
 * Out-of-range attempts open a balloon tooltip and beep, which needs CreateInvalidToolTip to have
 * run in OnApplyTemplate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Media;

namespace Obratia.Soa.Application.Controls
{
    /// <summary>
    /// Control that provides numeric up and down buttons with a continuous range and input validation.
    /// </summary>
    public class NumericUpDown : NumericUpDownBase
    {
        /// <summary>
        /// Used with the "N" format when RoundValueByIncrement is on; its NumberDecimalDigits is
        /// rewritten by OnIncrementValueChanged.
        /// </summary>
        private NumberFormatInfo numberFormatInfo = new NumberFormatInfo();

        private const double DefValue = 0;
        /// <summary>
        /// When true, Value is snapped to multiples of Increment and shown with the "N" format;
        /// when false the buttons step by whole units and the text uses "G".
        /// </summary>
        private bool m_bRoundValueByIncrement = true;
        private ToolTip m_tooltip = null;
        private RepeatButton m_upButton;
        private RepeatButton m_downButton;
        private TextBox m_valueText;
        /// <summary>
        /// While false, UpdateMinWidth returns at once and the text box keeps its own MinWidth.
        /// </summary>
        private bool m_autoMinWidth = false;
        /// <summary>
        /// True only while UpdateTextField writes the text box, so valueText_TextChanged does not
        /// copy the formatted text back into Value.
        /// </summary>
        private bool m_updatingText = false;

        public NumericUpDown()
        {
            numberFormatInfo.NumberDecimalDigits = 0;
        }

        #region Dependancy Properties

        /// <summary>
        /// The default double.MinValue means no lower bound; SanityCheckRangeValues and
        /// UpdateMinWidth both test for it.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
          DependencyProperty.Register("MinValue", typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(Double.MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRangeValueChanged));

        /// <summary>
        /// The default double.MaxValue means no upper bound; UpdateMinWidth does nothing while it
        /// is in place.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
          DependencyProperty.Register("MaxValue", typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(Double.MaxValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRangeValueChanged));

        /// <summary>
        /// The text form of the Increment sets the displayed decimal digits. Only a '.' in its
        /// invariant-culture text is looked for, so a value such as 2 leaves the previous digit count
        /// unchanged.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty =
          DependencyProperty.Register("Increment", typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIncrementValueChanged));

        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register("Value", typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(DefValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Raised by OnValueChanged after the text box has been brought in line with the new Value.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent =
        EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(NumericUpDown));

        public double MinValue
        {
            get { return ((double)GetValue(MinValueProperty)); }
            set { SetValue(MinValueProperty, value); }
        }
        /// <summary>
        /// SanityCheckRangeValues assigns MinValue and MaxValue, which re-enters this callback; the
        /// second pass produces the same rounded values, and the property system raises no change
        /// for an equal value, so the recursion stops there.
        /// </summary>
        private static void OnRangeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown numericUpDown = d as NumericUpDown;
            numericUpDown.SanityCheckRangeValues();
            numericUpDown.UpdateMinWidth();
        }
        public double MaxValue
        {
            get { return ((double)GetValue(MaxValueProperty)); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double Increment
        {
            get { return ((double)GetValue(IncrementProperty)); }
            set { SetValue(IncrementProperty, value); }
        }
        private static void OnIncrementValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown numericUpDown = d as NumericUpDown;

            // Worked example: an Increment of 0.25 gives "0.25", the '.' is at index 1,
            // Substring(1) is ".25" of length 3, so 2 decimal digits are shown.
            string increment = ((double)e.NewValue).ToString(CultureInfo.InvariantCulture);
            int index = increment.IndexOf('.');
            if (index >= 0)
            {
                numericUpDown.numberFormatInfo.NumberDecimalDigits = increment.Substring(index).Length - 1;
            }

            // The bounds are re-rounded to the new step so they stay on the Increment grid.
            numericUpDown.SanityCheckRangeValues();
            numericUpDown.UpdateMinWidth();
        }

        public double Value
        {
            get { return ((double)GetValue(ValueProperty)); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// UpdateTextField is called unforced, so the text is only rewritten when it does not
        /// already parse to the new Value; the routed event then carries both old and new values.
        /// </summary>
        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            NumericUpDown numericUpDown = (NumericUpDown)obj;

            numericUpDown.UpdateTextField(false);

            RoutedPropertyChangedEventArgs<double> e = new RoutedPropertyChangedEventArgs<double>((double)args.OldValue, (double)args.NewValue, ValueChangedEvent);
            numericUpDown.OnValueChanged(e);
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<double> args)
        {
            RaiseEvent(args);
        }

        public NumberFormatInfo Formatter
        {
            get { return numberFormatInfo; }
        }

        /// <summary>
        /// Automatically increases the minimum width of the text field based on the range.
        /// </summary>
        public bool AutoMinWidth
        {
            get
            {
                return (m_autoMinWidth);
            }
            set
            {
                m_autoMinWidth = value;
                if (m_autoMinWidth)
                {
                    UpdateMinWidth();
                }
            }
        }

        public bool RoundValueByIncrement
        {
            get
            {
                return m_bRoundValueByIncrement;
            }
            set
            {
                m_bRoundValueByIncrement = value;
                if (m_bRoundValueByIncrement)
                {
                    SanityCheckValue();
                }
            }
        }

        #endregion //Dependancy Properties

        /// <summary>
        /// The template must supply all three named parts, since they are dereferenced without
        /// checks; in the designer none of the wiring happens.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The control itself is skipped by Tab so keyboard focus lands straight on the inner
            // text box.
            IsTabStop = false;
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                m_upButton = Template.FindName("PART_upButton", this) as RepeatButton;
                m_downButton = Template.FindName("PART_downButton", this) as RepeatButton;
                m_valueText = Template.FindName("PART_valueText", this) as TextBox;

                m_upButton.Focusable = false;
                m_downButton.Focusable = false;

                m_upButton.Click += new RoutedEventHandler(upButton_Click);
                m_downButton.Click += new RoutedEventHandler(downButton_Click);

                m_valueText.PreviewKeyDown += new KeyEventHandler(valueText_PreviewKeyDown);
                m_valueText.PreviewTextInput += new TextCompositionEventHandler(valueText_PreviewTextInput);
                DataObject.AddPastingHandler(m_valueText, new DataObjectPastingEventHandler(valueText_PastingHandler));
                m_valueText.TextChanged += new TextChangedEventHandler(valueText_TextChanged);
                m_valueText.GotFocus += new RoutedEventHandler(valueText_GotFocus);
                m_valueText.LostFocus += new RoutedEventHandler(valueText_LostFocus);
                LostFocus += new RoutedEventHandler(NumericUpDown_LostFocus);
                MouseLeave += new MouseEventHandler(NumericUpDown_MouseLeave);

                // These three calls need m_valueText: the width is measured from its font, the
                // tooltip is placed against it, and its initial text is written unconditionally.
                UpdateMinWidth();
                CreateInvalidToolTip();
                UpdateTextField(true);
            }
        }

        /// <summary>
        /// Focus given to the control is passed on to the text box; the base handler is not called.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            if (m_valueText != null) 
            {
                m_valueText.Focus();
            }
        }
        /// <summary>
        /// Arrow keys raise Click on the repeat buttons so keyboard and mouse stepping share one
        /// path; marking them handled keeps the caret from moving.
        /// </summary>
        private void valueText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RemoveToolTip();

            if (e.Key == Key.Up)
            {
                m_upButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                e.Handled = true;
            }

            if (e.Key == Key.Down)
            {
                m_downButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                e.Handled = true;
            }
        }

        private void valueText_GotFocus(object sender, RoutedEventArgs e)
        {
            m_valueText.SelectAll();
        }

        /// <summary>
        /// Forces the text back to the formatted form of Value, dropping any partial entry such as
        /// "-".
        /// </summary>
        private void valueText_LostFocus(object sender, RoutedEventArgs e)
        {
            RemoveToolTip();
            UpdateTextField(true);
        }

        /// <summary>
        /// Value is first rounded and clamped, then the text is rewritten from the corrected Value.
        /// </summary>
        private void NumericUpDown_LostFocus(object sender, RoutedEventArgs e)
        {
            SanityCheckValue();
            RemoveToolTip();
            UpdateTextField(true);
        }

        private void NumericUpDown_MouseLeave(object sender, MouseEventArgs e)
        {
            // Remove the tooltip when the user hovers the mouse away from our control
            RemoveToolTip();
        }

        /// <summary>
        /// Runs before the character is inserted, so rejecting it here keeps the text box
        /// unchanged.
        /// </summary>
        private void valueText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!ValidateInsertText(e.Text))
            {
                AddToolTip();
                e.Handled = true; // invalid character; prevent bubbling
            }
            else
            {
                RemoveToolTip();
            }
        }

        /// <summary>
        /// Any failure while reading or checking the pasted data also cancels the paste.
        /// </summary>
        private void valueText_PastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                string newText = (string)e.DataObject.GetData(typeof(string));
                if (!ValidateInsertText(newText))
                {
                    AddToolTip();
                    e.CancelCommand();
                }
            }
            catch (Exception ex)
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Text that does not parse, such as a lone "-", leaves Value untouched; parsed values
        /// outside the bounds only show the tooltip, so Value is updated only for in-range numbers.
        /// </summary>
        private void valueText_TextChanged(object sender, TextChangedEventArgs e)
        {
            double tempValue;
            if (double.TryParse(m_valueText.Text, out tempValue))
            {
                if (tempValue < MinValue || tempValue > MaxValue)
                {
                    AddToolTip();
                    return;
                }
                if (!m_updatingText)
                {
                    Value = tempValue;
                }
            }
        }

        /// <summary>
        /// With rounding, Value 0.3 and Increment 0.25 give 0.3 / 0.25 = 1.2, rounded to 1, so
        /// Value becomes (1 + 1) * 0.25 = 0.5; without rounding, 2.5 becomes Floor(3.5) = 3.
        /// SanityCheckValue then clamps to MaxValue.
        /// </summary>
        private void upButton_Click(object sender, EventArgs e)
        {
            // Taking focus also moves it into the text box through OnGotFocus.
            if (!IsFocused)
            {
                Focus();
            }

            if (Value < MaxValue)
            {
                if (RoundValueByIncrement)
                {
                    int roundValue = (int)Math.Round(Value / Increment);
                    Value = (roundValue + 1) * Increment;
                    SanityCheckValue();
                }
                else
                {
                    Value = Math.Floor(Value + 1);
                    SanityCheckValue();
                }
            }
            else
            {
                AddToolTip();
            }
        }

        /// <summary>
        /// Mirrors upButton_Click: without rounding, 2.5 becomes Ceiling(1.5) = 2, and with
        /// Increment 0.25 a Value of 0.3 becomes (1 - 1) * 0.25 = 0.
        /// </summary>
        private void downButton_Click(object sender, EventArgs e)
        {
            if (!IsFocused)
            {
                Focus();
            }

            if (Value > MinValue)
            {
                if (RoundValueByIncrement)
                {
                    int roundValue = (int)Math.Round(Value / Increment);
                    Value = (roundValue - 1) * Increment;
                    SanityCheckValue();
                }
                else
                {
                    Value = Math.Ceiling(Value - 1);
                    SanityCheckValue();
                }
            }
            else
            {
                AddToolTip();
            }
        }

        /// <summary>
        /// Measures both bounds in the text box's font and sizes the box to the wider one plus
        /// padding and 8 extra units; with no lower bound, MaxValue is measured on both sides.
        /// </summary>
        private void UpdateMinWidth()
        {
            
            if (AutoMinWidth == false)
            {
                return;
            }
            if (m_valueText == null || this.MaxValue == double.MaxValue)
            {
                return;
            }

            double minValue = (MinValue == double.MinValue) ? MaxValue : MinValue;
            FormattedText ftMinValue = new FormattedText(minValue.ToString("N", numberFormatInfo), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(m_valueText.FontFamily.ToString()), m_valueText.FontSize, Brushes.Black);
            FormattedText ftMaxValue = new FormattedText(MaxValue.ToString("N", numberFormatInfo), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(m_valueText.FontFamily.ToString()), m_valueText.FontSize, Brushes.Black); ;
            double textWidth = Math.Max(ftMinValue.Width, ftMaxValue.Width);
            m_valueText.MinWidth = m_valueText.Padding.Left + textWidth + m_valueText.Padding.Right + 8;
        }

        /// <summary>
        /// Rounds Value to the nearest Increment multiple, then clamps it; for example 7.4 with
        /// Increment 0.5 and MaxValue 7 becomes 7.5, then 7. Each assignment fires OnValueChanged
        /// and the ValueChanged event.
        /// </summary>
        private void SanityCheckValue()
        {
            try
            {
                if (RoundValueByIncrement)
                {
                    int roundValue = (int)Math.Round(Value / Increment);
                    Value = roundValue * Increment;
                }
                if (Value < MinValue)
                {
                    Value = MinValue;
                }
                if (Value > MaxValue)
                {
                    Value = MaxValue;
                }
            }
            catch (Exception e)
            {
                // ignore invalid values
            }
        }

        /// <summary>
        /// Method to round range values to the nearest n * Increment
        /// Ex: Min = 1.5, Max = 3.8, Increment = 1
        /// SanityCheckRangeValues() would set Min = 2.0, Max = 4.0
        /// </summary>
        private void SanityCheckRangeValues()
        {
            // Bounds still at their double.MinValue or double.MaxValue defaults are left alone so
            // an unbounded side stays unbounded.
            try
            {
                if (MinValue > double.MinValue)
                {
                    int roundValue = (int)Math.Round(MinValue / Increment);
                    MinValue = roundValue * Increment;
                }
                if (MaxValue < double.MaxValue)
                {
                    int roundValue = (int)Math.Round(MaxValue / Increment);
                    MaxValue = roundValue * Increment;
                }
            }
            catch (Exception e)
            {
                // ignore invalid values
            }
        }

        /// <summary>
        /// Builds the text the box would hold after the insertion and accepts it only if it parses
        /// as a double; for example, "12" with the caret at 1 and "5" typed gives "152", and "123"
        /// fully selected with "9" typed gives "9".
        /// </summary>
        private bool ValidateInsertText(string insertText)
        {
            string text = m_valueText.Text;
            if (m_valueText.SelectionLength == 0)
            {
                text = text.Insert(m_valueText.CaretIndex, insertText);
            }
            else
            {
                string head = "", tail = "";
                if (m_valueText.SelectionStart > 0)
                {
                    head = text.Substring(0, m_valueText.SelectionStart);
                }
                int nTailIndex = m_valueText.SelectionStart + m_valueText.SelectionLength;
                if (nTailIndex < text.Length)
                {
                    tail = text.Substring(nTailIndex);
                }

                text = head + insertText + tail;
            }

            // A lone ".", "-" or "," cannot parse but is accepted so the user can start typing a
            // fraction or a negative number.
            if (text == ".")
            {
                return true;
            }

            if (text == "-")
            {
                return true;
            }

            if (text == ",")
            {
                return true;
            }

            double temp;
            if (!double.TryParse(text, out temp))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// With force false the text is kept whenever it already parses to Value, so an entry such
        /// as "1." is not reformatted while the user is typing it.
        /// </summary>
        private void UpdateTextField(bool force)
        {
            if (m_valueText == null)
            {
                return;
            }

            double currentValue;
            if (force || !double.TryParse(m_valueText.Text, out currentValue) || currentValue != Value)
            {
                m_updatingText = true;
                if (RoundValueByIncrement)
                {
                    m_valueText.Text = Value.ToString("N", numberFormatInfo);
                }
                else
                {
                    m_valueText.Text = Value.ToString("G");
                }
                m_updatingText = false;
            }
        }

        /// <summary>
        /// StaysOpen keeps the balloon visible until RemoveToolTip closes it; the Style is null
        /// when no "BalloonToolTip" resource is found.
        /// </summary>
        protected void CreateInvalidToolTip()
        {
            m_tooltip = new ToolTip();
            m_tooltip.StaysOpen = true;
            m_tooltip.PlacementTarget = m_valueText;
            m_tooltip.Placement = PlacementMode.Bottom;
            m_tooltip.Style = TryFindResource("BalloonToolTip") as Style;
        }

        /// <summary>
        /// Nothing is shown before CreateInvalidToolTip has run or while the control is not loaded;
        /// otherwise the message names the current bounds and a beep is played.
        /// </summary>
        protected void AddToolTip()
        {
            if (m_tooltip == null || !IsLoaded)
            {
                return;
            }

            BindingExpression bindingExpr = GetBindingExpression(NumericUpDown.ValueProperty);
            if ((bindingExpr != null)
                && (DataContext == null)
                && (bindingExpr.DataItem == null))
            {
                // Strange bug (hack):  On startup, this will get called
                return;
            }

            m_tooltip.Content = string.Format("Value must be between {0} and {1}", MinValue, MaxValue);
            m_valueText.ToolTip = m_tooltip;
            m_tooltip.IsOpen = true;
            System.Media.SystemSounds.Beep.Play();
        }

        /// <summary>
        /// Detaches the tooltip from the text box as well as closing it, so normal hovering does
        /// not bring it back.
        /// </summary>
        protected void RemoveToolTip()
        {
            if (m_tooltip != null)
            {
                m_tooltip.IsOpen = false;
                m_valueText.ToolTip = null;
            }
        }

    } // end class NumericUpDown
}
