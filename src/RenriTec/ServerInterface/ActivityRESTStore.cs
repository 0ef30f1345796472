using System;
using RestSharp;
using RenriTec.Model;
using System.Threading.Tasks;
using System.Collections.Generic;
using RenriTec.ServerInterface;
using Newtonsoft.Json;
using RenriTec.Extensions;

namespace RenriTec.ServerInterface
{
    /// <summary>
    /// End point for activity requests
    /// </summary>
    public class ActivityRESTStore : RESTStore
    {
		// Access to the activity list from the server
		private const string ActivityList = "/get_activity_list";

		/// <summary>
		/// Gets the activity list asynchronous.
		/// </summary>
		/// <returns>The activity list asynchronous.</returns>
		public async Task<RESTResult<Activity>> GetActivityListAsync()
        {
            var request = new RestRequest(Method.GET)
            {
                Resource = ActivityList
            };
            // Status is always set, while Items stays unset unless the request completed.
            var result = new RESTResult<Activity>();
            request.Initialize();
            var response = await ExecuteTaskAsync(request);
            result.Status = response.ResponseStatus;
            // Completed also covers HTTP error codes; those count as an error, so an error body
            // is not parsed as a list.
            if (result.Status == ResponseStatus.Completed && !response.IsSuccessful) result.Status = ResponseStatus.Error;
            if (result.Status != ResponseStatus.Completed) return result;
            // Uses default Newtonsoft settings, not the UTC settings of Deserializer.
            result.Items = JsonConvert.DeserializeObject<IList<Activity>>(response.Content);
            return result;
        }
    }
}
