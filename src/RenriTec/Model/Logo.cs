using System;
using Newtonsoft.Json;

namespace RenriTec.Model
{
    /// <summary>
    /// Handles the Brandlogo JSON Object
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Logo
    {
        /// <summary>
        /// Full-size logo address, the one User.BrandImageUrl returns.
        /// </summary>
        [JsonProperty("url")]
        public string URL { get; set; }
        /// <summary>
        /// Thumb exposes its address as Url, while Logo and Phone use URL; both map to the JSON key
        /// "url".
        /// </summary>
        [JsonProperty("thumb")]
        public Thumb Thumb { get; set; }
        [JsonProperty("phone")]
        public Phone Phone { get; set; }
    }

    /// <summary>
    /// Handles the BrandlogoPhone JSON Object
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Phone
    {
        [JsonProperty("url")]
        public string URL { get; set; }
    }

    /// <summary>
    /// Handles the BrandlogoThumb JSON Object
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Thumb
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
