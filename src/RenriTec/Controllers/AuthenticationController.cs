/*
 * Keeps the signed-in account on a shared authenticator, stores the matching user row locally, and
 * reacts to authentication failures from REST stores. HandleAuthenticationFor puts the
 * authenticator on a store's client and subscribes to its networking errors. When one of those
 * errors is a NotAuthenticatedException, the account is cleared and NotSignedIn is raised so the
 * app can sign in again. SignIn and Initialize fill the authenticator's account, and ClearAccount
 * empties it together with the user table and the secure-storage entry.
 */
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using RenriTec.ServerInterface;
using RenriTec.DataAccess;
using RenriTec.Model;
using Xamarin.Auth;
using OAuth2Authenticator = Xamarin.Auth.OAuth2Authenticator;
using Xamarin.Essentials;

namespace RenriTec.Controllers
{
    public class AuthenticationController
    {
        private UserDBStore userDbStore;
        private BelsaZaOAuthAuthenticator authenticator;

        /// <summary>
        /// Raised when the user is not signed in and needs to.
        /// </summary>
        public event Action NotSignedIn;

        /// <summary>
        /// Raised when signin fails for example due networkproblems
        /// </summary>
        public event Action AuthenticationFailed;

        /// <summary>
        /// Raised when signin was successful.
        /// </summary>
        public event Action AuthenticationSuccessful;

        public event Action<Exception> OnNetworkingException;

        /// <summary>
        /// Signed in means only that the authenticator holds an account; the token's validity isn't
        /// checked here.
        /// </summary>
        public bool IsSignedIn { get { return authenticator.UserAccount != null; } }

        public AuthenticationController(string dbPath, OAuth2Authenticator oAuth)
        {
            authenticator = new BelsaZaOAuthAuthenticator(oAuth);
            userDbStore = new UserDBStore(dbPath);
        }

        public void HandleAuthenticationFor(RESTStore restStore)
        {
            restStore.RestClient.Authenticator = authenticator;
            restStore.OnNetworkingError += HandleAuthenticationException;
        }

        public async System.Threading.Tasks.Task SignIn(Account account)
        {
            // The authenticator resolves the account into a User, which is saved to the database
            // only after that call completes.
            User user = await authenticator.SetAccount(account);
            userDbStore.CreateOrUpdate(user);
        }

        internal async System.Threading.Tasks.Task Initialize()
        {
            await authenticator.ReloadAccount();
        }

        private bool ClearAccount()
        {
            userDbStore.DeleteAll();
            authenticator.UserAccount = null;
            return SecureStorage.Remove("belsaza_account");
        }

        public void SignOut()
        {
            ClearAccount();
        }

        void HandleAuthenticationException(Exception ex)
        {
            if (ex is NotAuthenticatedException)
            {
                IntelligentLogger.LogDebug("Got AuthenticationException, so wrong user credentials are given or token not valid anymore. Call not signed in event to perform a new signin");
                // The account is cleared only when someone listens for NotSignedIn; with no
                // handler it stays in place and only a log line is written. Other exception types
                // are ignored here.
                if (NotSignedIn != null)
                {
                    ClearAccount();
                    NotSignedIn.Invoke();
                }
                else
                {
                    IntelligentLogger.LogDebug("No handler was registred to hande authentication exception");
                }
            }
        }
    }
}
