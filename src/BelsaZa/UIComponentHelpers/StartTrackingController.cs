/*
 * Starts a challenge attempt for a view. InitiateChallengeAttempt first requires geolocation to be
 * enabled. A challenge outside its start time range gets a Yes/No dialog. StartChallenge shows a
 * progress dialog and asks AttemptController to start the attempt with the session's current
 * activity type and ID. HandleChallengeStarted has an event-handler signature. When invoked, it
 * connects the view's events and then, on the UI thread, hides the progress dialog and runs the
 * view's start action. The challenge is kept in a field because the dialog path starts it later.
 */
using System;
using Android.App;
using Activity = Android.App.Activity;
using Android.Content;
using Android.Runtime;
using RenriTec;
using RenriTec.Controllers;
using RenriTec.Model;
using RenriTec.ServerInterface;
using static Android.App.ActivityManager;

namespace BelsaZa.UIComponentHelpers
{
    public class StartTrackingController
    {
        private AttemptController attemptController;
        private GuiHelper guiHelper;
        private Action startActionOnViewController;
        private Action connectEventsOnViewController;
        private Challenge challengeToInit;
        private Activity activity;

        public StartTrackingController(AttemptController attemptController, GuiHelper guiHelper,
            Action startActionOnViewController, Action connectEventsOnViewController, Activity activity)
        {
            this.startActionOnViewController = startActionOnViewController;
            this.connectEventsOnViewController = connectEventsOnViewController;
            this.attemptController = attemptController;
            this.guiHelper = guiHelper;
            this.activity = activity;
        }

        public void InitiateChallengeAttempt(Challenge challengeToInitialize)
        {
            // The challenge is stored because StartChallenge may run later, from the dialog's Yes
            // button, and reads it from this field.
            this.challengeToInit = challengeToInitialize;
            var rawLocationStore = new RawLocationStore(activity);
            // With geolocation disabled, only a message is shown and no attempt starts.
            if (rawLocationStore.IsGeolocationEnabled)
            {
                // A null challenge skips the time-range check and is passed on to StartAttempt as
                // null.
                if (challengeToInitialize != null)
                {
                    if (challengeToInitialize.IsOutOfChallengeStartTimeRange())
                    {
                        AskUserForDecisionOutOfTimeRange();
                    }
                    else
                    {
                        StartChallenge();
                    }
                }
                else
                {
                    StartChallenge();
                }
            }
            else
            {
                guiHelper.ShowLocationServiceDisabledMessage(activity);
            }
        }

        public void HandleChallengeStarted(object sender, EventArgs e)
        {
            // This runs on the calling thread, before the UI-thread work below is queued.
            connectEventsOnViewController();
            activity.RunOnUiThread(() =>
            {
                guiHelper.HideProgressDialog();
                IntelligentLogger.LogDebug("HideProgressDialog");
                startActionOnViewController();
            });
        }

        private void StartChallenge()
        {
            guiHelper.ShowProgressDialog("participate..");
            // The session's activity type and ID are read when this runs. On the dialog path, that
            // is the moment Yes is pressed.
            attemptController.StartAttempt(challengeToInit, SessionHelper.Instance.CurrentActivityType, SessionHelper.Instance.CurrentActivityID);
        }

        private void AskUserForDecisionOutOfTimeRange()
        {
            var builder = new AlertDialog.Builder(activity);
            builder.SetTitle("Warning");
            builder.SetMessage(guiHelper.GetStringResource(Resource.String.ChallengeOutOfTimeRangeMessage));
            builder.SetPositiveButton("Yes", (sender, e) =>
            {
                StartChallenge();
            });

            // Choosing No starts nothing and shows no progress dialog.
            builder.SetNegativeButton("No", (sender, e) => { });
            builder.Create().Show();
        }
    }
}
