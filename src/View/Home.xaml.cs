/*
 * Code-behind for a Xamarin.Forms home page that shows posts held by an AllPostsViewModel, loads
 * more posts as the user scrolls, and opens detail or tag pages. The constructor builds the view
 * only while Content is null. It resets the static BloggerAPI page token, makes the view model the
 * binding context and hands it this page's Navigation, then acts on an optional notification
 * payload. Scroll and item-appearing handlers run LoadItemsCommand. Selection and tap handlers
 * copy a TransformedPost into items and FavouriteModal objects for RecipeDetailsPage, while
 * favourite toggling and carousel loading go through other view model commands.
 */
namespace fenrarel.View
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using FFImageLoading.Svg.Forms;
    using fenrarel.Helper;
    using fenrarel.Models;
    using fenrarel.View.Pages;
    using fenrarel.ViewModel;
    using Xamarin.Forms;

    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Home : Xamarin.Forms.ContentPage
    {
        private AllPostsViewModel postsViewModel;

        private fenrarel.Models.BlogPosts allPosts;
        private fenrarel.Models.entry SelectedRandomPost;

        public Home(FCMDataPayload payload)
        {
            this.allPosts = new BlogPosts();
            this.SelectedRandomPost = new Models.entry();
            if (this.Content == null)
            {
                this.InitializeComponent();

                // Clears the shared static page token before this page's view model is created.
                BloggerAPI.nextPageToken = string.Empty;

                Assembly assembly = typeof(MainPage).GetTypeInfo().Assembly;

                var recentSingleTapped = new TapGestureRecognizer();

                recentSingleTapped.NumberOfTapsRequired = 1;

                recentSingleTapped.Tapped += (s, e) =>
                {
                };

                // The same instance is kept in postsViewModel so the event handlers below can run
                // its commands directly.
                this.BindingContext = this.postsViewModel = new AllPostsViewModel();

                // Gives the view model this page's INavigation, which it cannot reach by itself.
                this.postsViewModel.Navigation = this.Navigation;

                Helper.LoadFavourite();

                // Handle when Local notification is tapped
                if (payload != null)
                {
                    this.HandleFCMNotificaionClickedPayload(payload);
                }
            }
        }

        /// <summary>
        /// A non-null url always takes precedence: with url "" and tag "desserts", the url branch
        /// is entered, its length check fails, and the tag is never looked at, so nothing opens.
        /// Each branch waits 1000 ms before pushing its modal page.
        /// </summary>
        private async void HandleFCMNotificaionClickedPayload(FCMDataPayload payload)
        {
            if (payload.url != null)
            {
                if (payload.url.Length > 0)
                {
                    await Task.Delay(1000);
                    await this.Navigation.PushModalAsync(new RecipeDetailsPage(payload));
                }
            }
            else
            if (payload.tag != null)
            {
                if (payload.tag.Length > 0)
                {
                    await Task.Delay(1000);
                    await this.Navigation.PushModalAsync(new fenrarel.View.Pages.TagPosts(payload.tag.Trim()));
                }
            }
        }

        private void CtrlScroll_Scrolled(object sender, ScrolledEventArgs e)
        {
            ScrollView scrollView = sender as ScrollView;
            // check is the largest reachable scroll offset. For example, content 2000 high in an
            // 800-high view gives 1200, so any ScrollY of 950 or more satisfies 1200 <= ScrollY +
            // 250.
            double check = scrollView.ContentSize.Height - scrollView.Height;

            if (check <= e.ScrollY + 250)
            {
                // Runs on every scroll event inside that 250-unit band, so the command can be
                // executed several times in a row.
                this.postsViewModel.LoadItemsCommand.Execute(null);
            }
        }

        protected override void OnAppearing()
        {
            if (this.Content == null)
            {
                // base.OnAppearing is skipped once Content has been set.
                base.OnAppearing();
            }
        }

        private void ItemsListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Triggers a load when the fifth-from-last item appears, so lists shorter than five
            // items never page.
            if (this.postsViewModel.BlogPostItems.Count >= 5 && e.Item == this.postsViewModel.BlogPostItems[this.postsViewModel.BlogPostItems.Count - 5])
            {
                // With 20 posts, this fires when the item at index 15 appears.
                this.postsViewModel.LoadItemsCommand.Execute(null);
            }
        }

        private void ctrlScroll_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
        }

        private void carouselRecent_ChildAdded(object sender, ElementEventArgs e)
        {
        }

        public bool CarouselStarted { get; set; } = false;

        private void carouselRecent_RemainingItemsThresholdReached(object sender, EventArgs e)
        {
            // The carousel is started only once, and only when RecentBlogPosts holds exactly 5
            // items. The flag set afterwards stops later threshold events from loading again.
            if (this.postsViewModel.RecentBlogPosts.Count() == 5 && !this.CarouselStarted)
            {
                // Both the carousel and its indicator are moved back to the first item before more
                // items are loaded.
                this.carouselRecent.Position = 0;
                this.indicatorView.Position = 0;
                this.postsViewModel.LoadCarouselCommand.Execute(null);
                this.CarouselStarted = true;
            }
        }

        private async void OnCuisines_Tapped(object sender, EventArgs e)
        {
            // The tapped button's ClassId is used as the tag name. Unlike the modal pushes
            // elsewhere, this page goes onto the navigation stack.
            await this.Navigation.PushAsync(new Pages.TagPosts((sender as ImageButton).ClassId));
        }

        private async void OnCuisineViewMoreButton_Clicked(object sender, EventArgs e)
        {
            fenrarel.Models.SwitchTab switchTab = new Models.SwitchTab() { TabIndex = (int)Tools.TabName.TagTab };
            // Asks the tab host to switch to the Tags tab through the "ChangeSwitchTab"
            // message.
            MessagingCenter.Send<Models.SwitchTab>(switchTab, "ChangeSwitchTab");
        }

        private void TabFavourite_Tapped(object sender, EventArgs e)
        {
            SvgCachedImage favouriteImage = (sender as SvgCachedImage);
            // The icon's ClassId must equal a post's url. If no loaded post matches, the tap does
            // nothing.
            TransformedPost post = (this.postsViewModel.BlogPostItems).FirstOrDefault(o => o.url == favouriteImage.ClassId);
            if (post != null)
            {
                FavouriteModal favPost = new FavouriteModal()
                {
                    FavouriteDateTime = DateTime.Now,
                    ImageUrl = post.image,
                    PostLink = post.selfLink,
                    PostName = post.title,
                    Url = post.url,
                };
                // IsFav is the inverse of the post's current state, so each tap toggles the
                // favourite.
                FavHelper obj = new FavHelper() { FavObj = favPost, IsFav = !post.IsFavourite, URL = post.url };
                this.postsViewModel.UpdateFavouriteCommand.Execute(obj);
            }
        }

        private async void ctrlScroll_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this event again with an empty selection,
            // and this return absorbs that second call.
            if (e.CurrentSelection.Count() == 0)
            {
                return;
            }

            TransformedPost post = e.CurrentSelection[0] as TransformedPost;
            // The post's single image url is wrapped in a one-element image list.
            items obj = new items()
            {
                title = post.title,
                content = post.content,
                IsFavourite = post.IsFavourite,
                selfLink = post.selfLink,
                url = post.url,
                image = new List<Models.Image>() { new Models.Image() { url = post.image } }
            };

            FavouriteModal fav = new FavouriteModal()
            {
                Url = post.url,
                ImageUrl = post.image,
                FavouriteDateTime = DateTime.Now,
                PostName = post.title,
                PostLink = post.selfLink
            };
            // Clearing the selection lets the same post be selected and opened again later.
            this.ctrlScroll.SelectedItem = null;
            await this.Navigation.PushModalAsync(new RecipeDetailsPage(obj, fav), true);
        }

        private async void CarouselViewTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The post is taken from the carousel's current item, not from the tap's sender.
            TransformedPost post = this.carouselRecent.CurrentItem as TransformedPost;

            items obj = new items()
            {
                title = post.title,
                content = post.content,
                IsFavourite = post.IsFavourite,
                selfLink = post.selfLink,
                url = post.url,
                image = new List<Models.Image>() { new Models.Image() { url = post.image } }
            };

            FavouriteModal fav = new FavouriteModal()
            {
                Url = post.url,
                ImageUrl = post.image,
                FavouriteDateTime = DateTime.Now,
                PostName = post.title,
                PostLink = post.selfLink
            };
            await this.Navigation.PushModalAsync(new RecipeDetailsPage(obj, fav));
        }

        private void promotionalPage_Tapped(object sender, EventArgs e)
        {
        }

        private async void CollPromotions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first selected item is passed as an entry, with no FavouriteModal.
            await this.Navigation.PushModalAsync(new RecipeDetailsPage(e.CurrentSelection.FirstOrDefault() as entry, null));
        }

        private void TapromotionsGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tap's CommandParameter is handed unchanged to the view model's promotion
            // command.
            object postModel = (e as TappedEventArgs).Parameter;
            this.postsViewModel.ViewPromotionPostDetialCommand.Execute(postModel);
        }
    }
}
