using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Pipeline;
using System.Reflection;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{

    /// <summary>
    /// View model associated with the UpdateOptionsControl
    /// </summary>
    public class UpdateOptionsViewModel : OptionsViewModel
    {
        /// <summary>
        /// Creates a new UpdateOptionsViewModel
        /// </summary>
        /// <param name="optionsModel"></param>
        /// <param name="updateChecker"></param>
        public UpdateOptionsViewModel(OptionsModel optionsModel, UpdateChecker updateChecker)
            : base(optionsModel)
        {
            if (updateChecker == null)
            {
                throw new ArgumentNullException("updateChecker");
            }

            this.updateChecker = updateChecker;
            // A local copy, refreshed only when a check started here completes.
            lastCheckDate = optionsModel.LastUpdateCheck;
        }

        /// <summary>
        /// Command to check for an update
        /// </summary>
        public ICommand CheckForUpdateCommand
        {
            get
            {
                if (checkForUpdateCommand == null)
                {
                    checkForUpdateCommand = new RelayCommand(
                        param => OnCheckForUpdate(),
                        param => OnCanCheckForUpdate());
                }
                return checkForUpdateCommand;
            }
        }

        /// <summary>
        /// A collection of viewmodels for each of the UpdateCheckInterval enums
        /// </summary>
        public ReadOnlyCollection<OptionViewModel<UpdateCheckInterval>> UpdateCheckIntervals
        {
            get
            {
                // Built once on first read. Selecting the stored interval happens as a side
                // effect, so SelectedUpdateCheckInterval stays null until this list is read. A
                // stored value matching no enum member selects nothing.
                if (updateCheckIntervals == null)
                {
                    Collection<OptionViewModel<UpdateCheckInterval>> intervals =
                        new Collection<OptionViewModel<UpdateCheckInterval>>();

                    UpdateCheckInterval[] intervalValues = (UpdateCheckInterval[])Enum.GetValues(typeof(UpdateCheckInterval));
                    foreach (UpdateCheckInterval value in intervalValues)
                    {
                        OptionViewModel<UpdateCheckInterval> option =
                            new OptionViewModel<UpdateCheckInterval>(value, value.ToString(), intervals);
                        intervals.Add(option);

                        if (value == OptionsModel.UpdateCheckInterval)
                        {
                            SelectedUpdateCheckInterval = option;
                        }
                    }

                    updateCheckIntervals = new ReadOnlyCollection<OptionViewModel<UpdateCheckInterval>>(intervals);
                }

                return updateCheckIntervals;
            }
        }

        /// <summary>
        /// The SelectedUpdateCheckInterval viewmodel
        /// </summary>
        public OptionViewModel<UpdateCheckInterval> SelectedUpdateCheckInterval
        {
            get
            {
                return selectedUpdateCheckInterval;
            }
            set
            {
                if (selectedUpdateCheckInterval != value)
                {
                    // Writes straight through to OptionsModel, with no separate save step. A null
                    // value throws when .Value is read.
                    selectedUpdateCheckInterval = value;
                    OptionsModel.UpdateCheckInterval = selectedUpdateCheckInterval.Value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("SelectedUpdateCheckInterval"));
                }
            }
        }

        /// <summary>
        /// A display of the current version
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                // The assembly containing this code, which is not necessarily the entry
                // executable.
                Assembly assembly = Assembly.GetExecutingAssembly();

                // grab informational version, if it is available, otherwise use strict version
                object[] attributes = assembly.GetCustomAttributes(
                    typeof(AssemblyInformationalVersionAttribute), false);
                // Both parts fall back to the assembly version, so the result reads "informational
                // (file)" either way.
                string informationalVersion = assembly.
                    GetName().Version.ToString();

                if (attributes != null && attributes.Length > 0)
                {
                    informationalVersion =
                        ((AssemblyInformationalVersionAttribute)attributes[0]).InformationalVersion;
                }

                // grab file version, if it is available
                attributes = assembly.GetCustomAttributes(
                    typeof(AssemblyFileVersionAttribute), false);
                string fileVersion = assembly.
                    GetName().Version.ToString();

                if (attributes != null && attributes.Length > 0)
                {
                    fileVersion =
                        ((AssemblyFileVersionAttribute)attributes[0]).Version;
                }

                string currentVersion = informationalVersion + " (" + fileVersion + ")";

                return currentVersion;
            }
        }

        /// <summary>
        /// A string to display to the user for the last date the update was checked
        /// </summary>
        public string LastCheckDateString
        {
            get
            {
                // Formatted in local culture. An unset check date formats as DateTime.MinValue.
                string date = lastCheckDate.ToLongDateString();
                string time = lastCheckDate.ToLongTimeString();
                return date + ", " + time;
            }
        }

        /// <summary>
        /// A DateTime instance for the last date the update was checked
        /// </summary>
        public DateTime LastCheckDate
        {
            get { return lastCheckDate; }
        }

        /// <summary>
        /// Whether the check-for-update command can execute
        /// </summary>
        private bool CanCheckForUpdate
        {
            get
            {
                return !updateChecker.IsBusy;
            }
        }

        private void OnCheckForUpdate()
        {
            if (CanCheckForUpdate)
            {
                // The handler is attached per request and detached in the completion handler. The
                // busy check keeps a second one from attaching while a check is running.
                updateChecker.UpdateCheckCompleted +=
                    new UpdateCheckCompletedHandler(OnCheckForUpdateCompleted);
                updateChecker.AsyncCheckForUpdate();
            }
        }

        private void OnCheckForUpdateCompleted(object sender, UpdateCheckCompletedEventArgs args)
        {
            // Detached first, so completions of checks started elsewhere do not reach this view
            // model.
            updateChecker.UpdateCheckCompleted -= OnCheckForUpdateCompleted;

            // The check date is recorded even when the result carries an error.
            OptionsModel.LastUpdateCheck = args.Result.CheckDate;
            lastCheckDate = args.Result.CheckDate;
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("LastCheckDateString"));

            // send an eventargs to the control that are associated with a dialog/specific viewmodel
            FireDisplayDialog(new UpdateCheckResultsViewModel(args.Result));
        }

        private bool OnCanCheckForUpdate()
        {
            return CanCheckForUpdate;
        }

        /// <summary>
        /// Override for dirty checking in the base class
        /// </summary>
        public override bool CanSave
        {
            get
            {
                // Saving is always allowed, whatever has changed.
                return true;
            }
        }

        /// <summary>
        /// Override for validation checking in the base class
        /// </summary>
        public override string Error
        {
            // No validation errors are ever reported, here or per column.
            get { return string.Empty; }
        }

        /// <summary>
        /// Override for validation checking in the base class
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public override string this[string columnName]
        {
            get { return string.Empty; }
        }

        private ReadOnlyCollection<OptionViewModel<UpdateCheckInterval>> updateCheckIntervals;
        private OptionViewModel<UpdateCheckInterval> selectedUpdateCheckInterval;
        private ICommand checkForUpdateCommand;
        private UpdateChecker updateChecker;
        private DateTime lastCheckDate;
    }
}
