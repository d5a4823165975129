/*
 * Prepares favourites: the command loads them into Helper only when none are held yet, then
 * broadcasts "FavouritesLoaded" with a string sender.
 */
namespace fenrarel.ViewModel
{
    using fenrarel.Helper;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class FavouriteViewModel : BaseViewModel, INotifyPropertyChanged
    {
        public ObservableCollection<FavouriteModal> FavouriteRecipes { get; set; }

        public Command LoadFavouriteItemsCommand { get; set; }

        public FavouriteViewModel()
        {
            Title = "Browse";
            FavouriteRecipes = new ObservableCollection<FavouriteModal>();
            LoadFavouriteItemsCommand = new Command(async () => await ExecuteFavouriteItemsCommand());
        }

        async Task ExecuteFavouriteItemsCommand()
        {
            // Awaiting a one-millisecond delay makes the rest run later, after the command has
            // returned.
            await Task.Delay(1);
            // Loads only when no list is held, so later runs reuse the list already loaded.
            if (Helper.MyFavourites == null)
            {
                Helper.LoadFavourite();
            }
            MessagingCenter.Send<string>("FavouritesLoaded", "FavouritesLoaded");
        }
    }
}
