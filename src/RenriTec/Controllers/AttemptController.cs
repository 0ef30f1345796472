/*
 * Abstract core of attempt handling, shared by the with- and without-challenge variants. The
 * factory injects the stores and TrackingService, after which InitializeController must run.
 * Starting goes through the subclass's StartAttempt, which asks the REST store to create an
 * attempt with challengeAttemptCreated as callback; that persists it, starts tracking, attaches a
 * distance calculator and monitor, and raises ChallengeStarted. Stopping hands over to the nested
 * SynchronizeOnStopController, which halts tracking, uploads remaining records and, on success or
 * networking error, clears state and raises ChallengeStopped.
 */
using System;
using System.Collections.Generic;
using RenriTec.DataAccess;
using RenriTec.Model;
using RenriTec.ServerInterface;
using RenriTec.Tracking;

namespace RenriTec.Controllers
{
    public abstract class AttemptController
    {
        #region Report Errors
        /// <summary>
        /// The empty default handler means raising it never needs a null check.
        /// </summary>
        public event Action<Exception> OnNetworkingError = (e) => { };
        #endregion

        #region Attributes

        internal ChallengeAttemptRESTStore challengeAttemptRESTStore;
        internal ChallengeAttemptDBStore challengeAttemptDBStore;

        internal SynchronizeOnStopController onStopController;

        #endregion

        #region Public API Members

        public ChallengeAttempt CurrentAttempt { get; internal set; }

        public Challenge CurrentChallenge { get; internal set; }

        public AttemptMonitor CurrentMonitor { get; internal set; }

        public TrackingService TrackingService { get; internal set; }

        #endregion

        #region Constructor

        protected AttemptController()
        {
        }
        #endregion

        #region Interface Configuration Methods

        public void InitializeController()
        {
            onStopController = new SynchronizeOnStopController(this);

            // Picks up an attempt persisted earlier so a later StartAttempt can resume it instead
            // of creating a new one.
            LoadCurrentChallengeAttempt();
            // Networking errors from the REST store are re-raised through this controller's
            // OnNetworkingError.
            challengeAttemptRESTStore.OnNetworkingError += ForwardChallengeAttemptRESTStoreNetworkingErrorEvent;
            ForwardEventsFromTrackingService();
        }
        #endregion

        #region Event-definition 
        
        // Event Receiver should know when a ChallengeAttempt starts
        public event EventHandler<ChallengeStartedEventArgs> ChallengeStarted;

		// Event Receiver should know when a ChallengeAttempt stops
		public event EventHandler<ChallengeStoppedEventArgs> ChallengeStopped;

        #endregion

        #region Control methods

        /// <summary>
        /// will be called when you start a new activity
        /// </summary>
        /// <param name="challenge">Challenge.</param>
        /// <param name="activityType">Activity type.</param>
        /// <param name="activityId">Activity Id.</param>
        public abstract void StartAttempt(Challenge challenge, RenriTec.Enums.ActivityType activityType, int activityId);

        public abstract void RemoveChallengeAttempts();
        
        public void StopAttempt()
        {
            CheckControllerInizialized();
            // ChallengeStopped reports the end, which may come later, once the final upload
            // completes or fails.
            onStopController.StopAttempt();
        }

        internal void LoadCurrentChallengeAttempt()
        {
            CheckControllerInizialized();

            // Reset first so zero rows or an illegal count both leave no current attempt.
            CurrentAttempt = null;
            List<ChallengeAttempt> storedChallengeAttempts = new List<ChallengeAttempt>(challengeAttemptDBStore.GetAllChallengeAttempts());

            // Exactly one stored attempt becomes current; with two or more, an error is logged and
            // none is chosen.
            if (storedChallengeAttempts.Count > 1)
            {
                IntelligentLogger.LogError("There exist more than one ChallengeAt\tttempt in the database. This is a illegal state.");
            }
            else if (storedChallengeAttempts.Count > 0)
            {
                CurrentAttempt = storedChallengeAttempts[0];
            }
        }

        //remove ActivityRecords after successfull synch
        internal void RemoveActivityRecords()
        {
            // Clears every stored activity record and logs how many rows were deleted.
            int cleaned = TrackingService.ActivityRecordDBStore.DeleteAllActivityRecords();
            IntelligentLogger.LogDebug("All ActivityRecords removed. Count:" + cleaned);
        }


