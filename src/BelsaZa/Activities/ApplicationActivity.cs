/*
 * Base activity for screens that share one authentication controller.
 * CreateAuthenticationController stores a new controller in authController and, when asked,
 * subscribes NotSignedIn so a signed-out user is sent to SignInActivity; OnDestroy removes that
 * subscription again. ShowRequestPermissionRationale shows a dialog whose OK button resumes a
 * pending Dexter permission request.
 */
using System;
using RenriTec.Controllers;
using RenriTec.ServerInterface;
using Android.App;
using BelsaZa.Listeners;
using Android.Content;
using Android.Support.V7.App;

namespace BelsaZa.Activities
{
    public class ApplicationActivity : Activity
    {
        protected AuthenticationController authController;

        protected void CheckPermissions()
        {

        }

        /// <summary>
        /// Each call overwrites authController, so OnDestroy only detaches from the controller
        /// created last.
        /// </summary>
        protected AuthenticationController CreateAuthenticationController(string dbPath, bool registerAuthenticationCallback)
        {
            authController = new AuthenticationController(dbPath, OAuthFactory.BuildAuthenticator());
            
            if (registerAuthenticationCallback)
            {
                authController.NotSignedIn += this.ShowSignInActivity;
            }
                
            return authController;
        }

        public void ShowRequestPermissionRationale(Com.Karumi.Dexter.IPermissionToken token)
        {
            
            new Android.Support.V7.App.AlertDialog.Builder(this).SetTitle("Permission")
                                         .SetMessage("Permission needed, please allow it.")
                                         .SetPositiveButton(Android.Resource.String.Ok, (sender, e) => {
                                             token.ContinuePermissionRequest();
                                         })
                                         .SetOnDismissListener(new DismissListener(token))
                                         .Show();
        }


        protected void ShowSignInActivity()
        {
            var signInActiv = new Intent(this, typeof(Activities.SignInActivity));
            // ClearTop drops activities above an existing SignInActivity in the task, and Finish
            // removes this screen, so Back does not return to it.
            signInActiv.AddFlags(ActivityFlags.ClearTop);
            this.StartActivity(signInActiv);
            Finish();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (authController != null)
            {
                // Removing a handler that was never added, as when the callback flag was false,
                // has no effect.
                authController.NotSignedIn -= this.ShowSignInActivity;
            }
            
        }

    }
}
