/*
 * Holds the current and minimum app version numbers parsed from JSON.
 */
using Newtonsoft.Json;

namespace RenriTec.Model
{
	public class AppVersion
	{
        [JsonProperty("current_version")]
        public double CurrentVersion { get; set; }
        [JsonProperty("min_version")]
		public double MinVersion { get; set; }
	}
}
