using Obratia.Soa.Application.Pipeline.AvidInterplayInfrastructure;
namespace Obratia.Soa.Application.Pipeline.AvidInterplayInfrastructure {
    using System.ComponentModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class InfrastructurePortTypeClient : System.ServiceModel.ClientBase<InfrastructurePortType>, InfrastructurePortType {
        
        public InfrastructurePortTypeClient() {
        }
        
        public InfrastructurePortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public InfrastructurePortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public InfrastructurePortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public InfrastructurePortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetConfigurationInformationResponse InfrastructurePortType.GetConfigurationInformation(GetConfigurationInformationRequest request) {
            return base.Channel.GetConfigurationInformation(request);
        }
        
        public Obratia.Soa.Application.Pipeline.AvidInterplayInfrastructure.GetConfigurationInformationResponseType GetConfigurationInformation(Obratia.Soa.Application.Pipeline.AvidInterplayInfrastructure.GetConfigurationInformationType GetConfigurationInformation1) {
            GetConfigurationInformationRequest inValue = new GetConfigurationInformationRequest();
            inValue.GetConfigurationInformation = GetConfigurationInformation1;
            GetConfigurationInformationResponse retVal = ((InfrastructurePortType)(this)).GetConfigurationInformation(inValue);
            return retVal.GetConfigurationInformationResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetVersionInformationResponse InfrastructurePortType.GetVersionInformation(GetVersionInformationRequest request) {
            return base.Channel.GetVersionInformation(request);
        }
        
        public Obratia.Soa.Application.Pipeline.AvidInterplayInfrastructure.GetVersionInformationResponseType GetVersionInformation(Obratia.Soa.Application.Pipeline.AvidInterplayInfrastructure.UserCredentialsType UserCredentials, Obratia.Soa.Application.Pipeline.AvidInterplayInfrastructure.GetVersionInformationType GetVersionInformation1) {
            GetVersionInformationRequest inValue = new GetVersionInformationRequest();
            inValue.UserCredentials = UserCredentials;
            inValue.GetVersionInformation = GetVersionInformation1;
            GetVersionInformationResponse retVal = ((InfrastructurePortType)(this)).GetVersionInformation(inValue);
            return retVal.GetVersionInformationResponse1;
        }
    }
}
