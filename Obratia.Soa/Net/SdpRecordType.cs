/*
 * SDP line types, each valued at its one-letter type character, so casting a line's first char,
 * such as 'm', yields Media.
 */
namespace Obratia.Soa.Net {
    using System;
    using System.Security;

    public enum SdpRecordType {
        Attribute = 'a',
        Bandwidth = 'b',
        Connection = 'c',
        Email = 'e',
        Information = 'i',
        Encryption = 'k',
        Version = 'v',
        Media = 'm',
        Owner = 'o',
        Phone = 'p',
        RepeatTime = 'r',
        Session = 's',
        Time = 't',
        Uri = 'u',
        TimeZone = 'z',
    }
}
