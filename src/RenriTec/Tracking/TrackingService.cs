/*
 * Receives positions while tracking, tags each with the attempt and activity ids, stores it
 * locally and, when connected with enough unsent records, uploads stored records grouped by
 * attempt. Records being uploaded sit in a synchronized in-flight collection until their request
 * ends. Success removes them from it and from the local store and adds to the sent count; failure
 * only removes them from it, leaving them stored for a later sync. Unfiltered positions are raised
 * again to subscribers, and REST networking errors are forwarded.
 */
using System;


using RenriTec.ServerInterface;
using RenriTec;
using RenriTec.DataAccess;
using RenriTec.Model;
using RenriTec.Controllers;
using System.Collections.Generic;

namespace RenriTec.Tracking
{
	public class TrackingService
	{
		private readonly ActivityRecordDBStore activityRecordDbStore;
		private readonly ActivityRecordRESTStore activityRecordRestStore;
		private readonly IConnectivityManager connectivityManager;
		private readonly LocationFilter filter;

		private readonly IGeolocationStore geolocationStore;
		private int attemptId;
		private int activityId;

		private readonly SynchronizedCollection<ActivityRecord> processingRecords = new SynchronizedCollection<ActivityRecord>();

		private int activityRecordsSentStatistic;

		/// <summary>
		/// Leaves every dependency null, so members that use one throw on an instance built this
		/// way.
		/// </summary>
		public TrackingService()
		{
		}

		public TrackingService(IGeolocationStore geolocationStore, ActivityRecordDBStore dbStore, ActivityRecordRESTStore restStore, IConnectivityManager connectivityManager)
		{

			activityRecordDbStore = dbStore;
			activityRecordRestStore = restStore;
			this.connectivityManager = connectivityManager;

			this.geolocationStore = geolocationStore;
			activityRecordRestStore.OnNetworkingError += HandleOnNetworkingError;

			// Subscribed at construction, so a position that arrives before StartTracking gets
			// attempt and activity ids of 0.
			this.geolocationStore.PositionChanged += GeolocationStore_PositionChanged;

			filter = new LocationFilter();
		}

		private void HandleOnNetworkingError(Exception ex)
		{
			if (OnNetworkingError != null) {
				OnNetworkingError(ex);
			}
		}

		private void GeolocationStore_PositionChanged(ActivityRecord newActivityRecord)
		{
			// Any exception from storing, syncing or a subscriber is logged and swallowed, so it
			// never propagates back to the source that raised the position event.
			try {
				// Filtering runs first so the stored record carries its flag; filtered records are
				// still stored and uploaded, only not raised to subscribers.
				filter.ApplyFilter(newActivityRecord);

				newActivityRecord.ChallengeAttemptId = attemptId;
				newActivityRecord.ActivityId = activityId;

				activityRecordDbStore.CreateActivityRecord(newActivityRecord);

				IntelligentLogger.LogDebug("Activity-Record saved:{0}", newActivityRecord);
				if (ShouldSyncronize()) {
					SynchActivityRecords();
				}

				if (!newActivityRecord.Filtered) {
					OnPositionChanged(newActivityRecord);
				} else {
					IntelligentLogger.LogDebug("Activity-Record has been filtered.", newActivityRecord);
				}

			} catch (System.Exception ex) {
				IntelligentLogger.LogError("Error while synchronizing.", ex);
			}
		}

		private bool ShouldSyncronize()
		{
			if (connectivityManager.IsConnected()) {
				// In-flight records are subtracted: 8 stored with 2 in flight gives 6, which
				// syncs, while 7 with 2 gives 5, which waits.
				if ((activityRecordDbStore.Count() - processingRecords.Count) > 5) {
					return true;
				} else {
					IntelligentLogger.LogInfo("Not enough records yet. Wait for more records");
				}
			} else {
				IntelligentLogger.LogInfo("No internet connection. Do not syncronize now");
			}

			return false;
		}

		/// <summary>
		/// The records stay in the local store, so once they are off the in-flight list a later
		/// sync can send them again.
		/// </summary>
		private void RemoveActivityRecordsFromProcessingListInErrorCase(List<ActivityRecord> records)
		{
			IntelligentLogger.LogWarn("Network exception. Remove {0} records from processing-list", records.Count);
			RemoveRecordsFromProcessingRecords(records);
		}

		public bool IsStarted {
			get {
				return geolocationStore.IsListening;
			}
		}

		public ActivityRecordDBStore ActivityRecordDBStore {
			get {
				return activityRecordDbStore;
			}
		}

