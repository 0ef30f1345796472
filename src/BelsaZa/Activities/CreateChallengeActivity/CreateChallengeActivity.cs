/*
 * Lets the user create a local event at the device's current position. On start the raw location
 * store connects and begins listening. Each fix recentres the optional map, and listening stops at
 * the first fix under the accuracy threshold. Tapping the create menu item freezes the position,
 * rejects the request when no fix exists, builds a challenge from the title, description and
 * picked start time, and sends it to the REST store once validation passes. On success a 300 ms
 * timer sets an Ok result with the created flag, which ChallengeListActivity checks, and then
 * finishes.
 */
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content.PM;
using Android.Gms.Location;
using Android.Gms.Common.Apis;

using RenriTec;
using System;
using RenriTec.Model;
using RenriTec.Validator;

using Location = RenriTec.Model.Location;
using LogLevel = RenriTec.LogLevel;
using Android.Graphics.Drawables;
using System.Timers;
using RenriTec.ServerInterface;
using RenriTec.Controllers;
using BelsaZa.Library;
using BelsaZa.UIComponentHelpers;
using Android.Gms.Maps;

namespace BelsaZa.Activities.CreateChallengeActivity
{
    [Activity (Label = "Add Event", Icon = "@drawable/ic_launcher", Theme = "@style/Theme.obnoria", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize | Android.Views.SoftInput.StateVisible,
    ScreenOrientation = ScreenOrientation.Portrait)]
	public class CreateChallengeActivity : FragmentActivity, IBackgroundImageActivity
	{
		/// <summary>
		/// ChallengeListActivity reads this extra as true to decide whether to reload its list.
		/// </summary>
		public const string CREATE_CHALLENGE_ACTIVIY_RESULT_KEY = "challengeCreated";

		/// <summary>
		/// Fixes whose Accuracy is below 50 end location listening in NewLocationReceived.
		/// </summary>
		private const double locationAccuracyThreshold = 50;

		private GuiHelper guiHelper;

		private DateTimePicker dateTimePicker;
		private ChallengeRESTStore restStore;
        private Timer popActivityTimer;
        private RawLocationStore rawLocationStore;
	    private MapController mapController;

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			this.MenuInflater.Inflate(Resource.Menu.CreateChallenge, menu);
			return true;
		}

		public override bool OnOptionsItemSelected (IMenuItem selectedItem)
		{
			if (selectedItem.ItemId == Resource.Id.create_challenge_button)
				CreateChallenge ();
			return base.OnOptionsItemSelected (selectedItem);
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			this.SetContentView(Resource.Layout.CreateChallengeLayout);

			guiHelper = new GuiHelper (this);
            rawLocationStore = new RawLocationStore(this);
			rawLocationStore.newLocationReceived += NewLocationReceived;
			BackgroundImageController.Instance.SetBackground (this);
			dateTimePicker = new DateTimePicker(this, Resource.Id.new_challenge_startDateOutput, Resource.Id.new_challenge_startTimeOutput);
			restStore = InitChallengeRESTStore();
			InitializeMap ();
		}

		protected override void OnStart()
		{
			base.OnStart();
			// Listening starts only from the connect callback, once the Google API connection is
			// made.
			rawLocationStore.ConnectGoogleAPI(() => rawLocationStore.StartListening());
		}

		protected override void OnStop()
		{
		    base.OnStop();
		    // Listening is stopped before the disconnect.
		    rawLocationStore.StopListening();
			rawLocationStore.DisconnectGoogleAPI();
		}

