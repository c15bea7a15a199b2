/*
 * Essence kinds, serialized as the lowercase XML tokens none, video, audio, movie and data; None
 * is the zero default.
 */
namespace Obratia.Soa.Vocabulary {
    using System.Xml.Serialization;
    
    
    public enum EssenceType {
        
        [XmlEnumAttribute("none")]
        None,
        
        [XmlEnumAttribute("video")]
        Video,
        
        [XmlEnumAttribute("audio")]
        Audio,
        
        [XmlEnumAttribute("movie")]
        Movie,
        
        [XmlEnumAttribute("data")]
        Data,
    }
}
