// Stand-in for the FirebaseDatabase.net package: builds the REST address of a node,
// <url><child>/.json, which the app then fetches itself.
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseOptions
    {
    }

    public class FirebaseClient
    {
        public FirebaseClient(string baseUrl, FirebaseOptions options)
        {
            BaseUrl = baseUrl;
        }

        internal string BaseUrl { get; }
    }
}

namespace Firebase.Database.Query
{
    public static class QueryExtensions
    {
        public static ChildQuery Child(this FirebaseClient client, string path) => new ChildQuery(client.BaseUrl + path);
    }

    public class ChildQuery
    {
        readonly string url;

        internal ChildQuery(string url)
        {
            this.url = url;
        }

        public Task<string> BuildUrlAsync() => Task.FromResult(url + "/.json");
    }
}
