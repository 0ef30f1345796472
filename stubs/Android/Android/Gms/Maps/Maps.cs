// Stand-in for Google Maps (Android.Gms.Maps, .Model), a renderer: the map keeps what the app gives it
// (markers, camera, settings) and the fragment describes it, so the Device's screen shows the map.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class SupportMapFragment : Android.Support.V4.App.Fragment
    {
        readonly GoogleMap map = new GoogleMap();

        /// <summary>The stand-in map is ready as soon as the fragment exists.</summary>
        public void GetMapAsync(IOnMapReadyCallback callback) => callback.OnMapReady(map);

        public override string ToString() => map.ToString();
    }

    public class UiSettings : Java.Lang.Object
    {
        internal UiSettings() { }
        public bool ZoomControlsEnabled { get; set; }
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLng target, float zoom) { Target = target; Zoom = zoom; }
        internal LatLng Target { get; }
        internal float Zoom { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(latLng, zoom);
    }

    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;

        readonly List<MarkerOptions> markers = new List<MarkerOptions>();
        CameraUpdate camera;

        internal GoogleMap() { }

        public int MapType { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        /// <summary>
        /// No location permission is checked here, unlike Android, which throws SecurityException
        /// when the permission is missing.
        /// </summary>
        public bool MyLocationEnabled { get; set; }

        public Marker AddMarker(MarkerOptions options)
        {
            markers.Add(options);
            return new Marker();
        }

        public void AnimateCamera(CameraUpdate update) => camera = update;

        public override string ToString()
        {
            string text = camera == null ? "camera not set" : $"camera {camera.Target} zoom {camera.Zoom.ToString(CultureInfo.InvariantCulture)}";
            if (MyLocationEnabled && Android.Locations.DeviceGps.LastFix != null)
                text += $"; my location {new LatLng(Android.Locations.DeviceGps.LastFix.Latitude, Android.Locations.DeviceGps.LastFix.Longitude)}";
            return markers.Aggregate(text, (s, m) => s + $"; marker \"{m.Title}\" at {m.Position}");
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        /// <summary>
        /// The values are kept as given, unlike Android, which clamps latitude to -90..90 and wraps
        /// longitude into -180..180.
        /// </summary>
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:0.######},{1:0.######}", Latitude, Longitude);
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor() { }
    }

    public static class BitmapDescriptorFactory
    {
        public const float HueRed = 0f;
        public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor();
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        internal string Title { get; private set; }

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        /// <summary>
        /// The icon is dropped and the marker is described without it, unlike Android, which draws
        /// it.
        /// </summary>
        public MarkerOptions SetIcon(BitmapDescriptor icon) => this;
    }

    public class Marker : Java.Lang.Object
    {
        internal Marker() { }
    }
}
