// Stand-in for the app's server data: what it stores, in memory (seeded from seed.json, the rest from
// requests), and the answers computed from it (a user's totals and activity rows from the attempts stored).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace BelsaZa.Server
{
    public class ServerData
    {
        readonly object gate = new object();
        readonly List<JsonObject> users = new List<JsonObject>();
        readonly List<JsonObject> challenges = new List<JsonObject>();
        readonly List<JsonObject> attempts = new List<JsonObject>();

        public ServerData(string seedPath)
        {
            Seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
            var godfather = Seed["godfather"].DeepClone().AsObject();
            godfather["id"] = 1;
            users.Add(godfather);
        }

        public JsonObject Seed { get; }

        public JsonArray Activities => Seed["activities"].AsArray();

        public JsonObject FindUser(string email)
        {
            lock (gate) return users.FirstOrDefault(u => string.Equals((string)u["email"], email, StringComparison.OrdinalIgnoreCase));
        }

        public JsonObject UserById(int id)
        {
            lock (gate) return users.FirstOrDefault(u => (int)u["id"] == id);
        }

        /// <summary>A new account gets the seed's godfather, and his country and brand.</summary>
        public JsonObject AddUser(string prename, string name, string email, string password)
        {
            lock (gate)
            {
                var godfather = users[0];
                var user = new JsonObject
                {
                    ["id"] = users.Count + 1, ["prename"] = prename, ["name"] = name, ["email"] = email, ["password"] = password,
                    ["godfather_id"] = godfather["id"].DeepClone(), ["country"] = godfather["country"].DeepClone(),
                    ["country_code"] = godfather["country_code"].DeepClone(), ["brand"] = godfather["brand"].DeepClone()
                };
                users.Add(user);
                return user;
            }
        }

        public int AddChallenge(JsonObject challenge)
        {
            lock (gate)
            {
                challenge["id"] = challenges.Count + 1;
                challenge["thumb"] ??= "/images/default_images/achievement_description/phone_default.png";
                challenges.Add(challenge);
                return challenges.Count;
            }
        }

        public JsonObject FindChallenge(int id)
        {
            lock (gate) return challenges.FirstOrDefault(c => (int)c["id"] == id);
        }

        /// <summary>A category's challenges: nearest first when a position is given, else by start time.</summary>
        public JsonArray Challenges(int categoryId, double? latitude, double? longitude)
        {
            lock (gate)
            {
                var found = challenges.Where(c => ((int?)c["category_id"] ?? 0) == categoryId);
                found = latitude.HasValue && longitude.HasValue
                    ? found.OrderBy(c => Kilometers(latitude.Value, longitude.Value, Number(c["location"], "latitude"), Number(c["location"], "longitude")))
                    : found.OrderBy(c => (DateTime?)c["start_time"]);
                return new JsonArray(found.Select(c => c.DeepClone()).ToArray());
            }
        }

        public int AddAttempt(JsonObject attempt, JsonObject user, int? challengeId)
        {
            lock (gate)
            {
                attempt["id"] = attempts.Count + 1;
                attempt["user_id"] = user["id"].DeepClone();
                attempt["challenge_id"] = challengeId;
                attempt["records"] = new JsonArray();
                attempts.Add(attempt);
                return attempts.Count;
            }
        }

        /// <summary>False when the attempt is unknown or not the user's.</summary>
        public bool AddRecords(int attemptId, JsonObject user, JsonArray records)
        {
            lock (gate)
            {
                var attempt = attempts.FirstOrDefault(a => (int)a["id"] == attemptId && (int)a["user_id"] == (int)user["id"]);
                if (attempt == null) return false;
                foreach (var record in records ?? new JsonArray())
                    attempt["records"].AsArray().Add(record.DeepClone());
                return true;
            }
        }

        /// <summary>The user as the app reads it, with totals and activity rows computed from the attempts stored.</summary>
        public JsonObject UserJson(JsonObject user, string host)
        {
            lock (gate)
            {
                int id = (int)user["id"];
                var mine = AttemptsOf(id);
                double KmOf(string activity) => mine.Where(a => ActivityName(a) == activity).Sum(Kilometers);
                double godchildrenKm = users.Where(u => (int?)u["godfather_id"] == id).Sum(u => AttemptsOf((int)u["id"]).Sum(Kilometers));
                string logo = host + (string)user["brand"]?["logo"];
                return new JsonObject
                {
                    ["name"] = (string)user["name"], ["prename"] = (string)user["prename"], ["email"] = (string)user["email"],
                    ["total_km"] = mine.Sum(Kilometers), ["total_km_running"] = KmOf("Running"),
                    ["total_km_swimming"] = KmOf("Swimming"), ["total_km_Cycling"] = KmOf("Cycling"),
                    ["god_father_km"] = mine.Sum(Kilometers) + godchildrenKm,
                    ["country"] = (string)user["country"], ["country_code"] = (string)user["country_code"],
                    ["avatar"] = new JsonObject
                    {
                        ["avatar"] = new JsonObject
                        {
                            ["url"] = "/images/default_images/avatar/default.jpg",
                            ["profile"] = new JsonObject { ["url"] = "/images/default_images/avatar/profile_default.jpg" },
                            ["thumb"] = new JsonObject { ["url"] = "/images/default_images/avatar/thumb_default.jpg" }
                        }
                    },
                    ["brand"] = new JsonObject
                    {
                        ["name"] = (string)user["brand"]?["name"], ["big"] = (bool?)user["brand"]?["big"] ?? false,
                        ["logo"] = new JsonObject { ["url"] = logo, ["thumb"] = new JsonObject { ["url"] = logo }, ["phone"] = new JsonObject { ["url"] = logo } }
                    },
                    ["activities"] = new JsonArray(mine.GroupBy(ActivityName).Select(g => (JsonNode)new JsonObject
                    {
                        ["activity_type"] = g.Key, ["total_activity_km"] = g.Sum(Kilometers), ["duration"] = g.Sum(Seconds),
                        ["is_mandatory_time"] = (bool?)ActivityNamed(g.Key)?["is_mandatory_time"] ?? false,
                        ["is_mandatory_mileage"] = (bool?)ActivityNamed(g.Key)?["is_mandatory_mileage"] ?? false
                    }).ToArray())
                };
            }
        }

        /// <summary>The tracking web page: every attempt stored, newest first.</summary>
        public string TrackingPage()
        {
            lock (gate)
            {
                var rows = attempts.AsEnumerable().Reverse().Select(a => "<tr><td>" + WebUtility.HtmlEncode((string)UserById((int)a["user_id"])["prename"])
                    + "</td><td>" + WebUtility.HtmlEncode(ActivityName(a)) + "</td><td>" + Kilometers(a).ToString("0.00") + " km</td><td>"
                    + WebUtility.HtmlEncode((string)a["participated_at"]) + "</td></tr>");
                return "<!DOCTYPE html><html><head><title>BelsaZa tracking</title></head><body><h1>BelsaZa tracking</h1>"
                    + "<table><tr><th>Athlete</th><th>Activity</th><th>Distance</th><th>Date</th></tr>" + string.Concat(rows) + "</table></body></html>";
            }
        }

        List<JsonObject> AttemptsOf(int userId) => attempts.Where(a => (int)a["user_id"] == userId).ToList();

        JsonNode ActivityNamed(string name) => Activities.FirstOrDefault(x => (string)x["name"] == name);

        string ActivityName(JsonObject attempt) =>
            (string)Activities.FirstOrDefault(x => (int)x["id"] == ((int?)attempt["activity_id"] ?? 0))?["name"] ?? (string)attempt["activity_type"] ?? "Other";

        /// <summary>The fixes of a tracked attempt that were not filtered out, in time order.</summary>
        static List<JsonNode> Fixes(JsonObject attempt) =>
            attempt["records"].AsArray().Where(r => !((bool?)r["filtered"] ?? false)).OrderBy(r => (DateTime)r["client_time"]).ToList();

        /// <summary>A manual attempt's distance (m), else the length of its tracked fixes.</summary>
        static double Kilometers(JsonObject attempt)
        {
            double distance = Number(attempt, "distance");
            if (distance > 0) return distance / 1000;
            var fixes = Fixes(attempt);
            return fixes.Zip(fixes.Skip(1), (p, q) => Kilometers(Number(p, "latitude"), Number(p, "longitude"), Number(q, "latitude"), Number(q, "longitude"))).Sum();
        }

        /// <summary>A manual attempt's duration (s), else the time from its first to its last fix.</summary>
        static int Seconds(JsonObject attempt)
        {
            int duration = (int?)attempt["duration"] ?? 0;
            if (duration > 0) return duration;
            var fixes = Fixes(attempt);
            return fixes.Count < 2 ? 0 : (int)((DateTime)fixes[^1]["client_time"] - (DateTime)fixes[0]["client_time"]).TotalSeconds;
        }

        static double Number(JsonNode node, string key) => (double?)node?[key] ?? 0;

        /// <summary>Great-circle distance (haversine) in km.</summary>
        static double Kilometers(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            double h = Math.Pow(Math.Sin(Radians(latitude2 - latitude1) / 2), 2)
                + Math.Cos(Radians(latitude1)) * Math.Cos(Radians(latitude2)) * Math.Pow(Math.Sin(Radians(longitude2 - longitude1) / 2), 2);
            return 2 * 6371.0 * Math.Asin(Math.Sqrt(h));
        }
    }
}
