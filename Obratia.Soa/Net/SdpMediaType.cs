/*
 * SDP media kinds, with Unknown as the zero default.
 */
namespace Obratia.Soa.Net {
    using System.Security;

    public enum SdpMediaType {
        Unknown,
        Audio,
        Video,
        Application,
        Data,
        Control
    }
}
