/*
 * Shows a list of local events and routes a tapped event to the right tracking screen. Each start
 * connects the raw location store, and its connect callback loads challenges for the last known
 * position. ChallengesLoaded receives the result and replaces the list adapter. A tapped row is
 * serialized to JSON and passed in the intent of either the automatic or the manual tracking
 * screen, depending on the session's tracking type. The options menu refreshes the list, opens
 * event creation, and shows a manual-sync button only while the sync controller reports
 * unsynchronized records. Returning from a successful creation reloads the list.
 */
using Android.App;
using Activity = Android.App.Activity;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using BelsaZa.Library;
using BelsaZa.UIComponentHelpers;
using RenriTec.Enums;
using RenriTec;
using RenriTec.Controllers;
using RenriTec.DataAccess;
using RenriTec.Model;
using RenriTec.ServerInterface;
using LogLevel = RenriTec.LogLevel;
using RenriTec.Tracking;
using System;
using System.Linq;

namespace BelsaZa.Activities.ChallengeListActivity
{
	[Activity (Label = "BelsaZa", Icon = "@drawable/ic_launcher", LaunchMode = LaunchMode.SingleTask, Theme = "@style/Theme.obnoria",
		ScreenOrientation = ScreenOrientation.Portrait)]
	public class ChallengeListActivity : Activity, IBackgroundImageActivity
	{
		/// <summary>
		/// Category ids passed to the challenge store. The local one is used both for loading here
		/// and as the category of newly created events.
		/// </summary>
		public const int LOCAL_EVENTS_CATEGORY_ID = 1;
		public const int VIRTUAL_EVENTS_CATEGORY_ID = 2;

		/// <summary>
		/// Extra key shared with ManualTrackingActivity, which reads the serialized challenge back
		/// out under the same name.
		/// </summary>
		public const string NEXT_CHALLENGE_INTENT_KEY = "nextChallengeJson";
		/// <summary>
		/// Request code for the create screen. OnActivityResult only reacts to results carrying
		/// this code.
		/// </summary>
		public const int CREATE_CHALLENGE_REQUEST = 11;

		private ChallengeRESTStore challengeStore;
		private AuthenticationController authController;

        private GuiHelper guiHelper;
		private ManuallySyncController manuallySyncController;
		private GeolocationStoreAndroid geolocationStoreAndroid;
		private RawLocationStore rawLocationStore;

		private ChallengeListAdapter adapter;
		private ListView challengesList;

