using System.IO;
using Android.App;
using BelsaZa.Activities;
using RenriTec.Controllers;
using RenriTec.Migration;
using SQLite;
using Xunit;

namespace BelsaZa.Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshStartShowsSignInAndSignUpOpensTrackingSelectionWithRunningChosen()
        {
            Assert.Contains("screen SignInActivity", TestPhone.StartFresh());

            string screen = TestPhone.SignUp();

            Assert.Contains("screen TrackingSelectionActivity", screen);
            Assert.Contains("[0*] Running", screen);
            Assert.Contains("[3] Yoga", screen);

            // Quit and start again on the same data folder: the stored account opens TrackingSelection directly.
            Phone.Start(typeof(SplashActivity).Assembly);
            screen = Phone.Screen();
            Assert.Contains("screen TrackingSelectionActivity", screen);
            Assert.Contains("[0*] Running", screen);
            Assert.True(File.Exists(DatabaseHelper.DbPath));
            using (var db = new SQLiteConnection(DatabaseHelper.DbPath))
                Assert.Equal(MigrationController.VERSION, db.ExecuteScalar<int>("PRAGMA user_version"));
            // The background is the app config's Android image from the server, loaded (not the bundled bg_header).
            Assert.Equal(TestServer.BaseUrl + "/images/backgrounds/android_xhdpi.png", new AppConfigController(DatabaseHelper.DbPath).GetBackgroundUrl());
            Assert.Contains("trackingTypeChooserLayout ImageView [bitmap 1x1]", screen);
        }
    }
}
