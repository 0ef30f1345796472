using System;
using Android.Util;
using Android.Net;
using System.Collections.Generic;
using SQLite;
using RestSharp;
using RenriTec.ServerInterface;

namespace RenriTec.Extensions
{
    /// <summary>
    /// Implements extension to the RestRequest class for adding
    /// get parameters into the request url
    /// </summary>
    public static class RestRequestExtensions
    {

		// Way better would be a DynamicObject derived class,
		// but since we are on mono for android, we are somehow restricted
		// to the features of the .net version 4.0
		public static void AddGetParams(this IRestRequest request, Dictionary<string, string> getParams)
		{
			// A null dictionary adds no parameters and is not an error.
			if(getParams != null)
			{
				foreach (KeyValuePair<string, string> kvp in getParams)
				{
					AddGetParam(request, kvp.Key, kvp.Value);
				}
			}
			else
			{
				IntelligentLogger.LogDebug("Empty Dictionary, no params added");
			}
        }

        /// <summary>
        /// Adds the get parameter to the request using syntax:
        /// request.AddGetParam("key", "value");
        /// results in: "http://domain.tdl/path?key=value"
        /// </summary>
        /// <param name="request">Request.</param>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void AddGetParam(this IRestRequest request, string key, string value)
        {
            // check if its our first get parameter or not
            // we need to add our key=value as get parameters
            // after the url so it will look like:
            // "http://domain.tdl/path?key=value" 
            if (request.Resource.Contains("?"))
            {
                request.Resource += "&";
                IntelligentLogger.LogDebug("already some params added, added a &-sign");
            }
            else
            {
                request.Resource += "?";
                IntelligentLogger.LogDebug("First get param for this request, added a ?-sign");

            }
            // For example, resource "users" with page=2 becomes "users?page=2", and a second
            // parameter adds "&size=10". The value is URL-encoded, so "a&b" is sent as "a%26b".
            request.Resource += string.Format("{0}={1}", key, System.Uri.EscapeDataString(value));

            IntelligentLogger.LogDebug("Get Param added, new resource is: {0}", request.Resource);
        }

        /// <summary>
        /// Initializes RestRequest and adds its default settings
        /// </summary>
        /// <param name="request">Request.</param>
        public static void Initialize(this IRestRequest request, String objectRoot, System.Collections.Generic.Dictionary<string, string> getParams)
        {
            
            // The timeout is 30000 milliseconds, which is 30 seconds.
            request.Timeout = 30000;
            request.RequestFormat = DataFormat.Json;
            request.AddHeader("ContentType", "application/json");
            // A null objectRoot is passed straight through to Serializer by the overloads below.
            request.JsonSerializer = new Serializer(objectRoot);
			// Parameters are added last, after the Resource has already been set on the request.
			request.AddGetParams(getParams);
        }

		public static void Initialize(this IRestRequest request, String objectRoot)
		{
			request.Initialize(objectRoot, null);
		}

        public static void Initialize(this IRestRequest request, System.Collections.Generic.Dictionary<string, string> getParams)
        {
            request.Initialize(null, getParams);
        }

        public static void Initialize(this IRestRequest request)
        {
            request.Initialize(null, null);
        }
    }
}
