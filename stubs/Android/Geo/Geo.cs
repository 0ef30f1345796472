// Stand-in for the Geo library (not served here): coordinates, line strings and their length on the earth.
using System;
using Geo.Measure;

namespace Geo
{
    public class Coordinate
    {
        public Coordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}

namespace Geo.Measure
{
    public enum DistanceUnit
    {
        M,
        Km
    }

    public struct Distance
    {
        public Distance(double value, DistanceUnit unit)
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; }
        public DistanceUnit Unit { get; }

        private double Meters => Unit == DistanceUnit.Km ? Value * 1000 : Value;

        public Distance ConvertTo(DistanceUnit unit) => new Distance(unit == DistanceUnit.Km ? Meters / 1000 : Meters, unit);

        public static Distance operator +(Distance a, Distance b) => new Distance(a.Meters + b.Meters, DistanceUnit.M);
    }
}

namespace Geo.Geometries
{
    public class LineString
    {
        const double EarthRadiusMeters = 6371008.8;
        private readonly Coordinate[] coordinates;

        public LineString(params Coordinate[] coordinates)
        {
            this.coordinates = coordinates;
        }

        /// <summary>Great-circle (haversine) length of the line on the earth's mean sphere.</summary>
        public Distance GetLength()
        {
            double meters = 0;
            for (int i = 1; i < coordinates.Length; i++)
            {
                double lat1 = Rad(coordinates[i - 1].Latitude), lat2 = Rad(coordinates[i].Latitude);
                double dLat = lat2 - lat1, dLon = Rad(coordinates[i].Longitude - coordinates[i - 1].Longitude);
                double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
                meters += 2 * EarthRadiusMeters * Math.Asin(Math.Min(1, Math.Sqrt(h)));
            }
            return new Distance(meters, DistanceUnit.M);
        }

        static double Rad(double degrees) => degrees * Math.PI / 180;
    }
}
