using System;
using System.IO;
using Android.App;
using BelsaZa.Activities;

namespace BelsaZa.Tests
{
    /// <summary>Runs the app as the Device does (Android.App.Phone) against the test server.</summary>
    public static class TestPhone
    {
        /// <summary>Starts the app on a fresh data folder and gives the first screen.</summary>
        public static string StartFresh()
        {
            Phone.Start(typeof(SplashActivity).Assembly, Path.Combine(Path.GetTempPath(), "belsaza-app-" + Guid.NewGuid().ToString("N")));
            return Phone.Screen();
        }

        /// <summary>Signs a new user up through the sign-in screen's Register button and the sign-up form.</summary>
        public static string SignUp(string email = null)
        {
            Phone.Tap("register_btn");
            Phone.Type("prename", "Anna");
            Phone.Type("name", "Muster");
            Phone.Type("email", email ?? Guid.NewGuid().ToString("N") + "@example.com");
            Phone.Type("password", "secret1");
            Phone.Tap("submit");
            return Phone.Screen();
        }
    }
}
