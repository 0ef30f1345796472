// Stand-in for Xamarin.Essentials: its SecureStorage and DeviceInfo throw off a device.
// SecureStorage is kept in a JSON file in the app's data folder; DeviceInfo reports the Android stand-in.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly object gate = new object();
        static string FilePath => Path.Combine(Android.DataFolder.Path, "secure_storage.json");

        static Dictionary<string, string> Load() =>
            File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        static void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Android.DataFolder.Path);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }

        public static Task<string> GetAsync(string key)
        {
            lock (gate)
                return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (gate)
            {
                var values = Load();
                bool removed = values.Remove(key);
                Save(values);
                return removed;
            }
        }
    }

    public enum DevicePlatform
    {
        Android,
        iOS
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string Model => "Android stand-in";
    }
}
