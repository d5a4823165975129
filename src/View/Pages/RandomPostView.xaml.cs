/*
 * Fetches the blog's post feed as JSON from AppConstants.BlogFeedUrl and deserializes it into
 * BlogPosts, creating a new HttpClient for each call. Both fetch methods catch any exception and
 * return a newly constructed BlogPosts instead, so callers cannot tell a failed request from an
 * empty result. The button handler reaches SearchPosts through LoadRandomPostAsync.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Net.Http;
using Newtonsoft.Json;
using fenrarel.Models;
using FFImageLoading;
using FFImageLoading.Transformations;

namespace fenrarel.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RandomPostView : ContentView
    {
        public RandomPostView()
        {
            InitializeComponent();
        }

        public async Task LoadRandomPostAsync()
        {
            // The posts returned by SearchPosts are discarded here; only the request itself takes
            // place.
            await SearchPosts();
        }

        public async Task<BlogPosts> LoadAllPostLabels()
        {
            BlogPosts posts = new BlogPosts();
            try
            {
                // max-results=0 asks the feed for no entries, so the response carries the
                // feed-level data that is read into AllLabels.
                string url = AppConstants.BlogFeedUrl + "/feeds/posts/summary?alt=json&max-results=0";
                using var client = new HttpClient();
                string result = await client.GetStringAsync(url);
                posts.AllLabels = JsonConvert.DeserializeObject<AllLabels>(result);

            }
            catch (Exception ex)
            {
                string t = ex.Message;
            }
            // Task.FromResult only wraps posts, so awaiting it yields the same object.
            return await Task.FromResult(posts);
        }

        public async Task<BlogPosts> SearchPosts()
        {
            BlogPosts posts = new BlogPosts();
            try
            {
                // Caps the fetch at 100 post summaries; any later posts are not retrieved.
                string url = AppConstants.BlogFeedUrl + "/feeds/posts/summary?alt=json&max-results=100";
                using var client = new HttpClient();
                string result = await client.GetStringAsync(url);
                posts = JsonConvert.DeserializeObject<BlogPosts>(result);
            }
            catch (Exception ex)
            {
                var t = ex.Message;
            }
            return posts;
        }

        private async Task Button_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// async void matches the event-handler signature. SearchPosts catches its own exceptions,
        /// so none reach this handler from there.
        /// </summary>
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            await LoadRandomPostAsync();
        }
    }
}
