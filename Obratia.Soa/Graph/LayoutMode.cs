/*
 * Chooses between manual placement and FullSugi automatic layout.
 */
namespace Obratia.Soa.Graph {
    public enum LayoutMode {
        Manual,
        FullSugi,
    }
}
