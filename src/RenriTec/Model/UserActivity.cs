/*
 * One activity entry of a user as exchanged in JSON, where only the attributed properties are
 * serialized. Km is nullable, so a missing or null total distance stays null instead of becoming
 * 0.
 */
using Newtonsoft.Json;

namespace RenriTec.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UserActivity
    {
        [JsonProperty("activity_type")]
        public string ActivityType { get; set; }

        [JsonProperty("total_activity_km")]
        public double? Km { get; set; }

        [JsonProperty("duration")]
        public int Duration { get; set; }

        [JsonProperty("is_mandatory_time")]
        public bool IsMandatoryTime { get; set; }

        [JsonProperty("is_mandatory_mileage")]
        public bool IsMandatoryMileage { get; set; }
    }
}
