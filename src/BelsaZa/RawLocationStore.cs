/*
 * Requests fused location updates in two modes on the inherited client. Continuous mode raises
 * newLocationReceived for every fix until StopListening. First-location mode also raises the event
 * for the first fix, then stops updates and passes LastKnownPosition to the stored callback. The
 * two Start methods differ only in whether callbackOnFirstPosition is set, and OnLocationChanged
 * reads that field to choose the mode.
 */
using Android.Content;
using Android.Gms.Location;
using Android.Locations;
using Location = Android.Locations.Location;
using Android.OS;
using Android.Runtime;
using System;
using RenriTec;
using RenriTec.Model;

namespace BelsaZa {
    public class RawLocationStore : AndroidLocationManager,
    Android.Gms.Location.ILocationListener {

        public event Action<ActivityRecord> newLocationReceived;
        /// <summary>
        /// When non-null, the next location ends the updates and triggers this callback.
        /// </summary>
        Action<ActivityRecord> callbackOnFirstPosition;

        public RawLocationStore(Context context) : base(context) {
        }

        public void StartListeningForFirstLocation(Action<ActivityRecord> callbackOnFirstPosition) {
            this.callbackOnFirstPosition = callbackOnFirstPosition;

            LocationRequest locationRequest = CreateDefaultRequest();
            // No looper is passed, so updates go to the looper of the thread making this call.
            LocationServices.FusedLocationApi.RequestLocationUpdates(googleApiClient, locationRequest, this);

            IntelligentLogger.LogDebug("Start listening for one location.");
        }

        public void StartListening() {
            // Clearing the callback keeps an earlier first-location request from stopping these
            // continuous updates.
            callbackOnFirstPosition = null;

            LocationRequest locationRequest = CreateDefaultRequest();
            LocationServices.FusedLocationApi.RequestLocationUpdates(googleApiClient, locationRequest, this);

            IntelligentLogger.LogDebug("Start listening for location updates");
        }

        public void StopListening() {
            // Removing updates can throw when the client is not connected; that is logged as a
            // warning and swallowed.
            try {
                LocationServices.FusedLocationApi.RemoveLocationUpdates(googleApiClient, this);
                IntelligentLogger.LogDebug("Stop listening for location updates");
            }
            catch (System.Exception) {
                IntelligentLogger.LogWarn("Trying to remove location updates from disconnected API.");
            }
        }

        private void StopListeningAndCallback() {
            StopListening();
            // The callback gets the client's last known location, which can be null, not the
            // location that triggered this.
            callbackOnFirstPosition(LastKnownPosition);
        }

        public void OnLocationChanged(Location location) {
            IntelligentLogger.LogDebug("Got a new location! {0}", location.AsActivityRecord().ToString());

            if (newLocationReceived != null) {
                // The event fires before the first-location check, so subscribers also get the fix
                // that ends a first-location request.
                newLocationReceived(location.AsActivityRecord());
            }

            if (callbackOnFirstPosition != null) {
                StopListeningAndCallback();
            }
        }

        public ActivityRecord LastKnownPosition {
            get {
                // Asks the client for its most recent cached fix; null means none is available.
                var lastLocation = LocationServices.FusedLocationApi.GetLastLocation(googleApiClient);

                if (lastLocation != null) {
                    return lastLocation.AsActivityRecord();
                }
                else {
                    return null;
                }
            }
        }

        public bool IsGeolocationEnabled {
            get {
                LocationManager locationManager = context.GetSystemService(Context.LocationService) as LocationManager;
                // Only the GPS provider is checked; a null location service also counts as
                // disabled.
                return locationManager != null && locationManager.IsProviderEnabled(LocationManager.GpsProvider);
            }
        }

        static LocationRequest CreateDefaultRequest() {
            var locationRequest = new LocationRequest();
            // Every 10 seconds at high accuracy, and not faster than every 5 seconds when fixes
            // come from elsewhere.
            locationRequest.SetInterval(10 * 1000);
            locationRequest.SetFastestInterval(5 * 1000);
            locationRequest.SetPriority(LocationRequest.PriorityHighAccuracy);

            return locationRequest;
        }
    }
}
