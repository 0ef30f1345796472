/*
 * Runs the user flow for stopping tracking. InitiateTrackingStop stores an action and asks for
 * confirmation; Yes shows a progress dialog and asks the attempt controller to stop.
 * HandleTrackingStopped, which must be attached to the stop event, hides the progress dialog and
 * runs the stored action. It then shows a notice if synchronizing failed.
 */
using Android.App;
using Android.Content;
using RenriTec.Controllers;

namespace BelsaZa
{
    public class StopTrackingController
    {
        private const string BUTTON_CANCEL = "Cancel";
        private const string BUTTON_OK = "OK";

        private AttemptController attemptController;
        private GuiHelper guiHelper;
        private System.Action actionAfterStop;
        private Activity activity;

        public StopTrackingController(AttemptController attemptController, GuiHelper guiHelper, Activity activity)
        {
            this.guiHelper = guiHelper;
            this.attemptController = attemptController;
            this.activity = activity;
        }


        public void HandleTrackingStopped(object sender, ChallengeStoppedEventArgs e)
        {
            // The stop event may arrive off the UI thread, and Android dialogs must be handled on
            // the UI thread.
            activity.RunOnUiThread(() =>
            {
                guiHelper.HideProgressDialog();
                // The stored action runs before any unsynchronized-records notice is shown; if no
                // stop was started here, it may be null and is skipped.
                this.actionAfterStop?.Invoke();

                if (!e.SynchronizingWorked)
                {
                    InformAboutUnsynchronizedRecords();
                }
            });
        }

        public void InitiateTrackingStop(System.Action actionAfterStop)
        {
            // Each call replaces the action from the previous call, even if the user answers No.
            this.actionAfterStop = actionAfterStop;

            var alert = new AlertDialog.Builder(activity);
            alert.SetTitle("Information");
            alert.SetMessage(guiHelper.GetStringResource(Resource.String.askStopTrackingQuestion));
            alert.SetPositiveButton("Yes", (sender, args) =>
            {
                guiHelper.ShowProgressDialog("stopping event");
                // The dialog started here is closed only when HandleTrackingStopped runs.
                attemptController.StopAttempt();
            });

            alert.SetNegativeButton("No", (sender, args) =>
            {
                // User pressed No, nothing to do
            });

            alert.Create().Show();
        }

        public void InformAboutUnsynchronizedRecords()
        {
            var alert = new AlertDialog.Builder(activity);
            alert.SetTitle("Information");
            alert.SetMessage(guiHelper.GetStringResource(Resource.String.locationNotSynchronizedMessage));

            alert.SetPositiveButton("Ok", (sender, args) =>
            {
            });

            alert.Create().Show();
        }
    }
}
