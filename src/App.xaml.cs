/*
 * Starts the application on a Landing page built from a notification payload, then switches to a
 * NoInternet page at start if the device reports no connection. The app subscribes to connectivity
 * changes, but both that handler and resume only read the connection state into locals.
 */
using fenrarel.Models;
using fenrarel.View;
using fenrarel.View.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace fenrarel
{
    public partial class App : Application
    {
        public App(ref FCMDataPayload payload)
        { 
            InitializeComponent();
            // The payload comes in by ref, but Landing only receives its current value.
            MainPage = new Landing(payload);
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        }

        protected override void OnStart()
        {
            // OnStart runs after the constructor, so this replaces the Landing page that is
            // already assigned.
            if (CrossConnectivity.Current.IsConnected == false)
                MainPage = new NoInternet();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
           bool a = CrossConnectivity.Current.IsConnected;
        }

        async void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            bool TEST = e.IsConnected;
        }
    }
}
