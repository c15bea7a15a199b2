/*
 * Choices for when a name already exists: create a unique name or overwrite. XML stores uniquify
 * or overwrite, and the display text comes from NameAttribute.
 */
namespace Obratia.Soa.Vocabulary {
    using System.Xml.Serialization;
    using Obratia.Soa;
    using System.ComponentModel;
    using Obratia.Soa.ComponentModel;
    
    
    [TypeConverterAttribute(typeof(SoaEnumConverter<CollisionResolution>))]
    public enum CollisionResolution {
        
        [XmlEnumAttribute("uniquify")]
        [NameAttribute("Create Unique Name")]
        GenerateUnique,
        
        [XmlEnumAttribute("overwrite")]
        [NameAttribute("Overwrite")]
        Overwrite,
    }
}
