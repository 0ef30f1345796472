// Stand-in for Android.Support.V4.App (support library): Fragment, FragmentActivity with its
// FragmentManager (fragments declared in a layout are registered by their id) and NotificationCompat.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        public int Id { get; internal set; }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> fragments = new List<Fragment>();

        internal FragmentManager() { }

        internal void Add(Fragment fragment) => fragments.Add(fragment);

        public Fragment FindFragmentById(int id) => fragments.LastOrDefault(f => f.Id == id);
    }

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentManager SupportFragmentManager { get; } = new FragmentManager();
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }
            public Builder(Context context, string channelId) { }

            public Builder SetPriority(int pri) => this;
            /// <summary>
            /// The icon is dropped and never checked, unlike Android, which rejects a notification
            /// without a valid small icon when it is posted.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Notification Build() => notification;
        }
    }
}
