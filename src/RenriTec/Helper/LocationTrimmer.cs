using System;
using Android.Locations;

namespace RenriTec.Helper
{
    /// <summary>
    /// Shortens "address, city postal" location strings that end in a fixed-length date.
    /// </summary>
    public class LocationTrimmer
    {
        #region Constructor

        public LocationTrimmer()
        {
        }

        #endregion

        /// <summary>
        /// Trims the date of location (address) to max length
        /// If date is shorter than maxLength, it will be returned unchanged.
        /// If it is longer, it will be trimmed to the number of chars
        /// </summary>
        /// <returns>The location date.</returns>
        /// <param name="locationDate">Location date.</param>
        public string TrimLocationDate(string locationDate, int lengthDate, int maxLenght)
        {
            // The string is trimmed only when it is longer than maxLenght; the date suffix of
            // lengthDate characters is always kept.
            if (locationDate.Length > maxLenght)
            {
                try
                {
                    string resultAddress = "";
                    string date = locationDate.Substring(locationDate.Length - lengthDate);
                    string address = locationDate.Substring(0, locationDate.Length - lengthDate);

                    // For example, a length of 50 with maxLenght 40 gives 10 to remove from the
                    // address part.
                    var charsToReduce = locationDate.Length - maxLenght;

                    // address consists of: "addressline, city postalcode". We want to cut on border of addressline and city. 
                    var addressParts = address.Split(',');
                    // Exactly one comma is required for the street and city split; any other count
                    // cuts from the end of the address.
                    if (addressParts.Length == 2)
                        resultAddress = TrimSmartWithStreetAndCity(charsToReduce, addressParts);
                    else
                        resultAddress = TrimSimple(address, charsToReduce);


                    string resultString = resultAddress + date;
                    return resultString;
                }
                catch
                {
                    // If lengthDate is larger than the string or a Substring fails, the input is
                    // returned unchanged.
                    return locationDate;
                }
            }
            else
            {
                return locationDate;
            }
        }

        /// <summary>
        /// Trims the location part smart. Cuts on border of addressline and city.
        /// </summary>
        /// <returns>The trimmed location.</returns>
        /// <param name="locationParts">Location parts.</param>
        /// <param name="charsToReduce">Chars to reduce.</param>
        private string TrimSmartWithStreetAndCity(int charsToReduce, string[] locationParts)
        {
            string resultString = "";
            string addressLine = locationParts[0];
            string cityLine = locationParts[1];

            // When the street is long enough, only the street is shortened and the comma is kept.
            if (charsToReduce <= addressLine.Length)
            {
                addressLine = addressLine.Substring(0, addressLine.Length - charsToReduce);
                resultString = addressLine + "," + cityLine;
            }
            else
            {
                // Otherwise the street and its comma are dropped, and the rest is cut from the
                // city; Substring(1, …) also skips the space after the comma.
                charsToReduce = charsToReduce - addressLine.Length;
                // -1 for ","
                charsToReduce--;
                cityLine = cityLine.Substring(1, cityLine.Length - charsToReduce);
                resultString = cityLine;
            }

            return resultString;
        }

        /// <summary>
        /// Trims the location part simple. Cuts anywhere
        /// </summary>
        /// <returns>The trimmed location part.</returns>
        /// <param name="locationPart">Location part.</param>
        /// <param name="charsToReduce">Chars to reduce.</param>
        private string TrimSimple(String locationPart, int charsToReduce)
        {
            return locationPart.Substring(0, locationPart.Length - charsToReduce);
        }
    }
}
