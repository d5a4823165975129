/*
 * A post-source contract that pages with nextPageToken. Search always returns SearchBlogPosts,
 * whatever T is.
 */
using System.Threading.Tasks;

namespace fenrarel.Service
{
    public interface IPosts<T>
    {
        Task<T> GerRecentPosts(string nextPageToken);
        Task<T> GetHomepagePosts(string nextPageToken);
        Task<fenrarel.Models.SearchBlogPosts> SearchPosts(string keyword, string searchNextPageToken);
        Task<T> LoadAllPostLabels();
        Task<T> LoadSelectedLabelPosts(string labelName);
    }
}
