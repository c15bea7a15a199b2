namespace Obratia.Soa.Graph {
    /// <summary>
    /// Layout data a drawing keeps on a graph; no members yet.
    /// </summary>
    public class GraphLayout {
    }

    /// <summary>
    /// Layout data a drawing keeps on a vertex; no members yet.
    /// </summary>
    public class VertexLayout {
    }

    /// <summary>
    /// Layout data a drawing keeps on an edge; no members yet.
    /// </summary>
    public class EdgeLayout {
    }
}
