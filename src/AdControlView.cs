/*
 * Declares a view whose Size picks one of six banner sizes; it stays Standardbanner, the enum's
 * zero value, until set.
 */
namespace fenrarel
{
    using Xamarin.Forms;

    public class AdControlView : Xamarin.Forms.View
    {
        public Sizes Size { get; set; }
        public AdControlView()
        {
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
