// Stand-in for Xam.Plugin.Connectivity: whether this machine is connected to a network.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new MachineConnectivity();

        class MachineConnectivity : IConnectivity
        {
            public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
