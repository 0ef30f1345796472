/*
 * Wraps a Google Play Services API client set up for location services, as a base for classes that
 * ask for location updates. The constructor builds the client and throws if Play Services are
 * unavailable on the device. Callers connect with ConnectGoogleAPI and may pass an action;
 * OnConnected runs that action once the client reports the connection. DisconnectGoogleAPI removes
 * both callbacks and disconnects, so a later ConnectGoogleAPI registers them again. Subclasses use
 * the protected client and context to request locations.
 */
using System;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using RenriTec;

namespace BelsaZa {
    public abstract class AndroidLocationManager : Java.Lang.Object,
        GoogleApiClient.IConnectionCallbacks,
        GoogleApiClient.IOnConnectionFailedListener {
        protected GoogleApiClient googleApiClient;
        protected Context context;

        /// <summary>
        /// Holds the action from the latest ConnectGoogleAPI call; each call replaces it, and
        /// passing nothing clears it.
        /// </summary>
        protected Action googleApiClientConnected;

        public AndroidLocationManager(Context context) {
            this.context = context;

            InitializeGoogleAPI();
        }

        public void ConnectGoogleAPI(Action connectedAction = null) {
            googleApiClientConnected = connectedAction;

            // The builder already adds both callbacks; these checks add them back after
            // DisconnectGoogleAPI has removed them, without registering them twice.
            if (!googleApiClient.IsConnectionCallbacksRegistered(this)) {
                googleApiClient.RegisterConnectionCallbacks(this);
            }

            if (!googleApiClient.IsConnectionFailedListenerRegistered(this)) {
                googleApiClient.RegisterConnectionFailedListener(this);
            }

            if(!googleApiClient.IsConnected || !googleApiClient.IsConnecting) {
                googleApiClient.Connect();
            }
        }

        public void DisconnectGoogleAPI() {
            // Any error while disconnecting is written to the console and swallowed, so callers
            // can disconnect without guarding the call.
            try {
                // A null client or one that is not connected makes this a no-op.
                if (googleApiClient != null && googleApiClient.IsConnected) {
                    if (googleApiClient.IsConnectionCallbacksRegistered(this)) {
                        googleApiClient.UnregisterConnectionCallbacks(this);
                    }

                    if (googleApiClient.IsConnectionFailedListenerRegistered(this)) {
                        googleApiClient.UnregisterConnectionFailedListener(this);
                    }

                    googleApiClient.Disconnect();
                }
            } catch (Exception ex) {
                System.Console.WriteLine("Error while tryin to disconnect Google API: " + ex.Message);
            }
        }

        /// <summary>
        /// Play Services call this when the client connects; the action stored by ConnectGoogleAPI
        /// runs here, on the callback's thread.
        /// </summary>
        public void OnConnected(Bundle connectionHint) {
            IntelligentLogger.LogDebug("FusedLocationApi connected");
            if (googleApiClientConnected != null) {
                googleApiClientConnected();
            }
        }

        public void OnConnectionSuspended(int cause) {
            IntelligentLogger.LogDebug("FusedLocationApi OnConnectionSuspended");
        }

        public void OnConnectionFailed(Android.Gms.Common.ConnectionResult result) {
            IntelligentLogger.LogDebug("FusedLocationApi OnConnectionFailed");
        }

        void InitializeGoogleAPI() {
            var resultCode = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(context);

            // The client is built only when the availability check succeeds; otherwise the message
            // is logged and the exception ends the constructor.
            if (resultCode == ConnectionResult.Success) {
                googleApiClient = new GoogleApiClient.Builder(context)
                    .AddApi(LocationServices.Api)
                    .AddConnectionCallbacks(this)
                    .AddOnConnectionFailedListener(this)
                    .Build();

            } else {
                var warning = string.Format("There is a problem with Google Play Services on this device: {0} - {1}",
                    resultCode, GooglePlayServicesUtil.GetErrorString(resultCode));
                IntelligentLogger.LogDebug(warning);
                throw new Exception(warning);
            }
        }
    }
}
