/*
 * Sign-in screen that logs the user in through OAuth2 and then opens TrackingSelectionActivity.
 * OnCreate first asks Dexter for location, storage and foreground-service permissions. It then
 * builds an authentication controller without the NotSignedIn redirect, plus two authenticators,
 * one for login and one for sign-up, which share the same Completed and Error handlers. A button
 * click opens the matching authenticator's UI. On a successful result the account goes to
 * authController.SignIn, and the screen waits for it before navigating. OnDestroy detaches the
 * handlers again.
 */
using System;
using Android.App;
using Android.Widget;
using Android.Content;
using Android.OS;
using RenriTec.Controllers;
using RenriTec.ServerInterface;
using System.Threading.Tasks;

using Android.Graphics.Drawables;

using Android.Database;
using Xamarin.Auth;
using BelsaZa.Library;
using Android;
using Android.Content.PM;
using Com.Karumi.Dexter;
using Com.Karumi.Dexter.Listener.Multi;
using BelsaZa.Listeners;
using Com.Karumi.Dexter.Listener;

using Android.Support.V7.App;
using Newtonsoft.Json;

using Android.Graphics;
using Android.Provider;

namespace BelsaZa.Activities
{
    [Activity(Label = "Sign In", WindowSoftInputMode = Android.Views.SoftInput.AdjustResize, Icon = "@drawable/ic_launcher", Theme = "@style/Theme.win_youth", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SignInActivity : ApplicationActivity, IBackgroundImageActivity
    {

        GuiHelper guiHelper;
        OAuth2Authenticator loginAuthenticator;
        OAuth2Authenticator signUpAuthenticator;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The check runs before base.OnCreate; results go to MultiplePermissionsListener,
            // errors go to ErrorListener, and OnSameThread has Dexter call the listener on the
            // calling thread.
            Dexter.WithActivity(this)
                .WithPermissions(                                      
                   Manifest.Permission.AccessFineLocation,
                   Manifest.Permission.ReadExternalStorage,
                   Manifest.Permission.ForegroundService)
                .WithListener(new CompositeMultiplePermissionsListener(new MultiplePermissionsListener(this)))
                .WithErrorListener(new ErrorListener())
                .OnSameThread()
                .Check();
            

            Typeface arialFont = Typeface.CreateFromAsset(Assets, "fonts/Arial.ttf");
            Typeface arialBlackFont = Typeface.CreateFromAsset(Assets, "fonts/arialbd.ttf");

            base.OnCreate(savedInstanceState);

            guiHelper = new GuiHelper(this);

            #region SetGui

            SetContentView(Resource.Layout.Login);
            Button btSignIn = FindViewById<Button>(Resource.Id.login_btn);

            Button registerButton = FindViewById<Button>(Resource.Id.register_btn);

            BackgroundImageController.Instance.SetBackground(this);

            #endregion


            #region ConnectEvents
            // false keeps NotSignedIn from calling ShowSignInActivity, which would reopen this
            // same screen.
            authController = CreateAuthenticationController(DatabaseHelper.DbPath, false);

            // These authenticators are separate from the one CreateAuthenticationController passes
            // into authController.
            loginAuthenticator = OAuthFactory.BuildAuthenticator();
            signUpAuthenticator = OAuthFactory.BuildSignUpAuthenticator();

            // Removed again in OnDestroy.
            authController.OnNetworkingException += guiHelper.NetworkingErrorHandler;
            
            // Each click removes the handlers before adding them, so repeated clicks keep a
            // single subscription and Completed runs once.
            registerButton.Click += (object sender, EventArgs e) =>
            {
                //attach event
                signUpAuthenticator.Completed -= LoginAuthenticator_Completed;
                signUpAuthenticator.Error -= LoginAuthenticator_Error;
                signUpAuthenticator.Completed += LoginAuthenticator_Completed;
                signUpAuthenticator.Error += LoginAuthenticator_Error;
                //get login view
                var ui = signUpAuthenticator.GetUI(this);
                //start login view
                StartActivity(ui);
            };
            
            // Same pattern as the register button: handlers are removed before being added, so
            // they run once per result.
            btSignIn.Click += (object sender, EventArgs e) =>
            {
                //attach event
                loginAuthenticator.Completed -= LoginAuthenticator_Completed;
                loginAuthenticator.Error -= LoginAuthenticator_Error;
                loginAuthenticator.Completed += LoginAuthenticator_Completed;
                loginAuthenticator.Error += LoginAuthenticator_Error;
                //get login view
                var ui = loginAuthenticator.GetUI(this);
                //start login view
                StartActivity(ui);
            };
            // The version check runs after the click handlers are in place.
            VersionControllerAndroid vc = new VersionControllerAndroid(this, DatabaseHelper.DbPath);
            //check for force to update version
            vc.VerifyVersion();

            #endregion

        }
        

        /// <summary>
        /// Shared by both authenticators; reports the failure through ShowLoginFailure, which also
        /// hides any progress dialog.
        /// </summary>
        private void LoginAuthenticator_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            System.Console.WriteLine("Error Signing in");
            ShowLoginFailure();
        }

        private void LoginAuthenticator_Completed(object sender, AuthenticatorCompletedEventArgs e)
        {
          // When IsAuthenticated is false, for example after the user cancels, nothing is shown
          // and the screen stays as it is.
          if (e.IsAuthenticated)
            {

                try
                {
                    // The dialog is posted to the UI thread because this handler may be raised
                    // from another thread.
                    RunOnUiThread(() =>
                    {
                        guiHelper.ShowProgressDialog("Signing in");
                    });
                    Task signIn = authController.SignIn(e.Account);
                    // Wait blocks until SignIn finishes; a failed task rethrows here as an
                    // AggregateException, which the catch turns into ShowLoginFailure.
                    signIn.Wait();
                    // Reached only when SignIn completed without an exception.
                    Authenticated();
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    ShowLoginFailure();
                }
                
            }

            
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removing a handler that was not added has no effect.
            authController.AuthenticationFailed-= ShowWrongCredentialsMessage;
            authController.AuthenticationSuccessful -= this.ShowTrackingSelectionActivity;
            authController.OnNetworkingException -= guiHelper.NetworkingErrorHandler;

            // Both authenticators carry the same two handlers, so each is detached from both.
            loginAuthenticator.Completed -= LoginAuthenticator_Completed;
            loginAuthenticator.Error -= LoginAuthenticator_Error;

            signUpAuthenticator.Completed -= LoginAuthenticator_Completed;
            signUpAuthenticator.Error -= LoginAuthenticator_Error;

        }


        private void Authenticated()
        {
            // Navigation touches views and starts an activity, so it is posted to the UI thread.
            RunOnUiThread(this.ShowTrackingSelectionActivity);
        }

        private void ShowTrackingSelectionActivity()
        {
            guiHelper.HideProgressDialog();
            var trackingSelectionActiv = new Intent(this, typeof(Activities.TrackingSelectionActivity));
            // Finish removes this screen, so Back from TrackingSelectionActivity does not return
            // to sign-in.
            trackingSelectionActiv.AddFlags(ActivityFlags.ClearTop);
            this.StartActivity(trackingSelectionActiv);
            Finish();
        }

        private void ShowLoginFailure()
        {
            RunOnUiThread(() => {
                guiHelper.HideProgressDialog();
                guiHelper.ToastText("Failed to Sign In");
            });
        }

        private void ShowWrongCredentialsMessage()
        {
            RunOnUiThread(()=>{
                guiHelper.HideProgressDialog();
                guiHelper.ToastText("Wrong email/password combination");
            });
        }

        public ImageView GetBackgroundImageView()
        {
            return FindViewById<ImageView>(Resource.Id.login_backgroundImage);
        }

    }

}
