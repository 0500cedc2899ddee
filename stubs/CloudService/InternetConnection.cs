// Stand-in for CloudService.InternetConnection (the CloudService client library, not in the repo):
// whether this computer has a working network connection, from its network interfaces.
using System.Linq;
using System.Net.NetworkInformation;

namespace CloudService
{
  public static class InternetConnection
  {
    public static bool IsAvaillable()
    {
      if (!NetworkInterface.GetIsNetworkAvailable()) return false;
      return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
        && n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel);
    }
  }
}
