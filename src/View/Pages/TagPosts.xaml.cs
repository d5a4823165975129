/*
 * Lists the posts for one selected label and opens a detail page when a post is tapped. The label
 * constructor creates an AllTagPostsViewModel, binds it as the page's context, clears its post
 * list, sets its label and runs its load command. Selecting an item builds a FavouriteModal from
 * the post's links, thumbnail and title, then pushes RecipeDetailsPage modally.
 */
using fenrarel.Helper;
using fenrarel.Models;
using fenrarel.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace fenrarel.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TagPosts : ContentPage
    {
        AllTagPostsViewModel allTagPostsViewModel;

        public TagPosts()
        {
            InitializeComponent();
        }

        public TagPosts(string selectedLabel)
        {
            InitializeComponent();
            Title = selectedLabel;
            BindingContext = allTagPostsViewModel = new AllTagPostsViewModel(selectedLabel);
            allTagPostsViewModel.SelectedLabelPosts.Clear();
            allTagPostsViewModel.selectedLabel = selectedLabel;
            allTagPostsViewModel.SelectedLabelsItemsCommand.Execute(null);
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var post = args.SelectedItem as entry;
            if (post == null)
                return;
            // SingleOrDefault throws if more than one link has rel "alternate"; if none has it, ?.
            // leaves the URL null.
            string getUrl = post.Properties.SingleOrDefault(o => o.rel == "alternate")?.href;
            FavouriteModal favouriteModal = new FavouriteModal()
            {
                FavouriteDateTime = DateTime.Now,
                Url = getUrl,
                ImageUrl = post.Thumbnail.Image,
                PostLink = post.Properties.SingleOrDefault(o => o.rel == "self")?.href,
                PostName = post.Title.Title
            };
            await Navigation.PushModalAsync(new RecipeDetailsPage(post, favouriteModal));
            // Clearing the selection lets the same post be tapped again; the null check above
            // ignores the event this reset raises.
            ItemsListView.SelectedItem = null;
        }

        private void ItemsListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
        }
    }
}
