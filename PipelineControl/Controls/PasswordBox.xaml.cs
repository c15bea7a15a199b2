using System.Windows;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    /// <summary>
    /// A message box that asks for a password, like MessageBox.
    /// </summary>
    public partial class PasswordBox : Window
    {
        private PasswordBox()
        {
            InitializeComponent();
            Loaded += (sender, e) => Password.Focus();
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Shows the prompt as a modal of the owner window. OK (Enter) returns OK and the
        /// password; Cancel (Escape) or closing returns Cancel.
        /// </summary>
        public static PasswordBoxResult Show(Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            PasswordBox passwordBox = new PasswordBox();
            passwordBox.Owner = owner;
            passwordBox.Title = caption;
            passwordBox.MessageTextBlock.Text = message;
            passwordBox.Cancel.Visibility = button == MessageBoxButton.OK ? Visibility.Collapsed : Visibility.Visible;

            // The same icons as MessageBox; Error and Stop share the value of Hand, Warning that
            // of Exclamation.
            string iconKey = icon == MessageBoxImage.Hand ? "StopIcon" :
                             icon == MessageBoxImage.Question ? "QuestionIcon" :
                             icon == MessageBoxImage.Exclamation ? "WarningIcon" : "InformationIcon";
            passwordBox.Image.Source = passwordBox.TryFindResource(iconKey) as System.Windows.Media.ImageSource;

            PasswordBoxResult result;
            result.MessageBoxResult = passwordBox.ShowDialog() == true ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            result.Password = passwordBox.Password.Password;
            return result;
        }
    }
}
