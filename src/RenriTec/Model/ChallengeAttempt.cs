using System;
using RenriTec.Enums;
using RenriTec.Tracking;
using Newtonsoft.Json;
using SQLite;
using Newtonsoft.Json.Converters;

namespace RenriTec.Model
{
    /// <summary>
    /// Dto class for challenge attempt
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ChallengeAttempt
    {

        /// <summary>
        /// The identifier of the challenge attempt.
        /// </summary>
        /// <value>The challenge attempt identifier.</value>
        [JsonProperty("id"), PrimaryKey]
        public int ChallengeAttemptId { get; set; }

        /// <summary>
        /// Gets or sets the manual duration of the activity manual entry.
        /// </summary>
        /// <value>The manual duration.</value>
        [JsonProperty("duration")]
        public int ManualDuration { get; set; }

        /// <summary>
        /// Gets or sets the manual distance of the activity manual entry.
        /// </summary>
        /// <value>The manual distance.</value>
        [JsonProperty("distance")]
        public int ManualDistance { get; set; }

        /// <summary>
        /// Sent as the enum name, not the number, so renaming an enum member changes the wire
        /// format.
        /// </summary>
        [JsonProperty("tracking_type"),JsonConverter(typeof(StringEnumConverter))]
        public TrackingType TrackingType { get; set; }

        [JsonProperty("activity_type"),JsonConverter(typeof(StringEnumConverter))]
        public ActivityType ActivityType { get; set; }

        [JsonProperty("input_device")]
        public string InputDevice { get; set; }
        [JsonProperty("additional_info")]
        public string AdditionalDeviceInformation { get; set; }
        // ID of the activity(cycling,...)
        [JsonProperty("activity_id")]
        public int ActivityId { get; set; }

        /// <summary>
        /// Parsed as UTC by the shared settings.
        /// </summary>
        [JsonProperty("participated_at")]
        public DateTime ParticipatedAt { get; set; }

        /// <summary>
        /// The activity name is only needed for internal handling (to create a database entry),
        /// the server will create one for us when we pass the activity key
        /// </summary>
        /// <value>The name of the activity.</value>
        [JsonIgnore]
        public string ActivityName { get; set; }

        /// <summary>
        /// The time when we have started with the calculation of the duration
        /// </summary>
        public DateTime StartedAt { get; set; }

        // if this is a challenge, it gets transmitted
        public int? ChallengeId { get; set; }

        /// <summary>
        /// Gets the duration since the attempt started
        /// </summary>
        /// <value>The duration.</value>
        public TimeSpan Duration
        {
            // Uses local now, so StartedAt must be local time or the result is shifted by the UTC
            // offset.
            get { return DateTime.Now.Subtract(StartedAt); }
        }

        /// <summary>
        /// Gets or sets the distance calculator instance which was created internally during the attempt tracking or externally
        /// for a given list of activity records without tracking id
        /// </summary>
        /// <value>The distance.</value>
        [Ignore]
        public DistanceCalculator Distance { get; set; }

        /// <summary>
        /// Returns the manual distance in km (<c>ManualDistance</c> excpects it passed in meters to the backend)
        /// </summary>
        public double ManualDistanceInKilometers
        {
            get
            {
                // Meters to km, rounded to 2 places: 12345 gives 12.35.
                return Math.Round(ManualDistance / 1000.0, 2);
            }
        }


    }
}
