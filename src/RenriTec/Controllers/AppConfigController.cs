/*
 * Fetches the app configuration from the server and stores the background image address for the
 * current device in the local settings store. UpdateFromServerConfig starts a background wait on
 * an AutoResetEvent and then fires the REST request. It completes once either the success or the
 * failure callback sets the event, and only the success callback writes to settings.
 * GetBackgroundUrl reads whatever the last successful update stored.
 */
using System;
using RenriTec.DataAccess;
using RenriTec.Model;
using RenriTec.ServerInterface;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace RenriTec.Controllers
{
    public class AppConfigController
    {
        private SettingsDBStore settingsStore;

        private AppConfigRESTStore appConfigRESTStore;

        /// <summary>
        /// Starts unsignalled, and each callback sets it once; if neither callback runs, the task
        /// returned by UpdateFromServerConfig does not complete.
        /// </summary>
        private readonly EventWaitHandle waitHandle = new AutoResetEvent(false);
        public AppConfigController(string dbPath)
        {

            settingsStore = new SettingsDBStore(dbPath);
            appConfigRESTStore = new AppConfigRESTStore();
        }

        public async Task UpdateFromServerConfig()
        {
            // The waiter is started before the request is sent; an AutoResetEvent that is set
            // first stays signalled until a waiter arrives, so a fast callback still releases it.
            var completionTrigger = Task.Run(() => waitHandle.WaitOne());

            appConfigRESTStore.GetAppConfiAsync(ConfigLoadedCallback, ConfigLoadingFailed);

            await completionTrigger;
        }

        public string GetBackgroundUrl()
        {
            var settings = settingsStore.GetSettings();

            return settings.BackgroundImage;
        }

        private void ConfigLoadedCallback(AppConfig config)
        {
            var settings = settingsStore.GetSettings();
            settings.BackgroundImage = GetBackgroundImageForDecice(config);
            settingsStore.Update(settings);
            waitHandle.Set();
        }

        private void ConfigLoadingFailed(Exception e)
        {
            waitHandle.Set();
        }

        /// <summary>
        /// Android uses the "xhdpi" entry and iOS the entry keyed by the device model name; a
        /// missing key throws and falls back to "default". Any other platform takes the Android
        /// "default" entry.
        /// </summary>
        private string GetBackgroundImageForDecice(AppConfig config)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                try
                {
                    return config.AndroidBackgroundUrls["xhdpi"];
                }
                catch (Exception)
                {
                    return config.AndroidBackgroundUrls["default"];
                }
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                var deviceModel = DeviceInfo.Model;
                try
                {
                    return config.IPhoneBackgroundUrls[deviceModel];
                }
                catch (Exception)
                {
                    return config.IPhoneBackgroundUrls["default"];
                }
            }
            else return config.AndroidBackgroundUrls["default"];
        }
    }
}
