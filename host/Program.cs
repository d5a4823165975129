// The start: plays the phone's launcher. Starts the stand-in server, points the app's settings at
// it, launches the app on the stand-in phone and prints the home screen once its list has loaded.
using System;
using System.Linq;
using fenrarel;
using fenrarel.Models;
using fenrarel.Service;
using fenrarel.View;
using fenrarel.ViewModel;
using StandInBlog;
using StandInPhone;
using Xamarin.Forms;

using var server = new BlogServer();
AppConstants.BloggerApiUrl = server.Url;
AppConstants.BlogFeedUrl = server.Url;
BlogPage.DatabaseUrl = server.Url + "/";

FCMDataPayload payload = null;
Phone.Launch(() => new App(ref payload));

AllPostsViewModel Home() =>
    ((Application.Current.MainPage as Landing)?.Children.FirstOrDefault() as NavigationPage)?.RootPage.BindingContext as AllPostsViewModel;

if (!Phone.WaitFor(() => Home()?.BlogPostItems.Count > 0 && Home().TrendingCuisines.Count > 0))
{
    Console.WriteLine("the home list did not load");
    return 1;
}
Console.Write(Phone.Screen());
return 0;
