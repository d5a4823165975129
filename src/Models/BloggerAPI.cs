/*
 * Holds Blogger API settings and builds the v3 base URL for a blog.
 */
namespace fenrarel.Models
{
    public class BloggerAPI
    {
        private string _blogID = "YOUR_BLOG_ID";

        private string _blogAPIEndpoint = "YOUR_BLOGGER_API_KEY";

        public BloggerAPI()
        {

        }

        /// <summary>
        /// The trailing slash lets callers append a resource path, for example "posts", directly.
        /// </summary>
        public string Endpoint
        {
            get
            {
                return "https://www.googleapis.com/blogger/v3/blogs/" + BlogID + "/";
            }
        }

        /// <summary>
        /// Reads the static key, so every instance returns the same value.
        /// </summary>
        public string Key { get { return _blogKey; } }
        public string BlogID { get { return _blogID; } }

        /// <summary>
        /// This static page token is shared across all instances and starts empty.
        /// </summary>
        public static string nextPageToken { get; set; } = "";
        public static string _blogKey = "YOUR_BLOGGER_API_KEY";
    }
}
