/*
 * Feeds the bound lists of a post-browsing page. It pages in blog posts through RecentPosts and
 * splits them into a five-post carousel list and a main grid with ad entries mixed in. It also
 * checks for a dated promotion, loads that promotion's tagged posts and keeps favourite flags in
 * step. The constructor wires each command, subscribes to two MessagingCenter messages and starts
 * the promotion check at once. Trending cuisines arrive only when AllTagPostsViewModel broadcasts
 * its label list, so TrendingCuisines stays empty until those labels load. Paging state lives in
 * the static nextPageToken, which every instance shares, and in IsAllRecipesLoaded, which this
 * class uses to mark a load in flight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using fenrarel.Helper;
using fenrarel.Models;
using System.Net.Http;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using fenrarel.View;
using Newtonsoft.Json;
using fenrarel.Service;

namespace fenrarel.ViewModel
{
    public class AllPostsViewModel : BaseViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so the last page's token carries across every instance; it is sent with the next
        /// GetHomepagePosts call and replaced by the token that call returns.
        /// </summary>
        public static string nextPageToken = "";
        public ObservableCollection<TransformedPost> RecentBlogPosts { get; set; }
        public ObservableCollection<CuisineTags> TrendingCuisines { get; set; }
        public ObservableCollection<TransformedPost> BlogPostItems { get; set; }
        public ObservableCollection<items> SearchBlogPostItems { get; set; }
        public String searchNextPageToken = "";
        public String selectedLabel = "";
        public String searchKeyword = "";
        /// <summary>
        /// Posts tagged with the current promotion, filled by
        /// ExecuteSelectedPromotionalLabelsItemsCommand and reshuffled after each load.
        /// </summary>
        public ObservableCollection<entry> PromotionalPosts { get; set; }

        string promotionalContent;
        /// <summary>
        /// HTML block built by ExecuteCheckPromotionalUpdate from the promotion's fields; a change
        /// notice is raised only when the text differs.
        /// </summary>
        public string PromotionalContent
        {
            get { return promotionalContent; }
            set
            {
                if (promotionalContent != value)
                {
                    promotionalContent = value;
                    OnPropertyChanged("PromotionalContent");
                }
            }
        }

        bool showPromotion;
        public bool ShowPromotion
        {
            get { return showPromotion; }
            set
            {
                if (showPromotion != value)
                {
                    showPromotion = value;
                    OnPropertyChanged("ShowPromotion");
                }
            }
        }



        Promotions _promo;
        /// <summary>
        /// Last fetched promotion; its Tag chooses the posts LoadPromotionLabelCommand loads, so
        /// that command needs this set first.
        /// </summary>
        public Promotions promo
        {
            get { return _promo; }
            set
            {
                if (_promo != value)
                {
                    _promo = value;
                    OnPropertyChanged("promo");
                }
            }
        }


        public int TriggerCount { get; set; }

        public Command LoadItemsCommand { get; set; }
        public Command SearchItemsCommand { get; set; }
        public Command UpdateFavouriteCommand { get; set; }
        public Command CheckPromotionalUpdateCommand { get; set; }
        public Command LoadPromotionLabelCommand { get; set; }
        public Command ViewPromotionPostDetialCommand { get; set; }
        public Command LoadCarouselCommand { get; set; }
        public INavigation Navigation { get; set; }
        public AllPostsViewModel()
        {
            Title = "Browse";
            BlogPostItems = new ObservableCollection<TransformedPost>();
            RecentBlogPosts = new ObservableCollection<TransformedPost>();
            TrendingCuisines = new ObservableCollection<CuisineTags>();
            PromotionalPosts = new ObservableCollection<entry>();
            CarouselPosition = 0;
            // Each command wraps an async method that Command starts without awaiting, so each
            // method handles its own failures in try blocks.
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            UpdateFavouriteCommand = new Command(async (obj) => await ExecuteUpdateFavouriteCommand(obj));
            CheckPromotionalUpdateCommand = new Command(async () => await ExecuteCheckPromotionalUpdate());
            // The lambda takes no parameter, so any value passed to Execute is dropped and the tag
            // is read from promo instead.
            LoadPromotionLabelCommand = new Command(async () => await ExecuteSelectedPromotionalLabelsItemsCommand());
            ViewPromotionPostDetialCommand = new Command(async (etry) => await ExecuteViewPromotionPostDetialCommand(etry));
            LoadCarouselCommand = new Command(async (etry) => await ExecuteCarouselCommand());
            MessagingCenter.Unsubscribe<AllTagPostsViewModel, ObservableCollection<Category>>(this, "TrendingLoaded");
            // Fires when AllTagPostsViewModel finishes loading labels and turns that label list
            // into trending cuisines for this instance.
            MessagingCenter.Instance.Subscribe<AllTagPostsViewModel, ObservableCollection<Category>>(this, "TrendingLoaded", async (obj, cusinies) =>
            {
                // Shuffles the labels, keeps the first twenty and builds CuisineTags with images
                // from them, so each message yields a random twenty.
                List<CuisineTags> list = Helper.Helper.SetupTrendingCuisinesImages(Helper.Helper.Shuffle(cusinies.ToList()).ToList().Take(20).ToList());
                string[] toCheckPromotion = new string[6] { "deepam", "festival", "diwali", "onam", "christmas", "ramzan" };
                foreach (CuisineTags item in list)
                {
                    // A tag is dropped when its lower-cased, trimmed name contains any listed
                    // word, e.g. "Diwali Sweets" holds "diwali"; kept tags are appended without
                    // clearing, so a second message adds to the list.
                    string itemContains = toCheckPromotion.FirstOrDefault(o => item.TagName.ToLower().Trim().IndexOf(o) >= 0);
                    if (itemContains == null)
                    {
                        TrendingCuisines.Add(item);
                    }
                }
            }, null);


            MessagingCenter.Unsubscribe<FavHelper>(this, "OnFavChangedTriggerToHomePage");
            // Mirrors a favourite change onto the grid post with the same URL; posts held only in
            // RecentBlogPosts are not touched here.
            MessagingCenter.Instance.Subscribe<FavHelper>(this, "OnFavChangedTriggerToHomePage", (item) =>
            {
                TransformedPost TransformedPost = BlogPostItems.FirstOrDefault(i => i.url == item.URL);
                if (TransformedPost != null)
                {
                    TransformedPost.IsFavourite = item.IsFav;
                    TransformedPost.FavouriteImagePath = item.IsFav ? "resource://fenrarel.Assets.General.afavorite.png" : "resource://fenrarel.Assets.General.ifavorite.png";
                }
            }, null);
            // Starts the promotion check as soon as the view model exists; the constructor returns
            // before the fetch finishes.
            CheckPromotionalUpdateCommand.Execute(null);
        }

        int carouselPosition { get; set; }
        public int CarouselPosition
        {
            get { return carouselPosition; }
            set { if (carouselPosition != value) { carouselPosition = value; OnPropertyChanged("CarouselPosition"); } }
        }

        async System.Threading.Tasks.Task ExecuteCarouselCommand()
        {
            // Every three seconds the position steps 0, 1, 2, 3, 4 and then wraps to 0; returning
            // true keeps the timer repeating.
            Device.StartTimer(TimeSpan.FromSeconds(3), () => {
                if (CarouselPosition < 4) CarouselPosition++;
                else CarouselPosition = 0;

                return true;
            });

            // Puts the carousel on its first slide at once, before the first tick.
            CarouselPosition = 0;

        }

        async Task ExecuteViewPromotionPostDetialCommand(object ent)
        {
            // Anything that is not an entry is ignored; Navigation must be set before this runs,
            // or the push has nothing to call.
            var post = ent as entry;
            if (post != null)
                await Navigation.PushModalAsync(new RecipeDetailsPage(post, null));
        }

        async Task ExecuteUpdateFavouriteCommand(object obj)
        {
            // IsBusy keeps toggles from overlapping: a second call while one runs returns without
            // doing anything.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                var item = obj as FavHelper;

                // Persists the change first, then flips the local flag instead of copying
                // item.IsFav, so the grid post shows the opposite of its previous state.
                fenrarel.Helper.Helper.ToggleFavourite(item.FavObj, item.IsFav);
                // Only BlogPostItems is searched; a matching post in RecentBlogPosts keeps its old
                // flag.
                var searchPost = BlogPostItems.FirstOrDefault(o => o.url == item.URL);
                if (searchPost != null)
                {
                    searchPost.IsFavourite = !searchPost.IsFavourite;
                    searchPost.FavouriteImagePath = searchPost.IsFavourite ? "resource://fenrarel.Assets.General.afavorite.png" : "resource://fenrarel.Assets.General.ifavorite.png";
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }


        async Task ExecuteSelectedPromotionalLabelsItemsCommand()
        {
            try
            {
                // Reads promo.Tag, so promo must already hold the fetched promotion; a failure
                // midway keeps the posts added before it.
                var results = await RecentPosts.LoadSelectedLabelPosts(promo.Tag);
                foreach (entry entry in results.feed.entry)
                {
                    if (entry.Thumbnail.Image.Length == 0)
                    {
                        entry.Thumbnail.Image = "http://4.bp.blogspot.com/-qOsPDdeIP6Q/XB4_nlYNilI/AAAAAAAAMD4/S3yiJFsYQ9USos0bPsJL4UF7njViwz_nACK4BGAYYCw/s200/img.gif";
                    }
                    // Swaps the s72-c segment of the thumbnail URL for s1800 before the entry is
                    // copied.
                    entry.Thumbnail.Image = entry.Thumbnail.Image.Replace("s72-c", "s1800");
                    // The copy carries only Title, Thumbnail, Content and Properties.
                    PromotionalPosts.Add(new entry { Title = entry.Title, Thumbnail = entry.Thumbnail, Content = entry.Content, Properties = entry.Properties });
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Runs even after a failure: the current posts are shuffled, then cleared and
                // re-added one by one, so the bound view sees them in the new order.
                var shuffledList = fenrarel.Helper.Helper.Shuffle(PromotionalPosts.ToList()).ToList();
                PromotionalPosts.Clear();
                foreach (entry item in shuffledList)
                {
                    PromotionalPosts.Add(item);
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads one page of posts. On the first page, the first five go to RecentBlogPosts and the
        /// rest go to BlogPostItems with ad entries mixed in; later pages go wholly to
        /// BlogPostItems.
        /// </summary>
        async Task ExecuteLoadItemsCommand()
        {
            // A list that has loaded the feed's last page (no token left) asks for nothing more.
            if (IsAllRecipesLoaded || (BloggerAPI.nextPageToken == null && RecentBlogPosts.Count > 0))
                return;

            // Set here and cleared in finally, so a second call made during a fetch returns at
            // once.
            IsAllRecipesLoaded = true;

            List<items> recentPosts = new List<items>();


            try
            {

                var results = await RecentPosts.GetHomepagePosts(nextPageToken);
                nextPageToken = results.nextPageToken;

                // Counts only the items that reach the grid branch and starts again at zero on
                // each page.
                int counter = 0;
                foreach (items i in results.Items)
                {
                    // Fills the carousel list only while the grid is empty and holds fewer than
                    // five recent posts; every later item goes to the grid.
                    if (BlogPostItems.Count() == 0 && RecentBlogPosts.Count() < 5)
                    {
                        if (i.images.Count == 0)
                        {
                            i.images = new List<Models.Image> { new Models.Image { url = "http://4.bp.blogspot.com/-qOsPDdeIP6Q/XB4_nlYNilI/AAAAAAAAMD4/S3yiJFsYQ9USos0bPsJL4UF7njViwz_nACK4BGAYYCw/s200/img.gif" } };
                        }
                        // Keeps the text before the first bar, e.g. " Pasta | Quick " trims to
                        // "Pasta | Quick" and becomes "Pasta ".
                        i.title = i.title.Trim().Contains("|") ? i.title.Trim().Split('|')[0] : i.title.Trim();

                        // A CheckFavourite failure is caught here, so the post is still added.
                        try
                        {
                            i.IsFavourite = fenrarel.Helper.Helper.CheckFavourite(i.url);
                        }
                        catch (Exception ex2)
                        {
                        }

                        // In content, href becomes aaa, so anchors lose their link attribute, and
                        // each img gets a 90% width; the size segments s700 through s1900 in the
                        // image URL all become s1000, e.g. .../s1600/a.jpg becomes
                        // .../s1000/a.jpg.
                        RecentBlogPosts.Add(new TransformedPost
                        {
                            title = i.title.Contains("|") ? i.title.Split('|')[0] : i.title,
                            content = i.content.Replace("href", "aaa").Replace("<img", "<img style='width:90%;'"),
                            image = i.images?[0].url.Replace("s700", "s1000").Replace("s800", "s1000").Replace("s900", "s1000").Replace("s1000", "s1000").Replace("s1100", "s1000").Replace("s1200", "s1000").Replace("s1300", "s1000").Replace("s1400", "s1000").Replace("s1500", "s1000").Replace("s1600", "s1000").Replace("s1700", "s1000").Replace("s1800", "s1000").Replace("s1900", "s1000"),
                            url = i.url,
                            IsFavourite = i.IsFavourite,
                            FavouriteImagePath = i.IsFavourite ? "resource://fenrarel.Assets.General.afavorite.png" : "resource://fenrarel.Assets.General.ifavorite.png",
                            selfLink = i.selfLink,
                            IsGoogleAd = false,
                        });
                    }
                    else
                    {
                        // An ad entry takes this item's place at counter 3, 6 and 9, e.g. a
                        // ten-item first page sends items 5 to 9 here as counters 0 to 4, and item
                        // 8 becomes the ad.
                        if (counter == 3 || counter == 6 || counter == 9)
                        {
                            BlogPostItems.Add(new TransformedPost
                            {
                                IsGoogleAd = true,
                            });
                        }
                        else
                        {
                            if (i.images.Count == 0)
                            {
                                i.images = new List<Models.Image> { new Models.Image { url = "http://4.bp.blogspot.com/-qOsPDdeIP6Q/XB4_nlYNilI/AAAAAAAAMD4/S3yiJFsYQ9USos0bPsJL4UF7njViwz_nACK4BGAYYCw/s200/img.gif" } };
                            }
                            i.title = i.title.Trim().Contains("|") ? i.title.Trim().Split('|')[0] : i.title.Trim();
                            // This call is not wrapped as it is in the carousel branch, so a
                            // failure here ends the page's loop through the outer catch.
                            i.IsFavourite = fenrarel.Helper.Helper.CheckFavourite(i.url);
                            BlogPostItems.Add(new TransformedPost
                            {
                                title = i.title.Contains("|") ? i.title.Split('|')[0] : i.title,
                                content = i.content.Replace("href", "aaa").Replace("<img", "<img style='width:90%;'"),
                                image = i.images?[0].url.Replace("s700", "s1000").Replace("s800", "s1000").Replace("s900", "s1000").Replace("s1000", "s1000").Replace("s1100", "s1000").Replace("s1200", "s1000").Replace("s1300", "s1000").Replace("s1400", "s1000").Replace("s1500", "s1000").Replace("s1600", "s1000").Replace("s1700", "s1000").Replace("s1800", "s1000").Replace("s1900", "s1000"),
                                url = i.url,
                                IsFavourite = i.IsFavourite,
                                FavouriteImagePath = i.IsFavourite ? "resource://fenrarel.Assets.General.afavorite.png" : "resource://fenrarel.Assets.General.ifavorite.png",
                                selfLink = i.selfLink,
                                IsGoogleAd = false,
                            });
                        }
                        // Ad entries advance the counter too, so the ad positions follow the item
                        // order on the page.
                        counter += 1;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Runs only when the grid holds exactly five entries, e.g. after the ten-item
                // first page above gives four posts and one ad.
                if (BlogPostItems.Count == 5)
                {
                    Helper.Helper.ConfigAppRating();
                }
                // Cleared even after a failure, so the next call can load again.
                IsAllRecipesLoaded = false;
            }
        }



        /// <summary>
        /// Fetches the current promotion and shows it only when Show is true and the UTC time falls
        /// within its date window; any exception hides it.
        /// </summary>
        async Task ExecuteCheckPromotionalUpdate()
        {
            List<items> recentPosts = new List<items>();
            try
            {
                var results = await PromotionalPage.CheckPromotionalUpdates();
                // Stored through the promo property so its change notice is raised.
                promo = results;
                if (promo != null)
                {
                    if (promo.Show)
                    {
                        // Both bounds are inclusive and compared in UTC; when Show is true but the
                        // date is outside the window, ShowPromotion keeps its earlier value.
                        if (DateTime.UtcNow >= promo.StartDate.ToUniversalTime() && DateTime.UtcNow <= promo.EndDate.ToUniversalTime())
                        {
                            // Placeholders: {0} background image URL, {1} background colour, {2}
                            // text colour for both the heading and the paragraph, {3} heading, {4}
                            // message, {5} background position, {6} background size.
                            var str = string.Format(@"<div style=""background-position: {5};background-size: {6};background-image:url({0});background-color: {1}; background-repeat-x: no-repeat;background-repeat-y: no-repeat;height: 100%; padding: 20px;""><h3 style=""font-weight: bold; margin: 0px 0px;color:{2}"">{3}</h3><p style=""color:{2};"">{4}</p></div>", promo.ImageURL, promo.BGColor, promo.TextColor, promo.Heading, promo.Message, promo.BGPosition, promo.BGSize);
                            ShowPromotion = true;
                            PromotionalContent = str;
                            // Runs only inside the date window, so tagged posts are fetched only
                            // for a promotion being shown.
                            LoadPromotionLabelCommand.Execute(promo.Tag);
                        }
                    }
                    else
                    {
                        ShowPromotion = false;
                    }
                }
                else
                {
                    ShowPromotion = false;
                }

            }
            catch (Exception ex)
            {
                ShowPromotion = false;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
