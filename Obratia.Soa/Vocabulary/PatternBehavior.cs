/*
 * Pattern behaviors accept, reject and mutate, written to XML as those lowercase tokens.
 */
namespace Obratia.Soa.Vocabulary {
    using System.Xml.Serialization;
    
    
    public enum PatternBehavior {
        
        [XmlEnumAttribute("accept")]
        Accept,
        
        [XmlEnumAttribute("reject")]
        Reject,
        
        [XmlEnumAttribute("mutate")]
        Mutate,
    }
}
