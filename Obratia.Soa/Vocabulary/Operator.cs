/*
 * Comparison operators. Members have no XmlEnum attributes, so XML uses member names such as
 * GreaterThanOrEqual.
 */
namespace Obratia.Soa.Vocabulary {
    using System.Xml.Serialization;
    
    
    public enum Operator {
        
        Equality,
        
        Inequality,
        
        GreaterThan,
        
        LessThan,
        
        GreaterThanOrEqual,
        
        LessThanOrEqual,
    }
}
