// Stand-in for the Windows COM component NETWORKLIST (Network List Manager), which can't be had
// without COM: IsConnectedToInternet is answered from the machine's network interfaces.
using System.Linq;
using System.Net.NetworkInformation;

namespace NETWORKLIST;

public interface INetworkListManager
{
    bool IsConnectedToInternet { get; }
}

public class NetworkListManagerClass : INetworkListManager
{
    /// <summary>
    /// True when an interface other than loopback or a tunnel is up and has a gateway.
    /// </summary>
    public bool IsConnectedToInternet =>
        NetworkInterface.GetAllNetworkInterfaces().Any(ni =>
            ni.OperationalStatus == OperationalStatus.Up
            && ni.NetworkInterfaceType is not (NetworkInterfaceType.Loopback or NetworkInterfaceType.Tunnel)
            && ni.GetIPProperties().GatewayAddresses.Count > 0);
}
