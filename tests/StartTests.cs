/*
 * Launches the app through the test phone and checks startup. Online, it shows the five titled
 * tabs; offline, it shows a no-internet page that stays until the connection returns and Try again
 * is pressed. App objects are read inside Phone.Invoke.
 */
using System.Linq;
using fenrarel.View;
using fenrarel.View.Pages;
using Plugin.Connectivity;
using StandInPhone;
using Xamarin.Forms;
using Xunit;
using static fenrarel.Tests.TestPhone;

namespace fenrarel.Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchedOnlineTheAppOpensTheFiveTabs()
        {
            // Launch is fresh by default: app files are deleted and favourites and rating are
            // cleared before the app starts.
            var landing = Launch();

            Assert.Equal(new[] { "Home", "Search", "Tags", "Favorite", "About" }, Phone.Invoke(() => landing.Children.Select(c => c.Title).ToArray()));
            Assert.StartsWith("tabs: *Home | Search | Tags | Favorite | About", Phone.Screen());
        }

        [Fact]
        public void LaunchedOfflineTheAppShowsNoInternetUntilTryAgainFindsTheConnection()
        {
            // Connectivity is switched off before launching so the app starts offline; the finally
            // block restores it so later tests start online.
            CrossConnectivity.Current.IsConnected = false;
            try
            {
                Launch();
                var page = Assert.IsType<NoInternet>(Phone.Invoke(() => Application.Current.MainPage));
                var tryAgain = Phone.Invoke(() => All<Button>(page).Single(b => b.Text == "Try again"));
                var status = Phone.Invoke(() => page.FindByName<Label>("lblStatus"));

                Phone.Invoke(() => tryAgain.SendClicked());
                // While still offline, Try again keeps the same page and leaves the status label
                // hidden.
                Assert.Same(page, Phone.Invoke(() => Application.Current.MainPage));
                Assert.False(Phone.Invoke(() => status.IsVisible));

                // Reconnecting alone, with no tap, makes the status label visible.
                Phone.Invoke(() => CrossConnectivity.Current.IsConnected = true);
                Assert.True(Phone.Invoke(() => status.IsVisible));
                Assert.Contains("Connected!", Phone.Screen());

                // Only a press after reconnecting replaces the main page with the tab page.
                Phone.Invoke(() => tryAgain.SendClicked());
                Assert.IsType<Landing>(Phone.Invoke(() => Application.Current.MainPage));
            }
            finally
            {
                CrossConnectivity.Current.IsConnected = true;
            }
        }
    }
}
