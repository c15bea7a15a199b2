/*
 * Names four device alert conditions, numbered from zero in declared order.
 */
namespace Obratia.Soa.Pipeline
{
  public enum DeviceAlert
  {
    Disconnected = 0,
    Local,
    TapeOut,
    RecordInhibited
  }
}
