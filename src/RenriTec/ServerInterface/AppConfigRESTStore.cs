/*
 * Requests the app configuration with a GET on "/app_config" through the inherited ExecuteAsync
 * and hands the deserialized AppConfig to the caller's callback. errorCallback goes to
 * ExecuteAsync unchanged, and the request handle is returned to the caller.
 */
using RestSharp;
using System;
using RenriTec.Model;
using RenriTec.ServerInterface;

namespace RenriTec.ServerInterface
{
    public class AppConfigRESTStore : RESTStore
    {
        private const string RESOURCE = "/app_config";

        public RestRequestAsyncHandle GetAppConfiAsync(Action<AppConfig> callback, Action<Exception> errorCallback)
        {
            RestRequest request = new RestRequest(RESOURCE, Method.GET);

            return ExecuteAsync<AppConfig>(request, (result, handle) =>
            {
                callback.Invoke(result.Data);
            }, errorCallback);
        }
    }
}
