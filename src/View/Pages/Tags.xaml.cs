/*
 * Builds a page of tappable category tiles, two per row. The constructor asks the view model for
 * labels and subscribes to AllCategoriesLoaded; each change reloads the embedded tag-image table,
 * shuffles and pairs the labels, picks an image for each by prefix match and rebuilds the rows.
 * Tapping a tile pushes TagPosts for its label.
 */
using fenrarel.Models;
using fenrarel.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Image = Xamarin.Forms.Image;

namespace fenrarel.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tags : ContentPage
    {
        /// <summary>
        /// Also the page's BindingContext; its AllLabels feeds the tiles and AllCategoriesLoaded
        /// triggers each rebuild.
        /// </summary>
        AllTagPostsViewModel AllTagPostsViewModel;
        /// <summary>
        /// One entry per grid row, holding a first label and an optional second.
        /// </summary>
        List<TagAssestPair> AllTags;

        /// <summary>
        /// Tag-image table from the embedded JSON; each entry's Tag is a comma-separated list of
        /// prefixes mapped to one ImageName.
        /// </summary>
        public List<TagAssets> TagsData;

        private static Random rng = new Random();

        public Tags()
        {
            InitializeComponent();

            AllTags = new List<TagAssestPair>();

            BindingContext = AllTagPostsViewModel = new AllTagPostsViewModel();

            // Starts a load only when no labels are held yet.
            if (AllTagPostsViewModel.AllLabels.Count == 0)
            {
                AllTagPostsViewModel.AllLabelsItemsCommand.Execute(null);
            }
            // Tiles are rebuilt on every change to AllCategoriesLoaded.
            AllTagPostsViewModel.AllCategoriesLoaded.CollectionChanged += AllCategoriesLoaded_CollectionChanged;
        }

        /// <summary>
        /// Runs for every change to the collection, so each added category rebuilds all tiles.
        /// </summary>
        void AllCategoriesLoaded_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            LoadTagsData();
        }

        public void SetupUI()
        {
            var ImageSize = 90;
            foreach (var item in AllTags)
            {
                Grid grid = new Grid();
                grid.RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Auto } };
                grid.ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Star } };
                
                var frame1 = new Frame { CornerRadius = 5 };
                var frame2 = new Frame { CornerRadius = 5 };
                // Label1 always shows the first label; Label2 stays empty unless the row has a
                // second one.
                var Label1 = new Label { HorizontalTextAlignment = TextAlignment.Center, FontSize = 15, FontAttributes = FontAttributes.Bold, Text = item.Pair1.Tag.ToUpper(), TextColor = Color.FromHex("#606770") };
                var Label2 = new Label { HorizontalTextAlignment = TextAlignment.Center, FontSize = 15, FontAttributes = FontAttributes.Bold, TextColor = Color.FromHex("#606770") };

                var Image1 = new Image { Source = AssetsHelper.GetFullyQualifiedImagePath(item.Pair1.ImageName, null), HeightRequest = ImageSize, Aspect = Aspect.AspectFit };
                var taps = new TapGestureRecognizer();
                taps.NumberOfTapsRequired = 1;
                // The lambda captures the foreach variable, which is fresh per iteration, so each
                // tile opens its own label.
                taps.Tapped += async (s, e) => {
                    await Navigation.PushAsync(new TagPosts(item.Pair1.Tag));
                }; 
                frame1.GestureRecognizers.Add(taps);
                // An empty Image keeps the right column in place on a one-label row; that frame
                // then gets no tap handler.
                Image Image2 = new Image();

                // Pair2 is null on the last row when the label count is odd; PairIt sets TagName
                // and Tag to the same term, so checking TagName also guards the Tag used below.
                if (item.Pair2?.TagName != null && item.Pair2.TagName.Length > 0)
                {
                    Label2.Text = item.Pair2.Tag.ToUpper();
                    Image2 = new Image { Source = AssetsHelper.GetFullyQualifiedImagePath(item.Pair2.ImageName, null), HeightRequest = ImageSize, Aspect = Aspect.AspectFit };
                    var taps1 = new TapGestureRecognizer();
                    taps1.NumberOfTapsRequired = 1;
                    taps1.Tapped += async (s, e) => {
                        await Navigation.PushAsync(new TagPosts(item.Pair2.Tag));
                    };
                    frame2.GestureRecognizers.Add(taps1);
                }

                frame1.Content = Image1;
                frame2.Content = Image2;
                StackLayout StackImage1 = new StackLayout();
                StackLayout StackImage2 = new StackLayout();

                StackImage1.Children.Add(frame1);
                StackImage1.Children.Add(Label1);
                StackImage1.Padding = new Thickness(15, 5, 10, 5);

                StackImage2.Children.Add(frame2);
                StackImage2.Children.Add(Label2);
                StackImage2.Padding = new Thickness(15, 5, 10, 5);

                // Column 0 holds the first label and column 1 the second; each grid becomes one
                // row appended to stackTags.
                grid.Children.Add(StackImage1, 0, 0);
                grid.Children.Add(StackImage2, 1, 0);
                stackTags.Children.Add(grid);
            }
        }

        /// <summary>
        /// Returns the image of the first table entry with a prefix that the label starts with,
        /// ignoring case and surrounding spaces, and default2.png when none match. For example, an
        /// entry with Tag "soup, stew" matches the label "Soups Winter" through "soup". Entries are
        /// tried in table order, so an earlier broad prefix wins over a later, more specific one.
        /// An empty piece, as from a trailing comma, matches every label.
        /// </summary>
        string ResolveTagName(string searchTag)
        {
            var assets = "default2.png";
            foreach (var item in TagsData)
            {
                var ResultingAsset = (from o in item.Tag.Split(',').ToList()
                                      where searchTag.Trim().ToLower().StartsWith(o.Trim().ToLower())
                                      select o).ToList();
                if (ResultingAsset.Count > 0)
                {
                    assets = item.ImageName;
                    break;
                }
            }
            return assets;
        }

        /// <summary>
        /// Shuffles the labels and then walks them two at a time: counter 0 takes items 0 and 1,
        /// counter 2 takes items 2 and 3, and with five labels the third row holds only item 4 and
        /// has no Pair2.
        /// </summary>
        void PairIt()
        {
            var RandomCategory = Helper.Helper.Shuffle(AllTagPostsViewModel.AllLabels.ToList());
            int counter = 0;
            while (counter < AllTagPostsViewModel.AllLabels.Count)
            {
                // If one pair throws, the error is swallowed and that row is left out; finally
                // still advances counter, so the loop always moves past it.
                try
                {
                    TagAssestPair tagsAssestPair = new TagAssestPair();
                    var filteredData = RandomCategory.Skip(counter).Take(2).ToList();
                    tagsAssestPair.Pair1 = new TagAssets { ImageName = ResolveTagName(filteredData[0].term), Tag = filteredData[0].term, TagName = filteredData[0].term };
                    tagsAssestPair.Pair1.Tag = filteredData[0].term;

                    if (filteredData.Count > 1)
                    {
                        tagsAssestPair.Pair2 = new TagAssets { ImageName = ResolveTagName(filteredData[1].term), Tag = filteredData[1].term, TagName = filteredData[1].term };
                    }
                    AllTags.Add(tagsAssestPair);
                }
                catch (Exception ex)
                {
                    var exceptionMessage = ex.Message;
                    var innerException = ex.InnerException;
                }
                finally
                {
                    counter += 2;
                }
            }
        }

        /// <summary>
        /// Reads the embedded tag-image table, then pairs the labels and builds tiles in place of
        /// the earlier ones; ResolveTagName depends on TagsData, so the table must be loaded before
        /// PairIt runs.
        /// </summary>
        void LoadTagsData()
        {
            // The resource is looked up in MainPage's assembly, so the JSON must be embedded there
            // under exactly this manifest name.
            var assembly = typeof(MainPage).GetTypeInfo().Assembly;
            Stream stream = assembly.GetManifestResourceStream("fenrarel.Assets.Tags.tagsData.json");
            string text = "";
            using (var reader = new System.IO.StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }
            if (TagsData == null)
            {
                TagsData = new List<TagAssets>();
            }
            //Deserializing Tags data
            TagsData = JsonConvert.DeserializeObject<List<TagAssets>>(text);
            AllTags.Clear();
            // SetupUI only appends to stackTags, so the old rows have to be removed here first.
            stackTags.Children.Clear();
            PairIt();
            SetupUI();
        }


        /// <summary>
        /// A null SelectedItem, such as the one raised when the selection is cleared, is ignored.
        /// </summary>
        async void LstAllTags_ItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var todo = args.SelectedItem as Category;
            if (todo == null)
                return;

            await Navigation.PushAsync(new TagPosts(todo.term));
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
        }

        private void ContentPage_ChildAdded(object sender, ElementEventArgs e)
        {
        }

        /// <summary>
        /// Starts a reload whether or not labels are already held, unlike the constructor and
        /// ContentPage_Focused.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            AllTagPostsViewModel.AllLabelsItemsCommand.Execute(null);
        }

        /// <summary>
        /// Tries the load again on focus when the view model still holds no labels.
        /// </summary>
        private void ContentPage_Focused(object sender, FocusEventArgs e)
        {
            if (AllTagPostsViewModel.AllLabels.Count == 0)
            {
                AllTagPostsViewModel.AllLabelsItemsCommand.Execute(null);
            }
        }
    }


}
