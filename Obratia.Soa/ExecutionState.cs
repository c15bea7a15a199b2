/*
 * Job session states, each spelled three ways: a lowercase XML token, a data-contract member keyed
 * by its C# name, and a NameAttribute display label. Over data contracts the type is named
 * JobSessionState, so renaming the C# enum keeps the wire name, while renaming a member changes
 * its value on the wire. It is a separate type from Obratia.Soa.Interop.ExecutionState.
 */
namespace Obratia.Soa {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    using Obratia.Soa;
    using Obratia.Soa.ComponentModel;
    
    
    [TypeConverterAttribute(typeof(SoaEnumConverter<ExecutionState>))]
    [DataContractAttribute(Name="JobSessionState", Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    public enum ExecutionState {
        
        [XmlEnumAttribute("active")]
        [EnumMemberAttribute()]
        [NameAttribute("In Process")]
        Active,
        
        [XmlEnumAttribute("ignored")]
        [EnumMemberAttribute()]
        [NameAttribute("Complete Ignore Result")]
        Ignored,
        
        [XmlEnumAttribute("complete")]
        [EnumMemberAttribute()]
        [NameAttribute("Complete")]
        Complete,
        
        [XmlEnumAttribute("failed")]
        [EnumMemberAttribute()]
        [NameAttribute("Failed")]
        Failed,
        
        [XmlEnumAttribute("pending")]
        [EnumMemberAttribute()]
        [NameAttribute("Waiting for Resource")]
        Pending,
        
        [XmlEnumAttribute("idle")]
        [EnumMemberAttribute()]
        [NameAttribute("Created")]
        Idle,
        
        [XmlEnumAttribute("paused")]
        [EnumMemberAttribute()]
        [NameAttribute("Paused (Command)")]
        Paused,
        
        [XmlEnumAttribute("interrupted")]
        [EnumMemberAttribute()]
        [NameAttribute("Waiting for Intervention")]
        Interrupted,
        
        [XmlEnumAttribute("suspended")]
        [EnumMemberAttribute()]
        [NameAttribute("Paused (Priority)")]
        Suspended,
        
        /// <summary>
        /// Here the XML token stopped, the member StoppedByUser and the label Stopped by user all
        /// differ.
        /// </summary>
        [XmlEnumAttribute("stopped")]
        [EnumMemberAttribute()]
        [NameAttribute("Stopped by user")]
        StoppedByUser,
    }
}
