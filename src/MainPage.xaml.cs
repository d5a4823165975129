/*
 * Builds a content page whose bindings resolve against an AllPostsViewModel created in the
 * constructor. The page subscribes to connectivity changes, but its connectivity, selection and
 * appearing handlers add nothing beyond the base appearing call.
 */
using fenrarel.View.Pages;
using fenrarel.ViewModel;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace fenrarel
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    public partial class MainPage : ContentPage
    {
        AllPostsViewModel viewModel;
        public MainPage()
        {
            InitializeComponent();

            // One instance serves as both the field and the BindingContext, so code using the
            // field sees the state that the bindings show.
            BindingContext = viewModel = new AllPostsViewModel();
            IsVisible = true;

            // The handler attaches to the shared CrossConnectivity.Current instance, so each new
            // page adds another subscription.
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        } 

        async void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
