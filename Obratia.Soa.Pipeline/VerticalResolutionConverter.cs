namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines a type converter for VerticalResolution enumeration.
  /// </summary>
  public class VerticalResolutionConverter : Obratia.Soa.ComponentModel.BaseEnumConverter
  {
    /// <summary>
    /// Construct a VerticalResolutionConverter object.
    /// </summary>
    public VerticalResolutionConverter() :
      base(typeof(VerticalResolution))
    {
    }
  }
}
