/*
 * Backs the Vantage settings editor. Host and Port read and write the Publish settings passed in.
 * The connect command refreshes the workflow list in the background and marks the domain connected
 * if no error occurs, and disconnect clears the list. EnableConnectionControls combines the
 * connection state with the base class's busy flag and decides which of the two commands can run.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
    using System;
    using System.Windows.Input;
    using Obratia.Soa.Application.Pipeline.ViewModel;
    using Obratia.Soa.Application.Pipeline.Vocabulary;

    /// <summary>
    /// View model of the settings editor: host and port of the Vantage domain, connect and
    /// disconnect, and the workflow and job folder view models it owns.
    /// </summary>
    public class VantageAddInViewModel : AddInViewModelBase
    {
        private readonly WorkflowsViewModel workflowsViewModel;
        private readonly FilePathViewModel filePathViewModel;
        /// <summary>
        /// This flag changes only through SetConnected.
        /// </summary>
        private Boolean isConnectedToDomain;
        private ICommand connectToDomainCommand;
        private ICommand disconnectFromDomainCommand;

        internal VantageAddInViewModel(Publish settings)
            : base(settings, null)
        {
            // Both child view models get the same settings object, so their edits land in the
            // Publish this view model reads.
            this.workflowsViewModel = new WorkflowsViewModel(settings);
            this.filePathViewModel = new FilePathViewModel(settings);
        }

        public String Host
        {
            get
            {
                // If the stored value is not a string, the as cast gives null.
                return this.Settings.GetParameter(ParameterIDs.Host).Value as String;
            }
            set
            {
                // Comparing with the current value first avoids a settings write and a
                // PropertyChanged event when a binding sends back the same value.
                if (this.Host != value)
                {
                    this.Settings.SetParameter(ParameterIDs.Host, value);
                    OnPropertyChanged("Host");
                }
            }
        }

        /// <summary>
        /// The port is stored as a boxed uint, which the view's converter expects.
        /// </summary>
        public UInt32 Port
        {
            get
            {
                // The unboxing cast throws InvalidCastException if anything other than a boxed
                // UInt32 is stored, for example a boxed int. The setter stores value as UInt32,
                // which keeps that rule.
                return (UInt32)this.Settings.GetParameter(ParameterIDs.Port).Value;
            }
            set
            {
                if (this.Port != value)
                {
                    this.Settings.SetParameter(ParameterIDs.Port, value);
                    OnPropertyChanged("Port");
                }
            }
        }

        public Boolean EnableConnectionControls
        {
            // During a connect, IsBusy makes this false. Once connected, it stays false until
            // disconnect.
            get { return !this.isConnectedToDomain && !this.IsBusy; }
        }

        public ICommand ConnectToDomain
        {
            get
            {
                if (this.connectToDomainCommand == null)
                {
                    // The command is created on first access and reused afterwards, so bindings
                    // always see the same instance.
                    this.connectToDomainCommand = new RelayCommand(param => this.OnConnectToDomain(), param => this.EnableConnectionControls);
                }
                return this.connectToDomainCommand;
            }
        }

        public ICommand DisconnectFromDomain
        {
            get
            {
                if (this.disconnectFromDomainCommand == null)
                {
                    // Disconnect can run exactly when connect cannot.
                    this.disconnectFromDomainCommand = new RelayCommand(param => this.OnDisconnectFromDomain(), param => !this.EnableConnectionControls);
                }
                return this.disconnectFromDomainCommand;
            }
        }

        public WorkflowsViewModel WorkflowsViewModel
        {
            get { return this.workflowsViewModel; }
        }

        public FilePathViewModel FilePathViewModel
        {
            get { return this.filePathViewModel; }
        }

        protected override void OnIsBusyChanged()
        {
            // A change in the busy state changes EnableConnectionControls, so the view is
            // notified.
            OnPropertyChanged("EnableConnectionControls");
        }

        protected override void OnDisposing()
        {
            // This class owns the child view models, so they are disposed before the base class
            // cleans up.
            this.workflowsViewModel.Dispose();
            this.filePathViewModel.Dispose();
            base.OnDisposing();
        }

        private void OnConnectToDomain()
        {
            this.Message = "Connecting...";
            // The lambda reads Host and Port when the background task runs, not when the command
            // fires.
            this.StartBackgroundTask(param => this.workflowsViewModel.RefreshWorkflows(this.Host, this.Port), this.OnConnectToDomainCompleted);
        }

        private void OnConnectToDomainCompleted(BackgroundTaskCompletedResult result)
        {
            // The domain counts as connected only when the task finished without an error. The
            // message from ErrorToUserMessage replaces "Connecting..." in both outcomes.
            this.SetConnected(result.Error == null);
            this.Message = this.ErrorToUserMessage(result.Error);
        }

        private void OnDisconnectFromDomain()
        {
            this.workflowsViewModel.Clear();
            this.SetConnected(false);
        }

        private void SetConnected(Boolean connected)
        {
            // The notification is raised even when the value does not change.
            this.isConnectedToDomain = connected;
            OnPropertyChanged("EnableConnectionControls");
        }
    }
}
