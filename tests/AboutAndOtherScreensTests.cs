/*
 * Drives the About tab, the notification-topic file helpers and a few secondary pages (all posts,
 * single post, the rating dump and the random recipe) through a launched app. Every read or write
 * of a page, view or view model goes through Phone.Invoke. Results that arrive later are awaited
 * with Wait or WaitPrinted rather than checked at once. Outward links are checked by the browse
 * and open lines that the Essentials Browser and Launcher print. Those lines are read after a
 * Mark, so output from earlier steps is ignored.
 */
using System.IO;
using System.Linq;
using fenrarel.Models;
using fenrarel.View;
using fenrarel.View.Pages;
using fenrarel.ViewModel;
using Newtonsoft.Json;
using StandInPhone;
using Xamarin.Forms;
using Xunit;
using static fenrarel.Tests.TestPhone;

namespace fenrarel.Tests
{
    public class AboutAndOtherScreensTests
    {
        [Fact]
        public void AboutOpensTheSiteRatingAndSocialLinksThroughThePhoneAndTheRequestForm()
        {
            var landing = Launch();
            // Tab index 4 is About; the screen text asserted at the end lists it fifth and
            // starred.
            Phone.Invoke(() => landing.CurrentPage = landing.Children[4]);
            var about = Assert.IsType<AboutUs>(TopOf(landing, 4));
            // The mark is taken after the tab switch, so only the four taps below are searched.
            var mark = Mark();

            foreach (var frame in new[] { "frmSite", "frmStar", "frmFacebook", "frmInsta" })
                Phone.Invoke(() => Tap(about.FindByName<Frame>(frame)));

            // The site goes through Browser and prints a browse line; the store, Facebook and
            // Instagram links go through Launcher and print open lines.
            WaitPrinted(mark, "browse https://recipes.example");
            WaitPrinted(mark, "open market://details?id=com.example.recipes");
            WaitPrinted(mark, "open fb://page/000000000000000/");
            WaitPrinted(mark, "open instagram://user?username=example.recipes");

            Phone.Invoke(() => Tap(about.FindByName<Frame>("frmRequest")));
            // The request form is pushed onto the About tab's own stack, so the test waits until
            // it is the top of tab 4 before reading the screen.
            Wait(() => TopOf(landing, 4) is Request);
            Assert.StartsWith("tabs: Home | Search | Tags | Favorite | *About\n== Recpie request/Feedback", Phone.Screen());
        }

        [Fact]
        public void NotificationTopicsAreKeptOnceEachInTheirFile()
        {
            // Deleting the file makes the check start from nothing; the check then writes an empty
            // list back, as the exact file text shows.
            var file = AppFile("google_notification_subid.json");
            File.Delete(file);

            Assert.Empty(Helper.Helper.CheckNotificationSubscriptionTopics().Topic);
            Assert.Equal("{\"Topic\":[]}", File.ReadAllText(file));

            Assert.True(Helper.Helper.UpdateNotificationSubscriptionTopics("offers"));
            // A second subscription to the same topic still returns true but adds no entry, and
            // topics keep the order of their first subscription.
            Assert.True(Helper.Helper.UpdateNotificationSubscriptionTopics("offers"));
            Assert.True(Helper.Helper.UpdateNotificationSubscriptionTopics("news"));
            Assert.Equal(new[] { "offers", "news" }, Helper.Helper.CheckNotificationSubscriptionTopics().Topic.Select(t => t.Name));

            // A file whose list is null still takes an update, and that topic becomes the only
            // entry.
            File.WriteAllText(file, "{\"Topic\":null}");
            Assert.True(Helper.Helper.UpdateNotificationSubscriptionTopics("news"));
            Assert.Equal("news", Assert.Single(Helper.Helper.CheckNotificationSubscriptionTopics().Topic).Name);
        }

        [Fact]
        public void AllPostPageLoadsTheFeedAndATappedPostOpensItsSinglePostPageWhoseNewPageOpensTheRecipe()
        {
            var landing = LaunchHome().landing;
            // The paging token is static and may have been advanced by earlier tests, so clearing
            // it makes the new page load the feed from its first page.
            BloggerAPI.nextPageToken = string.Empty;
            var page = Phone.Invoke(() => new AllPostPage());
            Phone.Invoke(() => ((NavigationPage)landing.Children[0]).PushAsync(page));
            var model = Phone.Invoke(() => (AllPostsViewModel)page.BindingContext);

            Wait(() => model.BlogPostItems.Count > 0);
            Assert.Contains("Vegetable Biryani", Phone.Screen());

            var post = Phone.Invoke(() => model.BlogPostItems[0]);
            // Setting SelectedItem stands for a tap on the row; the page answers by pushing a
            // SinglePostPage onto tab 0.
            Phone.Invoke(() => page.FindByName<ListView>("ItemsListView").SelectedItem = post);
            var single = Assert.IsType<SinglePostPage>(TopOf(landing, 0));
            Assert.Equal(post.content, Phone.Invoke(() => ((HtmlWebViewSource)single.FindByName<WebView>("webView").Source).Html));
            Assert.Equal("Vegetable Biryani", Phone.Invoke(() => single.Title));

            Phone.Invoke(() => All<Button>(single).Single(b => b.Text == "New page").SendClicked());
            var recipe = Assert.IsType<RecipeDetailsPage>(TopOf(landing, 0));
            // Parsed waits until ingredients and steps are done; this post's first section has
            // three lines.
            Assert.Equal(3, RecipeTests.Parsed(recipe).Ingredients[0].Ingredients.Count);
        }

        [Fact]
        public void SimpleShowsTheStoredRatingAsJson()
        {
            LaunchHome();
            // rateme.json is written after launch, so Simple is built only once the file exists.
            Wait(() => File.Exists(AppFile("rateme.json")));

            var text = Phone.Invoke(() => new Simple().FindByName<Label>("lblMessage").Text);

            // The label shows exactly the file's JSON, which after one fresh launch counts two
            // openings.
            Assert.Equal(2, JsonConvert.DeserializeObject<AppRating>(text).TotalOpen);
            Assert.Equal(File.ReadAllText(AppFile("rateme.json")), text);
        }

        [Fact]
        public void RandomRecipeRequestsTheFeedsPostSummaries()
        {
            Launch();
            var view = Phone.Invoke(() => new RandomPostView());

            Phone.Invoke(() => All<Button>(view).Single(b => b.Text == "random recipe").SendClicked());

            // Only the server's request log is checked: the button asks for up to 100 post
            // summaries as JSON.
            Wait(() => Server.Requests.Contains("/feeds/posts/summary?alt=json&max-results=100"));
        }
    }
}
