namespace Obratia.Soa.Pipeline
{
  /// <summary>
  /// Kind of device a status message describes; the value is the number of status data bytes it
  /// sends, which includes the Pipeline-specific data byte 10.
  /// </summary>
  public enum DeviceClass : int
  {
    MixerVTR = 11
  }
}
