/*
 * Gathers the option view models for each settings area over one shared OptionsModel and runs the
 * dialog's Save and Cancel commands. The constructor gives every child the same model instance, so
 * edits made on any tab land in one place. Saving is allowed only while the capture and playout
 * children report CanSave. A save persists the model and applies it to the service browser and
 * link-local route, while Cancel reloads the stored options. Both then ask the dialog to close.
 */
using System.ComponentModel;
using System.Text;
using System.Windows.Input;
using Obratia.Soa.Application.Pipeline.Model;
using Obratia.Soa.Application.Pipeline.Pipeline;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
    /// <summary>
    /// The ViewModel for the main options viewing
    /// </summary>
    public class ApplicationOptionsViewModel : BaseViewModel, IDataErrorInfo
    {
        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        public ApplicationOptionsViewModel(OptionsModel optionsModel, UpdateChecker updateChecker)
        {
            // The model is validated first because every child view model is built from it.
            // updateChecker is not checked here and is passed on unchanged.
            if (null == optionsModel)
                throw new System.ArgumentNullException("optionsModel");

            this.optionsModel = optionsModel;

            // All children receive the same OptionsModel, so they read and write shared state
            // rather than private copies.
            captureOptionsViewModel = new CaptureOptionsViewModel( this.optionsModel );
            deviceOptionsViewModel = new DeviceOptionsViewModel( this.optionsModel );
            playOutOptionsViewModel = new PlayOutOptionsViewModel( this.optionsModel );
            updateOptionsViewModel = new UpdateOptionsViewModel( this.optionsModel, updateChecker );
            discoveryOptionsViewModel = new DiscoveryOptionsViewModel( this.optionsModel );
            securityOptionsViewModel = new SecurityOptionsViewModel( this.optionsModel );
            containerOptionsViewModel = new ContainerOptionsViewModel( this.optionsModel );
            licenseOptionsViewModel = new LicenseOptionsViewModel( this.optionsModel );
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Reference to the capture options
        /// </summary>
        public CaptureOptionsViewModel CaptureOptionsViewModel
        {
            get { return captureOptionsViewModel; }
        }

        /// <summary>
        /// Reference to the device options
        /// </summary>
        public DeviceOptionsViewModel DeviceOptionsViewModel
        {
            get { return deviceOptionsViewModel; }
        }

        /// <summary>
        /// Reference to the playout options
        /// </summary>
        public PlayOutOptionsViewModel PlayOutOptionsViewModel
        {
            get { return playOutOptionsViewModel; }
        }

        /// <summary>
        /// Reference to the update options
        /// </summary>
        public UpdateOptionsViewModel UpdateOptionsViewModel
        {
            get { return updateOptionsViewModel; }
        }

        /// <summary>
        /// Reference to the discovery options
        /// </summary>
        public DiscoveryOptionsViewModel DiscoveryOptionsViewModel
        {
            get { return discoveryOptionsViewModel; }
        }

        /// <summary>
        /// Reference to the security options
        /// </summary>
        public SecurityOptionsViewModel SecurityOptionsViewModel
        {
            get { return securityOptionsViewModel; }
        }

        /// <summary>
        /// Reference to the container options
        /// </summary>
        public ContainerOptionsViewModel ContainerOptionsViewModel
        {
            get { return containerOptionsViewModel; }
        }


        /// <summary>
        /// Reference to the license options
        /// </summary>
        public LicenseOptionsViewModel LicenseOptionsViewModel
        {
            get { return licenseOptionsViewModel; }
        }

        #endregion

        #region Commands

        /// <summary>
        ///  The command to save the options changes
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding gets the
                // same instance.
                if (saveCommand == null)
                {
                    // The can-execute delegate re-reads CanSaveOptions on each query, so Save's
                    // enabled state follows the children's current CanSave values.
                    saveCommand = new RelayCommand(param => OnSaveOptions(),
                                                   param => OnCanSaveOptions());

                }

                return saveCommand;
            }
        }


        /// <summary>
        ///  The command to cancel the options changes
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand(param => OnCancelOptionsChanges());
                }

                return cancelCommand;
            }
        }
        #endregion

        #region Private Helpers

        private bool CanSaveOptions
        {
            get
            {
                // Starts true and ANDs in each child's flag, so one false blocks saving. For
                // example, capture true and playout false gives false. The other children are not
                // consulted.
                bool result = true;

                result &= captureOptionsViewModel.CanSave;
                result &= playOutOptionsViewModel.CanSave;

                return result;
            }
        }

        private bool OnCanSaveOptions()
        {
            return CanSaveOptions;
        }

        private void OnSaveOptions()
        {
            // The condition is checked again here, so nothing is persisted if the state changed
            // after the command was last enabled.
            if (CanSaveOptions)
            {
                // The model is saved first. The service browser and the link-local route are then
                // updated from its current values, and the close request is raised last, after
                // everything has been applied.
                optionsModel.Save();
                MainModel.PipelineServiceBrowser.SetMulticastDnsUtilization( optionsModel.UseBonjour );
                MainModel.PipelineServiceBrowser.SetHttpBrowserUtilization( optionsModel.StaticPipelineList );
                MainModel.UpdateLinkLocalRoute();
                FireRequestClose();
            }
        }


        private void OnCancelOptionsChanges()
        {
            // Reload discards unsaved edits. The last update check date is copied back from the
            // update view model, and the model is saved, so a check made while the dialog was open
            // is kept even on cancel.
            optionsModel.Reload();
            optionsModel.LastUpdateCheck = updateOptionsViewModel.LastCheckDate;
            optionsModel.Save();
            FireRequestClose();
        }

        /// <summary>
        /// Error summary
        /// </summary>
        public string Error
        {
            get
            {
                // Each child error is followed by a line break. Trim removes the blank lines left
                // by empty errors. For example, an empty capture error and a playout error "Bad
                // path" produce just "Bad path", and two empty errors produce "".
                StringBuilder result = new StringBuilder();
                result.AppendLine( captureOptionsViewModel.Error );
                result.AppendLine( playOutOptionsViewModel.Error );

                return result.ToString().Trim();
            }
        }

        /// <summary>
        /// Raises a change notification for Error and always returns an empty string
        /// </summary>
        /// <param name="columnName">the name of the property being validated</param>
        /// <returns>an empty string</returns>
        public string this[string columnName]
        {
            get
            {
                // Every per-property validation query raises a change notification for Error, so
                // the summary is re-read. Returning empty means no error is attached to any single
                // property at this level.
                OnPropertyChanged( new PropertyChangedEventArgs( "Error" ) );
                return string.Empty;
            }
        }

        #endregion

        #region Private Data

        
        private OptionsModel optionsModel;
        /// <summary>
        /// The two command fields stay null until their property getters first create them.
        /// </summary>
        private ICommand saveCommand;
        private ICommand cancelCommand;

        /// <summary>
        /// The child view models are created once in the constructor and never replaced. The public
        /// getters return these same instances.
        /// </summary>
        private CaptureOptionsViewModel captureOptionsViewModel;
        private DeviceOptionsViewModel deviceOptionsViewModel;
        private PlayOutOptionsViewModel playOutOptionsViewModel;
        private UpdateOptionsViewModel updateOptionsViewModel;
        private DiscoveryOptionsViewModel discoveryOptionsViewModel;
        private SecurityOptionsViewModel securityOptionsViewModel;
        private ContainerOptionsViewModel containerOptionsViewModel;
        private LicenseOptionsViewModel licenseOptionsViewModel;
        
        #endregion
    }
}
