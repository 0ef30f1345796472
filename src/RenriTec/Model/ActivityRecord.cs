using System;
using Geo;
using SQLite;
using Newtonsoft.Json;

namespace RenriTec.Model
{
    /// <summary>
    /// OptIn: only members with JsonProperty are sent, so RecordId, ChallengeAttemptId and Heading
    /// stay local.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ActivityRecord
    {
        /// <summary>
        /// Assigned by SQLite on insert, so every record not yet stored has 0 and they all compare
        /// equal.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int RecordId { get; set; }

        // the every activity button press generates a globally unique challenge attempt id so we can group the actual activity
        public int ChallengeAttemptId { get; set; }

        /// <summary>
        /// Time where coordinates were received (that is when Android invoked OnLocationChanged)
        /// </summary>
        [Indexed, JsonProperty("client_time")] 
        public DateTime RecordTime { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        // accuracy in meter, smaller accuracy means more exact
        [JsonProperty("accuracy")] public double Accuracy { get; set; }

        [JsonProperty("altitude")] 
        public double Altitude { get; set; }

        [JsonProperty("velocity")] 
        public double Speed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="RenriTec.Model.ActivityRecord"/> is filtered. The value of the flag is determined
        /// by calling <see cref="RenriTec.Listeners.ActivityRecordLocationListenerHandler.InvokeLocationListener"/>
        /// </summary>
        [JsonProperty("filtered")] 
        public bool Filtered { get; set; }

        // this value is only relevant on backend side(connection to api), is ignored on client (connection to db)
        [JsonProperty("activity_id")]
        public int ActivityId { get; set; }

        /// <summary>
        /// Stored in the database but never serialised, since it has no JsonProperty.
        /// </summary>
        public double Heading { get; set; }

        public Coordinate ToCoordinate()
        {
            // Coordinate takes latitude first, the reverse of the field order here.
            return new Coordinate(Latitude, Longitude);
        }

        public override string ToString()
        {
            return string.Format("[ActivityRecord: RecordId={0}, ChallengeAttemptId={1}, RecordTime={2}, Longitude={3}, Latitude={4}, Accuracy={5}, Altitude={6}, Speed={7}, Filtered={8}, Heading={9}]", RecordId, ChallengeAttemptId, RecordTime, Longitude, Latitude, Accuracy, Altitude, Speed, Filtered, Heading);
        }

        /// <summary>
        /// Returns a value that treats this object and the record ids equal
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash uses the mutable key; changing RecordId after adding the record to a hash
            // set loses it.
            return this.RecordId;
        }

        /// <summary>
        /// Return result of record id comparison
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            ActivityRecord otherAs = obj as ActivityRecord;

            if (otherAs == null)
                return false;

            // Identity is by RecordId alone, matching GetHashCode.
            return this.RecordId == otherAs.RecordId;

        }

        public Location ToLocation(string title)
        {
            return new Location
            {
                latitude = Latitude,
                longitude = Longitude,
                name = title
            };
        }

    }
}
