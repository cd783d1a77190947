using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Draderex.Tests
{
    /// <summary>
    /// Boots the app through the head on the device stand-in, as `dotnet run --project
    /// stubs/AndroidDevice` does, with its own app folder; Restart keeps the folder.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public string Home { get; }
        public AndroidDevice.Device Device { get; private set; }

        /// <param name="prepare">Given the app folder before the app starts (e.g. to pre-seed its files).</param>
        public Phone(Action<string> prepare = null)
        {
            Home = Path.Combine(Path.GetTempPath(), "draderex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("DRADEREX_HOME", Home);
            prepare?.Invoke(Home);
            Start();
        }

        void Start()
        {
            // A new process keeps no handler of the run before on the app's static event.
            typeof(App).GetField("EndOperation", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)?.SetValue(null, null);
            App.bChangeSelectionMode = false;   // a page that selects tiles may have left it on
            Device = new AndroidDevice.Device();
            Device.Start();
        }

        public void Restart()
        {
            Device.Dispose();
            Start();
        }

        public string Screen => Device.Screen();

        public string Do(string command) => Device.Execute(command);

        public void Dispose()
        {
            Device.Dispose();
            Directory.Delete(Home, true);
        }
    }
}
