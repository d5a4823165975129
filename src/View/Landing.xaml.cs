/*
 * Builds the app's main tabbed screen. The constructor sets Android bottom-toolbar and swipe
 * options, then wraps each section page in its own NavigationPage and adds it as a tab. Other code
 * can change the selected tab by sending a SwitchTab message, and the page also listens for
 * connectivity changes and for its own tab changes. The optional payload goes only to the Home
 * page.
 */
using fenrarel.Service;
using fenrarel.View.Pages;
using System;
using Xamarin.Forms;
using fenrarel.Tools;
using Newtonsoft.Json;
using FFImageLoading.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;
using fenrarel.Models;
using fenrarel.ViewModel;
using Plugin.Connectivity;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using TabbedPage = Xamarin.Forms.TabbedPage;
using Application = Xamarin.Forms.Application;

namespace fenrarel.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Landing : TabbedPage
    {
        private AllPostsViewModel postsViewModel;

        NavigationPage _navHome;

        public Landing(FCMDataPayload payload = null)
        {

            InitializeComponent();

            // Hides the bar for this page itself; each tab below gets its own bar from the
            // NavigationPage that wraps it.
            NavigationPage.SetHasNavigationBar(this, false);

            // These platform-specific settings take effect only on Android.
            this.On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom).SetIsSwipePagingEnabled(true).EnableSmoothScroll();

            this._navHome = new NavigationPage(new Home(payload))
            {
                Title = "Home",
                IconImageSource = "ifood.png",
                BarBackgroundColor = Color.FromHex("ffc000"),
                BarTextColor = Color.Black
            };

            // Tabs appear in the order they are added: Home, then Search, Tags, Favorite and
            // About.
            customMasterTab.Children.Add(_navHome);


            customMasterTab.Children.Add(new NavigationPage(new Pages.SearchRecipe())
            {
                Title = "Search",
                IconImageSource = "isearch.png",
                BarBackgroundColor = Color.FromHex("ffc000"),
                BarTextColor = Color.FromHex("#000")
            });

            customMasterTab.Children.Add(new NavigationPage(new Pages.Tags())
            {
                Title = "Tags",
                IconImageSource = "itags.png",
                BarBackgroundColor = Color.FromHex("ffc000"),
                BarTextColor = Color.FromHex("#000")
            });

            customMasterTab.Children.Add(new NavigationPage(new Pages.Favourite())
            {
                Title = "Favorite",
                IconImageSource = "ifavorite.png",
                BarBackgroundColor = Color.FromHex("ffc000")
            });



            customMasterTab.Children.Add(new NavigationPage(new Pages.AboutUs()
            {
            })
            {
                Title = "About",
                IconImageSource = "iaccount.png"
            });


            // The callback runs only when the sender uses this same message name and the SwitchTab
            // type. The subscription is registered with this page as the subscriber.
            MessagingCenter.Subscribe<SwitchTab>(this, "ChangeSwitchTab", (item) =>
            {
                // TabIndex is a zero-based position in Children, so a value outside 0 to Count-1
                // makes the indexer throw instead of changing tabs.
                this.CurrentPage = this.Children[item.TabIndex];
            });

            



            // The handler is attached to the shared connectivity instance once for each Landing
            // that is constructed.
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;

            CurrentPageChanged += (sender, e) =>
            {

                // IndexOf returns -1 when CurrentPage is not among Children, which matches none of
                // the cases below.
                int index = Children.IndexOf(CurrentPage);

                switch (index)
                {
                    case (int)TabName.HomeTab:

                        break;
                    case (int)TabName.TagTab:

                        break;
                    case (int)TabName.FavouriteTab:
                        break;
                    case (int)TabName.ProfileTab:
                        break;
                    case (int)TabName.AboutTab:

                        break;
                }
            };
        }

        private async void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {

        }

        private void TabbedPage_Appearing(object sender, EventArgs e)
        {
            int iSelectdTab = Application.Current.MainPage.TabIndex;

        }

        private void TabbedPage_CurrentPageChanged(object sender, EventArgs e)
        {
            // The as operator yields null instead of throwing when the sender is not a TabbedPage.
            TabbedPage tabbedPage = sender as TabbedPage;
            switch (Children.IndexOf(CurrentPage))
            {
                case (int)TabName.HomeTab:

                    break;
                case (int)TabName.TagTab:
                    break;
                case (int)TabName.FavouriteTab:
                    break;
                case (int)TabName.ProfileTab:
                    break;
            }
            // The null-conditional operators give a null int? instead of throwing when there is no
            // current application or main page.
            var currentTabIndex = Application.Current?.MainPage?.TabIndex;
        }
        private void customMasterTab_ChildAdded(object sender, Xamarin.Forms.ElementEventArgs e)
        {
            Element item = e.Element;
        }

    }
}
