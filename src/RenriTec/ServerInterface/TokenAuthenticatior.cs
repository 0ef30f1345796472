using RestSharp.Authenticators;
using RestSharp;
using RenriTec.Extensions;


namespace RenriTec.ServerInterface
{
    /// <summary>
    /// Authenticates the user by using a given rails token. Should be used after a call to an api.
    /// </summary>
    public class TokenAuthenticatior : IAuthenticator
    {
        /// <summary>
        /// Write-only from outside, so the token can be replaced later but not read back.
        /// </summary>
        public string Token { private get; set;}

        /// <summary>
        /// Creates a new token authenticator with the given token to use for api calls
        /// </summary>
        /// <param name="token">Token to authenticate against backend</param>
        public TokenAuthenticatior(string token)
        {
            Token = token;
        }


        /// <summary>
        /// Authenticate against backend by adding a auth_token to authenticate the user
        /// </summary>
        /// <param name="client">Client to call</param>
        /// <param name="request">Request to call backend with</param>
        public void Authenticate(IRestClient client, IRestRequest request)
        {
            AddSecurityToken (request);
        }

        /// <summary>
        /// Adds the user token to the request allowing the user to be authenticated against the backend
        /// </summary>
        /// <param name="request">Request to authenticate</param>
        private void AddSecurityToken(IRestRequest request){

			// Sent as a query parameter, so the token appears in every request url.
			request.AddGetParam ("auth_token", Token);
        }
    }
}
