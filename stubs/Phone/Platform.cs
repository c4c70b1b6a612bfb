// Part of the phone stand-in: the main thread, the platform services and the device facts that
// Xamarin.Forms asks of a device head.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>One main thread with a SynchronizationContext, so awaits resume on it.</summary>
    sealed class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<(Action action, bool quiet)> queue = new BlockingCollection<(Action, bool)>();
        readonly Thread thread;
        int pending;
        public long LastActivity = Environment.TickCount64;

        public MainThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public int Pending => Volatile.Read(ref pending);

        public bool IsCurrent => Thread.CurrentThread == thread;

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (action, quiet) in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("main thread: " + ex);
                    Phone.Current?.Show("error: " + ex.GetType().Name + ": " + ex.Message);
                }
                if (!quiet) LastActivity = Environment.TickCount64;
                Interlocked.Decrement(ref pending);
            }
        }

        public void Queue(Action action, bool quiet = false)
        {
            Interlocked.Increment(ref pending);
            if (!quiet) LastActivity = Environment.TickCount64;
            queue.Add((action, quiet));
        }

        public override void Post(SendOrPostCallback d, object state) => Queue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrent)
            {
                action();
                return;
            }
            var done = new ManualResetEventSlim();
            Exception error = null;
            Queue(() =>
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
                finally { done.Set(); }
            });
            done.Wait();
            if (error != null) throw new TargetInvocationException(error);
        }
    }

    /// <summary>Counts the web calls under way, so the phone knows when the app is idle.</summary>
    static class HttpWatch
    {
        static int inFlight, started;
        public static long LastActivity = Environment.TickCount64;
        public static int InFlight => Volatile.Read(ref inFlight);

        /// <summary>Subscribes once per process, however many phones start: each web call counts once.</summary>
        public static void Start(MainThread main)
        {
            if (Interlocked.Exchange(ref started, 1) == 1) return;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name != "HttpHandlerDiagnosticListener") return;
                listener.Subscribe(new Observer<KeyValuePair<string, object>>(pair =>
                {
                    if (pair.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref inFlight);
                    if (pair.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref inFlight);
                    LastActivity = Environment.TickCount64;
                }), (name, a, b) => name.StartsWith("System.Net.Http.HttpRequestOut"));
            }));
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) { this.next = next; }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
            public void OnNext(T value) => next(value);
        }
    }

    sealed class PlatformServices : IPlatformServices
    {
        readonly MainThread main;
        static readonly HttpClient http = new HttpClient();

        public PlatformServices(MainThread main) { this.main = main; }

        public bool IsInvokeRequired => !main.IsCurrent;

        /// <summary>
        /// The theme is always Light here, whereas Xamarin.Forms on Android reports the device's
        /// own light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        /// <summary>Queues on the asking app's own main thread, so an earlier app's timers never keep this one busy.</summary>
        public void BeginInvokeOnMainThread(Action action) => (SynchronizationContext.Current as MainThread ?? main).Queue(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        /// <summary>
        /// These sizes are fixed and ignore targetElementType and useOldSizes, whereas
        /// Xamarin.Forms on Android picks sizes that depend on both.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 18;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 14;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is not passed on, so a cancelled stream request still runs until
        /// HttpClient finishes or fails, unlike the Android services, which honour the token.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new Storage();

        /// <summary>
        /// No browser is opened; the link is only shown as a message on the phone, whereas
        /// Xamarin.Forms on Android starts an activity to view the URI.
        /// </summary>
        public void OpenUriAction(Uri uri) => Phone.Current?.Show("browser: " + uri);

        /// <summary>Runs the callback on the main thread every interval until it returns false.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => main.Queue(() =>
            {
                if (!callback()) timer.Dispose();
            }, quiet: true), null, interval, interval);
        }

        public void QuitApplication() { }

        /// <summary>
        /// Every view measures as 100 by 40 whatever its content and constraints, whereas
        /// Xamarin.Forms on Android measures the view's native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
    }

    /// <summary>The app's isolated storage: a folder of its own under the temp folder.</summary>
    sealed class Storage : IIsolatedStorageFile
    {
        /// <summary>
        /// Storage is one folder under the system temp path and is not cleared between runs, unlike
        /// the per-app isolated storage that Xamarin.Forms uses on a device.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "phone-storage");

        static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    sealed class PhoneTicker : Ticker
    {
        Timer timer;
        /// <summary>
        /// Ticks come every 16 ms from a timer queued onto the main thread, not in step with the
        /// display's frames as the Android ticker is.
        /// </summary>
        protected override void EnableTimer() => timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);
        protected override void DisableTimer() => timer?.Dispose();
    }

    sealed class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
