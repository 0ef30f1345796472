/*
 * Holds a named point as latitude and longitude, read from and written to JSON under the same
 * lower-case keys.
 */
using Newtonsoft.Json;

namespace RenriTec.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Location
    {
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("longitude")]
        public double longitude { get; set; }
        [JsonProperty("latitude")]
        public double latitude { get; set; }

        public override string ToString()
        {
            return string.Format("[Location: name={0}, longitude={1}, latitude={2}]", name, longitude, latitude);
        }
    }
}
