/*
 * Exposes the IWorkflow operations as a client object whose members pass each call straight to the
 * base class's Channel. It covers the item and variable requirements of a workflow, its jobs, its
 * state, and turning it on or off. Construction mirrors DomainProxy: the endpoint name and address
 * suffix are "Workflow", and the configuration path is either the assembly-derived default or one
 * the caller supplies.
 */
using System;

namespace Obratia.Soa.Application.Pipeline.Plugins.Model
{
    using Vocabulary = Obratia.Soa.Vocabulary;

    /// <summary>
    /// WCF client for the Workflow service.
    /// </summary>
    class WorkflowProxy : Application.Pipeline.Wcf.CustomClientBase<Application.Pipeline.VantageSdk.IWorkflow>, Application.Pipeline.VantageSdk.IWorkflow
    {

        public WorkflowProxy(string baseServiceAddress)
            : base("Workflow", baseServiceAddress + "Workflow", EndPointConfigProperties.ConfigFilePathFromAssemblyName)
        { }

        public WorkflowProxy(string baseServiceAddress, string configFilePath)
            : base("Workflow", baseServiceAddress + "Workflow", configFilePath)
        { }

        #region IWorkflow Members
        public Vocabulary.Item[] GetWorkflowItemRequirements(Guid identifier)
        {
            return Channel.GetWorkflowItemRequirements(identifier);
        }

        public Vocabulary.Context GetWorkflowVariableRequirements(Guid identifier)
        {
            return Channel.GetWorkflowVariableRequirements(identifier);
        }

        /// <summary>
        /// The filter is forwarded unchanged along with the workflow's Guid.
        /// </summary>
        public Application.Pipeline.VantageSdk.JobType[] GetJobsForWorkflow(Guid identifier, Application.Pipeline.VantageSdk.WorkflowJobQualifierType filter)
        {
            return Channel.GetJobsForWorkflow(identifier, filter);
        }

        public Obratia.Soa.ProcedureState GetWorkflowState(Guid identifier)
        {
            return Channel.GetWorkflowState(identifier);
        }

        /// <summary>
        /// Activate and Deactivate return nothing, so a caller that needs the resulting state can
        /// query it afterwards with GetWorkflowState.
        /// </summary>
        public void Activate(Guid identifier)
        {
            Channel.Activate(identifier);
        }

        public void Deactivate(Guid identifier)
        {
            Channel.Deactivate(identifier);
        }
        #endregion
    }
}
