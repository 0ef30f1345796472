/*
 * Unit-tests the pieces behind GPS tracking without a device. DistanceCalculator sums the track,
 * LocationFilter drops imprecise fixes, and ActivityRecordGrouper batches records for upload while
 * skipping those in flight. AttemptMonitorWrapper formats a monitored attempt, and LocationTrimmer
 * shortens a location label without cutting off its date. Fixes are built with a fixed longitude,
 * so changing only the latitude moves the track due north along a meridian and keeps the distances
 * easy to compute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenriTec.Controllers;
using RenriTec.Helper;
using RenriTec.Model;
using RenriTec.Tracking;
using Xunit;

namespace BelsaZa.Tests
{
    public class TrackingTests
    {
        private static ActivityRecord Fix(int id, int attempt, double latitude, double longitude = 8.54) =>
            new ActivityRecord { RecordId = id, ChallengeAttemptId = attempt, Latitude = latitude, Longitude = longitude };

        /// <summary>
        /// Every fix goes to attempt 1 with record id 0, in the given order.
        /// </summary>
        private static DistanceCalculator TrackNorth(params double[] latitudes)
        {
            var calculator = new DistanceCalculator();
            foreach (var latitude in latitudes)
                calculator.ActivityRecordReceived(Fix(0, 1, latitude));
            return calculator;
        }

        [Fact]
        public void DistanceIsSummedAlongTheTrackOnTheEarth()
        {
            // A single fix has no segment, so the length is 0.
            Assert.Equal(0, TrackNorth(47.37).TrackLenght);

            // Two steps of 0.01 degree northwards along a meridian, 1111.95 m each on the earth's mean sphere.
            var calculator = TrackNorth(47.37, 47.38, 47.39);

            // Two steps of 1111.95 m give 2223.9 m, compared to one decimal place.
            Assert.Equal(2223.9, calculator.TrackLenghtExact.ConvertTo(Geo.Measure.DistanceUnit.M).Value, 1);
            // The same length in km with two decimals: 2.2239 gives 2.22.
            Assert.Equal(2.22, calculator.TrackLenght);
        }

        [Theory]
        [InlineData(80, false)]
        [InlineData(80.5, true)]
        public void FixesLessAccurateThan80MetresAreFiltered(double accuracy, bool filtered)
        {
            // Filtered starts at the opposite of the expected value, so the assertion proves
            // ApplyFilter set it. The cases show that 80 m is kept and 80.5 m is dropped.
            var record = new ActivityRecord { Accuracy = accuracy, Filtered = !filtered };
            new LocationFilter().ApplyFilter(record);
            Assert.Equal(filtered, record.Filtered);
        }

        [Fact]
        public void RecordsAreGroupedByAttemptSkippingThoseInFlight()
        {
            var records = new List<ActivityRecord> { Fix(1, 10, 47), Fix(2, 20, 47), Fix(3, 10, 47), Fix(4, 20, 47), Fix(5, 30, 47) };
            // These in-flight entries share only id and attempt with records 2 and 5; their
            // latitude differs.
            var processing = new SynchronizedCollection<ActivityRecord> { Fix(2, 20, 0), Fix(5, 30, 0) };

            var groups = ActivityRecordGrouper.GroupRecordsByAttemptId(records, processing);

            // Attempt 30 vanishes because its only record is in flight; the record order within a
            // group is kept.
            Assert.Equal(new[] { 10, 20 }, groups.Keys.OrderBy(k => k));
            Assert.Equal(new[] { 1, 3 }, groups[10].Select(r => r.RecordId));
            Assert.Equal(new[] { 4 }, groups[20].Select(r => r.RecordId));
        }

        [Fact]
        public void MonitorWrapperShowsTheAttemptsDistanceAndDurationOrZeros()
        {
            // Started 1 h 2 min 3.4 s ago, over one 0.01° step of 1111.95 m, so the expected
            // display is 1.11 km and "1h 2m 3s", with the fraction of a second dropped. The
            // monitor is stopped before the wrapper reads it.
            var attempt = new ChallengeAttempt { StartedAt = DateTime.Now - new TimeSpan(0, 1, 2, 3, 400), Distance = TrackNorth(47.37, 47.38) };
            var monitor = new AttemptMonitor();
            monitor.StartMonitoring(attempt);
            monitor.StopMonitoring();
            var wrapper = new AttemptMonitorWrapper((s, e) => { });

            Assert.Equal("0 km", wrapper.Distance);
            Assert.Equal("0h 0m 0s", wrapper.Duration);

            wrapper.Monitor = monitor;
            // Concatenating the double uses the current culture's decimal separator, matching the
            // wrapper's output.
            Assert.Equal(1.11 + " km", wrapper.Distance);
            Assert.Equal("1h 2m 3s", wrapper.Duration);

            wrapper.UnsetMonitor();
            Assert.Equal("0 km", wrapper.Distance);
        }

        [Theory]
        [InlineData("Seestrasse 1, 6300 Zug 01.02.2020", 40, "Seestrasse 1, 6300 Zug 01.02.2020")]
        [InlineData("Bahnhofstrasse 100, 8001 Zurich 01.02.2020", 36, "Bahnhofstras, 8001 Zurich 01.02.2020")]
        [InlineData("Bahnhofstrasse 100, 8001 Zurich 01.02.2020", 20, "8001 Zuri 01.02.2020")]
        [InlineData("Gate 3, Terminal 1, Airport 01.02.2020", 30, "Gate 3, Terminal 1, 01.02.2020")]
        public void LocationIsTrimmedToMaxLengthKeepingTheDate(string location, int maxLength, string expected)
        {
            // 11 is the length of the date suffix with its space. In the second case the full text
            // has 42 chars, so at 36 the part before the date shrinks from 31 to 25 chars; the
            // first case's 33 chars already fit.
            Assert.Equal(expected, new LocationTrimmer().TrimLocationDate(location, 11, maxLength));
        }

        [Fact]
        public void LocationIsLeftUnchangedWhenTheDateIsLongerThanIt()
        {
            // The date length of 40 exceeds the 31-char text, which is returned whole even though
            // it is over 20.
            Assert.Equal("Bahnhofstrasse 100, 8001 Zurich", new LocationTrimmer().TrimLocationDate("Bahnhofstrasse 100, 8001 Zurich", 40, 20));
        }
    }
}
