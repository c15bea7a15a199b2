/*
 * Binds the secure-configuration check box two-way to the view model. It answers dialog requests:
 * a RequestStringArg gets a password prompt, and a null info gets an incorrect-password error.
 */
using Obratia.Soa.Application.Pipeline.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Obratia.Soa.Application.Pipeline.Controls;

using C = Obratia.Soa.Application.Pipeline.Properties.Resources;

namespace Obratia.Soa.Application.Pipeline.View
{
    /// <summary>
    /// Interaction logic for SecurityOptionsView.xaml
    /// </summary>
    public partial class SecurityOptionsView
    {
        public SecurityOptionsView()
        {
            InitializeComponent();

            SecureConfiguration.SetBinding(ToggleButton.IsCheckedProperty, new Binding("SecureConfiguration") { Mode = BindingMode.TwoWay });
        }

        protected override bool OnDisplayDialog(object sender, object info)
        {
            base.OnDisplayDialog(sender, info);

            if (info is RequestStringArg)
            {
                // The prompt text depends on the check box. When it is checked the removal message
                // is shown, otherwise the set-password message.
                PasswordBoxResult result = Controls.PasswordBox.Show(System.Windows.Application.Current.MainWindow, 
                                                      SecureConfiguration.IsChecked.Value ? C.SecurityOptionsPasswordRemovalMessage : C.SecurityOptionsPasswordMessage, 
                                                      C.SecurityOptionsPasswordCaption, 
                                                      MessageBoxButton.OKCancel, 
                                                      MessageBoxImage.Error);

                // Only OK fills the request. A null password becomes an empty string so the caller
                // always gets a string, and the method returns true. Cancel falls through to
                // return false.
                if (result.MessageBoxResult == MessageBoxResult.OK)
                {
                    (info as RequestStringArg).Request = result.Password == null ? "" : result.Password;
                    return true;
                }
            }

            if (info == null)
            {
                Controls.MessageBox.Show(System.Windows.Application.Current.MainWindow,
                        C.IncorrectPasswordMessage,
                        C.IncorrectPasswordCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);

                // Returns true after the error, so showing the incorrect-password message counts
                // as handled.
                return true;
            }

            return false;
        }

    }
}
