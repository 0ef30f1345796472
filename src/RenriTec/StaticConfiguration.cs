using System;
using System.Collections.Generic;
using RenriTec.Enums;

namespace RenriTec
{
    public static class StaticConfiguration
    {
        /// <summary>
        /// The setting BELSAZA_SERVER (for example "http://127.0.0.1:5080"), read once; when set it
        /// stands in for the scheme and host of every server address, unset they stay as written.
        /// </summary>
        public static readonly string BELSAZA_SERVER = Environment.GetEnvironmentVariable("BELSAZA_SERVER");

        /// <summary>
        /// Gives the address with BELSAZA_SERVER in place of its scheme and host, e.g.
        /// "https://tracking.example/api" becomes "http://127.0.0.1:5080/api".
        /// </summary>
        public static string ServerAddress(string address)
        {
            if (String.IsNullOrEmpty(BELSAZA_SERVER)) return address;
            int pathStart = address.IndexOf('/', address.IndexOf("//", StringComparison.Ordinal) + 2);
            return BELSAZA_SERVER.TrimEnd('/') + (pathStart < 0 ? "" : address.Substring(pathStart));
        }

        public const string challengeServerHost = "app-server.example";
        internal static readonly string AUTHORIZATION_ENDPOINT = ServerAddress("https://app-server.example/oauth/authorize");
        internal static readonly string TOKEN_ENDPOINT = ServerAddress("https://app-server.example/oauth/token");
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
