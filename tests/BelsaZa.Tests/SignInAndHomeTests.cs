/*
 * Drives sign-in, the home screen and app start on the simulated phone through taps and rendered
 * screen text. Alongside the screens it checks the session state in SessionHelper and the account
 * kept in SecureStorage. Tests that change the test server's data or seed restore the served
 * values in finally, so later tests see the usual activities and version. The last test alters the
 * stored token to check that a refused token leads back to sign-in.
 */
using System;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Android.App;
using BelsaZa.Activities;
using Newtonsoft.Json;
using RenriTec.Enums;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xunit;

namespace BelsaZa.Tests
{
    public class SignInAndHomeTests
    {
        [Fact]
        public void SignInIsRefusedWithAWrongPasswordAndOpensTrackingSelectionWithTheRightOne()
        {
            // A new address per run, so the first sign-up is never refused as taken.
            string email = Guid.NewGuid().ToString("N") + "@example.com";
            TestPhone.StartFresh();
            TestPhone.SignUp(email);

            // Another phone: the account signs in through the Sign in button. Each form is left once
            // with back first, and its answer is still handled once (one toast).
            TestPhone.StartFresh();
            Phone.Tap("register_btn");
            Phone.Back();
            // The address already has an account, so this sign-up fails; counting the toast
            // catches an answer handled twice.
            Assert.Single(Regex.Matches(TestPhone.SignUp(email), "toast: Failed to Sign In"));
            Phone.Back();
            Phone.Tap("login_btn");
            Phone.Back();
            // The form opened the second time is the one that submits.
            Phone.Tap("login_btn");
            Phone.Type("email", email);
            Phone.Type("password", "wrong1");
            Phone.Tap("submit");
            Assert.Single(Regex.Matches(Phone.Screen(), "toast: Failed to Sign In"));

            // The failed form stays open, so the right credentials are typed into it.
            Phone.Type("email", email);
            Phone.Type("password", "secret1");
            Phone.Tap("submit");
            Assert.Contains("screen TrackingSelectionActivity", Phone.Screen());
        }

        [Fact]
        public void HomeSetsTheSessionsActivityAndTrackingTypeReloadsTheListAndOpensEachScreen()
        {
            TestPhone.StartFresh();
            TestPhone.SignUp();

            Phone.Tap("swim_button");
            string screen = Phone.Screen();
            // The star marks Swimming, id 2, as the session's activity.
            Assert.Contains("[1*] Swimming", screen);
            Assert.Contains("swim_button ImageView [ic_swimming] (activated)", screen);
            Assert.DoesNotContain("tracking_type_chooser", screen);  // swimming is not trackable
            Assert.Equal(ActivityType.Swimming, SessionHelper.Instance.CurrentActivityType);
            Assert.Equal(2, SessionHelper.Instance.CurrentActivityID);

            Phone.Tap("bike_button");
            Assert.Equal(ActivityType.Cycling, SessionHelper.Instance.CurrentActivityType);
            // Index 3 of the spinner is Yoga, which sets the activity type Other and activates the
            // other button.
            Phone.Pick("spinner1", 3);
            Assert.Contains("other_button ImageView [ic_activity] (activated)", Phone.Screen());
            Assert.Equal(("Yoga", ActivityType.Other), (SessionHelper.Instance.CurrentActivityName, SessionHelper.Instance.CurrentActivityType));
            Phone.Tap("run_button");
            Assert.Equal(ActivityType.Running, SessionHelper.Instance.CurrentActivityType);

            // Each tap on the chooser flips the tracking type, to automatic first after sign-up
            // and back to manual on the second, and go opens the matching screen.
            Phone.Tap("tracking_type_chooser");
            Assert.Equal(TrackingType.Automatic, SessionHelper.Instance.CurrentTrackingType);
            Phone.Tap("go_button");
            Assert.Contains("screen TrackingDetailsActivity", Phone.Screen());
            Phone.Back();
            Phone.Tap("tracking_type_chooser");
            Assert.Equal(TrackingType.Manual, SessionHelper.Instance.CurrentTrackingType);
            Phone.Tap("go_button");
            Assert.Contains("screen ManualTrackingActivity", Phone.Screen());
            Phone.Back();

            foreach (var (button, activity) in new[] { ("winter_activity_button", "ChallengeListActivity"), ("profile_button", "ProfileActivity"), ("trackingWeb", "TrackingWebActivity") })
            {
                Phone.Tap(button);
                Assert.Contains("screen " + activity, Phone.Screen());
                Phone.Back();
            }

            // The sync menu fetches the list again from the server.
            var rowing = new JsonObject { ["id"] = 5, ["name"] = "Rowing", ["is_trackable"] = true, ["is_active"] = true };
            // The screen keeps the list it loaded until the sync menu fetches it again, which
            // shows the new activity at index 4.
            TestServer.Data.Activities.Add(rowing);
            try
            {
                Assert.DoesNotContain("Rowing", Phone.Screen());
                Phone.Menu("menuitemSync");
                Assert.Contains("[4] Rowing", Phone.Screen());
            }
            finally
            {
                // Removing it again leaves other tests with the usual four activities.
                TestServer.Data.Activities.Remove(rowing);
            }
        }

        [Fact]
        public void VersionCheckShowsTheRequiredUpdateAndTheOptionalOneOnceADay()
        {
            var seed = TestServer.Data.Seed;
            // The served value is kept so finally can put it back.
            var served = seed["app_version"];
            try
            {
                // A min_version the app does not meet gives the required-update message, and
                // declining closes the app.
                seed["app_version"] = new JsonObject { ["current_version"] = 2.5, ["min_version"] = 2.0 };
                string screen = TestPhone.StartFresh();
                Assert.Contains("A new version 2.5 is available. To work with belsaza 2015, you need to update the app.", screen);
                Phone.Dialog("negative");
                Assert.Contains("the app is closed", Phone.Screen());

                // Here the update is optional; after Not now, starting the app again shows no
                // dialog.
                seed["app_version"] = new JsonObject { ["current_version"] = 1.5, ["min_version"] = 1.0 };
                screen = TestPhone.StartFresh();
                Assert.Contains("A new version 1.5 is available. Please update to the new version now. [positive: Upate] [negative: Not now]", screen);
                Phone.Dialog("negative");
                Assert.DoesNotContain("dialog:", Phone.Screen());
                Phone.Start(typeof(SplashActivity).Assembly);
                Assert.DoesNotContain("dialog:", Phone.Screen());
            }
            finally
            {
                seed["app_version"] = served;
            }
        }

        [Fact]
        public void ATokenTheServerRefusesLeadsBackToSignIn()
        {
            TestPhone.StartFresh();
            TestPhone.SignUp();

            // The stored token's signature no longer matches: the server answers 401.
            var account = JsonConvert.DeserializeObject<Account>(SecureStorage.GetAsync("belsaza_account").Result);
            string token = account.Properties["access_token"];
            // Keeps the token up to and including its last dot and replaces the rest, so only the
            // signature part changes.
            account.Properties["access_token"] = token.Substring(0, token.LastIndexOf('.') + 1) + "forged";
            SecureStorage.SetAsync("belsaza_account", JsonConvert.SerializeObject(account)).Wait();

            // Starting again from SplashActivity sends the stored token; the refusal lands on the
            // sign-in screen and the stored account is removed.
            Phone.Start(typeof(SplashActivity).Assembly);
            Assert.Contains("screen SignInActivity", Phone.Screen());
            Assert.Null(SecureStorage.GetAsync("belsaza_account").Result);
        }
    }
}
