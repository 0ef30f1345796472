using System;
using RestSharp.Deserializers;
using Newtonsoft.Json;
using RestSharp;
using System.Globalization;

namespace RenriTec.ServerInterface
{
    /// <summary>Default json deserializer for request responses</summary>
    public class Deserializer : IDeserializer
    {
		/// <summary>
		/// UTC handling makes parsed DateTime values come back as UTC kind, which
		/// Challenge.StartTimeAsFormatedString relies on when converting to local time.
		/// </summary>
		private JsonSerializerSettings serializationSettings = null;

        /// <summary>
        /// Default constructor, invariant culture
        /// </summary>
        public Deserializer()
        {
            Culture = CultureInfo.InvariantCulture;
			serializationSettings = new JsonSerializerSettings{
				DateTimeZoneHandling = DateTimeZoneHandling.Utc,
			};
        }

        /// <summary>
        /// Not used by the JSON parsing here; it is part of the RestSharp interface.
        /// </summary>
        public CultureInfo Culture { get; set; }

        /// <summary>Deserialize the JSON to the specified .NET Type.</summary>
        /// <param name="response">Used to pass RAW JSON content</param>
        /// <returns>An instance of T</returns>
        public T Deserialize<T>(IRestResponse response)
        {
			// The response content is parsed directly; RootElement, Namespace and DateFormat are
			// ignored.
			T deserializedObject = JsonConvert.DeserializeObject<T> (response.Content, serializationSettings);

            return deserializedObject;
        }

        public T Deserialize<T>(string serializedObject)
        {
            T ret = default(T);

            ret = JsonConvert.DeserializeObject<T>(serializedObject, serializationSettings);
            // Logs the result through its ToString, which is why the model classes override it.
            IntelligentLogger.LogDebug("Object after deserializing:{0}", ret);

            return ret;
        }

        #region members

        /// <summary>
        /// Part of the RestSharp interface and not read by this class.
        /// </summary>
        public string DateFormat { get; set; }

        public string RootElement { get; set; }

        public string Namespace { get; set; }

        public string ContentType { get; set; }

        #endregion
    }
}
