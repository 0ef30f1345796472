/*
 * Screen that tracks an attempt at one challenge and shows its duration, distance and position on
 * a map. OnCreate reads an optional challenge from the intent as JSON and binds to the tracking
 * service, passing a connect-only flag when there is no challenge. Most setup waits until the
 * service hands over its AttemptController in ReceivedAttemptControllerFromService; only then are
 * the start and stop controllers built, events subscribed, the map focused, and the button and
 * header styled. While an attempt runs, ActivityRecordReceived recentres the map and the monitor
 * wrapper delivers duration and distance updates to HandleMonitorEvents. OnDestroy detaches the
 * handlers, then unbinds and stops the service.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using RenriTec.Model;
using BelsaZa.UIComponentHelpers;
using Android.Gms.Maps;
using RenriTec.Controllers;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Graphics;
using Android.Content;
using RenriTec.ServerInterface;
using RenriTec;
using System.Runtime.CompilerServices;
using Android.Net;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Xamarin.Auth;
using Android.Util;
using Java.Util;
using Android.Provider;

using BelsaZa.Library;

namespace BelsaZa.Activities
{
    [Activity(Label = "Tracking Details", Icon = "@drawable/ic_launcher", LaunchMode = Android.Content.PM.LaunchMode.SingleInstance, Theme = "@style/Theme.win_youth", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TrackingDetailsActivity : FragmentActivity, IBackgroundImageActivity
    {
        /// <summary>
        /// Set only when the service connection hands it over; the click, back and GUI-state
        /// methods all read it.
        /// </summary>
        AttemptController _attemptController;
        TrackingServiceConnection trackingServiceConnection;

        MapController mapController;
        StartTrackingController startingController;
        StopTrackingController stoppingController;
        RawLocationStore rawLocationStore;
        Challenge challenge;

        GuiHelper guiHelper;

        AttemptMonitorWrapper monitorWrapper;
        /// <summary>
        /// Used by HandleMonitorEvents to raise a notification when an update flags a critical
        /// duration.
        /// </summary>
        private TrackingWarningNotificationService trackingNotification = new TrackingWarningNotificationService();

        public TrackingDetailsActivity()
        {
            // Created here, so HandleMonitorEvents is already wired when
            // ConnectControllerEventWhenRunning later assigns a monitor.
            monitorWrapper = new AttemptMonitorWrapper(HandleMonitorEvents);
        }

        /// <summary>
        /// Called once the controller arrives, after a stop completes, and by
        /// StartTrackingController through the callback given to it.
        /// </summary>
        public void ModifyGuiElementsDueToChallengeRunningStatus()
        {

            ChallengeAttemptState state = _attemptController.GetAttemptStateInRelationToChallenge(challenge);
            LinearLayout header = FindViewById<LinearLayout>(Resource.Id.ll_trackData);
            Button startStop = FindViewById<Button>(Resource.Id.tracking_start_stop_btn);
            TextView duration = FindViewById<TextView>(Resource.Id.tracking_duration);
            TextView distance = FindViewById<TextView>(Resource.Id.tracking_distance);

            // Running shows the stop label on the active header; NotYetStarted shows the start
            // label on the not-started header; no attempt, or an attempt for another challenge,
            // shows the start label on the finished colour. Only the first two cases set padding.
            switch (state)
            {
                case ChallengeAttemptState.Running:
                    startStop.Text = this.Resources.GetString(Resource.String.stopTracking);
                    header.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Drawable.tracking_header));
                    header.SetPadding(5, 5, 5, 5);
                    break;
                case ChallengeAttemptState.NotYetStarted:
                    startStop.Text = this.Resources.GetString(Resource.String.startTracking);
                    header.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Drawable.tracking_not_started_header));
                    header.SetPadding(5, 5, 5, 5);
                    break;
                case ChallengeAttemptState.NoCurrentChallengeAttempt:
                case ChallengeAttemptState.NotSameChallenge:
                    startStop.Text = this.Resources.GetString(Resource.String.startTracking);
                    header.SetBackgroundDrawable(this.Resources.GetDrawable(Resource.Color.tracking_header_finished));
                    break;
            }

            // In every state, distance and duration come from the wrapper's text.
            distance.Text = monitorWrapper.Distance;
            duration.Text = monitorWrapper.Duration;
        }

        public override void OnBackPressed()
        {
            // Only an attempt for this challenge blocks a plain back press; the stop flow runs
            // first, with Finish passed as the callback to run afterwards.
            if (_attemptController.IsTrackingStartedFor(challenge))
            {
                stoppingController.InitiateTrackingStop(() => this.Finish());
            }
            else
            {
                base.OnBackPressed();
            }

        }



        /// <summary>
        /// Can arrive off the UI thread; the notification is fired first, then the texts are
        /// updated through RunOnUiThread.
        /// </summary>
        internal void HandleMonitorEvents(object sender, ChallengeAttemptMonitorUpdate e)
        {
            if (e.AlertUserBecauseOfCriticalDuration)
            {
                IntelligentLogger.LogInfo("Fired critical tracking duration notification");
                trackingNotification.FireTrackingWarningNotification(this);
            }


            // Views are looked up again on each update rather than kept in fields.
            RunOnUiThread(() =>
            {
                TextView duration = FindViewById<TextView>(Resource.Id.tracking_duration);
                TextView distance = FindViewById<TextView>(Resource.Id.tracking_distance);

                duration.Text = monitorWrapper.Duration;
                distance.Text = monitorWrapper.Distance;
            });
        }

        #region Android Lifecycle Methods


        protected override void OnCreate(Bundle savedInstanceState)
        {

            // Bold font for the start/stop button.
            Typeface font = Typeface.CreateFromAsset(Assets, "fonts/arialbd.ttf");

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.TrackingLayout);
            BackgroundImageController.Instance.SetBackground(this);


            guiHelper = new GuiHelper(this);

            // Must run before CreateNewOrConnectToTrackingService, which uses challenge == null to
            // choose connect-only mode.
            challenge = getNextChallengeFromIntent();

            CreateNewOrConnectToTrackingService();

            rawLocationStore = new RawLocationStore(this);

            Button startStop = FindViewById<Button>(Resource.Id.tracking_start_stop_btn);
            startStop.Typeface = font;
            startStop.Click += ClickedStartStop;
            // Depends on challenge: with none, the tracking header is hidden.
            InitChallengeGuiElements();

        }

        protected override void OnStart()
        {
            base.OnStart();
            // Connected in OnStart and disconnected in OnStop, so the location client is held only
            // while the screen is visible.
            rawLocationStore.ConnectGoogleAPI(null);

        }

        protected override void OnStop()
        {
            base.OnStop();
            rawLocationStore.DisconnectGoogleAPI();

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaching needs _attemptController and the start and stop controllers, which exist
            // only after the service has connected.
            DeattachAttemptControllerEventHandlers();
            trackingServiceConnection.UnbindAndStopService(this);
        }


        #endregion

        void ReceivedAttemptControllerFromService(AttemptController attemptController)
        {
            _attemptController = attemptController;
            IntelligentLogger.LogDebug("AttemptController binded");

            // Both controllers must exist before ConnectAttemptControllerEvents, which subscribes
            // their handlers. The start controller gets
            // ModifyGuiElementsDueToChallengeRunningStatus and ConnectControllerEventWhenRunning
            // as callbacks.
            startingController = new StartTrackingController(_attemptController, guiHelper, ModifyGuiElementsDueToChallengeRunningStatus, ConnectControllerEventWhenRunning, this);
            stoppingController = new StopTrackingController(_attemptController, guiHelper, this);
            ConnectAttemptControllerEvents();
            InitializeMap();

            // Styles the button and header for the state known at connection time, for example
            // Running when the service was already tracking this challenge.
            ModifyGuiElementsDueToChallengeRunningStatus();


        }

        void InitializeMap()
        {
            // The fragment lookup can return null; then no MapController is created and only a
            // warning is logged.
            SupportMapFragment googleMapFragment = (SupportMapFragment)SupportFragmentManager.FindFragmentById(Resource.Id.map);
            if (googleMapFragment != null)
            {
                mapController = new MapController(googleMapFragment, this);
                if (challenge != null)
                {
                    //initialize with challenge start and end
                    mapController.FocusOnChallenge(challenge);
                }
                else
                {
                    //initialize with last known position
                    mapController.CenterOnLocation(rawLocationStore.LastKnownPosition);
                }
            }
            else
            {
                IntelligentLogger.LogWarn("MapFragment is still null!");
            }
        }

        void ClickedStartStop(object sender, EventArgs e)
        {
            // IsTrackingStarted checks for any attempt, unlike OnBackPressed, which checks only
            // this challenge; after stopping, the GUI is refreshed through the callback.
            if (_attemptController.IsTrackingStarted)
            {
                stoppingController.InitiateTrackingStop(ModifyGuiElementsDueToChallengeRunningStatus);
            }
            else
            {
                // Starting is delegated to StartTrackingController, which holds the GUI and event
                // callbacks.
                startingController.InitiateChallengeAttempt(challenge);
            }
        }

        void HandleStop(object sender, EventArgs e)
        {
            _attemptController.StopAttempt();
            ModifyGuiElementsDueToChallengeRunningStatus();
        }

        #region Connnect/Deattach Events to AttemptController

        void ConnectAttemptControllerEvents()
        { 
            // Removed again in DeattachAttemptControllerEventHandlers.
            _attemptController.ChallengeStarted += startingController.HandleChallengeStarted;
            _attemptController.ChallengeStopped += stoppingController.HandleTrackingStopped;
            _attemptController.OnNetworkingError += guiHelper.NetworkingErrorHandler;
            // When the service is already running this challenge, for example because the screen
            // was reopened during an attempt, the running-only subscriptions are added right away.
            if (_attemptController.GetAttemptStateInRelationToChallenge(challenge) == ChallengeAttemptState.Running)
            {
                ConnectControllerEventWhenRunning();
            }
        }

        private void ConnectControllerEventWhenRunning()
        {
            // A restart on this screen replaces the earlier subscriptions instead of adding to them.
            DeattachtControllerEventsWhenRunning();
            _attemptController.ActivityRecordReceived += HandleActivityRecordReceived;
            // The wrapper, built with HandleMonitorEvents, is given the controller's current
            // monitor; its Distance and Duration text is what the screen shows.
            monitorWrapper.Monitor = _attemptController.CurrentMonitor;
        }

        void DeattachAttemptControllerEventHandlers()
        {
            _attemptController.ChallengeStarted -= startingController.HandleChallengeStarted;
            _attemptController.ChallengeStopped -= stoppingController.HandleTrackingStopped;
            _attemptController.OnNetworkingError -= guiHelper.NetworkingErrorHandler;
            // Removed whatever the state is now, so handlers added while running don't stay
            // attached after the attempt has stopped; removing ones never added does nothing.
            DeattachtControllerEventsWhenRunning();
        }

        private void DeattachtControllerEventsWhenRunning()
        {
            _attemptController.ActivityRecordReceived -= HandleActivityRecordReceived;
            // UnsetMonitor is the counterpart of assigning Monitor in
            // ConnectControllerEventWhenRunning.
            monitorWrapper.UnsetMonitor();
        }

        #endregion

        /// <summary>
        /// Returns null when the NEXT_CHALLENGE_INTENT_KEY extra is missing or empty, which means
        /// connect-only mode without a challenge.
        /// </summary>
        private Challenge getNextChallengeFromIntent()
        {

            String challengeAsJson = Intent.GetStringExtra(ChallengeListActivity.ChallengeListActivity.NEXT_CHALLENGE_INTENT_KEY);

            if (!String.IsNullOrEmpty(challengeAsJson))
            {
                var deserializer = new Deserializer();
                Challenge challenge = deserializer.Deserialize<Challenge>(challengeAsJson);
                return challenge;

            }
            else
            {
                return null;
            }

        }


        private void InitChallengeGuiElements()
        {
            Typeface arialFont = Typeface.CreateFromAsset(Assets, "fonts/Arial.ttf");
            Typeface arialBlackFont = Typeface.CreateFromAsset(Assets, "fonts/arialbd.ttf");

            TextView challengePlace = FindViewById<TextView>(Resource.Id.tracking_challenge_place);
            TextView challengeCountry = FindViewById<TextView>(Resource.Id.tracking_challenge_country);
            TextView challengeDuration = FindViewById<TextView>(Resource.Id.tracking_duration);
            TextView challengeDistance = FindViewById<TextView>(Resource.Id.tracking_distance);

            challengePlace.Typeface = arialFont;
            challengeDuration.Typeface = arialBlackFont;
            challengeCountry.Typeface = arialFont;
            challengeDistance.Typeface = arialBlackFont;

            // With a challenge, its name, description and image fill the header; without one, the
            // whole header is hidden.
            if (challenge != null)
            {
                TextView challengeName = this.FindViewById<TextView>(Resource.Id.challengeName);
                TextView challengeDescr = this.FindViewById<TextView>(Resource.Id.challengeDescr);
                ImageView imageView = this.FindViewById<ImageView>(Resource.Id.challengeImg);
                ModelToGuiMappingHelper.MapChallengeValuesToGUI(challenge, challengeName, challengeDescr, Assets);
                SmartImageLoader.DisplayImage(challenge.imageUrl, imageView);
            }
            else
            {
                LinearLayout header = FindViewById<LinearLayout>(Resource.Id.ll_trackData);
                header.Visibility = ViewStates.Gone;
            }
        }

        void HandleActivityRecordReceived(ActivityRecord record)
        {
            // Each received record recentres the map on that position.
            mapController.CenterOnLocation(record);
        }

        void CreateNewOrConnectToTrackingService()
        {

            // ReceivedAttemptControllerFromService is the callback that finishes setup once the
            // service binds.
            trackingServiceConnection = new TrackingServiceConnection(ReceivedAttemptControllerFromService);
            // Example: when the screen is opened without a challenge extra, challenge is null, so
            // isOnlyConnection is true.
            var isOnlyConnection = challenge == null;
            trackingServiceConnection.CreateServiceBindingAndStartService(this, isOnlyConnection);
        }

        public ImageView GetBackgroundImageView()
        {
            return FindViewById<ImageView>(Resource.Id.tracking_backgroundImage);
        }

    }
}
