using System.ComponentModel;
using System.Xml.Serialization;
using Obratia.Soa.ComponentModel;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines the vertical lines resolution for a pipeline video profile.
  /// </summary>
  [TypeConverter(typeof(VerticalResolutionConverter))]
  public enum VerticalResolution : uint
  {
    /// <summary>
    /// Unknown and potentially incompatible video profile.
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// 240 vertical lines video resolution support.
    /// </summary>
    [XmlEnum("p30"), Name("240p")]
    p240 = 0x70333020,

    /// <summary>
    /// 288 vertical lines video resolution support.
    /// </summary>
    [XmlEnum("p36"), Name("288p")]
    p288 = 0x70333620,

    /// <summary>
    /// 480 vertical lines video resolution support.
    /// </summary>
    [XmlEnum("i60"), Name("480i")]
    i480 = 0x69363020,

    /// <summary>
    /// 486 vertical lines video resolution support.
    /// </summary>
    [XmlEnum("i61"), Name("486i")]
    i486 = 0x69363120,

    /// <summary>
    /// 576 vertical lines video resolution support.
    /// </summary>
    [XmlEnum("i72"), Name("576i")]
    i576 = 0x69373220,

    /// <summary>
    /// 720 vertical lines video resolution support.
    /// </summary>
    [XmlEnum("p90"), Name("720p")]
    p720 = 0x70393020,

    /// <summary>
    /// 1080 vertical lines video resolution support.
    /// </summary>
    [XmlEnum("i135"), Name("1080i")]
    i1080 = 0x69313335, // i135

    /// <summary>
    /// 1080 vertical lines video resolution support.
    /// </summary>
    [XmlEnum("p135"), Name("1080p")]
    p1080 = 0x70313335 // p135
  }
}
