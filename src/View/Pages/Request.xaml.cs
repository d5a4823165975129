/*
 * Code-behind for a compiled-XAML Xamarin.Forms page whose constructor builds the markup, then
 * sets its title.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace fenrarel.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Request : ContentPage
    {
        public Request()
        {
            // Must run first, since it creates the XAML-declared elements.
            InitializeComponent();
            Title = "Recpie request/Feedback";
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
   
        }
      
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
       
        }
    }
}
