using System.Xml.Serialization;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines the horizontal pixels resolution for a pipeline video profile.
  /// </summary>
  public enum HorizontalResolution : uint
  {
    /// <summary>
    /// Unknown and potentially incompatible video profile.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// 320 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("s40")]
    S320 = 0x73343020,

    /// <summary>
    /// 427 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("a53")]
    A427 = 0x61353320,

    /// <summary>
    /// 360 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("c45")]
    C360 = 0x63343520,

    /// <summary>
    /// 384 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("s48")]
    S384 = 0x73343820,

    /// <summary>
    /// 640 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("s80")]
    S640 = 0x73383020,

    /// <summary>
    /// 720 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("c90")]
    C720 = 0x63393020,

    /// <summary>
    /// 720 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("a90")]
    A720 = 0x61393020,

    /// <summary>
    /// 768 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("s96")]
    S768 = 0x73393620,
    
    /// <summary>
    /// 960 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("a120")]
    A960 = 0x61313230, // a120

    /// <summary>
    /// 1280 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("s160")]
    S1280 = 0x73313630,

    /// <summary>
    /// 1280 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("a160")]
    A1280 = 0x61313630, // a160

    /// <summary>
    /// 1440 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("a180")]
    A1440 = 0x61313830, // a180

    /// <summary>
    /// 1920 horizontal pixels video resolution support.
    /// </summary>
    [XmlEnum("s240")]
    S1920 = 0x73323430
  }
}
