/*
 * Exercises the Search, Tags and Favorite tabs the way a user does: typing and pressing Search,
 * sending the SearchMore message for further pages, tapping tag tiles and hearts, and selecting
 * list rows. SearchPage and Search are the shared steps. Search waits until the view model is no
 * longer busy, so the checks after it see a finished result. Tests that change the API address or
 * the server's posts put them back in finally, because that state outlives one test and tests run
 * one at a time.
 */
using System.Linq;
using fenrarel.Models;
using fenrarel.View;
using fenrarel.View.Pages;
using fenrarel.ViewModel;
using FFImageLoading.Svg.Forms;
using StandInPhone;
using Xamarin.Forms;
using Xunit;
using static fenrarel.Tests.TestPhone;

namespace fenrarel.Tests
{
    public class BrowseTests
    {
        /// <summary>
        /// Switches to tab 1 and returns the root page of its NavigationPage together with that
        /// page's view model, both read in the same Invoke.
        /// </summary>
        static (SearchRecipe page, SearchRecipesViewModel model) SearchPage(Landing landing) => Phone.Invoke(() =>
        {
            landing.CurrentPage = landing.Children[1];
            var page = (SearchRecipe)((NavigationPage)landing.Children[1]).RootPage;
            return (page, (SearchRecipesViewModel)page.BindingContext);
        });

        /// <summary>
        /// Types the keyword and presses Search, as the user does.
        /// </summary>
        static void Search(SearchRecipe page, SearchRecipesViewModel model, string keyword)
        {
            // The keyword is set before Search is pressed, inside one Invoke, so the press sees
            // the new text.
            Phone.Invoke(() =>
            {
                page.FindByName<Entry>("txtSearchBar").Text = keyword;
                All<Button>(page).Single(b => b.Text == "Search").SendPressed();
            });
            // Waiting on IsBusy rather than on results lets this helper serve searches that find
            // nothing or fail.
            Wait(() => !model.IsBusy);
        }

        [Fact]
        public void SearchListsTheMatchingPostsWithAThumbnailFromTheirContentAndOpensOne()
        {
            var (page, model) = SearchPage(Launch());

            Search(page, model, "dosa");
            // The thumbnail is the first image in the post's content, with its s1600 size segment
            // changed to s400. The content's img tag gains an inline width of 90%.
            var dosa = Assert.Single(Phone.Invoke(() => model.SearchBlogPostItems.ToList()));
            Assert.Equal("Masala Dosa | Crispy South Indian Breakfast", dosa.title);
            Assert.Equal("https://photos.recipes.example/img/s400/masala-dosa-batter.jpg", dosa.image[0].url);
            Assert.Contains("<img style='width:90%;' src=\"https://photos.recipes.example/img/s1600/masala-dosa-batter.jpg\"", dosa.content);
            // The title becomes the keyword followed by " Recipes".
            Assert.Equal("dosa Recipes", Phone.Invoke(() => model.Title));
            Assert.True(Phone.Invoke(() => model.HasResults));

            Search(page, model, "Lassi");
            var lassi = Assert.Single(Phone.Invoke(() => model.SearchBlogPostItems.ToList()));
            Assert.Equal("Mango Lassi", lassi.title);
            // A post with no image in its content gets an empty url, not the placeholder.
            Assert.Equal("", lassi.image[0].url);

            // The row is opened through the tap gesture whose CommandParameter is that post.
            Phone.Invoke(() => Tap(page, t => t.CommandParameter == lassi));
            var recipe = Assert.IsType<RecipeDetailsPage>(Phone.TopPage);
            Assert.Equal("Mango Lassi", Phone.Invoke(() => recipe.Title));
        }

        [Fact]
        public void MoreResultsPageTheSameSearchAndStopAfterTheLastPage()
        {
            var (page, model) = SearchPage(Launch());
            Search(page, model, "cup");
            // The first search page holds ten posts.
            Assert.Equal(10, Phone.Invoke(() => model.SearchBlogPostItems.Count));

            // SearchMore is sent with an empty-string sender. The first message loads the next
            // page and the second finds nothing further.
            Phone.Invoke(() => MessagingCenter.Send("", "SearchMore"));
            Wait(() => model.SearchBlogPostItems.Count > 10 && !model.IsBusy);
            Phone.Invoke(() => MessagingCenter.Send("", "SearchMore"));
            Wait(() => !model.IsBusy);

            var found = Phone.Invoke(() => model.SearchBlogPostItems.ToList());
            // Thirteen distinct titles means the extra request after the last page added no post
            // again.
            Assert.Equal(13, found.Count);
            Assert.Equal(13, found.Select(p => p.title).Distinct().Count());
            Assert.All(found, p => Assert.Contains("cup", p.content));
        }

