/*
 * Posts a notification warning that tracking is still active; tapping it opens the tracking
 * details screen.
 */
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Provider;
using BelsaZa.Activities;

namespace BelsaZa
{
    public class TrackingWarningNotificationService
    {
        public void FireTrackingWarningNotification(Activity context)
        {
            // A fixed id means a repeated warning replaces the one already shown instead of adding
            // another.
            var notificationId = 1001;

            var builder = CreateTrackingWarningNotification(context);

            NotificationManager notificationManager =
                (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager.Notify(notificationId, builder.Build());
        }

        NotificationCompat.Builder CreateTrackingWarningNotification(Activity context)
        {
            var reopenAppIntent = CreateAppReOpenIntent(context);

            return new NotificationCompat.Builder(context)
                                    .SetSmallIcon(Resource.Drawable.wf)
                                    .SetContentTitle("Tracking Warning")
                                    .SetContentText(context.Resources.GetString(Resource.String.stillActiveWarning))
                                    .SetSound(Settings.System.DefaultNotificationUri)
                                    .SetAutoCancel(true)
                                    .SetContentIntent(reopenAppIntent);
        }

        PendingIntent CreateAppReOpenIntent(Activity context)
        {
            var intent = new Intent(context, typeof(TrackingDetailsActivity));
            // SingleTop reuses the details screen if it is already on top instead of opening a
            // second copy.
            intent.SetFlags(ActivityFlags.SingleTop);
            // Request code 0 and flags 0 give the default PendingIntent behaviour for this intent.
            return PendingIntent.GetActivity(context, 0, intent, 0);

        }
    }
}
