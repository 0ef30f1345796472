/*
 * Holds the signed-in account used for REST calls and keeps it in step with secure storage. Tokens
 * arrive from the Xamarin.Auth login flow or from SetAccount, and both paths go through
 * ValidateAndSaveAccount: it checks the access token as a JWT, sets UserAccount, then writes the
 * account as JSON under "belsaza_account". ReloadAccount restores that account on start.
 * Authenticate adds a bearer header to each request, first refreshing the token once its stored
 * lifetime has passed.
 */
using JWT;
using JWT.Algorithms;
using JWT.Serializers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenriTec;
using RenriTec.Controllers;
using RenriTec.Model;
using RenriTec.ServerInterface;
using Xamarin.Auth;
using OAuth2Authenticator = Xamarin.Auth.OAuth2Authenticator;
using Xamarin.Essentials;

namespace RenriTec.ServerInterface
{
    public class BelsaZaOAuthAuthenticator : IAuthenticator
    {

        public OAuth2Authenticator Authenticator { get; private set; }

        /// <summary>
        /// Null while no account is loaded; otherwise the account's "access_token" property.
        /// </summary>
        public string AccessToken { get { return UserAccount?.Properties["access_token"]; } }

        public Account UserAccount { get; set; }



        public BelsaZaOAuthAuthenticator(OAuth2Authenticator authenticator)
        {
            Authenticator = authenticator;
            Authenticator.Error += Authenticator_Error;
            // Failures here are only written to the console and nothing is rethrown. A flow that
            // ends without authentication goes to the same handler as an explicit error.
            Authenticator.Completed += (completionSender, eventArgs) =>
            {
                if (eventArgs.IsAuthenticated)
                {
                    try
                    {
                        var accountChange = UpdateAccount(eventArgs.Account);
                        // Blocks the event handler until the token is validated and stored, so
                        // UserAccount is set by the time the handler returns.
                        accountChange.Wait();
                        if (accountChange.IsFaulted)
                        {
                            throw accountChange.Exception;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.Write(e.Message);
                        Console.WriteLine("");
                        Console.Write(e.StackTrace);
                        Console.WriteLine("");
                    }
                }
                else
                {
                    Authenticator_Error(this, new AuthenticatorErrorEventArgs(new AuthenticationException()));
                }
            };

        }



        private void Authenticator_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            Console.WriteLine(e.Message);
        }


        #region Authentication handling


        /// <summary>
        /// Reads storage only when no account is in memory. Returns true also when nothing is
        /// stored, and false only when reading or deserializing throws.
        /// </summary>
        public async Task<bool> ReloadAccount()
        {
            try
            {
                if (UserAccount == null)
                {
                    string accountJson = await SecureStorage.GetAsync("belsaza_account");
                    if (accountJson != null) UserAccount = JsonConvert.DeserializeObject<Account>(accountJson);
                }

            }
            catch (Exception e)
            {
                Console.Write(e.Message);
                Console.WriteLine("");
                Console.Write(e.StackTrace);
                Console.WriteLine("");
                return false;
            }

            return true;
        }

        public async Task<User> SetAccount(Account account)
        {
            await UpdateAccount(account);
            return GetUser();
        }

        /// <summary>
        /// Throws when the token's signature does not match JWT_SECRET or, with verification on,
        /// when its time claims are out of range; on success it returns nothing.
        /// </summary>
        public void ValidateAccount(Account account)
        {
            IJsonSerializer serializer = new JsonNetSerializer();
            IDateTimeProvider provider = new UtcDateTimeProvider();
            IJwtValidator validator = new JwtValidator(serializer, provider);
            IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
            IJwtDecoder decoder = new JwtDecoder(serializer, validator, urlEncoder);
            decoder.Decode(account.Properties["access_token"], StaticConfiguration.JWT_SECRET,true);
        }

        /// <summary>
        /// Verifies the token as ValidateAccount does, then builds a User from the "user" claim
        /// object, whose name, first_name, id and email fields must all be present.
        /// </summary>
        public User GetUser()
        {
            if (AccessToken == null) return null;
            IJsonSerializer serializer = new JsonNetSerializer();
            IDateTimeProvider provider = new UtcDateTimeProvider();
            IJwtValidator validator = new JwtValidator(serializer, provider);
            IBase64UrlEncoder urlEncoder = new JwtBase64UrlEncoder();
            IJwtDecoder decoder = new JwtDecoder(serializer, validator, urlEncoder);
            var jwtDecodeResult = decoder.DecodeToObject<IDictionary<string, object>>(AccessToken, StaticConfiguration.JWT_SECRET, true);
            JContainer user = (JContainer)jwtDecodeResult["user"];
            return new User {
                Name = user["name"].ToString(),
                Prename = user["first_name"].ToString(),
                userId = user["id"].ToString(),
                Email = user["email"].ToString()
                

            };
        }

        

        /// <summary>
        /// Needs a loaded UserAccount carrying refresh_token, expires_in and created_at. Any
        /// refresh runs synchronously before the header is added, so the request carries the new
        /// token; a failed refresh throws NotAuthenticatedException out of this call.
        /// </summary>
        public void Authenticate(IRestClient client, IRestRequest request)
        {
            string refreshToken = UserAccount.Properties["refresh_token"];
            var expired = AccountExpired();
            if (expired)
            {
                RefreshAccessToken(refreshToken);
            }
            request.AddHeader("Authorization", "Bearer " + AccessToken);
        }


        /// <summary>
        /// Sends a refresh_token grant with the client id and stores the token response as a new
        /// Account with an empty username, so that response is what AccountExpired reads next.
        /// </summary>
        private void RefreshAccessToken(string refreshToken)
        {
            var data = new Dictionary<string, string>() { { "refresh_token", refreshToken }, { "client_id", Authenticator.ClientId }, { "grant_type", "refresh_token" } };
            try
            {
                var tokenTask = Authenticator.RequestAccessTokenAsync(data);
                tokenTask.Wait();
                Account updatedAccount = new Account("", tokenTask.Result); 
                var accountChange = UpdateAccount(updatedAccount);
                accountChange.Wait();

            }
            catch (Exception e)
            {
                System.Console.WriteLine("Could not fetch Refresh token");
                throw new NotAuthenticatedException("Could not fetch Refresh token", e);
            }
        }

        /// <summary>
        /// Compares in Unix seconds: with created_at 1000 and expires_in 3600 the token counts as
        /// expired only once the current time passes 4600, so at exactly 4600 it is still used.
        /// </summary>
        private bool AccountExpired()
        {
            UtcDateTimeProvider provider = new UtcDateTimeProvider();
            long utcNow = new DateTimeOffset(provider.GetNow()).ToUnixTimeSeconds();
            int expiresIn = int.Parse(UserAccount.Properties["expires_in"]);
            long createdAt = long.Parse(UserAccount.Properties["created_at"]);
            if ((createdAt + expiresIn) < utcNow)
            {
                return true;
            }
            return false;
        }

        private async Task UpdateAccount(Account account) => await ValidateAndSaveAccount(account);

        /// <summary>
        /// Validation runs first and throws on a bad token, which leaves the previous UserAccount
        /// and its stored copy untouched.
        /// </summary>
        private async Task ValidateAndSaveAccount(Account account)
        {
            ValidateAccount(account);
            UserAccount = account;
            var json = JsonConvert.SerializeObject(account);
            await SecureStorage.SetAsync("belsaza_account", json);

        }

        #endregion

    }
}
