using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using fenrarel.Models;
using fenrarel.Service;
using fenrarel.View;
using fenrarel.ViewModel;
using StandInBlog;
using StandInPhone;
using Xamarin.Forms;
using Xunit;

namespace fenrarel.Tests
{
    /// <summary>
    /// One stand-in server and one stand-in phone for the whole run; the app data folder is a
    /// temporary folder set before the app's Helper is first touched.
    /// </summary>
    static class TestPhone
    {
        /// <summary>
        /// The image the app gives a post that has none.
        /// </summary>
        public const string Placeholder = "http://4.bp.blogspot.com/-qOsPDdeIP6Q/XB4_nlYNilI/AAAAAAAAMD4/S3yiJFsYQ9USos0bPsJL4UF7njViwz_nACK4BGAYYCw/s200/img.gif";

        public static string DataFolder { get; private set; }
        public static BlogServer Server { get; private set; }
        static readonly StringBuilder output = new StringBuilder();

        [ModuleInitializer]
        internal static void Init()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "fenrarel-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataFolder);
            Console.SetOut(new Capture(Console.Out));
            Server = new BlogServer();
            AppConstants.BloggerApiUrl = Server.Url;
            AppConstants.BlogFeedUrl = Server.Url;
            BlogPage.DatabaseUrl = Server.Url + "/";
            // A first request readies the HTTP stack, so that a cold start does not hold the app's
            // first requests back past Settle.
            using (var client = new System.Net.Http.HttpClient())
                client.GetStringAsync(Server.Url + "/Promotions/.json").Wait();
            Phone.Start();
        }

        public static string AppFile(string name) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), name);

        /// <summary>
        /// Launches the app as the phone's launcher does; fresh means a new install: no app files
        /// and nothing loaded from them.
        /// </summary>
        public static Landing Launch(FCMDataPayload payload = null, bool fresh = true)
        {
            Settle();
            if (fresh)
            {
                foreach (var file in Directory.GetFiles(Path.GetDirectoryName(AppFile("x"))))
                    File.Delete(file);
                Helper.Helper.MyFavourites = null;
                Helper.Helper.MyAppRating = null;
            }
            Phone.Launch(() => new App(ref payload));
            return Phone.Invoke(() => Application.Current.MainPage as Landing);
        }

        /// <summary>
        /// Launches and waits for the Home list's first page.
        /// </summary>
        public static (Landing landing, Home home, AllPostsViewModel model) LaunchHome(bool fresh = true)
        {
            var landing = Launch(null, fresh);
            var home = Phone.Invoke(() => (Home)((NavigationPage)landing.Children[0]).RootPage);
            var model = Phone.Invoke(() => (AllPostsViewModel)home.BindingContext);
            Assert.True(Phone.WaitFor(() => model.BlogPostItems.Count > 0 && !model.IsAllRecipesLoaded));
            return (landing, home, model);
        }

        /// <summary>
        /// Lets the loads of an earlier launch end first, so that their messages reach only the
        /// pages they came from.
        /// </summary>
        static void Settle()
        {
            int count() { lock (Server.Requests) return Server.Requests.Count; }
            for (int last = -1; count() != last; System.Threading.Thread.Sleep(300))
                last = count();
            Phone.Invoke(() => { });
        }

        public static void Wait(Func<bool> condition) => Assert.True(Phone.WaitFor(condition), "timed out");

        public static int Mark()
        {
            lock (output)
                return output.Length;
        }

        /// <summary>
        /// The lines printed since the mark.
        /// </summary>
        public static List<string> PrintedSince(int mark)
        {
            lock (output)
                return output.ToString(mark, output.Length - mark).Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public static void WaitPrinted(int mark, string line) => Assert.True(Phone.WaitFor(() => PrintedSince(mark).Contains(line)), "not printed: " + line);

        /// <summary>
        /// The elements under root, templates of lists left out, in tree order.
        /// </summary>
        public static IEnumerable<T> All<T>(Element root) where T : Element
        {
            if (root is T match)
                yield return match;
            foreach (var child in ((IElementController)root).LogicalChildren.ToList())
                foreach (var found in All<T>(child))
                    yield return found;
        }

        /// <summary>
        /// A list item as the phone draws it: the template's view bound to the item.
        /// </summary>
        public static Xamarin.Forms.View ItemView(ItemsView list, object item)
        {
            var view = (Xamarin.Forms.View)list.ItemTemplate.CreateContent();
            list.AddLogicalChild(view);
            view.BindingContext = item;
            return view;
        }

        /// <summary>
        /// A tap on the first view under root whose tap recognizer matches.
        /// </summary>
        public static void Tap(Element root, Func<TapGestureRecognizer, bool> which = null)
        {
            var view = All<Xamarin.Forms.View>(root).First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => which == null || which(t)));
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First(t => which == null || which(t)).SendTapped(view);
        }

        public static Page TopOf(Landing landing, int tab) => Phone.Invoke(() => ((NavigationPage)landing.Children[tab]).CurrentPage);

        class Capture : TextWriter
        {
            readonly TextWriter original;

            public Capture(TextWriter original)
            {
                this.original = original;
            }

            public override Encoding Encoding => original.Encoding;

            public override void Write(char value)
            {
                lock (output)
                    output.Append(value);
                original.Write(value);
            }

            public override void Write(string value)
            {
                lock (output)
                    output.Append(value);
                original.Write(value);
            }
        }
    }
}
