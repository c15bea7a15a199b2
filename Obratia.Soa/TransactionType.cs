/*
 * Transaction kinds Normal and Supervisor. Supervisor is displayed as Monitor, while Normal has no
 * NameAttribute label.
 */
namespace Obratia.Soa {
    using System.Xml.Serialization;
    using System.ComponentModel;
    using Obratia.Soa;
    using Obratia.Soa.ComponentModel;
    
    
    [TypeConverterAttribute(typeof(SoaEnumConverter<TransactionType>))]
    public enum TransactionType {
        
        Normal,
        
        [NameAttribute("Monitor")]
        Supervisor,
    }
}
