// Stand-in for Android.Support.V7.App's AlertDialog (support library): the same dialog as Android.App's.
using Android.Content;

namespace Android.Support.V7.App
{
    public class AlertDialog : Android.App.AlertDialog
    {
        AlertDialog(Context context) : base(context) { }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(context) { }
        }
    }
}
