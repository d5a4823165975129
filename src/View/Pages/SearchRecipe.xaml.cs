/*
 * Code-behind for a recipe search page. It creates a SearchRecipesViewModel as its binding
 * context, and on each search it empties the shown results and the paging token before running the
 * view model's search command. Tapping an item opens it in a modal details page.
 */
using fenrarel.Helper;
using fenrarel.Models;
using fenrarel.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace fenrarel.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchRecipe : ContentPage
    {
        SearchRecipesViewModel viewModel;

        public SearchRecipe()
        {
            InitializeComponent();
            BindingContext = viewModel = new SearchRecipesViewModel();
        }

        private void TxtSearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            // Clear original results first
            viewModel.SearchBlogPostItems.Clear();
            // Reset with the cleared list, so the new search does not carry over the previous
            // query's paging state.
            viewModel.searchNextPageToken = "";

            // We don't need to pass param directly because SearchKeyword has 2 way binding.
            viewModel.SearchItemsCommand.Execute(null);
        }

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e) {
            var tappedEvent = e as TappedEventArgs;
            // The tapped item arrives as the gesture's Parameter.
            var item = tappedEvent.Parameter as items;

            await Navigation.PushModalAsync(new RecipeDetailsPage(item, null));
        }
    }
}
