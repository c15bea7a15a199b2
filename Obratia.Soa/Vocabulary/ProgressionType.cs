/*
 * Progression kinds numbered from 1, so a zero value names neither of them.
 */
namespace Obratia.Soa.Vocabulary {
    using System.Xml.Serialization;
    
    
    public enum ProgressionType {
        
        Method = 1,
        
        Workflow = 2,
    }
}
