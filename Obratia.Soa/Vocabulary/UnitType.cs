/*
 * Unit kinds byte and time, serialized to XML as lowercase tokens and over data contracts by
 * member name.
 */
namespace Obratia.Soa.Vocabulary {
    using System;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    
    
    [DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    public enum UnitType {
        
        [XmlEnumAttribute("byte")]
        [EnumMemberAttribute()]
        Byte,
        
        [XmlEnumAttribute("time")]
        [EnumMemberAttribute()]
        Time,
    }
}
