// Stand-in for Xamarin.Auth (not served here): the OAuth 2 authorization-code client the app signs in with.
// GetInitialUrlAsync builds the authorize URL, RequestAccessTokenAsync posts to the token URL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Auth
{
    public delegate Task<string> GetUsernameAsyncFunc(IDictionary<string, string> accountProperties);

    public class Account
    {
        [JsonConstructor]
        public Account(string username, IDictionary<string, string> properties)
        {
            Properties = new Dictionary<string, string>(properties ?? new Dictionary<string, string>());
        }

        public Dictionary<string, string> Properties { get; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) => Account = account;
        public Account Account { get; }
        public bool IsAuthenticated => Account != null;
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(Exception exception) => Message = exception.Message;

        public string Message { get; }
    }

    public class OAuth2Authenticator
    {
        static readonly HttpClient http = new HttpClient();
        readonly string clientSecret;
        readonly string scope;

        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl, GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false)
            : this(clientId, null, scope, authorizeUrl, redirectUrl, null, getUsernameAsync, isUsingNativeUI)
        {
        }

        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl, GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false)
        {
            ClientId = clientId;
            this.clientSecret = clientSecret;
            this.scope = scope;
            AuthorizeUrl = authorizeUrl;
            RedirectUrl = redirectUrl;
            AccessTokenUrl = accessTokenUrl;
        }

        public string ClientId { get; }
        internal Uri AuthorizeUrl { get; }
        internal Uri RedirectUrl { get; }
        internal Uri AccessTokenUrl { get; }
        internal string RequestState { get; } = Guid.NewGuid().ToString("N");

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        public virtual Task<Uri> GetInitialUrlAsync(Dictionary<string, string> custom_query_parameters = null)
        {
            var query = new Dictionary<string, string>
            {
                { "client_id", ClientId },
                { "redirect_uri", RedirectUrl.AbsoluteUri },
                { "scope", scope },
                { "response_type", "code" },
                { "state", RequestState }
            };
            foreach (var parameter in custom_query_parameters ?? new Dictionary<string, string>())
                query[parameter.Key] = parameter.Value;
            string queryString = string.Join("&", query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            return Task.FromResult(new Uri(AuthorizeUrl.AbsoluteUri + (AuthorizeUrl.Query.Length > 0 ? "&" : "?") + queryString));
        }

        public async Task<IDictionary<string, string>> RequestAccessTokenAsync(IDictionary<string, string> queryValues)
        {
            var form = new Dictionary<string, string>(queryValues);
            if (clientSecret != null) form["client_secret"] = clientSecret;
            var response = await http.PostAsync(AccessTokenUrl, new FormUrlEncodedContent(form)).ConfigureAwait(false);
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var values = JObject.Parse(body).Properties().ToDictionary(p => p.Name, p => p.Value.ToString());
            if (values.ContainsKey("error"))
                throw new AuthException(values.TryGetValue("error_description", out var description) ? description : values["error"]);
            if (!values.ContainsKey("access_token"))
                throw new AuthException("Expected access_token in access token response, but did not receive one.");
            return values;
        }

        /// <summary>The intent of the sign-in screen (AuthenticatorActivity) that runs this authenticator's browser flow.</summary>
        public Android.Content.Intent GetUI(Android.Content.Context context) => AuthenticatorActivity.For(context, this);

        /// <summary>The sign-in screen calls these when the browser flow ends.</summary>
        internal void OnSucceeded(Account account) => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        internal void OnError(Exception exception) => Error?.Invoke(this, new AuthenticatorErrorEventArgs(exception));
    }

    public class AuthException : Exception
    {
        public AuthException(string message) : base(message) { }
    }
}
