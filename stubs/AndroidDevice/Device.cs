// Stand-in for the Android phone itself (Android OS, its main thread and a person using the screen): starts the head's launcher activity and drives the app.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidDevice
{
    /// <summary>
    /// The headless phone. All app work happens on the device's own main thread: every public method may be called
    /// from any thread and runs there, then lets the main loop settle (up to <see cref="SettleLimit"/>), updates the
    /// pages' lifecycle and layout, and returns. Between calls the app's main thread does nothing, as a phone whose
    /// user is idle and whose queue is empty; <see cref="Wait"/> lets time pass.
    /// </summary>
    public sealed partial class Device : IDisposable
    {
        public const string HeadAssemblyName = "Draderex.Droid";

        readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        readonly Thread _thread;
        readonly List<Exception> _errors = new List<Exception>();
        readonly List<string> _messages = new List<string>();
        readonly PageTracker _pages = new PageTracker();
        int _urisSeen;
        bool _disposed;

        public Device()
        {
            _thread = new Thread(ThreadMain, 64 * 1024 * 1024) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        /// <summary>How long the main loop may run after each command while work is still going on.</summary>
        public TimeSpan SettleLimit { get; set; } = TimeSpan.FromSeconds(2);

        /// <summary>The launcher activity created by <see cref="Start"/>.</summary>
        public global::Android.App.Activity Activity { get; private set; }

        /// <summary>Exceptions that escaped the app's main-thread work (a crash on a phone), oldest first.</summary>
        public IReadOnlyList<Exception> Errors
        {
            get { lock (_errors) return _errors.ToArray(); }
        }

        /// <summary>Set by the quit command or when the app asked to quit.</summary>
        public bool HasQuit { get; private set; }

        /// <summary>The device's main thread.</summary>
        public Thread MainThread => _thread;

        /// <summary>
        /// Starts the app as Android does: creates the launcher activity of the head assembly (Draderex.Droid), or of
        /// <paramref name="headAssembly"/>, calls its OnCreate(null) on the main thread, and lets the app settle.
        /// </summary>
        public void Start(Assembly headAssembly = null)
        {
            // The app blocks pool threads on its waits; on a two-core machine the pool's few
            // threads would hold the radio's replies past the app's reply timeouts.
            System.Threading.ThreadPool.SetMinThreads(32, 32);
            Plugin.BLE.Simulation.SimulatedNodes.Restore();   // the nodes keep what an earlier run wrote to them
            OnMain(() =>
            {
                MainLoop.Attach();
                MainLoop.Reset();
                HeadlessPlatform.Reset();
                lock (_errors)
                {
                    _errors.Clear();
                }

                _messages.Clear();
                _urisSeen = 0;
                _pages.Clear();
                HasQuit = false;
                SKCanvasView.Density = global::Android.App.Application.Context.Resources.DisplayMetrics.Density;
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    RunApp(() => PopupNavigation.Instance.PopAllAsync(false));
                }

                var activityType = FindLauncherActivity(headAssembly ?? Assembly.Load(HeadAssemblyName));
                var activity = (global::Android.App.Activity)Activator.CreateInstance(activityType);
                var onCreate = typeof(global::Android.App.Activity).GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic);
                try
                {
                    onCreate.Invoke(activity, new object[] { null });
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }

                Activity = activity;
                Settle();
            });
        }

        /// <summary>Finds the class marked [Activity(MainLauncher = true)] in the assembly.</summary>
        public static Type FindLauncherActivity(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }

            var launcher = types.FirstOrDefault(t => typeof(global::Android.App.Activity).IsAssignableFrom(t)
                && !t.IsAbstract
                && t.GetCustomAttribute<global::Android.App.ActivityAttribute>()?.MainLauncher == true);
            return launcher ?? throw new InvalidOperationException($"{assembly.GetName().Name} has no activity marked [Activity(MainLauncher = true)].");
        }

        /// <summary>The screen as text: open dialogs, then the top popup, modal page or main page with its visible elements.</summary>
        public string Screen() => OnMain(() => ScreenReader.Read(TopDialog(), TopView()).Text);

        /// <summary>What happened since the last report (crashes, opened links, notes), then the screen.</summary>
        public string Report()
        {
            return OnMain(() =>
            {
                var text = new StringBuilder();
                foreach (var message in _messages)
                {
                    text.AppendLine(message);
                }

                _messages.Clear();
                text.Append(ScreenReader.Read(TopDialog(), TopView()).Text);
                return text.ToString().TrimEnd('\n', '\r');
            });
        }

        /// <summary>
        /// Runs one command line (tap NAME|TEXT, type NAME TEXT, toggle NAME, pick NAME INDEX|DAY|YYYY-MM-DD,
        /// slide NAME VALUE, touch NAME pressed|moved|released X Y, back, wait SECONDS, shot NAME FILE.png, press NODE BUTTON,
        /// enocean NODE, away NODE, mute NODE, near NODE, screen, quit) and returns
        /// what the device prints: messages, then the screen. A command the device cannot carry out gives a line
        /// starting with "? ".
        /// </summary>
        public string Execute(string commandLine)
        {
            try
            {
                RunCommand(commandLine ?? string.Empty);
                if (HasQuit && commandLine.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                {
                    return "> quit";
                }
            }
            catch (DeviceException ex)
            {
                OnMain(() => _messages.Add("? " + ex.Message));
            }

            return Report();
        }

        void RunCommand(string commandLine)
        {
            var line = commandLine.Trim();
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "tap":
                    Tap(Required(rest, "tap NAME|TEXT"));
                    break;
                case "type":
                {
                    var (name, text) = SplitFirst(rest, "type NAME TEXT");
                    Type(name, text);
                    break;
                }

                case "toggle":
                    Toggle(Required(rest, "toggle NAME"));
                    break;
                case "pick":
                {
                    var (name, index) = SplitLast(rest, "pick NAME INDEX");
                    if (DateTime.TryParseExact(index, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    {
                        PickDay(name, date);
                        break;
                    }

                    if (!int.TryParse(index, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i))
                    {
                        throw new DeviceException("pick NAME INDEX: INDEX must be a number");
                    }

                    Pick(name, i);
                    break;
                }

                case "touch":
                {
                    var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 4
                        || !float.TryParse(parts[parts.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                        || !float.TryParse(parts[parts.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                    {
                        throw new DeviceException("touch NAME pressed|moved|released X Y");
                    }

                    Touch(string.Join(" ", parts.Take(parts.Length - 3)), parts[parts.Length - 3], x, y);
                    break;
                }

                case "slide":
                {
                    var (name, value) = SplitLast(rest, "slide NAME VALUE");
                    if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
                    {
                        throw new DeviceException("slide NAME VALUE: VALUE must be a number");
                    }

                    Slide(name, v);
                    break;
                }

                case "back":
                    Back();
                    break;
                case "wait":
                    if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                    {
                        throw new DeviceException("wait SECONDS");
                    }

                    Wait(seconds);
                    break;
                case "shot":
                {
                    var (name, file) = SplitLast(rest, "shot NAME FILE.png");
                    Shot(name, file);
                    break;
                }

                case "screen":
                case "":
                    OnMain(Settle);
                    break;
                case "press":
                case "enocean":
                case "away":
                case "mute":
                case "near":
                    NodeCommand(verb, rest);
                    break;
                case "quit":
                    HasQuit = true;
                    break;
                default:
                    throw new DeviceException($"unknown command '{verb}' (tap, type, toggle, pick, slide, touch, back, wait, shot, press, enocean, away, mute, near, screen, quit)");
            }
        }

        static string Required(string value, string usage)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new DeviceException(usage);
            }

            return value;
        }

        static (string, string) SplitFirst(string value, string usage)
        {
            var space = value.IndexOf(' ');
            if (space <= 0)
            {
                if (value.Length > 0)
                {
                    return (value, string.Empty);
                }

                throw new DeviceException(usage);
            }

            return (value.Substring(0, space), value.Substring(space + 1));
        }

        static (string, string) SplitLast(string value, string usage)
        {
            var space = value.LastIndexOf(' ');
            if (space <= 0)
            {
                throw new DeviceException(usage);
            }

            return (value.Substring(0, space).Trim(), value.Substring(space + 1));
        }

        /// <summary>Lets time pass: the main loop runs queued work, timers and animations for that long.</summary>
        public void Wait(double seconds)
        {
            OnMain(() => Pump(TimeSpan.FromSeconds(seconds), false));
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _work.CompleteAdding();
            if (Thread.CurrentThread != _thread)
            {
                _thread.Join(TimeSpan.FromSeconds(5));
            }

            Plugin.BLE.Simulation.SimulatedNodes.Save();
        }

        void ThreadMain()
        {
            foreach (var work in _work.GetConsumingEnumerable())
            {
                work();
            }
        }

        T OnMain<T>(Func<T> function)
        {
            if (Thread.CurrentThread == _thread)
            {
                return function();
            }

            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(Device));
            }

            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            _work.Add(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        void OnMain(Action action) => OnMain(() =>
        {
            action();
            return true;
        });

        /// <summary>Runs app code on the main loop, so that what it throws is kept as a crash rather than thrown at the caller.</summary>
        void RunApp(Action action)
        {
            MainLoop.Post(action);
            MainLoop.RunPending();
        }

        /// <summary>Runs the main loop for a while, updating the pages now and then.</summary>
        void Pump(TimeSpan duration, bool untilIdle)
        {
            var slice = TimeSpan.FromMilliseconds(50);
            var elapsed = TimeSpan.Zero;
            Update();
            while (elapsed < duration)
            {
                if (untilIdle && (MainLoop.IsIdle || DialogOpen()))
                {
                    break;
                }

                var step = slice < duration - elapsed ? slice : duration - elapsed;
                if (untilIdle)
                {
                    MainLoop.RunUntilIdle(step, DialogOpen);
                }
                else
                {
                    MainLoop.Run(step);
                }

                elapsed += step;
                Update();
            }
        }

        void Settle() => Pump(SettleLimit, true);

        bool DialogOpen() => HeadlessPlatform.Dialogs.Count > 0;

        /// <summary>After main-loop work: collect crashes and opened links, run the pages' lifecycle, lay out what is shown.</summary>
        void Update()
        {
            MainLoop.RunPending();
            _pages.Update(this);
            MainLoop.RunPending();
            foreach (var error in MainLoop.TakeErrors())
            {
                lock (_errors)
                {
                    _errors.Add(error);
                }

                _messages.Add("! crash: " + Describe(error));
            }

            var uris = HeadlessPlatform.OpenedUris;
            for (; _urisSeen < uris.Count; _urisSeen++)
            {
                _messages.Add("> opened " + uris[_urisSeen]);
            }

            if (HeadlessPlatform.QuitRequested && !HasQuit)
            {
                HasQuit = true;
                _messages.Add("> the app quit");
            }
        }

        static string Describe(Exception error)
        {
            var inner = error;
            while ((inner is TargetInvocationException || inner is AggregateException) && inner.InnerException != null)
            {
                inner = inner.InnerException;
            }

            var frame = inner.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0);
            return $"{inner.GetType().FullName}: {inner.Message}" + (frame != null ? $" ({frame})" : string.Empty);
        }

        internal static Application App => Application.Current;

        HeadlessDialog TopDialog() => HeadlessPlatform.Dialogs.LastOrDefault();

        /// <summary>What the person sees on top: the top popup, else the shown page of the top modal page, else of the main page.</summary>
        internal static Page TopView()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                return popups[popups.Count - 1];
            }

            var root = TopRoot();
            return root == null ? null : PageTracker.Shown(root);
        }

        /// <summary>The top modal page, else the main page.</summary>
        internal static Page TopRoot()
        {
            var app = App;
            if (app == null)
            {
                return null;
            }

            var modals = app.NavigationProxy?.ModalStack;
            if (modals != null && modals.Count > 0)
            {
                return modals[modals.Count - 1];
            }

            return app.MainPage;
        }
    }

    /// <summary>A command the device cannot carry out (no such element, not tappable, bad arguments).</summary>
    public sealed class DeviceException : Exception
    {
        public DeviceException(string message) : base(message)
        {
        }
    }
}
