using Newtonsoft.Json;

namespace RenriTec.Model
{
    /// <summary>
    /// Dto class for avatar response
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Avatar
    {
        /// <summary>
        /// Wraps the nested object under the "avatar" key.
        /// </summary>
        [JsonProperty("avatar")]
        public AvatarDummy avatar { get; set; }
    }
}
