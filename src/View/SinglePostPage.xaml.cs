/*
 * Shows one post, bound to a SinglePostViewModel that is either passed in or built from a raw
 * entry, and handles the toolbar actions for sharing, favouriting and opening recipe details. Both
 * constructors store the post link, and the share and favourite handlers depend on it: without a
 * link, neither does anything. The favourite toggle flips the icon, updates storage through Helper
 * and broadcasts the new state over MessagingCenter so that subscribing pages can follow.
 */
using fenrarel.Helper;
using fenrarel.Interfaces;
using fenrarel.Models;
using fenrarel.ViewModel;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace fenrarel.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SinglePostPage : ContentPage
    {
        /// <summary>
        /// Post link, which is also the key for looking up favourite state; while it is null, the
        /// favourite click does nothing.
        /// </summary>
        string _selfURL;
        SinglePostViewModel viewModel;
        FavouriteModal _favObj;
        /// <summary>
        /// Built only when a link is supplied; share clicks do nothing while this is null.
        /// </summary>
        private ShareTextRequest ShareTextRequest;
        public SinglePostPage()
        {
            InitializeComponent();
        }

        public SinglePostPage(SinglePostViewModel selectedItemViewModel, string selfLink = null, bool isFav = false, FavouriteModal favObj = null)
        {
            InitializeComponent();
            // Assigns both in one step so the bindings and the code-behind use the same view model
            // instance.
            BindingContext = viewModel = selectedItemViewModel;
            // The icon follows the item's own flag or isFav, as the flag does below.
            tblFav.IconImageSource = viewModel.Item.IsFavourite || isFav ? "afavorite.png" : "ifavorite.png";
            _selfURL = selfLink;

            if (selfLink != null)
            {
                ShareTextRequest = new ShareTextRequest
                {
                    Uri = selfLink,
                    Title = "Share '" + viewModel.Title + "'",
                    Text = "With ❣ from brinera App 👇🏻"
                };
                _selfURL = selfLink;
            }

            // Keeps a flag that is already true and otherwise takes isFav: false with isFav true
            // becomes true, and true never turns back to false here.
            viewModel.Item.IsFavourite = viewModel.Item.IsFavourite ? true : isFav;

            if (favObj == null)
            {
                // Removes the first toolbar item by position when no favourite object is given, so
                // this index ties the behaviour to the toolbar's declared order.
                ToolbarItems.RemoveAt(0);
            }
            else
            {
                _favObj = favObj;
            }
            Helper.Helper.ShowLikeUsUI();
            // Ads are shown only from this constructor, not from the entry-based one.
            if (AppConstants.ShowAds)
            {
                DependencyService.Get<IAdmobInterstitialAds>().Display(AppConstants.InterstitialAdId);
                DependencyService.Get<IToastMessage>().LongAlert("Support this app by viewing this ad");
            }

        }

        public SinglePostPage(entry entry, string selfLink = null, bool isFav = false, FavouriteModal favObj = null)
        {
            InitializeComponent();
            viewModel = new SinglePostViewModel(entry);
            BindingContext = viewModel;

            if (selfLink != null)
            {
                ShareTextRequest = new ShareTextRequest
                {
                    Uri = selfLink,
                    Title = "Share '" + entry.Title.Title + "'",
                    Text = "With ❣ from brinera App 👇🏻"
                };
                _selfURL = selfLink;
                // Here the icon comes from the stored favourites, looked up by link, instead of
                // from the item flag or isFav.
                if (Helper.Helper.CheckFavourite(selfLink))
                {
                    tblFav.IconImageSource = "afavorite.png";
                }
            }
            viewModel.Item.IsFavourite = viewModel.Item.IsFavourite ? true : isFav;


            if (favObj == null)
            {
                ToolbarItems.RemoveAt(0);
            }
            else
            {
                _favObj = favObj;
            }

            Helper.Helper.ShowLikeUsUI();
        }

        private async Task TblShare_ClickedAsync(object sender, EventArgs e)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = "Hello",
                Title = "Share Text"
            });
        }

        private void TblShare_Clicked(object sender, EventArgs e)
        {
            // The share request is not awaited, so the handler returns before the share sheet
            // closes.
            if (ShareTextRequest != null)
                Share.RequestAsync(ShareTextRequest);
        }

        private void TblFav_Clicked(object sender, EventArgs e)
        {
            if (_selfURL != null)
            {
                // Decides from stored state rather than from the icon: a stored favourite is
                // removed and shown inactive, otherwise it is added and shown active.
                if (Helper.Helper.CheckFavourite(_selfURL))
                {
                    tblFav.IconImageSource = "ifavorite.png";
                    Helper.Helper.ToggleFavourite(_favObj, false);
                    // Sends the link and its new state under this message key, and subscribers
                    // must match the same string.
                    MessagingCenter.Send(new FavHelper { IsFav = false, URL = _selfURL }, "OnFavChangedTriggerToHomePage");
                }
                else
                {
                    tblFav.IconImageSource = "afavorite.png";
                    Helper.Helper.ToggleFavourite(_favObj, true);
                    MessagingCenter.Send(new FavHelper { IsFav = true, URL = _selfURL }, "OnFavChangedTriggerToHomePage");
                }
            }
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
           
              // Passes the same item and favourite object on to the details page.
              await  Navigation.PushAsync(new RecipeDetailsPage(viewModel.Item, _favObj));
        }
    }
}
