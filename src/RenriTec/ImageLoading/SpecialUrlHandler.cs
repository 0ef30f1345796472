/*
 * Rewrites known relative default-image paths into full server addresses and leaves every other
 * image address as given. A static constructor fills a fixed lookup table once, before first use.
 * ReplaceUrlIfNecessary looks the input up exactly and, on a hit, passes the stored address
 * through StaticConfiguration.ServerAddress, so a configured BELSAZA_SERVER replaces its scheme
 * and host.
 */
using System.Collections.Generic;

namespace RenriTec.ImageLoading
{
    public class SpecialUrlHandler
    {
        private static Dictionary<string, string> specialUrls;
        /// <summary>
        /// The "/images/..." and "/assets/..." spellings of each default image map to the same
        /// "/images/..." address; Dictionary.Add throws on a repeated key, so each path may appear
        /// only once.
        /// </summary>
        private static void InitializeExceptionURLS()
        {
            
            specialUrls.Add("/images/default_images/achievement_description/phone_default.png",
"https://app-server.example/images/default_images/achievement_description/phone_default.png");
            specialUrls.Add("/assets/default_images/achievement_description/phone_default.png",
"https://app-server.example/images/default_images/achievement_description/phone_default.png");
            specialUrls.Add("/assets/default_images/avatar/default.jpg",
"https://app-server.example/images/default_images/avatar/default.jpg");
            specialUrls.Add("/images/default_images/avatar/default.jpg",
"https://app-server.example/images/default_images/avatar/default.jpg");
            specialUrls.Add("/assets/default_images/avatar/profile_default.jpg",
"https://app-server.example/images/default_images/avatar/profile_default.jpg");
            specialUrls.Add("/images/default_images/avatar/profile_default.jpg",
"https://app-server.example/images/default_images/avatar/profile_default.jpg");
            specialUrls.Add("/assets/default_images/avatar/thumb_default.jpg",
"https://app-server.example/images/default_images/avatar/thumb_default.jpg");
            specialUrls.Add("/images/default_images/avatar/thumb_default.jpg",
"https://app-server.example/images/default_images/avatar/thumb_default.jpg");

        }

        /// <summary>
        /// The table is created before it is filled, because InitializeExceptionURLS adds to it
        /// directly.
        /// </summary>
        static SpecialUrlHandler()
        {
            specialUrls = new Dictionary<string, string>();
            InitializeExceptionURLS();
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "/assets/default_images/avatar/default.jpg" is
        /// replaced, but the same path with other casing or a query string is returned unchanged.
        /// </summary>
        public static string ReplaceUrlIfNecessary(string inputImageURL)
        {
            if (specialUrls.TryGetValue(inputImageURL, out string correctedUrl))
            {
                return StaticConfiguration.ServerAddress(correctedUrl);
            }
            return inputImageURL;
        }
    }
}