		protected override Dialog OnCreateDialog(int id)
		{
			// ShowDialog calls made by DateTimePicker arrive here with its ids 1 or 2. Other ids
			// yield null.
			return dateTimePicker.CreateDatePickerDialog (id);
		}
        /// <summary>
        /// Every fix recentres the map, if the layout has one. Listening stops at the first fix
        /// more accurate than the threshold, so the map and the event position stay on that fix.
        /// </summary>
        private void NewLocationReceived(ActivityRecord currentLocation)
        {
			mapController?.CenterOnLocation (currentLocation);

            if (currentLocation.Accuracy < locationAccuracyThreshold)
            {
                rawLocationStore.StopListening();
                IntelligentLogger.LogDebug("Stop looking for a location, we already have a pretty good one (accuracy < 50)");
            }
        }
		private void CreateChallenge()
		{
            // Stopping first freezes LastKnownPosition, so the checked position is the one placed
            // on the event.
            rawLocationStore.StopListening();

            // CreateChallengeByUserValues reads the position's coordinates, so it must only run
            // past this check.
            if(rawLocationStore.LastKnownPosition == null)
            {
                guiHelper.ToastText(this.Resources.GetString(Resource.String.gps_missing));
                return;
            }
			
            Challenge challengeToCreate = CreateChallengeByUserValues();
            ChallengeValidator validator = new ChallengeValidator();
            // Errors, warnings and debug messages from validation are all shown as toasts.
            bool allValuesValid = validator.ValidateCreateChallenge(challengeToCreate,
			                              errorText => guiHelper.ToastText(errorText),
			                              warningText => guiHelper.ToastText(warningText),
			                              debugText => guiHelper.ToastText(debugText));

            if (allValuesValid)
            {
                // Sends the request and then opens the progress dialog.
                // ChallengeSuccessfullyCreated closes the dialog on success.
                restStore.CreateChallenge(ChallengeSuccessfullyCreated, challengeToCreate);
                guiHelper.ShowProgressDialog("create new event");
            }
		}

		private void ChallengeSuccessfullyCreated(Challenge newChallenge)
		{
			// The dialog and toast are touched only on the UI thread.
			RunOnUiThread (delegate () {
				guiHelper.HideProgressDialog ();
				guiHelper.ToastText ("event created!");
			});

			// The timer is started directly here, outside the UI-thread block.
			CreateTimerToPopActivityAfterAHalfSecond ();
		}
			
		private Challenge CreateChallengeByUserValues()
		{
			EditText title = FindViewById<EditText> (Resource.Id.new_challenge_title);
			EditText description = FindViewById<EditText> (Resource.Id.new_challenge_description);

			Challenge challengeToCreate = new Challenge ();
			challengeToCreate.title = title.Text;
			challengeToCreate.description = description.Text;
			// Already converted to UTC by DateTimePicker.StartTime.
			challengeToCreate.startTime = dateTimePicker.StartTime;
			// New events are always given the local category, 1.
			challengeToCreate.category = ChallengeListActivity.ChallengeListActivity.LOCAL_EVENTS_CATEGORY_ID;

            ActivityRecord lastKnownPosition = rawLocationStore.LastKnownPosition;
            challengeToCreate.location = new Location() { latitude = lastKnownPosition.Latitude, longitude = lastKnownPosition.Longitude };
			return challengeToCreate;
		}

		private ChallengeRESTStore InitChallengeRESTStore()
		{
		    ChallengeRESTStore challengeStore = new ChallengeRESTStore();
			challengeStore.OnNetworkingError += guiHelper.NetworkingErrorHandler;

			// Each store gets its own auth controller created from this activity.
			var authController = new AuthenticationControllerFactory ().CreateAuthenticationController (this);
			authController.HandleAuthenticationFor (challengeStore);

			return challengeStore;
		}

		private void CreateTimerToPopActivityAfterAHalfSecond()
		{
			// The interval is 300 ms.
			popActivityTimer = new Timer (300);
			popActivityTimer.Elapsed += PopActivity;
			popActivityTimer.Start ();
		}

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a pool thread and repeats by default, so the timer
		/// is stopped before the result is set and the activity finishes.
		/// </summary>
		private void PopActivity(object sender, ElapsedEventArgs e)
		{
			popActivityTimer.Stop ();
			SetResultForCallingActivity ();
			Finish ();
		}
		private void SetResultForCallingActivity(){
			// Only the extra matters to the caller. The caller checks it together with Result.Ok.
			Intent intent = new Intent(this,typeof(CreateChallengeActivity));
			intent.PutExtra (CREATE_CHALLENGE_ACTIVIY_RESULT_KEY, true);
			SetResult (Result.Ok, intent);
		}

		public ImageView GetBackgroundImageView()
		{
			return FindViewById<ImageView> (Resource.Id.gradientImageView);
		}
			
		private void InitializeMap()
		{
			// Without a map fragment, mapController stays null, and NewLocationReceived skips
			// recentring through the ?. operator.
			var mapFragment = (SupportMapFragment)SupportFragmentManager.FindFragmentById (Resource.Id.map);
			if (mapFragment != null)
			{
				mapController = new MapController (mapFragment, this);
			}
			else 
			{
				IntelligentLogger.LogWarn ("MapFragment is still null!");
			}
		}
	}
}
