namespace Obratia.Soa.Application.Pipeline.Pipeline
{
  using System.ServiceModel;
  using System.Xml.Serialization;

  using Obratia.Soa.ComponentModel;
  using Obratia.Soa.Pipeline;

  /// <summary>
  /// Update check completed handler.
  /// </summary>
  public delegate void UpdateCheckCompletedHandler( object sender, UpdateCheckCompletedEventArgs args );

  /// <summary>
  /// Specifies how often the software should check for updates.
  /// </summary>
  public enum UpdateCheckInterval {
    /// <summary>
    /// Check for updates daily.
    /// </summary>
    [Name( "Daily" )]
    [XmlEnum( "Daily" )]
    Daily = 86400,
    /// <summary>
    /// Check for updates weekly.
    /// </summary>
    [Name( "Weekly" )]
    [XmlEnum( "Weekly" )]
    Weekly = 604800,
    /// <summary>
    /// Check for updates monthly.
    /// </summary>
    [Name( "Monthly" )]
    [XmlEnum( "Monthly" )]
    Monthly = 2592000,
    /// <summary>
    /// Do not check for updates.
    /// </summary>
    [Name( "Never" )]
    [XmlEnum( "Never" )]
    Never = 2592001
  }
}
