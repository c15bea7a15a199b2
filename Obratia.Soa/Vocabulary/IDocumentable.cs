/*
 * Exposes a Manual for types that carry documentation.
 */
namespace Obratia.Soa.Vocabulary {
    public interface IDocumentable {
        Manual Manual { get; }
    }
}
