/*
 * Store location, internal or external, sent over data contracts by member name.
 */
namespace Obratia.Soa.Vocabulary {
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    public enum StorePosition {
        
        [EnumMemberAttribute()]
        Internal,
        
        [EnumMemberAttribute()]
        External,
    }
}
