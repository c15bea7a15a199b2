/*
 * Editor kinds for a value, each with its own XML token. Values run 0 to 5 in declaration order,
 * so Default is 0, SliderWithTextField is 3 and Time is 5.
 */
namespace Obratia.Soa.Vocabulary {
    using System;
    using System.Xml.Serialization;
    using Obratia.Soa;
    
    
    [Flags]
    public enum EditorType {
        
        [XmlEnumAttribute("default")]
        Default,
        
        [XmlEnumAttribute("spinner")]
        Spinner,
        
        [XmlEnumAttribute("slider")]
        Slider,
        
        [XmlEnumAttribute("slider_with_textfield")]
        SliderWithTextField,
        
        [XmlEnumAttribute("filebrowser")]
        FileBrowser,
        
        [XmlEnumAttribute("time")]
        Time,
    }
}
