/*
 * Bit flags for DNS service calls; the bits 0x10 and 0x20 are not used here.
 */
namespace Obratia.Soa.Net {
    using System;
    using System.Security;

    [Flags]
    public enum DnsServiceFlags {
        MoreComing = 0x1,
        Add = 0x2,
        Default = 0x4,
        NoAutoRename = 0x8,
        BrowseDomains = 0x40,
        RegistrationDomains = 0x80,
        LongLivedQuery = 0x100
    }
}
