// Stand-in for Android.Views.InputMethods: the soft keyboard (there is none on the stand-in phone).
using Android.OS;

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager() { }
        public bool HideSoftInputFromWindow(IBinder windowToken, int flags) => true;
    }
}
