/*
 * Drives the events screens end to end on the simulated phone and checks what reached the test
 * server. The static helpers reuse the phone's own database: SignedIn rebuilds the signed-in
 * controller from it, CreateEvent posts an event and EventsNear reads events back, each through a
 * store that controller authorises. The first test seeds two events and unsent GPS records, moves
 * the fix to reorder the list, uploads the records and then opens the manual and the automatic
 * tracking screens for an event. The second enters an event through the create screen, which
 * refuses it twice before accepting it. Each test starts a fresh phone and signs up first, since
 * the helpers need the stored account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Locations;
using RenriTec;
using RenriTec.Controllers;
using RenriTec.DataAccess;
using RenriTec.Model;
using RenriTec.ServerInterface;
using Xunit;
using Location = RenriTec.Model.Location;
using Phone = Android.App.Phone;

namespace BelsaZa.Tests
{
    /// <summary>Local events (ChallengeListActivity) and creating one (CreateChallengeActivity).</summary>
    public class EventTests
    {
        /// <summary>The signed-in user's AuthenticationController, as the app builds it from its database.</summary>
        static AuthenticationController SignedIn()
        {
            // Initialize reloads the account the phone stored at sign-up; Wait blocks so the
            // controller is signed in before any store is handed to it.
            var auth = new AuthenticationController(DatabaseHelper.DbPath, OAuthFactory.BuildAuthenticator());
            auth.Initialize().Wait();
            return auth;
        }

        static List<Challenge> EventsNear(AuthenticationController auth, double latitude, double longitude)
        {
            var store = new ChallengeRESTStore();
            // The controller has to authorise the store before it is used, or the request goes out
            // without the signed-in account.
            auth.HandleAuthenticationFor(store);
            var here = new ActivityRecord { Latitude = latitude, Longitude = longitude };
            // Category 1 is the one CreateEvent posts to, and the record only carries the position
            // the list is ordered by; Result blocks until the callback has answered.
            return TestServer.Answer<IEnumerable<Challenge>>(store, done => store.LoadChallenges(done, 1, here)).Result.ToList();
        }

        static void CreateEvent(AuthenticationController auth, string title, double latitude, double longitude)
        {
            var store = new ChallengeRESTStore();
            auth.HandleAuthenticationFor(store);
            // A start three days ahead keeps the event in the future, which the create screen also
            // demands.
            TestServer.Answer<Challenge>(store, done => store.CreateChallenge(done, new Challenge
            {
                title = title, description = "Run with us", category = 1, startTime = DateTime.UtcNow.AddDays(3),
                location = new Location { name = title, latitude = latitude, longitude = longitude }
            })).Wait();
        }

        [Fact]
        public void EventsNearTheFixOpenTrackingWithTheEventAndManualSyncUploadsLeftRecords()
        {
            TestPhone.StartFresh();
            TestPhone.SignUp();
            var auth = SignedIn();
            CreateEvent(auth, "Cape Run", -33.92, 18.42);
            CreateEvent(auth, "Durban Run", -29.86, 31.02);
            // Fixes of a GPS attempt left unsent in the app's database, as when the app was ended while tracking.
            var attempts = new ChallengeAttemptRESTStore(StaticConfiguration.ServerAddress("https://tracking.example/api"), new DeviceInformationAndroid(Phone.Current));
            auth.HandleAuthenticationFor(attempts);
            // The attempt is created on the server first, so the records below can carry its id as
            // they would during tracking.
            var attempt = TestServer.Answer<ChallengeAttempt>(attempts, done => attempts.CreateChallengeAttempt(
                new ChallengeAttempt { ActivityId = 1, TrackingType = RenriTec.Enums.TrackingType.Automatic, ParticipatedAt = DateTime.Now }, done)).Result;
            var records = new ActivityRecordDBStore(DatabaseHelper.DbPath);
            // Three fixes 0.1° of latitude apart, about 11.1 km each, make a track of about 22 km,
            // the total checked after the upload.
            for (int i = 0; i < 3; i++)
                records.CreateActivityRecord(new ActivityRecord { ChallengeAttemptId = attempt.ChallengeAttemptId, ActivityId = 1, Accuracy = 5,
                    RecordTime = DateTime.UtcNow.AddSeconds(i), Latitude = -33.92 + i * 0.1, Longitude = 18.42 });

            // A fix near Cape Town puts Cape Run first, and the sync menu item is shown while
            // records are waiting; Run lets the phone handle the fix before the tap.
            DeviceGps.Fix(-33.9, 18.4, 10);
            Phone.Run();
            Phone.Tap("winter_activity_button");
            string list = Phone.Screen();
            Assert.Contains("screen ChallengeListActivity", list);
            Assert.Contains("[0] Cape Run", list);
            Assert.Contains("challenge_list_menu_manual_sync", list);

            // Moving the fix near Durban and refreshing reorders the list, so Durban Run comes
            // first.
            DeviceGps.Fix(-29.9, 31.0, 10);
            Phone.Run();
            Phone.Menu("refresh_challengelist");
            Assert.Contains("[0] Durban Run", Phone.Screen());

            // Confirming the dialog uploads the stored records; after the wait the item is gone,
            // the local table is empty and the server's total includes the track.
            Phone.Menu("challenge_list_menu_manual_sync");
            Phone.Dialog("positive");
            Phone.Wait(300);
            Assert.DoesNotContain("challenge_list_menu_manual_sync", Phone.Screen());
            Assert.Equal(0, records.Count());
            var users = new UserController(DatabaseHelper.DbPath, auth);
            Assert.Equal(22, TestServer.Answer<User>(users.UserStore, done => users.LoadUserInfosByCurrentUser(done)).Result.TotalKilometerCounter);

            // With the tracking type still at its start value the event opens the manual screen;
            // backing out twice to home and tapping the chooser switches to automatic, so the same
            // pick then opens the tracking screen named after the event.
            Phone.Pick("challengesList", 0);
            Assert.Contains("screen ManualTrackingActivity: Submit km to Durban Run", Phone.Screen());
            Phone.Back();
            Phone.Back();
            Phone.Tap("tracking_type_chooser");
            Phone.Tap("winter_activity_button");
            Phone.Pick("challengesList", 0);
            string tracking = Phone.Screen();
            Assert.Contains("screen TrackingDetailsActivity", tracking);
            Assert.Contains("challengeName TextView \"Durban Run\"", tracking);
        }

        [Fact]
        public void CreatedEventIsSentWithItsValuesAndTheListReloadsWithIt()
        {
            TestPhone.StartFresh();
            TestPhone.SignUp();
            // Without GPS the create screen has no position to send; finally turns it back on even
            // if an assert fails, so later steps and tests have a fix.
            DeviceGps.Enabled = false;
            try
            {
                Phone.Tap("winter_activity_button");
                // Answers the dialog negatively and goes on to the create screen from the list's
                // menu.
                Phone.Dialog("negative");
                Phone.Menu("create_challenge");
                Phone.Type("new_challenge_title", "Fjord Run");
                Phone.Menu("create_challenge_button");
                Assert.Contains("toast: No GPS position yet.", Phone.Screen());
            }
            finally
            {
                DeviceGps.Enabled = true;
            }
            // The create screen is still open with the title typed; with a fix set, a start on the
            // day before today must be refused on the phone, which stays on this screen.
            DeviceGps.Fix(60.39, 5.32, 10);
            Phone.Run();
            Phone.Type("new_challenge_description", "Along the fjord");
            Phone.Tap("new_challenge_startDateOutput");
            Phone.Dialog(DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
            Phone.Menu("create_challenge_button");
            string refused = Phone.Screen();
            Assert.Contains("screen CreateChallengeActivity", refused);
            Assert.Contains("toast: Start time needs to be in the future", refused);

            // Today plus seven days plus 10.5 hours is 10:30 local time a week ahead, matching the
            // date and the time picked below.
            DateTime start = DateTime.Today.AddDays(7).AddHours(10.5);
            Phone.Tap("new_challenge_startDateOutput");
            Phone.Dialog(start.ToString("yyyy-MM-dd"));
            Phone.Tap("new_challenge_startTimeOutput");
            Phone.Dialog("10:30");
            Phone.Menu("create_challenge_button");
            // The wait gives the post and the list reload time to finish before the screen is
            // read.
            Phone.Wait(600);
            string list = Phone.Screen();
            Assert.Contains("screen ChallengeListActivity", list);
            Assert.Contains("[0] Fjord Run", list);

            // The refused attempt (a start in the past, which the server would take) sent nothing.
            var sent = EventsNear(SignedIn(), 60.39, 5.32).Where(c => c.title == "Fjord Run").ToList();
            var created = Assert.Single(sent);
            // The start entered in local time must arrive as the same instant in UTC, and the
            // coordinates are those of the GPS fix, not typed ones.
            Assert.Equal(("Along the fjord", 60.39, 5.32, start.ToUniversalTime()),
                (created.description, created.location.latitude, created.location.longitude, created.startTime));
        }
    }
}
