/*
 * Value types in the vocabulary. Each has a data-contract member, an XML token, and a
 * NameAttribute label, Browsable(false), or both. It is a separate type from System.TypeCode
 * despite sharing member names, and inside this namespace the bare name TypeCode refers to this
 * enum.
 */
namespace Obratia.Soa.Vocabulary {
    using System;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using Obratia.Soa.Vocabulary;
    using System.ComponentModel;
    using Obratia.Soa.ComponentModel;
    
    [TypeConverterAttribute(typeof(SoaEnumConverter<TypeCode>))]
    [DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    public enum TypeCode
    {
        /// <summary>
        /// Empty is stored as void in XML and, like most numeric and structural members here, is
        /// marked Browsable(false). Members left browsable carry friendly labels such as
        /// True/False, Integer Number and Text.
        /// </summary>
        [EnumMemberAttribute()]
        [XmlEnumAttribute("void")]
        [BrowsableAttribute(false)]
        Empty,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("boolean")]
        [NameAttribute("True/False")]
        Boolean,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("char")]
        [BrowsableAttribute(false)]
        Char,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("int8")]
        [BrowsableAttribute(false)]
        SByte,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("byte")]
        [BrowsableAttribute(false)]
        Byte,
        
        /// <summary>
        /// The XML token for ByteArray is byte[], brackets included, so any parser of the XML has
        /// to accept that spelling exactly.
        /// </summary>
        [EnumMemberAttribute()]
        [XmlEnumAttribute("byte[]")]
        [BrowsableAttribute(false)]
        ByteArray,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("int16")]
        [BrowsableAttribute(false)]
        Int16,
        
        /// <summary>
        /// The explicit 8 leaves 7 unused after Int16 (6). Every later member counts on from here:
        /// Int32 is 9, String 18 and Content_Value 27. Removing the initializer would move each of
        /// them down by one and change every stored numeric value.
        /// </summary>
        [EnumMemberAttribute()]
        [XmlEnumAttribute("uint16")]
        [BrowsableAttribute(false)]
        UInt16 = 8,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("int32")]
        [NameAttribute("Integer Number")]
        Int32,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("uint32")]
        [BrowsableAttribute(false)]
        UInt32,

        /// <summary>
        /// Int64 is labelled Size, and it is the only browsable 64-bit member.
        /// </summary>
        [EnumMemberAttribute()]
        [XmlEnumAttribute("int64")]
        [NameAttribute("Size")]
        Int64,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("uint64")]
        [BrowsableAttribute(false)]
        UInt64,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("single")]
        [BrowsableAttribute(false)]
        Single,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("double")]
        [NameAttribute("Decimal Number")]
        Double,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("decimal")]
        [BrowsableAttribute(false)]
        Decimal,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("datetime")]
        [NameAttribute("Date")]
        DateTime,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("guid")]
        [BrowsableAttribute(false)]
        Guid,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("string")]
        [NameAttribute("Text")]
        String,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("uri")]
        [NameAttribute("Path")]
        Uri,
        
        /// <summary>
        /// Color and TimeCode have neither a NameAttribute label nor Browsable(false).
        /// </summary>
        [EnumMemberAttribute()]
        [XmlEnumAttribute("color")]
        Color,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("image")]
        [NameAttribute("Image")]
        Image,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("timespan")]
        [BrowsableAttribute(false)]
        TimeSpan,
        
        [EnumMemberAttribute()]
        [XmlEnumAttribute("timecode")]
        TimeCode,

        /// <summary>
        /// This member is stored as mail in XML but keeps its full member name over data contracts.
        /// </summary>
        [EnumMemberAttribute()]
        [XmlEnumAttribute("mail")]
        [NameAttribute("Mail Address")]
        MailAddressCollection,
        
        /// <summary>
        /// Complex and Priority both have a label and are marked Browsable(false).
        /// </summary>
        [EnumMemberAttribute()]
        [XmlEnumAttribute("complex")]
        [NameAttribute("Complex")]
        [BrowsableAttribute(false)]
        Complex,

        [EnumMemberAttribute()]
        [XmlEnumAttribute("priority")]
        [BrowsableAttribute(false)]
        [NameAttribute("Priority")]
        Priority,

        /// <summary>
        /// Offered by the label editor beside String; no CLR type goes with it.
        /// </summary>
        [EnumMemberAttribute()]
        [XmlEnumAttribute("content")]
        Content_Value
    }
}
