/*
 * Describes a challenge read from JSON: its title, description, thumbnail URL, category, location
 * and start time. Equals and GetHashCode compare only id, so two instances with the same id match
 * in sets and lookups. The start time is shown in local time and compared with the current UTC
 * time to decide whether an attempt may start now.
 */
using System;
using Newtonsoft.Json;
using System.ComponentModel;

namespace RenriTec.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Challenge
    {
        public Challenge()
        {
            // Without an id in the JSON the value stays -1, not 0; DefaultValue(-1) marks -1 as
            // the default that Json.NET's ignore-default handling leaves out when writing.
            id = -1;
        }

        [JsonProperty("id"), DefaultValue(-1)]
        public int id { get; set; }
        [JsonProperty("title")]
        public string title { get; set; }
        [JsonProperty("description")]
        public string description { get; set; }
        [JsonProperty("thumb")]
        public string imageUrl { get; set; }
        [JsonProperty("category_id")]
        public int category { get; set; }
        [JsonProperty("location")]
        public Location location { get; set; }
        [JsonProperty("start_time")]
        public DateTime startTime { get; set; }

        public string StartTimeAsFormatedString
        {
            get
            {
                var date = startTime;
                // startTime is read as UTC, and ToLocalTime converts it: 14:30 UTC in a UTC+2 zone
                // is formatted as "dd MMM 16:30".
                date = date.ToLocalTime();
                return date.ToString("dd MMM HH':'mm");
            }
        }

        public override string ToString()
        {
            return string.Format("[Challenge: id={0}, title={1}, imageUrl={2}, startTime={3}, location={4}]", id, title, imageUrl, startTime, location);
        }

        /// <summary>
        /// Returns a value that treats this object and the challenge ids equal
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return id;
        }

        /// <summary>
        /// Return result of challenge id comparison
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            Challenge challengeAs = obj as Challenge;

            if (challengeAs == null)
                return false;

            return this.id == challengeAs.id;
        }


        public bool IsOutOfChallengeStartTimeRange()
        {
            // A positive difference means the start is still ahead. A start 130 minutes from now
            // gives 130 > 121, which is out of range. A start 120 minutes ago gives -120, which is
            // in range.
            var diffStart = this.startTime.Subtract(DateTime.Now.ToUniversalTime());

            // we'll allow to start about two hours earlier or later
            if (diffStart.TotalMinutes > 121 || diffStart.TotalMinutes < -121)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}
