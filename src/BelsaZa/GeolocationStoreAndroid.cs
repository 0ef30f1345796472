/*
 * Streams fused location updates to subscribers as ActivityRecord values and tracks whether
 * updates are running. StartListening and StopListening add and remove this object as the listener
 * on the inherited client, which should be connected through ConnectGoogleAPI before that. Each
 * received location is converted by the extension methods below and raised through
 * PositionChanged.
 */
using Android.Content;
using Android.Gms.Location;
using Android.Locations;
using Location = Android.Locations.Location;
using Android.OS;
using Android.Runtime;
using RenriTec;
using RenriTec.Model;

namespace BelsaZa
{
    public class GeolocationStoreAndroid : AndroidLocationManager, Android.Gms.Location.ILocationListener, IGeolocationStore
    {
        private bool isListening = false;

        public event System.Action<ActivityRecord> PositionChanged;

        public GeolocationStoreAndroid(Context context) : base(context)
        {
        }

        public void StartListening()
        {
            var locationRequest = new LocationRequest();
            // Updates come about every 5 seconds and never faster, and only after a move of at
            // least 20 metres.
            locationRequest.SetInterval(5000);
            locationRequest.SetFastestInterval(5000);
            locationRequest.SetSmallestDisplacement(20.0f);
            locationRequest.SetPriority(LocationRequest.PriorityHighAccuracy);

            // Updates are delivered on the main looper, so OnLocationChanged and the
            // PositionChanged handlers run on the UI thread.
            LocationServices.FusedLocationApi.RequestLocationUpdates(googleApiClient, locationRequest, this, Looper.MainLooper);

            // The flag is set only after the request succeeds; if the request throws, it stays
            // false.
            isListening = true;
        }

        public void OnLocationChanged(Location location)
        {
            if (PositionChanged != null)
            {
                PositionChanged(LocationExtensions.AsActivityRecord(location));
            }
        }

        public void StopListening()
        {
            LocationServices.FusedLocationApi.RemoveLocationUpdates(googleApiClient, this);

            isListening = false;
        }

        public bool IsListening
        {
            get { return isListening; }
        }
    }

    public static class LocationExtensions
    {
        /// <summary>
        /// Copies position, altitude, speed, accuracy and bearing from the Android location; the
        /// fix time, in milliseconds since the Unix epoch, becomes a local time.
        /// </summary>
        public static ActivityRecord AsActivityRecord(this Location location)
        {
            return new ActivityRecord()
            {
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                Altitude = location.Altitude,
                Speed = location.Speed,
                Accuracy = location.Accuracy,
                Heading = location.Bearing,
                RecordTime = UnixTimeStampToDateTime(location.Time)
            };
        }

        public static System.DateTime UnixTimeStampToDateTime(long unixTimeStamp)
        {
            // Unix timestamp is milliseconds past epoch
            System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            // Example: 90000 ms adds one minute thirty seconds to the epoch in UTC, and the result
            // is then shifted to the device's time zone.
            dateTime = dateTime.AddMilliseconds(unixTimeStamp).ToLocalTime();
            return dateTime;
        }
    }
}
