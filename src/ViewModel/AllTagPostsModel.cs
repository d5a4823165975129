/*
 * Holds a pair of entry posts, Post1 and Post2.
 */
namespace fenrarel.ViewModel
{
    using fenrarel.Models;

    public class AllTagPostsModel
    {
        public entry Post1 { get; set; }
        public entry Post2 { get; set; }
    }
}
