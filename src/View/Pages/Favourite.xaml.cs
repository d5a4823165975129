/*
 * Shows the user's favourites as cards built in code from Helper.Helper.MyFavourites, with an
 * empty-state view when that list is empty. The page's appearing, focus and descendant-added
 * events run the view model's LoadFavouriteItemsCommand. Any string message named
 * "FavouritesLoaded" makes the page clear and rebuild every card. Tapping a card's picture fetches
 * the post as JSON over HTTP and opens RecipeDetailsPage with it. Tapping the heart tells the home
 * page through MessagingCenter, calls ToggleFavourite with false, and then rebuilds the list.
 */
using fenrarel.Helper;
using fenrarel.Interfaces;
using fenrarel.Models;
using fenrarel.ViewModel;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Image = Xamarin.Forms.Image;

namespace fenrarel.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Favourite : ContentPage
    {
        /// <summary>
        /// Serves as the page's BindingContext and is kept in a field so the page event handlers
        /// can run its command.
        /// </summary>
        FavouriteViewModel viewModel;
        private bool IsFirstLoadOver { get; set; }
        public Favourite()
        {
            InitializeComponent();
            // Hides the navigation bar, so this page draws no title bar of its own.
            NavigationPage.SetHasNavigationBar(this, false);
            this.BindingContext = viewModel = new FavouriteViewModel();
            // The message payload is ignored. Any string sent under this name from any sender
            // causes a full rebuild.
            MessagingCenter.Instance.Subscribe<string>(this,
                  "FavouritesLoaded",
                  (message) =>
                  {
                      LoadFavourites();
                  });
        }

        /// <summary>
        /// Builds a row layout for each favourite: a 150-wide picture on the left, and on the right
        /// the upper-cased name beside a 35-wide delete button. Tapping a row pushes the details
        /// page onto the navigation stack instead of showing it modally.
        /// </summary>
        private void LoadFavourites_Old()
        {
            // Clearing first means repeated calls replace the cards rather than adding a second
            // copy of each.
            lstFavourits.Children.Clear();

            foreach (var fav in Helper.Helper.MyFavourites)
            {
                var av = new StackLayout();


                var internalStackGrid = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Star },
                    },
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = 150 },
                        new ColumnDefinition { Width = GridLength.Star },
                    }
                };

                Image img = new Image
                {
                    Source = fav.ImageUrl,
                    HeightRequest = 100,
                    MinimumHeightRequest = 100,
                    WidthRequest = 150,
                    Aspect = Aspect.AspectFill
                };


                var internalStackScrollGrid = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Star },
                    },
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = 35 },
                    }
                };
                Label l1 = new Label { Text = fav.PostName.ToUpper(), FontSize = 16 };

                internalStackScrollGrid.Children.Add(l1, 0, 0);

                Button btn = new Button
                {
                    Text = "🗑",
                    BackgroundColor = Color.FromHex("#efefef"),
                    BorderWidth = 0,
                    HeightRequest = 150
                };
                btn.Clicked += (object s, EventArgs e) =>
                {
                    // Passes a model with only Url set, plus false, then rebuilds so the rows
                    // reflect whatever ToggleFavourite changed.
                    Helper.Helper.ToggleFavourite(new FavouriteModal { Url = fav.Url }, false);
                    LoadFavourites();
                };

                internalStackScrollGrid.Children.Add(btn, 1, 0);

                internalStackGrid.Children.Add(img, 0, 0);
                internalStackGrid.Children.Add(internalStackScrollGrid, 1, 0);

                Frame frame = new Frame
                {
                    Content = internalStackGrid,
                };

                TapGestureRecognizer recognizer = new TapGestureRecognizer();
                recognizer.NumberOfTapsRequired = 1;
                recognizer.Tapped += async (object s, EventArgs e) =>
                {
                    var data = await LoadSelectedPost(fav.PostLink);
                    if (data == null)
                    {
                        DependencyService.Get<IToastMessage>().LongAlert("Could not open this recipe. Please check your internet connection and try again.");
                        return;
                    }
                    // The entry gets only the fetched HTML and title. It has no thumbnail, unlike
                    // the one built in LoadFavourites.
                    entry selectedEntry = new entry { Content = new content { HTML = data.content }, Title = new title { Title = data.title } };
                    await Navigation.PushAsync(new RecipeDetailsPage(selectedEntry, fav));
                };
                frame.Padding = new Thickness(10, 0, 10, 0);
                frame.GestureRecognizers.Add(recognizer);

                frame.HeightRequest = 100;

                av.Children.Add(frame);

                lstFavourits.Children.Add(av);

            }

            // With zero favourites the empty-state image is loaded and shown. Otherwise the empty
            // state is hidden and hasFavourite is shown.
            if (Helper.Helper.MyFavourites.Count == 0)
            {
                imgNoFavourite.Source = AssetsHelper.GetFullyQualifiedImagePath("broken-heart.png", "fenrarel.Assets.General.");
                stackNoFavourite.IsVisible = true;
            }
            else
            {
                stackNoFavourite.IsVisible = false;
                hasFavourite.IsVisible = true;
            }

        }

        /// <summary>
        /// Rebuilds the whole card list from MyFavourites on every call, skipping null entries.
        /// Each card is a StackLayout holding a rounded 250-high picture frame, a small round heart
        /// frame, and a bold name label. Negative top margins on the heart and label pull them up
        /// over the frame above them. Each handler captures its own fav, because a foreach variable
        /// is fresh on each iteration.
        /// </summary>
        private void LoadFavourites()
        {
            lstFavourits.Children.Clear();


            // A null MyFavourites adds no cards and skips straight to the visibility logic below.
            if (Helper.Helper.MyFavourites != null)
            {
                foreach (var fav in Helper.Helper.MyFavourites)
                {
                    if (fav != null)
                    {
                        var av = new StackLayout();
                        var frame = new Frame
                        {
                            CornerRadius = 10,
                            Padding = new Thickness(0, 0, 0, 0),
                            Margin = new Thickness(5, 5, 5, 5),
                            HeightRequest = 250,
                            HasShadow = true,
                            BorderColor = Color.FromHex("#fff"),
                            IsClippedToBounds = true,
                        };
                        TapGestureRecognizer recognizer = new TapGestureRecognizer();
                        recognizer.NumberOfTapsRequired = 1;
                        // Tapping the picture fetches the post by its PostLink and opens the
                        // details page modally. If the fetch fails, a toast says so instead.
                        recognizer.Tapped += async (object s, EventArgs e) =>
                        {
                            var data = await LoadSelectedPost(fav.PostLink);
                            if (data == null)
                            {
                                DependencyService.Get<IToastMessage>().LongAlert("Could not open this recipe. Please check your internet connection and try again.");
                                return;
                            }
                            // The HTML and title come from the fetched post, but the thumbnail
                            // comes from the stored favourite's ImageUrl.
                            entry selectedEntry = new entry
                            {
                                Content = new content { HTML = data.content },
                                Title = new title { Title = data.title },
                                Thumbnail = new Thumbnail { Image = fav.ImageUrl }
                            };
                            await Navigation.PushModalAsync(new RecipeDetailsPage(selectedEntry, fav));
                        };

                        // Uses an in-memory cache only, with the fade also enabled for cached
                        // images. Cards therefore fade in again each time the list is rebuilt.
                        var img = new FFImageLoading.Svg.Forms.SvgCachedImage
                        {
                            Source = fav.ImageUrl,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            MinimumHeightRequest = 100,
                            FadeAnimationDuration = 1000,
                            FadeAnimationEnabled = true,
                            FadeAnimationForCachedImages = true,
                            LoadingDelay = 0,
                            CacheType = FFImageLoading.Cache.CacheType.Memory,
                            Aspect = Aspect.AspectFill
                        };

                        // The open-post recognizer sits on the image rather than the frame, so a
                        // tap on the name label or the heart does not open the post.
                        img.GestureRecognizers.Add(recognizer);
                        frame.Content = img;

                        var lblStack = new StackLayout();

                        // like

                        var lbl = new Frame
                        {
                            Content = new FFImageLoading.Svg.Forms.SvgCachedImage
                            {
                                Source = "afavorite.png",
                                HeightRequest = 20,
                                WidthRequest = 20,
                                CacheType = FFImageLoading.Cache.CacheType.Memory,
                            },
                            Margin = new Thickness(0, -30, 10, 0),
                            Padding = new Thickness(5, 5, 5, 5),
                            BackgroundColor = Color.FromHex("#fff"),
                            CornerRadius = 30,
                            BorderColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.End,
                            HeightRequest = 30,
                            WidthRequest = 30,
                            HasShadow = true,
                            IsClippedToBounds = true
                        };

                        TapGestureRecognizer recognizer2 = new TapGestureRecognizer();
                        recognizer2.NumberOfTapsRequired = 1;
                        // First notifies the home page with IsFav false and the Url, then calls
                        // ToggleFavourite, then rebuilds this page.
                        recognizer2.Tapped += (object s, EventArgs e) =>
                        {
                            MessagingCenter.Send(new FavHelper { IsFav = false, URL = fav?.Url }, "OnFavChangedTriggerToHomePage");
                            Helper.Helper.ToggleFavourite(new FavouriteModal { Url = fav?.Url }, false);
                            LoadFavourites();
                        };
                        // Attached to the inner icon image rather than the frame, so only taps on
                        // the icon itself count.
                        lbl.Content.GestureRecognizers.Add(recognizer2);


                        var lbl_PostName = new Label
                        {
                            Margin = new Thickness(7, -20, 0, 0),
                            Text = fav?.PostName?.ToUpper().Trim(),
                            FontSize = 20,
                            TextColor = Color.Black,
                            FontAttributes = FontAttributes.Bold
                        };


                        lblStack.Children.Add(lbl_PostName);

                        av.Children.Add(frame);
                        av.Children.Add(lbl);
                        av.Children.Add(lblStack);
                        lstFavourits.Children.Add(av);
                    }
                }
            }

            // The empty state shows only for a non-null, empty list. A null list falls to the else
            // branch, which shows hasFavourite with no cards.
            if (Helper.Helper.MyFavourites != null && Helper.Helper.MyFavourites.Count == 0)
            {
                imgNoFavourite.Source = AssetsHelper.GetFullyQualifiedImagePath("broken-heart.png", "fenrarel.Assets.General.");
                stackNoFavourite.IsVisible = true;
                hasFavourite.IsVisible = false;
            }
            else
            {
                stackNoFavourite.IsVisible = false;
                hasFavourite.IsVisible = true;
            }

        }

        /// <summary>
        /// Rebuilds from the current MyFavourites without running the view model's command.
        /// </summary>
        void Btn_Clicked(object sender, System.EventArgs e)
        {
            LoadFavourites();
        }

        /// <summary>
        /// Same request and null-on-failure contract as LoadSelectedPost, but static so it can be
        /// called without a page instance.
        /// </summary>
        public static async Task<items> LoadSelectedPost2(string url)
        {
            items posts = new items();
            try
            {

                // A new HttpClient is created for each call and disposed when the try block's
                // scope ends.
                using var client = new HttpClient();
                // The key is appended as the only query string. For example, "posts/1" becomes
                // "posts/1?key=" followed by BloggerAPI._blogKey.
                var response = await client.GetStringAsync(url + "?key=" + BloggerAPI._blogKey);
                posts = JsonConvert.DeserializeObject<items>(response);
            }
            catch (Exception ex)
            {
                // Any exception from the HTTP call or from deserializing ends here, and callers
                // test the null return for failure.
                var errr = ex.Message;
                posts = null;
            }
            return posts;
        }

        /// <summary>
        /// Requests the post at url with the blog key appended as the only query parameter, so url
        /// must not already carry a query string. Any network or JSON failure is caught and null
        /// is returned instead.
        /// </summary>
        public async Task<items> LoadSelectedPost(string url)
        {
            // The empty instance is always replaced: by the parsed result, which Newtonsoft also
            // returns as null for a literal "null" body, or by null in the catch.
            items posts = new items();
            try
            {

                using var client = new HttpClient();
                var response = await client.GetStringAsync(url + "?key=" + BloggerAPI._blogKey);
                posts = JsonConvert.DeserializeObject<items>(response);
            }
            catch (Exception ex)
            {
                var errr = ex.Message;
                posts = null;
            }
            return posts;
        }

        /// <summary>
        /// Has the message-callback shape and does what the constructor's subscription does,
        /// ignoring the message.
        /// </summary>
        private void OnFavouritesLoaded(string message)
        {
            LoadFavourites();
        }

        /// <summary>
        /// Runs the view model's command with no parameter each time the page appears.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            viewModel.LoadFavouriteItemsCommand.Execute(null);
        }

        void ContentPage_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // Runs the same command when the page receives focus.
            viewModel.LoadFavouriteItemsCommand.Execute(null);
        }

        /// <summary>
        /// DescendantAdded is raised for every element added anywhere beneath the page, including
        /// the cards and images that LoadFavourites creates. The command therefore runs once for
        /// each such element.
        /// </summary>
        void ContentPage_DescendantAdded(System.Object sender, Xamarin.Forms.ElementEventArgs e)
        {
            viewModel.LoadFavouriteItemsCommand.Execute(null);
        }
    }
}
