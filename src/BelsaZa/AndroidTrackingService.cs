/*
 * Runs tracking as a sticky foreground Android service that owns one AttemptController. Each start
 * command connects a new geolocation store to the Google API. It then builds the authentication
 * controller and, through AttemptControllerFactory, an attempt controller that uses that store,
 * and posts the ongoing notification that keeps the service in the foreground. Bound clients
 * receive the controller wrapped in an AttemptControllerBinding, and tapping the notification
 * reopens TrackingDetailsActivity. On destroy the Google API connection is released.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using RenriTec;
using RenriTec.Controllers;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using RenriTec.Model;
using Android.Net;
using BelsaZa.Activities;

namespace BelsaZa
{
    [Service]
    public class AndroidTrackingService : Service
    {
		/// <summary>
		/// Intent extra key; when true the factory builds the controller variant for attempts
		/// without a predefined challenge.
		/// </summary>
		public const string WITHOUT_CHALLENGE_PARAM = "WITHOUT_CHALLENGE_PARAM";

		AuthenticationController authController;
		AttemptController attemptController;
		GeolocationStoreAndroid geolocationStore;

        // Android Methods

        public override IBinder OnBind(Intent intent)
        {
            // Hands out the controller created by the most recent start command.
            return new AttemptControllerBinding(attemptController);
        }

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            IntelligentLogger.LogDebug("AdroidTrackingService OnStartCommand");
			
			// A sticky restart can deliver a null intent, which is read as false so the challenge
			// variant is built.
			bool initializeWithoutChallenge = intent != null && intent.GetBooleanExtra(WITHOUT_CHALLENGE_PARAM,false);

            this.geolocationStore = new GeolocationStoreAndroid(this);
            this.geolocationStore.ConnectGoogleAPI();

			// The store must exist before this call because the factory injects it into the new
			// tracking service.
			InitializeAttemptController(initializeWithoutChallenge);
			StartForegroundService();
            // Sticky asks the system to recreate the service after it is killed, which runs this
            // method again.
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // A failing disconnect is only logged so shutdown still completes.
            try {
                this.geolocationStore.DisconnectGoogleAPI();
            } catch(Exception ex) {
                IntelligentLogger.LogError("Error Disconnecting google API Services", ex);
            }

            IntelligentLogger.LogDebug("AdroidTrackingService OnDestroy");
        }


		#region Initialization

		void InitializeAttemptController(bool initializeWithoutChallenge)
		{
			authController = new AuthenticationController(DatabaseHelper.DbPath, RenriTec.ServerInterface.OAuthFactory.BuildAuthenticator());
			// Blocks this thread until the authentication controller finishes initializing,
			// because the factory registers it with the new stores right away.
			authController.Initialize().Wait();

			ConnectivityService connectivityService = new ConnectivityService((ConnectivityManager) GetSystemService(Context.ConnectivityService));
			IDeviceInformation devInformation = new DeviceInformationAndroid(this);

            attemptController = AttemptControllerFactory.CreateAttemptController(geolocationStore, DatabaseHelper.DbPath, authController,
																								connectivityService, devInformation, withoutChallenge: initializeWithoutChallenge);

			IntelligentLogger.LogInfo("AttemptController in service initialized");
		}

        #endregion


		#region Foreground service

		void StartForegroundService()
		{
			PendingIntent intent = CreateAppReOpenIntent();
			NotificationCompat.Builder notification = CreateServiceRunningNotification(intent);

			int notificationId = 64; //DIE ZAHL IST EIGENTLICH BELIEBIG; EINFACH IRGEND EINE ANDERE EINDEUTIGE ID WÄHLEN  
			StartForeground(notificationId, notification.Build());
		}

		NotificationCompat.Builder CreateServiceRunningNotification(PendingIntent intent)
		{
			string chanelId = "com.allezo.BelsaZa";


			// Channels exist only from API 26; on older versions the builder ignores the channel
			// id and the Low priority below applies instead.
			if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
			{
				NotificationChannel channel = new NotificationChannel(chanelId, "belsaza Tracking", NotificationImportance.None);

				// make notifications appear in lock screen, there the user
				// should not be distracted by he app-notifications 
				channel.LockscreenVisibility = NotificationVisibility.Public;

				NotificationManager manager = GetSystemService(Context.NotificationService) as NotificationManager;
				// Creating a channel whose id already exists keeps the existing one, so repeating
				// this on every start adds no duplicate.
				manager.CreateNotificationChannel(channel);
			}


			NotificationCompat.Builder notifyBuilder = new NotificationCompat.Builder(this, chanelId)
					  .SetPriority((int)NotificationPriority.Low)
					  .SetSmallIcon(BelsaZa.Resource.Mipmap.belsaza_notification_icon)
					  .SetContentTitle("belsaza tracking")
					  .SetContentIntent(intent);


			return notifyBuilder;
		}

		PendingIntent CreateAppReOpenIntent()
		{
			// Only the millisecond part of the clock is used, giving a request code from 0 to 999.
			int dummyRequestCode = DateTime.Now.Millisecond;
			Intent intent = new Intent(this, typeof(TrackingDetailsActivity));
			// SingleTop reuses the details activity when it is already on top instead of stacking
			// another copy.
			intent.SetFlags(ActivityFlags.SingleTop);

			PendingIntent pendingIntent = PendingIntent.GetActivity(this, dummyRequestCode, intent, 0);

			return pendingIntent;
		}

		#endregion
	}
}
