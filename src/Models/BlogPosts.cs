/*
 * Defines the JSON shapes read from two Blogger formats, plus the view-side models built from
 * them. One format is the v3 API, whose "items" carry url, title and content. The other is the
 * feed format, where text sits under "$t" and thumbnails under "media$thumbnail"; JsonProperty
 * attributes map those keys to readable names. TransformedPost is the bindable form of a post for
 * lists and may carry an ad control in place of content. The remaining types model favourites,
 * tags, notifications, promotions and recipe sections.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using fenrarel.Controls;
using fenrarel.ViewModel;
using fenrarel.Helper;

namespace fenrarel.Models
{
    public class Image
    {
        public string url { get; set; }
    }

    public class Replies
    {
        public string totalItems { get; set; }
        public string selfLink { get; set; }
    }

    public class SelfLink
    {
        public string selfLink { get; set; }
    }

    /// <summary>
    /// This is one post as returned under the "items" key of a Blogger v3 response.
    /// </summary>
    public class items
    {
        public string url { get; set; }
        public string selfLink { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public List<Image> images { get; set; }
        public List<Image> image { get; set; }

        public bool IsFavourite { get; set; }
    }

    /// <summary>
    /// Only IsFavourite and FavouriteImagePath go through SetProperty. The other properties are
    /// plain auto-properties, so changing them after binding raises no change notification.
    /// </summary>
    public class TransformedPost : BaseViewModel
    {
        public string url { get; set; }
        public string selfLink { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public string image { get; set; }

        // favourite related
        private bool isFavourite = false;
        public bool IsFavourite
        {
            get { return isFavourite; }
            set { SetProperty(ref isFavourite, value); }
        }

        private string favouriteImagePath;
        public string FavouriteImagePath
        {
            get { return favouriteImagePath; }
            set { SetProperty(ref favouriteImagePath, value); }
        }


        //Ad Related
        public AdControlView GoogleAd { get; set; }
        /// <summary>
        /// Marks the entry as an ad slot, whose content is GoogleAd rather than the post fields.
        /// </summary>
        public bool IsGoogleAd { get; set; }



    }

    /// <summary>
    /// The two feed properties hold feed-format data next to the API items.
    /// </summary>
    public class BlogPosts
    {
        public string nextPageToken { get; set; }

        [JsonProperty("items")]
        public IEnumerable<items> Items { get; set; }

        public AllLabels AllLabels { get; set; }
        public feed feed { get; set; }
    }

    /// <summary>
    /// Same shape as BlogPosts, plus a single top-level image.
    /// </summary>
    public class SearchBlogPosts
    {
        public string nextPageToken { get; set; }

        [JsonProperty("items")]
        public IEnumerable<items> Items { get; set; }

        public AllLabels AllLabels { get; set; }
        public feed feed { get; set; }

        public Image image { get; set; }
    }

    public class Category
    {
        public string term { get; set; }
    }

    public class SwitchTab
    {
        public int TabIndex { get; set; }
    }

    /// <summary>
    /// Pairs a favourite with its URL and the desired favourite state.
    /// </summary>
    public class FavHelper
    {
        public fenrarel.Helper.FavouriteModal FavObj { get; set; }
        public string URL { get; set; }
        public bool IsFav { get; set; }
    }

    public class CuisineTags
    {
        public string TagName { get; set; }
        public string ImagePath { get; set; }
    }

    /// <summary>
    /// category lists labels and entry lists posts. Both come from feed-format JSON.
    /// </summary>
    public class feed
    {
        public IEnumerable<Category> category { get; set; }
        public IEnumerable<entry> entry { get; set; }
    }

    public class AllLabels
    {
        public feed feed { get; set; }
    }

    /// <summary>
    /// Maps the feed's "$t" text value to Title.
    /// </summary>
    public class title
    {
        [JsonProperty("$t")]
        public string Title { get; set; }
    }

    public class Thumbnail
    {
        [JsonProperty("url")]
        public string Image { get; set; }
    }

    /// <summary>
    /// The post body HTML comes from the feed's "$t" value.
    /// </summary>
    public class content
    {
        [JsonProperty("$t")]
        public string HTML { get; set; }
    }

    /// <summary>
    /// A link object from an entry's "link" array, distinguished by rel and type.
    /// </summary>
    public class link
    {
        public string rel { get; set; }
        public string type { get; set; }
        public string href { get; set; }
        public string title { get; set; }
    }

    /// <summary>
    /// One feed-format post. Its links are read from the "link" array into Properties.
    /// </summary>
    public class entry
    {
        public title Title { get; set; }

        [JsonProperty("media$thumbnail")]
        public Thumbnail Thumbnail { get; set; }

        public content Content { get; set; }

        [JsonProperty("link")]
        public List<link> Properties { get; set; }
    }

    public class RandomPostContent
    {
        public entry entry { get; set; }
    }

    /// <summary>
    /// Fields of a push message data payload, kept as plain strings.
    /// </summary>
    public class FCMDataPayload
    {
        public string action { get; set; }
        public string url { get; set; }
        public string tag { get; set; }
    }

    public class LocalNotification
    {

        public string Title { get; set; }
        public string Body { get; set; }
        public int Id { get; set; }
        public int IconId { get; set; }
        public DateTime NotifyTime { get; set; }
    }

    /// <summary>
    /// BGPosition and BGSize keep their defaults when the JSON omits them.
    /// </summary>
    public class Promotions
    {
        public bool Show { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Heading { get; set; }
        public string Message { get; set; }
        public string ImageURL { get; set; }
        public string Tag { get; set; }
        public List<string> Tags { get; set; }
        public List<string> Posts { get; set; }
        public string BGColor { get; set; }
        public string TextColor { get; set; }
        public string BGPosition { get; set; } = "center";
        public string BGSize { get; set; } = "contain";
    }

    /// <summary>
    /// SectionName defaults to "Ingredients" when not supplied.
    /// </summary>
    public class RecipeIngredients
    {
        public string SectionName { get; set; } = "Ingredients";
        public List<Instruction> Ingredients { get; set; }
    }

    /// <summary>
    /// Shared by ingredient lines and recipe steps. IsCompleted tracks a checked item.
    /// </summary>
    public class Instruction
    {
        public string Text { get; set; }
        public bool IsCompleted { get; set; }
        public string BGColor { get; set; }
    }

    /// <summary>
    /// StepCount is held as text, not as a number.
    /// </summary>
    public class RecipeSteps
    {
        public List<string> StepImageURLs { get; set; }
        public List<Instruction> Steps { get; set; }

        public bool HasImages { get; set; }
        public bool HasSteps { get; set; }
        public string StepCount { get; set; }
    }

    public class Recipe
    {
        public string RecipeImage { get; set; }
        public string IngredientHeading { get; set; }
        public List<RecipeIngredients> Ingredients { get; set; }
        public string StepsHeading { get; set; }
        public List<RecipeSteps> Steps { get; set; }
    }
}
