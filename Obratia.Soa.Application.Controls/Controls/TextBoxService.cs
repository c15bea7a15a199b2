/*
 * Lets XAML switch on a TextBox behaviour where pressing Enter raises a LostFocus event without
 * moving focus. Setting the attached flag subscribes static preview key handlers, and clearing it
 * removes them. The key-down handler swallows Enter and queues the LostFocus event on the
 * dispatcher; the key-up handler swallows the matching release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;

namespace Obratia.Soa.Application.Controls
{
	public class TextBoxService
	{

        /// <summary>
        /// Defaults to false, and the change callback adds or removes the key handlers.
        /// </summary>
        public static readonly DependencyProperty RaiseLostFocusOnReturnKeyPressProperty = 
            DependencyProperty.RegisterAttached("RaiseLostFocusOnReturnKeyPress", typeof(bool),
                typeof(TextBoxService), new UIPropertyMetadata(false, OnRaiseLostFocusOnReturnKeyPressSettingChanged));

        public static void SetRaiseLostFocusOnReturnKeyPress(DependencyObject obj, bool value)
        {
            obj.SetValue(RaiseLostFocusOnReturnKeyPressProperty, value);
        }

        public static bool GetRaiseLostFocusOnReturnKeyPress(DependencyObject obj)
        {
            return (bool)obj.GetValue(RaiseLostFocusOnReturnKeyPressProperty);
        }

        private static void OnRaiseLostFocusOnReturnKeyPressSettingChanged(DependencyObject obj,
            DependencyPropertyChangedEventArgs args)
        {
            TextBox textBox = obj as TextBox;
            // Attaching the flag to anything other than a TextBox has no effect.
            if (textBox == null)
                return;

            bool raiseLostFocusOnReturnKeyPressSetting = (bool)args.NewValue;

            if (raiseLostFocusOnReturnKeyPressSetting)
            {
                textBox.PreviewKeyDown += textBox_PreviewKeyDown;
                textBox.PreviewKeyUp += textBox_PreviewKeyUp;
            }
            else
            {
                // The callback fires only when the value actually changes, so the handlers are
                // never added twice.
                textBox.PreviewKeyDown -= textBox_PreviewKeyDown;
                textBox.PreviewKeyUp -= textBox_PreviewKeyUp;
            }
        }

        private static void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return)
                return;

            TextBox textBox = sender as TextBox;
            // Marking the key handled stops the TextBox and later handlers from acting on Enter.
            e.Handled = true;
            // Background priority lets pending higher-priority dispatcher work finish before
            // LostFocus is raised.
            textBox.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
            {
                textBox.RaiseEvent(new RoutedEventArgs(UIElement.LostFocusEvent));
            }));
        }

        private static void textBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter && e.Key != Key.Return)
                return;

            // The release of Enter is swallowed as well, so the whole key press is consumed.
            e.Handled = true;
        }
	}
}
