/*
 * Builds the login and sign-up authenticators with identical settings: the configured client id,
 * no client secret, the "public read write" scope, the configured authorize, redirect and token
 * addresses, no username lookup and the non-native UI. The sign-up authenticator differs only by
 * the query parameter its subclass adds.
 */
using System;
using Xamarin.Auth;
using RenriTec;
namespace RenriTec.ServerInterface
{
    public class OAuthFactory
    {

        public static OAuth2Authenticator BuildAuthenticator()
        {
            return new OAuth2Authenticator(
                StaticConfiguration.CLIENT_ID,
                null,
                "public read write",
                new Uri(StaticConfiguration.AUTHORIZATION_ENDPOINT),
                new Uri(StaticConfiguration.REDIRECT_URI),
                new Uri(StaticConfiguration.TOKEN_ENDPOINT),
                null,
                false);
        }

        public static OAuth2Authenticator BuildSignUpAuthenticator()
        {
            return new OAuth2SignUpAuthenticator(
                StaticConfiguration.CLIENT_ID,
                null,
                "public read write",
                new Uri(StaticConfiguration.AUTHORIZATION_ENDPOINT),
                new Uri(StaticConfiguration.REDIRECT_URI),
                new Uri(StaticConfiguration.TOKEN_ENDPOINT),
                null,
                false);
        }
    }
}
