/*
 * Shows the signed-in user's kilometre count and image next to those of their godfather. OnCreate
 * inflates the layout, builds a GUI helper, then a UserController whose user store reports
 * networking errors through that helper. It fills the user's side from JSON passed in the
 * launching Intent. It then asks the controller for the godfather, with a progress dialog open
 * until the GodfatherLoaded callback closes it. OnDestroy removes the error handler that OnCreate
 * attached.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Locations;
using Android.Media;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using SQLite;
using BelsaZa.Activities;
using BelsaZa.Library;
using RenriTec;
using RenriTec.Controllers;
using RenriTec.Enums;
using RenriTec.Model;
using RenriTec.ServerInterface;
using ModelToGuiMappingHelper = BelsaZa.ModelToGuiMappingHelper;

namespace BelsaZa.Activities
{
    /// <summary>Provides a view for a godfather.</summary>
    [Activity(Label = "Godfather", Icon = "@drawable/ic_launcher", LaunchMode = LaunchMode.SingleTop, Theme = "@style/Theme.win_youth", ScreenOrientation = ScreenOrientation.Portrait)]
    public class GodfatherActivity : Android.App.Activity
    {
        /// <summary>
        /// Holds the progress dialog and the networking error handler that the user store reports
        /// to.
        /// </summary>
        GuiHelper guiHelper;
        UserController userController;

        /// <summary>Initializes the Godfather view.</summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Godfather);
            // Must be created before InitializeUserController, which subscribes this helper's
            // NetworkingErrorHandler to the user store.
            guiHelper = new GuiHelper(this);
            InitializeUserController();
            // Runs after SetContentView because it looks up the user's views in the inflated
            // layout.
            InitializeLoggedInUser(GetUserFromIntent());
            LoadGodfather();
        }

        /// <summary>Detaches the networking error handler of this view.</summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The controller is null if OnCreate stopped before InitializeUserController ran, so
            // the unsubscribe is skipped.
            if (userController != null)
            {
                // Removes the handler so the store no longer holds a reference into this
                // activity's helper after it is destroyed.
                userController.UserStore.OnNetworkingError -= guiHelper.NetworkingErrorHandler;
            }
        }

        /// <summary>Gets a user from the Intent extra "userJson".</summary>
        /// <returns>A single User.</returns>
        private User GetUserFromIntent()
        {
            // The key is ProfileActivity's constant, so ProfileActivity and this activity must
            // agree on it for the user to arrive.
            var userJson = Intent.GetStringExtra(ProfileActivity.USER_INTENT_KEY);
            var deserializer = new Deserializer();
            // The result can be null, and InitializeLoggedInUser treats null as nothing to show.
            var user = deserializer.Deserialize<User>(userJson);
            return user;
        }

        /// <summary>Creates a new UserController.</summary>
        private void InitializeUserController()
        {
            var factory = new AuthenticationControllerFactory();
            var authController = factory.CreateAuthenticationController(this);
            // The controller works against the shared local database path and uses the auth
            // controller for its server calls.
            userController = new UserController(DatabaseHelper.DbPath, authController);
            userController.UserStore.OnNetworkingError += guiHelper.NetworkingErrorHandler;
        }

        /// <summary>Loads the Godfather of a logged in user.</summary>
        private void LoadGodfather()
        {
            // GodfatherLoaded runs as the callback and hides the dialog that the next line opens.
            userController.LoadGodfather(GodfatherLoaded);
            guiHelper.ShowProgressDialog("Load godfather");
        }

        /// <summary>Initializes the users information.</summary>
        /// <param name="user">A single logged in user.</param>
        private void InitializeLoggedInUser(User user)
        {
            // With a null user, the user's kilometre label and image stay as laid out.
            if (user != null)
            {
                var userKilometer = FindViewById<TextView>(Resource.Id.userKilometer);
                var userImageView = FindViewById<ImageView>(Resource.Id.userImage);

                // A counter of 120, for example, shows as "120 km".
                RunOnUiThread(() => userKilometer.Text = user.GodfatherKilometerCounter + " km");

                // Without an image URL, only a warning is logged and the image view keeps its
                // layout content.
                if (user.ImageUrl != null)
                {
                    IntelligentLogger.LogDebug("Start loading User image");
                    SmartImageLoader.DisplayImage(user.ImageUrl, userImageView);
                }
                else
                {
                    IntelligentLogger.LogWarn("No thumbnail URL found!");
                }
            }
        }

        /// <summary>Initializes the Godfathers information.</summary>
        /// <param name="godfather">A single godfather.</param>
        private void GodfatherLoaded(User godfather)
        {
            // The view lookups run on the callback's thread, and only the dialog and text updates
            // are posted to the UI thread.
            var godfatherKilometer = FindViewById<TextView>(Resource.Id.godfatherKilometer);
            var godfatherImageView = FindViewById<ImageView>(Resource.Id.godfatherImage);

            RunOnUiThread(() =>
            {
                guiHelper.HideProgressDialog();
                // The godfather's counter is formatted the same way as the user's.
                godfatherKilometer.Text = godfather.GodfatherKilometerCounter + " km";
            });

            if (godfather.ImageUrl != null)
            {
                IntelligentLogger.LogDebug("Start loading Godfather image");
                SmartImageLoader.DisplayImage(godfather.ImageUrl, godfatherImageView);
            }
            else
            {
                IntelligentLogger.LogWarn("No thumbnail URL found!");
            }
        }

        /// <summary>Sets the correct fonts for the whole view.</summary>
        private void SetFonts()
        {
            // Every listed text view gets the light font except the adoption label, which is set
            // bold.
            var Titel = FindViewById<TextView>(Resource.Id.titel);
            var HelpInformaion = FindViewById<TextView>(Resource.Id.helpInformaion);
            var userKilometer = FindViewById<TextView>(Resource.Id.userKilometer);
            var godfatherKilometer = FindViewById<TextView>(Resource.Id.godfatherKilometer);
            var adoption = FindViewById<TextView>(Resource.Id.adoption);
            var contact = FindViewById<TextView>(Resource.Id.capitalContact);

            ModelToGuiMappingHelper.SetFontLight(this.Assets, Titel);
            ModelToGuiMappingHelper.SetFontLight(this.Assets, HelpInformaion);
            ModelToGuiMappingHelper.SetFontLight(this.Assets, userKilometer);
            ModelToGuiMappingHelper.SetFontLight(this.Assets, godfatherKilometer);
            ModelToGuiMappingHelper.SetFontBold(this.Assets, adoption);
            ModelToGuiMappingHelper.SetFontLight(this.Assets, contact);
        }
    }
}
