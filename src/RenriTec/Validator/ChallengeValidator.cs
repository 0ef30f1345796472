/*
 * Checks a new challenge's title, description and start time, and reports each fault through its
 * own callback.
 */
using System;
using RenriTec.Model;

namespace RenriTec.Validator
{
    public class ChallengeValidator
    {
        /// <summary>
        /// Runs every check instead of stopping at the first, so several callbacks can fire in one
        /// call. A start time equal to the current UTC time passes; only an earlier one fails.
        /// </summary>
        public bool ValidateCreateChallenge(Challenge newChallenge, Action<string> titleFaultAction, Action<string> descriptionFaultAction,
            Action<string> startDateFaultAction)
        {
            bool resultIsValid = true;

            if (string.IsNullOrEmpty(newChallenge.title))
            {
                titleFaultAction.Invoke("Title needed");
                resultIsValid = false;
            }
            if (string.IsNullOrEmpty(newChallenge.description))
            {
                descriptionFaultAction.Invoke("Description needed");
                resultIsValid = false;
            }
            if (DateTime.Compare(newChallenge.startTime, DateTime.Now.ToUniversalTime()) < 0)
            {
                startDateFaultAction.Invoke("Start time needs to be in the future");
                resultIsValid = false;
            }
            return resultIsValid;
        }
    }
}
