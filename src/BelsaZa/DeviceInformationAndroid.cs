/*
 * Provides a device-type label and a text describing the app version, Android release and hardware
 * for the shared code's device-information interface.
 */
using Android.Content;
using RenriTec;
using Android.OS;

namespace BelsaZa {
    public class DeviceInformationAndroid : IDeviceInformation {
        Context context;

        public DeviceInformationAndroid(Context context) {
            this.context = context;
        }

        public string InputDeviceType {
            get {
                return "Android";
            }
        }

        public string AdditionalDeviceInformation {
            get {
                try {
                    // Builds one line with the app's version name, the Android release and the
                    // manufacturer, brand, product and model names.
                    return string.Format(
                        "belsaza App-Version:'{0}', Android-version:'{1}', Manufacturer:'{2}', Brand:'{3}',Product:'{4}',Model:'{5}'",
                        GetCurrentAppVersion(),
                        GetAndroidVersion(),
                        Build.Manufacturer,
                        Build.Brand,
                        Build.Product,
                        Build.Model);

                } catch (System.Exception ex) {
                    // Any failure while gathering the data comes back as text holding the
                    // exception instead of being thrown, so a caller reading this property never
                    // gets an exception.
                    return string.Format("Exception: {0}", ex.ToString());
                }
            }
        }

        /// <summary>
        /// The version name as the manifest gives it, e.g. "1.2.3" or "1.10".
        /// </summary>
        private string GetCurrentAppVersion() {
            // Flag 0 asks for the basic package info only, which includes the version name.
            var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            var versionString = packageInfo.VersionName;
            return versionString;
        }

        public string GetAndroidVersion() {
            return Build.VERSION.Release;
        }
    }
}
