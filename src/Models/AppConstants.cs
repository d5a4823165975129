/*
 * Holds app-wide settings: key and ID constants, Blogger API and feed hosts that a run can
 * reassign, ad unit IDs picked per platform, and a counting switch that decides when an ad is
 * shown.
 */
using Xamarin.Forms;

namespace fenrarel.Models
{
    public class AppConstants
    {
        public const string APIKey = "YOUR_API_KEY";
        public const string PromotionalPageID = "YOUR_PROMOTIONAL_PAGE_ID";
        public const string BlogID = "YOUR_BLOG_ID";

        /// <summary>
        /// Hosts of the Blogger API and of the blog's feed; a run points them elsewhere.
        /// </summary>
        public static string BloggerApiUrl { get; set; } = "https://www.googleapis.com";
        public static string BlogFeedUrl { get; set; } = "https://recipes-blog.example";
   

        private const string TestInterstitialVideo = "ca-app-pub-3940256099942544/8691691433";
        private const string ProdInterstitialVideo = "ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_AD_UNIT_ID";

        /// <summary>
        /// Static, so the count is shared by every reader of ShowAds for the life of the process,
        /// not kept per page.
        /// </summary>
        static int _adCounter;
        public static string AppId => Device.RuntimePlatform switch
        {
            "Android" => "",
            _ => "",
        };
        /// <summary>
        /// Chosen again on each read from Device.RuntimePlatform: Android gets its own unit, and
        /// every other platform falls to the second value.
        /// </summary>
        public static string BannerId => Device.RuntimePlatform switch
        {
            "Android" => "ca-app-pub-XXXXXXXXXXXXXXXX/BANNER_AD_UNIT_ID",
            _ => "ca-app-pub-3940256099942544/6300978111",
        };
        public static string InterstitialAdId => Device.RuntimePlatform switch
        {
            "Android" => ProdInterstitialVideo,
            _ => ProdInterstitialVideo,
        };
        /// <summary>
        /// Each read increments _adCounter, so reading it twice counts twice; reads 1, 2 and 3 give
        /// false, read 4 gives true, then read 8, and so on.
        /// </summary>
        public static bool ShowAds
        {
            get
            {
                _adCounter++;

                if (_adCounter % 4 == 0)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
