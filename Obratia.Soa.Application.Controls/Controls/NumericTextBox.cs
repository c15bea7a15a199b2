using System.Windows.Controls;
using System.Windows.Input;

namespace Obratia.Soa.Application.Controls
{
    /// <summary>
    /// Number field of the DateTimePicker: the first digit typed after entering the field starts
    /// a new value, and the text is written through Format once editing ends.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        private string format = "{0}";

        /// <summary>
        /// Composite format for the number, e.g. "{0:d2}" shows 5 as "05".
        /// </summary>
        public string Format
        {
            get { return format; }
            set { format = value; }
        }

        /// <summary>
        /// True until the first digit is typed after the field got the keyboard focus.
        /// </summary>
        public bool NewEdit { get; set; }

        /// <summary>
        /// True while the user is typing digits into the focused field.
        /// </summary>
        public bool UserEditing
        {
            get { return IsKeyboardFocusWithin && !NewEdit; }
        }

        /// <summary>
        /// Rewrites the text through Format; text that is no number is left as it is.
        /// </summary>
        public void FormatText()
        {
            int value;
            if (int.TryParse(Text, out value))
            {
                Text = string.Format(Format, value);
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            NewEdit = true;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            NewEdit = true;
            FormatText();
        }
    }
}
