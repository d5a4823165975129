/*
 * Loads blog labels, and the posts under one label, for binding. The full label list is sorted by
 * term and then broadcast as "TrendingLoaded" whether or not the load succeeded, which is how
 * AllPostsViewModel fills its trending cuisines. Both loads share IsBusy, so while one runs, a
 * call to either returns without loading.
 */
namespace fenrarel.ViewModel
{
    using fenrarel.Helper;
    using fenrarel.Models;
    using fenrarel.Service;
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class AllTagPostsViewModel : BaseViewModel
    {
        /// <summary>
        /// Must hold the label before SelectedLabelsItemsCommand runs; the constructor argument
        /// sets only Title.
        /// </summary>
        public string selectedLabel = "";

        public AllTagPostsViewModel(string selectedLbl = null)
        {
            if (selectedLbl != null)
                Title = selectedLbl;
            AllLabels = new ObservableCollection<Category>();
            SelectedLabelPosts = new ObservableCollection<entry>();
            AllCategoriesLoaded = new ObservableCollection<bool>();
            SelectedLabelsItemsCommand = new Command(async () => await ExecuteSelectedLabelsItemsCommand());
            AllLabelsItemsCommand = new Command(async () => await ExecuteAllLabelsLoadItemsCommand());

        }

        public ObservableCollection<Category> AllLabels { get; set; }
        public ObservableCollection<bool> AllCategoriesLoaded { get; set; }
        public Command AllLabelsItemsCommand { get; set; }

        async Task ExecuteAllLabelsLoadItemsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            // A new collection replaces the old one, with a notice so a bound view follows it.
            AllLabels = new ObservableCollection<Category>();
            OnPropertyChanged("AllLabels");
            try
            {
                var results = await RecentPosts.LoadAllPostLabels();

                // Labels are added in ascending order of term.
                foreach (Category categoryItem in results.AllLabels.feed.category.ToList().OrderBy(x => x.term))
                {
                    AllLabels.Add(categoryItem);
                }
                // Gets one true per successful load, so its Count is the number of loads that
                // completed; a failed load adds nothing.
                AllCategoriesLoaded.Add(true);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
                // Sent from finally, so listeners receive the list even after a failure, when it
                // may be empty.
                MessagingCenter.Send<AllTagPostsViewModel, System.Collections.ObjectModel.ObservableCollection<Category>>(this, "TrendingLoaded", AllLabels);
            }
        }

        public ObservableCollection<entry> SelectedLabelPosts { get; set; }
        public Command SelectedLabelsItemsCommand { get; set; }

        async Task ExecuteSelectedLabelsItemsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Posts are appended to SelectedLabelPosts, which is not cleared first.
                var results = await RecentPosts.LoadSelectedLabelPosts(selectedLabel);

                foreach (entry entry in results.feed.entry)
                {
                    // An empty thumbnail gets a fixed fallback image URL before the s72-c segment
                    // is swapped for s1800.
                    if (entry.Thumbnail.Image.Length == 0)
                    {
                        entry.Thumbnail.Image = "http://4.bp.blogspot.com/-qOsPDdeIP6Q/XB4_nlYNilI/AAAAAAAAMD4/S3yiJFsYQ9USos0bPsJL4UF7njViwz_nACK4BGAYYCw/s200/img.gif";
                    }
                    entry.Thumbnail.Image = entry.Thumbnail.Image.Replace("s72-c", "s1800");
                    SelectedLabelPosts.Add(new entry { Title = entry.Title, Thumbnail = entry.Thumbnail, Content = entry.Content, Properties = entry.Properties });
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
