/*
 * Activity type record shared by the JSON API and the local SQLite store. With opt-in
 * serialization only the attributed properties are read or written, and the server's "id" becomes
 * the table's primary key.
 */
using Newtonsoft.Json;
using SQLite;

namespace RenriTec.Model
{

    [JsonObject(MemberSerialization.OptIn)]
    public class Activity
    {
        [PrimaryKey, JsonProperty("id")]
        public int ActivityId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("is_mandatory_time")]
        public bool IsMandatoryTime { get; set; }

        [JsonProperty("is_mandatory_mileage")]
        public bool IsMandatoryMileage { get; set; }

        [JsonProperty("is_trackable")]
        public bool IsTrackable { get; set; }

        [JsonProperty("is_active")]
        public bool IsActive { get; set; }
    }
}
