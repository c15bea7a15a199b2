namespace Obratia.Soa.Application.Controls
{
    #region Using Directives

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    #endregion

    /// <summary>
    /// A 'helper' class for enabling XAML text editors to restrict all characters but the numbers from inserting
    /// into their registered TextBox component.
    /// </summary>
    public static class NumericTextBoxService
    {
        #region Static Fields
        /// <summary>
        /// Setting this to true attaches the validation handlers to the TextBox and setting it to
        /// false detaches them. The default is false.
        /// </summary>
        public static readonly DependencyProperty EnableOnlyNumbersProperty =
            DependencyProperty.RegisterAttached("EnableOnlyNumbers",
                typeof(bool),
                typeof(NumericTextBoxService),
                new PropertyMetadata(false, OnEnableOnlyNumbersPropertyChanged));

        /// <summary>
        /// Chooses which parse family the text must satisfy. The default is Integer, which is also
        /// what the getter returns for a null TextBox.
        /// </summary>
        public static readonly DependencyProperty NumberTypeProperty =
            DependencyProperty.RegisterAttached("NumberType",
                typeof(NumberType),
                typeof(NumericTextBoxService),
                new PropertyMetadata(NumberType.Integer));

        #endregion

        #region Get/Set Data Related Properties
        /// <summary>
        /// Returns true if the EnableOnlyNumbers has been Set to true or false.
        /// </summary>
        /// <param name="textBox">The TextBox that you wish to restrict so that
        /// only numbers can be entered.</param>
        /// <returns>A bool representing whether or not you can only enter numbers.</returns>
        public static bool GetEnableOnlyNumbers(TextBox textBox)
        {
            bool value = false;

            if (textBox != null)
            {
                value = (bool)textBox.GetValue(NumericTextBoxService.EnableOnlyNumbersProperty);
            }
            return value;
        }

        /// <summary>
        /// Called to either enable or disable validation of only numeric characters into the TextBox.
        /// </summary>
        /// <param name="textBox">The TextBox that you might want to validate</param>
        /// <param name="value">A bool where true enables OnlyNumericValidation, and False disables it.</param>
        public static void SetEnableOnlyNumbers(TextBox textBox, bool value)
        {
            if (textBox != null)
            {
                textBox.SetValue(NumericTextBoxService.EnableOnlyNumbersProperty, value);
            }
        }

        public static NumberType GetNumberTypeProperty(TextBox textBox)
        {
            NumberType value = NumberType.Integer;

            if (textBox != null)
            {
                value = (NumberType)textBox.GetValue(NumericTextBoxService.NumberTypeProperty);
            }
            return value;
        }

        public static void SetNumberTypeProperty(TextBox textBox, NumberType value)
        {
            if (textBox != null)
            {
                textBox.SetValue(NumericTextBoxService.NumberTypeProperty, value);
            }
        }

        public static NumberType GetNumberType(TextBox textBox)
        {
            return GetNumberTypeProperty(textBox);
        }

        public static void SetNumberType(TextBox textBox, NumberType value)
        {
            SetNumberTypeProperty(textBox, value);
        }
        #endregion
        #region Property Changed Callback
        /// <summary>
        /// Called when the PropertyChanged for the EnableOnlyNumbers has been called (ie -- when it has been set).
        /// </summary>
        /// <param name="obj">An object that you wish to convert to a TextBox object.</param>
        /// <param name="args">The arguements that are associated with the DependencyObject.</param>
        private static void OnEnableOnlyNumbersPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            TextBox textBox = obj as TextBox;

            if (textBox != null)
            {
                // Determine if this a new (it wasn't True before), or a redundant change
                bool oldValue = (bool)args.OldValue;
                bool newValue = (bool)args.NewValue;

                // Handlers are only removed on a true-to-false change and only added on a
                // false-to-true change. Setting the same value again does nothing, so the handlers
                // are never attached twice.
                if (oldValue && !newValue)
                {
                    textBox.TextChanged -= OnTextBoxTextChanged;
                    textBox.MouseLeave -= OnTextBoxMouseLeave;
                    textBox.LostFocus -= OnTextBoxLostFocus;
                    CloseToolTip(textBox);
                }
                else 
                {
                    if (!oldValue)
                    {
                        if (newValue)
                        {
                            textBox.TextChanged += OnTextBoxTextChanged;
                            textBox.MouseLeave += OnTextBoxMouseLeave;
                            textBox.LostFocus += OnTextBoxLostFocus;
                        }
                    }
                }
            }
        }
        #endregion
        #region Data Entry Event Handling
        private static void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            bool validationFailed = false;

            // Empty text, a lone "-", and a lone "." in Decimal mode, are let through so the user
            // can clear the box or start typing a negative number or a fraction.
            if (ShouldIgnoreText(textBox))
            {
                return;
            }

            if (!CanParseToNumber(textBox, textBox.Text))
            {
                OpenToolTip(textBox);
                System.Media.SystemSounds.Beep.Play();

                // Invalid character; show an error, undo the insert
                System.Windows.Threading.Dispatcher dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                // The undo is queued at Background priority so it runs after the current text
                // change has finished, not inside this TextChanged handler.
                dispatcher.BeginInvoke(new System.Threading.ThreadStart(delegate
                {
                    // A change that was itself an undo is not undone again. This keeps invalid
                    // text from bouncing between undo and redo.
                    if (e.UndoAction != UndoAction.Undo)
                    {
                        // The handler is detached while undoing so the TextChanged raised by Undo
                        // is not validated again. It is reattached afterwards.
                        textBox.TextChanged -= OnTextBoxTextChanged;
                        textBox.Undo();
                        // Selecting all lets the next keystroke replace the restored text.
                        textBox.SelectAll();
                        textBox.TextChanged += OnTextBoxTextChanged;
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
                e.Handled = true;
                validationFailed = true;
            }

            if (!validationFailed)
                CloseToolTip(textBox);
        }

        private static bool ShouldIgnoreText(TextBox textBox)
        {
            bool ignore = false;
            NumberType numType = GetNumberTypeProperty(textBox);

            if (string.IsNullOrEmpty(textBox.Text) || textBox.Text == "-")
            {
                ignore = true;
            }

            if (numType == NumberType.Decimal)
            {
                if (textBox.Text == ".")
                {
                    ignore = true;
                }
            }

            return ignore;
        }

        private static void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            CloseToolTip(textBox);
        }

        private static void OnTextBoxMouseLeave(object sender, MouseEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            CloseToolTip(textBox);
        }

        private static void OpenToolTip(TextBox textBox)
        {
            ToolTip tooltip = textBox.ToolTip as ToolTip;
            if (tooltip == null)
            {
                // The tooltip is created on first use and reused while it stays assigned.
                // CloseToolTip clears the assignment, so the next failure builds a new one.
                tooltip = new ToolTip() { Content = "Only the digits 0 through 9 are allowed.", PlacementTarget = textBox };
                ToolTipService.SetShowDuration(tooltip, 5000);
                textBox.ToolTip = tooltip;
            }
            tooltip.IsOpen = true;
        }

        private static void CloseToolTip(TextBox textBox)
        {
            ToolTip tooltip = textBox.ToolTip as ToolTip;
            // Only an open ToolTip instance is closed and detached. A tooltip given as plain
            // content, such as a string, fails the cast and is left as is.
            if (tooltip != null && tooltip.IsOpen)
            {
                tooltip.IsOpen = false;
                textBox.ToolTip = null;
            }
        }

        private static void AddToolTip(TextBox textBox)
        {
        }

        /// <summary>
        /// Parse attempts run in order and the first success returns true. All of them use the
        /// current culture and the default number styles. For Integer, any negative value within
        /// long range or positive value within ulong range passes. For example,
        /// "18446744073709551615" fails long but passes ulong.
        /// </summary>
        private static bool CanParseToNumber(TextBox textBox, string text)
        {
            NumberType numType = GetNumberTypeProperty(textBox);

            switch (numType)
            {
                case NumberType.Integer:
                    // Is this int16?
                    short signedShort = 0;

                    if (short.TryParse(text, out signedShort)) { return true; }

                    // Is this int32?
                    int signedInt = 0;

                    if (int.TryParse(text, out signedInt)) { return true; }

                    // Is this int64?
                    long signedLong = 0;

                    if (long.TryParse(text, out signedLong)) { return true; }

                    // Is this uint16?
                    ushort unsignedShort = 0;

                    if (ushort.TryParse(text, out unsignedShort)) { return true; }

                    // Is this uint32?
                    uint unsignedInt = 0;

                    if (uint.TryParse(text, out unsignedInt)) { return true; }

                    // Is this uint64?
                    ulong unsignedLong = 0;

                    if (ulong.TryParse(text, out unsignedLong)) { return true; }
                    break;
                case NumberType.Decimal:
                    double doubleValue = 0;

                    // Is this a double?
                    if (double.TryParse(text, out doubleValue)) { return true; }

                    float floatValue = 0;

                    if (float.TryParse(text, out floatValue)) { return true; }

                    decimal decValue = new decimal(0.0);

                    if (decimal.TryParse(text, out decValue)) { return true; }

                    break;
            }

            return false;
        }
        #endregion
    }
}
