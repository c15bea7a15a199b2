/*
 * View model for choosing and activating a workflow on a Vantage host. RefreshWorkflows fetches
 * workflows from the SDK, keeps only Active and Idle ones, and caches the host and port that
 * enable RefreshWorkflowsCommand. The selection is persisted in Settings as SelectedWorkflowId
 * with the workflow name as description, and is restored lazily by the SelectedWorkflow getter,
 * which may fetch the list itself. Activate runs ActivateWorkflow on a background task. Its
 * completion refreshes that workflow's state and puts any error into Message; a new selection or a
 * manual refresh clears it.
 */
using System;
using System.Linq;
using System.Windows.Input;

namespace Obratia.Soa.Application.Pipeline.Plugins.ViewModel
{
    using Obratia.Soa.Application.Pipeline.Plugins.Model;
    using Obratia.Soa.Application.Pipeline.ViewModel;
    using Obratia.Soa.Application.Pipeline.Vocabulary;
    using Obratia.Soa.Vocabulary;
    using WPFExtensions.Collections.ObjectModel;

    public class WorkflowsViewModel : AddInViewModelBase
    {
        /// <summary>
        /// The single collection exposed by Workflows; refreshes clear and refill it in place, so
        /// bindings keep the same instance.
        /// </summary>
        readonly DispatchedObservableCollection<Workflow> workflows = new DispatchedObservableCollection<Workflow>();
        private Workflow selectedWorkflow = null;
        private ICommand refreshWorkflowsCommand;
        /// <summary>
        /// An empty host and port -1 mean no server has been loaded; OnCanRefreshWorkflows tests
        /// exactly these.
        /// </summary>
        private String cachedHost = String.Empty;
        private Int32 cachedPort = -1;
        private ICommand activateSelectedWorkflow;
        private Boolean errorActivatingWorkflow;
        private Workflow activatingWorkflow;


        public WorkflowsViewModel(Publish settings)
            : base(settings, null)
        {
        }

        public System.Collections.Generic.IEnumerable<Workflow> Workflows
        {
            get
            {
                return this.workflows;
            }
        }
        public Workflow SelectedWorkflow
        {
            get
            {
                // With no in-memory selection, the stored ID is resolved against the list. If the
                // list is empty, the workflows are first fetched synchronously from the host and
                // port stored in Settings. If no workflow matches, the selection stays null and
                // the next read tries again, without refetching once the list is non-empty.
                if (this.selectedWorkflow == null)
                {
                    var workflowIdParameter = this.Settings.GetParameter(ParameterIDs.SelectedWorkflowId);
                    var workflowId = workflowIdParameter.Value != null ? (Guid)workflowIdParameter.Value : Guid.Empty;
                    if (workflowId != Guid.Empty)
                    {
                        if (workflows.Count == 0)
                        {
                            var host = this.Settings.GetParameter(ParameterIDs.Host);
                            var port = this.Settings.GetParameter(ParameterIDs.Port);
                            // The unboxing cast needs the stored Port value to be a UInt32, as its
                            // default 8676u is.
                            this.RefreshWorkflows(host.ValueString, (UInt32)port.Value);
                        }
                        this.selectedWorkflow = this.Workflows.FirstOrDefault(workflow => workflow.Identifier == workflowId);
                    }
                }
                return this.selectedWorkflow;
            }
            set
            {
                if (this.selectedWorkflow != value)
                {
                    this.selectedWorkflow = value;
                    // A null selection is persisted as Guid.Empty with an empty description, and
                    // the stored ID reads as "nothing selected".
                    var identifier = this.selectedWorkflow != null ? this.selectedWorkflow.Identifier : Guid.Empty;
                    var description = this.selectedWorkflow != null ? this.selectedWorkflow.Name : String.Empty;
                    this.Settings.SetParameter(ParameterIDs.SelectedWorkflowId, identifier, description);
                    this.ClearActivateWorkflowError();
                    OnPropertyChanged("SelectedWorkflow");
                    // These properties all derive from the selection, so they are re-raised
                    // together.
                    this.OnPropertyChanged("IsSelectedWorkflowIdle");
                    this.OnPropertyChanged("ShowWarningMessage");
                    this.OnPropertyChanged("WarningMessage");
                }
            }
        }
        /// <summary>
        /// Returns true if the selected workflow is capable of being activated.
        /// </summary>
        public Boolean IsSelectedWorkflowIdle
        {
            get
            {
                // True only for a selected workflow in the Idle state.
                var isIdle = false;
                if (this.SelectedWorkflow != null && this.SelectedWorkflow.Status == ProcedureState.Idle)
                {
                    isIdle = true;
                }
                return isIdle;
            }
        }
        public Boolean ShowWarningMessage
        {
            get
            {
                // True when the selected workflow is not Active, whatever its other state.
                return this.NonActiveWorkflowSelected;
            }
        }
        public String WarningMessage
        {
            get
            {
                // Empty unless the warning shows; otherwise "Warning: " followed by the reason.
                var message = String.Empty;
                if (this.ShowWarningMessage)
                {
                    message = "Warning: ";
                    if (this.NonActiveWorkflowSelected)
                    {
                        message += "The workflow must be active during capture in order for a job to be submitted.";
                    }
                }
                return message;
            }
        }
        public ICommand RefreshWorkflowsCommand
        {
            get
            {
                if (refreshWorkflowsCommand == null)
                {
                    // Created once on first read; it can execute only after a successful
                    // RefreshWorkflows or before Clear.
                    refreshWorkflowsCommand = new RelayCommand(param => OnRefreshWorkflowsCommand(), param => OnCanRefreshWorkflows());
                }
                return refreshWorkflowsCommand;
            }
        }
        /// <summary>
        /// Refreshes the Workflows from Vantage job submit service.
        /// </summary>
        public void RefreshWorkflows(String host, UInt32 port)
        {
            // The host and port are cached only after GetWorkflows returns, so a failing call
            // leaves the previous cache. The port is cast to Int32 for caching; a port above
            // Int32.MaxValue wraps negative, for example 4294967295 becomes -1, which disables the
            // refresh command.
            Sdk.Initialize(host, port);
            var workflows = Sdk.GetWorkflows();
            var filteredWorkflows = workflows.Where(workflow => workflow.Status == ProcedureState.Active || workflow.Status == ProcedureState.Idle);
            this.workflows.Clear();
            this.workflows.AddRange(filteredWorkflows);
            this.CacheHostAndPort(host, (Int32)port);
        }
        /// <summary>
        /// Clear the Workflows from Vantage job submit service, which also removes the SelectedWorkflow.
        /// </summary>
        public void Clear()
        {
            // Setting SelectedWorkflow to null goes through its setter, so Guid.Empty is persisted
            // and the activation error is cleared. Resetting the cache disables the refresh
            // command.
            this.workflows.Clear();
            this.SelectedWorkflow = null;
            this.CacheHostAndPort(String.Empty, -1);
        }

