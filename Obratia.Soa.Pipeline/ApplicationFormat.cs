using System.Xml.Serialization;
using Obratia.Soa.ComponentModel;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines metadata application fromats for formats that support
  /// embedded metadata.
  /// </summary>
  public enum ApplicationFormat : uint
  {
    /// <summary>
    /// Embedded Sony Internal Use Quicktime metadata (XML format).
    /// </summary>
    [XmlEnum("sony"), Name("Sony")]
    Sony = 0x736f6e79,

    /// <summary>
    /// Embedded SMPTE-ST1607 format metadata (binary format).
    /// </summary>
    [XmlEnum("atom"), Name("Metadata Atom")]
    Atom = 0x61746f6d
  }
}
