using RenriTec.Enums;

namespace RenriTec.Helper
{
    /// <summary>
    /// Holds the settings of the activity currently chosen by the user, as plain properties.
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Gets the type of the current activity.
        /// </summary>
        /// <value>The type of the current activity.</value>
        public ActivityType CurrentActivityType { get; set; }

        /// <summary>
        /// Gets the name of the current activity.
        /// </summary>
        /// <value>The name of the current activity.</value>
        public string CurrentActivityName { get; set; }

        /// <summary>
        /// Gets the type of the current tracking.
        /// </summary>
        /// <value>The type of the current tracking.</value>
        public TrackingType CurrentTrackingType { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is the current activity mandatory mileage.
        /// </summary>
        /// <value><c>true</c> if this instance is current activity mandatory mileage; otherwise, <c>false</c>.</value>
        public bool CurrentIsMandatoryMileage { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is current activity mandatory time.
        /// </summary>
        /// <value><c>true</c> if this instance is current activity mandatory time; otherwise, <c>false</c>.</value>
        public bool CurrentIsMandatoryTime { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is current activity trackable.
        /// </summary>
        /// <value><c>true</c> if this instance is current activity trackable; otherwise, <c>false</c>.</value>
        public bool CurrentIsTrackable { get; set; }

        /// <summary>
        /// An identifier for the current activity, set by callers.
        /// </summary>
        public int CurrentActivityID { get; set; }
    }
}
