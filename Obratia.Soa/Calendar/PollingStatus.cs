/*
 * Three states a calendar poll reports: in progress, succeeded or failed.
 */
namespace Obratia.Soa.Calendar {
    using System.Xml.Serialization;
    
    
    public enum PollingStatus {
        
        Polling,
        
        PollingSuccessful,
        
        PollingFailed,
    }
}
