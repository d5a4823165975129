using fenrarel.Models;
using fenrarel.ViewModel;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace fenrarel.Service
{
    public class AllPostsService : IPosts<BlogPosts>
    {
        const string APIKey = "YOUR_API_KEY";
        const string PromotionalPageID = "YOUR_PROMOTIONAL_PAGE_ID";
        const string BlogID = "YOUR_BLOG_ID";

        //Load Homepage Posts
        public async Task<BlogPosts> GetHomepagePosts(string nextPageToken)
        {
            BlogPosts posts = new BlogPosts();
            //INIT Empty Object
            try
            {
                // Without a stored page token the first page is requested, and otherwise the token
                // is appended.
                var Url = $"{AppConstants.BloggerApiUrl}/blogger/v3/blogs/YOUR_BLOG_ID/posts/?key=YOUR_API_KEY&fetchImages=true";
                // The branch is chosen by the shared BloggerAPI token while the appended value is
                // the parameter, so the two must agree. A null shared token (the last page was
                // loaded) asks for the first page again.
                if (BloggerAPI.nextPageToken?.Length > 0)
                {
                    Url = $"{AppConstants.BloggerApiUrl}/blogger/v3/blogs/YOUR_BLOG_ID/posts/?key=YOUR_API_KEY&fetchImages=true&pageToken=" + nextPageToken;
                }
                //Make http call
                //Http Client declaration
                using var client = new HttpClient();
                //Http Response
                var json = await client.GetStringAsync(Url);

                //Deserializing the JSON string
                posts = JsonConvert.DeserializeObject<BlogPosts>(json);
                // Stores the token for the next page in both shared places. On the last page it
                // becomes whatever the response gives, possibly null.
                BloggerAPI.nextPageToken = posts.nextPageToken;
                AllPostsViewModel.nextPageToken = BloggerAPI.nextPageToken;
            }
            catch (System.Exception ex)
            {
                var error = ex.Message;

            }
            // On any failure the result is the empty BlogPosts created above, never null.
            return await Task.FromResult(posts);
        }

        //Search Posts
        public async Task<SearchBlogPosts> SearchPosts(string keyword, string searchNextPageToken)
        {
            // The keyword is escaped so spaces and symbols survive the query string; a null
            // keyword becomes an empty search.
            var Url = $"{AppConstants.BloggerApiUrl}/blogger/v3/blogs/YOUR_BLOG_ID/posts/search?q=" + Uri.EscapeDataString(keyword ?? "") + "&key=YOUR_API_KEY&fetchBodies=true";
            if (null != searchNextPageToken && searchNextPageToken.Length > 0)
            {
                // A follow-up page repeats the search query with the token.
                Url += "&pageToken=" + searchNextPageToken;
            }

            //Http Client declaration
            using var client = new HttpClient();
            //Http Response
            var json = await client.GetStringAsync(Url);
            var posts = JsonConvert.DeserializeObject<SearchBlogPosts>(json);
            // This only changes the local parameter, so callers must read nextPageToken from the
            // returned object.
            searchNextPageToken = posts.nextPageToken;
            return await Task.FromResult(posts);
        }

        //Load Menu for all the catgories/Menu
        public async Task<BlogPosts> LoadAllPostLabels()
        {
            var posts = new BlogPosts();
            try
            {
                // max-results=0 asks the feed for no entries, leaving only the feed metadata such
                // as its label list.
                var Url = $"{AppConstants.BlogFeedUrl}/feeds/posts/summary?alt=json&max-results=0";

                //Http Client declaration
                using var client = new HttpClient();
                //Http Response
                var json = await client.GetStringAsync(Url);


                posts.AllLabels = JsonConvert.DeserializeObject<AllLabels>(json);
            }
            catch (Exception ex)
            {
                var exceptionMessage = ex.Message;
            }
            return await Task.FromResult(posts);
        }

        //Load Selected  label post
        public async Task<BlogPosts> LoadSelectedLabelPosts(string labelName)
        {
            // The label is added to the path without escaping, so labels with spaces or slashes
            // change the URL.
            var Url = $"{AppConstants.BlogFeedUrl}/feeds/posts/default/-/" + labelName + "?max-results=500&alt=json";


            //Http Client declaration
            using var client = new HttpClient();
            //Http Response
            var json = await client.GetStringAsync(Url);
            // Unlike the paged loads, failures here reach the caller as exceptions.
            var posts = JsonConvert.DeserializeObject<BlogPosts>(json);
            return await Task.FromResult(posts);
        }


        public async Task<BlogPosts> GerRecentPosts(string nextPageToken)
        {
            BlogPosts posts = new BlogPosts();
            try
            {
                //INIT Empty Object
                var Url = $"{AppConstants.BloggerApiUrl}/blogger/v3/blogs/YOUR_BLOG_ID/posts/?key=YOUR_API_KEY&fetchImages=true";
                // Uses the same shared token as GetHomepagePosts, so the two loads move through
                // the same page sequence.
                if (BloggerAPI.nextPageToken?.Length > 0)
                {
                    Url = $"{AppConstants.BloggerApiUrl}/blogger/v3/blogs/YOUR_BLOG_ID/posts/?key=YOUR_API_KEY&fetchImages=true&pageToken=" + nextPageToken;
                }
                //Make http call
                //Http Client declaration
                using var client = new HttpClient();
                //Http Response
                var json = await client.GetStringAsync(Url);

                //Deserializing the JSON string
                posts = JsonConvert.DeserializeObject<BlogPosts>(json);
                BloggerAPI.nextPageToken = posts.nextPageToken;
                AllPostsViewModel.nextPageToken = BloggerAPI.nextPageToken;
            }
            catch (System.Exception ex)
            {
                var error = ex.Message;

            }
            return await Task.FromResult(posts);

        }

        public async Task<BlogPosts> CheckPromotionalUpdates()
        { 
            var Url = $"https://drive.google.com/file/d/YOUR_DRIVE_FILE_ID";
            //Http Client declaration
            using var client = new HttpClient();
            //Http Response
            var json = await client.GetStringAsync(Url);
            var posts = JsonConvert.DeserializeObject<BlogPosts>(json);
            // Exceptions from the request or parsing reach the caller.
            return await Task.FromResult(posts);
        }
    }
}
