/*
 * Runs once at app launch to set up logging, App Center analytics and crash reporting, the local
 * database with its first-start data and migrations, the app configuration, the background image
 * and the image loader, and then opens TrackingSelectionActivity. The order matters.
 * DatabaseHelper.InitializeDatabase must run before every controller that takes DbPath. The server
 * config update comes before BackgroundImageController.Init, because that reads the background URL
 * from the stored config.
 */
using Android.App;
using Activity = Android.App.Activity;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Support.V4.Content;
using Android.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using BelsaZa.Activities;
using BelsaZa.Library;
using BelsaZa.Listeners;
using RenriTec;
using RenriTec.Model;

namespace BelsaZa.Activities
{
    /// <summary>
    /// MainLauncher makes this the app's entry screen. NoHistory drops it from the back stack once
    /// the next activity starts, so Back does not return to the splash screen.
    /// </summary>
    [Activity(MainLauncher = true, Theme = "@style/Theme.Splash", NoHistory = true, Icon = "@drawable/ic_launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Loggers are registered first so that warnings from the later startup steps are
            // captured.
            IntelligentLogger.AddLogger(new AndroidDefaultLogger());
            IntelligentLogger.AddLogger(new AndroidFileLogger());
            AppCenter.Start("<APP_CENTER_SECRET>",
                typeof(Analytics), typeof(Crashes));

            InitializePlatformSpecificProperties();
            DatabaseHelper.InitializeDatabase(this);

            var initializationController = new RenriTec.Controllers.InitializationController(DatabaseHelper.DbPath);
            // The first-start data is created before the migrations run against the same database.
            initializationController.InitializeDatabaseOnFirstStart();

            var migrationController = new RenriTec.Migration.MigrationController(DatabaseHelper.DbPath);
            migrationController.Migrate();


            var appConfigCtrl = new RenriTec.Controllers.AppConfigController(DatabaseHelper.DbPath);
            // Wait(1000) returns false if the fetch has not finished within one second, and
            // startup carries on while the task keeps running. If the task fails within that
            // second, the error arrives as an AggregateException and is caught below.
            try
            {
                // Wait for only max. 1 second for fetching the app config
                appConfigCtrl.UpdateFromServerConfig().Wait(1000);
            }
            catch(Exception ex)
            {
                IntelligentLogger.LogWarn("Unable to fetch configuration from server: " + ex.Message);
            }
            // The URL it reads includes the fetched config only if the update finished within the
            // one-second wait.
            BelsaZa.Library.BackgroundImageController.Init(DatabaseHelper.DbPath);
            SmartImageLoader.InitializeUniversalImageLoader(this);

            StartActivity(typeof(TrackingSelectionActivity));
        }

        /// <summary>
        /// This runs before any server request is made during startup.
        /// </summary>
        private void InitializePlatformSpecificProperties()
        {
            // Android: Timeout manually because the Xamarin Android Property is not working
            // see https://docs.microsoft.com/en-us/xamarin/xamarin-forms/app-fundamentals/http-requests
            RenriTec.ServerInterface.RESTStore.EnableManualTimeout = true;
        }

    }
}
