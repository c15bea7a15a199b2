/*
 * Task lifecycle states, sent over data contracts by member name and written to XML as the tokens
 * given. WaitingInput's XML token contains a space (waiting input), while InProcess's contains
 * none (inprocess). XML written by hand must match these tokens exactly.
 */
namespace Obratia.Soa.Vocabulary {
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    public enum TaskState {
        
        [XmlEnumAttribute("created")]
        [EnumMemberAttribute()]
        Created,
        
        [XmlEnumAttribute("waiting input")]
        [EnumMemberAttribute()]
        WaitingInput,
        
        [XmlEnumAttribute("inprocess")]
        [EnumMemberAttribute()]
        InProcess,
        
        [XmlEnumAttribute("paused")]
        [EnumMemberAttribute()]
        Paused,
        
        [XmlEnumAttribute("failed")]
        [EnumMemberAttribute()]
        Failed,
        
        [XmlEnumAttribute("succeeded")]
        [EnumMemberAttribute()]
        Succeeded,
    }
}
