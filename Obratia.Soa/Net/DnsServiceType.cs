/*
 * DNS record type codes for A, MX and TXT, stored as 16-bit values.
 */
namespace Obratia.Soa.Net {
    using System.Security;

    public enum DnsServiceType : short {
        A = 1,
        MX = 15,
        TXT = 16
    }
}