        [Fact]
        public void AFailedSearchSaysSoInsteadOfNoMatch()
        {
            var (page, model) = SearchPage(Launch());
            var mark = Mark();
            // A /down address makes the search request fail. BloggerApiUrl is static, so it is
            // restored in finally for the tests that follow.
            AppConstants.BloggerApiUrl = Server.Url + "/down";
            try
            {
                Search(page, model, "dosa");
            }
            finally
            {
                AppConstants.BloggerApiUrl = Server.Url;
            }

            // A failure shows its own toast and never the no-match one.
            Assert.Contains("toast Search failed. Please check your internet connection and try again.", PrintedSince(mark));
            Assert.DoesNotContain(PrintedSince(mark), l => l.StartsWith("toast No matching recipe found"));
        }

        [Theory]
        [InlineData("pizza")]
        [InlineData("")]
        public void NoMatchOrNoKeywordShowsTheEmptyStateAndTheToast(string keyword)
        {
            var (page, model) = SearchPage(Launch());
            // A successful search first fills the list, so the check below also shows that old
            // results are cleared.
            Search(page, model, "rice");
            var mark = Mark();

            Search(page, model, keyword);

            Assert.Empty(Phone.Invoke(() => model.SearchBlogPostItems));
            Assert.True(Phone.Invoke(() => model.ShowEmptyMsg));
            Assert.False(Phone.Invoke(() => model.HasResults));
            // With nothing found, the title goes back to plain Search.
            Assert.Equal("Search", Phone.Invoke(() => model.Title));
            Assert.Contains("toast No matching recipe found. Go to about and send us your recipe suggestions thankyou.", PrintedSince(mark));
            Assert.Contains("SEARCH TO FILL THIS PLATE", Phone.Screen());
        }

        [Fact]
        public void TagsShowsEveryLabelTwoToARowAndATileOpensItsPosts()
        {
            var landing = Launch();
            var tags = Assert.IsType<Tags>(TopOf(landing, 2));
            var rows = Phone.Invoke(() => tags.FindByName<StackLayout>("stackTags"));
            // Seven labels at two per row make four rows, the last with a single tile.
            Wait(() => rows.Children.Count == 4);
            var labels = Phone.Invoke(() => (AllTagPostsViewModel)tags.BindingContext);
            // Running the labels command again leaves the four rows as they were.
            Phone.Invoke(() => labels.AllLabelsItemsCommand.Execute(null));
            Wait(() => labels.AllCategoriesLoaded.Count == 2);
            Assert.Equal(4, Phone.Invoke(() => rows.Children.Count));

            var tiles = Phone.Invoke(() => rows.Children.Select(row => All<Label>(row).Select(l => l.Text).ToArray()).ToList());
            Assert.All(tiles, row => Assert.Equal(2, row.Length));
            // The empty slot in the last row reads null and is filtered out; tile texts are the
            // labels in upper case.
            Assert.Equal(new[] { "BREAKFAST", "CURRY", "DESSERTS", "DIWALI SPECIALS", "DRINKS", "RICE", "SNACKS" }, tiles.SelectMany(t => t).Where(t => t != null).OrderBy(t => t));

            // The tile to tap is the inner StackLayout that holds the CURRY label.
            var curry = Phone.Invoke(() => All<StackLayout>(rows).First(s => s.Children.OfType<Label>().Any(l => l.Text == "CURRY")));
            Phone.Invoke(() => Tap(curry));
            var tagPosts = Assert.IsType<TagPosts>(TopOf(landing, 2));
            var model = Phone.Invoke(() => (AllTagPostsViewModel)tagPosts.BindingContext);
            Wait(() => model.SelectedLabelPosts.Count == 3);

            var posts = Phone.Invoke(() => model.SelectedLabelPosts.ToList());
            // A post with an image uses it as its thumbnail; Chana Masala has none and gets the
            // shared placeholder.
            Assert.Equal("https://photos.recipes.example/s1800/paneer-butter-masala.jpg", posts.Single(p => p.Title.Title.StartsWith("Paneer")).Thumbnail.Image);
            Assert.Equal(Placeholder, posts.Single(p => p.Title.Title == "Chana Masala").Thumbnail.Image);

            Phone.Invoke(() => tagPosts.FindByName<ListView>("ItemsListView").SelectedItem = posts[0]);
            var recipe = Assert.IsType<RecipeDetailsPage>(Phone.TopPage);
            // The recipe title is the post title up to its first '|'.
            Assert.Equal(posts[0].Title.Title.Split('|')[0], Phone.Invoke(() => recipe.Title));
        }

