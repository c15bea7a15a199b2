using System.ComponentModel;
using Obratia.Soa.Application.Pipeline.Model;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// Base of every tab of the options dialog: each tab reads and writes the one OptionsModel
    /// shared by the dialog and reports its own validation.
    /// </summary>
    public abstract class OptionsViewModel : BaseViewModel, IDataErrorInfo
    {
        private readonly OptionsModel optionsModel;

        protected OptionsViewModel(OptionsModel optionsModel)
        {
            this.optionsModel = optionsModel;
        }

        public OptionsModel OptionsModel
        {
            get { return optionsModel; }
        }

        /// <summary>
        /// Whether the values of this tab may be saved.
        /// </summary>
        public abstract bool CanSave { get; }

        public abstract string Error { get; }

        public abstract string this[string columnName] { get; }
    }
}
