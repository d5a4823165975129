/*
 * Shows the app's rating, serialized to JSON, as the label text when the page is built.
 */
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace fenrarel.View.Pages
{
    public partial class Simple : ContentPage
    {
        public Simple()
        {
            InitializeComponent();
            lblMessage.Text = JsonConvert.SerializeObject(Helper.Helper.MyAppRating);
        }
    }
}
