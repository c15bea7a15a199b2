namespace Obratia.Soa.Application.Pipeline.Plugins
{
    using Obratia.Soa.Application.Pipeline.ViewModel;
    using Obratia.Soa.Application.Pipeline.Vocabulary;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using Obratia.Soa.Vocabulary;

    /// <summary>
    /// Action that is taken if a file already exists.
    /// </summary>
    public enum FileAlreadyExistsAction
    {
        /// <summary>
        /// The file copy gives the new file the same name as the existing one and replaces the old one with the new file
        /// </summary>
        ReplaceExistingFile,

        /// <summary>
        /// The file copy gives the new file a unique name by adding a number to the end of the file.
        /// </summary>
        MakeNewFileNameUnique,

        /// <summary>
        /// The file copy does not copy the file to the folder
        /// </summary>
        DontCopyTheFile
    }

    /// <summary>
    /// A container to help interaction between the FileCopySettingsControl
    /// and the FileCopy settings model
    /// </summary>    
    public class SettingsViewModel : BaseViewModel
    {
        #region Private Fields 

        private Publish settings;
        private ReadOnlyCollection<OptionViewModel<FileAlreadyExistsAction>> fileAlreadyExistsActions;
        private OptionViewModel<FileAlreadyExistsAction> selectedFileAction;
        private ICommand chooseFolder;

        #endregion Private Fields 

        #region Constructors 

        /// <summary>
        /// The settings object is required because every property reads and writes its parameters
        /// through it.
        /// </summary>
        internal SettingsViewModel(Publish settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            this.settings = settings;
        }

        #endregion Constructors 

        #region Public Properties 

        /// <summary>
        /// Gets a command used for the file chooser button
        /// </summary>
        public ICommand ChooseOutputFolder
        {
            get
            {
                if (this.chooseFolder == null)
                {
                    // The command is created on first use and reused afterwards, so every binding
                    // shares one instance.
                    this.chooseFolder = new RelayCommand(param => this.OnChooseFolder());
                }

                return this.chooseFolder;
            }
        }

        /// <summary>
        /// Gets or sets the path to copy the file to
        /// </summary>
        public string CopyFilePath
        {
            get
            {
                Parameter parameter = this.GetSettingsParameter(ParameterIDs.CopyFilePath);

                string result = parameter.Value as string;

                return result;
            }

            set
            {
                Parameter parameter = this.GetSettingsParameter(ParameterIDs.CopyFilePath);

                // A write only happens, and only raises CopyFilePath, when the text actually
                // differs, so re-assigning the same path from the binding raises no extra change.
                if (parameter != null && (string)parameter.Value != value)
                {
                    parameter.Value = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("CopyFilePath"));
                }
            }
        }

        /// <summary>
        /// Gets a collection of the actions that can be taken if a file already exists in the chosen directory.
        /// </summary>
        public ReadOnlyCollection<OptionViewModel<FileAlreadyExistsAction>> FileAlreadyExistsActions
        {
            get
            {
                if (this.fileAlreadyExistsActions == null)
                {
                    // The options are built once, on first read, in enum order; a bound list shows
                    // them in this order.
                    Collection<OptionViewModel<FileAlreadyExistsAction>> collection = new Collection<OptionViewModel<FileAlreadyExistsAction>>();

                    var item = new OptionViewModel<FileAlreadyExistsAction>(FileAlreadyExistsAction.ReplaceExistingFile, Properties.Resources.ReplaceExistingFile);
                    collection.Add(item);

                    item = new OptionViewModel<FileAlreadyExistsAction>(FileAlreadyExistsAction.MakeNewFileNameUnique, Properties.Resources.MakeNewVideoNameUnique);
                    collection.Add(item);

                    item = new OptionViewModel<FileAlreadyExistsAction>(FileAlreadyExistsAction.DontCopyTheFile, Properties.Resources.DoNotCopy);
                    collection.Add(item);

                    // The field is assigned before the selection loop so that anything reacting to
                    // the SelectedFileAction change and reading this property gets the cached list
                    // instead of building it again.
                    this.fileAlreadyExistsActions = new ReadOnlyCollection<OptionViewModel<FileAlreadyExistsAction>>(collection);
                    
                    // Select the action that was last saved in settings
                    foreach (var viewModel in this.fileAlreadyExistsActions)
                    {
                        // The parameter is read inside the loop, so it is fetched and converted
                        // once for each of the three options.
                        var parameter = this.GetSettingsParameter(ParameterIDs.FileAlreadyExists);
                        // The stored value is unboxed as Int32 and then cast to the enum, so it
                        // must hold a boxed int; an integer outside the three defined actions
                        // selects nothing and leaves SelectedFileAction null.
                        Int32 intValue = (Int32)parameter.Value;
                        FileAlreadyExistsAction action = (FileAlreadyExistsAction)intValue;

                        if (viewModel.Value == action)
                        {
                            // Setting the property here also writes the same value back to the
                            // parameter and raises SelectedFileAction, which keeps a bound
                            // selector in step with the saved setting on first display.
                            this.SelectedFileAction = viewModel;
                        }
                    }
                }
                
                return this.fileAlreadyExistsActions;
            }
        }

        /// <summary>
        /// Gets or sets the action that is taken if a file already exists.
        /// </summary>
        public OptionViewModel<FileAlreadyExistsAction> SelectedFileAction
        {
            get
            {
                return this.selectedFileAction;
            }

            set
            {
                if (this.selectedFileAction != value)
                {
                    this.selectedFileAction = value;
                    var parameter = this.GetSettingsParameter(ParameterIDs.FileAlreadyExists);

                    // The action is stored as its Int32 value, the same form the option list reads
                    // back when it selects the saved action.
                    parameter.Value = (Int32)this.selectedFileAction.Value;

                    this.OnPropertyChanged(new PropertyChangedEventArgs("SelectedFileAction"));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the output file should have the current timestamp appended to its
        /// name, preceded by an underscore.
        /// </summary>
        public Boolean? AppendDateAndTime
        {
            get
            {
                Parameter parameter = this.GetSettingsParameter(ParameterIDs.AppendDateAndTimeToFile);

                return (Boolean?)parameter.Value;
            }

            set
            {
                Parameter parameter = this.GetSettingsParameter(ParameterIDs.AppendDateAndTimeToFile);

                // The stored value is compared as a nullable bool; an equal value, including two
                // nulls, leaves the parameter untouched.
                if ((Boolean?)parameter.Value != value)
                {
                    // Only the bool inside the nullable is stored.
                    parameter.Value = value.Value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs("AppendDateAndTime"));
                }
            }
        }

        #endregion Public Properties 

        #region Private Methods 

        /// <summary>
        /// Gets a parameter from settings with the paramID.  If the parameter does not exist, it is created
        /// based on the defaults.
        /// </summary>
        private Parameter GetSettingsParameter(Guid paramID)
        {
            Parameter result = null;
            try
            {
                // Any exception while searching the stored parameters is swallowed and treated
                // like a missing entry, so the lookup falls through to the defaults instead of
                // failing the settings screen.
                result = this.settings.Parameters.FirstOrDefault(parameter => parameter.Identifier == paramID);
            }
            catch
            {
                // the event parameters get messed up most of the time since the Configuration.xml file isn't changed to match the 
                // list that are put into Parameters.xml. This will cause an exception if the parameterName is in Parameters.xml but 
                // not Configuration.xml..  So I just want to check to see if it is in the parameter.Value and if it fails have the 
                // failure be caught here so it doesn't crash.  This includes having to check the (if parameter != null)
            }

            // A parameter absent from the settings is copied from DefaultParameters and added to
            // this settings object, so later reads and writes find and change that same instance
            // rather than the default each time.
            if (result == null)
            {
                // 1) Take a copy of it from the defaults
                var defaultParam = DefaultParameters.Parameters.SingleOrDefault(parameter => parameter.Identifier == paramID);
                result = defaultParam == null ? null : new Parameter(defaultParam.Name, defaultParam.Identifier, defaultParam.ValueType) { Value = defaultParam.Value };

                // 2) Add the param to this settings object so it doesn't have to look for it in default.
                this.settings.Parameters.Add(result);

                // It will not be selected by the user, and we want it to be added to the configuration.xml
                // but we also know the defaults right now.
            }

            return result;
        }

        /// <summary>
        /// Calls the event handler that makes the developers dialog open
        /// </summary>
        private void OnChooseFolder()
        {
            // ChooseOutputFolderDialog will be a dialog and 
            // any string contained in the OpenDialog.FileName will be placed into the txtBox
            this.FireDisplayDialog(null);
            return;
        }

        #endregion Private Methods 
    }
}
