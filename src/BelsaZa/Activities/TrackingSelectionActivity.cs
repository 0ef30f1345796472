/*
 * Start screen for choosing a sport and how to record it before tracking begins. Without a
 * sign-in, OnCreate only forwards to the sign-in screen. Otherwise it builds the layout and loads
 * the server's activity list into a spinner through an adapter that shares the _activities list.
 * The run, swim, bike and other images pick spinner entries by name. Picking an entry writes its
 * settings into the SessionHelper singleton, which the highlight and switch methods read back. The
 * Go button opens automatic or manual tracking depending on the switch. OnStart connects the
 * location store and, once connected, checks permissions and waits for a first fix. OnStop
 * disconnects it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Views;
using System.Linq;
using RenriTec.Enums;
using RenriTec;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using System.Timers;
using Android.Support.V7.Widget;
using Com.Karumi.Dexter;
using Com.Karumi.Dexter.Listener.Multi;
using BelsaZa.Adapters;
using BelsaZa.Library;
using BelsaZa.Listeners;
using RenriTec.Controllers;
using RenriTec.Model;
using RenriTec.ServerInterface;
using Android.Graphics.Drawables;
using RestSharp;
using System.Collections.Generic;

namespace BelsaZa.Activities
{
    /// <summary>
    /// SingleTop lets a launch reuse an instance already at the top of the task instead of stacking
    /// a second one.
    /// </summary>
    [Activity(Label = "User", Icon = "@drawable/ic_launcher", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@style/Theme.win_youth", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TrackingSelectionActivity : ApplicationActivity, IBackgroundImageActivity
    {
        Button _goButton, _localEventButton, _profileButton, _trackingWeb;
        ImageView _runButton, _swimButton, _bikeButton, _otherButton;
        Switch _trackingTypeChooser;
        TextView _trackingTypeChooserLabel;
        Spinner _selectActivity;

        RawLocationStore _rawLocationStore;
        /// <summary>
        /// Created only for signed-in users in CreateActivityStore, and stays null otherwise.
        /// </summary>
        ActivityRESTStore _activityRETStore;
        BelsaZa.Adapters.ChooseActivityAdapter _chooseActivityAdapter;
        /// <summary>
        /// Shared by reference with the adapter, so each change must be followed by
        /// NotifyDataSetChanged on the UI thread.
        /// </summary>
        IList<RenriTec.Model.Activity> _activities;

        GuiHelper _guiHelper;
        AuthenticationController _authController;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _guiHelper = new GuiHelper(this);
            _authController = new AuthenticationControllerFactory().CreateAuthenticationController(this);
            // Created before the sign-in check because OnStart and OnStop use it in both branches.
            this._rawLocationStore = new RawLocationStore(this);

            if (_authController.IsSignedIn)
            {
                CreateActivityStore();

                SetContentView(Resource.Layout.TrackingSelection);
                // Runs after SetContentView so the layout's views exist when this activity is
                // passed to the controller.
                BackgroundImageController.Instance.SetBackground(this);

                // Create your application here
                var versionController = new VersionControllerAndroid(this, DatabaseHelper.DbPath);
                versionController.VerifyVersion();

                // The fields must be looked up first, because the session, listener, spinner and
                // font steps all dereference them.
                this.InitializeUIFields();
                this.UpdateUIFromSession();
                this.InitializeListeners();
                this.InitilizeSpinner();
                this.SetFonts();
            }
            else
            {
                this.ShowSignInActivity();
            }
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            // LoadActivityList returns at once when the list already has items, so a restart only
            // retries after an earlier load left it empty.
            this.LoadActivityList();
        }
        protected override void OnStart()
        {
            base.OnStart();

            try
            {
                // PreheatLocation is the callback run once the Google API connection is made.
                // Connection exceptions are swallowed so the screen still works without location.
                _rawLocationStore.ConnectGoogleAPI(PreheatLocation);
            }
            catch(Exception)
            {
                /* The emulator seems to be having problem with this */
            }

        }

        protected override void OnStop()
        {
            base.OnStop();
            // Pairs with the connect in OnStart, so the connection only lives while the activity
            // is visible.
            _rawLocationStore.DisconnectGoogleAPI();
        }



        private void InitilizeSpinner()
        {
            _selectActivity = FindViewById<Spinner>(Resource.Id.spinner1);
            _activities = new List<RenriTec.Model.Activity>();
            _selectActivity.ItemSelected += Spinner_ItemSelected;
            _chooseActivityAdapter = new ChooseActivityAdapter(this, _activities);
            _selectActivity.Adapter = _chooseActivityAdapter;

            this.LoadActivityList();
        }

        private async void LoadActivityList()
        {
            // This guard is why the sync menu clears the list before calling here.
            if (_activities.Any()) return;

            try
            {
                _guiHelper.ShowProgressDialog("Loading activity list");
                var activityList = await _activityRETStore.GetActivityListAsync();
                // On any status other than Completed, the list stays empty, so a later restart or
                // sync tries again.
                if (activityList.Status != ResponseStatus.Completed)
                {
                    _guiHelper.ToastText("Unable to retrieve activity list. Check your connection.", ToastLength.Long);
                    _guiHelper.HideProgressDialog();
                    return;
                }
                // A load that ran meanwhile (sync menu, restart) may have filled the list already.
                _activities.Clear();
                // Each add and notify is run through RunOnUiThread, so the adapter's list only
                // changes on the thread that draws the spinner.
                foreach (var item in activityList.Items)
                {
                    RunOnUiThread(() =>
                    {
                        _activities.Add(item);
                        _chooseActivityAdapter.NotifyDataSetChanged();
                    });
                }

                // Preselects the entry named Running, ignoring case. If none exists, First throws
                // InvalidOperationException, and the general catch below logs it.
                _selectActivity.SetSelection(_activities.IndexOf(_activities.First(w => w.Name.Equals("Running", StringComparison.InvariantCultureIgnoreCase))));
                _guiHelper.HideProgressDialog();
            }
            catch (System.Net.WebException webEx)
            {
                // Network failures are shown to the user as a long toast with the exception
                // message.
                _guiHelper.ToastText(webEx.Message, ToastLength.Long);
                _guiHelper.HideProgressDialog();
            }
            catch (Exception ex)
            {
                // Every other failure is only logged, but the dialog is still hidden so the screen
                // stays usable.
                IntelligentLogger.LogWarn($"Type : {ex.GetType().Name}, message : {ex.Message}");
                _guiHelper.HideProgressDialog();
            }
        }

        private void InitializeUIFields()
        {
            _runButton = FindViewById<ImageView>(Resource.Id.run_button);
            _swimButton = FindViewById<ImageView>(Resource.Id.swim_button);
            _bikeButton = FindViewById<ImageView>(Resource.Id.bike_button);
            _otherButton = FindViewById<ImageView>(Resource.Id.other_button);
            _localEventButton = FindViewById<Button>(Resource.Id.winter_activity_button);
            _goButton = FindViewById<Button>(Resource.Id.go_button);
            _trackingTypeChooser = FindViewById<Switch>(Resource.Id.tracking_type_chooser);
            _profileButton = FindViewById<Button>(Resource.Id.profile_button);
            _trackingTypeChooserLabel = FindViewById<TextView>(Resource.Id.TrackingTypeChooserLabel);
            _trackingWeb = FindViewById<Button>(Resource.Id.trackingWeb);
        }

        public override Boolean OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.LogOnSyncMenu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override Boolean OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menuitemSync)
            {
                // Clearing first defeats the non-empty guard in LoadActivityList and forces a
                // fresh download.
                _activities.Clear();
                this.LoadActivityList();
            }

            return base.OnOptionsItemSelected(item);
        }
        private void InitializeListeners()
        {
            this.InitializeUIFields();
            this._runButton.Click += OnRunButtonClicked;
            this._swimButton.Click += OnSwimButtonClicked;
            this._bikeButton.Click += OnBikeButtonClicked;
            this._otherButton.Click += OnOtherButtonClicked;
            this._trackingTypeChooser.Click += OnTrackingTypeChooserClicked;
            this._goButton.Click += OnGoButtonClick;
            this._localEventButton.Click += OnLocalEventButtonClick;
            this._profileButton.Click += OnProfileButtonClick;
            this._trackingWeb.Click += OnTrackingWebClick;
        }

        private void OnRunButtonClicked(object sender, EventArgs e)
        {
            // All the image buttons do nothing until the list has loaded. Setting the spinner
            // position raises ItemSelected, which updates the session.
            if (!_activities.Any())
                return;
            // IndexOf turns the matched item into its spinner position, for example 2 if Running
            // is the third entry.
            _selectActivity.SetSelection(_activities.IndexOf(_activities.First(w => w.Name.Equals("Running", StringComparison.InvariantCultureIgnoreCase))));
        }

        private void OnSwimButtonClicked(object sender, EventArgs e)
        {
            if (!_activities.Any())
                return;
            _selectActivity.SetSelection(_activities.IndexOf(_activities.First(w => w.Name.Equals("Swimming", StringComparison.InvariantCultureIgnoreCase))));
        }

        private void OnBikeButtonClicked(object sender, EventArgs e)
        {
            if (!_activities.Any())
                return;
            _selectActivity.SetSelection(_activities.IndexOf(_activities.First(w => w.Name.Equals("Cycling", StringComparison.InvariantCultureIgnoreCase))));
        }
        private void OnOtherButtonClicked(object sender, EventArgs e)
        {
            if (!_activities.Any())
                return;
            // Other always selects position 0, whatever that entry is.
            _selectActivity.SetSelection(_activities.IndexOf(_activities.First()));
        }

        private void OnTrackingTypeChooserClicked(object sender, EventArgs e)
        {
            var trackingTypeChooser = sender as Switch;
            // The checked switch maps to Automatic and unchecked maps to Manual in the session.
            if (trackingTypeChooser.Checked)
            {
                SessionHelper.Instance.CurrentTrackingType = TrackingType.Automatic;
            }
            else
            {
                SessionHelper.Instance.CurrentTrackingType = TrackingType.Manual;
            }
        }

        private void OnGoButtonClick(object sender, EventArgs e)
        {
            // Go is ignored until activities have loaded, so no tracking screen opens without a
            // selected activity.
            if (!_activities.Any())
                return;
            // check type of tracking
            if (this._trackingTypeChooser.Checked)
            {
                this.StartActivity(typeof(TrackingDetailsActivity));
            }
            else
            {
                this.StartActivity(typeof(ManualTrackingActivity));
            }
        }
        private void OnLocalEventButtonClick(object sender, EventArgs e)
        {
            this.StartActivity(typeof(BelsaZa.Activities.ChallengeListActivity.ChallengeListActivity));
        }
        private void OnProfileButtonClick(object sender, EventArgs e)
        {
            this.StartActivity(typeof(ProfileActivity));
        }

        private void OnTrackingWebClick(object sender, EventArgs e)
        {
            this.StartActivity(typeof(TrackingWebActivity));
        }

        private void UpdateUIFromSession()
        {
            this.HighlightButtonFromSession();
            this.SetTrackingTypeChooserFromSession();
        }

        /// <summary>
        /// Clears all four images before activating the given one, so exactly one image is shown as
        /// selected.
        /// </summary>
        private void HighlightSelectedButton(ImageView selectedButton)
        {
            this._swimButton.Activated = false;
            this._runButton.Activated = false;
            this._bikeButton.Activated = false;
            this._otherButton.Activated = false;
            selectedButton.Activated = true;
        }

        private void SetTrackingTypeChooserFromSession()
        {
            if (SessionHelper.Instance.CurrentTrackingType == TrackingType.Automatic)
            {
                this._trackingTypeChooser.Checked = true;
            }
            else
            {
                this._trackingTypeChooser.Checked = false;
            }
        }

        private void HighlightButtonFromSession()
        {
            // Only Running, Swimming and Cycling have their own images. Every other activity type
            // highlights the other button.
            switch (SessionHelper.Instance.CurrentActivityType)
            {
                case ActivityType.Running:
                    this.HighlightSelectedButton(this._runButton);
                    break;
                case ActivityType.Swimming:
                    this.HighlightSelectedButton(this._swimButton);
                    break;
                case ActivityType.Cycling:
                    this.HighlightSelectedButton(this._bikeButton);
                    break;
                default:
                    this.HighlightSelectedButton(this._otherButton);
                    break;
            }
        }

        private void SetFonts()
        {
            // Buttons get size 25 and the switch label gets size 18, all in the same asset font.
            var font = Typeface.CreateFromAsset(this.Assets, "fonts/Arial.ttf");
            this._goButton.TextSize = 25.0f;
            this._goButton.Typeface = font;
            this._localEventButton.Typeface = font;
            this._localEventButton.TextSize = 25.0f;
            this._profileButton.Typeface = font;
            this._profileButton.TextSize = 25.0f;
            this._trackingTypeChooserLabel.Typeface = font;
            this._trackingTypeChooserLabel.TextSize = 18.0f;
            this._trackingWeb.Typeface = font;
            this._trackingWeb.TextSize = 25.0f;
        }

        private void PreheatLocation()
        {
            //Check for permission...
            Dexter.WithActivity(this)
                      .WithPermissions(
                          Android.Manifest.Permission.AccessFineLocation,
                          Android.Manifest.Permission.ReadExternalStorage,
                          Android.Manifest.Permission.ForegroundService)
                      .WithListener(new CompositeMultiplePermissionsListener(new MultiplePermissionsListener(this)))
                      .WithErrorListener(new ErrorListener())
                      .OnSameThread()
                      .Check();

            try
            {
                // Asks for a single first fix so later tracking starts with a location already
                // available. Failures are ignored here as they are in OnStart.
                _rawLocationStore.StartListeningForFirstLocation(PreheatingSuccessfull);
            }
            catch (Exception)
            {
                /* The emulator seems to be having problem with this */
            }
        }

        private void PreheatingSuccessfull(ActivityRecord location)
        {
            // The first fix is only logged and is not stored by this activity.
            IntelligentLogger.LogInfo("Preheating successful. Got a first location {0}", location);
        }

        private void CreateActivityStore()
        {
            _activityRETStore = new ActivityRESTStore();
            // Subscribed before any request, so errors from the first list load already reach the
            // GUI helper.
            _activityRETStore.OnNetworkingError += _guiHelper.NetworkingErrorHandler;
            _authController.HandleAuthenticationFor(_activityRETStore);
        }

        void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // e.Position indexes _activities directly, which works because the adapter is backed
            // by this same list.
            var activitySelected = _activities[e.Position];
            // Invisible rather than Gone keeps the layout space, so the screen does not shift
            // between trackable and non-trackable activities.
            _trackingTypeChooser.Visibility = activitySelected.IsTrackable ? ViewStates.Visible : ViewStates.Invisible;
            _trackingTypeChooserLabel.Visibility = activitySelected.IsTrackable ? ViewStates.Visible : ViewStates.Invisible;
            // Matches the activity name against ThriceActivities, ignoring case. When nothing
            // matches, FirstOrDefault returns a default pair whose Key is null, so the next line
            // falls back to ActivityType.Other.
            var thriceActivity = RenriTec.StaticConfiguration.ThriceActivities.FirstOrDefault(w => w.Key.Equals(activitySelected.Name, StringComparison.InvariantCultureIgnoreCase));
            SessionHelper.Instance.CurrentActivityType = thriceActivity.Key == null ? ActivityType.Other : thriceActivity.Value;
            SessionHelper.Instance.CurrentIsMandatoryMileage = activitySelected.IsMandatoryMileage;
            SessionHelper.Instance.CurrentIsMandatoryTime = activitySelected.IsMandatoryTime;
            SessionHelper.Instance.CurrentIsTrackable = activitySelected.IsTrackable;
            SessionHelper.Instance.CurrentActivityID = activitySelected.ActivityId;
            SessionHelper.Instance.CurrentActivityName = activitySelected.Name;
            // Each new selection resets to manual tracking. Setting Checked in code does not raise
            // Click, so the session type is also set explicitly on the next line.
            _trackingTypeChooser.Checked = false;
            SessionHelper.Instance.CurrentTrackingType = TrackingType.Manual;
            // Re-reads the session type just written, so the matching image is highlighted even
            // when the user picked the entry from the spinner.
            HighlightButtonFromSession();
        }

        public ImageView GetBackgroundImageView()
        {
            // The view with id trackingTypeChooserLayout is what the background controller
            // receives as this screen's background image.
            return FindViewById<ImageView>(Resource.Id.trackingTypeChooserLayout);
        }
    }
}
