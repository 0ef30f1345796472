// Stand-in for Android.App's services and notifications: Service (started and bound by the phone,
// Phone), PendingIntent, Notification, NotificationManager and NotificationChannel. Notifications are
// kept by the phone and shown on its screen; tapping one starts its PendingIntent.
using Android.Content;
using Android.OS;

namespace Android.App
{
    public abstract class Service : Context
    {
        internal bool StopRequested;
        internal IBinder Binder;
        internal int ForegroundId;

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnDestroy() { }

        public void StartForeground(int id, Notification notification)
        {
            ForegroundId = id;
            new NotificationManager().Notify(id, notification);
        }
    }

    public enum StartCommandResult
    {
        Sticky = 1
    }

    [System.Flags]
    public enum StartCommandFlags
    {
    }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent) { Intent = intent; }
        internal Intent Intent { get; }

        /// <summary>
        /// The request code and flags are ignored and a new PendingIntent is made on every call,
        /// unlike Android, which may return an existing one for a matching intent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, int flags) => new PendingIntent(intent);
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text;
        internal bool AutoCancel;
        internal PendingIntent ContentIntent;

        public override string ToString() => Text == null ? Title : Title + " - " + Text;
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal NotificationManager() { }

        public void Notify(int id, Notification notification)
        {
            lock (Phone.Notifications) Phone.Notifications[id] = notification;
        }

        /// <summary>
        /// Channels are not registered, and notifications show without one.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { }
        public NotificationVisibility LockscreenVisibility { get; set; }
    }

    public enum NotificationImportance
    {
        None = 0
    }

    public enum NotificationVisibility
    {
        Public = 1
    }

    public enum NotificationPriority
    {
        Low = -1
    }
}
