namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Defines a type converter for TimeBase enumeration.
  /// </summary>
  public class TimeBaseConverter : Obratia.Soa.ComponentModel.BaseEnumConverter
  {
    /// <summary>
    /// Construct a TimeBaseConverter object.
    /// </summary>
    public TimeBaseConverter() :
      base(typeof(TimeBase))
    {
    }
  }
}
