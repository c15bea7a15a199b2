using Obratia.Soa.Application.Pipeline.Model;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// Password protection of the configuration: switching it on asks for the new password,
    /// switching it off asks for the current one.
    /// </summary>
    public class SecurityOptionsViewModel : OptionsViewModel
    {
        public SecurityOptionsViewModel(OptionsModel optionsModel)
            : base(optionsModel)
        {
        }

        public bool SecureConfiguration
        {
            get { return OptionsModel.SecureConfiguration; }
            set
            {
                if (value != OptionsModel.SecureConfiguration)
                {
                    var password = new RequestStringArg();
                    // A cancelled prompt changes nothing.
                    if (FireDisplayDialog(password))
                    {
                        if (value)
                        {
                            OptionsModel.SecureConfigurationPassword = password.Request;
                        }
                        else if (password.Request == OptionsModel.SecureConfigurationPassword)
                        {
                            OptionsModel.SecureConfigurationPassword = "";
                        }
                        else
                        {
                            // null tells the view that the password was wrong.
                            FireDisplayDialog(null);
                        }
                    }
                }
                // Raised in every case so that a refused change puts the check box back.
                OnPropertyChanged("SecureConfiguration");
            }
        }

        public override bool CanSave
        {
            get { return true; }
        }

        public override string Error
        {
            get { return string.Empty; }
        }

        public override string this[string columnName]
        {
            get { return string.Empty; }
        }
    }
}
