using System;
using System.IO;
using System.Linq;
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

        /// <summary>Stops and starts again as a new process with the same app folder (the nodes keep what the stop saved there).</summary>
        public void Restart()
        {
            Device.Dispose();
            NewProcess();
            Start();
        }

        public string Screen => Device.Screen();

        public string Do(string command) => Device.Execute(command);

        /// <summary>Runs the commands in turn; the last screen.</summary>
        public string Run(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands)
                screen = Do(command);
            return screen;
        }

        /// <summary>The network configuration stored in the app's folder.</summary>
        public string Stored()
        {
            var file = Directory.GetFiles(Path.Combine(Home, "ApplicationData"), "network_*.cfg").Single();
            using (var zip = new System.IO.Compression.GZipStream(new MemoryStream(Convert.FromBase64String(File.ReadAllText(file))), System.IO.Compression.CompressionMode.Decompress))
            using (var text = new StreamReader(zip))
                return text.ReadToEnd();
        }

        /// <summary>
        /// Boots as a new process on a phone over the radio stand-in: the radio quiet, the nodes of the
        /// file (the sample nodes) in their first state, no Ble, tile selection or timers of an earlier phone.
        /// </summary>
        public static Phone OnRadio(string nodes = null)
        {
            Environment.SetEnvironmentVariable(Plugin.BLE.Simulation.SimulatedNodes.NodesFileVariable, nodes ?? NodesFile);
            NewProcess();
            return new Phone();
        }

        /// <summary>What a new process starts from: the nodes of the file, no Ble, tile selection or timers of an earlier phone.</summary>
        static void NewProcess()
        {
            QuietRadio();   // before the nodes drop the old links
            Plugin.BLE.Simulation.SimulatedNodes.Reload();
            App.Bluetooth = null;
            App.lstItemsSelected?.Clear();
            App.Timersubscribers?.Clear();
        }

        /// <summary>
        /// A radio with no scan running and none of the pages of earlier phones of this process listening
        /// to it (they would answer a lost link with their own reconnects and popups).
        /// </summary>
        static void QuietRadio()
        {
            var adapter = Plugin.BLE.CrossBluetoothLE.Current.Adapter;
            adapter.StopScanningForDevicesAsync().Wait();
            foreach (var name in new[] { "DeviceDiscovered", "DeviceConnectionLost", "ScanTimeoutElapsed" })
                adapter.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(adapter, null);
        }

        /// <summary>The sample nodes of the radio stand-in (stubs/Plugin.BLE/sample-nodes.json).</summary>
        public static string NodesFile => SampleNodes();

        static string SampleNodes([System.Runtime.CompilerServices.CallerFilePath] string here = null) =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "../../stubs/Plugin.BLE/sample-nodes.json"));

        public void Dispose()
        {
            Device.Dispose();
            Directory.Delete(Home, true);
        }
    }
}
