/*
 * Directed link between two graph vertices, carrying a settable layout.
 */
namespace Obratia.Soa.Graph {
    public interface IEdge {
        IVertex PreviousVertex { get; }
        IVertex NextVertex { get; }
        EdgeLayout Layout { get; set; }
    }
}
