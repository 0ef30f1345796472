using Newtonsoft.Json;
namespace RenriTec.Model
{
    /// <summary>
    /// Json Pojo necessary to deserialize the avatar urls
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AvatarDummy
    {
        /// <summary>
        /// The "url" field holds the full-size image; the smaller sizes are nested below.
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("profile")]
        public Profile Profile { get; set; }

        [JsonProperty("thumb")]
        public Thumb Thumb { get; set; }

    }
}
