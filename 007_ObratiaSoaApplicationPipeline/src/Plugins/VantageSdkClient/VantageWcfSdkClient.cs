namespace Obratia.Soa.Application.Pipeline.Plugins.VantageSdkClient
{
    using System;
    using System.Linq;
    using Obratia.Soa.Application.Pipeline.Plugins.Model;
    using Vocabulary = Obratia.Soa.Vocabulary;

    /// <summary>
    /// Vantage SDK client built on the WCF proxies. Each call opens a new proxy on SdkUrl, so a new
    /// Initialize takes effect on the next call; the proxy is closed, then aborted on every exit.
    /// </summary>
    public class VantageWcfSdkClient : IVantageSdkClient
    {
        private const uint DEFAULTPORT = 8676;

        private static readonly VantageWcfSdkClient instance = new VantageWcfSdkClient();

        private string host = string.Empty;

        private uint port = DEFAULTPORT;

        private VantageWcfSdkClient()
        {
        }

        public static VantageWcfSdkClient Instance
        {
            get { return VantageWcfSdkClient.instance; }
        }

        public string SdkUrl
        {
            get { return "http://" + this.host + ":" + this.port + "/"; }
        }

        public void Initialize(string host)
        {
            this.Initialize(host, VantageWcfSdkClient.DEFAULTPORT);
        }

        public void Initialize(string host, uint port)
        {
            this.host = host;
            this.port = port;
        }

        public Workflow[] GetWorkflows()
        {
            DomainProxy proxy = new DomainProxy(this.SdkUrl);
            try
            {
                Vocabulary.Procedure[] procedures = proxy.GetWorkflows();
                proxy.Close();
                return procedures.Select(procedure => new Workflow(procedure)).ToArray();
            }
            finally
            {
                proxy.Abort();
            }
        }

        public ProcedureState GetWorkflowState(Guid identifier)
        {
            WorkflowProxy proxy = new WorkflowProxy(this.SdkUrl);
            try
            {
                ProcedureState state = proxy.GetWorkflowState(identifier);
                proxy.Close();
                return state;
            }
            finally
            {
                proxy.Abort();
            }
        }

        public Vocabulary.ConditionList GetWorkflowVariables(Guid identifier)
        {
            WorkflowProxy proxy = new WorkflowProxy(this.SdkUrl);
            try
            {
                Vocabulary.Context context = proxy.GetWorkflowVariableRequirements(identifier);
                proxy.Close();
                return context.Conditions;
            }
            finally
            {
                proxy.Abort();
            }
        }

        public Vocabulary.ItemList GetWorkflowItems(Guid identifier)
        {
            WorkflowProxy proxy = new WorkflowProxy(this.SdkUrl);
            try
            {
                Vocabulary.ItemList items = new Vocabulary.ItemList();
                foreach (Vocabulary.Item item in proxy.GetWorkflowItemRequirements(identifier))
                {
                    items.Add(item);
                }
                proxy.Close();
                return items;
            }
            finally
            {
                proxy.Abort();
            }
        }

        public Guid Submit(Guid workflowIdentifier, string filePath, Vocabulary.ConditionList variables, string jobTitle)
        {
            WorkflowSubmitProxy proxy = new WorkflowSubmitProxy(this.SdkUrl);
            try
            {
                Guid job = proxy.SubmitFile(workflowIdentifier, filePath, new Vocabulary.Context { Conditions = variables }, jobTitle);
                proxy.Close();
                return job;
            }
            finally
            {
                proxy.Abort();
            }
        }

        public Guid Submit(Guid workflowIdentifier, string filePath, Vocabulary.ConditionList variables, Vocabulary.ItemList requiredItems, string jobTitle)
        {
            WorkflowSubmitProxy proxy = new WorkflowSubmitProxy(this.SdkUrl);
            try
            {
                Guid job = proxy.SubmitFileAndItems(workflowIdentifier, filePath, new Vocabulary.Context { Conditions = variables }, requiredItems.ToArray(), jobTitle);
                proxy.Close();
                return job;
            }
            finally
            {
                proxy.Abort();
            }
        }

        public void ActivateWorkflow(Guid workflowIdentifier)
        {
            WorkflowProxy proxy = new WorkflowProxy(this.SdkUrl);
            try
            {
                proxy.Activate(workflowIdentifier);
                proxy.Close();
            }
            finally
            {
                proxy.Abort();
            }
        }
    }
}
