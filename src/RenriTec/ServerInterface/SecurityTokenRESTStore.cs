using System;
using RenriTec.Model;
using RestSharp;
using RenriTec.ServerInterface;
using RenriTec.Extensions;


namespace RenriTec.ServerInterface
{
    public class SecurityTokenRESTStore : RESTStore
    {
        #region methods and members

        /// <summary>
        /// Only one callback is held per instance: a second Authenticate before the first answer
        /// redirects the first result.
        /// </summary>
        private Action<bool, SecurityToken> currentCallback;
        // Authenticates a user against the backend
        public void Authenticate(User user, Action<bool, SecurityToken> callback)
        {
            this.currentCallback = callback;
            var request = new RestRequest (Method.POST);
            // connect to tokens api and generate token
            request.Resource = "/tokens";
            // Initialize is an extension method from RenriTec.Extensions; it is called before the
            // body is added.
            request.Initialize ();
            request.AddBody (user);
            // No error callback is passed, so failures reach only OnNetworkingError and this
            // callback never runs for them.
            this.ExecuteAsync<SecurityToken>(request, SecurityTokenInitialized);
        }

        // gets called when a security token is returned by the server
        private void SecurityTokenInitialized(IRestResponse<SecurityToken> response, RestRequestAsyncHandle handle){
			// Always reports true: this is reached only after DoErrorHandling passed, though Data
			// may still be null if parsing failed.
			this.currentCallback (true, response.Data);
		}

        #endregion

    }
}
