using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Draderex.Tests
{
    /// <summary>
    /// Starts the broker (Debian's mosquitto with stubs/Gateway/mosquitto.conf, 127.0.0.2:1883) and
    /// the gateway stand-in (its own temporary root, SSH on a free port of 127.0.0.2) and stops both.
    /// </summary>
    public sealed class GatewayFixture : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "draderex-gateway-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Each port is picked once per fixture by FreePort and passed to the gateway on its
        /// command line.
        /// </summary>
        public int SshPort { get; } = FreePort();
        public int ZeroTierPort { get; } = FreePort();
        /// <summary>Topics of this run only, so that runs sharing the broker do not answer each other.</summary>
        public string CircadianTx { get; } = "/test/" + Guid.NewGuid().ToString("N") + "/axcircadian/";
        public string SchedulerTx { get; } = "/test/" + Guid.NewGuid().ToString("N") + "/axms/";
        /// <summary>
        /// Both stay null until started, and Dispose skips null entries, so a failed constructor
        /// can still clean up.
        /// </summary>
        Process broker, gateway;

        public GatewayFixture()
        {
            string repo = AppContext.BaseDirectory;
            // Walks up one directory at a time. TrimEnd removes the trailing separator, because
            // GetDirectoryName("/a/b/") returns "/a/b" itself rather than its parent.
            while (!System.IO.File.Exists(Path.Combine(repo, "Draderex.sln")))
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            // The base directory ends in a separator, so the DirectoryInfo is the target-framework
            // folder and Parent is the configuration folder (for example Debug), used to find the
            // gateway build of the same configuration.
            string config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            try
            {
                // A broker another run left on the port serves as well (this one then exits).
                broker = Start("mosquitto", "-c " + Path.Combine(repo, "stubs/Gateway/mosquitto.conf"));
                WaitFor(() => Listening(1883), "mosquitto");
                // Set from the output handler on a thread-pool thread when the gateway prints its
                // ready line; WaitFor polls it.
                var ready = new ManualResetEventSlim();
                gateway = Start("dotnet", Path.Combine(repo, "stubs/Gateway/bin", config, "net10.0/Gateway.dll") + " --root " + Root
                    + " --ssh-port " + SshPort + " --zerotier-port " + ZeroTierPort + " --circadian-tx " + CircadianTx + " --scheduler-tx " + SchedulerTx,
                    line => { if (line.Contains("GATEWAY: ready")) ready.Set(); });
                WaitFor(() => ready.IsSet, "gateway");
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        /// <summary>Empties the gateway's files.</summary>
        public void Reset()
        {
            // Each entry may be a directory (circadian) or a file, so both deletions are tried.
            // File.Delete does nothing when the file is missing.
            foreach (string f in new[] { "circadian", "calendar.txt", "holidays.txt", "scheduler_state.txt" }.Select(File))
            {
                if (Directory.Exists(f)) Directory.Delete(f, true);
                System.IO.File.Delete(f);
            }
        }

        /// <summary>The local path of a gateway file ("circadian/001/03-05.txt").</summary>
        public string File(string path) => Path.Combine(Root, path);

        /// <summary>
        /// Returns null when the file does not exist, so tests can tell a missing file from an
        /// empty one.
        /// </summary>
        public string Read(string path) => System.IO.File.Exists(File(path)) ? System.IO.File.ReadAllText(File(path)) : null;

        public void Write(string path, string text)
        {
            // Creates the parent directories first, so nested paths such as
            // circadian/001/03-05.txt can be written on an empty root.
            Directory.CreateDirectory(Path.GetDirectoryName(File(path)));
            System.IO.File.WriteAllText(File(path), text);
        }

        static Process Start(string file, string args, Action<string> onLine = null)
        {
            // Both streams are redirected and read asynchronously. Standard error is discarded,
            // and only standard output lines reach onLine.
            var p = new Process { StartInfo = new ProcessStartInfo(file, args) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false } };
            p.OutputDataReceived += (s, e) => { if (e.Data != null) onLine?.Invoke(e.Data); };
            p.ErrorDataReceived += (s, e) => { };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        static void WaitFor(Func<bool> ready, string what)
        {
            // Up to 300 checks 100 ms apart, about 30 seconds. The final check decides, so a start
            // just after the last sleep still counts.
            for (int i = 0; i < 300 && !ready(); i++) Thread.Sleep(100);
            if (!ready()) throw new InvalidOperationException(what + " did not start");
        }

        static bool Listening(int port)
        {
            // A successful TCP connection counts as listening; any SocketException counts as not
            // yet listening.
            try { using (var c = new TcpClient()) { c.Connect("127.0.0.2", port); return true; } }
            catch (SocketException) { return false; }
        }

        static int FreePort()
        {
            // Port 0 lets the system choose a free port on 127.0.0.2. The listener is stopped at
            // once, so the port is only released, not reserved.
            var l = new TcpListener(IPAddress.Parse("127.0.0.2"), 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            // The gateway is stopped before the broker. Kill(true) also ends child processes, and
            // failures such as an already exited process are ignored so the root is still deleted.
            foreach (Process p in new[] { gateway, broker }.Where(p => p != null))
            {
                try { p.Kill(true); p.WaitForExit(5000); } catch (Exception) { }
            }
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            System.IO.File.Delete(Root + ".zerotier-central.json");   // ZeroTier Central's members
        }
    }
}
