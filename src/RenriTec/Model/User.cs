/*
 * Describes a user that is both read from JSON and stored in SQLite. Under OptIn, Newtonsoft
 * touches only members marked JsonProperty, while sqlite-net skips those marked Ignore. Kilometer
 * totals arrive in private fields and are exposed through properties that round them. The image
 * URL properties derive their value from the nested Avatar, Brand and country data.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace RenriTec.Model
{
    [JsonObject(MemberSerialization.OptIn)]
    public class User
    {
        [PrimaryKey, AutoIncrement, Column("id")]
        public int id { get; set; }

        /// <summary>
        /// Maps to the userid column that MigrationBuild12 adds; it has no JsonProperty, so JSON
        /// never sets it.
        /// </summary>
        [Column("userid")]
        public string userId { get; set; }
   
        [JsonProperty("name"), Ignore]
        public string Name { get; set; }

        [JsonProperty("prename"),Ignore]
        public string Prename { get; set; }

        [JsonProperty("email"), Column("email")]
        public string Email { get; set; }

        [JsonProperty("password"), Column("password")]
        public string Password { get; set; }

        /// <summary>
        /// Newtonsoft fills these private fields because they carry JsonProperty.
        /// </summary>
        [JsonProperty("total_km")]
        private double totalKilometerCounter;

        [JsonProperty("total_km_running")]
        private double totalKilometerRunning;

        [JsonProperty("total_km_swimming")]
        private double totalKilometerSwimming;

        [JsonProperty("total_km_Cycling")]
        private double totalKilometerCycling;

        [JsonProperty("god_father_km")]
        private double godfatherKilometerCounter;

        [JsonProperty("country")]
        private string country;

        [JsonProperty("country_code")]
        private string countryCode;

        [JsonProperty("avatar")]
        public Avatar Avatar;

        [JsonProperty("brand")]
        public Brand Brand;
        
        /// <summary>
        /// Stored locally only; without JsonProperty it is neither read from nor written to JSON.
        /// </summary>
        [Column("token")]
        public string token { get; set; }

        [JsonProperty("activities"),Ignore]
        public IList<RenriTec.Model.UserActivity> Activities { get; set; }

        /// <summary>
        /// Separate from the private countryCode field, which is what JSON sets and what
        /// CountryImageUrl reads.
        /// </summary>
        [Ignore]
        public string CountryCode { get; set; }

        [Ignore]
        public string ImageUrl
        {
            get
            {
                // Returns null when either Avatar or its avatar member is missing, rather than
                // throwing.
                if (Avatar!=null && Avatar.avatar != null)
                {
                    return Avatar.avatar.Url;
                }
                return null;
            }
        }

        [Ignore]
        public string BrandImageUrl
        {
            get
            {
                if (Brand != null && Brand.Logo != null)
                {
                    return Brand.Logo.URL;
                }
                return null;
            }
        }

        [Ignore]
        public string CountryImageUrl
        {
            get
            {
                if (countryCode != null)
                {
                    return StaticConfiguration.ServerAddress($"https://flags-cdn.example/country_flags/{countryCode}.gif");
                }
                return null;
            }
        }
        
        [Ignore]
        public double TotalKilometerCounter { get { return Math.Round(totalKilometerCounter, 0); } set { totalKilometerCounter = value; } }

        [Ignore]
        public double GodfatherKilometerCounter { get { return Math.Round(godfatherKilometerCounter, 0); } set { godfatherKilometerCounter = value; } }
        
        [Ignore]
        public double runKilometerCounter { get { return Math.Round(totalKilometerRunning, 0); } set { totalKilometerRunning = value; } }

        [Ignore]
        public double swimKilometerCounter { get { return Math.Round(totalKilometerSwimming, 0); } set { totalKilometerSwimming = value; } }

        [Ignore]
        public double cycleKilometerCounter { get { return Math.Round(totalKilometerCycling, 0); } set { totalKilometerCycling = value; } }


    }
}
