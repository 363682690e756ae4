// Stand-in for a Xamarin.Forms platform (Forms.Init of a Droid or iOS head): no Xamarin.Forms
// platform is served for this machine, so this headless device lets the real pages run without a
// screen. It renders nothing; it runs actions and timers on its main thread's loop, reads URIs
// and gives plain sizes.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HeadlessForms
{
    /// <summary>
    /// Sets up Xamarin.Forms for a headless device, as a platform's Forms.Init would.
    /// </summary>
    public static class Forms
    {
        /// <summary>
        /// The size the device reports for its screen, in device-independent units.
        /// </summary>
        public static readonly Size ScreenSize = new Size(360, 640);

        /// <summary>
        /// Sets up the device; the calling thread becomes the main thread, where the app's async
        /// continuations and main-thread actions run one at a time.
        /// </summary>
        public static void Init()
        {
            MainThreadContext.Instance.MainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(MainThreadContext.Instance);
            Device.Info = new HeadlessDeviceInfo();
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessResourcesProvider>();
        }

        /// <summary>
        /// Runs the main thread's loop for a while: call it from the thread that called Init.
        /// </summary>
        public static void Run(TimeSpan time)
        {
            MainThreadContext.Instance.Run(time);
        }
    }

    /// <summary>
    /// Stands in for a device's UI thread: work posted to it (async continuations, main-thread
    /// actions, timers) waits in a queue until the main thread runs its loop.
    /// </summary>
    class MainThreadContext : SynchronizationContext
    {
        public static readonly MainThreadContext Instance = new MainThreadContext();

        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        public Thread MainThread { get; set; }

        public override void Post(SendOrPostCallback d, object state)
        {
            _queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == MainThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(_ => { try { d(state); } finally { done.Set(); } }, null);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs the queued work, and what it queues in turn, for the given time.
        /// </summary>
        public void Run(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            Action work;
            while (_queue.TryTake(out work, Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds)))
                work();
        }
    }

    class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => Forms.ScreenSize;
        public override Size ScaledScreenSize => Forms.ScreenSize;
        public override double ScalingFactor => 1;
    }

    class HeadlessResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class HeadlessTicker : Ticker
    {
        Timer _timer;

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>
    /// The app's own storage (where image downloads are cached): a folder under the temp path.
    /// </summary>
    class HeadlessStorage : IIsolatedStorageFile
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "HeadlessForms");

        static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => Thread.CurrentThread != MainThreadContext.Instance.MainThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainThreadContext.Instance.Post(_ => action(), null);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new HeadlessStorage();

        public void OpenUriAction(Uri uri) { }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Device.BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() { }

        /// <summary>
        /// A plain size: one line of text, or a fixed box, within the given constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var width = Math.Min(100, widthConstraint);
            var height = Math.Min(view is Label || view is Button || view is Entry ? 20 : 40, heightConstraint);
            return new SizeRequest(new Size(width, height));
        }
    }
}
