// Stand-in for Xamarin.Forms' Android platform services (AndroidPlatformServices): the main loop, timers, named sizes and the rest, without Android.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class HeadlessPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !MainLoop.IsMainThread;

        /// <summary>
        /// The theme here is always Light; Xamarin.Forms on Android reads it from the device's
        /// night-mode configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                default:
                    return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default in this stub, while Xamarin.Forms on Android looks named
        /// colors up among the platform's color resources.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            // Only local files: the headless phone has no network of its own.
            Stream stream = uri.IsFile && File.Exists(uri.LocalPath) ? File.OpenRead(uri.LocalPath) : null;
            return Task.FromResult(stream);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            // This stub throws, while Xamarin.Forms on Android returns an isolated storage store.
            throw new NotSupportedException("There is no isolated storage on the headless phone.");
        }

        public void OpenUriAction(Uri uri) => HeadlessPlatform.RecordOpenedUri(uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => MainLoop.StartTimer(interval, callback);

        public void QuitApplication() => HeadlessPlatform.RequestQuit();

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return HeadlessMeasure.Measure(view, widthConstraint, heightConstraint);
        }
    }
}
