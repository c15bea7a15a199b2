/*
 * Exposes an integer Order used for ranking.
 */
namespace Obratia.Soa.Vocabulary {
    public interface IOrderable {
        int Order { get; }
    }
}
