/*
 * Declares a view that carries a banner size choice in Size and starts with the platform's accent
 * background color.
 */
namespace fenrarel
{
    using Xamarin.Forms;

    public class AdBanner2 : Xamarin.Forms.View
    {
        public Sizes Size { get; set; }
        public AdBanner2()
        {
            BackgroundColor = Color.Accent;
        }

        public enum Sizes
        {
            Standardbanner,
            LargeBanner,
            MediumRectangle,
            FullBanner,
            Leaderboard,
            SmartBannerPortrait,
        }
    }
}
