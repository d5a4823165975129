/*
 * Shows a full-screen offline page that listens for connectivity changes and reveals a status
 * label when the connection returns. Tapping its button replaces the app's main page with Landing
 * once the device is connected.
 */
using fenrarel.Models;
using Plugin.Connectivity;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace fenrarel.View.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoInternet : ContentPage
    {
        public NoInternet()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            imgNoWifi.Source = AssetsHelper.GetFullyQualifiedImagePath("no_connection.png", "fenrarel.Assets.NoWifi.");
            // Subscribes to the static plugin event until the page is left.
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;

        }
        private void Button_Clicked(object sender, EventArgs e)
        {
            // Taps while offline do nothing, so the user stays on this page until the plugin
            // reports a connection.
            if (CrossConnectivity.Current.IsConnected)
            {
                CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
                // Replacing MainPage rather than pushing discards this page. Unsubscribing first
                // stops the static event from calling back into the discarded page.
                Application.Current.MainPage = new Landing(null);
                
            }
        }

        private void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            if (e.IsConnected)
            {
                // The label is only ever made visible here; nothing hides it again if the
                // connection drops later.
                lblStatus.IsVisible = true;
                lblStatus.TextColor = Color.White;

            }
        }
    }
}
