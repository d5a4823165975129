/*
 * Shows a list of blog posts bound to an AllPostsViewModel, loading the first batch when the page
 * is built and more as the user scrolls near the end. Selecting a post converts it into an items
 * model and opens it in SinglePostPage. All constructor setup runs only while Content is still
 * null.
 */
using fenrarel.Helper;
using fenrarel.Models;
using fenrarel.ViewModel;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;
using Xamarin.Forms.Xaml;

namespace fenrarel.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllPostPage : ContentPage
    {
        AllPostsViewModel postsViewModel;
        double height = 0;
        double width = 0;

        public AllPostPage()
        {
            if (this.Content == null)
            {
                // Styles labels directly under the element named ItemsListView in black.
                var stylesheet = @"
                    #ItemsListView>label{ color: #000;  }
                ";

                using (var reader = new System.IO.StringReader(stylesheet))
                {
                    Resources.Add(StyleSheet.FromReader(reader));
                }
                InitializeComponent();

                BindingContext = postsViewModel = new AllPostsViewModel();
                NavigationPage.SetHasNavigationBar(this, false);

                // Loads the first batch only if the view model starts with no posts.
                if (postsViewModel.BlogPostItems.Count == 0)
                    postsViewModel.LoadItemsCommand.Execute(null);
            }
                
        }

        protected async override void OnAppearing()
        {
            if (this.Content == null)
            {
                base.OnAppearing();
            }
        }

        void ItemsListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Loads more when the fifth-from-last post appears; with 20 posts that is index 15.
            // Lists shorter than five posts never trigger this.
            if (postsViewModel.BlogPostItems.Count >= 5 && e.Item == postsViewModel.BlogPostItems[postsViewModel.BlogPostItems.Count - 5])
            {
                postsViewModel.LoadItemsCommand.Execute(null);
            }
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var post = args.SelectedItem as TransformedPost;
            // Selection is null when it is cleared, as the deselect below does.
            if (post == null)
            {
                return;
            }
            // The post's single image URL is wrapped in a one-element Image list.
            var item = new items() { title = post.title, content = post.content, IsFavourite = post.IsFavourite, selfLink = post.selfLink, url = post.url, image = new List<Models.Image>() { new Models.Image() { url = post.image } } };

            await Navigation.PushAsync(new SinglePostPage(new SinglePostViewModel(item), null, false, null));

            // Manually deselect item
            ItemsListView.SelectedItem = null;
        }
    }
}
