/*
 * Base for the view models. It supplies change notification through SetProperty and
 * OnPropertyChanged, shared busy and load flags, search-screen display flags, a tab-to-icon lookup
 * and the two data services. Derived classes make their fetches through RecentPosts and
 * PromotionalPage, which resolve through DependencyService on each read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace fenrarel.ViewModel
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        string activeTab;
        /// <summary>
        /// CurrentIcon is computed from ActiveTab, so a real change of ActiveTab raises that notice
        /// as well; setting the same tab again raises neither.
        /// </summary>
        public string ActiveTab { get { return activeTab; } set { if (SetProperty(ref activeTab, value)) { OnPropertyChanged("CurrentIcon"); } } }
        public string CurrentIcon
        {
            get
            {
                string iconStr = "";
                // "home" gives afood.png, "search" gives asearch.png, and any other value, null
                // included, gives an empty string.
                switch (ActiveTab)
                {
                    case "home":
                        iconStr = "afood.png"; break;
                    case "search":
                        iconStr = "asearch.png"; break;
                }
                return iconStr;
            }
        }

        private Color barBackgroundColor = Color.FromHex("ffc000");

        public Color BarBackgroundColor { get { return barBackgroundColor; } set { SetProperty(ref barBackgroundColor, value); } }

        /// <summary>
        /// Resolved on every read; when no service is registered, a new AllPostsService is built
        /// each time, so no instance is shared between reads.
        /// </summary>
        public Service.IPosts<Models.BlogPosts> RecentPosts => DependencyService.Get<Service.IPosts<Models.BlogPosts>>() ?? new Service.AllPostsService();

        /// <summary>
        /// Same fallback rule: with nothing registered, each read builds a new BlogPage.
        /// </summary>
        public Interfaces.IBlogPage<Models.Promotions> PromotionalPage => DependencyService.Get<Interfaces.IBlogPage<Models.Promotions>>() ?? new Service.BlogPage();

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public bool IsTrendingLoaded
        {
            get { return isTrendingLoaded; }
            set { SetProperty(ref isTrendingLoaded, value); }
        }

        public bool IsAllRecipesLoaded
        {
            get { return isAllRecipesLoaded; }
            set { SetProperty(ref isAllRecipesLoaded, value); }
        }



        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public bool ShowSearchAd
        {
            get { return _showSearchAd; }
            set { SetProperty(ref _showSearchAd, value); }
        }

        public bool ShowSearchListview
        {
            get { return _hideSearchListview; }
            set { SetProperty(ref _hideSearchListview, value); }
        }

        public bool ShowSearchQuoteText
        {
            get { return _showSearchQuoteText; }
            set
            {
                // Only true takes effect: each true assignment draws a new random quote, even when
                // the flag is already true, and false is ignored.
                if (value)
                {
                    SearchRandomQuote = "--- " + Helper.Helper.SearchQuotes[new Random().Next(0, Helper.Helper.SearchQuotes.Count)] + " ---";
                    SetProperty(ref _showSearchQuoteText, value);
                }
            }
        }
        public string SearchRandomQuote
        {
            get { return _searchRandomQuote; }
            set { SetProperty(ref _searchRandomQuote, value); }
        }

        public bool ShowEmptyMsg
        {
            get { return _ShowEmptyMsg; }
            set
            {
                SetProperty(ref _ShowEmptyMsg, value);
            }
        }

        private string title = string.Empty;
        private bool isBusy = false;
        private bool isTrendingLoaded = false;
        private bool isAllRecipesLoaded = false;
        private bool _showSearchAd = true;
        private bool _hideSearchListview = false;
        private bool _showSearchQuoteText = true;
        /// <summary>
        /// Each instance draws its first quote when it is built; Random.Next(0, Count) picks an
        /// index from 0 to Count-1, so Helper.SearchQuotes must hold at least one entry.
        /// </summary>
        private string _searchRandomQuote = "--- " + Helper.Helper.SearchQuotes[new Random().Next(0, Helper.Helper.SearchQuotes.Count)] + " ---";
        private bool _ShowEmptyMsg = false;

        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one by the type's
        /// default equality; otherwise it stores the value, runs onChanged, then notifies under the
        /// calling property's name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copies the handler first, so a handler removed between the null check and the call
            // cannot cause a null invocation.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
