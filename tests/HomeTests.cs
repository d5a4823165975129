/*
 * Covers the home page built from the server's posts: the recent strip, the main list with ad
 * slots and paging on scroll, trending cuisines from labels, the promotion banner, the list heart
 * and the opening count in rateme.json. LaunchHome returns the landing page, the Home page and its
 * AllPostsViewModel. The one test that edits server data restores it in finally.
 */
using System.IO;
using System.Linq;
using fenrarel.Models;
using fenrarel.View;
using fenrarel.View.Pages;
using FFImageLoading.Svg.Forms;
using Newtonsoft.Json;
using StandInPhone;
using Xamarin.Forms;
using Xunit;
using static fenrarel.Tests.TestPhone;

namespace fenrarel.Tests
{
    public class HomeTests
    {
        [Fact]
        public void TheFeedFillsTheStripAndTheListWithAdSlotsAndPagesOnScroll()
        {
            var (_, home, model) = LaunchHome();

            // The strip holds five posts, and titles keep the trailing spaces they have in the
            // feed.
            Assert.Equal(new[] { "Masala Dosa ", "Soft Idli", "Paneer Butter Masala ", "Gulab Jamun", "Masala Chai" }, Phone.Invoke(() => model.RecentBlogPosts.Select(p => p.title).ToArray()));
            // Each five-item page has an ad slot with no title in its fourth place: three posts,
            // the ad, then one more.
            Assert.Equal(new[] { "Vegetable Biryani", "Onion Pakoda", "Chana Masala", null, "Lemon Rice" }, Phone.Invoke(() => model.BlogPostItems.Select(p => p.title).ToArray()));
            Assert.True(Phone.Invoke(() => model.BlogPostItems[3].IsGoogleAd));
            // Posts without an image get the placeholder in both the strip and the list.
            Assert.Equal(Placeholder, Phone.Invoke(() => model.RecentBlogPosts[1].image));
            Assert.Equal(Placeholder, Phone.Invoke(() => model.BlogPostItems[2].image));

            // Raising the threshold event stands for scrolling to the end. It requests the next
            // page with the token from the first response, here pageToken=10.
            Phone.Invoke(() => home.FindByName<CollectionView>("ctrlScroll").SendRemainingItemsThresholdReached());
            Wait(() => model.BlogPostItems.Count == 10 && !model.IsAllRecipesLoaded);

            Assert.Contains("/blogger/v3/blogs/YOUR_BLOG_ID/posts/?key=YOUR_API_KEY&fetchImages=true&pageToken=10", Server.Requests);
            // The second page repeats the pattern, with the ad in the fourth of its five slots.
            Assert.Equal(new[] { "Mango Lassi", "Kara Boondi", "Tomato Rice", null, "Dal Tadka" }, Phone.Invoke(() => model.BlogPostItems.Skip(5).Select(p => p.title).ToArray()));

            // That was the last page: the list asks for no more, and a new list starts from the first.
            Phone.Invoke(() => home.FindByName<CollectionView>("ctrlScroll").SendRemainingItemsThresholdReached());
            Wait(() => !model.IsAllRecipesLoaded);
            Assert.Equal(10, Phone.Invoke(() => model.BlogPostItems.Count));
            // The page is built outside any tab, only to read a fresh view model.
            var fresh = Phone.Invoke(() => (ViewModel.AllPostsViewModel)new AllPostPage().BindingContext);
            Wait(() => fresh.BlogPostItems.Count == 5 && !fresh.IsAllRecipesLoaded);
            Assert.Equal("Masala Dosa ", Phone.Invoke(() => fresh.RecentBlogPosts[0].title));
        }

        [Fact]
        public void TrendingCuisinesComeFromTheLabelsWithoutFestivalsAndOpenTheirPosts()
        {
            var (landing, home, model) = LaunchHome();
            Wait(() => model.TrendingCuisines.Count > 0);

            var cuisines = Phone.Invoke(() => model.TrendingCuisines.ToList());
            // The festival label is left out; tag names here are in title case, unlike the
            // upper-case tiles on the Tags tab.
            Assert.Equal(new[] { "Breakfast", "Curry", "Desserts", "Drinks", "Rice", "Snacks" }, cuisines.Select(c => c.TagName).OrderBy(t => t));
            Assert.Equal("resource://fenrarel.Assets.Tags.curry.png", cuisines.Single(c => c.TagName == "Curry").ImagePath);

            var list = Phone.Invoke(() => home.FindByName<CollectionView>("collTrendingCuisines"));
            // A cuisine's ImageButton pushes its TagPosts onto the Home tab's stack.
            Phone.Invoke(() => All<ImageButton>(ItemView(list, cuisines.Single(c => c.TagName == "Rice"))).Single().SendClicked());
            var tagPosts = Assert.IsType<TagPosts>(TopOf(landing, 0));
            Assert.Equal("Rice", Phone.Invoke(() => tagPosts.Title));

            Phone.Invoke(() => All<Button>(home).Single(b => b.Text == "View more").SendClicked());
            // View more switches to the Tags tab at index 2.
            Assert.Equal(2, Phone.Invoke(() => landing.Children.IndexOf(landing.CurrentPage)));
        }

