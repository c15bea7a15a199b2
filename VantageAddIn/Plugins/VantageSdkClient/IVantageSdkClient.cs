/*
 * Declares the operations the add-in needs from the SDK client: connect by host, or by host and
 * port, and list workflows. It reads one workflow's state, variables and items by Guid, submits a
 * file to a workflow with variables, optional required items and a job title, and activates a
 * workflow.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins.VantageSdkClient
{
    using System;
    using Model = Obratia.Soa.Application.Pipeline.Plugins.Model;

    using Obratia.Soa.Application.Pipeline.VantageSdk;
    using Vocabulary = Obratia.Soa.Vocabulary;

    public interface IVantageSdkClient
    {
        string SdkUrl { get; }
        void Initialize(string host);

        void Initialize(string host, uint port);

        Model.Workflow[] GetWorkflows();

        Obratia.Soa.ProcedureState GetWorkflowState(Guid identifier);

        Vocabulary.ConditionList GetWorkflowVariables(Guid identifier);

        Vocabulary.ItemList GetWorkflowItems(Guid identifier);

        Guid Submit(Guid workflowIdentifier, string filePath, Vocabulary.ConditionList variables, string jobTitle);

        Guid Submit(Guid workflowIdentifier, string filePath, Vocabulary.ConditionList variables, Vocabulary.ItemList requiredItems, string jobTitle);

        void ActivateWorkflow(Guid workflowIdentifier);
    }
}
