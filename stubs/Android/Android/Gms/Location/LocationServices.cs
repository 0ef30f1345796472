// Stand-in for Google Play Services' location API (Android.Gms.Location): the fused location
// provider hands each registered listener the fixes the phone's GPS receives (DeviceGps), on the
// main thread, and GetLastLocation gives the latest one.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Gms.Common.Apis;
using Android.Locations;
using Android.OS;

namespace Android.Gms.Location
{
    public interface ILocationListener
    {
        void OnLocationChanged(Android.Locations.Location location);
    }

    /// <summary>The stand-in hands on every fix the phone gets, so the request's rates are not used.</summary>
    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;

        public LocationRequest SetInterval(long millis) => this;
        public LocationRequest SetFastestInterval(long millis) => this;
        public LocationRequest SetSmallestDisplacement(float meters) => this;
        public LocationRequest SetPriority(int priority) => this;
    }

    public interface IFusedLocationProviderApi
    {
        Android.Locations.Location GetLastLocation(GoogleApiClient client);
        void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener);
        void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener, Looper looper);
        void RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener);
    }

    public static class LocationServices
    {
        public static readonly Api Api = new Api();
        public static readonly IFusedLocationProviderApi FusedLocationApi = new FusedLocationProvider();
    }

    class FusedLocationProvider : IFusedLocationProviderApi
    {
        // Each listener with the client and connection it asked through; a disconnect ends its requests.
        readonly Dictionary<ILocationListener, (GoogleApiClient client, int connection)> requests = new Dictionary<ILocationListener, (GoogleApiClient, int)>();

        internal FusedLocationProvider()
        {
            DeviceGps.FixReceived += fix =>
            {
                lock (requests)
                    foreach (var listener in requests.Keys)
                        Phone.Post(() =>
                        {
                            if (Active(listener)) listener.OnLocationChanged(fix);
                        });
            };
        }

        bool Active(ILocationListener listener)
        {
            lock (requests)
                return requests.TryGetValue(listener, out var request) && request.client.IsConnected && request.client.Connection == request.connection;
        }

        /// <summary>The latest fix; none while location services are off, as on a phone.</summary>
        public Android.Locations.Location GetLastLocation(GoogleApiClient client) => DeviceGps.Enabled ? DeviceGps.LastFix : null;

        public void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener)
            => RequestLocationUpdates(client, request, listener, null);

        public void RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener, Looper looper)
        {
            if (!client.IsConnected) throw new InvalidOperationException("GoogleApiClient is not connected yet.");
            lock (requests) requests[listener] = (client, client.Connection);
        }

        public void RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener)
        {
            if (!client.IsConnected) throw new InvalidOperationException("GoogleApiClient is not connected yet.");
            lock (requests) requests.Remove(listener);
        }
    }
}
