/*
 * Creates an authentication controller for an activity and ties its not-signed-in event to a
 * switch to the sign-in screen.
 */
using RenriTec.Controllers;
using Android.App;
using Android.Content;
using RenriTec.ServerInterface;
using BelsaZa.Activities;

namespace BelsaZa {
    public class AuthenticationControllerFactory {
        public AuthenticationController CreateAuthenticationController(Activity context) {
            var authController = new AuthenticationController(DatabaseHelper.DbPath, OAuthFactory.BuildAuthenticator());
            var task = authController.Initialize();
            // Blocks the calling thread until initialization finishes, so the returned controller
            // is always initialized.
            task.Wait();
            // The handler holds on to the given activity, and that activity is finished when
            // sign-in is required.
            authController.NotSignedIn += () => ShowSignInActivity(context);
            return authController;
        }

        private void ShowSignInActivity(Activity context) {
            var loginIntent = new Intent(context, typeof(SignInActivity));
            // ClearTop clears any activities above an existing sign-in screen before it is shown.
            loginIntent.AddFlags(ActivityFlags.ClearTop);
            context.StartActivity(loginIntent);
            context.Finish();
        }
    }
}
