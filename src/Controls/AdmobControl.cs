/*
 * Exposes an AdUnitId string as a bindable property on a content view, so XAML or code can bind
 * the ad unit ID the view should show. It starts as an empty string and binds one way.
 */
using Xamarin.Forms;

namespace fenrarel.Controls
{
    public class AdmobControl : ContentView
    {
        /// <summary>
        /// This is registered under the name "AdUnitId", which must match the CLR property below
        /// for XAML bindings to resolve it.
        /// </summary>
        public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create(
            propertyName: "AdUnitId",
            returnType: typeof(string),
            declaringType: typeof(AdmobControl),
            defaultValue: string.Empty,
            defaultBindingMode:BindingMode.OneWay);

        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }
    }
}
