/*
 * Tracks a single challenge attempt through the base class's CurrentAttempt and CurrentChallenge.
 * StartAttempt either asks the REST store to create an attempt, resumes tracking for the held
 * attempt of the same challenge, or refuses one for another challenge. It relies on
 * IsTrackingStartedFor, which reduces GetAttemptStateInRelationToChallenge to Running or not.
 * RemoveChallengeAttempts clears both fields and empties the local attempt table.
 */
using System;
using RenriTec.DataAccess;
using RenriTec.ServerInterface;
using RenriTec.Model;
using RenriTec.Enums;

namespace RenriTec.Controllers
{
    public class AttemptControllerWithChallenge : AttemptController
    {
        public AttemptControllerWithChallenge() : base()
        { }

        /// <summary>
        /// Starts a new challenge attempt or resumes an existing if possible.
        /// </summary>
        /// <param name="challenge"></param>
        public override void StartAttempt(Challenge challenge, ActivityType activityType, int activityId)
        {
            CheckControllerInizialized();
            if (CurrentAttempt == null)
            {
                IntelligentLogger.LogInfo("Create new ChallengeAttempt with Challenge:" + challenge.id);
                ChallengeAttempt challengeAttempt = new ChallengeAttempt()
                {
                    ChallengeId = challenge.id,
                    ActivityType = activityType,
                    TrackingType = TrackingType.Automatic,
                    ActivityId = activityId
                };
                // With no attempt held, a new one with automatic tracking goes to the REST store,
                // and the result arrives through challengeAttemptCreated.
                challengeAttemptRESTStore.CreateChallengeAttempt(challengeAttempt, challengeAttemptCreated);
            }
            else if (CurrentAttempt.ChallengeId.Equals(challenge.id) && !IsTrackingStartedFor(challenge))
            {
                IntelligentLogger.LogInfo("Resume ChallengeAttempt Id:" + CurrentAttempt.ChallengeAttemptId);
                // Same challenge but not running: tracking restarts under the held attempt id, and
                // the log and monitor are rebuilt before listeners get the started event with the
                // new monitor.
                TrackingService.StartTracking(CurrentAttempt.ChallengeAttemptId, CurrentAttempt.ActivityId);
                CurrentChallenge = challenge;
                CreateAndConnectActivityLogAndMonitor();
                OnChallengeStarted(new ChallengeStartedEventArgs(CurrentMonitor));
            }
            else if (HasCurrentChallengeAttemptDifferentChallengeId(challenge.id))
            {
                throw new InvalidOperationException("It's not allowed to start a new attempt while this contoller contains an attempt with another challenge-id");
            }

            // Reached by every branch that doesn't throw, including a same-challenge attempt that
            // is already running, where nothing else happens.
            CurrentChallenge = challenge;
        }

        public override void RemoveChallengeAttempts()
        {
            CheckControllerInizialized();
            // With CurrentAttempt null, state queries report NoCurrentChallengeAttempt and the
            // next StartAttempt creates a new attempt.
            CurrentAttempt = null;
            CurrentChallenge = null;
            var deletedRows = challengeAttemptDBStore.DeleteAllChallengeAttempts();
            IntelligentLogger.LogDebug("All ChallengeAttempts removed. Count:" + deletedRows);
        }

        public override ChallengeAttemptState GetAttemptStateInRelationToChallenge(Challenge challenge)
        {
            var selectedChallengeId = challenge.id;
            if (CurrentAttempt != null)
            {
                if (CurrentAttempt.ChallengeId.Equals(selectedChallengeId))
                {
                    // Running depends only on whether the tracking service is started, not on
                    // which attempt it tracks. Example: with an attempt held for challenge 5,
                    // asking about 5 while tracking is stopped gives NotYetStarted, and asking
                    // about 7 gives NotSameChallenge.
                    if (TrackingService.IsStarted)
                    {
                        return ChallengeAttemptState.Running;
                    }
                    else
                    {
                        return ChallengeAttemptState.NotYetStarted;
                    }

                }
                else
                {
                    return ChallengeAttemptState.NotSameChallenge;
                }
            }
            else
            {
                return ChallengeAttemptState.NoCurrentChallengeAttempt;
            }
        }

        public override bool IsTrackingStartedFor(Challenge challenge)
        {
            var state = GetAttemptStateInRelationToChallenge(challenge);
            return state == ChallengeAttemptState.Running;
        }
    }
}
