// Stand-in for Xamarin.Forms' Android platform start (Xamarin.Forms.Forms.Init in Xamarin.Forms.Platform.Android):
// the platform services (main thread, timers, named sizes, opening URIs), a phone-sized DeviceInfo and the
// system styles Forms asks the platform for. Nothing is drawn; TextScreen shows the pages as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object Gate = new object();

        public static bool IsInitialized { get; private set; }

        /// <summary>Sets up Forms for this console "phone" and starts the main thread; later calls do nothing.</summary>
        public static void Init(global::Android.Content.Context context = null)
        {
            lock (Gate)
            {
                if (IsInitialized) return;
                MainThread.Start();
                Device.PlatformServices = new ConsolePlatformServices();
                Device.Info = new PhoneDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
                IsInitialized = true;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class ConsolePlatformServices : IPlatformServices
    {
        readonly HashSet<Timer> timers = new HashSet<Timer>();   // keeps running timers reachable

        public bool IsInvokeRequired => !MainThread.IsCurrent;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

        /// <summary>Runs callback on the main thread after each interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainThread.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else { lock (timers) timers.Remove(timer); timer.Dispose(); }
            }));
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new MainThreadTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input ?? ""))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Header => 20, NamedSize.Title => 24, NamedSize.Subtitle => 18,
            NamedSize.Caption => 12, _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;
        // Images are printed by source, never loaded, so no stream and no image cache are needed.
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);
        public IIsolatedStorageFile GetUserStoreForApplication() => null;
        public void OpenUriAction(Uri uri) => Console.Out.WriteLine("open: " + uri);
        public void QuitApplication() => Console.Out.WriteLine("quit");
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>Animation ticks every 16 ms on the main thread while Forms runs animations.</summary>
    internal sealed class MainThreadTicker : Ticker
    {
        Timer timer;
        protected override void EnableTimer() => timer = new Timer(_ => MainThread.Post(() => SendSignals()), null, 16, 16);
        protected override void DisableTimer() { timer?.Dispose(); timer = null; }
    }

    /// <summary>A phone-sized screen: 411 x 731 device-independent units.</summary>
    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(411, 731);
        public override Size ScaledScreenSize => new Size(411, 731);
        public override double ScalingFactor => 1;
    }

    /// <summary>The Device.Styles keys, as Label styles with plain font sizes.</summary>
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            void Add(string key, double fontSize) => dictionary[key] = new Style(typeof(Label))
            {
                Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } },
            };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 18);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 17);
            Add(Device.Styles.ListItemDetailTextStyleKey, 12);
            return dictionary;
        }
    }
}