        private Boolean NonActiveWorkflowSelected
        {
            get
            {
                var nonActive = false;
                if (this.SelectedWorkflow != null && this.SelectedWorkflow.Status != ProcedureState.Active)
                {
                    nonActive = true;
                }
                return nonActive;
            }
        }
        private Boolean OnCanRefreshWorkflows()
        {
            // Mirrors the "no server loaded" markers set by the field defaults and by Clear.
            return !String.IsNullOrEmpty(this.cachedHost) && this.cachedPort > -1;
        }
        private void OnRefreshWorkflowsCommand()
        {
            // Re-checked here because Execute can be invoked without a prior CanExecute check.
            if (this.OnCanRefreshWorkflows())
            {
                this.RefreshWorkflows(this.cachedHost, (UInt32)this.cachedPort);
                this.ClearActivateWorkflowError();
            }
        }

        private void CacheHostAndPort(String host, Int32 port)
        {
            this.cachedHost = host;
            this.cachedPort = port;
        }

        /// <summary>
        /// Gets a command to set a workflow active.
        /// </summary>
        public ICommand Activate
        {
            get
            {
                if (this.activateSelectedWorkflow == null)
                {
                    // Created once on first read; availability follows
                    // CanActivateSelectedWorkflow.
                    this.activateSelectedWorkflow = new RelayCommand(param => this.OnActivateSelectedWorkflow(), param => this.CanActivateSelectedWorkflow());
                }
                return activateSelectedWorkflow;
            }
        }
        private void OnActivateSelectedWorkflow()
        {
            if (this.CanActivateSelectedWorkflow())
            {
                var workflow = this.SelectedWorkflow;
                // The workflow is captured so completion refreshes the one that was activated even
                // if the selection changes meanwhile.
                this.activatingWorkflow = workflow;
                this.StartBackgroundTask(param => this.OnActivateSelectedWorkflow_Async(workflow), this.OnActivateSelectedWorkflow_Completed);
            }
        }
        private void OnActivateSelectedWorkflow_Async(Object workflow)
        {
            var selectedWorkflow = workflow as Workflow;
            // Runs on the background task, with the workflow passed in as an Object.
            this.Sdk.ActivateWorkflow(selectedWorkflow.Identifier);
        }
        private void OnActivateSelectedWorkflow_Completed(BackgroundTaskCompletedResult result)
        {
            // State is refreshed on success and on error, so Status reflects what the host now
            // reports.
            this.activatingWorkflow.RefreshWorkflowState();
            if (result.Error != null)
            {
                this.Message = this.ErrorToUserMessage(result.Error);
                this.errorActivatingWorkflow = true;
            }
        }
        private Boolean CanActivateSelectedWorkflow()
        {
            // Also requires the base view model not to be busy, which blocks a second activation
            // while one is running.
            return this.SelectedWorkflow != null && this.SelectedWorkflow.Status == ProcedureState.Idle && !this.IsBusy;
        }
        private void ClearActivateWorkflowError()
        {
            // Message is cleared only when an activation error set it, so other messages are left
            // untouched.
            if (this.errorActivatingWorkflow)
            {
                this.errorActivatingWorkflow = false;
                this.Message = String.Empty;
            }
        }
    }
}
