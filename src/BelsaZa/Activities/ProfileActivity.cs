/*
 * Shows the signed-in user's profile: name, total kilometres, hours of mandatory activity time, a
 * rounded profile picture, a brand or country image and a list of activities. OnCreate builds a
 * UserController on an authentication controller from the factory. OnStart asks it to load the
 * current user with UserLoaded as the callback; if no load starts, it shows a toast and tries once
 * more after five seconds. UserLoaded fills the views on the UI thread, and the menu item repeats
 * the same load. The godfather button passes the current user as JSON to GodfatherActivity.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Database;
using RenriTec.Controllers;
using RenriTec.Model;
using System.Timers;

using BelsaZa.Library;
using Android.Support.V7.Widget;
using System.Linq;
using RenriTec;
using static Android.Support.V7.Widget.RecyclerView;
using Android.Graphics;
using Android.Content;
using RenriTec.ServerInterface;

namespace BelsaZa.Activities
{
    [Activity(Label = "User", Icon = "@drawable/ic_launcher", LaunchMode = Android.Content.PM.LaunchMode.SingleInstance, Theme = "@style/Theme.win_youth", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ProfileActivity : ApplicationActivity, IBackgroundImageActivity
    {
        /// <summary>
        /// Intent extra key under which ClickedGodfatherButton passes the serialized current user.
        /// </summary>
        public const string USER_INTENT_KEY = "userJson";
        ImageView brandCountryImage;
        ImageView userImage;
        TextView userNameText, totalKmLabel, _userDuration;

        RecyclerView _activities;
        RecyclerView.LayoutManager _layoutManager;
        RecyclerView.Adapter _adapter;

        /// <summary>
        /// Assigned only inside UserLoaded; LoadBrandCountryImage reads it afterwards.
        /// </summary>
        User user;
        UserController userController;

        GuiHelper guiHelper;

        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(BelsaZa.Resource.Menu.ProfileActivity, menu);
            return base.OnCreateOptionsMenu(menu);
        }
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            if (item.ItemId == Resource.Id.profile_update_activities)
            {
                // LoadUserInfosByCurrentUser reports whether a load started; the progress dialog
                // is shown only then, and UserLoaded hides it. Unlike OnStart, a false result
                // brings no delayed retry.
                bool isStarting = userController.LoadUserInfosByCurrentUser(UserLoaded);
                if (isStarting)
                {
                    guiHelper.ShowProgressDialog("update user statistics");
                }
            }

            return base.OnOptionsItemSelected(item);
        }

        #region Lifecycle Methods


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            AuthenticationController authenticationController = new AuthenticationControllerFactory().CreateAuthenticationController(this);

            SetContentView(Resource.Layout.Profile);

            BackgroundImageController.Instance.SetBackground(this);

            guiHelper = new GuiHelper(this);

            userController = new UserController(DatabaseHelper.DbPath, authenticationController);
            // Unsubscribed in OnDestroy, which relies on guiHelper having been set above.
            userController.UserStore.OnNetworkingError += guiHelper.NetworkingErrorHandler;

            // Views must be looked up before SetFonts and before any UserLoaded callback writes to
            // them.
            InitializeUIFields();

            SetFonts();
        }


        protected override void OnStart()
        {
            base.OnStart();
            // OnStart runs each time the screen becomes visible again, so the statistics are
            // reloaded on every return.
            bool isStarting = userController.LoadUserInfosByCurrentUser(UserLoaded);
            if (isStarting)
            {
                guiHelper.ShowProgressDialog("update user statistics");
            }
            else
            {
                // No load started: the user sees a toast and a second attempt is made after a
                // delay.
                LoadUserDelayed();
            }
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (userController != null)
            {
                userController.UserStore.OnNetworkingError -= guiHelper.NetworkingErrorHandler;
            }
        }

        private async void LoadUserDelayed()
        {
            guiHelper.ToastText("System is currently migrating to new version", ToastLength.Long);
            // 5000 ms. The second load's return value is ignored, so no progress dialog is shown
            // for it.
            await System.Threading.Tasks.Task.Delay(5000);
            userController.LoadUserInfosByCurrentUser(UserLoaded);
        }

        #endregion

        #region UI

        private void InitializeUIFields()
        {
            brandCountryImage = FindViewById<ImageView>(Resource.Id.brandcountry);
            userImage = FindViewById<ImageView>(Resource.Id.user_image);
            userNameText = FindViewById<TextView>(Resource.Id.user_name);
            totalKmLabel = FindViewById<TextView>(Resource.Id.total_km);
            _userDuration = FindViewById<TextView>(Resource.Id.user_duration);
            FindViewById<Button>(Resource.Id.godfather_button).Click += ClickedGodfatherButton;

            _activities = FindViewById<RecyclerView>(Resource.Id.activityList);
            _layoutManager = new LinearLayoutManager(this);
            _activities.SetLayoutManager(_layoutManager);
        }



        /// <summary>
        /// The loader may call back on another thread, so all view updates run inside
        /// RunOnUiThread.
        /// </summary>
        void UserLoaded(RenriTec.Model.User userLoaded)
        {
            RunOnUiThread(() =>
            {
                user = userLoaded;
                guiHelper.HideProgressDialog();
                userNameText.Text = user.Prename + " " + user.Name;
                totalKmLabel.Text = user.TotalKilometerCounter.ToString() + " km";

                // Only activities flagged IsMandatoryTime count, and Duration is treated as
                // seconds: 5400 plus 1800 gives 7200 s, a 2-hour TimeSpan, shown as "2.00 h" since
                // the F format defaults to two decimals.
                var totalUserDuration = user.Activities.Where(w => w.IsMandatoryTime).Sum(s => s.Duration);
                TimeSpan userDurationSpan = TimeSpan.FromSeconds(totalUserDuration);
                _userDuration.Text = string.Format("{0:F} h", userDurationSpan.TotalHours);
                if (user.ImageUrl != null)
                {
                    IntelligentLogger.LogDebug("Start loading UserImage");
                    // GenerateAndSetRoundProfileImage is passed as the callback, so the loaded
                    // bitmap is rounded before it is displayed.
                    SmartImageLoader.DisplayImage(user.ImageUrl, userImage, GenerateAndSetRoundProfileImage);
                }
                else
                {
                    IntelligentLogger.LogWarn("No thumbnail URL found!");
                }
                List<string> triListActivity = new List<string>();
                triListActivity.Add("Cycling");
                triListActivity.Add("Running");
                triListActivity.Add("Swimming");
                // Cycling, Running and Swimming entries stay as separate rows; all other types are
                // summed into one "Other" row marked mandatory. Example: Cycling 3600, Yoga 600
                // and Climbing 1200 give the Cycling row plus Other with 1800. The Other row is
                // added even when that sum is 0.
                var aggregatedActivityList = user.Activities.Where(w => triListActivity.Contains(w.ActivityType)).ToList();
                var totalSecondsLeft = user.Activities.Where(w => !triListActivity.Contains(w.ActivityType)).Sum(s => s.Duration);
                aggregatedActivityList.Add(new UserActivity { ActivityType = "Other", Duration = totalSecondsLeft, IsMandatoryTime = true });

                if (user != null)
                {
                    _adapter = new ActivityAdapter(aggregatedActivityList);
                }
                else
                {
                    _adapter = new ActivityAdapter(new List<UserActivity>());
                }
                _activities.SetAdapter(_adapter);

                // Runs last and reads user.Brand to decide which image to show.
                LoadBrandCountryImage();

            });
        }



        void LoadBrandCountryImage()
        {
            // BigBrand users get the brand image, all others the country image.
            if (user.Brand.BigBrand)
            {
                LoadBrandCountryImage(user.BrandImageUrl);
            }
            else
            {
                LoadBrandCountryImage(user.CountryImageUrl);
            }
        }

        void LoadBrandCountryImage(String imageUrl)
        {
            if (imageUrl != null)
            {
                SmartImageLoader.DisplayImage(imageUrl, brandCountryImage);
            }
            else
            {
                IntelligentLogger.LogDebug("Could not load image with URL  " + imageUrl);
            }
        }

        void GenerateAndSetRoundProfileImage(String url, Android.Views.View view, Bitmap image)
        {
            // The view is the one passed to DisplayImage, here userImage.
            var imageView = (ImageView)view;
            imageView.SetImageBitmap(GuiHelper.GetRoundedCornerBitmap(image));
        }

        void SetFonts()
        {
            ModelToGuiMappingHelper.SetHeaderFont(Assets, userNameText);
            ModelToGuiMappingHelper.SetFontLight(Assets, totalKmLabel);
            ModelToGuiMappingHelper.SetFontLight(Assets, _userDuration);
        }

        void ClickedGodfatherButton(object sender, EventArgs e)
        {
            Serializer serializer = new Serializer();
            // Serializes userController.CurrentUser, not the user field filled by UserLoaded.
            string userJson = serializer.Serialize(userController.CurrentUser);
            var godfatherScreen = new Intent(this, typeof(GodfatherActivity));
            godfatherScreen.PutExtra(USER_INTENT_KEY, userJson);
            this.StartActivity(godfatherScreen);
        }


        #endregion

        public ImageView GetBackgroundImageView()
        {
            return FindViewById<ImageView>(Resource.Id.profile_screen_background_image);
        }
    }
}
