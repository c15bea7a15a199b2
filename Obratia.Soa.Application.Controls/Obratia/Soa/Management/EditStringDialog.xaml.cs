/*
 * Dialog window for entering or changing one string, showing a title, instructions and the
 * starting text. Typed or pasted text that contains any invalid character is refused with a beep,
 * and a label listing those characters is revealed. OK sets DialogResult to true and Cancel sets
 * it to false, after which the caller reads the result through Text. On loading the text box gets
 * focus, and gaining keyboard focus selects all its text, so typing replaces the starting value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace Obratia.Soa.Management
{
    public partial class EditStringDialog : Window
    {
		/// <summary>
		/// Characters refused by the input and paste handlers; the constructor lists them in the
		/// label.
		/// </summary>
		private char[] invalid;

        /// ----------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the EditStringDialog class.
        /// </summary>
        /// ----------------------------------------------------------------------------------------
        public EditStringDialog(string title, string instructions, string text, char[] invalid)
            : this(title, instructions, text, invalid, 0)
        {
        }

        /// ----------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the EditStringDialog class.
        /// </summary>
        /// ----------------------------------------------------------------------------------------
        public EditStringDialog(string title, string instructions, string text, char[] invalid, int maxLength)
        {
            // InitializeComponent must run first because it creates the named controls used below.
            InitializeComponent();

            this.Title = title;
            this.instructions.Content = instructions;
            this.Text = text;
			this.invalid = invalid;
			// The label's existing text is extended, after a line break, with each printable
			// invalid character and a space. Control characters are refused but not listed.
			this.invalidLabel.Text += "\n";
			foreach (char ch in invalid)
			{
				if (char.IsControl(ch) == false)
				{
					this.invalidLabel.Text += ch;
					this.invalidLabel.Text += ' ';
				}
			}
			// The label stays hidden until the first refusal, and nothing here hides it again
			// afterwards.
			this.invalidLabel.Visibility = Visibility.Hidden;
            // The four-argument constructor passes 0, which TextBox treats as no length limit.
            this.textBox.MaxLength = maxLength;
            
            this.textBox.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(textBox_GotKeyboardFocus);
            this.textBox.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(textBox_PreviewTextInput);
            DataObject.AddPastingHandler(this.textBox, textBox_PasteHandler);

            this.okButton.Click += new RoutedEventHandler(button_Click);
            this.cancelButton.Click += new RoutedEventHandler(button_Click);
            this.Loaded += new RoutedEventHandler(RenameDialog_Loaded);
		}

        private void textBox_PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            string source = e.DataObject.GetData(typeof(string)) as string;
            // One invalid character cancels the whole paste. Non-string data reads as null and
            // passes.
            if (source != null && source.IndexOfAny(invalid) != -1)
            {
                this.invalidLabel.Visibility = Visibility.Visible;
                System.Media.SystemSounds.Beep.Play();
                e.CancelCommand();
            }
        }

		private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (e.Text.IndexOfAny(invalid) != -1)
			{
                this.invalidLabel.Visibility = Visibility.Visible;
                System.Media.SystemSounds.Beep.Play();
				e.Handled = true;
			}
		}

        private void textBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Selecting from 0 to the full length makes typing replace the whole value whenever
            // focus arrives.
            this.textBox.SelectionStart = 0;
            this.textBox.SelectionLength = this.textBox.Text.Length;
        }
        
		/// ----------------------------------------------------------------------------------------
        /// <summary>
        /// Handles the Click event of the okButton and cancelButton.
		/// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        /// ----------------------------------------------------------------------------------------
        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, returning true for OK
            // and false for Cancel.
            DialogResult = (sender == this.okButton);
        }

        public string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }
        
		/// ----------------------------------------------------------------------------------------
        /// <summary>
        /// Handles the Loaded event of the dialog.
		/// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Routed event arguments.</param>
        /// ----------------------------------------------------------------------------------------
        private void RenameDialog_Loaded(object sender, RoutedEventArgs e)
        {
            this.textBox.Focus();
        }

    }
}
