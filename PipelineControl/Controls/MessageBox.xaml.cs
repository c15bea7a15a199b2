using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// A control which resembles the standard Windows message box.
    /// </summary>
    public partial class MessageBox : Window
    {
        /// <summary>
        /// The parameterization of which buttons to populate.
        /// </summary>
        private MessageBoxButton button = MessageBoxButton.OK;

        /// <summary>
        /// The result that will be returned when the control is closed.
        /// </summary>
        private MessageBoxResult result = MessageBoxResult.OK;

        /// <summary>
        /// The sound that will be played when the message box is loaded.
        /// </summary>
        private System.Media.SystemSound sound = System.Media.SystemSounds.Beep;

        /// <summary>
        /// The parameterization of the icon to use.
        /// </summary>
        private MessageBoxImage image = MessageBoxImage.Asterisk;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBox"/> class.
        /// </summary>
        private MessageBox()
        {
            // This must run first, because SetupButtons and SetupImage use the named elements
            // YesOrOK, No, Cancel and Image. The two setup calls make the initial layout match the
            // field defaults OK and Asterisk. The property setters only rerun setup when the value
            // changes, so they would not do it.
            InitializeComponent();
            SetupButtons();
            SetupImage();
            // WindowStyle is None, so there is no system title bar. Dragging the caption bar is
            // the only way to move the box.
            this.CaptionBar.MouseLeftButtonDown += OnCaptionBarMouseLeftButtonDown;
        }

        /// <summary>
        /// Gets or sets the text above the message input area.
        /// </summary>
        /// <value>The caption text.</value>
        public string Caption
        {
            get { return this.CaptionTextBlock.Text; }
            set { this.CaptionTextBlock.Text = value; }
        }

        /// <summary>
        /// Gets or sets the message to display.
        /// </summary>
        /// <value>The main message display.</value>
        public string Message
        {
            get { return this.MessageTextBlock.Text; }
            set { this.MessageTextBlock.Text = value; }
        }

        /// <summary>
        /// Gets or sets the parameterization of which button(s) to populate.
        /// </summary>
        /// <value>The type of message box button to populate.</value>
        public MessageBoxButton MessageBoxButton
        {
            get { return this.button; }
            set
            {
                // Setting the current value again does nothing. This is why the constructor has to
                // apply the default layout itself.
                if (this.button != value)
                {
                    this.button = value;
                    this.SetupButtons();
                }
            }
        }

        /// <summary>
        /// Gets or sets the icon that identifies the severity of the message.
        /// </summary>
        /// <value>The type of message box icon to display.</value>
        public MessageBoxImage MessageBoxImage
        {
            get { return this.image; }
            set
            {
                // As with the buttons, the image is rebuilt only on a real change. The constructor
                // covers the default Asterisk.
                if (this.image != value)
                {
                    this.image = value;
                    this.SetupImage();
                }
            }
        }

        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <returns>The result of which button the user used to close the dialog.</returns>
        public new MessageBoxResult ShowDialog()
        {
            // This hides Window.ShowDialog with new, so a caller holding the box as a Window gets
            // the bool? version instead. If the box closes without a button click, for example
            // with Alt+F4, the result is OK for an OK box, Cancel where a Cancel button is shown,
            // and No for YesNo.
            this.result = this.button == MessageBoxButton.OK
                ? MessageBoxResult.OK
                : (this.button == MessageBoxButton.YesNo ? MessageBoxResult.No : MessageBoxResult.Cancel);
            base.ShowDialog();
            return this.result;
        }

        /// <summary>
        /// A button click event handler.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private void OnButtonClick(object sender, RoutedEventArgs args)
        {
            // The window handles ButtonBase.Click, so every button inside routes here. Each button
            // must carry a MessageBoxResult in its Tag, or the unboxing cast throws.
            Button button = args.OriginalSource as Button;
            this.result = (MessageBoxResult)button.Tag;
            this.Close();
        }

        /// <summary>
        /// A window loaded event handler.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        private void OnMessageBoxLoaded(object sender, RoutedEventArgs args)
        {
            // The sound plays on Loaded, so it plays once as the box appears.
            this.sound.Play();
        }

        /// <summary>
        /// A mouse left button down event handler.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnCaptionBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be held down, and this handler is only reached
            // while it is.
            this.DragMove();
        }

        /// <summary>
        /// Setups the buttons.
        /// </summary>
        private void SetupButtons()
        {
            // The buttons dock right in the order Cancel, No, YesOrOK, so from left to right they
            // read OK or Yes, then No, then Cancel. No and Cancel keep their text from the markup.
            // Only YesOrOK switches between "OK" and "Yes". Enter activates YesOrOK because it is
            // the default button.
            switch (this.button)
            {
                case MessageBoxButton.OKCancel:
                    this.SetupButton(this.YesOrOK, true, MessageBoxResult.OK, "OK");
                    this.SetupButton(this.Cancel, true, MessageBoxResult.Cancel, this.Cancel.Content);
                    this.SetupButton(this.No, false, MessageBoxResult.No, this.No.Content);
                    break;

                case MessageBoxButton.OK:
                    this.SetupButton(this.YesOrOK, true, MessageBoxResult.OK, "OK");
                    this.SetupButton(this.Cancel, false, MessageBoxResult.Cancel, this.Cancel.Content);
                    this.SetupButton(this.No, false, MessageBoxResult.No, this.No.Content);
                    break;

                case MessageBoxButton.YesNoCancel:
                    this.SetupButton(this.YesOrOK, true, MessageBoxResult.Yes, "Yes");
                    this.SetupButton(this.Cancel, true, MessageBoxResult.Cancel, this.Cancel.Content);
                    this.SetupButton(this.No, true, MessageBoxResult.No, this.No.Content);
                    break;

                case MessageBoxButton.YesNo:
                    this.SetupButton(this.YesOrOK, true, MessageBoxResult.Yes, "Yes");
                    this.SetupButton(this.Cancel, false, MessageBoxResult.Cancel, this.Cancel.Content);
                    this.SetupButton(this.No, true, MessageBoxResult.No, this.No.Content);
                    break;
            }
        }

        /// <summary>
        /// Used to setup a specific button.
        /// </summary>
        /// <param name="button">The button to setup.</param>
        /// <param name="show">If set to <c>true</c> then show the button.</param>
        /// <param name="buttonResult">The button result.</param>
        /// <param name="content">The button content.</param>
        private void SetupButton(Button button, bool show, MessageBoxResult buttonResult, object content)
        {
            // Hidden keeps the layout slot of a button that is not shown, unlike Collapsed. With
            // OK only, the OK button stays two empty slots left of the right edge rather than
            // moving. Tag holds the result that OnButtonClick reads back.
            button.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            button.Tag = buttonResult;
            button.Content = content;
        }

        /// <summary>
        /// Used to setup an image given the image type set.
        /// </summary>
        private void SetupImage()
        {
            // Error and Stop share the value of Hand, Warning that of Exclamation, and Information
            // that of Asterisk, so they reach these cases. None shows the information icon, not an
            // empty one.
            DrawingImage image = null;

            switch (this.image)
            {
                case MessageBoxImage.None:
                case MessageBoxImage.Asterisk:
                    image = TryFindResource("InformationIcon") as DrawingImage;
                    break;

                case MessageBoxImage.Hand:
                    image = TryFindResource("StopIcon") as DrawingImage;
                    break;

                case MessageBoxImage.Question:
                    image = TryFindResource("QuestionIcon") as DrawingImage;
                    break;

                case MessageBoxImage.Exclamation:
                    image = TryFindResource("WarningIcon") as DrawingImage;
                    break;
            }

            // TryFindResource returns null when the key is not found in the element tree or the
            // application resources, and the image is then left blank.
            this.Image.Source = image;
        }

        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="message">The message to show.</param>
        /// <returns>The result of which button the user used to close the dialog.</returns>
        public static MessageBoxResult Show(string message)
        {
            // All overloads without an owner pass null, which gives CenterOwner no window to
            // center on. Overloads that leave them out default to an empty caption, the OK button
            // and the Asterisk icon.
            return ShowInternal(null, message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="message">The message to show.</param>
        /// <param name="caption">The caption text.</param>
        /// <returns>The result of which button the user used to close the dialog.</returns>
        public static MessageBoxResult Show(string message, string caption)
        {
            return ShowInternal(null, message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Shows the message box as a modal of the owner window.
        /// </summary>
        /// <param name="owner">The owner window to display as.</param>
        /// <param name="message">The message to show.</param>
        /// <returns>The result of which button the user used to close the dialog.</returns>
        public static MessageBoxResult Show(Window owner, string message)
        {
            return ShowInternal(owner, message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="message">The message to show.</param>
        /// <param name="caption">The caption text.</param>
        /// <param name="button">The message box button parameterization.</param>
        /// <returns>The result of which button the user used to close the dialog.</returns>
        public static MessageBoxResult Show(
            string message,
            string caption,
            MessageBoxButton button)
        {
            return ShowInternal(null, message, caption, button, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Shows the message box as a modal of the owner window.
        /// </summary>
        /// <param name="owner">The owner window to display as.</param>
        /// <param name="message">The message to show.</param>
        /// <param name="caption">The caption text.</param>
        /// <returns>The result of which button the user used to close the dialog.</returns>
        public static MessageBoxResult Show(Window owner, string message, string caption)
        {
            return ShowInternal(owner, message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="message">The message to show.</param>
        /// <param name="caption">The caption text.</param>
        /// <param name="button">The message box button parameterization.</param>
        /// <param name="icon">The message box image parameterization.</param>
        /// <returns>The result of which button the user used to close the dialog.</returns>
        public static MessageBoxResult Show(
            string message,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon)
        {
            return ShowInternal(null, message, caption, button, icon);
        }

        /// <summary>
        /// Shows the message box as a modal of the owner window.
        /// </summary>
        /// <param name="owner">The owner window to display as.</param>
        /// <param name="message">The message to show.</param>
        /// <param name="caption">The caption text.</param>
        /// <param name="button">The message box button parameterization.</param>
        /// <returns>The result of which button the user used to close the dialog.</returns>
        public static MessageBoxResult Show(
            Window owner,
            string message,
            string caption,
            MessageBoxButton button)
        {
            return ShowInternal(owner, message, caption, button, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Shows the message box as a modal of the owner window.
        /// </summary>
        /// <param name="owner">The owner window to display as.</param>
        /// <param name="message">The message to show.</param>
        /// <param name="caption">The caption text.</param>
        /// <param name="button">The message box button parameterization.</param>
        /// <param name="icon">The message box image parameterization.</param>
        /// <returns>The result of which button the user used to close the dialog.</returns>
        public static MessageBoxResult Show(
            Window owner,
            string message,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon)
        {
            return ShowInternal(owner, message, caption, button, icon);
        }

        /// <summary>
        /// Shows the message box as a modal of the owner window.
        /// </summary>
        /// <param name="owner">The owner window to display as.</param>
        /// <param name="message">The message to show.</param>
        /// <param name="caption">The caption text.</param>
        /// <param name="button">The message box button parameterization.</param>
        /// <param name="icon">The message box icon parameterization.</param>
        /// <returns>The result of which button the user used to close the dialog.</returns>
        private static MessageBoxResult ShowInternal(
            Window owner,
            string message,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon)
        {
            // A new window is built for each call, because a closed Window cannot be shown again.
            // All properties are set before ShowDialog, because it blocks until the box closes.
            MessageBox messageBox = new MessageBox();
            messageBox.Owner = owner;
            messageBox.Caption = caption;
            messageBox.Message = message;
            // The defaults OK and Asterisk match the fields, so these setters do nothing for them.
            // The constructor has already applied the matching layout.
            messageBox.MessageBoxButton = button;
            messageBox.MessageBoxImage = icon;
            MessageBoxResult result = messageBox.ShowDialog();
            return result;
        }
    }
}
