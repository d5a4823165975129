/*
 * Shows one recipe's details page, built from a feed item, a feed entry or a notification payload.
 * Each constructor hides the back button and loads the XAML; given a recipe, it binds a
 * RecipeDetailsPageViewModel and then calls HandleToolbar to set up sharing and the favourite
 * icon. The notification path first fetches the post from the Blogger API in
 * GetSingleRecipeDetails, and leaves the page without a view model when that returns null.
 * _selfURL and _favObj, set in the constructors, drive the share and favourite handlers, which
 * report favourite changes to the home page through MessagingCenter.
 */
using fenrarel.Helper;
using fenrarel.Interfaces;
using fenrarel.Models;
using fenrarel.ViewModel;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace fenrarel.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipeDetailsPage : ContentPage
    {
        #region Variables
        /// <summary>
        /// Post URL, used both as the share link and as the key for favourite checks; the entry
        /// constructor never sets it, so it stays null there.
        /// </summary>
        string _selfURL;
        /// <summary>
        /// Favourite record passed in by the caller; the notification constructor leaves it null,
        /// which hides imgFavTop and makes btnFav_Clicked do nothing.
        /// </summary>
        FavouriteModal _favObj;
        RecipeDetailsPageViewModel viewModel;
        /// <summary>
        /// Built only by HandleToolbar when both a URL and a title exist; TblShare_Clicked does
        /// nothing while it is null.
        /// </summary>
        ShareTextRequest ShareTextRequest;
        #endregion

        #region Constructor
        public RecipeDetailsPage(items item, FavouriteModal fav)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            viewModel = new RecipeDetailsPageViewModel(item);
            BindingContext = viewModel;

            Helper.Helper.ShowLikeUsUI();
            _favObj = fav;

            // With ads on, an interstitial is shown and a toast asks the user to view it; the
            // notification constructor shows no ad.
            if (AppConstants.ShowAds)
            {
                DependencyService.Get<IAdmobInterstitialAds>().Display(AppConstants.InterstitialAdId);
                DependencyService.Get<IToastMessage>().LongAlert("Support this app by viewing this ad");
            }

            _selfURL = item.url;

            // HandleToolbar runs last because it reads _selfURL and _favObj, which are set above.
            HandleToolbar(item?.title);
        }

        public RecipeDetailsPage(entry item, FavouriteModal fav)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            viewModel = new RecipeDetailsPageViewModel(item);
            BindingContext = viewModel;
            Helper.Helper.ShowLikeUsUI();
            _favObj = fav;

            if (AppConstants.ShowAds)
            {
                DependencyService.Get<IAdmobInterstitialAds>().Display(AppConstants.InterstitialAdId);
                DependencyService.Get<IToastMessage>().LongAlert("Support this app by viewing this ad");
            }
           
            // No URL is stored for an entry, so HandleToolbar hides btnShare and builds no share
            // request, and the favourite icon is never switched to its filled image here.
            HandleToolbar(item.Title?.Title);

        }

        public RecipeDetailsPage(FCMDataPayload payload) //when notification tapped
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            // This blocks the constructor until both HTTP responses arrive, since
            // GetSingleRecipeDetails waits on each request's Result.
            items item = GetSingleRecipeDetails(payload);
            // On a failed fetch no view model or binding is set and the toolbar is left as the
            // XAML declares it.
            if (item != null)
            {
                viewModel = new RecipeDetailsPageViewModel(item);
                BindingContext = viewModel;


                Helper.Helper.ShowLikeUsUI();

                _selfURL = item.url;
                HandleToolbar(item?.title);
            }

        }
        #endregion
        #region Functions
        void HandleToolbarOld(string title)
        {

            if (_selfURL != null && title != null)
            {
                ShareTextRequest = new ShareTextRequest
                {
                    Uri = _selfURL,
                    Title = "Share '" + title + "'",

                    Text = "With ❣ from brinera App 👇🏻"
                };


                if (Helper.Helper.CheckFavourite(_selfURL))
                {
                }

            }
            else
            {
                ToolbarItems.RemoveAt(1);
            }

            if (_favObj == null)
            {
                ToolbarItems.RemoveAt(0);
            }

        }
        /// <summary>
        /// Example: with a URL and title present and the URL already a favourite, the share request
        /// is built and btnFav shows afavorite.png; with a null title, btnShare is hidden whatever
        /// the URL.
        /// </summary>
        void HandleToolbar(string title, bool isFav = false)
        {

            if (_selfURL != null && title != null)
            {
                ShareTextRequest = new ShareTextRequest
                {
                    Uri = _selfURL,
                    Title = "Share '" + title + "'",

                    Text = "With ❣ from brinera App 👇🏻"
                };


                if (Helper.Helper.CheckFavourite(_selfURL))
                {

                    btnFav.Source = "afavorite.png";
                }

            }
            else
            {
                btnShare.IsVisible = false;
            }

            if (_favObj == null)
            {
                imgFavTop.IsVisible = false;
            }




        }

        /// <summary>
        /// Two calls: the bypath lookup returns the post's selfLink, and a second request to that
        /// link with fetchImages=true returns the post with its images. Any failure, including a
        /// null payload, is told in a toast and yields null.
        /// </summary>
        public items GetSingleRecipeDetails(FCMDataPayload payload) //used when clicked notification
        {
            items item = null;

            try
            {
                var singlePageUrl = AppConstants.BloggerApiUrl + "/blogger/v3/blogs/YOUR_BLOG_ID/posts/bypath?path=" + payload.url + "&key=YOUR_BLOGGER_API_KEY";


                using var httpClient = new HttpClient();

                var selfLink = httpClient.GetStringAsync(singlePageUrl);
                // If the body deserializes to null, reading tags.selfLink throws and the catch
                // below reports it.
                SelfLink tags = JsonConvert.DeserializeObject<SelfLink>(selfLink.Result);

                string perStepItemUrl = (tags.selfLink + "?key=YOUR_BLOGGER_API_KEY&fetchImages=true");

                var jsonVar = httpClient.GetStringAsync(perStepItemUrl);

                // An empty second body leaves item null, so the caller treats it like a failure,
                // though no toast is shown.
                if (jsonVar.Result.Length > 0)
                {
                    item = JsonConvert.DeserializeObject<items>(jsonVar.Result);

                    // The view model reads images from item.image, so the first fetched image is
                    // copied there; if images is null or empty the url is null.
                    item.image = new System.Collections.Generic.List<Models.Image>
                        {
                            new Models.Image { url = item.images?.FirstOrDefault()?.url }
                        };
                }

            }
            catch (Exception ex)
            {
                // Exceptions thrown through Result arrive wrapped in an AggregateException, which
                // this catch also takes.
                var str = ex.Message;
                DependencyService.Get<IToastMessage>().LongAlert("Could not open this recipe. Please check your internet connection and try again.");
            }
            return item;
        }


        #endregion

        #region Events
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Animates the container to zero translation over 700 ms each time the page appears.
            detailContainer.TranslateTo(0, 0, 700, Easing.CubicInOut);
        }

        void TapHideImagesGestureRecognizer_Tapped(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Showing or hiding step images applies to every step at once, following the checkbox
        /// value; a page without a post has no steps.
        /// </summary>
        void chkHideImages_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            for (int i = 0; i < viewModel?.Steps.Count; i++)
            {
                viewModel.Steps[i].HasImages = e.Value;
            }
        }

        void TapGestureRecognizer_Tapped_1(object sender, EventArgs e) //toggle step
        {
            // Parameter holds the gesture's CommandParameter, here the tapped step.
            object parameter = (e as TappedEventArgs).Parameter;

            if (parameter != null)
            {
                Instruction instruction = parameter as Instruction;

                instruction.IsCompleted = !instruction.IsCompleted;

                // The highlight is set on completion and cleared on un-ticking.
                instruction.BGColor = instruction.IsCompleted ? "#f6c03e" : null;
            }

        }

        void TheView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (e.ScrollY > 200)
            {
                var opacityProperty = VisualElement.OpacityProperty;
            }

        }

        void TblShare_Clicked(object sender, EventArgs e)
        {
            // RequestAsync is started without being awaited, so the handler returns at once.
            if (ShareTextRequest != null)
                Share.RequestAsync(ShareTextRequest);
        }
        void TblFav_Clicked(object sender, EventArgs e)
        {
            if (_selfURL != null)
            {
                // The new state is the opposite of the stored one; for example, a saved recipe is
                // removed and the home page is told IsFav = false for this URL.
                if (Helper.Helper.CheckFavourite(_selfURL))
                {
                    Helper.Helper.ToggleFavourite(_favObj, false);
                    MessagingCenter.Send(new FavHelper() { IsFav = false, URL = _selfURL }, "OnFavChangedTriggerToHomePage");
                }
                else
                {
                    Helper.Helper.ToggleFavourite(_favObj, true);
                    MessagingCenter.Send(new FavHelper() { IsFav = true, URL = _selfURL }, "OnFavChangedTriggerToHomePage");
                }
            }
        }


        async void btnShowInsta_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The toast appears before the launch; if the link cannot be opened, the exception
                // is swallowed and nothing else happens.
                DependencyService.Get<IToastMessage>().ShortAlert("Opening Instagram page");
                await Launcher.OpenAsync("instagram://user?username=recipes.sample");
            }
            catch (Exception ex)
            {

            }
        }

        async void btnShowFB_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Same pattern as the handler above: toast first, and any launcher failure is
                // ignored.
                DependencyService.Get<IToastMessage>().ShortAlert("Opening facebook page");
                await Launcher.OpenAsync("fb://page/000000000000000/");
            }
            catch (Exception ex)
            {

            }
        }

        private void btnFav_Clicked(object sender, EventArgs e)
        {
            if (_favObj != null)
            {
                // All three CheckFavourite calls run before ToggleFavourite, so each sees the old
                // state: for a recipe not yet saved, the message says IsFav = true, the icon
                // becomes afavorite.png and the record is saved. Unlike TblFav_Clicked, the key
                // here is _favObj.Url rather than _selfURL.
                MessagingCenter.Send(new FavHelper() { IsFav = !Helper.Helper.CheckFavourite(_favObj.Url), URL = _favObj?.Url }, "OnFavChangedTriggerToHomePage");
                btnFav.Source = !Helper.Helper.CheckFavourite(_favObj.Url) ? "afavorite.png" : "ifavorite.png";
                Helper.Helper.ToggleFavourite(_favObj, !Helper.Helper.CheckFavourite(_favObj.Url));
            }
        }

        #endregion

    }
}
