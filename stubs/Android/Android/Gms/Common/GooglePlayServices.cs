// Stand-in for Google Play Services' base (Android.Gms.Common, .Apis): the availability check and
// GoogleApiClient, whose Connect reports the connection to its registered callbacks.
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public static class GooglePlayServicesUtil
    {
        /// <summary>The stand-in phone always has Play Services.</summary>
        public static int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        public static string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "UNKNOWN_ERROR_CODE(" + errorCode + ")";
    }
}

namespace Android.Gms.Common.Apis
{
    /// <summary>An API a client is built with, such as LocationServices.Api.</summary>
    public class Api : Java.Lang.Object
    {
        internal Api() { }
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        public interface IConnectionCallbacks
        {
            void OnConnected(Bundle connectionHint);
            void OnConnectionSuspended(int cause);
        }

        public interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(ConnectionResult result);
        }

        readonly List<IConnectionCallbacks> connectionCallbacks = new List<IConnectionCallbacks>();
        readonly List<IOnConnectionFailedListener> failedListeners = new List<IOnConnectionFailedListener>();

        GoogleApiClient() { }

        public bool IsConnected { get; private set; }
        /// <summary>Counts the connections; requests made through the client end with the connection.</summary>
        internal int Connection { get; private set; }
        public bool IsConnecting => false;

        public bool IsConnectionCallbacksRegistered(IConnectionCallbacks listener) => connectionCallbacks.Contains(listener);
        public void RegisterConnectionCallbacks(IConnectionCallbacks listener) { if (!connectionCallbacks.Contains(listener)) connectionCallbacks.Add(listener); }
        public void UnregisterConnectionCallbacks(IConnectionCallbacks listener) => connectionCallbacks.Remove(listener);
        public bool IsConnectionFailedListenerRegistered(IOnConnectionFailedListener listener) => failedListeners.Contains(listener);
        public void RegisterConnectionFailedListener(IOnConnectionFailedListener listener) { if (!failedListeners.Contains(listener)) failedListeners.Add(listener); }
        public void UnregisterConnectionFailedListener(IOnConnectionFailedListener listener) => failedListeners.Remove(listener);

        /// <summary>Play Services is always there, so the connection succeeds at once; an already connected client does nothing.</summary>
        public void Connect()
        {
            if (IsConnected) return;
            IsConnected = true;
            Connection++;
            foreach (var callbacks in connectionCallbacks.ToArray())
                callbacks.OnConnected(null);
        }

        public void Disconnect() => IsConnected = false;

        public class Builder
        {
            readonly GoogleApiClient client = new GoogleApiClient();

            public Builder(Context context) { }

            public Builder AddApi(Api api) => this;
            public Builder AddConnectionCallbacks(IConnectionCallbacks listener) { client.RegisterConnectionCallbacks(listener); return this; }
            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener) { client.RegisterConnectionFailedListener(listener); return this; }
            public GoogleApiClient Build() => client;
        }
    }
}
