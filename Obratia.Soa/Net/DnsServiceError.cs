/*
 * DNS service error codes. Zero means success, and each failure is negative, counting down from
 * -65537; -65546 is not defined. Casting -65546, or any other undefined code, to this type still
 * yields a value, only one without a name.
 */
namespace Obratia.Soa.Net {
    using System.Security;

    public enum DnsServiceError {
        NoError = 0,
        Unknown = -65537,
        NoSuchName = -65538,
        NoMemory = -65539,
        BadParam = -65540,
        BadReference = -65541,
        BadState = -65542,
        BadFlags = -65543,
        Unsupported = -65544,
        NotInitialized = -65545,
        AlreadyRegistered = -65547,
        NameConflict = -65548,
        Invalid = -65549,
        Firewall = -65550,
        Incompatible = -65551,
        BadInterfaceIndex = -65552,
        Refused = -65553,
        NoSuchRecord = -65554,
        NoAuth = -65555,
        NoSuchKey = -65556,
        NATTraversal = -65557,
        DoubleNAT = -65558,
        BadTime = -65559
    }
}
