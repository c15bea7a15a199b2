namespace Obratia.Soa.Application.Pipeline.AvidInterplayInfrastructure {
  using System.Xml.Serialization;
  using System.ServiceModel;
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
  [System.ServiceModel.ServiceContractAttribute(Namespace="http://avid.com/interplay/ws/infrastructure", ConfigurationName="AvidInterplayInfrastructure.InfrastructurePortType")]
  public interface InfrastructurePortType {
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayInfrastructure.InfrastructureFaultType), Action="", Name="InfrastructureFaultType", Namespace="http://avid.com/interplay/ws/infrastructure/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayInfrastructure.GetConfigurationInformationResponse GetConfigurationInformation(AvidInterplayInfrastructure.GetConfigurationInformationRequest request);
    
    [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
    [System.ServiceModel.FaultContractAttribute(typeof(AvidInterplayInfrastructure.InfrastructureFaultType), Action="", Name="InfrastructureFaultType", Namespace="http://avid.com/interplay/ws/infrastructure/types")]
    [System.ServiceModel.XmlSerializerFormatAttribute()]
    AvidInterplayInfrastructure.GetVersionInformationResponse GetVersionInformation(AvidInterplayInfrastructure.GetVersionInformationRequest request);
  }
}
