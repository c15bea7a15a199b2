/*
 * Exposes the Feature that a licensable type is tied to.
 */
namespace Obratia.Soa.Vocabulary {
    public interface ILicensable {
        Feature Feature { get; }
    }
}
