/*
 * Drives the app end to end through the Phone and TestPhone helpers: it taps and types into views
 * by id, then asserts on the text dump of the rendered screen. Each test first calls
 * TestPhone.StartFresh and then TestPhone.SignUp, so it starts signed in with nothing tracked.
 * After the UI steps, the results are checked against the test server. Attempts are loaded back
 * through UserRESTStore, authenticated with the account the app stored. RequestPaths records every
 * HTTP request path, so a test can assert which endpoints the app called and in what order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Locations;
using RenriTec.Model;
using RenriTec.ServerInterface;
using Xunit;
using Location = RenriTec.Model.Location;
using Phone = Android.App.Phone;

namespace BelsaZa.Tests
{
    /// <summary>Manual tracking (ManualTrackingActivity) and GPS tracking (TrackingDetailsActivity with AndroidTrackingService).</summary>
    public class TrackingScreenTests
    {
        [Fact]
        public void ManualEntriesReachTheServerWithAndWithoutAnEventAndInvalidValuesSendNothing()
        {
            TestPhone.StartFresh();
            TestPhone.SignUp();
            // Created before the first submit so the System.Net.Http event source is already
            // enabled when the uploads start; disposing it at the end of the test stops the
            // listening.
            using var paths = new RequestPaths();
            // Yesterday, because the manual validator refuses a participation date in the future.
            DateTime day = DateTime.Today.AddDays(-1);

            Phone.Tap("go_button");
            // "2,5x" fails to parse, so the submit only shows a toast and nothing reaches the
            // server; the corrected "2,5" uses a comma as the decimal separator.
            Phone.Type("mkmInput", "2,5x");
            Phone.Tap("submitButton");
            Assert.Contains("toast: Invalid distance value", Phone.Screen());
            Phone.Type("mkmInput", "2,5");
            Phone.Tap("manualStartDate");
            Phone.Dialog(day.ToString("yyyy-MM-dd"));
            Phone.Tap("manualStartTime");
            Phone.Dialog("07:45");
            Phone.Tap("submitButton");
            // Gives the upload time to finish before the screen is read.
            Phone.Wait(800);
            string screen = Phone.Screen();
            Assert.Contains("screen TrackingSelectionActivity", screen);
            Assert.Contains("toast: You submitted Running. Well done!", screen);

            // With an event: Yoga (time, no km; choosing it turns GPS tracking back off), the event tapped in the list.
            Challenge challenge = CreateChallenge("Yoga " + Guid.NewGuid().ToString("N"));
            Phone.Tap("tracking_type_chooser");
            Phone.Pick("spinner1", 3);
            Phone.Tap("winter_activity_button");
            // The list renders rows as "[n] title", so the row index is read from the screen text;
            // the GUID in the title keeps the match unique among other events on the server.
            Phone.Pick("challengesList", int.Parse(Regex.Match(Phone.Screen(), @"\[(\d+)\] " + challenge.title).Groups[1].Value));
            Assert.Contains("Submit km to " + challenge.title, Phone.Screen());
            Phone.Type("mhoursInput", "1");
            // 75 minutes is refused because minutes must stay below 60; the retry of 1 h 30 min
            // becomes 5400 s at the Yoga assertion.
            Phone.Type("mminutesInput", "75");
            Phone.Tap("submitButton");
            Assert.Contains("toast: Invalid minutes value", Phone.Screen());
            Phone.Type("mminutesInput", "30");
            Phone.Tap("submitButton");
            Phone.Wait(800);
            Assert.Contains("screen TrackingSelectionActivity", Phone.Screen());

            // Filtering by suffix ignores sign-in and list requests; the order proves the
            // event-less entry went to the general endpoint and the Yoga entry to the event's own
            // endpoint.
            Assert.Equal(new[] { "/api/v2/challenge_attempts", $"/api/v2/challenges/{challenge.id}/challenge_attempts" },
                paths.Where(p => p.EndsWith("challenge_attempts")));
            var activities = LoadUser().Activities;
            Assert.Equal(2.5, activities.Single(a => a.ActivityType == "Running").Km);
            Assert.Equal(5400, activities.Single(a => a.ActivityType == "Yoga").Duration);
            string page = new HttpClient().GetStringAsync(TestServer.BaseUrl).Result;
            // Yesterday 07:45 local time must appear in UTC ISO form, e.g. 05:45:00Z when the
            // phone is at UTC+2.
            Assert.Contains(day.AddHours(7).AddMinutes(45).ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"), page);
        }

        [Fact]
        public void GpsTrackingShowsAndUploadsTheFixesStopEndsItAndBackAsksToStop()
        {
            TestPhone.StartFresh();
            TestPhone.SignUp();
            Phone.Tap("tracking_type_chooser");
            Phone.Tap("go_button");
            Assert.Contains("tracking_start_stop_btn Button \"Start tracking\"", Phone.Screen());

            Phone.Tap("tracking_start_stop_btn");
            // The fixes differ by 0.01° in latitude (about 1111.95 m) and 0.01° in longitude
            // (about 676.6 m at this latitude), so the straight-line track is about 1301.6 m,
            // shown as "1.3 km".
            DeviceGps.Fix(52.52, 13.40);
            Phone.Run();
            DeviceGps.Fix(52.53, 13.41);
            Phone.Wait(1100);
            // Opening the first notification must lead back to TrackingDetailsActivity.
            Phone.Notification(0);
            string screen = Phone.Screen();
            Assert.Contains("screen TrackingDetailsActivity", screen);
            Assert.Contains("tracking_distance TextView \"1.3 km\"", screen);
            // After the 1.1 s wait the running duration must no longer read zero.
            Assert.DoesNotContain("tracking_duration TextView \"0h 0m 0s\"", screen);
            Assert.Contains("Stop tracking", screen);

            Phone.Tap("tracking_start_stop_btn");
            // Stopping asks for confirmation, and only the positive answer ends the attempt and
            // uploads it.
            Phone.Dialog("positive");
            Phone.Wait(300);
            Assert.Contains("tracking_start_stop_btn Button \"Start tracking\"", Phone.Screen());
            // The range around 1.30 km leaves room for rounding of the stored distance.
            Assert.InRange((double)LoadUser().Activities.Single(a => a.ActivityType == "Running").Km, 1.25, 1.35);

            Phone.Tap("tracking_start_stop_btn");
            // Leaving the screen while tracking runs must ask first; after accepting, the tracking
            // notification text must be gone from the screen dump.
            Phone.Back();
            Assert.Contains("Do you want to stop tracking?", Phone.Screen());
            Phone.Dialog("positive");
            Phone.Wait(300);
            screen = Phone.Screen();
            Assert.Contains("screen TrackingSelectionActivity", screen);
            Assert.DoesNotContain("belsaza tracking", screen);
        }

        /// <summary>An event nearby, starting now, created on the server as the app's create-event screen does.</summary>
        static Challenge CreateChallenge(string title)
        {
            var store = new ChallengeRESTStore();
            store.RestClient.Authenticator = SignedIn(out _);
            // The store reports through a callback, so a TaskCompletionSource turns it into a
            // value; Task.Result blocks until the callback has fired.
            var created = new TaskCompletionSource<Challenge>();
            store.CreateChallenge(created.SetResult, new Challenge
            {
                title = title, description = "Stretching", category = 1, startTime = DateTime.Now,
                location = new Location { name = "Park", latitude = 52.52, longitude = 13.40 }
            });
            return created.Task.Result;
        }

        /// <summary>The signed-in user as the server computes it.</summary>
        static User LoadUser()
        {
            var store = new UserRESTStore();
            store.RestClient.Authenticator = SignedIn(out string userId);
            var loaded = new TaskCompletionSource<User>();
            store.LoadUser(userId, loaded.SetResult);
            return loaded.Task.Result;
        }

        /// <summary>The app's stored account.</summary>
        static BelsaZaOAuthAuthenticator SignedIn(out string userId)
        {
            var authenticator = new BelsaZaOAuthAuthenticator(OAuthFactory.BuildAuthenticator());
            // The stored account is reloaded and awaited before GetUser reads the user id from it.
            authenticator.ReloadAccount().Wait();
            userId = authenticator.GetUser().userId;
            return authenticator;
        }

        /// <summary>The paths of the HTTP requests started while it listens.</summary>
        sealed class RequestPaths : EventListener, IEnumerable<string>
        {
            readonly List<string> paths = new List<string>();

            protected override void OnEventSourceCreated(EventSource source)
            {
                // Only the HTTP event source is enabled, at Informational level, which includes
                // RequestStart.
                if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                // In the RequestStart payload, index 3 is the path and query. The lock is needed
                // because events can arrive on other threads while a test enumerates.
                if (e.EventName == "RequestStart") lock (paths) paths.Add((string)e.Payload[3]);
            }

            public IEnumerator<string> GetEnumerator()
            {
                // Enumerates a snapshot copy, so requests arriving during a LINQ query cannot
                // disturb it.
                lock (paths) return paths.ToList().GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
