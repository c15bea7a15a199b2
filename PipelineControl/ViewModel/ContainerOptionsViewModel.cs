using System;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Model;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
	/// <summary>
	/// View Model for handling the IO Defaults F5 modal for pipeline conductor. 
	/// By having this use the OptionModel class in the Model layer, cuts down on 
	/// some code duplication while still maintaining separation of concerns.
	/// </summary>
	public class ContainerOptionsViewModel : OptionsViewModel
	{
		public ContainerOptionsViewModel(OptionsModel optionsModel) : base(optionsModel)
		{
		}
		
		public string WebServicePort
		{
			get
			{
				return this.OptionsModel.WebServicePort.ToString();
			}
			set
			{
				// UInt16.Parse throws on empty, non-numeric or out-of-range text such as "70000",
				// so the value must fit 0 to 65535.
				this.OptionsModel.WebServicePort = System.UInt16.Parse(value);
			}
		}

		public bool WebServiceEnabled
		{
			get
			{
				return this.OptionsModel.WebServiceEnabled;
			}
			set
			{
				if (this.OptionsModel.WebServiceEnabled != value) {
					this.OptionsModel.WebServiceEnabled = value;
					this.OnPropertyChanged("WebServiceEnabled");
				}
			}
		}
		
		public string DefaultContainerStoragePath
		{
			get
			{
				// An empty stored default is replaced with the user's Documents folder, and the
				// getter writes that back into the model.
				var path = this.OptionsModel.DefaultContainerStoragePath;
				if (String.IsNullOrEmpty(path)) {
					path = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					this.OptionsModel.DefaultContainerStoragePath = path; 
				}
				return path;
			}
			set
			{
				var currentValue = this.OptionsModel.DefaultContainerStoragePath;
				// Empty values are ignored, so the default path can never be cleared from this
				// screen.
				if (currentValue != value && !String.IsNullOrEmpty(value)) {
					this.OptionsModel.DefaultContainerStoragePath = value;
					this.OnPropertyChanged("DefaultContainerStoragePath");
				}
			}
		}
		
		  /// <summary>
        /// In-terms of MVVM this should be handled by a Corresponding Command object
        /// (of the correct subclass).  For some reason, datagridview refuses to bind 
        /// to just a normal property of some Datacontext object (in this case ViewModel),
        /// when it has the ItemsSource{} property set appropriately.
        /// </summary>
        /// <returns>True if the save button is enabled, false otherwise.</returns>
        public override bool CanSave
        {
         	get
            {
                return true;
            }
        }

        public override string Error 
        { 
            get
            {
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Indexed property based on column name.
        /// 
        /// The reason for such odd semantics is to force redraw operations when validation fails, 
        /// and to allow datagridview to report the correct column that the error occurred on.
        /// So in our case we invalidate everything to ensure that if someone changes something that
        /// effects _multiple_ columns, they are updated in the UI asap.
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public override string this[string columnName]
        {
            get 
            {
             	string ret = String.Empty;
            	
                // Gotta refresh _ALL_ columns no matter what, in case group changes or any other element changes
                CommandManager.InvalidateRequerySuggested();

                
                return ret;
            }
        }
	}
}
