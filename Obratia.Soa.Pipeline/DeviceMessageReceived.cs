/*
 * Declares a callback type that receives one DeviceMessage and returns nothing.
 */
namespace Obratia.Soa.Pipeline
{
  public delegate void DeviceMessageReceived(DeviceMessage message);
}
