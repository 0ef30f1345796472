/*
 * Exercises RenriTec's REST stores and controllers directly against the test server, without the
 * phone screens. Each test gets its own database file and a unique email, and SignUp registers
 * through the sign-up authorizer and returns both the controller and the Account it holds. Stores
 * are authorised by handing them to that controller before use. The tests cover sign-in and
 * reloading the stored account, token refresh and rejection, challenge creation and ordering,
 * manual attempts, user and godfather totals, and the server config.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RenriTec;
using RenriTec.Controllers;
using RenriTec.DataAccess;
using RenriTec.Enums;
using RenriTec.Model;
using RenriTec.ServerInterface;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xunit;

namespace BelsaZa.Tests
{
    /// <summary>RenriTec's server calls against stubs/Server (see TestServer).</summary>
    public class ServerTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each one starts with its own database and
        /// email.
        /// </summary>
        readonly string db = TestServer.NewDatabase();
        /// <summary>
        /// "N" gives 32 hex digits without dashes, so every run registers a new account on the
        /// server.
        /// </summary>
        readonly string email = Guid.NewGuid().ToString("N") + "@belsaza.example";

        async Task<(AuthenticationController, Account)> SignUp()
        {
            var oAuth = OAuthFactory.BuildSignUpAuthenticator();
            var auth = new AuthenticationController(db, oAuth);
            var fields = new Dictionary<string, string> { { "prename", "Anna" }, { "name", "Bell" }, { "email", email }, { "password", "secret" } };
            // The Account returned is the one the controller uses, so tests can alter its tokens
            // in place.
            return (auth, await TestServer.SignInAsync(auth, oAuth, fields));
        }

        static Challenge NewChallenge(string title, double latitude, double longitude, int category, int hours) => new Challenge
        {
            title = title, description = "Run with us", category = category, startTime = DateTime.UtcNow.AddHours(hours),
            location = new Location { name = title, latitude = latitude, longitude = longitude }
        };

        static ChallengeAttempt ManualAttempt(int? challengeId, int activityId, int meters, int seconds) => new ChallengeAttempt
        {
            ChallengeId = challengeId, ActivityId = activityId, ActivityType = ActivityType.Running, TrackingType = TrackingType.Manual,
            ManualDistance = meters, ManualDuration = seconds, ParticipatedAt = DateTime.Now
        };

        ChallengeAttemptRESTStore AttemptStore(AuthenticationController auth)
        {
            // The nested device class supplies what the store reports as the input device.
            var store = new ChallengeAttemptRESTStore(StaticConfiguration.ServerAddress("https://tracking.example/api"), new Phone());
            auth.HandleAuthenticationFor(store);
            return store;
        }

        class Phone : IDeviceInformation
        {
            public string InputDeviceType => "Android";
            public string AdditionalDeviceInformation => "test phone";
        }

        [Fact]
        public async Task SignUpThenSignInThroughTheAuthorizeForm()
        {
            var (signUp, _) = await SignUp();
            Assert.True(signUp.IsSignedIn);
            // The sign-up wrote the user into the local database.
            Assert.Equal(email, new UserDBStore(db).GetUser().Email);
            // After signing out, the same database signs in again through the plain authorizer
            // with email and password.
            signUp.SignOut();

            var oAuth = OAuthFactory.BuildAuthenticator();
            var signIn = new AuthenticationController(db, oAuth);
            await TestServer.SignInAsync(signIn, oAuth, new Dictionary<string, string> { { "email", email }, { "password", "secret" } });
            Assert.True(signIn.IsSignedIn);
            Assert.NotNull(new UserDBStore(db).GetUser().userId);
        }

        [Fact]
        public async Task InitializeReloadsTheStoredAccount()
        {
            await SignUp();
            // A new controller is signed out until Initialize reads the account back from storage.
            var restarted = new AuthenticationController(db, OAuthFactory.BuildAuthenticator());
            Assert.False(restarted.IsSignedIn);
            await restarted.Initialize();
            Assert.True(restarted.IsSignedIn);
        }

        [Fact]
        public async Task ActivityListIsLoadedAfterAnExpiredTokenIsRefreshed()
        {
            var (auth, account) = await SignUp();
            // A created_at of "0" makes the token look long expired, so the next call refreshes it
            // first.
            account.Properties["created_at"] = "0";
            var store = new ActivityRESTStore();
            auth.HandleAuthenticationFor(store);

            var activities = (await store.GetActivityListAsync()).Items;
            Assert.Equal(new[] { "Running", "Swimming", "Cycling", "Yoga" }, activities.Select(a => a.Name));
            // The account saved after the refresh holds a refresh token different from the one
            // before.
            var saved = JsonConvert.DeserializeObject<Account>(await SecureStorage.GetAsync("belsaza_account"));
            Assert.NotEqual(account.Properties["refresh_token"], saved.Properties["refresh_token"]);
        }

        [Fact]
        public async Task RejectedTokenRaisesNotSignedInAndClearsTheAccount()
        {
            var (auth, account) = await SignUp();
            // The server refuses the altered token; WaitAsync throws a TimeoutException after 20
            // seconds if NotSignedIn is never raised.
            account.Properties["access_token"] += "x";
            var notSignedIn = new TaskCompletionSource();
            auth.NotSignedIn += () => notSignedIn.TrySetResult();

            new UserController(db, auth).LoadUserInfosByCurrentUser(user => { });
            await notSignedIn.Task.WaitAsync(TimeSpan.FromSeconds(20));
            Assert.False(auth.IsSignedIn);
            // On refusal the controller removes both the stored account and the local user.
            Assert.Null(await SecureStorage.GetAsync("belsaza_account"));
            Assert.Null(new UserDBStore(db).GetUser());
        }

        [Fact]
        public async Task ChallengesAreCreatedRefusedAndLoadedNearestFirstWithAPosition()
        {
            var (auth, _) = await SignUp();
            var store = new ChallengeRESTStore();
            auth.HandleAuthenticationFor(store);
            // A random category keeps challenges from other tests out of this test's lists.
            int category = Random.Shared.Next(1000, int.MaxValue);

            var berlin = await TestServer.Answer<Challenge>(store, done => store.CreateChallenge(done, NewChallenge("Berlin", 52.52, 13.40, category, 1)));
            var munich = await TestServer.Answer<Challenge>(store, done => store.CreateChallenge(done, NewChallenge("Munich", 48.14, 11.58, category, 2)));
            // Ids grow in creation order.
            Assert.True(berlin.id > 0 && munich.id > berlin.id);
            var untitled = NewChallenge(null, 0, 0, category, 1);
            // The server rejects a blank title, and the store turns that into a
            // NotAcceptableException carrying the server's message.
            var refused = await Assert.ThrowsAsync<NotAcceptableException>(() => TestServer.Answer<Challenge>(store, done => store.CreateChallenge(done, untitled)));
            Assert.Equal("Title can't be blank", refused.Message);

            // Without a position the list comes in start order: Berlin in one hour, Munich in two.
            var byTime = await TestServer.Answer<IEnumerable<Challenge>>(store, done => store.LoadChallenges(done, category, null));
            Assert.Equal(new[] { berlin.id, munich.id }, byTime.Select(c => c.id));
            var here = new ActivityRecord { Latitude = 48.1, Longitude = 11.6 };
            // Under de-DE numbers format with a decimal comma; the list must still come back
            // nearest first from 48.1, 11.6, with Munich's latitude read intact and start times in
            // UTC.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");  // a decimal comma on the phone
            var nearest = (await TestServer.Answer<IEnumerable<Challenge>>(store, done => store.LoadChallenges(done, category, here))).ToList();
            Assert.Equal(new[] { "Munich", "Berlin" }, nearest.Select(c => c.title));
            Assert.Equal(48.14, nearest[0].location.latitude);
            Assert.Equal(DateTimeKind.Utc, nearest[0].startTime.Kind);
        }

        [Fact]
        public async Task ManualAttemptsWithAndWithoutChallengeGetTheirIdFromLocation()
        {
            var (auth, _) = await SignUp();
            var challenges = new ChallengeRESTStore();
            auth.HandleAuthenticationFor(challenges);
            var challenge = await TestServer.Answer<Challenge>(challenges, done => challenges.CreateChallenge(done, NewChallenge("Lake", 48, 11, 1, 1)));
            var store = AttemptStore(auth);

            // An attempt can be tied to a challenge or stand alone; both get ids, in order.
            var withChallenge = await TestServer.Answer<ChallengeAttempt>(store, done => store.CreateChallengeAttempt(ManualAttempt(challenge.id, 1, 5000, 1800), done));
            var without = await TestServer.Answer<ChallengeAttempt>(store, done => store.CreateChallengeAttempt(ManualAttempt(null, 1, 3000, 900), done));
            Assert.True(withChallenge.ChallengeAttemptId > 0 && without.ChallengeAttemptId > withChallenge.ChallengeAttemptId);
            // The value comes from the nested device's InputDeviceType.
            Assert.Equal("Android", without.InputDevice);
        }

        [Fact]
        public async Task UserAndGodfatherAreLoadedThroughUserControllerWithTheirTotals()
        {
            var (auth, _) = await SignUp();
            var attempts = AttemptStore(auth);
            await TestServer.Answer<ChallengeAttempt>(attempts, done => attempts.CreateChallengeAttempt(ManualAttempt(null, 1, 12600, 3600), done));
            // Activity 4 with no distance adds 2700 s of Yoga time and no kilometres.
            await TestServer.Answer<ChallengeAttempt>(attempts, done => attempts.CreateChallengeAttempt(ManualAttempt(null, 4, 0, 2700), done));
            var users = new UserController(db, auth);

            var user = await TestServer.Answer<User>(users.UserStore, done => users.LoadUserInfosByCurrentUser(done));
            // LoadUserInfosByCurrentUser also keeps the loaded user as CurrentUser.
            Assert.Same(user, users.CurrentUser);
            Assert.Equal(("Anna", "Bell", email), (user.Prename, user.Name, user.Email));
            // 12600 m rounds to 13 km in both the total and the running counter; nothing was
            // cycled.
            Assert.Equal((13.0, 13.0, 0.0), (user.TotalKilometerCounter, user.runKilometerCounter, user.cycleKilometerCounter));
            Assert.Equal(new[] { ("Running", 3600), ("Yoga", 2700) }, user.Activities.Select(a => (a.ActivityType, a.Duration)));
            // The user's image path is expanded under the server's base URL.
            Assert.Equal(TestServer.BaseUrl + "/images/default_images/avatar/default.jpg",
                RenriTec.ImageLoading.SpecialUrlHandler.ReplaceUrlIfNecessary(user.ImageUrl));

            var godfather = await TestServer.Answer<User>(users.UserStore, done => users.LoadGodfather(done));
            Assert.Equal("Pate", godfather.Name);
            // The godfather's counter includes this user's 13 km, and the check allows more.
            Assert.True(godfather.GodfatherKilometerCounter >= 13);
            Assert.Equal(TestServer.BaseUrl + "/country_flags/de.gif", godfather.CountryImageUrl);
        }

        [Fact]
        public async Task AppConfigControllerKeepsTheAndroidBackgroundUrl()
        {
            var config = new AppConfigController(db);
            // The server config is fetched and stored first; the background URL read afterwards is
            // the Android one.
            await config.UpdateFromServerConfig();
            Assert.Equal(TestServer.BaseUrl + "/images/backgrounds/android_xhdpi.png", config.GetBackgroundUrl());
        }
    }
}
