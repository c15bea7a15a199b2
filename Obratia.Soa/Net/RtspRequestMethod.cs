/*
 * RTSP request methods, each named exactly as the protocol's method token, so ToString gives that
 * token.
 */
namespace Obratia.Soa.Net {
    using System.Security;

    public enum RtspRequestMethod {
        OPTIONS,
        DESCRIBE,
        ANNOUNCE,
        SETUP,
        PLAY,
        PAUSE,
        TEARDOWN,
        GET_PARAMETER,
        SET_PARAMETER,
        REDIRECT,
        RECORD
    }
}
