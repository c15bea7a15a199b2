/*
 * Extends TextBox with a string Message property and a read-only HasText flag that follows the
 * text, so styles and triggers can react to whether the box holds any text.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Controls
{
    public class MessageTextBox : TextBox
    {
        #region custom controls init
        static MessageTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MessageTextBox), new FrameworkPropertyMetadata(typeof(MessageTextBox)));
        }
        #endregion

        /// <summary>
        /// Registered without metadata, so it is null until set.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(MessageTextBox));

        private static readonly DependencyPropertyKey HasTextPropertyKey =
            DependencyProperty.RegisterReadOnly("HasText", typeof(bool),
                typeof(MessageTextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;

        public string Message
        {
            get { return this.GetValue(MessageProperty) as string; }
            set { this.SetValue(MessageProperty, value); }
        }

        public bool HasText
        {
            get { return (bool)GetValue(HasTextProperty); }
            private set { SetValue(HasTextPropertyKey, value); }
        }

        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            // Updated before the base call so TextChanged handlers already see the new HasText; an
            // empty text gives false.
            this.HasText = this.Text.Length > 0;
            base.OnTextChanged(e);
        }

        /// <summary>
        /// Applies the same HasText rule to a given instance and ignores objects of other types.
        /// </summary>
        private static void OnTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            MessageTextBox mtb = obj as MessageTextBox;
            if (mtb != null)
            {
                mtb.HasText = mtb.Text.Length > 0;
            }
        }
    }
}
