/*
 * Chooses the list a method control shows; each member carries a NameAttribute label that differs
 * from its identifier, so Monikers is labelled Content Tags.
 */
namespace Obratia.Soa.Constants {
    using System.Xml.Serialization;
    using System.ComponentModel;
    using Obratia.Soa;
    using Obratia.Soa.ComponentModel;
    
    
    [TypeConverterAttribute(typeof(SoaEnumConverter<MethodControlListViewMode>))]
    public enum MethodControlListViewMode {
        
        [NameAttribute("Binder File Nicknames")]
        MediaVersions,
        
        [NameAttribute("Content Tags")]
        Monikers,
        
        [NameAttribute("Variables")]
        Conditions,
    }
}
