/*
 * Optional or required choice, written to XML as optional or required.
 */
namespace Obratia.Soa.Vocabulary {
    using System.Xml.Serialization;
    
    
    public enum WorkflowOptions {
        
        [XmlEnumAttribute("optional")]
        Optional,
        
        [XmlEnumAttribute("required")]
        Required,
    }
}
