using System;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Media;

namespace Obratia.Soa.Application.Controls
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        #region Properties
        /// <summary>
        /// The caller's starting checkbox state is copied into the checkbox on load. The Checked
        /// and Unchecked handlers keep it in step, so read it after Show returns.
        /// </summary>
        private bool _isChecked = false;
        /// <summary>
        /// An empty caption means the default caption from Properties.Resources is used. The
        /// captions are read when a Show overload runs, so set them beforehand. They must not be
        /// null, because their Length is read.
        /// </summary>
        private string _button1Text = "";
        private string _button2Text = "";
        private string _button3Text = "";
        /// <summary>
        /// This is read on Loaded, which happens inside ShowDialog. An empty string collapses the
        /// checkbox entirely.
        /// </summary>
        private string _checkBoxText = "";
        /// <summary>
        /// SetMesseBoxIcon sets this only for Hand, Exclamation and Question, and it is played once
        /// on Loaded.
        /// </summary>
        private SystemSound sound = null;
        /// <summary>
        /// This stays at MessageBoxResult.None unless a button click sets it, so closing the window
        /// from the title bar returns None.
        /// </summary>
        private MessageBoxResult _result;
        /// <summary>
        /// ConfigurMessageBoxButton stores this. CalculateDialogResult and
        /// ConfigureMessageBoxResult both read it, so buttons must be configured before the default
        /// result.
        /// </summary>
        private MessageBoxButton _button;
        /// <summary>
        /// Indicates if Checkbox constrolls is checked.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; }
        }

        /// <summary>
        /// This is the caption of the left-most button. Replacing the caption does not change the
        /// result the button yields, which depends only on its position and Button.
        /// </summary>
        public string Button1Text
        {
            get { return _button1Text; }
            set { _button1Text = value; }
        }

        public string Button2Text
        {
            get { return _button2Text; }
            set { _button2Text = value; }
        }

        public string Button3Text
        {
            get { return _button3Text; }
            set { _button3Text = value; }
        }

        public string CheckBoxText
        {
            get { return _checkBoxText; }
            set { _checkBoxText = value; }
        }

        /// <summary>
        /// The result chosen by the user.
        /// </summary>
        public MessageBoxResult Result
        {
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// The buttons displayed by the message box.
        /// </summary>
        public MessageBoxButton Button
        {
            get { return _button; }
            set { _button = value; }
        }

        #endregion

        #region Ctords

        /// <summary>
        /// Class ctor
        /// </summary>
        public CustomMessageBox()
        {
            InitializeComponent();
            // Use the themed background if WindowBackgroundBrush resource is defined
            if (TryFindResource("WindowBackgroundBrush") != null)
            {
                // The button row is cleared so the themed window background shows through behind
                // the buttons.
                ButtonGrid.Background = new SolidColorBrush(Colors.Transparent);
                Background = TryFindResource("WindowBackgroundBrush") as Brush;
				// The "as" cast yields null if the resource is missing or is not a Brush.
				Foreground = TryFindResource("OffWhiteTextColor") as Brush;
            }
            // Sound and checkbox setup wait for Loaded because the icon is chosen inside Show and
            // CheckBoxText may be set after construction.
            Loaded += new RoutedEventHandler(CustomMessageBox_Loaded);
        }

        void CustomMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (sound != null)
            {
                sound.Play();
            }

            if (CheckBoxText.Length > 0)
            {
                // One handler serves both Checked and Unchecked, so IsChecked follows changes in
                // either direction. It is subscribed before IsChecked is assigned, so the initial
                // assignment may also run it, which writes back the same value.
                CheckBoxButton.Checked += new RoutedEventHandler(CheckBoxButton_Checked);
                CheckBoxButton.Unchecked += new RoutedEventHandler(CheckBoxButton_Checked);
                CheckBoxButton.IsChecked = IsChecked;
                CheckBoxButton.Content = CheckBoxText;
            }
            else
            {
                // While the checkbox is collapsed, IsChecked keeps whatever value the caller set.
                CheckBoxButton.Visibility = Visibility.Collapsed;
            }
        }

        void CheckBoxButton_Checked(object sender, RoutedEventArgs e)
        {
		
            CheckBox checkBox = sender as CheckBox;

            // The control's IsChecked is bool?, and the indeterminate null state counts as
            // unchecked.
            IsChecked = (checkBox.IsChecked == true);
        }

        #endregion

        #region Show Methods

        /// <summary>
        /// Shows MessageBox.
        /// </summary>
        /// <param name="messageBoxText">Message content in messagebox.</param>
        /// <returns></returns>
        public MessageBoxResult Show(string messageBoxText)
        {
            // Overloads without a button argument always show a single OK button.
            ConfigurMessageBoxButton(MessageBoxButton.OK);
            TextControl.Text = messageBoxText;
            // ShowDialog blocks until the window closes, and Result then holds the value set by
            // the clicked button.
            ShowDialog();
            return Result;
        }

        /// <summary>
        /// Shows MessageBox with Caption.
        /// </summary>
        /// <param name="messageBoxText">Message content in messagebox.</param>
        /// <param name="caption">Caption of the message box.</param>
        /// <returns></returns>
        public MessageBoxResult Show(string messageBoxText, string caption)
        {
            ConfigurMessageBoxButton(MessageBoxButton.OK);
            TextControl.Text = messageBoxText;
            Title = caption;
            ShowDialog();
            return Result;
        }

        /// <summary>
        /// Shows messagebox with buttons.
        /// </summary>
        /// <param name="owner">Owner window</param>
        /// <param name="messageBoxText">Message Text</param>
        /// <returns></returns>
        public MessageBoxResult Show(Window owner, string messageBoxText)
        {
            ConfigurMessageBoxButton(MessageBoxButton.OK);
            TextControl.Text = messageBoxText;
            try
            {
                // The XAML asks for WindowStartupLocation.CenterOwner, which centers the dialog
                // over this window only when an owner is set.
                Owner = owner;
            }
            catch (Exception)
            {
                // Sometimes owner window can be already closed, ignore the exception
            }
            ShowDialog();
            return Result;
        }

        /// <summary>
        /// Shows messagebox with button OK.
        /// </summary>
        /// <param name="messageBoxText">Message Text</param>
        /// <param name="caption">Caption</param>
        /// <param name="button">Button to display</param>
        /// <returns></returns>
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            ConfigurMessageBoxButton(button);
            TextControl.Text = messageBoxText;
            Title = caption;
            ShowDialog();
            return Result;
        }

        /// <summary>
        /// Shows Okay message box.
        /// </summary>
        /// <param name="owner">Owner window</param>
        /// <param name="messageBoxText">Message Text</param> 
        /// <param name="caption">Caption</param>
        /// <returns></returns>
        public MessageBoxResult Show(Window owner, string messageBoxText, string caption)
        {
            ConfigurMessageBoxButton(MessageBoxButton.OK);
            TextControl.Text = messageBoxText;
            try
            {
                Owner = owner;
            }
            catch (Exception)
            {
                // Sometimes owner window can be alrealy closed, ignore the exception
            }
            Title = caption;
            ShowDialog();
            return Result;
        }

        /// <summary>
        /// Displays a message box that has a message, title bar caption, button, and icon; and that accepts a 
        /// default message box result and returns a result.
        /// </summary>
        /// <param name="messageBoxText">Message Text</param>
        /// <param name="caption">Caption</param>
        /// <param name="button">Button To Display</param>
        /// <param name="icon">Icon To Display</param>
        /// <returns></returns>
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // In these overloads the icon comes first, and it also decides which sound plays on
            // Loaded.
            SetMesseBoxIcon(icon);
            ConfigurMessageBoxButton(button);
            TextControl.Text = messageBoxText;
            Title = caption;
            ShowDialog();
            return Result;
        }

        /// <summary>
        /// Displays a message box that has message text, title bar caption, buttons, and icon; and that accepts a 
        /// a default message box result and returns a result.
        /// </summary>
        /// <param name="owner">Onwer window</param>
        /// <param name="messageBoxText">Message Text</param>
        /// <param name="caption">Caption</param>
        /// <param name="button">Button To Display</param>
        /// <returns></returns>
        public MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button)
        {
            ConfigurMessageBoxButton(button);
            try
            {
                Owner = owner;
            }
            catch (Exception)
            {
                // Some times owner window can be already closed, ignore the exception.
            }
            TextControl.Text = messageBoxText;
            Title = caption;
            ShowDialog();
            return Result;
        }

        /// <summary>
        ///  Displays a message box that has message text, title bar caption, buttons, icon and default result; and that accepts a 
        ///  a default message box result and returns a result
        /// </summary>
        /// <param name="messageBoxText">Message Text</param>
        /// <param name="caption">Caption</param>
        /// <param name="button">Button To Display</param>
        /// <param name="icon">Icon To Display</param>
        /// <param name="defaultResult">Default Result</param>
        /// <returns></returns>
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon,
                                     MessageBoxResult defaultResult)
        {
            SetMesseBoxIcon(icon);
            ConfigurMessageBoxButton(button);
            // This must follow ConfigurMessageBoxButton, because the Cancel case reads the Button
            // property set there.
            ConfigureMessageBoxResult(defaultResult);
            TextControl.Text = messageBoxText;
            Title = caption;
            ShowDialog();
            return Result;
        }
        /// <summary>
        /// Displays a message box that has message text, title bar caption, buttons, icon; and that accepts a 
        /// a default message box result and returns a result.
        /// </summary>
        /// <param name="owner">Owner window</param>
        /// <param name="messageBoxText">Message Text</param>
        /// <param name="caption">Caption</param>
        /// <param name="button">Button To Display</param>
        /// <param name="icon">Icon To Display</param>
        /// <returns></returns>
        public MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            SetMesseBoxIcon(icon);
            ConfigurMessageBoxButton(button);
            try
            {
                Owner = owner;
            }
            catch (Exception)
            {
                // Some times owner window can be already closed, ignore the exception.
            }
            TextControl.Text = messageBoxText;
            Title = caption;
            ShowDialog();
            Close();
            return Result;
        }

        /// <summary>
        /// Displays a message box that has message text, title bar caption, buttons, icon, default result and reading options; and that accepts a 
        /// a default message box result and returns a result.
        /// </summary>
        /// <param name="messageBoxText">Message Text</param>
        /// <param name="caption">Caption</param>
        /// <param name="button">Button To Display</param>
        /// <param name="icon">Icon To Display</param>
        /// <param name="defaultResult">Default Result</param>
        /// <param name="options">Reading Options</param>
        /// <returns></returns>
        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon,
                                     MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            SetMesseBoxIcon(icon);
            ConfigurMessageBoxButton(button);
            ConfigureMessageBoxResult(defaultResult);
            ConfigureMessageBoxOptions(options);
            TextControl.Text = messageBoxText;
            Title = caption;
            ShowDialog();
            return Result;
        }
        /// <summary>
        /// Displays a message box that has message text, title bar caption, buttons, icon, default result; and that accepts a 
        /// a default message box result and returns a result.
        /// </summary>
        /// <param name="owner">Owner Window</param>
        /// <param name="messageBoxText">Message Text</param>
        /// <param name="caption">Caption</param>
        /// <param name="button">Button To Display</param>
        /// <param name="icon">Icon To Display</param>
        /// <param name="defaultResult">Default Result</param>
        /// <returns></returns>
        public MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button,
                                     MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            SetMesseBoxIcon(icon);
            ConfigurMessageBoxButton(button);
            ConfigureMessageBoxResult(defaultResult);
            try
            {
                Owner = owner;
            }
            catch (Exception)
            {
                // Some times owner window can be already closed, ignore the exception.
            }
            TextControl.Text = messageBoxText;
            Title = caption;
            ShowDialog();
            return Result;
        }
        /// <summary>
        /// Displays a message box that has message text, title bar caption, buttons, icon, default result and reading options; and that accepts a 
        /// a default message box result and returns a result.
        /// </summary>
        /// <param name="owner">Owner Window</param>
        /// <param name="messageBoxText">Message Text</param>
        /// <param name="caption">Caption</param>
        /// <param name="button">Button To Display</param>
        /// <param name="icon">Icon To Display</param>
        /// <param name="defaultResult">Default Result</param>
        /// <param name="options">Reading Options</param>
        /// <returns></returns>
        public MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button,
                                      MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            SetMesseBoxIcon(icon);
            ConfigurMessageBoxButton(button);
            ConfigureMessageBoxResult(defaultResult);
            ConfigureMessageBoxOptions(options);
            try
            {
                Owner = owner;
            }
            catch (Exception)
            {
                // Some times owner window can be already closed, ignore the exception.
            }
            TextControl.Text = messageBoxText;
            Title = caption;
            ShowDialog();
            return Result;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Button1 Click Event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButton1Clicked(object sender, RoutedEventArgs e)
        {
            // Result must be assigned before Close, because the Show overload returns it as soon
            // as the dialog ends.
            this.Result = CalculateDialogResult(sender);
            this.Close();
        }

        /// <summary>
        /// Button2 Click Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButton2Clicked(object sender, RoutedEventArgs e)
        {
            this.Result = CalculateDialogResult(sender);
            this.Close();
        }
        /// <summary>
        /// Button3 Click Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButton3Clicked(object sender, RoutedEventArgs e)
        {
            this.Result = CalculateDialogResult(sender);
            this.Close();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Calculate the dialog result based on the clicked button. 
        /// </summary>
        /// <param name="sender">Reference to the button instance</param>
        /// <returns></returns>
        private MessageBoxResult CalculateDialogResult(object sender)
        {
            // The result stays None for a Button value that none of the cases cover.
            MessageBoxResult newResult = MessageBoxResult.None;
            switch (this.Button)
            {
                // With a single button, every click means OK.
                case MessageBoxButton.OK:
                    newResult = MessageBoxResult.OK;
                    break;
                case MessageBoxButton.OKCancel:
                    // In the two-button modes, any sender other than Button1 counts as the second
                    // choice.
                    if (sender == Button1)
                    {
                        newResult = MessageBoxResult.OK;
                    }
                    else
                    {
                        newResult = MessageBoxResult.Cancel;
                    }
                    break;
                case MessageBoxButton.YesNo:
                    if (sender == Button1)
                    {
                        newResult = MessageBoxResult.Yes;
                    }
                    else
                    {
                        newResult = MessageBoxResult.No;
                    }
                    break;
                case MessageBoxButton.YesNoCancel:
                    if (sender == Button1)
                    {
                        newResult = MessageBoxResult.Yes;
                    }
                    else if (sender == Button2)
                    {
                        newResult = MessageBoxResult.No;
                    }
                    else
                    {
                        newResult = MessageBoxResult.Cancel;
                    }
                    break;
            } // select
            return newResult;
        }
        /// <summary>
        /// Configures button appearance
        /// </summary>
        /// <param name="button">Messagebox button value</param>
        private void ConfigurMessageBoxButton(MessageBoxButton button)
        {
            this.Button = button;

            switch (Button)
            {
                case MessageBoxButton.OK:
                    {
                        // Default and cancel flags are set only when the default caption is used.
                        // A custom caption leaves Enter and Escape unbound unless
                        // ConfigureMessageBoxResult later marks a default.
                        if (Button1Text.Length > 0)
                        {
                            Button1.Content = Button1Text;
                        }
                        else
                        {
                            Button1.Content = Properties.Resources.Ok;
                            // The single OK button is both the default and the cancel button, so
                            // Enter and Escape each close the dialog with OK.
                            Button1.IsDefault = true;
                            Button1.IsCancel = true;
                        }
                        Button2.Visibility = Visibility.Collapsed;
                        Button3.Visibility = Visibility.Collapsed;
                        break;
                    }
                case MessageBoxButton.OKCancel:
                    {
                        if (Button1Text.Length > 0)
                        {
                            Button1.Content = Button1Text;
                        }
                        else
                        {
                            Button1.Content = Properties.Resources.Ok;
                            Button1.IsDefault = true;
                        }
                        if (Button2Text.Length > 0)
                        {
                            Button2.Content = Button2Text;
                        }
                        else
                        {
                            Button2.Content = Properties.Resources.Cancel;
                            Button2.IsCancel = true;
                        }
                        Button3.Visibility = Visibility.Collapsed;
                        break;
                    }
                // No button in this mode is marked IsCancel, so Escape does not close a YesNo
                // dialog.
                case MessageBoxButton.YesNo:
                    {
                        if (Button1Text.Length > 0)
                        {
                            Button1.Content = Button1Text;
                        }
                        else
                        {
                            Button1.Content = Properties.Resources.Yes;
                        }
                        if (Button2Text.Length > 0)
                        {
                            Button2.Content = Button2Text;
                        }
                        else
                        {
                            Button2.Content = Properties.Resources.No;
                        }
                        Button3.Visibility = Visibility.Collapsed;
                        break;
                    }
                case MessageBoxButton.YesNoCancel:
                    {
                        if (Button1Text.Length > 0)
                        {
                            Button1.Content = Button1Text;
                        }
                        else
                        {
                            Button1.Content = Properties.Resources.Yes;
                        }
                        if (Button2Text.Length > 0)
                        {
                            Button2.Content = Button2Text;
                        }
                        else
                        {
                            Button2.Content = Properties.Resources.No;
                        }
                        if (Button3Text.Length > 0)
                        {
                            Button3.Content = Button3Text;
                        }
                        else
                        {
                            Button3.Content = Properties.Resources.Cancel;
                            Button3.IsCancel = true;
                        }
                        break;
                    }
            } // select
        }
        /// <summary>
        /// Configures message box icon
        /// </summary>
        /// <param name="icon">MessageBoxIcon value.</param>
        private void SetMesseBoxIcon(MessageBoxImage icon)
        {
            BitmapImage bmpSource = null;
            // The pack URI names this assembly explicitly, so the PNGs resolve from the controls
            // assembly even when another application hosts the dialog. They must be compiled as
            // resources under Resources/.
            string icons = "pack://application:,,,/" + this.GetType().Assembly.GetName().Name + ";component/Resources/";
            switch (icon)
            {
                // MessageBoxImage names share values: Information equals Asterisk, Error and Stop
                // equal Hand, and Warning equals Exclamation, so those names land in these cases.
                // The Asterisk case sets no sound.
                case MessageBoxImage.Asterisk:
                    bmpSource = new BitmapImage(new Uri(icons + "informationicon.png"));
                    break;
                case MessageBoxImage.Hand:
                    bmpSource = new BitmapImage(new Uri(icons + "stopicon.png"));
                    sound = SystemSounds.Hand;
                    break;
                case MessageBoxImage.Exclamation:
                    bmpSource = new BitmapImage(new Uri(icons + "warningicon.png"));
                    sound = SystemSounds.Exclamation;
                    break;
                case MessageBoxImage.None:
                    bmpSource = null;
                    break;
                case MessageBoxImage.Question:
                    bmpSource = new BitmapImage(new Uri(icons + "questionicon.png"));
                    sound = SystemSounds.Question;
                    break;
            } // select
            // A null source leaves the Image empty, which happens for None or any value without a
            // case.
            ImageControl.Source = bmpSource;
        }


        private void ConfigureMessageBoxResult(MessageBoxResult defaultResult)
        {
            // This method only sets IsDefault. Flags set earlier by ConfigurMessageBoxButton are
            // left as they are, and None or any unlisted value changes nothing.
            switch (defaultResult)
            {
                // A Cancel button exists only in OKCancel and YesNoCancel, so for the other button
                // sets no default is marked.
                case MessageBoxResult.Cancel:
                    if (this.Button == MessageBoxButton.YesNoCancel)
                    {
                        Button3.IsDefault = true;
                    }
                    else if (this.Button == MessageBoxButton.OKCancel)
                    {
                        Button2.IsDefault = true;
                    }
                    break;
                case MessageBoxResult.No:
                    Button2.IsDefault = true;
                    break;
                case MessageBoxResult.OK:
                    Button1.IsDefault = true;
                    break;
                case MessageBoxResult.Yes:
                    Button1.IsDefault = true;
                    break;
                default:
                    break;
            }
        }
        private void ConfigureMessageBoxOptions(MessageBoxOptions options)
        {

        }
        #endregion
    }
}
