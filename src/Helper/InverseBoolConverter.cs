using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace fenrarel.Helper
{
    public class InverseBoolConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws if the bound value is null or not a bool.
            return !(bool)value;
        }

        /// <summary>
        /// Returns the value unchanged, not inverted, so TwoWay bindings would write back the wrong
        /// state.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Returning itself allows use as a XAML markup extension without a resource entry.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
