/*
 * Loads the full profile of the locally stored user from the server and keeps it as CurrentUser.
 * The REST store is registered with the authentication controller, so its calls carry the
 * authenticator and authentication errors lead to a new sign-in.
 */
using RenriTec.DataAccess;
using RenriTec.Model;
using RenriTec.ServerInterface;
using System;

namespace RenriTec.Controllers
{
    public class UserController
    {
        private readonly UserDBStore userDbStore;

        public UserRESTStore UserStore { get; private set; }
        public User CurrentUser { get; private set; }

        public UserController(string dbPath, AuthenticationController authController)
        {
            UserStore = new UserRESTStore();
            userDbStore = new UserDBStore(dbPath);
            authController.HandleAuthenticationFor(UserStore);
        }

        /// <summary>
        /// Loads additons: Email & Club Data based on User Information in Database. 
        /// Can be accessed by looking at watching "CurrentUser" variable.
        /// </summary>
        /// <returns></returns>
        public bool LoadUserInfosByCurrentUser(Action<User> callback)
        {
            var user = userDbStore.GetUser();
            if (user != null && user.userId != null)
            {
                // True means only that the request was issued; CurrentUser is set inside the
                // callback before the caller's own callback runs. False, with no callback, when no
                // user row or no userId exists.
                UserStore.LoadUser(user.userId, (fulluser) => { CurrentUser = fulluser; callback(fulluser); });
                return true;
            }
            else
            {
                return false;
            }
        }

        public void LoadGodfather(Action<User> callback)
        {
            UserStore.LoadGodfather(callback);
        }
    }
}
