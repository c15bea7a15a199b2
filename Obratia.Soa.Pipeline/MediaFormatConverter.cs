namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines a tpye converter for MediaFormat enumeration.
  /// </summary>
  public class MediaFormatConverter : Obratia.Soa.ComponentModel.BaseEnumConverter
  {
    /// <summary>
    /// Construct a MediaFormatConverter object.
    /// </summary>
    public MediaFormatConverter() :
      base(typeof(MediaFormat))
    {
    }
  }
}
