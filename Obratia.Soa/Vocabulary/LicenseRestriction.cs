/*
 * License restriction levels none, impaired and inoperable, serialized as lowercase XML tokens.
 */
namespace Obratia.Soa.Vocabulary {
    using System.Xml.Serialization;
    
    
    public enum LicenseRestriction {
        
        [XmlEnumAttribute("none")]
        None,
        
        [XmlEnumAttribute("impaired")]
        Impaired,
        
        [XmlEnumAttribute("inoperable")]
        Inoperable,
    }
}
