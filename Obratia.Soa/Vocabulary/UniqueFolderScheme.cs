/*
 * Schemes for making a folder name unique: an identifier, a date, or a name token plus a date,
 * with each NameAttribute label describing its pattern. XML uses guid, datetime and tokendatetime,
 * and data contracts use the member names. The Date member is therefore datetime in XML but Date
 * on the wire.
 */
namespace Obratia.Soa.Vocabulary {
    using System;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    using Obratia.Soa;
    using Obratia.Soa.ComponentModel;
    
    
    [TypeConverterAttribute(typeof(SoaEnumConverter<UniqueFolderScheme>))]
    [DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    public enum UniqueFolderScheme {
        
        [XmlEnumAttribute("guid")]
        [EnumMemberAttribute()]
        [NameAttribute("Identifier (XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX)")]
        Guid,
        
        [XmlEnumAttribute("datetime")]
        [EnumMemberAttribute()]
        [NameAttribute("Date (YYYY-MM-DD_HH-MM-SS-MMMM)")]
        Date,
        
        [XmlEnumAttribute("tokendatetime")]
        [EnumMemberAttribute()]
        [NameAttribute("Name+Date (YYYY-MM-DD_HH-MM-SS-MMMM)")]
        TokenDate,
    }
}
