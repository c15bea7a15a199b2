/*
 * Edit kinds file and fill, serialized as their lowercase XML tokens.
 */
namespace Obratia.Soa.Vocabulary.FlipFactory {
    using System.Xml.Serialization;
    
    
    public enum EditType {
        
        [XmlEnumAttribute("file")]
        File,
        
        [XmlEnumAttribute("fill")]
        Fill,
    }
}
