/*
 * Maps the request and reply messages for configuration and version queries onto the
 * infrastructure types namespace. A configuration reply is read as
 * GetConfigurationInformationResponse: its body holds Results, and the workgroups are listed in
 * Results' Workgroup array. This UserCredentialsType is a separate class from the assets one even
 * though its shape matches, so the two cannot be swapped.
 */
using System.Xml.Serialization;

namespace Obratia.Soa.Application.Pipeline.AvidInterplayInfrastructure {
    // Messages and data types of the Infrastructure service; only the workgroup names of the
    // configuration information are read.

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetConfigurationInformationRequest {
        /// <summary>
        /// Unlike the version request, this request has no credentials header. IsWrapped=false
        /// makes this body member the message body with no extra wrapper element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/infrastructure/types", Order=0)]
        public GetConfigurationInformationType GetConfigurationInformation;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetConfigurationInformationResponse {
        /// <summary>
        /// Name gives the wire element name. The field carries the suffix 1 because C# does not
        /// allow a member to share its enclosing class's name.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetConfigurationInformationResponse", Namespace="http://avid.com/interplay/ws/infrastructure/types", Order=0)]
        public GetConfigurationInformationResponseType GetConfigurationInformationResponse1;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVersionInformationRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://avid.com/interplay/ws/infrastructure/types")]
        public UserCredentialsType UserCredentials;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://avid.com/interplay/ws/infrastructure/types", Order=0)]
        public GetVersionInformationType GetVersionInformation;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetVersionInformationResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetVersionInformationResponse", Namespace="http://avid.com/interplay/ws/infrastructure/types", Order=0)]
        public GetVersionInformationResponseType GetVersionInformationResponse1;
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/infrastructure/types")]
    public partial class UserCredentialsType {
        [XmlElement(Order=0)]
        public string Username { get; set; }
        [XmlElement(Order=1)]
        public string Password { get; set; }
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/infrastructure/types")]
    public partial class GetConfigurationInformationType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/infrastructure/types")]
    public partial class GetConfigurationInformationResponseType {
        [XmlElement(Order=0)]
        public ConfigurationInformationType Results { get; set; }
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/infrastructure/types")]
    public partial class ConfigurationInformationType {
        /// <summary>
        /// Without XmlArray, each entry is a repeated Workgroup element sitting directly under
        /// Results, with no wrapper. If none are present, the array stays null, not empty.
        /// </summary>
        [XmlElement("Workgroup", Order=0)]
        public WorkgroupType[] Workgroup { get; set; }
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/infrastructure/types")]
    public partial class WorkgroupType {
        [XmlElement(Order=0)]
        public string WorkgroupName { get; set; }
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/infrastructure/types")]
    public partial class GetVersionInformationType {
    }

    [XmlType(Namespace="http://avid.com/interplay/ws/infrastructure/types")]
    public partial class GetVersionInformationResponseType {
    }
}
