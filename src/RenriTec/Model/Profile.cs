/*
 * Carries one image URL read from the JSON "url" field.
 */
using Newtonsoft.Json;

namespace RenriTec.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Profile
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
