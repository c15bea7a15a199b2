/*
 * Names four kinds of device failure, numbered from zero in order.
 */
namespace Obratia.Soa.Pipeline
{
  public enum DeviceFailure
  {
    Command = 0,
    Local,
    Timeout,
    Abort
  }
}
