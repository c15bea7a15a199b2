using System;
using System.Collections.Generic;
using System.Linq;
using Obratia.Soa.Application.Pipeline.Plugins.VantageSdkClient;
using Obratia.Soa.Vocabulary;

namespace Obratia.Soa.Application.Pipeline.Plugins.Model
{
    /// <summary>
    /// A workflow of the domain; wraps the Procedure the service returns. The state is not part of
    /// the Procedure, so it is read from the service when built and on RefreshWorkflowState.
    /// </summary>
    public class Workflow : SdkModelBase
    {
        private Procedure procedure;
        private ProcedureState status;

        internal Workflow(Procedure procedure)
            : base(VantageWcfSdkClient.Instance)
        {
            if (procedure == null)
            {
                throw new ArgumentNullException("procedure");
            }
            this.procedure = procedure;
            this.RefreshWorkflowState();
        }

        public Guid Identifier
        {
            get
            {
                return this.procedure.Identifier;
            }
        }

        public String Name
        {
            get
            {
                return this.procedure.Name;
            }
        }

        public ProcedureState Status
        {
            get
            {
                return this.status;
            }
        }

        public IEnumerable<Variable> Variables
        {
            get
            {
                return this.procedure.Conditions.Select(condition => new Variable(condition));
            }
        }

        public void RefreshWorkflowState()
        {
            this.status = this.SdkClient.GetWorkflowState(this.Identifier);
            this.OnInvokePropertyChanged("Status");
        }
    }
}
