// Stand-in for Android.Net: ConnectivityManager and NetworkInfo (read from this machine's network
// state) and Uri (a parsed URI string).
using System.Net.NetworkInformation;

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager() { }

        /// <summary>Null when the machine has no network up, as on a phone without a network.</summary>
        public NetworkInfo ActiveNetworkInfo => NetworkInterface.GetIsNetworkAvailable() ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo() { }
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }

    public class Uri : Java.Lang.Object
    {
        readonly string uriString;

        Uri(string uriString) { this.uriString = uriString; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uriString;
    }
}
