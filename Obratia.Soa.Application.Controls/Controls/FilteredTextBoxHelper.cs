/*
 * Adds character filtering to an existing TextBox. Typed text, the Space key and pasted strings
 * that contain any invalid character are refused with a beep, and a tooltip listing the invalid
 * characters appears below the box. The constructor builds that tooltip and wires the box's input,
 * paste, focus and mouse events. It also keeps a plain-text copy of the box's own tooltip to
 * restore when the filter tooltip is hidden. Disconnect removes the handlers and drops the box
 * reference, after which further calls return at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace Obratia.Soa.Application.Controls
{
    public class FilteredTextBoxHelper
    {
		private TextBox textBox = null;
		private char[] invalid = null;
		private ToolTip regularToolTip = null;
		private ToolTip tooltip = null;
        /// <summary>
        /// Set when the invalid list contains a space, which turns on the Space key check in
        /// PreviewKeyDown.
        /// </summary>
        private bool noSpaces = false;

        public static FilteredTextBoxHelper CreateHelper(TextBox textBox, char[] invalid)
        {
            return new FilteredTextBoxHelper(textBox, invalid, null);
        }
        public static FilteredTextBoxHelper CreateHelper(TextBox textBox, char[] invalid, string tooltipPostfix)
        {
            return new FilteredTextBoxHelper(textBox, invalid, tooltipPostfix);
        }
        protected FilteredTextBoxHelper(TextBox textBox, char[] invalid, string tooltipPostfix)
        {
            // Only the text of the existing tooltip is kept, through ToString, so a tooltip built
            // from richer content comes back as its string form.
            if (textBox.ToolTip != null)
            {
                this.regularToolTip = new ToolTip();
                this.regularToolTip.Content = textBox.ToolTip.ToString();
            }
            this.textBox = textBox;
			this.invalid = invalid;
			if (invalid != null)
			{
				this.tooltip = new ToolTip();
				tooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                // The balloon style is looked up once the box is loaded, or right away if it
                // already is.
                if (this.textBox.IsLoaded == true)
                {
                    SetToolTipStyle();
                }
                else
                {
                    this.textBox.Loaded += new RoutedEventHandler(textBox_Loaded);
                }
                this.tooltip.StaysOpen = true;
				this.tooltip.PlacementTarget = this.textBox;
				string content = "Cannot contain the following characters: ";
				content += "\n";
				foreach (char ch in invalid)
				{
					if (char.IsControl(ch) == false)
					{
                        // A space is written as ' ' so it is visible in the list. Other printable
                        // characters follow as they are, and control characters are omitted.
                        if (ch == ' ')
                        {
                            this.noSpaces = true;
                            content += "' ' ";
                        }
                        else
                        {
                            content += ch;
                            content += ' ';
                        }
					}
				}
				tooltip.Content = content;
                // An optional postfix is appended after a blank line.
                if (string.IsNullOrEmpty(tooltipPostfix) == false)
                {
                    tooltip.Content += "\n\n" + tooltipPostfix;
                }
            }
            this.textBox.PreviewKeyDown += new KeyEventHandler(textBox_PreviewKeyDown);
            this.textBox.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(textBox_PreviewTextInput);
			DataObject.AddPastingHandler(this.textBox, textBox_PasteHandler);
            this.textBox.LostFocus += new System.Windows.RoutedEventHandler(textBox_LostFocus);
            this.textBox.MouseLeave += new MouseEventHandler(textBox_MouseLeave);
            if (this.tooltip != null)
            {
                // Leaving the tooltip itself also hides it.
                this.tooltip.MouseLeave += new MouseEventHandler(textBox_MouseLeave);
            }
        }

        public void Disconnect()
        {
            // A second call finds the reference cleared and does nothing.
            if (this.textBox == null)
            {
                return;
            }

            // Removing the Loaded handler has no effect when it was never added.
            this.textBox.Loaded -= new RoutedEventHandler(textBox_Loaded);
            this.textBox.PreviewKeyDown -= new KeyEventHandler(textBox_PreviewKeyDown);
            this.textBox.PreviewTextInput -= new System.Windows.Input.TextCompositionEventHandler(textBox_PreviewTextInput);
            DataObject.RemovePastingHandler(this.textBox, textBox_PasteHandler);
            this.textBox.LostFocus -= new System.Windows.RoutedEventHandler(textBox_LostFocus);
            this.textBox.MouseLeave -= new MouseEventHandler(textBox_MouseLeave);
            if (this.tooltip != null)
            {
                this.tooltip.MouseLeave -= new MouseEventHandler(textBox_MouseLeave);
            }
            this.textBox = null;
        }

        private void textBox_Loaded(object sender, RoutedEventArgs e)
        {
            SetToolTipStyle();
        }

        private void textBox_MouseLeave(object sender, MouseEventArgs e)
        {
            RemoveToolTip();
        }

        private void textBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
			this.RemoveToolTip();
		}

        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // A carriage return in a box that does not accept returns is passed on untouched, so
            // it is neither refused nor hides the tooltip.
            if (e.Text.Equals("\r") && !this.textBox.AcceptsReturn)
            {
                return;
            }

			if (invalid != null && e.Text.IndexOfAny(invalid) != -1)
			{
				AddToolTip();
				System.Media.SystemSounds.Beep.Play();
				e.Handled = true;
			}
			else
			{
				RemoveToolTip();
			}
		}

        private void textBox_PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            bool invalidChars = false;
            try
            {
                string source = e.DataObject.GetData(typeof(string)) as string;
			    // Any invalid character cancels the whole paste. Non-string data reads as null and
			    // passes.
			    if (source != null && invalid != null && source.IndexOfAny(invalid) != -1)
			    {
                    invalidChars = true;
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("ERROR: FilteredTextBoxHelper textBox_PasteHandler: " + ex.ToString());
                invalidChars = true;
            }

            if (invalidChars)
            {
				System.Media.SystemSounds.Beep.Play();
				e.CancelCommand();
            }
        }

        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // When spaces are invalid, the Space key is refused here by key rather than by text
            // input. Any other key hides the tooltip.
            if (e.Key == Key.Space && this.noSpaces == true)
            {
                AddToolTip();
                System.Media.SystemSounds.Beep.Play();
                e.Handled = true;
            }
            else
            {
                RemoveToolTip();
            }
        }

        protected void SetToolTipStyle()
        {
            // A missing BalloonToolTip resource yields null, leaving the default tooltip style.
            this.tooltip.Style = this.textBox.TryFindResource("BalloonToolTip") as Style;
        }

        protected void AddToolTip()
        {
            if (tooltip == null)
            {
                return;
            }
            try
            {
                this.textBox.ToolTip = tooltip;
                tooltip.IsOpen = true;
            }
            catch (System.Exception)
            {
            }
        }

        protected void RemoveToolTip()
		{
            if (tooltip == null)
    		{
                return;
            }
            try
            {
                tooltip.IsOpen = false;
                // The box's own tooltip comes back only if the filter tooltip is still attached,
                // so a tooltip set meanwhile by other code is left alone. Exceptions from tooltip
                // handling are ignored.
                if (this.textBox.ToolTip == tooltip)
                {
                    this.textBox.ToolTip = this.regularToolTip;
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
