/*
 * Reaches the Vantage SDK's WCF services through one shared client. Initialize stores a host and
 * port, and SdkUrl builds the endpoint address from them. Each operation creates a fresh proxy of
 * the matching kind, makes a single call through Call, and shapes the reply into Workflow,
 * ConditionList or ItemList values.
 */
namespace Obratia.Soa.Application.Pipeline.Plugins.VantageSdkClient
{
    using System;
    using System.Linq;
    using System.ServiceModel.Channels;
    using Obratia.Soa.Application.Pipeline.Plugins.Model;
    using Vocabulary = Obratia.Soa.Vocabulary;

    /// <summary>
    /// Vantage SDK client built on the WCF proxies. Each call opens a new proxy on SdkUrl, so a new
    /// Initialize takes effect on the next call.
    /// </summary>
    public class VantageWcfSdkClient : IVantageSdkClient
    {
        /// <summary>
        /// This port is used when Initialize gets only a host, and also before Initialize is first
        /// called.
        /// </summary>
        private const uint DEFAULTPORT = 8676;

        /// <summary>
        /// The instance is created eagerly and the constructor is private, so all callers share one
        /// client. An Initialize from any caller changes the endpoint for every other caller.
        /// </summary>
        private static readonly VantageWcfSdkClient instance = new VantageWcfSdkClient();

        /// <summary>
        /// Until Initialize runs, the host is empty, and SdkUrl has nothing between the scheme and
        /// the port.
        /// </summary>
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
            // The address is scheme, host, port and a trailing slash; the uint port prints as
            // plain digits, for example 8676.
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
            // Converting each returned procedure into a Workflow happens after Call has closed the
            // proxy.
            return Call(new DomainProxy(this.SdkUrl), proxy => proxy.GetWorkflows()).Select(procedure => new Workflow(procedure)).ToArray();
        }

        public ProcedureState GetWorkflowState(Guid identifier)
        {
            return Call(new WorkflowProxy(this.SdkUrl), proxy => proxy.GetWorkflowState(identifier));
        }

        public Vocabulary.ConditionList GetWorkflowVariables(Guid identifier)
        {
            // Only the Conditions of the returned requirements reach the caller.
            return Call(new WorkflowProxy(this.SdkUrl), proxy => proxy.GetWorkflowVariableRequirements(identifier)).Conditions;
        }

        public Vocabulary.ItemList GetWorkflowItems(Guid identifier)
        {
            Vocabulary.ItemList items = new Vocabulary.ItemList();
            // The returned items are copied one by one into a new ItemList.
            foreach (Vocabulary.Item item in Call(new WorkflowProxy(this.SdkUrl), proxy => proxy.GetWorkflowItemRequirements(identifier)))
            {
                items.Add(item);
            }
            return items;
        }

        public Guid Submit(Guid workflowIdentifier, string filePath, Vocabulary.ConditionList variables, string jobTitle)
        {
            // The variables go into a new Context as its Conditions. The method returns the Guid
            // that SubmitFile returns.
            return Call(new WorkflowSubmitProxy(this.SdkUrl), proxy => proxy.SubmitFile(workflowIdentifier, filePath, new Vocabulary.Context { Conditions = variables }, jobTitle));
        }

        public Guid Submit(Guid workflowIdentifier, string filePath, Vocabulary.ConditionList variables, Vocabulary.ItemList requiredItems, string jobTitle)
        {
            return Call(new WorkflowSubmitProxy(this.SdkUrl), proxy => proxy.SubmitFileAndItems(workflowIdentifier, filePath, new Vocabulary.Context { Conditions = variables }, requiredItems.ToArray(), jobTitle));
        }

        public void ActivateWorkflow(Guid workflowIdentifier)
        {
            // Activate returns nothing, so the lambda returns true to fit Call's Func signature,
            // and that value is discarded.
            Call(new WorkflowProxy(this.SdkUrl), proxy => { proxy.Activate(workflowIdentifier); return true; });
        }

        /// <summary>
        /// Makes one call and closes the proxy; the proxy is aborted on every exit, so a call that
        /// throws still releases it.
        /// </summary>
        private static T Call<TProxy, T>(TProxy proxy, Func<TProxy, T> call) where TProxy : CommunicationObject
        {
            try
            {
                // An exception from the call skips Close and propagates unchanged. After a
                // successful Close, the Abort in finally has no further effect.
                T result = call(proxy);
                proxy.Close();
                return result;
            }
            finally
            {
                proxy.Abort();
            }
        }
    }
}
