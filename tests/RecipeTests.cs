/*
 * Opens recipes from each way in: the home list, the recent carousel, tag posts, promotions and
 * notification payloads. It checks how the recipe view model splits a post into ingredient
 * sections and numbered steps, or shows the raw HTML instead. It also counts openings: the
 * interstitial ad every fourth recipe, the like-us sheet on the sixth and then every seventh, and
 * the rating alert at its interval. These are checked against lines printed since a Mark. Parsed
 * is also used by other test classes to wait until a recipe is fully parsed.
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
    public class RecipeTests
    {
        /// <summary>
        /// Line expected in the output whenever the interstitial ad is shown.
        /// </summary>
        const string AdLine = "ad ca-app-pub-XXXXXXXXXXXXXXXX/INTERSTITIAL_AD_UNIT_ID";

        /// <summary>
        /// Taps a post of the home list, as the user does, and returns the recipe page it opens.
        /// </summary>
        static RecipeDetailsPage OpenFromList(Home home, TransformedPost post)
        {
            // Selecting the row pushes the modal at once, so the count is checked without waiting.
            var before = Phone.ModalStack.Count;
            Phone.Invoke(() => home.FindByName<CollectionView>("ctrlScroll").SelectedItem = post);
            Assert.Equal(before + 1, Phone.ModalStack.Count);
            return Assert.IsType<RecipeDetailsPage>(Phone.TopPage);
        }

        internal static RecipeDetailsPageViewModel Parsed(Page page)
        {
            var model = Phone.Invoke(() => (RecipeDetailsPageViewModel)page.BindingContext);
            // Ingredients and steps finish separately, so both flags are awaited.
            Wait(() => model.IsIngCompleted && model.IsStepsCompleted);
            return model;
        }

        [Fact]
        public void APostFromTheHomeListOpensAsIngredientsAndNumberedStepsAndATapMarksALineDone()
        {
            var (_, home, model) = LaunchHome();
            var page = OpenFromList(home, Phone.Invoke(() => model.BlogPostItems[0]));
            var recipe = Parsed(page);

            // ShowAssisted marks the parsed view, with sections and steps instead of the raw post.
            Assert.True(Phone.Invoke(() => recipe.ShowAssisted));
            var section = Assert.Single(recipe.Ingredients);
            Assert.Equal("Ingredients", section.SectionName);
            Assert.Equal(new[] { "2 cups basmati rice", "2 cups mixed vegetables", "2 tbsp biryani masala" }, section.Ingredients.Select(i => i.Text));
            // An entry holding only an image gets an empty StepCount and does not advance the
            // numbering. Here it sits between step 2 and step 3, with HasSteps false.
            Assert.Equal(new[] { "Step: 1", "Step: 2", "", "Step: 3" }, recipe.Steps.Select(s => s.StepCount));
            Assert.Equal(new[] { "https://photos.recipes.example/img/s230/biryani-layers.jpg" }, recipe.Steps[2].StepImageURLs);
            Assert.True(recipe.Steps[2].HasImages);
            Assert.False(recipe.Steps[2].HasSteps);

            var line = section.Ingredients[1];
            // Tapping an ingredient line through its gesture marks it done and sets the highlight
            // colour.
            Phone.Invoke(() => Tap(page, t => t.CommandParameter == line));
            Assert.True(line.IsCompleted);
            Assert.Equal("#f6c03e", line.BGColor);
        }

        [Fact]
        public void APostWithoutTwoHeadingsOpensAsTheRawPost()
        {
            var (_, home, model) = LaunchHome();
            var carousel = Phone.Invoke(() => home.FindByName<CarouselView>("carouselRecent"));
            var chai = Phone.Invoke(() => model.RecentBlogPosts[4]);
            // Moving to position 4 makes chai the carousel's current item before its view is
            // tapped.
            Phone.Invoke(() => carousel.Position = 4);
            Assert.Same(chai, Phone.Invoke(() => carousel.CurrentItem));

            Phone.Invoke(() => Tap(ItemView(carousel, chai)));
            var page = Assert.IsType<RecipeDetailsPage>(Phone.TopPage);
            var recipe = Phone.Invoke(() => (RecipeDetailsPageViewModel)page.BindingContext);

            Assert.Equal("Masala Chai", Phone.Invoke(() => recipe.Title));
            // A post without two headings opens with ShowBackup, and its HTML goes straight into
            // the web view.
            Assert.True(Phone.Invoke(() => recipe.ShowBackup));
            Assert.False(Phone.Invoke(() => recipe.ShowAssisted));
            Assert.Equal(chai.content, Phone.Invoke(() => ((HtmlWebViewSource)page.FindByName<WebView>("webView").Source).Html));
        }

        [Fact]
        public void ATagPostOpensWithItsIngredientSectionsNamedByTheirSubheadings()
        {
            var landing = LaunchHome().landing;
            // A TagPosts page for Desserts is built directly and pushed onto the Home tab.
            var tagPosts = Phone.Invoke(() => new TagPosts("Desserts"));
            Phone.Invoke(() => ((NavigationPage)landing.Children[0]).PushAsync(tagPosts));
            var tagModel = Phone.Invoke(() => (AllTagPostsViewModel)tagPosts.BindingContext);
            Wait(() => tagModel.SelectedLabelPosts.Count == 2);

            Phone.Invoke(() => tagPosts.FindByName<ListView>("ItemsListView").SelectedItem = tagModel.SelectedLabelPosts.First(p => p.Title.Title == "Gulab Jamun"));
            var recipe = Parsed(Assert.IsType<RecipeDetailsPage>(Phone.TopPage));

            // Subheadings inside the ingredients part name each section.
            Assert.Equal(new[] { "For the jamun", "For the syrup" }, recipe.Ingredients.Select(i => i.SectionName));
            Assert.Equal(new[] { "1 cup sugar", "1 cup water", "4 cardamom pods" }, recipe.Ingredients[1].Ingredients.Select(i => i.Text));
            // In this post the image-only entry comes right after step 1.
            Assert.Equal(new[] { "Step: 1", "", "Step: 2", "Step: 3" }, recipe.Steps.Select(s => s.StepCount));
        }

        [Fact]
        public void ANotificationWithAUrlOpensThatRecipeAndOneWithATagOpensThatTagsPosts()
        {
            // A payload url is fetched by path from the Blogger API and opened as a modal.
            Launch(new FCMDataPayload { url = "/2024/01/masala-dosa.html" });
            Wait(() => Phone.ModalStack.Count == 1);
            var page = Assert.IsType<RecipeDetailsPage>(Phone.TopPage);
            Assert.Equal("Masala Dosa ", Phone.Invoke(() => page.Title));
            Assert.Equal("https://photos.recipes.example/s1600/masala-dosa.jpg", Phone.Invoke(() => ((RecipeDetailsPageViewModel)page.BindingContext).RecipeImage));
            Assert.Contains("/blogger/v3/blogs/YOUR_BLOG_ID/posts/bypath?path=/2024/01/masala-dosa.html&key=YOUR_BLOGGER_API_KEY", Server.Requests);

            var mark = Mark();
            // Launching again with another payload leaves one modal, now the new recipe, and no
            // failure toast.
            Launch(new FCMDataPayload { url = "/2024/02/soft-idli.html" });
            Wait(() => Phone.ModalStack.Count == 1);
            Assert.Equal("Soft Idli", Phone.Invoke(() => Phone.TopPage.Title));
            Assert.DoesNotContain(PrintedSince(mark), l => l.StartsWith("toast Could not open"));

            // The tag in the payload is trimmed before TagPosts opens.
            Launch(new FCMDataPayload { tag = " Rice " });
            Wait(() => Phone.ModalStack.Count == 1);
            var tagPosts = Assert.IsType<TagPosts>(Phone.TopPage);
            Assert.Equal("Rice", Phone.Invoke(() => tagPosts.Title));
            Wait(() => ((AllTagPostsViewModel)tagPosts.BindingContext).SelectedLabelPosts.Count == 3);
        }

        [Fact]
        public void TheRecipeHeartSavesAndRemovesTheFavouriteAndTellsTheHomeList()
        {
            var (_, home, model) = LaunchHome();
            var post = Phone.Invoke(() => model.BlogPostItems[1]);
            var page = OpenFromList(home, post);
            var heart = Phone.Invoke(() => page.FindByName<ImageButton>("btnFav"));
            // imgFavTop shows for a post opened from the list; a promoted post opens without it.
            Assert.True(Phone.Invoke(() => page.FindByName<VisualElement>("imgFavTop").IsVisible));

            Phone.Invoke(() => heart.SendClicked());
            // The page heart changes the same post object that the home list holds.
            Assert.True(Phone.Invoke(() => post.IsFavourite));
            // The page heart uses plain file images, while the list heart uses resource paths.
            Assert.Equal("afavorite.png", Phone.Invoke(() => ((FileImageSource)heart.Source).File));
            Assert.Equal(post.url, JsonConvert.DeserializeObject<Helper.FavouriteModal[]>(File.ReadAllText(AppFile("myfavourites.json"))).Single().Url);

            Phone.Invoke(() => heart.SendClicked());
            Assert.False(Phone.Invoke(() => post.IsFavourite));
            Assert.Equal("ifavorite.png", Phone.Invoke(() => ((FileImageSource)heart.Source).File));
            Assert.Equal("[]", File.ReadAllText(AppFile("myfavourites.json")));

            Wait(() => model.PromotionalPosts.Count > 0);
            Phone.Invoke(() => model.ViewPromotionPostDetialCommand.Execute(model.PromotionalPosts[0]));
            var promoted = Assert.IsType<RecipeDetailsPage>(Phone.TopPage);
            Assert.False(Phone.Invoke(() => promoted.FindByName<VisualElement>("imgFavTop").IsVisible));
        }

        [Fact]
        public void ShareFacebookAndInstagramHandThePhoneTheirLinks()
        {
            var (_, home, model) = LaunchHome();
            var post = Phone.Invoke(() => model.BlogPostItems[0]);
            var page = OpenFromList(home, post);
            var mark = Mark();

            Phone.Invoke(() => page.FindByName<ImageButton>("btnShare").SendClicked());
            Phone.Invoke(() => page.FindByName<ImageButton>("btnShowFB").SendClicked());
            Phone.Invoke(() => page.FindByName<ImageButton>("btnShowInsta").SendClicked());

            // Exact order: the share request with the quoted title and the url, then a toast and
            // an open for each social button.
            Assert.Equal(new[]
            {
                "share Share 'Vegetable Biryani' " + post.url,
                "toast Opening facebook page",
                "open fb://page/000000000000000/",
                "toast Opening Instagram page",
                "open instagram://user?username=recipes.sample"
            }, PrintedSince(mark));
        }

        [Fact]
        public void EveryFourthRecipeOpenedShowsTheInterstitialAdWithItsToast()
        {
            var (_, home, model) = LaunchHome();
            // Eight openings of the same post each record whether the ad line appeared, and every
            // ad comes with its toast.
            var withAd = Enumerable.Range(0, 8).Select(i =>
            {
                var mark = Mark();
                OpenFromList(home, Phone.Invoke(() => model.BlogPostItems[0]));
                var printed = PrintedSince(mark);
                Assert.Equal(printed.Contains(AdLine), printed.Contains("toast Support this app by viewing this ad"));
                return printed.Contains(AdLine);
            }).ToList();

            var first = withAd.IndexOf(true);
            // Eight openings at one ad every fourth give exactly two ads, four apart, wherever the
            // first falls; for example at 2 and 6.
            Assert.Equal(2, withAd.Count(a => a));
            Assert.True(withAd[first + 4]);
        }

        [Fact]
        public void TheLikeUsSheetComesOnTheSixthRecipeAfterLaunchThenEverySeventhAndItsChoiceOpens()
        {
            var (_, home, model) = LaunchHome();
            // The sheet depends on the loaded rating, so it is awaited first.
            Wait(() => Helper.Helper.MyAppRating != null);
            // The preset reply picks the Facebook option, so the sheet ends in an open line.
            Phone.ActionSheetReply = "👍🏻 Like us in facebook";
            try
            {
                var start = Mark();
                var sheets = Enumerable.Range(1, 13).Where(i =>
                {
                    var mark = Mark();
                    OpenFromList(home, Phone.Invoke(() => model.BlogPostItems[0]));
                    return PrintedSince(mark).Any(l => l.StartsWith("sheet "));
                }).ToList();

                // Sheets on opening 6 and opening 13: the sixth after launch, then seven openings
                // later.
                Assert.Equal(new[] { 6, 13 }, sheets);
                WaitPrinted(start, "open fb://page/100000000000000/");
            }
            finally
            {
                Phone.ActionSheetReply = null;
            }
        }

        [Fact]
        public void TheRatingAlertComesWhenOpeningsReachTheIntervalAndItsAcceptOpensTheStore()
        {
            LaunchHome();
            Wait(() => File.Exists(AppFile("rateme.json")));
            // With TotalOpen 30, CurrentOpenCount 9 and interval 10, the next launch reaches the
            // interval, shows the alert, and leaves the file at 31 and 1.
            File.WriteAllText(AppFile("rateme.json"), JsonConvert.SerializeObject(new AppRating { TotalOpen = 30, CurrentOpenCount = 9, ReminderInterval = 10 }));
            // Clearing the cached rating makes the next launch read the edited file.
            Helper.Helper.MyAppRating = null;
            // Accepting the alert opens the store listing.
            Phone.AlertReply = true;
            try
            {
                var mark = Mark();
                LaunchHome(fresh: false);
                WaitPrinted(mark, "open market://details?id=com.example.recipeblog");
                Assert.Contains(PrintedSince(mark), l => l.StartsWith("alert Rate "));
                var rating = JsonConvert.DeserializeObject<AppRating>(File.ReadAllText(AppFile("rateme.json")));
                Assert.Equal(1, rating.CurrentOpenCount);
                Assert.Equal(31, rating.TotalOpen);
            }
            finally
            {
                // AlertReply is shared phone state, so it is reset for later tests.
                Phone.AlertReply = false;
            }
        }
    }
}
