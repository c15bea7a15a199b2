/*
 * Handler signature for net service events that carry NetServiceEventArgs.
 */
namespace Obratia.Soa.Net {
    public delegate void NetServiceEventHandler(object sender, NetServiceEventArgs args);
}
