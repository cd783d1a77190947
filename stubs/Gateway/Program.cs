// Stands in for the BLL mini gateway: starts its SSH server, its MQTT responder and the ZeroTier Central endpoint (DESIGN.md section 3).
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Gateway
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            GatewayOptions options;
            try
            {
                options = GatewayOptions.Parse(args);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(GatewayOptions.Usage);
                return 2;
            }

            using CancellationTokenSource stop = new CancellationTokenSource();
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Cancel();
            };
            using PosixSignalRegistration term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c =>
            {
                c.Cancel = true;
                stop.Cancel();
            });

            GatewayFileSystem files = new GatewayFileSystem(options.Root);
            files.Seed(options.ZeroTierNetworkId);
            ZeroTierCentral central = new ZeroTierCentral(options);
            ZeroTierConfig zeroTier = new ZeroTierConfig(files);
            GatewayShell shell = new GatewayShell(files, zeroTier, central, options);
            GatewaySshServer ssh = new GatewaySshServer(options, files, shell);
            MqttResponder mqtt = new MqttResponder(options, new CircadianService(files), new SchedulerService(files));

            Log.Write("GATEWAY", "filesystem " + files.Root);
            central.Start(stop.Token);
            Log.Write("ZT", "ZeroTier Central on " + central.Prefix + " (network " + options.ZeroTierNetworkId + ")");
            Task sshTask = ssh.Start();
            Log.Write("SSH", "listening on " + options.Address + ":" + options.SshPort + " (user " + options.User + ")");
            mqtt.Start(stop.Token);

            Task first = await Task.WhenAny(mqtt.Subscribed, sshTask, Task.Delay(Timeout.Infinite, stop.Token));
            if (first == sshTask && sshTask.IsFaulted)
            {
                Console.Error.WriteLine("SSH server failed: " + sshTask.Exception.GetBaseException().Message);
                return 1;
            }
            if (first == mqtt.Subscribed)
            {
                Log.Write("GATEWAY", "ready");
            }

            Task done = await Task.WhenAny(sshTask, Task.Delay(Timeout.Infinite, stop.Token));
            if (done == sshTask && sshTask.IsFaulted)
            {
                Console.Error.WriteLine("SSH server failed: " + sshTask.Exception.GetBaseException().Message);
                return 1;
            }
            ssh.Stop();
            Log.Write("GATEWAY", "stopped");
            return 0;
        }
    }
}
