using System.Xml.Serialization;
using Obratia.Soa.ComponentModel;

namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines the media format to use when creating a media file.
  /// </summary>
  public enum MediaFormat : int
  {
    /// <summary>
    /// Obratia Intermediate Format (TIFO) will be used to ensure a perfect quality with
    /// limited resource utilization (CPU, I/O).
    /// </summary>
    /// <remarks>
    /// TIFO is the recommended interface to support video frame based recording / playout.
    /// Video is stored as MXF File Sample Track, while audio is stored as standard MXF File Track.
    /// RS-422 VTR's support is limited to 350 mbps.
    /// </remarks>
    [XmlEnum("tifo"), Name("Obratia Intermediate Format (TIFO)")]
    TIFO = 0,

    /// <summary>
    /// Apple(tm) QuickTime Open format.
    /// </summary>
    /// <remarks>
    /// QuickTime Open interface will create files that are compatible with most video production
    /// environments and frameworks. Video is stored as QuickTime file track, while audio is stored as
    /// another QuickTime file track. The resulting file can only be read after it is properly closed. Both
    /// header and atom header at the end of the file must be present.
    /// </remarks>
    [XmlEnum("moov"), Name("QuickTime (Open)")]
    OpenQuickTime = 1,

    /// <summary>
    /// Apple(tm) QuickTime Closed format.
    /// </summary>
    /// <remarks>
    /// QuickTime Closed interface will create fragment files that are only partially usable until
    /// properly closed by the Pipeline Service. Video is stored as QuickTime file track,
    /// while audio is stored as another QuickTime file track. The fragment encoded file is
    /// usable by Pipeline Service SDK and supports playback operation from editing application while the recording
    /// is in progress. However, resulting file becomes a standard QuickTime file only when the Pipeline Service SDK
    /// properly closes the file, to allow third party applications access.
    /// </remarks>
    [XmlEnum("voom"), Name("QuickTime (Closed)")]
    ClosedQuickTime = 2,

    /// <summary>
    /// Avid(tm) MXF format supporting DNxHD media content packaging.
    /// </summary>
    [XmlEnum("avid"), Name("Avid MXF")]
    AvidMxf = 3,
  }
}
