/*
 * Flips a bool in both directions so a binding can show or enable one element on the opposite
 * condition to another.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace fenrarel.Helper
{
    public class InverseBoolConverter : IValueConverter, IMarkupExtension
    {
        /// <summary>
        /// A null or non-bool value fails the unboxing cast and throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        /// <summary>
        /// Inverts back, so TwoWay bindings write the source's own state.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        /// <summary>
        /// Returning itself lets XAML use the converter inline as a markup extension, without
        /// declaring it as a resource.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
