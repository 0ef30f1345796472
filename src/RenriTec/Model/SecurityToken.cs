using Newtonsoft.Json;

namespace RenriTec.Model
{
    /// <summary>
    /// Model class for server communication
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SecurityToken
    {

        /// <summary>
        /// The user-token that can be exchange to the user-id by using the api
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// The user id string to use
        /// </summary>
        [JsonProperty("id")]
        public string UserId { get; set; }

        /// <summary>
        /// This string includes the token, so logging it exposes the token.
        /// </summary>
        public override string ToString()
        {
            return string.Format("SecurityToken [token:{0}, userId:{1}]", Token, UserId);
        }

    }
}
