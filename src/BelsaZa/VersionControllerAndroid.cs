/*
 * Supplies the Android parts of the version check: reading the installed version and showing the
 * update dialogs. The base controller, built with the database path, decides which dialog to show.
 * A required update lets the user either open the store or close the app. An optional update also
 * offers "Not now". The store is opened by its app link first, with the web page as a fallback.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Plugin.Connectivity;
using System;
using System.Globalization;
using RenriTec;
using RenriTec.Controllers;

namespace BelsaZa
{
    public class VersionControllerAndroid : VersionController
    {
        private const string APP_ID = "belsaza";

        private Activity activity;

        public VersionControllerAndroid(Activity activity, string dbPath) : base(dbPath)
        {
            this.activity = activity;
        }

        protected override double GetCurrentAppVersionInformation()
        {
            var packageInfo = activity.PackageManager.GetPackageInfo(activity.PackageName, 0);
            var versionString = packageInfo.VersionName;
            // The version name is read as a decimal number in the invariant culture, so "1.5"
            // gives 1.5 on any locale; a name with two dots, such as "1.2.3", makes this throw a
            // FormatException.
            return double.Parse(versionString, CultureInfo.InvariantCulture);
        }

        protected override void ShowUpdateRequired(string message)
        {
            var alert = new AlertDialog.Builder(activity)
                                       .SetCancelable(false)
                                       .SetTitle("Update Available")
                                       .SetMessage(message)
                                       .SetPositiveButton("Upate", (sender, e) => OpenPlaystore())
                                       .SetNegativeButton("Close App", (sender, e) => CloseApp())
                                       .Create();
            alert.Show();
        }

        protected override void ShowUpdateOptional(string message)
        {
            var alert = new AlertDialog.Builder(activity)
                                       .SetCancelable(false)
                                       .SetTitle("Update Available")
                                       .SetMessage(message)
                                       .SetPositiveButton("Upate", (sender, e) => OpenPlaystore())
                                       .SetNegativeButton("Not now", (sender, e) => { })
                                       .Create();
            alert.Show();
        }

        void CloseApp()
        {
            // Finishes only the given activity.
            activity.Finish();
        }

        void OpenPlaystore()
        {
            var appPackageName = activity.PackageName;

            try
            {
                // The market link opens the store app; if the call throws, for example because
                // nothing handles that link, the web address is tried instead.
                activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + appPackageName)));
            }
            catch
            {
                activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + appPackageName)));

            }
            // Logged after either attempt; if the fallback also throws, the exception propagates
            // and this line does not run.
            IntelligentLogger.LogDebug("User opened Playstore");
        }
    }
}