        [Fact]
        public void TheFavoriteTabListsTheSavedRecipesOpensOneAndItsHeartRemovesIt()
        {
            var (landing, home, homeModel) = LaunchHome();
            var favourites = Assert.IsType<Favourite>(TopOf(landing, 3));
            var cards = Phone.Invoke(() => favourites.FindByName<StackLayout>("lstFavourits"));

            // The Favorite tab starts empty and shows its no-favourites panel.
            Phone.Invoke(() => landing.CurrentPage = landing.Children[3]);
            Wait(() => favourites.FindByName<StackLayout>("stackNoFavourite").IsVisible);
            Assert.Contains("No favourites yet", Phone.Screen());

            var list = Phone.Invoke(() => home.FindByName<CollectionView>("ctrlScroll"));
            foreach (var post in Phone.Invoke(() => new[] { homeModel.BlogPostItems[0], homeModel.BlogPostItems[1] }))
            {
                // On a home list row, the heart is the SvgCachedImage whose ClassId is the post
                // url.
                Phone.Invoke(() => Tap(All<SvgCachedImage>(ItemView(list, post)).Single(i => i.ClassId == post.url)));
                Wait(() => post.IsFavourite);
            }
            // Leaving the Favorite tab and coming back rebuilds its cards from the two saved
            // posts.
            Phone.Invoke(() => landing.CurrentPage = landing.Children[0]);
            Phone.Invoke(() => landing.CurrentPage = landing.Children[3]);
            Wait(() => cards.Children.Count == 2);
            Assert.False(Phone.Invoke(() => favourites.FindByName<StackLayout>("stackNoFavourite").IsVisible));
            Assert.Contains("ONION PAKODA", Phone.Screen());

            // Opening a favourite pushes a modal, so the count before the tap is kept to compare.
            var modals = Phone.ModalStack.Count;
            Phone.Invoke(() => Tap(cards.Children[0]));
            Wait(() => Phone.ModalStack.Count == modals + 1);
            var recipe = Assert.IsType<RecipeDetailsPage>(Phone.TopPage);
            Assert.Equal("Vegetable Biryani", Phone.Invoke(() => recipe.Title));

            // The second SvgCachedImage in a card is its heart. It removes the card at once and
            // clears IsFavourite on the matching home item, leaving only the second post saved.
            Phone.Invoke(() => Tap(All<SvgCachedImage>(cards.Children[0]).ElementAt(1)));
            Assert.Equal(1, Phone.Invoke(() => cards.Children.Count));
            Assert.False(Phone.Invoke(() => homeModel.BlogPostItems[0].IsFavourite));
            Assert.Equal(homeModel.BlogPostItems[1].url, Assert.Single(Helper.Helper.MyFavourites).Url);

            // Taking Onion Pakoda out of the server's posts makes fetching it fail; it is put back
            // at the same index in finally.
            var posts = Server.Data.posts;
            var gone = posts.Single(p => p.title == "Onion Pakoda");
            var at = posts.IndexOf(gone);
            posts.Remove(gone);
            try
            {
                var mark = Mark();
                modals = Phone.ModalStack.Count;
                Phone.Invoke(() => Tap(cards.Children[0]));
                // A failed open shows a toast, pushes no modal and prints no unhandled line.
                WaitPrinted(mark, "toast Could not open this recipe. Please check your internet connection and try again.");
                Assert.Equal(modals, Phone.ModalStack.Count);
                Assert.DoesNotContain(PrintedSince(mark), l => l.StartsWith("unhandled"));
            }
            finally
            {
                posts.Insert(at, gone);
            }
        }
    }
}
