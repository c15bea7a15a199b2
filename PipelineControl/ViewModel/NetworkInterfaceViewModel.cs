/*
 * Wraps a NetworkInterface for display as a name, its first IPv4 unicast address, and its link
 * speed in megabits.
 */
using System.Linq;
using System.Net.NetworkInformation;
using Obratia.Soa.Application.Pipeline.Model;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  public class NetworkInterfaceViewModel
  {
    private NetworkInterface networkInterface;

    public NetworkInterfaceViewModel(NetworkInterface networkInterface)
    {
      this.networkInterface = networkInterface;
    }

    public string Name
    {
      get
      {
        return this.networkInterface.Name;
      }
    }

    public string IPAddress
    {
      get
      {
        IPInterfaceProperties interfaceProperties = this.networkInterface.GetIPProperties();
        if (interfaceProperties == null)
          return null;

        // Four address bytes select IPv4; the first such address is shown, or null if the
        // interface has none.
        var unicastAddresses = interfaceProperties.UnicastAddresses.Where(u => u.Address.GetAddressBytes().Count() == 4);
        var unicastAddress = unicastAddresses.FirstOrDefault();
        if (unicastAddress == null)
          return null;

        return unicastAddress.Address.ToString();
      }
    }

    public string Speed
    {
      get
      {
        // Integer division truncates: 1,000,000,000 bits per second shows as "1000 Mb/s", and
        // 1,500,000 as "1 Mb/s".
        return (this.networkInterface.Speed / 1000000).ToString() + " Mb/s";
      }
    }

    public NetworkInterface NetworkInterface
    {
      get
      {
        return networkInterface;
      }
    }
  }
}