        /// <summary>
        /// Callback for challengeStore.LoadChallenges. It marshals to the UI thread, closes the
        /// "loading events" dialog opened in StartLoadingChallenges, and swaps in a fresh adapter
        /// over a list copy of the results.
        /// </summary>
        public void ChallengesLoaded(IEnumerable<Challenge> loadedChallenges)
		{
			RunOnUiThread (delegate() {
				guiHelper.HideProgressDialog();
				adapter = new ChallengeListAdapter(this, loadedChallenges.ToList());
				challengesList.Adapter = adapter;
			});
		}

		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.ChallengeList, menu);
			// Visibility is decided each time the menu is built. RefreshActionbar invalidates the
			// menu so this check runs again.
			ShowOrHideManuallySyncButton (menu);
			return base.OnCreateOptionsMenu (menu);
		}

		public override bool OnOptionsItemSelected (IMenuItem selectedItem)
		{
			// This check is a separate if, not part of the chain below, so the sync item is tested
			// independently of the refresh and create items.
			if (selectedItem.ItemId == Resource.Id.challenge_list_menu_manual_sync)
				manuallySyncController.StartSync ();

			if (selectedItem.ItemId == Resource.Id.refresh_challengelist)
				StartLoadingChallenges ();
			else if(selectedItem.ItemId == Resource.Id.create_challenge)
				StartCreateChallengeActivity();
			
			return base.OnOptionsItemSelected (selectedItem);
		}
				
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// The auth controller must exist before CreateChallengeStore and
			// CreateTrackingService, because both register with it.
			authController = new AuthenticationControllerFactory ().CreateAuthenticationController (this);

			SetTheme (Resource.Style.Theme_obnoria);
			SetContentView(Resource.Layout.ChallengeListLayout);
			// Runs after SetContentView, since the background controller works on the layout's
			// gradient image view through GetBackgroundImageView.
			BackgroundImageController.Instance.SetBackground (this);

			challengesList = FindViewById<ListView>(Resource.Id.challengesList);
			challengesList.ItemClick += OpenNextActivity;

            // guiHelper must exist before the sync controller and the challenge store, which use
            // its dialogs and networking error handler.
            guiHelper = new GuiHelper (this);

			rawLocationStore = new RawLocationStore (this);
			// The geolocation store is created before CreateTrackingService, which hands it to the
			// tracking service.
			geolocationStoreAndroid = new GeolocationStoreAndroid (this);

			TrackingService trackingService = CreateTrackingService ();
            manuallySyncController = new ManuallySyncController(trackingService, this, guiHelper, RefreshActionbar);

			CreateChallengeStore();
		}
				 
		protected override void OnStart ()
		{
			base.OnStart ();
			geolocationStoreAndroid.ConnectGoogleAPI (null);
			// StartLoadingChallenges is the connect callback, so challenges load on every start
			// rather than once per creation.
			rawLocationStore.ConnectGoogleAPI (StartLoadingChallenges);
		}
		 
		protected override void OnStop ()
		{
			base.OnStop ();
			// Disconnects in the reverse order of OnStart.
			rawLocationStore.DisconnectGoogleAPI ();
			geolocationStoreAndroid.DisconnectGoogleAPI ();
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) 
		{
			base.OnActivityResult(requestCode, resultCode, data);
			// Reloads only for request 11 with Result.Ok and the created flag set. A missing flag
			// defaults to false, so no reload happens.
			if (requestCode == CREATE_CHALLENGE_REQUEST && resultCode == Result.Ok) {
				if(data.GetBooleanExtra(CreateChallengeActivity.CreateChallengeActivity.CREATE_CHALLENGE_ACTIVIY_RESULT_KEY, false)) {
					StartLoadingChallenges ();
				}
		    }
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			// Rechecks for unsynchronized records whenever the screen returns, so the sync
			// button's visibility stays current.
			RefreshActionbar ();
		}

		private void StartLoadingChallenges ()
		{
			guiHelper.ShowProgressDialog ("loading events");

			// Stays null when geolocation is disabled or no fix exists yet. The load still runs,
			// with a null location.
			ActivityRecord location = null;
			if (rawLocationStore.IsGeolocationEnabled) {
				location = rawLocationStore.LastKnownPosition;
				if (location != null) {
					IntelligentLogger.LogDebug ("Location to load events:{0}", location);
				}
			} else {
				guiHelper.ShowLocationServiceDisabledMessage (this);
			}

			challengeStore.LoadChallenges (ChallengesLoaded, LOCAL_EVENTS_CATEGORY_ID, location);
		}

		private void OpenNextActivity (object sender, AdapterView.ItemClickEventArgs e)
		{
			Intent intent;

			if (SessionHelper.Instance.CurrentTrackingType == TrackingType.Automatic)
				intent = new Intent (this, typeof(TrackingDetailsActivity));
			else
				intent = new Intent (this, typeof(ManualTrackingActivity));
			
			// e.Position indexes the same adapter that produced the row.
			Challenge challengeOnClickedPosition = adapter [e.Position];

			// The challenge travels as a JSON string extra, which ManualTrackingActivity
			// deserializes in getNextChallengeFromIntent.
			RenriTec.ServerInterface.Serializer serializer = new RenriTec.ServerInterface.Serializer();
			string nextChallengeJson = serializer.Serialize(challengeOnClickedPosition);

			intent.PutExtra (NEXT_CHALLENGE_INTENT_KEY, nextChallengeJson);
			StartActivity (intent);
		}

		private void StartCreateChallengeActivity()
		{
			Intent intent = new Intent (this,typeof(BelsaZa.Activities.CreateChallengeActivity.CreateChallengeActivity));
			StartActivityForResult (intent, CREATE_CHALLENGE_REQUEST);
		}

		private void ShowOrHideManuallySyncButton(IMenu menu)
		{
			// While the controller is null, the button keeps the visibility it was inflated with.
			if (manuallySyncController != null)
			{
			    var manuallySyncButton = menu.FindItem(Resource.Id.challenge_list_menu_manual_sync);
                manuallySyncButton.SetVisible(manuallySyncController.AreThereUnsynchronizedRecords);
            }
		}

		/// <summary>
		/// Handed to the sync controller as its callback. RunOnUiThread makes the menu rebuild
		/// happen on the UI thread, whatever thread the call comes from.
		/// </summary>
		private void RefreshActionbar()
		{
			RunOnUiThread (() => {
				InvalidateOptionsMenu ();
			});
		}

		private void CreateChallengeStore()
		{
		    challengeStore = new ChallengeRESTStore();
			// Networking failures from the store surface through guiHelper's handler.
			challengeStore.OnNetworkingError += guiHelper.NetworkingErrorHandler;
			authController.HandleAuthenticationFor (challengeStore);
		}

		/// <summary>
		/// Builds a tracking service from the shared geolocation store, a database store at
		/// DatabaseHelper.DbPath, a REST store and a connectivity check, then registers the auth
		/// controller.
		/// </summary>
		private TrackingService CreateTrackingService()
		{
			ConnectivityService connectivityService = new ConnectivityService((ConnectivityManager)GetSystemService(Context.ConnectivityService));
		    ActivityRecordDBStore activityRecordDBStore = new ActivityRecordDBStore(DatabaseHelper.DbPath);
			ActivityRecordRESTStore activityRecordRESTStore = new ActivityRecordRESTStore();

			TrackingService trackingService = new RenriTec.Tracking.TrackingService(geolocationStoreAndroid, activityRecordDBStore,
                                                  activityRecordRESTStore, connectivityService);
			trackingService.RegisterAuthenticationController (authController);
			return trackingService;
		}

		public ImageView GetBackgroundImageView() {
			return FindViewById<ImageView> (Resource.Id.gradientImageView);
		}
	}
}
