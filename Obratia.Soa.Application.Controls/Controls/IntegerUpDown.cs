using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Globalization;
using System.Media;

namespace Obratia.Soa.Application.Controls
{
  /// <summary>
  /// This control is used to get a Integer value. It offers text entry and buttons to increment/decrement the value.
  /// </summary>
  public class IntegerUpDown : NumericUpDownBase
  {
    /// <summary>
    /// Registered with long.MinValue as the default, so there is no lower bound until one is set. A
    /// change runs OnRangeValueChanged, which may round the new bound to a multiple of Increment
    /// and so set it again.
    /// </summary>
    public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
      "MinValue",
      typeof(long),
      typeof(IntegerUpDown),
      new FrameworkPropertyMetadata(
        long.MinValue, 
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, 
        new PropertyChangedCallback(OnRangeValueChanged)));

    public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
      "MaxValue",
      typeof(long),
      typeof(IntegerUpDown),
      new FrameworkPropertyMetadata(
        long.MaxValue,
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
        new PropertyChangedCallback(OnRangeValueChanged)));

    /// <summary>
    /// Every rounding step divides by Increment with the % and / operators, so a value of zero
    /// throws DivideByZeroException. Only the try blocks in SanityCheckValue and
    /// SanityCheckRangeValues catch it; the button handlers do not.
    /// </summary>
    public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
      "Increment",
      typeof(long),
      typeof(IntegerUpDown),
      new FrameworkPropertyMetadata(
        (long)1,
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
        new PropertyChangedCallback(OnIncrementValueChanged)));
  
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
      "Value",
      typeof(long),
      typeof(IntegerUpDown),
      new FrameworkPropertyMetadata(
        DefValue,
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
        new PropertyChangedCallback(OnValueChanged)));

    public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
      "ValueChanged",
      RoutingStrategy.Bubble,
      typeof(RoutedPropertyChangedEventHandler<long>),
      typeof(IntegerUpDown));
    
    /// <summary>
    /// The default for ValueProperty. Because it is zero, it is a multiple of any non-zero
    /// Increment.
    /// </summary>
    private const long DefValue = 0;

    private ToolTip tooltip;
    private RepeatButton upButton;
    private RepeatButton downButton;
    private TextBox valueText;
    private bool autoMinWidth;
    private NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
    private bool roundValueByIncrement = true;
  
    /// <summary>
    /// Constructor
    /// </summary>
    public IntegerUpDown()
    {
      // Values are whole numbers, so the "N" format used in UpdateTextField and UpdateMinWidth
      // shows group separators but no decimal digits.
      this.numberFormatInfo.NumberDecimalDigits = 0;
    }

    /// <summary>
    /// OnApplyTemplate is overriden to find named components in the template and hook up to events.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Focus is passed to the inner text box through OnGotFocus, so the control itself is kept
      // out of the tab order.
      this.IsTabStop = false;

      if (!DesignerProperties.GetIsInDesignMode(this))
      {
        // These lookups assume the template defines all three named parts. If one is missing, the
        // handler hookups below throw NullReferenceException.
        upButton = this.Template.FindName("PART_upButton", this) as RepeatButton;
        downButton = this.Template.FindName("PART_downButton", this) as RepeatButton;
        valueText = this.Template.FindName("PART_valueText", this) as TextBox;

        upButton.Focusable = false;
        downButton.Focusable = false;
        
        upButton.Click += new RoutedEventHandler(upButton_Click);
        downButton.Click += new RoutedEventHandler(downButton_Click);
        valueText.PreviewKeyDown += new KeyEventHandler(valueText_PreviewKeyDown);
        valueText.PreviewTextInput += new TextCompositionEventHandler(valueText_PreviewTextInput);
        DataObject.AddPastingHandler(valueText, new DataObjectPastingEventHandler(valueText_PastingHandler));
        valueText.TextChanged += new TextChangedEventHandler(valueText_TextChanged);
        valueText.GotFocus += new RoutedEventHandler(valueText_GotFocus);
        valueText.LostFocus += new RoutedEventHandler(valueText_LostFocus);
        this.LostFocus += new RoutedEventHandler(this.IntegerUpDown_LostFocus);
        this.MouseLeave += new MouseEventHandler(this.IntegerUpDown_MouseLeave);

        this.UpdateMinWidth();
        this.CreateInvalidToolTip();
        // The value is written with force, so the text box is formatted from Value as soon as the
        // template is applied.
        this.UpdateTextField(true);
      }
    }

    /// <summary>
    /// The minimum acceptable Long value.
    /// </summary>
    public long MinValue
    {
      get { return (long)GetValue(MinValueProperty); }
      set { SetValue(MinValueProperty, value); }
    }
    
    /// <summary>
    /// Called when either the Maximum or Minimum values are changed
    /// </summary>
    private static void OnRangeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      IntegerUpDown upDown = d as IntegerUpDown;
      upDown.SanityCheckRangeValues();
      upDown.UpdateMinWidth();
    }
    
    /// <summary>
    /// The maximum acceptable Long value.
    /// </summary>
    public long MaxValue
    {
      get { return (long)GetValue(MaxValueProperty); }
      set { SetValue(MaxValueProperty, value); }
    }

    /// <summary>
    /// The amount by which the Value is changed when a button is pressed.
    /// </summary>
    public long Increment
    {
      get { return (long)GetValue(IncrementProperty); }
      set { SetValue(IncrementProperty, value); }
    }

    /// <summary>
    /// Called when the Increment value is changed
    /// </summary>
    private static void OnIncrementValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      IntegerUpDown upDown = d as IntegerUpDown;

      // A long never prints with a '.', so this branch can only take effect if the text contains
      // one.
      string incrementValue = e.NewValue.ToString();
      int index = incrementValue.IndexOf('.');
      if (index >= 0)
      {
        upDown.numberFormatInfo.NumberDecimalDigits = incrementValue.Substring(index).Length - 1;
      }

      upDown.SanityCheckRangeValues();
      upDown.UpdateMinWidth();
    }

    /// <summary>
    /// The value of the control.
    /// </summary>
    public long Value
    {
      get { return (long)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    /// <summary>
    /// Called when the Value is changed
    /// </summary>
    private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      IntegerUpDown upDown = (IntegerUpDown)obj;
      upDown.UpdateTextField(false);
      
      // The old and new values are passed on as typed longs so handlers of the bubbling
      // ValueChanged event do not need to cast.
      RoutedPropertyChangedEventArgs<long> routedArgs = new RoutedPropertyChangedEventArgs<long>((long)args.OldValue, (long)args.NewValue, ValueChangedEvent);
      upDown.OnValueChanged(routedArgs);
    }

    /// <summary>
    /// Is called when Value changes
    /// </summary>
    public event RoutedPropertyChangedEventHandler<long> ValueChanged
    {
      add { AddHandler(ValueChangedEvent, value); }
      remove { RemoveHandler(ValueChangedEvent, value); }
    }

    /// <summary>
    /// An event for ValueProperty DependencyProperty.
    /// Raises the ValueChanged event when the Value is changed.
    /// </summary>
    /// <param name="args">Value changed event data</param>
    protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<long> args)
    {
      this.RaiseEvent(args);
    }

    /// <summary>
    /// A NumberFormatInfo class for formatting the control value.
    /// </summary>
    public NumberFormatInfo Formatter
    {
      get { return this.numberFormatInfo; }
    }

    /// <summary>
    /// Determines whether to shorten the text box to fit it's min and max values.
    /// </summary>
    public bool AutoMinWidth
    {
      get { return this.autoMinWidth; }
      set
      {
        this.autoMinWidth = value;
        // Turning this off leaves the last computed MinWidth in place; the width is only
        // recalculated when it is switched on.
        if (this.autoMinWidth)
          this.UpdateMinWidth();
      }
    }

    /// <summary>
    /// When true the value is rounded based on the increment value. When false, any value within the range will be accepted.
    /// </summary>
    public bool RoundValueByIncrement
    {
      get { return this.roundValueByIncrement; }
      set
      {
        this.roundValueByIncrement = value;
        // Switching rounding on snaps the current Value to the increment at once. Switching it off
        // leaves Value as it is.
        if (this.roundValueByIncrement)
          this.SanityCheckValue();
      }
    }

    /// <summary>
    /// Makes sure that the valueText gets the focus here.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnGotFocus(RoutedEventArgs e)
    {
      if (this.valueText != null)
      {
        this.valueText.Focus();
      }
    }

    /// <summary>
    /// Handles various keyboard shortcuts.
    /// </summary>
    private void valueText_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      this.RemoveToolTip();

      if (e.Key == Key.Up)
      {
        // The arrow keys raise the buttons' Click event, so keyboard and mouse stepping share the
        // same rounding and range logic.
        this.upButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        e.Handled = true;
      }

      if (e.Key == Key.Down)
      {
        this.downButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        e.Handled = true;
      }
    }

    /// <summary>
    /// Ensures that the text in the control is selected when in focus.
    /// </summary>
    private void valueText_GotFocus(object sender, RoutedEventArgs e)
    {
      valueText.SelectAll();
    }

    /// <summary>
    /// Reformats the text when the text box loses keyboard focus.
    /// </summary>
    private void valueText_LostFocus(object sender, RoutedEventArgs e)
    {
      this.RemoveToolTip();
      this.UpdateTextField(true);
    }

    /// <summary>
    /// Ensures that the Value is within the correct Range when the control loses focus.
    /// </summary>
    private void IntegerUpDown_LostFocus(object sender, RoutedEventArgs e)
    {
      this.SanityCheckValue();
      this.RemoveToolTip();
      this.UpdateTextField(true);
    }

    /// <summary>
    /// Ensures that the Tooltip is removed on mouse leave.
    /// </summary>
    private void IntegerUpDown_MouseLeave(object sender, MouseEventArgs e)
    {
      this.RemoveToolTip();
    }

    /// <summary>
    /// Ensures that only int types can be entered by the user.
    /// </summary>
    private void valueText_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      // The text is checked as it would look after the insert. If it would not parse, the
      // keystroke is swallowed and the balloon is shown.
      if (!this.ValidateInsertText(e.Text))
      {
        this.AddToolTip();
        e.Handled = true;
      }
      else
      {
        this.RemoveToolTip();
      }
    }

    /// <summary>
    /// Ensures that only int types can be pasted by the user.
    /// </summary>
    private void valueText_PastingHandler(object sender, DataObjectPastingEventArgs e)
    {
      try
      {
        // The try block covers a failed cast or read of the clipboard data as well as validation;
        // in every failure case the paste is cancelled.
        string pasteString = (string)e.DataObject.GetData(typeof(string));
        if (!this.ValidateInsertText(pasteString))
        {
          this.AddToolTip();
          e.CancelCommand();
        }
      }
      catch (Exception)
      {
        e.CancelCommand();
      }
    }

    /// <summary>
    /// Updates the Value as the user types in int types.
    /// </summary>
    private void valueText_TextChanged(object sender, TextChangedEventArgs e)
    {
      long newValue;

      // A value typed outside the range leaves Value unchanged and only shows the balloon.
      // Unparsable text, such as a lone "-", is ignored without a warning.
      if (long.TryParse(this.valueText.Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, this.numberFormatInfo, out newValue))
      {
        if (newValue < this.MinValue || newValue > this.MaxValue)
        {
          this.AddToolTip();
        }
        else
        {
          this.Value = newValue;
        }
      }
    }

    /// <summary>
    /// Updates the Value when the Up Button is clicked.
    /// </summary>
    private void upButton_Click(object sender, EventArgs e)
    {
      if (!this.IsFocused)
        this.Focus();

      if (this.Value < this.MaxValue)
      {
        // A value that is off the grid moves up to the next multiple first. For example, with
        // Increment 5, pressing up at 7 gives 10, not 12.
        if (this.RoundValueByIncrement && (this.Value % this.Increment != 0))
        {
          this.Value = (this.Increment * (this.Value / this.Increment + 1));
        }
        else
        {
          this.Value += this.Increment;
          this.SanityCheckValue();
        }
        // Clamps the result to MaxValue. The addition above can still overflow when MaxValue is
        // close to long.MaxValue.
        this.SanityCheckValue();

      }
      else
      {
        this.AddToolTip();
      }
    }

    /// <summary>
    /// Updates the Value when the Down Button is clicked.
    /// </summary>
    private void downButton_Click(object sender, EventArgs e)
    {
      if (!this.IsFocused)
        this.Focus();

      if (this.Value > this.MinValue)
      {
        if (this.RoundValueByIncrement && (this.Value % this.Increment != 0))
        {
          // Integer division truncates toward zero, so with Increment 5, pressing down at 7 gives
          // 5. For negative values one more step is taken, so -7 becomes -10.
          this.Value = (this.Increment * (this.Value / this.Increment - (this.Value < 0 ? 1 : 0)));
        }
        else
        {
          this.Value -= this.Increment;
        }
        this.SanityCheckValue();
      }
      else
      {
        this.AddToolTip();
      }
    }

    /// <summary>
    /// Updates the minimum width the valueText based on the MaxValue and MinValue.
    /// This allows the control to shrink depending on if the user has set a restricted range.
    /// </summary>
    private void UpdateMinWidth()
    {

      if (!AutoMinWidth)
        return;

      if (this.valueText == null)
        return;

      // With the default unbounded maximum, the formatted width would be very large, so the width
      // is left to the template.
      if (this.MaxValue == Int64.MaxValue)
        return;


      FormattedText minFormattedText = new FormattedText(
          this.MinValue.ToString("N", this.numberFormatInfo),
          CultureInfo.CurrentCulture,
          FlowDirection.LeftToRight,
          new Typeface(this.valueText.FontFamily.ToString()),
          this.valueText.FontSize,
          Brushes.Black);

      FormattedText maxFormattedText = new FormattedText(
          this.MaxValue.ToString("N", this.numberFormatInfo),
          CultureInfo.CurrentCulture,
          FlowDirection.LeftToRight,
          new Typeface(this.valueText.FontFamily.ToString()),
          this.valueText.FontSize,
          Brushes.Black);

      double width = Math.Max(minFormattedText.Width, maxFormattedText.Width);

      // The extra 8 units are a fixed margin added after the padding.
      this.valueText.MinWidth = this.valueText.Padding.Left + width + this.valueText.Padding.Right + 8;
    }

    /// <summary>
    /// Ensures that the Value is within the range specified by MaxValue and MinValue.
    /// </summary>
    private void SanityCheckValue()
    {
      try
      {
        // The value is snapped before clamping, so a bound that is not a multiple of Increment can
        // still be set as Value.
        if (this.RoundValueByIncrement && (this.Value % this.Increment != 0))
        {
          this.Value = (this.Increment * (this.Value / this.Increment));
        }

        if (this.Value < this.MinValue)
          this.Value = this.MinValue;

        if (this.Value > this.MaxValue)
          this.Value = this.MaxValue;
      }
      catch (Exception)
      {
      }
    }
    
    /// <summary>
    /// Ensures that MaxValue and MinValue are rounded to the nearest increment.
    /// </summary>
    private void SanityCheckRangeValues()
    {
      try
      {

        // The default bounds are skipped because rounding them outward would overflow. The minimum
        // rounds up with +1, which for a negative minimum such as -7 with Increment 5 gives 0
        // rather than -5.
        if ((this.MinValue > Int64.MinValue) && (this.MinValue % this.Increment != 0))
        {
          this.MinValue = (this.Increment * (this.MinValue / this.Increment + 1));
        }

        if ((this.MaxValue < Int64.MaxValue) && (this.MaxValue % this.Increment != 0))
        {
          this.MaxValue = (this.Increment * (this.MaxValue / this.Increment));
        }

      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Ensures that the user is only able to enter valid integer characters.
    /// </summary>
    /// <remarks>
    /// This method enables the user to insert integer values anywhere in the control.
    /// </remarks>
    private bool ValidateInsertText(string insertText)
    {
      string newText = this.valueText.Text;

      // Text is inserted into text box. No text removed.
      if (this.valueText.SelectionLength == 0)
        newText = newText.Insert(this.valueText.CaretIndex, insertText);

      // Text is inserted in place of selected text.
      else
      {
        string textPart1 = "";
        string textPart2 = "";

        if (this.valueText.SelectionStart > 0)
          textPart1 = newText.Substring(0, this.valueText.SelectionStart);

        int p2Start = this.valueText.SelectionStart + this.valueText.SelectionLength;
        if (p2Start < newText.Length)
          textPart2 = newText.Substring(p2Start);

        newText = textPart1 + insertText + textPart2;
      }

      // A lone minus sign and a lone comma do not parse, but they are let through so the user can
      // start typing a negative or grouped number.
      if (newText == "-")
        return true;
      if (newText == ",")
        return true;

      long newLongValue;
      if (!Int64.TryParse(newText, NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, this.numberFormatInfo, out newLongValue))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Ensures that the Value is formatted correctly
    /// </summary>
    /// <param name="force">force always updates the text</param>
    private void UpdateTextField(bool force)
    {
      if (this.valueText == null)
        return;

      long currentValue;
      // When force is false, the text is only rewritten if it no longer parses to Value. This
      // stops the typing in valueText_TextChanged from being reformatted under the caret.
      if (force
        || !Int64.TryParse(this.valueText.Text, NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, this.numberFormatInfo, out currentValue)
        || (currentValue != this.Value))
      {
        if (this.RoundValueByIncrement)
          this.valueText.Text = this.Value.ToString("N", this.numberFormatInfo);
        else
          this.valueText.Text = this.Value.ToString("G");
      }
    }

    /// <summary>
    /// Creates the tool tip used to alert the user of invalid arguments.
    /// </summary>
    protected void CreateInvalidToolTip()
    {
      this.tooltip = new ToolTip();
      this.tooltip.StaysOpen = true;
      this.tooltip.PlacementTarget = this.valueText;
      this.tooltip.Placement = PlacementMode.Bottom;
      this.tooltip.Style = TryFindResource("BalloonToolTip") as Style;
    }

    /// <summary>
    /// Adds the tool tip used to alert the user of invalid arguments.
    /// </summary>
    protected void AddToolTip()
    {
      if (this.tooltip == null)
        return;

      if (!this.IsLoaded)
        return;

      // This is to make sure we don't show the tooltip during 
      // the data binding process
      BindingExpression be = this.GetBindingExpression(IntegerUpDown.ValueProperty);
      // While a binding has no source yet, the range warning is suppressed so default values do
      // not trigger the balloon.
      if (be != null && this.DataContext == null && be.DataItem == null)
        return;

      this.tooltip.Content = String.Format("Value must be between {0} and {1}", this.MinValue, this.MaxValue);

      this.valueText.ToolTip = this.tooltip;
      this.tooltip.IsOpen = true;
      // Each call to AddToolTip plays the system beep, so repeated invalid input beeps every time.
      SystemSounds.Beep.Play();
    }
  
    /// <summary>
    /// Removes the tool tip.
    /// </summary>
    protected void RemoveToolTip()
    {
      if (this.tooltip == null)
        return;

      this.tooltip.IsOpen = false;
      this.valueText.ToolTip = null;
    }
  }

}