        [Fact]
        public void APromotionShowsItsBannerAndItsTagsPostsWhileShownAndInDate()
        {
            var (_, home, model) = LaunchHome();
            // The promoted tag has three posts.
            Wait(() => model.PromotionalPosts.Count == 3);

            Assert.True(Phone.Invoke(() => model.ShowPromotion));
            Assert.Contains("Diwali Specials", Phone.Invoke(() => model.PromotionalContent));
            Assert.Equal("https://photos.recipes.example/s1800/gulab-jamun.jpg", Phone.Invoke(() => model.PromotionalPosts.Single(p => p.Title.Title == "Gulab Jamun").Thumbnail.Image));

            var promotions = Phone.Invoke(() => home.FindByName<CollectionView>("CollPromotions"));
            var post = Phone.Invoke(() => model.PromotionalPosts[0]);
            Phone.Invoke(() => Tap(ItemView(promotions, post)));
            var recipe = Assert.IsType<RecipeDetailsPage>(Phone.TopPage);
            Assert.Equal(post.Title.Title, Phone.Invoke(() => recipe.Title));
        }

        [Theory]
        [InlineData("Show", false)]
        [InlineData("EndDate", "2021-01-01T00:00:00Z")]
        public void NoBannerWithoutShowOrOutsideItsDates(string field, object value)
        {
            // Each case changes one field of the shared promotion JSON, either Show false or a
            // past EndDate, and the old value is restored in finally.
            var promotion = Server.Data.promotion;
            var kept = promotion[field];
            promotion[field] = Newtonsoft.Json.Linq.JToken.FromObject(value);
            try
            {
                var model = Phone.Invoke(() => new ViewModel.AllPostsViewModel());
                // A non-null promo means the promotion has been fetched, so the flags below are
                // settled.
                Wait(() => model.promo != null);
                Assert.False(Phone.Invoke(() => model.ShowPromotion));
                Assert.Null(Phone.Invoke(() => model.PromotionalContent));
            }
            finally
            {
                promotion[field] = kept;
            }
        }

        [Fact]
        public void TheListsHeartSavesAndRemovesAFavourite()
        {
            var (_, home, model) = LaunchHome();
            var post = Phone.Invoke(() => model.BlogPostItems[0]);
            var heart = Phone.Invoke(() => All<SvgCachedImage>(ItemView(home.FindByName<CollectionView>("ctrlScroll"), post)).Single(i => i.ClassId == post.url));

            Phone.Invoke(() => Tap(heart));
            Wait(() => post.IsFavourite);
            Assert.Equal("resource://fenrarel.Assets.General.afavorite.png", Phone.Invoke(() => post.FavouriteImagePath));
            // The heart writes the post's url and selfLink to myfavourites.json.
            var saved = JsonConvert.DeserializeObject<Helper.FavouriteModal[]>(File.ReadAllText(AppFile("myfavourites.json")));
            Assert.Equal(post.url, Assert.Single(saved).Url);
            Assert.Equal(post.selfLink, saved[0].PostLink);

            Phone.Invoke(() => Tap(heart));
            Wait(() => !post.IsFavourite);
            Assert.Equal("resource://fenrarel.Assets.General.ifavorite.png", Phone.Invoke(() => post.FavouriteImagePath));
            // Removing the last favourite leaves an empty JSON array rather than deleting the
            // file.
            Assert.Equal("[]", File.ReadAllText(AppFile("myfavourites.json")));
        }

        [Fact]
        public void TheFirstPageSetsUpTheRatingAndCountsEachOpening()
        {
            LaunchHome();
            Wait(() => File.Exists(AppFile("rateme.json")));
            var rating = JsonConvert.DeserializeObject<AppRating>(File.ReadAllText(AppFile("rateme.json")));
            // After a fresh launch the file counts two openings with a reminder interval of 10;
            // launching again without a reset makes it three.
            Assert.Equal(2, rating.TotalOpen);
            Assert.Equal(10, rating.ReminderInterval);

            LaunchHome(fresh: false);
            Wait(() => JsonConvert.DeserializeObject<AppRating>(File.ReadAllText(AppFile("rateme.json"))).TotalOpen == 3);
        }
    }
}
