/*
 * Job states for a workflow run, sent over data contracts under the name WorkflowJobState, with
 * each member keyed by its C# name. NameAttribute supplies the display text, which differs from
 * the member name for Active (In Process) and Stopping (Halting).
 */
namespace Obratia.Soa {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    using Obratia.Soa;
    using Obratia.Soa.ComponentModel;
    
    
    [TypeConverterAttribute(typeof(SoaEnumConverter<TransactionState>))]
    [DataContractAttribute(Name="WorkflowJobState", Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    public enum TransactionState {
        
        [EnumMemberAttribute()]
        [NameAttribute("In Process")]
        Active,
        
        [EnumMemberAttribute()]
        [NameAttribute("Halting")]
        Stopping,
        
        [EnumMemberAttribute()]
        [NameAttribute("Pausing")]
        Pausing,
        
        [EnumMemberAttribute()]
        [NameAttribute("Paused")]
        Paused,
        
        [EnumMemberAttribute()]
        [NameAttribute("Failed")]
        Failed,
        
        [EnumMemberAttribute()]
        [NameAttribute("Complete")]
        Complete,
        
        [EnumMemberAttribute()]
        [NameAttribute("Waiting")]
        Waiting,
        
        [EnumMemberAttribute()]
        [NameAttribute("Stopped By User")]
        StoppedByUser,
    }
}
