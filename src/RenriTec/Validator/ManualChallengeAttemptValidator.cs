/*
 * Checks the text a user typed for a manual challenge attempt and writes the converted values into
 * the given ChallengeAttempt as each part passes. Distance is checked first, then duration, then
 * the participation date. The first fault is reported through a callback and ends the call with
 * false. The two flags decide whether distance and duration are checked at all, and both start as
 * true.
 */
using RenriTec.Model;
using System;
using RenriTec.Enums;
using System.Globalization;

namespace RenriTec.Validator
{
    public class ManualChallengeAttemptValidator
    {
        private readonly Action<string> distanceFaultAction;
        private readonly Action<string> durationFaultAction;
        /// <summary>
        /// Set from the duration callback in the constructor, so date faults are reported through
        /// the same callback as duration faults.
        /// </summary>
        private readonly Action<string> _participatedAtAction;

        public bool IsMandatoryMileage { get; set; } = true;
        public bool IsMandatoryTime { get; set; } = true;

        public ManualChallengeAttemptValidator(Action<string> distanceFaultAction,
            Action<string> durationFaultAction)
        {
            this.durationFaultAction = durationFaultAction;
            this.distanceFaultAction = distanceFaultAction;
            this._participatedAtAction = durationFaultAction;
        }

        /// <summary>
        /// Each value is written as soon as its part passes, so a false result can leave
        /// ManualDistance or ManualDuration already set on the attempt. When a flag is false, its
        /// field is left untouched.
        /// </summary>
        public bool ValidateValuesAndEnrichManualAttempt(string distance, string hours, string minutes,
            DateTime participatedAt, ChallengeAttempt newManualAttempt)
        {
            bool resultIsValid = true;

            if (IsMandatoryMileage)
            {
                if (string.IsNullOrEmpty(distance))
                {
                    distanceFaultAction.Invoke("Please enter a distance!");
                    return false;
                }

                if (!TryParseDoublePointOrCommaDelimiter(distance, out double parsedDistance))
                {
                    distanceFaultAction.Invoke("Invalid distance value");
                    return false;
                }

                // The plausibility limits apply to kilometres, before the conversion to metres.
                if (!PlausibilityCheck(parsedDistance, newManualAttempt))
                {
                    return false;
                }

                newManualAttempt.ManualDistance = ConvertDistanceToMeters(distance);
            }

            if (IsMandatoryTime)
            {
                if (string.IsNullOrEmpty(hours))
                {
                    durationFaultAction.Invoke("Please enter a duration (hours)");
                    return false;
                }

                if (string.IsNullOrEmpty(minutes))
                {
                    durationFaultAction.Invoke("Please enter a duration (minutes)");
                    return false;
                }

                // Non-numeric minutes pass this check and are refused by the conversion below.
                if (int.TryParse(minutes, out int parsedMinutes) && parsedMinutes > 59)
                {
                    durationFaultAction.Invoke("Invalid minutes value");
                    return false;
                }

                // Hours and minutes are parsed inside the conversion, and a non-numeric value
                // throws FormatException, which is reported here. Hours have no upper limit: "1"
                // and "30" give 5400 seconds.
                try { 
                    newManualAttempt.ManualDuration = ConvertDurationToSeconds(hours, minutes);
                } catch (Exception)
                {
                    durationFaultAction.Invoke("Please enter a valid duration");
                    return false;
                }
            }

            // DateTime.MinValue counts as no date entered.
            if (participatedAt == DateTime.MinValue)
            {
                _participatedAtAction.Invoke("The participation date cannot be blank");
                return false;
            }

            // A date later than the current UTC time is refused, while the same instant passes.
            if (participatedAt > DateTime.UtcNow)
            {
                _participatedAtAction.Invoke("Invalid participation date");
                return false;
            }

            newManualAttempt.ParticipatedAt = participatedAt;

            return resultIsValid;
        }

        /// <summary>
        /// Parses the already checked text again and rounds to whole metres: "25,8" becomes 25.8 km
        /// and then 25800 m, while "1.0004" gives 1000.4 and rounds to 1000.
        /// </summary>
        private int ConvertDistanceToMeters(string distance)
        { 
            TryParseDoublePointOrCommaDelimiter(distance, out double convertedDistance);
            var finalConversion = Math.Round(convertedDistance * 1000, 0);
            return (int)finalConversion;
        }

        private int ConvertDurationToSeconds(string hours, string minutes)
        {

            var timespan = new TimeSpan(int.Parse(hours), int.Parse(minutes), 0);
            return (int) timespan.TotalSeconds;
        }

        /// <summary>
        /// The limits are in kilometres per activity type and each is exclusive: cycling must stay
        /// below 1000, running below 500 and swimming below 100. Any other type passes without a
        /// limit.
        /// </summary>
        private bool PlausibilityCheck(double distance, ChallengeAttempt newManualAttempt)
        {
            switch (newManualAttempt.ActivityType)
            {
                case ActivityType.Cycling:
                    if (distance >= 1000)
                    {
                        distanceFaultAction.Invoke("You tried to enter more than 1000 cycyling kilometers! Please enter your training kilometers like this: 25.8 km.");
                        return false;
                    }
                    break;

                case ActivityType.Running:
                    if (distance >= 500)
                    {
                        distanceFaultAction.Invoke("You tried to enter more than 500 running kilometers! Please enter your training kilometers like this: 13.75 km.");
                        return false;
                    }
                    break;

                case ActivityType.Swimming:
                    if (distance >= 100)
                    {
                        distanceFaultAction.Invoke("You tried to enter more than 100 swimming kilometers! Please enter your training kilometers like this: 2.5 km.");
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Commas become points before parsing with the invariant culture, so "13,75" and "13.75"
        /// both give 13.75. A value with both, such as "1,000.5", becomes "1.000.5" and fails.
        /// </summary>
        private bool TryParseDoublePointOrCommaDelimiter(string distance, out double parsedValue)
        {
            distance = distance.Replace(",", ".");

            return double.TryParse(distance, NumberStyles.Any, CultureInfo.InvariantCulture, out parsedValue);
        }

    }
}
