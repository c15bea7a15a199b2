/*
 * A graph as arrays of vertices and edges, plus a layout for the whole graph.
 */
namespace Obratia.Soa.Graph {
    public interface IGraph {
        IVertex[] Vertices { get; }
        IEdge[] Edges { get; }
        GraphLayout Layout { get; set; }
    }
}
