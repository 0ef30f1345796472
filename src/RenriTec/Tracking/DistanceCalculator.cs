/*
 * Adds up the length of a track from activity records that arrive one at a time. Each record after
 * the first adds the length of a two-point line from the previous record, whether or not it is
 * marked Filtered. The total is exposed exactly and in kilometres.
 */
using System;
using RenriTec.Model;
using Geo;

using Geo.Measure;
using Geo.Geometries;

namespace RenriTec.Tracking
{
	public class DistanceCalculator
	{
		private ActivityRecord lastActivityRecord;
		private Distance trackLength;

		public double TrackLenght {
			get {
				// Rounded to two decimals, so 1234.567 m reads as 1.23.
				return Math.Round(trackLength.ConvertTo(DistanceUnit.Km).Value, 2);
			}
		}

		public Distance TrackLenghtExact {
			get {
				return trackLength;
			}
		}

		public void ActivityRecordReceived(ActivityRecord newRecord)
		{
			if (lastActivityRecord != null){
				Distance distance = CalculateDistanceBetweenLastTwoRecords(newRecord);
				trackLength = trackLength + distance;
			}
			lastActivityRecord = newRecord;

		}

		private Distance CalculateDistanceBetweenLastTwoRecords(ActivityRecord newRecord)
		{
			Coordinate coordinate1 = lastActivityRecord.ToCoordinate();
			Coordinate coordinate2 = newRecord.ToCoordinate();

			LineString lineString = new LineString(coordinate1, coordinate2);
			Distance result = lineString.GetLength();
			return result;
		}
	}
}
