// Stand-in for the Xamarin.FFImageLoading.Forms package: a plain Xamarin.Forms image view with the
// properties the app's XAML and code set; nothing is downloaded or cached.
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public ImageSource LoadingPlaceholder { get; set; }
        public Cache.CacheType CacheType { get; set; }
        public int CacheDuration { get; set; }
        public int FadeAnimationDuration { get; set; }
        public bool FadeAnimationEnabled { get; set; }
        public bool FadeAnimationForCachedImages { get; set; }
        public int LoadingDelay { get; set; }
        public List<object> Transformations { get; set; } = new List<object>();
    }
}
