/*
 * Exposes an options model's preroll and postroll values for binding, writing through to the model
 * and raising change notifications only when a value differs. Validation reports no errors, and
 * each per-column validation query asks WPF to re-check command availability.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    public class DeviceOptionsViewModel : OptionsViewModel
    {
		public DeviceOptionsViewModel(Model.OptionsModel optionsModel) 
            : base(optionsModel)
        {}

        public int Preroll
        {
            get
            {
                return OptionsModel.Preroll;
            }
            set
            {
                // Equal values are skipped, so setting 5 over 5 raises no notification.
                if (OptionsModel.Preroll != value)
                {
                    OptionsModel.Preroll = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Preroll"));
                }
            }
        }
	
        public int Postroll
        {
            get
            {
                return OptionsModel.Postroll;
            }
            set
            {
                if (OptionsModel.Postroll != value)
                {
                    OptionsModel.Postroll = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Postroll"));
                }
            }
        }

        public override bool CanSave
        {
            // Error returns an empty string here, so Trim gives empty and CanSave is true.
            get { return string.IsNullOrEmpty(this.Error.Trim()); }
        }

        public override string Error
        {
            get { return string.Empty; }
        }

        public override string this[string columnName]
        {
            get
            {
                // Each binding validation query makes CommandManager re-evaluate CanExecute on
                // bound commands.
                CommandManager.InvalidateRequerySuggested();
                return string.Empty;
            }
        }
    }
}
