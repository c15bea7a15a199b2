using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using Obratia.Soa.Application.Pipeline.Properties;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Obratia.Soa.Application.Pipeline.ViewModel;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Plugins
{
    /// <summary>
    /// The view model for the Avidmxf copy Settings View.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        Publish settings;

        /// <summary>
        /// Creates the view model.
        /// </summary>
        /// <param name="settings">The Workflow Settings node.</param>
        internal SettingsViewModel(Publish settings)
        {
            // Every property reads and writes through this node, so a null node would fail on
            // first access instead of here.
            if (settings == null)
                throw new ArgumentNullException("settings");

            this.settings = settings;
        }

        /// <summary>
        /// Gets the choose output folder command (for Mxf).
        /// </summary>
        /// <value>The choose Mxf output folder command.</value>
        public ICommand ChooseMxfOutputFolder
        {
            get
            {
                if (chooseMxfFolder == null)
                    chooseMxfFolder = new RelayCommand(param => OnChooseFolder(1));
                return chooseMxfFolder;
            }
        }

        /// <summary>
        /// Gets the choose output folder command (for Aaf).
        /// </summary>
        /// <value>The choose Aaf output folder command.</value>
        public ICommand ChooseAafOutputFolder
        {
            get
            {
                if (chooseAafFolder == null)
                    chooseAafFolder = new RelayCommand(param => OnChooseFolder(2));
                return chooseAafFolder;
            }
        }

        /// <summary>
        /// Gets or sets the Mxf copy output folder path.
        /// </summary>
        /// <value>The Mxf copy file path.</value>
        public string MxfCopyFilePath
        {
            get
            {
                var parameter = GetSettingsParameter(ParameterIDs.MxfCopyFilePath);
                // An absent or non-string value reads as null.
                return parameter.Value as string;
            }
            set
            {
                var parameter = GetSettingsParameter(ParameterIDs.MxfCopyFilePath);
                // The check only prevents redundant writes and change events when the text has not
                // changed.
                if (parameter != null && (string)parameter.Value != value)
                {
                    parameter.Value = value;
                    // The event name raised here is "AvidMxfCopyFilePath", which is not this
                    // property's name.
                    OnPropertyChanged(new PropertyChangedEventArgs("AvidMxfCopyFilePath"));
                }
            }
        }

        /// <summary>
        /// Gets or sets the Aaf copy output folder path.
        /// </summary>
        /// <value>The Aaf copy file path.</value>
        public string AafCopyFilePath
        {
            get
            {
                var parameter = GetSettingsParameter(ParameterIDs.AafCopyFilePath);
                return parameter.Value as string;
            }
            set
            {
                var parameter = GetSettingsParameter(ParameterIDs.AafCopyFilePath);
                if (parameter != null && (string)parameter.Value != value)
                {
                    parameter.Value = value;
                    // The event name raised here is "AvidMxfCopyFilePath", which is not this
                    // property's name.
                    OnPropertyChanged(new PropertyChangedEventArgs("AvidMxfCopyFilePath"));
                }
            }
        }

        /// <summary>
        /// Gets the file already exists actions that can be presented to the user.
        /// </summary>
        public ReadOnlyCollection<OptionViewModel<FileAlreadyExistsAction>> FileAlreadyExistsActions
        {
            get
            {
                // The list is built once. Building it also sets SelectedFileAction from the stored
                // setting, so the combo box shows the saved choice on first read.
                if (fileAlreadyExistsActions == null)
                {
                    var actions = new Collection<OptionViewModel<FileAlreadyExistsAction>>();
                    // The items are added in enum order, so list position matches each value's
                    // integer.
                    var option = new OptionViewModel<FileAlreadyExistsAction>(FileAlreadyExistsAction.ReplaceExistingFile, Resources.ReplaceExistingFile);
                    actions.Add(option);
                    option = new OptionViewModel<FileAlreadyExistsAction>(FileAlreadyExistsAction.MakeNewFileNameUnique, Resources.MakeNewVideoNameUnique);
                    actions.Add(option);
                    option = new OptionViewModel<FileAlreadyExistsAction>(FileAlreadyExistsAction.DontCopyTheFile, Resources.DoNotCopy);
                    actions.Add(option);

                    // turn into a read only collection, our view models behave better
                    fileAlreadyExistsActions = new ReadOnlyCollection<OptionViewModel<FileAlreadyExistsAction>>(actions);
                    // find out what the settings indicate and then set the view to display this option
                    foreach (var action in fileAlreadyExistsActions)
                    {
                        var parameter = GetSettingsParameter(ParameterIDs.FileAlreadyExists);
                        // The setting is stored as an int and cast back to the enum. If the stored
                        // integer matches no option, no item is selected.
                        var existing = (FileAlreadyExistsAction)(int)parameter.Value;
                        if (action.Value == existing)
                        {
                            // This setter writes the same value back to the parameter, which
                            // leaves the stored setting unchanged.
                            SelectedFileAction = action;
                        }
                    }
                }
                return fileAlreadyExistsActions;
            }
        }

        /// <summary>
        /// Gets or sets the selected file action, which must be one of the methods in FileAlreadyExistsActions.
        /// </summary>
        public OptionViewModel<FileAlreadyExistsAction> SelectedFileAction
        {
            get { return selectedFileAction; }
            set
            {
                if (selectedFileAction != value)
                {
                    selectedFileAction = value;
                    var parameter = GetSettingsParameter(ParameterIDs.FileAlreadyExists);
                    // The enum is stored as its integer, so 0, 1 and 2 are what persist. Setting
                    // this to null throws here.
                    parameter.Value = (int)selectedFileAction.Value; // the Value is already a enum value
                    OnPropertyChanged(new PropertyChangedEventArgs("SelectedFileAction"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [append date and time].
        /// </summary>
        /// <value><c>true</c> if [append date and time]; otherwise, <c>false</c>.</value>
        public bool? AppendDateAndTime
        {
            get
            {
                var parameter = GetSettingsParameter(ParameterIDs.AppendDateAndTimeToFile);
                // The stored value is a boxed bool, and the cast lifts it to bool? for the
                // CheckBox binding.
                var appendDateTimeValue = (bool?)parameter.Value; // bool
                return appendDateTimeValue;
            }
            set
            {
                var parameter = GetSettingsParameter(ParameterIDs.AppendDateAndTimeToFile);
                var appendDateTime = (bool?)parameter.Value;
                if (appendDateTime != value)
                {
                    // value.Value throws if the CheckBox reports an indeterminate (null) state.
                    parameter.Value = value.Value;
                    OnPropertyChanged(new PropertyChangedEventArgs("AppendDateAndTime"));
                }
            }
        }

        /// <summary>
        /// Gets the parameter from the local settings if it exists,
        /// otherwise creates it using the default list.
        /// </summary>
        private Parameter GetSettingsParameter(Guid paramID)
        {
            Parameter param = null;
            try
            {
                // try to get a parameter from the settings or default values
                //    we need this retry because the setting may not have been defined the first time through
                param = settings.Parameters.FirstOrDefault(parameter => parameter.Identifier == paramID);
            }
            catch
            {
            }
            if (param == null)
            {
                // If the identifier is missing from the settings, a copy of the default entry is
                // added to the settings, so later reads find it there and edits leave the default
                // alone. SingleOrDefault throws if the defaults hold duplicates of the identifier.
                // If there is no default, null is added, and the callers that dereference the
                // result throw.
                param = DefaultParameters.Parameters.SingleOrDefault(parameter => parameter.Identifier == paramID);
                if (param != null)
                    param = new Parameter(param.Name, param.Identifier, param.ValueType) { Value = param.Value };
                settings.Parameters.Add(param);
            }

            return param;
        }
        /// <summary>
        /// Handles the Choose folder button.
        /// This allows the user to change the target folder.
        /// </summary>
        void OnChooseFolder(int folder)
        {
            // raise the event to display the file selection dialog
            this.FireDisplayDialog(folder);
        }

        #region Fields

        ReadOnlyCollection<OptionViewModel<FileAlreadyExistsAction>> fileAlreadyExistsActions;
        OptionViewModel<FileAlreadyExistsAction> selectedFileAction;
        ICommand chooseAafFolder;
        ICommand chooseMxfFolder;

        #endregion
    }

    /// <summary>
    /// The FileAlreadyExistsAction describes how to deal with the case when the target file exists for the Avidmxf copy AddIn.
    /// </summary>
    public enum FileAlreadyExistsAction
    {
        /// <summary>
        /// The Default action is replace the exising file.
        /// </summary>
        ReplaceExistingFile,

        /// <summary>
        /// Make a new file name unique.
        /// </summary>
        MakeNewFileNameUnique,

        /// <summary>
        /// Do not copy the file.
        /// </summary>
        DontCopyTheFile,
    }
}
