/*
 * A WPF popup built entirely in code. It shows a wrapping text block above a right-aligned OK
 * button, inside a red-bordered box at most 400 wide. Setting Message fills in the text, and OK
 * closes the popup and then raises ErrorDismissed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// A pop-up that shows an error message until the user dismisses it with its OK button.
    /// </summary>
    public class ErrorPopup : Popup
    {
        public ErrorPopup()
        {
            Button dismiss = new Button { Content = "OK", MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            // IsOpen is cleared before the event fires, so handlers see the popup already closed
            // and can reopen it with a new message.
            dismiss.Click += (sender, e) =>
            {
                IsOpen = false;
                if (ErrorDismissed != null)
                {
                    ErrorDismissed(this, new RoutedEventArgs());
                }
            };

            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(message);
            panel.Children.Add(dismiss);

            Child = new Border
            {
                Background = SystemColors.InfoBrush,
                BorderBrush = Brushes.DarkRed,
                BorderThickness = new Thickness(1),
                MaxWidth = 400,
                Child = panel
            };
        }

        public string Message
        {
            get { return message.Text; }
            set { message.Text = value; }
        }

        public event RoutedEventHandler ErrorDismissed;

        /// <summary>
        /// Field initializers run before the constructor body, so this is already non-null when the
        /// constructor adds it to the panel.
        /// </summary>
        private readonly TextBlock message = new TextBlock { TextWrapping = TextWrapping.Wrap };
    }
}