		public int ActivityRecordsSent {
			get {
				return activityRecordsSentStatistic;
			}
		}

		public void RegisterAuthenticationController(AuthenticationController authController)
		{
			authController.HandleAuthenticationFor(activityRecordRestStore);
		}


		public virtual void StartTracking(int attemptId, int activityId)
		{
			this.attemptId = attemptId;
			this.activityId = activityId;
			this.activityRecordsSentStatistic = 0;

			IntelligentLogger.LogInfo("Tracking started");
			geolocationStore.StartListening();
		}

		public virtual void StopTracking()
		{
			IntelligentLogger.LogInfo("Tracking stoped");
			geolocationStore.StopListening();
		}

		/// <summary>
		/// Returns true once at least one upload has started and false when there are no groups;
		/// uploads run asynchronously, so true says nothing about their outcome.
		/// </summary>
		public virtual bool SynchActivityRecords()
		{
			IntelligentLogger.LogDebug("ProcessingRecords:{0}", processingRecords.Count);
			bool syncWasStarted = false;

			List<ActivityRecord> allActivityRecords = activityRecordDbStore.GetAllActivityRecords();
			IntelligentLogger.LogDebug("AllActivityRecords:{0}", allActivityRecords.Count);

			// The in-flight collection is passed along with all stored records; each resulting
			// entry is sent as one request.
			IDictionary<int, List<ActivityRecord>> distincRecordsByAttempt = ActivityRecordGrouper.GroupRecordsByAttemptId(allActivityRecords, processingRecords);
			IntelligentLogger.LogDebug("{0} Groups to process", distincRecordsByAttempt.Keys.Count);

			foreach (var activityRecodsOfAttempt in distincRecordsByAttempt) {
				IntelligentLogger.LogDebug("Group {0} contains {1} records. Now synchronizing", activityRecodsOfAttempt.Key, activityRecodsOfAttempt.Value.Count);

				// Records are marked in flight before the request is started, so even a very fast
				// callback finds them there to remove.
				AddRecordsToProcessingRecords(activityRecodsOfAttempt.Value);
				activityRecordRestStore.CreateActivityRecords(activityRecodsOfAttempt.Value, activityRecodsOfAttempt.Key, RecordsSuccessfullySynchronized, RemoveActivityRecordsFromProcessingListInErrorCase);
				syncWasStarted = true;
			}
			return syncWasStarted;
		}

		/// <summary>
		/// Gets the very list that was sent, so a batch of 6 leaves both collections and raises
		/// ActivityRecordsSent by 6.
		/// </summary>
		public void RecordsSuccessfullySynchronized(List<ActivityRecord> records)
		{
			RemoveRecordsFromProcessingRecords(records);
			IntelligentLogger.LogDebug("{0} ActivityRecords successfully synchronized", records.Count);

			activityRecordDbStore.DeleteActivityRecords(records);
			activityRecordsSentStatistic += records.Count;

			OnActivityRecordsSynchronized();
		}

		public virtual void ResetStatistics()
		{
			activityRecordsSentStatistic = 0;
		}

		/// <summary>
		/// Records of uploads still running become eligible for the next sync; their callbacks
		/// later try to remove entries that are no longer present, which has no effect.
		/// </summary>
		public virtual void CleanProcessingList()
		{
			processingRecords.Clear();
		}

		/// <summary>
		/// Counts every stored record, filtered and in-flight ones included.
		/// </summary>
		public bool HasUnsynchronizedActivityRecords()
		{
			return activityRecordDbStore.Count() != 0;
		}

		private void OnPositionChanged(ActivityRecord newActivityRecord)
		{
			if (ActivityDataRecordReceived != null) {
				ActivityDataRecordReceived(newActivityRecord);
			}
		}

		private void OnActivityRecordsSynchronized()
		{
			if (ActivityRecordsSynchronized != null) {
				ActivityRecordsSynchronized();
			}
		}

		private void AddRecordsToProcessingRecords(List<ActivityRecord> recordsToAdd)
		{
			recordsToAdd.ForEach(r => processingRecords.Add(r));
		}

		private void RemoveRecordsFromProcessingRecords(List<ActivityRecord> recordsToRemove)
		{
			recordsToRemove.ForEach(r => processingRecords.Remove(r));
		}

		public virtual event Action<ActivityRecord> ActivityDataRecordReceived;

		public virtual event Action ActivityRecordsSynchronized;

		public virtual event Action<Exception> OnNetworkingError;
	}
}
