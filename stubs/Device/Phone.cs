// Stand-in phone: starts the app the way a Xamarin.Forms platform does (main thread, services,
// page lifecycle, alerts, modal pages, lists asking for more) and prints what a page shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using fenrarel.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandInPhone
{
    public static class Phone
    {
        static readonly ModalNavigation modals = new ModalNavigation();
        static readonly ConditionalWeakTable<Element, object> hooked = new ConditionalWeakTable<Element, object>();

        public static MainThread Main { get; private set; }

        /// <summary>
        /// The answer to the next alerts; false is the cancel button.
        /// </summary>
        public static bool AlertReply { get; set; }

        /// <summary>
        /// The button chosen on the next action sheets; null is the cancel choice.
        /// </summary>
        public static string ActionSheetReply { get; set; }

        /// <summary>
        /// Boots the platform once: main thread, Device services, stylesheets and the phone's own
        /// services in DependencyService.
        /// </summary>
        public static void Start()
        {
            if (Main != null)
                return;
            Main = new MainThread();
            Device.PlatformServices = new PlatformServices(Main, Path.Combine(Path.GetTempPath(), "standin-phone-store"));
            Device.SetIdiom(TargetIdiom.Phone);
            Registrar.RegisterStylesheets(default);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IToastMessage>(new Toast());
            DependencyService.RegisterSingleton<IAdmobInterstitialAds>(new InterstitialAds());
            MessagingCenter.Subscribe<Page, AlertArguments>(Main, Page.AlertSignalName, (page, args) =>
            {
                Console.WriteLine($"alert {args.Title}: {args.Message} [{args.Accept} / {args.Cancel}] -> {(AlertReply ? args.Accept : args.Cancel)}");
                args.SetResult(AlertReply);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Main, Page.ActionSheetSignalName, (page, args) =>
            {
                var choice = ActionSheetReply ?? args.Cancel;
                Console.WriteLine($"sheet {args.Title}: {string.Join(" | ", args.Buttons)} -> {choice}");
                args.SetResult(choice);
            });
        }

        /// <summary>
        /// The launcher: creates the app on the main thread, sends start and shows its MainPage.
        /// </summary>
        public static Application Launch(Func<Application> create)
        {
            Start();
            return Invoke(() =>
            {
                modals.Clear();
                var app = create();
                app.NavigationProxy.Inner = modals;
                app.SendStart();
                Show(app.MainPage);
                app.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage) && Application.Current == app)
                    {
                        modals.Clear();
                        Show(app.MainPage);
                    }
                };
                return app;
            });
        }

        public static T Invoke<T>(Func<T> func) => Main.Invoke(func);

        public static void Invoke(Action action) => Main.Invoke(action);

        /// <summary>
        /// Polls the condition on the main thread until it holds or the time runs out.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                if (Invoke(condition))
                    return true;
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>
        /// The page the user sees: the top modal page, else the app's MainPage.
        /// </summary>
        public static Page TopPage => Invoke(() => modals.Top);

        public static IReadOnlyList<Page> ModalStack => Invoke(() => modals.ModalStack.ToList());

        internal static void Show(Page page)
        {
            if (page == null)
                return;
            Hook(page);
            page.SendAppearing();
        }

        /// <summary>
        /// What a platform's renderers do for the app's pages and lists: tab switches and pushes
        /// send Disappearing and Appearing, and a list whose items run out within its
        /// RemainingItemsThreshold asks for more after each layout.
        /// </summary>
        static void Hook(Element element)
        {
            if (element == null || hooked.TryGetValue(element, out _))
                return;
            hooked.Add(element, null);

            // A page with a renderer: alerts and action sheets are sent to the platform at once.
            if (element is Page shown)
                shown.IsPlatformEnabled = true;
            // As the platform's carousel does, the current item follows the position.
            if (element is CarouselView carousel)
            {
                void follow() => carousel.CurrentItem = carousel.ItemsSource?.Cast<object>().ElementAtOrDefault(carousel.Position);
                carousel.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(carousel.Position)) follow(); };
                if (carousel.ItemsSource is INotifyCollectionChanged slides)
                    slides.CollectionChanged += (s, e) => follow();
            }

            switch (element)
            {
                case MultiPage<Page> tabs:
                    tabs.PropertyChanging += (s, e) =>
                    {
                        if (e.PropertyName == nameof(tabs.CurrentPage))
                            tabs.CurrentPage?.SendDisappearing();
                    };
                    tabs.CurrentPageChanged += (s, e) => Show(tabs.CurrentPage);
                    break;
                case NavigationPage navigation:
                    navigation.Pushed += (s, e) =>
                    {
                        var stack = navigation.Navigation.NavigationStack;
                        if (stack.Count > 1)
                            stack[stack.Count - 2].SendDisappearing();
                        Show(e.Page);
                    };
                    navigation.Popped += (s, e) =>
                    {
                        e.Page.SendDisappearing();
                        Show(navigation.CurrentPage);
                    };
                    break;
                case ItemsView list when list.RemainingItemsThreshold >= 0:
                    if (list.ItemsSource is INotifyCollectionChanged items)
                        items.CollectionChanged += (s, e) => Main.Post(() => AskForMore(list));
                    Main.Post(() => AskForMore(list));
                    break;
            }

            // As the platform's list adapter does, the header view joins the list, taking its
            // binding context.
            if (element is StructuredItemsView withHeader && withHeader.Header is View header && header.Parent == null)
                withHeader.AddLogicalChild(header);
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Hook(child);
            element.ChildAdded += (s, e) => Hook(e.Element);
        }

        static void AskForMore(ItemsView list)
        {
            var count = list.ItemsSource?.Cast<object>().Count() ?? 0;
            if (list.RemainingItemsThreshold >= 0 && count <= list.RemainingItemsThreshold)
                list.SendRemainingItemsThresholdReached();
        }

        /// <summary>
        /// The text the top page shows: tab titles, labels, buttons, entries and the items of its
        /// lists through their templates, one a line.
        /// </summary>
        public static string Screen() => Invoke(() =>
        {
            var text = new StringBuilder();
            Describe(modals.Top, text);
            return text.ToString();
        });

        static void Describe(Page page, StringBuilder text)
        {
            switch (page)
            {
                case TabbedPage tabs:
                    text.AppendLine("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "*" + c.Title : c.Title)));
                    Describe(tabs.CurrentPage, text);
                    break;
                case NavigationPage navigation:
                    Describe(navigation.CurrentPage, text);
                    break;
                case ContentPage content:
                    if (!string.IsNullOrEmpty(content.Title))
                        text.AppendLine("== " + content.Title);
                    Walk(content.Content, text);
                    break;
            }
        }

        static void Walk(Element element, StringBuilder text)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrWhiteSpace(label.Text))
                        text.AppendLine(label.Text.Trim());
                    return;
                case Button button:
                    text.AppendLine("[" + button.Text + "]");
                    return;
                case Entry entry:
                    text.AppendLine("<" + (string.IsNullOrEmpty(entry.Text) ? entry.Placeholder?.Trim() : entry.Text) + ">");
                    return;
                case fenrarel.AdControlView _:
                case fenrarel.AdBanner2 _:
                    text.AppendLine("(ad)");
                    return;
                case ItemsView list:
                    if (list is StructuredItemsView withHeader)
                        Walk(withHeader.Header as Element, text);
                    WalkItems(list.ItemsSource, list.ItemTemplate, text);
                    return;
                case ListView listView:
                    WalkItems(listView.ItemsSource, listView.ItemTemplate, text);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, text);
        }

        static void WalkItems(IEnumerable items, DataTemplate template, StringBuilder text)
        {
            if (items == null || template == null)
                return;
            foreach (var item in items.Cast<object>().ToList())
            {
                var content = template.CreateContent();
                var view = content is ViewCell cell ? cell.View : content as View;
                if (view == null)
                    continue;
                view.BindingContext = item;
                Walk(view, text);
            }
        }
    }

    /// <summary>
    /// The platform's side of modal navigation: the stack of pages shown over the app.
    /// </summary>
    class ModalNavigation : INavigation
    {
        readonly List<Page> stack = new List<Page>();

        public IReadOnlyList<Page> ModalStack => stack;

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        /// <summary>
        /// The page the user sees: the top modal page, else the app's MainPage.
        /// </summary>
        public Page Top => stack.LastOrDefault() ?? Application.Current?.MainPage;

        public void Clear() => stack.Clear();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            var under = Top;
            stack.Add(page);
            page.NavigationProxy.Inner = this;
            under?.SendDisappearing();
            Phone.Show(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = stack.Last();
            stack.Remove(page);
            page.SendDisappearing();
            Top?.SendAppearing();
            return Task.FromResult(page);
        }

        public void InsertPageBefore(Page page, Page before) => throw new NotSupportedException();
        public Task<Page> PopAsync() => throw new NotSupportedException();
        public Task<Page> PopAsync(bool animated) => throw new NotSupportedException();
        public Task PopToRootAsync() => throw new NotSupportedException();
        public Task PopToRootAsync(bool animated) => throw new NotSupportedException();
        public Task PushAsync(Page page) => throw new NotSupportedException();
        public Task PushAsync(Page page, bool animated) => throw new NotSupportedException();
        public void RemovePage(Page page) => throw new NotSupportedException();
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class Toast : IToastMessage
    {
        public void LongAlert(string message) => Console.WriteLine("toast " + message);

        public void ShortAlert(string message) => Console.WriteLine("toast " + message);
    }

    /// <summary>
    /// Ad service: prints that the unit was asked for and shows nothing.
    /// </summary>
    class InterstitialAds : IAdmobInterstitialAds
    {
        public Task Display(string adId)
        {
            Console.WriteLine("ad " + adId);
            return Task.CompletedTask;
        }
    }
}
