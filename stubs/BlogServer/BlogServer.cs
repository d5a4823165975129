// Stand-in server for the Blogger API v3 (posts, search, bypath, one post), the blog's JSON feed
// (labels, posts of a label) and the Firebase Promotions node, answering on 127.0.0.1 with what it
// computes from a data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInBlog
{
    public class Post
    {
        public string id { get; set; }
        public string title { get; set; }
        public string path { get; set; }
        public List<string> labels { get; set; } = new List<string>();
        public string image { get; set; }
        public string content { get; set; }
    }

    public class BlogData
    {
        public List<Post> posts { get; set; } = new List<Post>();
        public JObject promotion { get; set; }
    }

    public class BlogServer : IDisposable
    {
        const int PageSize = 10;
        readonly HttpListener listener = new HttpListener();
        readonly BlogData data;

        /// <summary>
        /// Port 0 takes a free one; without a path the sample blog.json beside the assembly is
        /// served.
        /// </summary>
        public BlogServer(int port = 0, string dataPath = null)
        {
            data = JsonConvert.DeserializeObject<BlogData>(File.ReadAllText(dataPath ?? Path.Combine(AppContext.BaseDirectory, "blog.json")));
            if (port == 0)
                port = FreePort();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        public BlogData Data => data;

        /// <summary>
        /// Every request answered, as path and query, in order.
        /// </summary>
        public List<string> Requests { get; } = new List<string>();

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            lock (Requests)
                Requests.Add(context.Request.Url.PathAndQuery);
            try
            {
                var reply = Route(context.Request);
                response.StatusCode = reply == null ? 404 : 200;
                var body = Encoding.UTF8.GetBytes(reply == null ? "{\"error\":{\"code\":404,\"message\":\"Not Found\"}}" : reply.ToString(Formatting.None));
                response.ContentType = "application/json; charset=UTF-8";
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                response.StatusCode = 500;
                Console.Error.WriteLine("server " + e.Message);
            }
            finally
            {
                response.Close();
            }
        }

        JToken Route(HttpListenerRequest request)
        {
            var segments = request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            var query = request.QueryString;
            var host = request.Url.GetLeftPart(UriPartial.Authority);

            // Any blog id gets the same posts, and no key parameter is read. The Blogger API v3
            // ties posts to the given blog and refuses calls that bring neither an API key nor an
            // OAuth token.
            if (segments.Length >= 5 && segments[0] == "blogger" && segments[1] == "v3" && segments[2] == "blogs" && segments[4] == "posts")
            {
                var blogId = segments[3];
                if (segments.Length == 5)
                    return Page(host, blogId, data.posts, query["pageToken"]);
                if (segments.Length == 6 && segments[5] == "search")
                    return Page(host, blogId, Search(query["q"] ?? "").ToList(), query["pageToken"]);
                if (segments.Length == 6 && segments[5] == "bypath")
                    return Item(host, blogId, data.posts.FirstOrDefault(p => p.path == query["path"]));
                if (segments.Length == 6)
                    return Item(host, blogId, data.posts.FirstOrDefault(p => p.id == segments[5]));
            }
            // Every feed here is sent as JSON whatever its query says. Blogger's feeds answer in
            // Atom XML unless alt=json is asked for.
            if (segments.Length == 3 && segments[0] == "feeds" && segments[1] == "posts" && segments[2] == "summary")
            {
                // A missing or unreadable max-results becomes 0, so the feed has no entries.
                // Blogger returns its default number of entries instead.
                int.TryParse(query["max-results"], out var max);
                return Feed(host, data.posts.Take(max), true);
            }
            if (segments.Length == 5 && segments[0] == "feeds" && segments[1] == "posts" && segments[2] == "default" && segments[3] == "-")
                return Feed(host, data.posts.Where(p => p.labels.Contains(segments[4])), false);
            if (segments.Length == 2 && segments[0] == "Promotions" && segments[1] == ".json")
                return data.promotion;
            return null;
        }

        IEnumerable<Post> Search(string q) =>
            data.posts.Where(p => p.title.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0 || p.content.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0);

        /// <summary>
        /// Pages of ten; the token is where the next page starts, and the last page has none.
        /// </summary>
        JObject Page(string host, string blogId, List<Post> posts, string pageToken)
        {
            // The maxResults parameter is ignored and pages always hold ten. The token is the
            // plain offset of the next post, where Blogger's tokens are opaque strings.
            int.TryParse(pageToken, out var start);
            var next = start + PageSize < posts.Count ? (start + PageSize).ToString() : null;
            return Listing(host, blogId, posts.Skip(start).Take(PageSize), next);
        }

        JObject Listing(string host, string blogId, IEnumerable<Post> posts, string nextPageToken)
        {
            var listing = new JObject { ["kind"] = "blogger#postList" };
            if (nextPageToken != null)
                listing["nextPageToken"] = nextPageToken;
            var items = new JArray(posts.Select(p => Item(host, blogId, p)));
            if (items.Count > 0)
                listing["items"] = items;
            return listing;
        }

        static string SelfLink(string host, string blogId, Post post) => $"{host}/blogger/v3/blogs/{blogId}/posts/{post.id}";

        static JObject Item(string host, string blogId, Post post) => post == null ? null : new JObject
        {
            ["kind"] = "blogger#post",
            ["id"] = post.id,
            ["url"] = host + post.path,
            ["selfLink"] = SelfLink(host, blogId, post),
            ["title"] = post.title,
            ["content"] = post.content,
            ["labels"] = new JArray(post.labels),
            ["images"] = post.image == null ? new JArray() : new JArray(new JObject { ["url"] = post.image })
        };

        /// <summary>
        /// The feed format: text under "$t", a small thumbnail (empty without an image) and the
        /// post's links; the summary feed also lists every label.
        /// </summary>
        JObject Feed(string host, IEnumerable<Post> posts, bool withLabels)
        {
            var feed = new JObject
            {
                ["entry"] = new JArray(posts.Select(p => new JObject
                {
                    ["title"] = new JObject { ["$t"] = p.title },
                    ["content"] = new JObject { ["$t"] = p.content },
                    ["media$thumbnail"] = new JObject { ["url"] = p.image == null ? "" : Regex.Replace(p.image, "/s\\d+/", "/s72-c/") },
                    ["link"] = new JArray(
                        new JObject { ["rel"] = "self", ["type"] = "application/json", ["href"] = SelfLink(host, "feed", p) },
                        new JObject { ["rel"] = "alternate", ["type"] = "text/html", ["href"] = host + p.path, ["title"] = p.title })
                }))
            };
            if (withLabels)
                feed["category"] = new JArray(data.posts.SelectMany(p => p.labels).Distinct().OrderBy(l => l).Select(l => new JObject { ["term"] = l }));
            return new JObject { ["feed"] = feed };
        }

        public void Dispose() => listener.Close();
    }
}
