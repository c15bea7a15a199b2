/*
 * Ways to show a track: default, table, image or graph. XML uses the lowercase tokens and data
 * contracts use the member names. Default is the zero value.
 */
namespace Obratia.Soa.Vocabulary {
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    public enum TrackView {
        
        [XmlEnumAttribute("default")]
        [EnumMemberAttribute()]
        Default,
        
        [XmlEnumAttribute("table")]
        [EnumMemberAttribute()]
        Table,
        
        [XmlEnumAttribute("image")]
        [EnumMemberAttribute()]
        Image,
        
        [XmlEnumAttribute("graph")]
        [EnumMemberAttribute()]
        Graph,
    }
}
