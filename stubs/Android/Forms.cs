// Stand-in for Xamarin.Forms' Android platform: Forms.Init installs what a platform gives Forms
// (platform services with the device's main thread, device info, system resources, the
// Application.Properties store, renderer registration, alerts reaching the device), and
// FormsAppCompatActivity hands its application to the stand-in device, which shows its pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Android;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        static bool initialized;

        public static Android.Content.Context Context { get; private set; }

        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            Context = activity;
            // A layout pass left scheduled on a device that has since quit is dropped with it;
            // a new device starts with none pending, as a new process would.
            typeof(Layout).GetField("s_relayoutInProgress", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            if (initialized)
                return;
            initialized = true;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new StandInDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Forms), Page.AlertSignalName, (page, alert) => AndroidDevice.Current.ShowAlert(alert));
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => AndroidDevice.Current.IsInvokeRequired;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light in this stub, where Forms on Android follows the device's night mode
            /// setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => AndroidDevice.Current.Post(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback) => AndroidDevice.Current.StartTimer(interval, callback);

            public void OpenUriAction(Uri uri) => AndroidDevice.Current.OpenUri(uri);

            public Ticker CreateTicker() => new TimerTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) =>
                string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            /// <summary>
            /// Fixed sizes that ignore useOldSizes, the element type and any font scaling, where
            /// Forms on Android derives them from the device's text settings.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 14,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Title => 24,
                _ => 14
            };

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

            public void QuitApplication() => AndroidDevice.Current.Quit();

            /// <summary>
            /// Text takes 7 units a character on a 20-unit line; anything else 40 square.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var text = (view as Label)?.Text ?? (view as Button)?.Text;
                // For example, a ten-character label under a 50-unit width constraint asks for
                // min(70, 50) = 50 wide and 20 * ceil(70 / 50) = 40 high.
                var size = text == null ? new Size(40, 40) : new Size(Math.Min(text.Length * 7, widthConstraint), 20 * Math.Ceiling(text.Length * 7 / Math.Max(widthConstraint, 7)));
                return new SizeRequest(size);
            }
        }

        /// <summary>
        /// The app's isolated storage: a folder in its data folder.
        /// </summary>
        class AppStorage : IIsolatedStorageFile
        {
            static string PathOf(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ".isolated", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(PathOf(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(PathOf(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(PathOf(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(PathOf(path), mode, access, share));
        }

        class TimerTicker : Ticker
        {
            Timer timer;

            /// <summary>
            /// Ticks every 16 ms on a thread-pool timer and posts each tick to the device, where
            /// Forms on Android ticks with the display's animation frames.
            /// </summary>
            protected override void EnableTimer() =>
                timer = new Timer(_ => AndroidDevice.Current.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        class StandInDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Pixels equal scaled units here, with a scaling factor of 1, where Forms on Android
            /// multiplies by the display density.
            /// </summary>
            public override Size PixelScreenSize => ScaledScreenSize;

            public override Size ScaledScreenSize => new Size(Plugin.XamJam.Screen.CrossScreen.Current.Size.Width, Plugin.XamJam.Screen.CrossScreen.Current.Size.Height);

            public override double ScalingFactor => 1;
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary in this stub, so none of the Device.Styles keys that Forms on
            /// Android provides will resolve.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// Keeps Application.Properties in the app's data folder across starts.
        /// </summary>
        class PropertiesStore : IDeserializer
        {
            static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PropertyStore.json");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
                Task.FromResult(File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                    : (IDictionary<string, object>)new Dictionary<string, object>());

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(properties));
                return Task.CompletedTask;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application) => AndroidDevice.Current.LoadApplication(this, application);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>
    /// Gives a Forms Button its native button; the device touches that native button.
    /// </summary>
    public class ButtonRenderer : IRegisterable
    {
        public Button Element { get; private set; }

        public global::Android.Widget.Button Control { get; private set; }

        public void SetElement(Button element)
        {
            var old = Element;
            Element = element;
            Control ??= new global::Android.Widget.Button();
            OnElementChanged(new ElementChangedEventArgs<Button>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
        }
    }
}
