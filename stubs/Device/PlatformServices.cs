// Stand-in phone: the services a Xamarin.Forms platform gives Device, without any drawing.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandInPhone
{
    public class PlatformServices : IPlatformServices
    {
        readonly MainThread mainThread;
        readonly string storeFolder;

        public PlatformServices(MainThread mainThread, string storeFolder)
        {
            this.mainThread = mainThread;
            this.storeFolder = storeFolder;
        }

        public bool IsInvokeRequired => !mainThread.IsCurrent;

        /// <summary>
        /// Always Light, where a platform reports the theme the system is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => mainThread.Post(action);

        public Ticker CreateTicker() => new PhoneTicker(mainThread);

        /// <summary>
        /// Xamarin.Forms.Xaml must be among them: its resource loader is found through
        /// DependencyService.
        /// </summary>
        public Assembly[] GetAssemblies()
        {
            var xaml = typeof(Xamarin.Forms.Xaml.Extensions).Assembly;
            var loaded = AppDomain.CurrentDomain.GetAssemblies();
            return loaded.Contains(xaml) ? loaded : loaded.Append(xaml).ToArray();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using var md5 = MD5.Create();
            return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Subtitle: return 18;
                case NamedSize.Title: return 22;
                case NamedSize.Header: return 24;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default, where Android looks the name up among its system
        /// colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            var bytes = await client.GetByteArrayAsync(uri, cancellationToken);
            return new MemoryStream(bytes);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore(storeFolder);

        /// <summary>
        /// Only prints the address, where a platform opens it in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("open " + uri.OriginalString);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => mainThread.Post(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => Console.WriteLine("quit");

        /// <summary>
        /// Always 0 by 0, where a platform measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>
    /// Animation clock: signals the animations on the main thread about sixty times a second.
    /// </summary>
    class PhoneTicker : Ticker
    {
        readonly MainThread mainThread;
        Timer timer;

        public PhoneTicker(MainThread mainThread)
        {
            this.mainThread = mainThread;
        }

        protected override void EnableTimer() =>
            timer = new Timer(_ => mainThread.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>
    /// The app's own storage, a folder.
    /// </summary>
    class FolderStore : IIsolatedStorageFile
    {
        readonly string root;

        public FolderStore(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
