/*
 * Answers whether the device has an active network that is connected.
 */
using RenriTec;
using Android.Net;
using RenriTec.ServerInterface;

namespace BelsaZa
{
    class ConnectivityService : IConnectivityManager
    {
        readonly ConnectivityManager connectivityManager;

        public ConnectivityService(ConnectivityManager connectivityManager)
        {
            this.connectivityManager = connectivityManager;
        }

        public bool IsConnected()
        {
            var networkInfo = connectivityManager.ActiveNetworkInfo;
            // No active network gives null here, which counts as not connected.
            return networkInfo != null && networkInfo.IsConnected;
        }
    }
}
