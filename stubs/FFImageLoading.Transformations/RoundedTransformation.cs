// Stand-in for the Xamarin.FFImageLoading.Transformations package: holds the radius the XAML sets.
namespace FFImageLoading.Transformations
{
    public class RoundedTransformation
    {
        public double Radius { get; set; }
    }
}
