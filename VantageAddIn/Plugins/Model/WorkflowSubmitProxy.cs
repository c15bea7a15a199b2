/*
 * Passes each IWorkflowSubmit call unchanged to the channel of a WCF client built on
 * CustomClientBase and returns the service's Guid.
 */
using System;

namespace Obratia.Soa.Application.Pipeline.Plugins.Model
{
    using Vocabulary = Obratia.Soa.Vocabulary;

    /// <summary>
    /// WCF client for the WorkflowSubmit service.
    /// </summary>
    class WorkflowSubmitProxy : Application.Pipeline.Wcf.CustomClientBase<Application.Pipeline.VantageSdk.IWorkflowSubmit>, Application.Pipeline.VantageSdk.IWorkflowSubmit
    {
        /// <summary>
        /// The endpoint is the base address with "WorkflowSubmit" appended as it is, so a base
        /// ending in a slash gives ".../WorkflowSubmit". The endpoint settings come from the file
        /// named by EndPointConfigProperties.
        /// </summary>
        public WorkflowSubmitProxy(string baseServiceAddress)
            : base("WorkflowSubmit", baseServiceAddress + "WorkflowSubmit", EndPointConfigProperties.ConfigFilePathFromAssemblyName)
        { }

        #region IWorkflowSubmit Members
        public Guid SubmitFile(Guid workflowIdentifier, string sourceFilename, Vocabulary.Context context, string jobName)
        {
            return Channel.SubmitFile(workflowIdentifier, sourceFilename, context, jobName);
        }

        /// <summary>
        /// Same as SubmitFile, but also passes the required items.
        /// </summary>
        public Guid SubmitFileAndItems(Guid workflowIdentifier, string sourceFilename, Vocabulary.Context context, Vocabulary.Item[] requiredItems, string jobName)
        {
            return Channel.SubmitFileAndItems(workflowIdentifier, sourceFilename, context, requiredItems, jobName);
        }

        public Guid SubmitBinder(Guid workflowIdentifier, Guid sourceBinderIdentifier, Vocabulary.Context context, string jobName)
        {
            return Channel.SubmitBinder(workflowIdentifier, sourceBinderIdentifier, context, jobName);
        }
        #endregion
    }
}
