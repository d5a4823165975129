/*
 * Searches blog posts by keyword one page at a time and appends the results, giving each a
 * thumbnail URL and HTML ready for display; a second view model wraps one post for display. The
 * search command requests the page named by searchNextPageToken, stores the reply's next token,
 * and is rerun by a "SearchMore" message so the next page lands in the same collection. Its
 * finally block sets the visibility flags, the title and HasResults from how many items the
 * collection holds after the call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Drawing;
using FFImageLoading;
using Newtonsoft.Json.Linq;
using fenrarel.Models;
using fenrarel.Interfaces;
using System.Timers;

namespace fenrarel.ViewModel
{
    public class SearchRecipesViewModel : BaseViewModel
    {
        /// <summary>
        /// Results are appended, so pages accumulate; this class never clears the collection.
        /// </summary>
        public ObservableCollection<items> SearchBlogPostItems { get; set; }
        
        private string searchKeyword;
         
        public string SearchKeyword
        {
            get { return searchKeyword; }
            set {
                if(searchKeyword != value)
                {
                    searchKeyword = value;
                    OnPropertyChanged("SearchKeyword");
                }
            }
        }
        private bool hasResults;
         
        public bool HasResults
        {
            get { return hasResults; }
            set
            {
                if (hasResults != value)
                {
                    hasResults = value;
                    OnPropertyChanged("HasResults");
                }
            }

        }
        /// <summary>
        /// Starts as null and no request is made while it is null, so a caller has to set it before
        /// the first search; each reply replaces it.
        /// </summary>
        public string searchNextPageToken { get; set; }

        public Command SearchItemsCommand { get; set; }

        public SearchRecipesViewModel()
        {
            Title = "Search";
            SearchBlogPostItems = new ObservableCollection<items>();
            SearchItemsCommand = new Command(async () => await ExecuteSearchLoadItemsCommand());
            SearchKeyword = "";
            // Any "SearchMore" message reruns the search, fetching the page for the current token.
            MessagingCenter.Instance.Subscribe<string>(this, "SearchMore", (message)=> {
                SearchItemsCommand.Execute(null);
            });
        }
        async Task ExecuteSearchLoadItemsCommand()
        {
            // A run that starts while another is in progress is ignored.
            if (IsBusy)
                return;
            IsBusy = true;
            ShowSearchAd = true;

            ShowEmptyMsg = false;
            ShowSearchListview = false;
            ShowSearchQuoteText = false;
            bool failed = false;
            try
            {
                // An empty keyword, or a search whose last page is loaded (no token), skips the
                // request, but the finally block still runs and shows the empty state.
                if (searchKeyword.Length > 0 && searchNextPageToken != null)
                {
                    // The keyword is trimmed for the request, but the title below uses it
                    // untrimmed.
                    SearchBlogPosts tmp = await RecentPosts.SearchPosts(searchKeyword.Trim(), searchNextPageToken);
                    
                    searchNextPageToken = tmp.nextPageToken;
                    // A reply without items (no match) adds nothing.
                    foreach (var item in tmp.Items ?? new List<items>())
                    {
                        Regex imgAttrRgx = new Regex("<img.*?src=\"(.*?)\"", RegexOptions.IgnoreCase);
                        // A thumbnail is derived only for posts without images.
                        if (item.image == null || item.image?.Count == 0)
                        {
                            // The first regex finds the first img tag's src; the second takes the
                            // quoted value into group 1.
                            Match img = imgAttrRgx.Match(item.content);
                            Regex rx = new Regex("src=\"?(.*?)?\"", RegexOptions.IgnoreCase);
                            img = rx.Match(img.ToString());

                            item.image = new List<Models.Image>
                            {
                                new Models.Image
                                {
                                    // ".../s1600/x.jpg" becomes ".../s400/x.jpg"; without group 1
                                    // the URL is empty.
                                    url = (img.Groups.Count == 2 ? img.Groups[1].Value.Replace("s700","s400")
                                    .Replace("s800","s400")
                                        .Replace("s900","s400")
                                        .Replace("s1000","s400")
                                        .Replace("s1100","s400")
                                        .Replace("s1200","s400")
                                        .Replace("s1300","s400")
                                        .Replace("s1400","s400")
                                        .Replace("s1500","s400")
                                        .Replace("s1600","s400")
                                        .Replace("s1700","s400")
                                        .Replace("s1800","s400")
                                        .Replace("s1900","s400")
                                    : "")
                                }
                            };
                        }
                        // Renaming href disables the links in the shown HTML. Each img tag gets a
                        // width of 90%.
                        item.content = item.content.Replace("href", "aaa").Replace("<img", "<img style='width:90%;'");
                        SearchBlogPostItems.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Marks the run as failed so the no-match toast below isn't added to the error
                // toast.
                failed = true;
                DependencyService.Get<IToastMessage>().LongAlert("Search failed. Please check your internet connection and try again.");
            }
            finally
            {
                IsBusy = false;
                // Based on the total count, so a page that adds nothing still shows the earlier
                // results.
                ShowEmptyMsg = SearchBlogPostItems?.Count == 0 ? true : false;
                ShowSearchAd = SearchBlogPostItems?.Count == 0 ? true : false;
                ShowSearchListview = SearchBlogPostItems?.Count == 0 ? false : true;
                ShowSearchQuoteText = true;
                // For example keyword "Soup" gives the title "Soup Recipes".
                Title = (SearchBlogPostItems.Count == 0) ? "Search" : SearchKeyword + " Recipes";
                HasResults = (SearchBlogPostItems.Count == 0) ? false : true;
                if (!HasResults && !failed) {
                    DependencyService.Get<IToastMessage>().LongAlert("No matching recipe found. Go to about and send us your recipe suggestions thankyou.");
                }
            }
        }
    }
    public class SinglePostViewModel : BaseViewModel
    {
        public items Item { get; set; }
        
        public SinglePostViewModel(items item = null)
        {
            Title = item?.title;

            Item = item;
        }
        /// <summary>
        /// Builds an items object from the entry, with the same href and img rewrite as search
        /// results, so the page binds to one type.
        /// </summary>
        public SinglePostViewModel(fenrarel.Models.entry item = null)
        {
            Title = item?.Title.Title;

            Item = new Models.items();
            Item.content = item.Content.HTML.Replace("href", "aaa").Replace("<img", "<img style='width:90%;'");
            Item.title = item.Title.Title;
        }
    }
}
