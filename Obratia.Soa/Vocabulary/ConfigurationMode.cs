/*
 * Configuration modes, written to XML as catalogcopy, catalogforward, filesystem and edl rather
 * than by member name.
 */
namespace Obratia.Soa.Vocabulary {
    using System.Xml.Serialization;
    
    
    public enum ConfigurationMode {
        
        [XmlEnumAttribute("catalogcopy")]
        CatalogCopyBinder,
        
        [XmlEnumAttribute("catalogforward")]
        CatalogForwardBinder,
        
        [XmlEnumAttribute("filesystem")]
        FileSystem,
        
        [XmlEnumAttribute("edl")]
        CreateEdl,
    }
}