        /// <summary>
        /// will be executed when a new ChallengeAttempt is created by the server
        /// </summary>
        internal void challengeAttemptCreated(ChallengeAttempt attempt)
        {
            // CurrentAttempt is set before the monitor setup, which reads it, and the event is
            // raised last so subscribers receive the new monitor.
            CurrentAttempt = attempt;
            // Persisting the attempt lets LoadCurrentChallengeAttempt recover it when a controller
            // is created again.
            challengeAttemptDBStore.CreateChallengeAttempt(attempt);
            TrackingService.StartTracking(attempt.ChallengeAttemptId, attempt.ActivityId);
            CreateAndConnectActivityLogAndMonitor();
            OnChallengeStarted();

            IntelligentLogger.LogDebug("New ChallengeAttempt created, saved and Tracking started. Monitor created and started");
        }

        #endregion



        #region Interface

        /// <summary>
        /// this method searches for the result of a ChallengeAttempt in relation to a challenge
        /// </summary>
        /// <returns>Enum indicating the states</returns>
        /// <param name="challenge">Challenge. (If <code>null</code> result will be focused on the current Attempt (if there is one)</param>
        public abstract ChallengeAttemptState GetAttemptStateInRelationToChallenge(Challenge challenge);

        public abstract bool IsTrackingStartedFor(Challenge challenge);

        /// <summary>
        /// Requires CurrentAttempt to be set. Every call subscribes a new calculator to the
        /// tracking service; the stop sequence unsubscribes it when the attempt ends.
        /// </summary>
        internal void CreateAndConnectActivityLogAndMonitor()
        {
            CurrentAttempt.Distance = new DistanceCalculator();
            TrackingService.ActivityDataRecordReceived += CurrentAttempt.Distance.ActivityRecordReceived;
            CurrentAttempt.StartedAt = DateTime.Now;

            CurrentMonitor = new AttemptMonitor();
            CurrentMonitor.StartMonitoring(CurrentAttempt);
        }

        internal void CheckControllerInizialized()
        {
            // Only the injected DB store is checked, so this passes as soon as the factory has set
            // the members.
            if (challengeAttemptDBStore == null)
            {
                throw new System.InvalidOperationException("Subcontrollers not initialized. Call the Initialize-method befor calling this method");
            }
        }

        internal void ForwardEventsFromTrackingService()
        {
            // Subscribed at initialization and again after each stop; the stop sequence removes it
            // first, so a record is not forwarded twice to a subscriber.
            TrackingService.ActivityDataRecordReceived += ForwardActivityDataRecordReceivedEvent;
        }

        internal void RemoveEventForwardingFromTrackingService()
        {
            TrackingService.ActivityDataRecordReceived -= ForwardActivityDataRecordReceivedEvent;
        }

        internal void ForwardActivityDataRecordReceivedEvent(ActivityRecord newRecord)
        {
            OnActivityRecordReceived(newRecord);
        }

        internal void ForwardChallengeAttemptRESTStoreNetworkingErrorEvent(Exception ex)
        {
            OnNetworkingError(ex);
        }

        internal void RegisterAuthenticationController(AuthenticationController authController)
        {
            // The REST store and the tracking service both get authentication from the same
            // controller.
            authController.HandleAuthenticationFor(challengeAttemptRESTStore);
            TrackingService.RegisterAuthenticationController(authController);
        }

        public bool IsTrackingStarted
        {
            get
            {
                return TrackingService.IsStarted;
            }
        }

        public bool HasCurrentChallengeAttemptDifferentChallengeId(int challengeId)
        {
            if (CurrentAttempt != null)
            {
                // Example: a current attempt for challenge 5 checked against 7 returns true;
                // without a current attempt the answer is false.
                return !CurrentAttempt.ChallengeId.Equals(challengeId);
            }
            else
            {
                return false;
            }
        }
        #endregion




        #region Event dispatcher

        protected virtual void OnChallengeStarted(ChallengeStartedEventArgs e)
        {
            // Copying the delegate first avoids a race with a handler unsubscribing between the
            // null check and the call.
            EventHandler<ChallengeStartedEventArgs> h = ChallengeStarted;
            if (h != null)
            {
                h(this, e);
            }
        }

