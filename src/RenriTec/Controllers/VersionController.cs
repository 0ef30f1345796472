using System;
using System.Threading.Tasks;
using RenriTec.DataAccess;
using RenriTec.Model;
using RenriTec.ServerInterface;
using Xamarin.Essentials;

namespace RenriTec.Controllers
{
    /// <summary>
    /// This class controlls interaction between the server, client app and user in regard to version control.
    /// </summary>
    public abstract class VersionController
    {
        /// <summary>
        /// {0:0.0} prints one decimal, so 2.35 shows as "2.4" in the user's culture.
        /// </summary>
        private const string UPDATE_REQUIRED = "A new version {0:0.0} is available. To work with belsaza 2015, you need to update the app.";

        private const string UPDATE_OPTIONAL = "A new version {0:0.0} is available. Please update to the new version now.";

        /// <summary>
        /// Optional update prompts are shown at most once per 24 hours. The required update check
        /// has no such limit.
        /// </summary>
        private static readonly TimeSpan INTERVAL_BETWEEN_CHECK = new TimeSpan(24, 0, 0);

        private AppVersionRESTStore restStore;

        private SettingsDBStore settingsStore;

        public VersionController(string dbPath)
        {
            restStore = new AppVersionRESTStore();
            settingsStore = new SettingsDBStore(dbPath);
        }

        /// <summary>
        /// Gets the current version of the locally installed app.
        /// </summary>
        /// <returns></returns>
        protected abstract double GetCurrentAppVersionInformation();

        /// <summary>
        /// Shows a message that a update is necessary using the login page.
        /// </summary>
        protected abstract void ShowUpdateRequired(string message);

        /// <summary>
        /// Shows a message that a update is available using a simple message.
        /// </summary>
        /// <param name="message">The message to show.</param>
        protected abstract void ShowUpdateOptional(string message);

        /// <summary>
        /// Checks if an update is required while z the main page is displayed. 
        /// </summary>
        public async void VerifyVersion()
        {
            try
            {
                await VerifyVersionInternal();
            }
            catch (Exception e)
            {
                IntelligentLogger.LogWarn("Faild to verify Version. Maybe no connectivity?", e);
            }
        }

        public async Task VerifyVersionInternal()
        {
            // The server request is started before the local version is read, so the two overlap.
            var latestVersionTask = restStore.GetCurrentAppVersion();
            var installedVersion = GetCurrentAppVersionInformation();
            var latestVersion = await latestVersionTask;
            // Below MinVersion the user is always told to update, with no throttling.
            if (installedVersion < latestVersion.MinVersion)
            {
                IntelligentLogger.LogInfo("Update required. Installed Version is {0:0.0} while min version is {1:0.0}.", installedVersion, latestVersion.MinVersion);
                ShowUpdateRequired(string.Format(UPDATE_REQUIRED, latestVersion.CurrentVersion));
            }
            else
            {
                // Calling this stamps the check time, so the 24-hour window restarts even when no
                // update is offered.
                if (!HasAlreadyBeenCheckedToday())
                {
                    if (installedVersion < latestVersion.CurrentVersion)
                    {
                        IntelligentLogger.LogInfo("Update optional.Installed Version is {0:0.0} while latest version is {1:0.0}.", installedVersion, latestVersion.CurrentVersion);
                        ShowUpdateOptional(string.Format(UPDATE_OPTIONAL, latestVersion.CurrentVersion));
                    }
                    else
                    {
                        IntelligentLogger.LogInfo("No Update required. Installed Version is {0:0.0} while latest version is {1:0.0}.", installedVersion, latestVersion.CurrentVersion); ;
                    }
                }
            }

        }

        private bool HasAlreadyBeenCheckedToday()
        {
            Settings settings = settingsStore.GetSettings();
            var nextCheckAllowed = settings.LastCheckForUpdate.Add(INTERVAL_BETWEEN_CHECK);
            // Compared with UtcNow, so LastCheckForUpdate must stay in UTC for the interval to
            // hold.
            if (nextCheckAllowed < DateTime.UtcNow)
            {
                settings.LastCheckForUpdate = DateTime.UtcNow;
                settingsStore.UpdateSettings(settings);
                IntelligentLogger.LogInfo("Not yet checked for optional updates today! Check it now.", nextCheckAllowed);
                return false;
            }
            else
            {
                IntelligentLogger.LogInfo("We already checked for optional updates today. Next check date is {0}.", nextCheckAllowed);
                return true;
            }
        }
    }
}
