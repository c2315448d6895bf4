// Stand-in for Xamarin.Forms' Android platform start (Forms.Init): the platform services that a
// real Android head gives Xamarin.Forms, on the host's main looper.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using ReactiveUI;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    /// <summary>
    /// Sets Xamarin.Forms up for the host: Init keeps the activity, attaches the main looper and
    /// the network watch, installs the nested device info, platform services and system resources,
    /// and points ReactiveUI and Essentials at the looper, so Init must run before Device's
    /// services are used.
    /// </summary>
    public static class Forms
    {
        /// <summary>
        /// What the device is; the host sets it before the activity starts.
        /// </summary>
        public static TargetIdiom HostIdiom { get; set; } = TargetIdiom.Phone;

        public static Size HostScreenSize { get; set; } = new Size(411, 823);

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The activity Init was called with (the context the native cells are made in).
        /// </summary>
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            MainLooper.Attach();
            Network.Watch();
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(HostIdiom);
            global::Xamarin.Essentials.DeviceInfo.Idiom = HostIdiom == TargetIdiom.Tablet ? global::Xamarin.Essentials.DeviceIdiom.Tablet : global::Xamarin.Essentials.DeviceIdiom.Phone;
            Device.SetFlags(new List<string>());
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResources>();
            RxApp.MainThreadScheduler = new SynchronizationContextScheduler(MainLooper.Context);
            global::Xamarin.Essentials.MainThread.Dispatcher = MainLooper.Post;
            global::Xamarin.Essentials.MainThread.IsMainThreadProbe = () => MainLooper.IsMainThread;
            IsInitialized = true;
        }

        class AndroidDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(HostScreenSize.Width * ScalingFactor, HostScreenSize.Height * ScalingFactor);

            public override Size ScaledScreenSize => HostScreenSize;

            /// <summary>
            /// A fixed density, unlike Android, where the factor comes from the display; with the
            /// default 411 by 823 it gives 1078.875 by 2160.375 pixels.
            /// </summary>
            public override double ScalingFactor => 2.625;
        }

        class AndroidTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                timer = new Timer(_ => MainLooper.Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        class AndroidSystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var resources = new ResourceDictionary();
                foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey, Device.Styles.CaptionStyleKey })
                {
                    // Each style is empty here, unlike Xamarin.Forms on Android, which fills these
                    // styles from the theme's text appearances.
                    resources[key] = new Style(typeof(Label));
                }
                return resources;
            }
        }

        class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => !MainLooper.IsMainThread;

            /// <summary>
            /// Always light, unlike Android, which follows the device's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action)
            {
                MainLooper.Post(action);
            }

            public Ticker CreateTicker()
            {
                return new AndroidTicker();
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Header: return 96;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                // Every name gives Color.Default in this stub, unlike Android, which resolves
                // system color names.
                return Color.Default;
            }

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                return await http.GetStreamAsync(uri, cancellationToken);
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                // The app's own store (Forms keeps its image cache there): a folder of the temp
                // directory.
                return new FolderStorage(Path.Combine(Path.GetTempPath(), "bravirix-isolated-storage"));
            }

            public void OpenUriAction(Uri uri)
            {
                // Only writes to the console, unlike Android, which starts an activity to open the
                // address.
                Console.WriteLine($"open: {uri}");
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                MainLooper.PostDelayed(interval, () =>
                {
                    if (callback())
                    {
                        StartTimer(interval, callback);
                    }
                });
            }

            public void QuitApplication()
            {
                Console.WriteLine("quit");
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // No layout drawing here: every native view measures as a small box.
                return new SizeRequest(new Size(Math.Min(100, widthConstraint), Math.Min(20, heightConstraint)));
            }
        }

        /// <summary>
        /// An isolated store kept in a folder.
        /// </summary>
        class FolderStorage : IIsolatedStorageFile
        {
            private readonly string root;

            public FolderStorage(string root)
            {
                this.root = root;
                Directory.CreateDirectory(root);
            }

            private string Full(string path) => Path.Combine(root, path ?? string.Empty);

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