        protected virtual void OnChallengeStopped(ChallengeStoppedEventArgs e)
        {
            EventHandler<ChallengeStoppedEventArgs> h = ChallengeStopped;
            if (h != null)
            {
                h(this, e);
            }
        }

		#region OnActivityRecordReceived
		public event Action<ActivityRecord> ActivityRecordReceived;

        protected virtual void OnActivityRecordReceived(ActivityRecord activityRecord) {
            // if there exists a subscriber, execute the method
            if (ActivityRecordReceived != null)
            {
				ActivityRecordReceived(activityRecord);
            }
        }
		#endregion 


        void OnChallengeStarted()
        {
            // Raises the event directly with the current monitor, bypassing the virtual
            // OnChallengeStarted above.
            ChallengeStarted?.Invoke(this, new ChallengeStartedEventArgs(CurrentMonitor));
        }

        #endregion


        /// <summary>
        /// Carries out the stop sequence and owns the temporary subscriptions to the tracking
        /// service's completion and error events.
        /// </summary>
        internal class SynchronizeOnStopController
        {
			AttemptController outer;

			public SynchronizeOnStopController(AttemptController outer)
			{
				this.outer = outer;
			}

			public void StopAttempt()
			{
				// Tracking and monitoring stop first, then forwarding to outside subscribers is
				// cut for the duration of the stop.
				outer.TrackingService.StopTracking();
				outer.CurrentMonitor.StopMonitoring();

				outer.RemoveEventForwardingFromTrackingService();

				// Completion handlers are attached before synchronizing so an event raised during
				// the call is caught.
				ForwardAllTrackingServiceEventsToThisController();

				IntelligentLogger.LogInfo("start synchronizing last ActivityRecords");

                // A false return is treated as nothing to wait for: cleanup runs at once and
                // reports success.
                if (!outer.TrackingService.SynchActivityRecords())
					LastDataSynchronized(true);

			}

			internal void LastDataSynchronized(bool synchronizingWorked)
			{
				// The calculator is taken before RemoveChallengeAttempts runs, since the
				// without-challenge variant clears CurrentAttempt there, and its subscription is
				// dropped so it stops receiving records.
				var distance = outer.CurrentAttempt?.Distance;
				if (distance != null) outer.TrackingService.ActivityDataRecordReceived -= distance.ActivityRecordReceived;
				outer.RemoveChallengeAttempts();
				// Statistics and the processing list are reset so the next attempt starts from
				// empty.
				outer.TrackingService.ResetStatistics();
				outer.TrackingService.CleanProcessingList();

				//  remove this firstly to prevent memory leaks when observers don't
				//  do this for themselves
				RemoveAllTrackingServiceEventsFromThisController();

				// reconnect Eventhandlers to tracking service, because
				// challengeAttemptController was not resetted and maybe serveral classes are
				// connected to him.
				outer.ForwardEventsFromTrackingService();

				// Subscribers learn whether the last upload worked: true after success or a false
				// synchronize return, false after a networking error.
				outer.OnChallengeStopped(new ChallengeStoppedEventArgs(synchronizingWorked));
				IntelligentLogger.LogInfo("end synchronizing last ActivityRecords successfully");
			}

			internal void ForwardAllTrackingServiceEventsToThisController()
			{
				outer.TrackingService.ActivityRecordsSynchronized += LastSynchronizationSuccessfullContinueWithLastDataSynchronized;
				outer.TrackingService.OnNetworkingError += NetworkingErrorContinueWithLastDataSynchronized;
			}

			internal void RemoveAllTrackingServiceEventsFromThisController()
			{
				outer.TrackingService.ActivityRecordsSynchronized -= LastSynchronizationSuccessfullContinueWithLastDataSynchronized;
				outer.TrackingService.OnNetworkingError -= NetworkingErrorContinueWithLastDataSynchronized;
			}

			internal void NetworkingErrorContinueWithLastDataSynchronized(Exception e)
			{
				IntelligentLogger.LogDebug("data-transfer for last-synchronizing failed. Continue");
				LastDataSynchronized(false);
			}

			internal void LastSynchronizationSuccessfullContinueWithLastDataSynchronized()
			{
                IntelligentLogger.LogDebug("data-transfer for last-synchronizing successful");
				LastDataSynchronized(true);
            }

        }
    }
}
