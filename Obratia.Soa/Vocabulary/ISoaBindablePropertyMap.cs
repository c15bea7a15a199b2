/*
 * Holds a settable string Map for a bindable property.
 */
namespace Obratia.Soa.Vocabulary {
    public interface ISoaBindablePropertyMap {
        string Map { get; set; }
    }
}
