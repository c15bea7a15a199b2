/*
 * Graph node with a preferred row hint and a settable layout.
 */
namespace Obratia.Soa.Graph {
    public interface IVertex {
        double PreferredRow { get; }
        VertexLayout Layout { get; set; }
    }
}
