// Stand-in for Android.OS: Bundle, the key/value store of intents and saved state.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public string GetString(string key) => Values.TryGetValue(key, out var v) ? v as string : null;
    }
}
