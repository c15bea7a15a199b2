namespace Obratia.Soa.License
{
  using System.Xml.Serialization;

  /// <summary>
  /// The display mode settings.
  /// </summary>
  public enum MissingFeaturePresentationMode
  {
    /// <summary>
    /// Display the feature.
    /// </summary>
    [XmlEnum( "display" )]
    Display,
    /// <summary>
    /// Hide the feature.
    /// </summary>
    [XmlEnum( "conceal" )]
    Conceal
  }
}
