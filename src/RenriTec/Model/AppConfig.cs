/*
 * Server app configuration read from JSON. Each platform's background dictionary maps a key, such
 * as "xhdpi", a device model or "default", to an image address.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RenriTec.Model
{
    public class AppConfig
    {

        [JsonProperty("valid_from")]
        public DateTime ValidFrom
        {
            get; set;
        }

        [JsonProperty("background_android")]
        public Dictionary<string, String> AndroidBackgroundUrls
        {
            get; set;
        }

        [JsonProperty("background_iphone")]
        public Dictionary<string, String> IPhoneBackgroundUrls
        {
            get; set;
        }


    }
}
