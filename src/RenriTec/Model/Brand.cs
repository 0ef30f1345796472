using System;
using Newtonsoft.Json;

namespace RenriTec.Model
{
    /// <summary>
    /// Handles the Brand JSON Object
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Brand
    {
        /// <summary>
        /// Gets or sets the name of the brand.
        /// </summary>
        /// <value>The name of the brand.</value>
        [JsonProperty("name")] 
		public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a big brand.
        /// </summary>
        /// <value><c>true</c> if this instance is a big brand; otherwise, <c>false</c>.</value>
        [JsonProperty("big")]
        public bool BigBrand { get; set; }

        /// <summary>
        /// Null when the response has no logo; User.BrandImageUrl checks this before reading URL.
        /// </summary>
        [JsonProperty("logo")]
        public Logo Logo { get; set; }
    }
}
