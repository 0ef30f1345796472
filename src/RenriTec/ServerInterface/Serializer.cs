using Newtonsoft.Json;
using RestSharp;
using RestSharp.Extensions;
using RestSharp.Serializers;
using System;

namespace RenriTec.ServerInterface
{
    /// <summary>
    /// Class used to serialize objects to JSON
    /// </summary>
    public class Serializer : ISerializer
    {

        /// <summary>
        /// When empty, no wrapping object is added around the JSON.
        /// </summary>
        private string objectroot = "";

        private JsonSerializerSettings serializationSettings = null;

        /// <summary>
        /// Initializes a new instance of the Serializer class.
        /// </summary>
        public Serializer()
        {
            ContentType = "application/json";
            serializationSettings = new JsonSerializerSettings
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            };
        }


        // the object will be tagged with the given string as root-element
        public Serializer(string objectroot) : this()
        {
            this.objectroot = objectroot;
        }



        /// <summary>
        /// Serialize the object as JSON
        /// </summary>
        /// <param name="obj">Object to serialize</param>
        /// <returns>JSON as String</returns>
        public string Serialize(object obj)
        {
            // By default, members holding default values (0, null, false) are left out of the
            // JSON.
            return this.Serialize(obj, true);
        }

        public string Serialize(object obj, bool ignoreDefaultValues)
        {
            // Set on every call, so a call with false includes default values again.
            if (ignoreDefaultValues)
            {
                serializationSettings.DefaultValueHandling = DefaultValueHandling.Ignore;
            }
            else
            {
                serializationSettings.DefaultValueHandling = DefaultValueHandling.Include;
            }

            String requestedContent = JsonConvert.SerializeObject(obj, Formatting.Indented, serializationSettings);
			if (!String.IsNullOrEmpty (objectroot)) {
				// Wraps the body in a single key, for example root "user" gives {"user":{...}};
				// the root name is inserted without escaping.
				requestedContent = "{\"" + objectroot + "\":" + requestedContent + "}";
			}
			IntelligentLogger.LogDebug("Object after serializing:{0}",requestedContent);
			return requestedContent;
            
        }

        #region members

        public string DateFormat { get; set; }

        public string RootElement { get; set; }

        public string Namespace { get; set; }

        public string ContentType { get; set; }

        #endregion
    }
}
