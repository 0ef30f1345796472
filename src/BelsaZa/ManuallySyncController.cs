/*
 * Drives a user-started upload of stored activity records. StartSync first shows an information
 * dialog; its Ok button subscribes to the tracking service's completion and error events, shows a
 * progress dialog and asks the service to synchronize. Whichever event arrives hides the dialog
 * and unsubscribes again. On success the menu buttons are refreshed, but only once nothing remains
 * unsynchronized.
 */
using Android.App;
using Android.Content;
using System;
using RenriTec;
using RenriTec.Tracking;

namespace BelsaZa
{
    public class ManuallySyncController
    {
		private Activity context;
		private GuiHelper guiHelper;
        private Action refeshMenuButtons;
		private TrackingService trackingService;

        public ManuallySyncController(TrackingService trackingService, Activity context, GuiHelper guiHelper, Action refreshMenuButtons)
		{
            this.trackingService = trackingService;
			this.context = context;
			this.guiHelper = guiHelper;
			this.refeshMenuButtons = refreshMenuButtons;
		}

		public bool AreThereUnsynchronizedRecords
		{
			get
			{
				// Manual sync is offered only while tracking is stopped and unsynchronized records
				// exist.
				if (trackingService.HasUnsynchronizedActivityRecords() && !trackingService.IsStarted)
				{
					IntelligentLogger.LogInfo("There are ActivityRecords to synchronize");
					return true;
				}
				else {
					return false;
				}
			}
		}

        private void HandleOnNetworkingError(Exception obj)
        {
            guiHelper.HideProgressDialog();
            // Unsubscribing on error too keeps a later sync from firing these handlers twice.
            DisconnectHandlersToTrackingService();
        }

        void ActivityRecordsSynchronized()
		{

			// UI stuff
			guiHelper.HideProgressDialog();

			// close this dialog when user cannot push more buttons
			DisconnectHandlersToTrackingService();

			// close Button when no more ActivityRecords have to send
			// (maybe too much logic)
            if (!trackingService.HasUnsynchronizedActivityRecords())
            {
                refeshMenuButtons();
            }

            
			IntelligentLogger.LogInfo("manual synchronizing worked");
		}

        public void StartSync()
        {
            // to increase sequrity that the user understands how the sync-button works
            ShowInformationAboutSyncButton();
        }

		void StartManualSynchronizing()
		{
			IntelligentLogger.LogInfo("Start manual synchronizing");

			ConnectHandlersToTrackingService();
            guiHelper.ShowProgressDialog("synchronize data");

			// Handlers are attached before this call so an event raised during it is not missed.
			bool haveToWait = trackingService.SynchActivityRecords();

			// A false return is treated as nothing to wait for, so finishing directly closes the
			// progress dialog and unsubscribes.
			if (haveToWait == false)
			{
				// was an error
				// should normaly not be called...
				ActivityRecordsSynchronized();
				IntelligentLogger.LogWarn("That pice of code should not run (SynchronizingController)");
			}
		}

		void ShowInformationAboutSyncButton()
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(context);
			builder.SetTitle("Information");
			builder.SetMessage(guiHelper.GetStringResource(BelsaZa.Resource.String.syncButton_manual_longpress_message));
			// Synchronizing starts only when the user confirms with Ok; dismissing the dialog any
			// other way starts nothing.
			builder.SetPositiveButton("Ok", delegate (object o, DialogClickEventArgs e) {
				StartManualSynchronizing();
			});
			builder.Create().Show();
		}

		void ConnectHandlersToTrackingService()
		{
			trackingService.ActivityRecordsSynchronized += ActivityRecordsSynchronized;
            trackingService.OnNetworkingError += HandleOnNetworkingError;
		}

        void DisconnectHandlersToTrackingService()
        {
            trackingService.ActivityRecordsSynchronized -= ActivityRecordsSynchronized;
            trackingService.OnNetworkingError -= HandleOnNetworkingError;
		}
	}
}
