// Stand-in for the Xamarin.FFImageLoading.Svg.Forms package: the cached image view under its SVG name.
namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
    }
}
