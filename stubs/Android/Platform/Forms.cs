// Stand-in for the Xamarin.Forms Android platform (Xamarin.Forms.Platform.Android.dll): Forms.Init and
// FormsAppCompatActivity.LoadApplication, with the platform services Xamarin.Forms asks of a platform.
// Nothing is drawn: the app's pages are shown as text by Bravatec.Stubs.Screen.
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Bravatec.Stubs;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static bool _initialized;

        /// <summary>The activity the app was started in, as on Android.</summary>
        public static Android.Content.Context Context { get; private set; }

        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            Context = activity;
            Init();
        }

        /// <summary>Sets up Xamarin.Forms as the Android platform does; the app's assemblies (the APK) are the ones beside the entry assembly.</summary>
        public static void Init()
        {
            if (_initialized)
                return;
            _initialized = true;
            foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); }
                catch (BadImageFormatException) { }
                catch (FileNotFoundException) { }
            }
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<SystemResourcesProvider>();
            Registrar.RegisterAll(Array.Empty<Type>()); // no renderers here: effects, style properties and [assembly: Dependency] classes
            Screen.Attach();
        }

        class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(Screen.Width * ScalingFactor, Screen.Height * ScalingFactor);
            public override Size ScaledScreenSize => new Size(Screen.Width, Screen.Height);
            public override double ScalingFactor => Bravatec.Stubs.Device.Density;
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class UiTicker : Ticker
        {
            bool _running;

            protected override void EnableTimer()
            {
                _running = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(16), () => { if (_running) SendSignals(); return _running; });
            }

            protected override void DisableTimer() => _running = false;
        }

        class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient Http = new HttpClient();

            public bool IsInvokeRequired => Thread.CurrentThread != Screen.Ui.Thread;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Screen.Ui.Post(_ => action(), null);
            public void StartTimer(TimeSpan interval, Func<bool> callback) => Screen.Ui.StartTimer(interval, callback);
            public Ticker CreateTicker() => new UiTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStore();
            public void OpenUriAction(Uri uri) => Browser.Open(uri);
            public void QuitApplication() => Screen.Note("the app quit");

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16,
                _ => 14,
            };

            /// <summary>What an Android view would measure: text wraps at about half an em a character; input controls are 48 high.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                string text = view switch { Label l => l.FormattedText?.ToString() ?? l.Text, Button b => b.Text, Entry e => e.Text ?? e.Placeholder, _ => null };
                double fontSize = (view as IFontElement)?.FontSize ?? 14;
                double width = Math.Max((text?.Length ?? 0) * fontSize * 0.5, 24);
                double maxWidth = double.IsInfinity(widthConstraint) ? Screen.Width : widthConstraint;
                // However narrow the space, a line holds at least one character (as on a phone, where a zero width gives one character a line).
                double lines = Math.Max(1, Math.Ceiling(width / Math.Max(maxWidth, fontSize * 0.5)));
                double height = lines * fontSize * 1.3;
                if (view is InputView || view is Button || view is Picker || view is DatePicker || view is TimePicker || view is SearchBar)
                    height = Math.Max(height, 48);
                return new SizeRequest(new Size(Math.Min(width, maxWidth), height));
            }
        }

        class IsolatedStore : IIsolatedStorageFile
        {
            readonly IsolatedStorageFile _store = IsolatedStorageFile.GetUserStoreForApplication();

            public Task CreateDirectoryAsync(string path) { _store.CreateDirectory(path); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(_store.DirectoryExists(path));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(_store.FileExists(path));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(_store.GetLastWriteTime(path));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(_store.OpenFile(path, mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(_store.OpenFile(path, mode, access, share));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>Shows the app: makes it current, starts it (as the activity's OnStart does) and puts its pages on the screen.</summary>
        public void LoadApplication(Application application) => Screen.Load(application);
    }
}
