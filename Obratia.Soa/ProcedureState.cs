/*
 * Workflow states Idle, Active and Design. Over data contracts the type is named WorkflowState,
 * and Design is shown as Editing through its NameAttribute.
 */
namespace Obratia.Soa {
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    using Obratia.Soa;
    using Obratia.Soa.ComponentModel;
    
    
    [TypeConverterAttribute(typeof(SoaEnumConverter<ProcedureState>))]
    [DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07", Name="WorkflowState")]
    public enum ProcedureState {
        
        [EnumMemberAttribute()]
        [NameAttribute("Idle")]
        Idle,
        
        [EnumMemberAttribute()]
        [NameAttribute("Active")]
        Active,
        
        /// <summary>
        /// This member is serialized as Design, by its member name, even though it is displayed as
        /// Editing.
        /// </summary>
        [EnumMemberAttribute()]
        [NameAttribute("Editing")]
        Design,
    }
}
