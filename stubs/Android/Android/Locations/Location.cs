// Stand-in for Android.Locations: a position fix, the LocationManager's provider check, and the
// phone's GPS receiver, which the Device (or a test) drives through DeviceGps.
using System;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Speed { get; set; }
        public float Accuracy { get; set; }
        public float Bearing { get; set; }
        /// <summary>Milliseconds since the Unix epoch (UTC).</summary>
        public long Time { get; set; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        internal LocationManager() { }

        public bool IsProviderEnabled(string provider) => provider == GpsProvider && DeviceGps.Enabled;
    }

    /// <summary>
    /// The phone's GPS receiver: the Device (command `gps LAT LON [ACCURACY]`, `gps off|on`) and tests
    /// give it fixes here; the fused location provider hands them to the app.
    /// </summary>
    public static class DeviceGps
    {
        /// <summary>GPS is on unless the Device turns it off; while off, fixes are not received.</summary>
        public static bool Enabled { get; set; } = true;

        public static event Action<Location> FixReceived;

        /// <summary>The latest fix received, null before the first one.</summary>
        public static Location LastFix { get; private set; }

        public static void Fix(double latitude, double longitude, float accuracy = 5f)
        {
            if (!Enabled) return;
            LastFix = new Location
            {
                Latitude = latitude,
                Longitude = longitude,
                Accuracy = accuracy,
                Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
            FixReceived?.Invoke(LastFix);
        }
    }
}
