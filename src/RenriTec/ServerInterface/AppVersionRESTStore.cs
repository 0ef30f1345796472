using System;
using RestSharp;
using RenriTec.Model;
using System.Threading.Tasks;
using RenriTec.Extensions;

namespace RenriTec.ServerInterface
{
    /// <summary>
    /// End point for app version requests
    /// </summary>
    public class AppVersionRESTStore : RESTStore
    {
        // Access to the app version from the server
        private string resource = "/app_version";

		/// <summary>
		/// Tries to load the current app version from the server
		/// </summary>
		/// <returns></returns>
        public async Task<AppVersion> GetCurrentAppVersion()
        {
            var getRequest = new RestRequest(Method.GET);
            getRequest.Resource =
                resource;
            getRequest.Initialize();

                    // This calls RestClient directly and not ExecuteTaskAsync, so no error
                    // handling or events apply and Data may be null on failure.
                    var appVersionResult = await
                        RestClient.ExecuteTaskAsync<AppVersion>(getRequest);

             return appVersionResult.Data;

        }
    }
}
