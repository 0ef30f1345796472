/*
 * Turns Google Maps' IOnMapReadyCallback into a .NET event. OnMapReady keeps the map in Map and
 * raises MapReadyAction with it.
 */
using System;
using Android.App;
using Android.Gms.Maps;
using Android.Runtime;
using RenriTec;

namespace BelsaZa.UIComponentHelpers
{
    public class OnMapReadyHelper : Java.Lang.Object, IOnMapReadyCallback
    {
        public event Action<GoogleMap> MapReadyAction;

        public GoogleMap Map { get; private set; }

        public void OnMapReady(GoogleMap googleMap)
        {
            Map = googleMap;
            MapReadyAction?.Invoke(Map);
        }
    }
}
