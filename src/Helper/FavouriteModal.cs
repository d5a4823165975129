/*
 * Holds one saved favourite post, stored as an element of the JSON array in myfavourites.json.
 */
using System;

namespace fenrarel.Helper
{
    public class FavouriteModal
    {
        public string Url { get; set; }
        public DateTime FavouriteDateTime { get; set; }
        public string ImageUrl { get; set; }
        public string PostName { get; set; }
        public string PostLink { get; set; }
    }
}
