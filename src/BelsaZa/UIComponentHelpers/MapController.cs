/*
 * Wraps the GoogleMap of a SupportMapFragment. The constructor requests the map asynchronously
 * through OnMapReadyHelper. When the map arrives, it is stored in Map and configured, and then
 * OnMapReady is raised. FocusOnChallenge and CenterOnLocation called before that point add
 * themselves as OnMapReady handlers and run again once Map is set. Camera moves are posted to the
 * activity's UI thread.
 */
using System;
using Android.App;
using Activity = Android.App.Activity;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using RenriTec;
using RenriTec.Model;

namespace BelsaZa.UIComponentHelpers
{
    public class MapController
    {
        /// <summary>
        /// The same zoom level, 18, is used for both centring methods.
        /// </summary>
        private const int zoomFactor = 18;

        private Activity activity;

        public GoogleMap Map { get; private set; }

        public event Action OnMapReady;

        public MapController(SupportMapFragment mapFrag, Activity activity)
        {
            this.activity = activity;

            var mapReadyHelper = new OnMapReadyHelper();
            // Map is assigned and configured before OnMapReady fires, so queued calls find a
            // non-null Map when they re-run.
            mapReadyHelper.MapReadyAction += (googleMap) =>
            {
                Map = googleMap;
                InitializeMap();
                OnMapReady?.Invoke();
            };
            mapFrag.GetMapAsync(mapReadyHelper);
        }

        private void InitializeMap()
        {
            Map.MapType = GoogleMap.MapTypeNormal;
            Map.UiSettings.ZoomControlsEnabled = true;
            // Showing the device location layer requires location permission to have been granted
            // by then.
            Map.MyLocationEnabled = true;
        }

        public void FocusOnChallenge(Challenge currentChallenge)
        {
            if (Map == null)
            {
                // The call is deferred. It re-runs with the same challenge when the map becomes
                // ready, and adds the marker then.
                OnMapReady += () => FocusOnChallenge(currentChallenge);
                return;
            }

            var marker = new MarkerOptions();
            // The marker is placed at the challenge location, uses the challenge title, and has
            // the default red pin.
            marker.SetPosition(new LatLng(currentChallenge.location.latitude, currentChallenge.location.longitude));
            marker.SetTitle(currentChallenge.title);
            marker.SetIcon(BitmapDescriptorFactory.DefaultMarker(BitmapDescriptorFactory.HueRed));
            Map.AddMarker(marker);

            CenterOnMarker(marker);
        }

        public void CenterOnLocation(ActivityRecord location)
        {
            // A null location only logs a warning and leaves the camera where it is.
            if (location != null)
            {
                if (Map == null)
                {
                    // Queued like FocusOnChallenge until the map is ready.
                    OnMapReady += () => CenterOnLocation(location);
                    return;
                }
                activity.RunOnUiThread(() =>
                {
                    var moveCoordinates = CameraUpdateFactory.NewLatLngZoom(
                            new LatLng(location.Latitude, location.Longitude), zoomFactor);
                    Map.AnimateCamera(moveCoordinates);
                });
            }
            else
            {
                IntelligentLogger.LogWarn("No current position to zoom on the map!");
            }
        }

        /// <summary>
        /// This requires Map to be set. Unlike the other public methods, it does not queue itself
        /// when the map is not yet ready.
        /// </summary>
        public void CenterOnMarker(Android.Gms.Maps.Model.MarkerOptions marker)
        {
            activity.RunOnUiThread(() =>
            {
                var moveCoordinates = CameraUpdateFactory.NewLatLngZoom(marker.Position, zoomFactor);
                Map.AnimateCamera(moveCoordinates);
            });
        }
    }
}
