/*
 * Loads users from the backend through RESTStore's ExecuteAsync. Each callback runs only when its
 * error checks pass; otherwise OnNetworkingError is raised.
 */
using System;
using RestSharp;
using RenriTec.Model;
using RenriTec.Extensions;


namespace RenriTec.ServerInterface
{
    public class UserRESTStore : RESTStore
    {

        public void LoadUser(string userId, Action<User> callback)
        {
            var request = new RestRequest(Method.GET);
            request.Resource = String.Format("/users/{0}", userId);
            request.Initialize();
            this.ExecuteAsync<User>(request, (response, handle)=>UserLoaded(response, callback, userId));
        }
        
        public void LoadGodfather(Action<User> callback)
        {
            var request = new RestRequest(Method.GET);
            request.Resource = "/godfather";
            request.Initialize();
			// Unlike LoadUser, the user is handed on exactly as deserialized.
			this.ExecuteAsync<User>(request, (response, handle) => callback(response.Data));
        }

        private void UserLoaded(IRestResponse<User> response, Action<User> callback, string userId)
        {
            // Sets userId from the requested path, so the callback's user carries the id it was
            // asked for.
            response.Data.userId = userId;
            IntelligentLogger.LogDebug("User {0} loaded", response.Data.userId);
			callback (response.Data);
        }
    }
}
