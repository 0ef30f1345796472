using System;
using System.Collections.Generic;
using RenriTec.Enums;

namespace RenriTec
{
    public static class StaticConfiguration
    {
        public const string challengeServerHost = "app-server.example";
        internal const string AUTHORIZATION_ENDPOINT = "https://app-server.example/oauth/authorize";
        internal const string TOKEN_ENDPOINT = "https://app-server.example/oauth/token";
        internal const string CLIENT_ID = "YOUR_CLIENT_ID";
        /// <summary>
        /// Both base URLs are built from challengeServerHost at compile time.
        /// </summary>
        public const string ChallengeServerBaseUrl = "https://" + challengeServerHost + "/api";
        public const string ChallengeTrackingServerBaseUrl = "https://" + challengeServerHost;
        public const int ChallengeLocalId = 1;

        internal const string REDIRECT_URI = "com.example.sportsapp://calback";
        internal const string JWT_SECRET = "YOUR_JWT_SECRET";

        /// <summary>
        /// Maps the server's activity names to ActivityType; keys are case-sensitive.
        /// </summary>
        public static readonly IDictionary<String, ActivityType> ThriceActivities = new Dictionary<String, ActivityType>()
        {
            {"Running", ActivityType.Running},
            {"Swimming", ActivityType.Swimming},
            {"Cycling", ActivityType.Cycling}
        };
    }
   
}
