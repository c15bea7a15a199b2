using System.Xml.Serialization;
using Obratia.Soa.ComponentModel;
using System.ComponentModel;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines timebase to use during recording / playout.
  /// </summary>
  [TypeConverter(typeof(TimeBaseConverter))]
  public enum TimeBase : int
  {
    /// <summary>
    /// Automatic mode (default).
    /// </summary>
    /// <remarks>
    /// If device is present (VTR/VTR) timebase is set to
    /// <code>TimeBase.Device</code>, otherwise it is explicitely set
    /// to <code>TimeBase.Reference</code> (sync input).
    /// </remarks>
    [XmlEnum("Auto"), Name("Auto")]
    Auto = 0,

    /// <summary>
    /// Device RS-422 timecode.
    /// </summary>
    [XmlEnum("Device"), Name("RS-422 Device")]
    Device = 1,

    /// <summary>
    /// External sync reference.
    /// </summary>
    [XmlEnum("Reference"), Name("Sync Input")]
    Reference = 2,

    /// <summary>
    /// Incoming signal timecode.
    /// </summary>
    [XmlEnum("Input"), Name("Video Input")]
    Input = 3,

    /// <summary>
    /// Internal clock.
    /// </summary>
    [XmlEnum("Clock"), Name("Internal Clock")]
    InternalClock = 4,

    /// <summary>
    /// Computer clock.
    /// </summary>
    [XmlEnum("Computer"), Name("Computer Clock")]
    ComputerClock = 5,

    /// <summary>
    /// Framestore channel 1 generator.
    /// </summary>
    [XmlEnum("Frame"), Name("Pipeline Channel 1")]
    Channel1 = 6,

    /// <summary>
    /// Zero based timebase, time starts at zero when writer is started.
    /// </summary>
    [XmlEnum("Zero"), Name("Zero based")]
    Zero = 7,
  }
}
