/*
 * Builds an About page whose frames act as buttons: the constructor loads icons from embedded
 * image resources, then attaches a single-tap recognizer to each frame. The taps open a store
 * listing, a website, a request form page or a social app. The constructor does no network work.
 * LoadSelectedPost separately downloads JSON from the url field and deserializes it into an items
 * object, returning null on failure.
 */
using fenrarel.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace fenrarel.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutUs : ContentPage
    {

        string url = "https://www.googleapis.com/blogger/v3/blogs/YOUR_BLOG_ID/pages/YOUR_PAGE_ID?key=YOUR_API_KEY";
        public AboutUs()
        {
            InitializeComponent();
            // The bar is only hidden; the request handler's PushAsync still needs this page to sit
            // inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);

            // Icons load from embedded resources under the "fenrarel.Assets.General." prefix, so
            // each file name must match an embedded asset there.
            imgStar.Source = AssetsHelper.GetFullyQualifiedImagePath("star-rating.png", "fenrarel.Assets.General.");
            imgRequest.Source = AssetsHelper.GetFullyQualifiedImagePath("write-to-me.png", "fenrarel.Assets.General.");
            imgSite.Source = AssetsHelper.GetFullyQualifiedImagePath("visit-site.png", "fenrarel.Assets.General.");
            imgFacebook.Source = AssetsHelper.GetFullyQualifiedImagePath("fb.png", "fenrarel.Assets.General.");
            imgInsta.Source = AssetsHelper.GetFullyQualifiedImagePath("insta.png", "fenrarel.Assets.General.");

            var clk_star = new TapGestureRecognizer();
            clk_star.NumberOfTapsRequired = 1;
            clk_star.Tapped += (s, e) =>
            {
                // The market: URI is handed to the OS, which on Android opens the store listing
                // for that package id.
                Device.OpenUri(new Uri("market://details?id=com.example.recipes"));
            };
            frmStar.GestureRecognizers.Add(clk_star);

            var clk_site = new TapGestureRecognizer();
            clk_site.NumberOfTapsRequired = 1;
            clk_site.Tapped += async (s, e) =>
            {
                // SystemPreferred opens an in-app browser tab where the platform offers one,
                // instead of switching to the external browser app.
                await Browser.OpenAsync("https://recipes.example", BrowserLaunchMode.SystemPreferred);
            };
            frmSite.GestureRecognizers.Add(clk_site);

            var clk_request = new TapGestureRecognizer();
            clk_request.NumberOfTapsRequired = 1;
            clk_request.Tapped += async (s, e) =>
            {
                // Each tap pushes a new Request page onto this page's navigation stack.
                await Navigation.PushAsync(new Request());
            };
            frmRequest.GestureRecognizers.Add(clk_request);


            var clk_fb = new TapGestureRecognizer();
            clk_fb.NumberOfTapsRequired = 1;
            clk_fb.Tapped += async (s, e) =>
            {
                // The app's own URI scheme opens the installed Facebook app rather than a web
                // page.
                await Launcher.OpenAsync("fb://page/000000000000000/");
            };
            frmFacebook.GestureRecognizers.Add(clk_fb);

            var clk_insta = new TapGestureRecognizer();
            clk_insta.NumberOfTapsRequired = 1;
            clk_insta.Tapped += async (s, e) =>
            {
                await Launcher.OpenAsync("instagram://user?username=example.recipes");
            };
            frmInsta.GestureRecognizers.Add(clk_insta);

        }

        string PageID { get; set; }

        /// <summary>
        /// Returns null when the request or parsing fails.
        /// </summary>
        public async Task<items> LoadSelectedPost()
        {
            items posts = new items();

            try
            {
                // The client is disposed when the try block exits, whether it succeeds or throws.
                using var client = new HttpClient();

                var uri = new Uri(url);

                // A non-success HTTP status throws here, so control goes to the catch and posts
                // becomes null.
                var json = await client.GetStringAsync(uri);

                posts = JsonConvert.DeserializeObject<items>(json);


            }
            catch (Exception ex)
            {
                string str = ex.Message;
                posts = null;
            }

            return posts;
        }


    }
}
