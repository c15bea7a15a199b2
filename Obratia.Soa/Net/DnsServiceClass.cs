/*
 * DNS record class codes; only IN, with value 1, is defined.
 */
namespace Obratia.Soa.Net {
    using System.Security;

    public enum DnsServiceClass : short {
        IN = 1
    }
}
