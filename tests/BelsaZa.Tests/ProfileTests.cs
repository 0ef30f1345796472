/*
 * Checks the profile, godfather and tracking web screens against manual entries sent for the
 * signed-in user. Submit posts an entry the way the manual tracking screen does and blocks until
 * the server has given it an id. Each test starts a fresh phone, signs up, submits, then opens a
 * screen and compares its rendered text. The godfather test loads the expected figure through
 * UserController first, and the tracking web test also fetches the page the WebView shows.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using RenriTec;
using RenriTec.Controllers;
using RenriTec.Enums;
using RenriTec.Model;
using Phone = Android.App.Phone;
using RenriTec.ServerInterface;
using Xunit;

namespace BelsaZa.Tests
{
    public class ProfileTests
    {
        /// <summary>Sends a manual entry of the signed-in user as the manual tracking screen does.</summary>
        static void Submit(int activityId, ActivityType type, int meters, int seconds)
        {
            var store = new ChallengeAttemptRESTStore(StaticConfiguration.ServerAddress("https://tracking.example/api"), new DeviceInformationAndroid(Phone.Current));
            // The phone's own controller signs the request with the account its sign-up stored.
            new AuthenticationControllerFactory().CreateAuthenticationController(Phone.Current).HandleAuthenticationFor(store);
            var sent = new TaskCompletionSource<ChallengeAttempt>();
            store.CreateChallengeAttempt(new ChallengeAttempt
            {
                ActivityId = activityId, ActivityType = type, TrackingType = TrackingType.Manual,
                ManualDistance = meters, ManualDuration = seconds, ParticipatedAt = DateTime.Now
            }, sent.SetResult);
            // Waits at most ten seconds; an id above zero shows the server stored the entry.
            Assert.True(sent.Task.Wait(10000) && sent.Task.Result.ChallengeAttemptId > 0);
        }

        [Fact]
        public void ProfileShowsTheUsersTotalsRowsAndImagesAndTheMenuReloadsThem()
        {
            TestPhone.StartFresh();
            TestPhone.SignUp();
            Submit(1, ActivityType.Running, 12600, 3600);
            Phone.Tap("profile_button");

            string screen = Phone.Screen();
            Assert.Contains("screen ProfileActivity", screen);
            Assert.Contains("user_name TextView \"Anna Muster\"", screen);
            // 12600 m shows as 13 km in the total and as 12.60 km on the Running row, while the
            // running hour leaves the hours at 0.00.
            Assert.Contains("total_km TextView \"13 km\"", screen);
            Assert.Contains("user_duration TextView \"0.00 h\"", screen);
            Assert.Contains("[0] Running | 12.60 km", screen);
            Assert.Contains("[1] Other | 0.00 h", screen);
            Assert.Contains("user_image ImageView [bitmap 1x1]", screen);
            Assert.Contains("brandcountry ImageView [bitmap 1x1]", screen);

            // Yoga counts its time (is_mandatory_time) and goes into the "Other" row.
            Submit(4, ActivityType.Other, 0, 5400);
            // The menu reloads the profile, so the 5400 s Yoga entry shows as 5400 / 3600 = 1.50 h
            // in the total and on the Other row.
            Phone.Menu("profile_update_activities");

            screen = Phone.Screen();
            Assert.Contains("user_duration TextView \"1.50 h\"", screen);
            Assert.Contains("[1] Other | 1.50 h", screen);
        }

        [Fact]
        public void GodfatherButtonShowsTheUsersAndTheGodfathersKilometresAndImages()
        {
            TestPhone.StartFresh();
            TestPhone.SignUp();
            Submit(3, ActivityType.Cycling, 7000, 1800);
            Phone.Tap("profile_button");
            var godfather = new TaskCompletionSource<User>();
            // Loads the godfather directly to learn the server's figure, which the screen must
            // show below.
            new UserController(DatabaseHelper.DbPath, new AuthenticationControllerFactory().CreateAuthenticationController(Phone.Current))
                .LoadGodfather(godfather.SetResult);
            Assert.True(godfather.Task.Wait(10000));

            Phone.Tap("godfather_button");

            string screen = Phone.Screen();
            Assert.Contains("screen GodfatherActivity", screen);
            Assert.Contains("userKilometer TextView \"7 km\"", screen);
            Assert.Contains("userImage ImageView [bitmap 1x1]", screen);
            Assert.Contains($"godfatherKilometer TextView \"{godfather.Task.Result.GodfatherKilometerCounter} km\"", screen);
            // The counter includes at least the 7 km submitted here; the check allows more.
            Assert.True(godfather.Task.Result.GodfatherKilometerCounter >= 7);
            Assert.Contains("godfatherImage ImageView [bitmap 1x1]", screen);
        }

        [Fact]
        public async Task TrackingWebLoadsTheServersTrackingPage()
        {
            TestPhone.StartFresh();
            TestPhone.SignUp();
            Submit(1, ActivityType.Running, 5000, 1500);

            Phone.Tap("trackingWeb");

            string screen = Phone.Screen();
            Assert.Contains("screen TrackingWebActivity", screen);
            // Takes the run of non-space characters after "web: " in the rendered WebView line; it
            // must be the server's base URL, with or without a trailing slash.
            string url = Regex.Match(screen, @"webView WebView web: (\S+)").Groups[1].Value;
            Assert.Equal(TestServer.BaseUrl, url.TrimEnd('/'));
            using var http = new HttpClient();
            // Fetching that URL shows the page lists the entry just submitted, 5000 m as 5.00 km.
            string page = await http.GetStringAsync(url);
            Assert.Contains("<h1>BelsaZa tracking</h1>", page);
            Assert.Contains("<td>Anna</td><td>Running</td><td>5.00 km</td>", page);
        }
    }
}
