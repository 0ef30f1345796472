using System;
using RenriTec.Model;
using RenriTec.Enums;

namespace RenriTec.Controllers
{
    /// <summary>
    /// This Controller-Implementation is for ChallengeAttempts without predefined Challenge the user
    /// has to perform.
    /// You can use this kind of ChallengeAttempts with you own verification logic and then run 
    /// the StopAttempt()-Method
    /// </summary>
    public class AttemptControllerWithoutChallenge : AttemptController
    {
        #region Constructor

        /// <summary>
        /// Constructor for the Controller. Don't forget to run the Initialize mehtod after calling the
        /// constructor.
        /// </summary>
        public AttemptControllerWithoutChallenge()
        {
        }

        #endregion

        #region Overwrite and implement abstract methodes

        /// <summary>
        /// Creates a new attempt on the server only when none is loaded; otherwise resumes the
        /// stored one unless it is already tracking. The challenge argument is never read.
        /// </summary>
        public override void StartAttempt(Challenge challenge, ActivityType activityType, int activityId)
        {
            CheckControllerInizialized();

            // The new attempt's tracking starts only in challengeAttemptCreated, after the server
            // answers, so nothing is recorded before that callback.
            if (CurrentAttempt == null)
            {
                ChallengeAttempt newAttempt = new ChallengeAttempt
                {
                    ActivityType = activityType,
                    TrackingType = TrackingType.Automatic,
                    ActivityId = activityId,
                    ParticipatedAt = DateTime.Now
                };

                IntelligentLogger.LogInfo("Create new ChallengeAttempt without Challenge");
                challengeAttemptRESTStore.CreateChallengeAttempt(newAttempt, challengeAttemptCreated);
            }
            else if (!IsTrackingStartedFor(challenge))
            {
                // Resuming restarts tracking with the stored ids and builds a fresh distance
                // calculator and monitor, so StartedAt is reset to now.
                IntelligentLogger.LogInfo("Resume ChallengeAttempt Id:" + CurrentAttempt.ChallengeAttemptId);
                TrackingService.StartTracking(CurrentAttempt.ChallengeAttemptId, CurrentAttempt.ActivityId);
                CreateAndConnectActivityLogAndMonitor();
                OnChallengeStarted(new ChallengeStartedEventArgs(CurrentMonitor));
            }
        }

        /// <summary>
        /// Clears the in-memory attempt first, then deletes every stored attempt, not only the
        /// current one.
        /// </summary>
        public override void RemoveChallengeAttempts()
        {
            CheckControllerInizialized();

            CurrentAttempt = null;
            int cleaned = challengeAttemptDBStore.DeleteAllChallengeAttempts();
            IntelligentLogger.LogDebug("All ChallengeAttempts removed. Count:" + cleaned);
        }

        /// <summary>
        /// this Method searches for the result of a ChallengeAttempt in relation to a challenge
        /// </summary>
        /// <returns>Enum indicating the state</returns>
        /// <param name="challenge">
        /// ignored
        /// </param>
        public override ChallengeAttemptState GetAttemptStateInRelationToChallenge(Challenge challenge)
        {
            // Without a current attempt the state is NoCurrentChallengeAttempt whatever the
            // tracking service reports.
            if (CurrentAttempt == null)
            {
                return ChallengeAttemptState.NoCurrentChallengeAttempt;
            }
            else return TrackingService.IsStarted ? ChallengeAttemptState.Running :
                                                          ChallengeAttemptState.Resumable;
        }

        /// <summary>
        /// The challenge argument is ignored; true only while an attempt exists and the tracking
        /// service is started.
        /// </summary>
        public override bool IsTrackingStartedFor(Challenge challenge)
        {
            ChallengeAttemptState state = GetAttemptStateInRelationToChallenge(null);
            return state.Equals(ChallengeAttemptState.Running);
        }
        #endregion
    }
}
