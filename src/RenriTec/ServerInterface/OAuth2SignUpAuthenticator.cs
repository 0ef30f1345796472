/*
 * OAuth2 authenticator that builds the same authorization URL as its base class, with an added
 * "flow=sign_up" query parameter; the constructors only forward to the base class.
 */
using System;
using Xamarin.Auth;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace RenriTec.ServerInterface
{
    public class OAuth2SignUpAuthenticator : OAuth2Authenticator
    {
        public OAuth2SignUpAuthenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl, GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI=false)
            : base(clientId, scope, authorizeUrl, redirectUrl, getUsernameAsync, isUsingNativeUI)
        {
        }

        public OAuth2SignUpAuthenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl, GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false)
            : base(clientId, clientSecret, scope, authorizeUrl, redirectUrl, accessTokenUrl, getUsernameAsync, isUsingNativeUI)
        {
        }

        public override Task<Uri> GetInitialUrlAsync(Dictionary<string, string> custom_query_parameters = null)
        {
            // A caller-supplied dictionary is changed in place, and if it already holds a "flow"
            // key, Add throws ArgumentException before any URL is built.
            if (custom_query_parameters == null) custom_query_parameters = new Dictionary<string, string>();
            custom_query_parameters.Add("flow", "sign_up");
            return base.GetInitialUrlAsync(custom_query_parameters);
        }

    }
}
