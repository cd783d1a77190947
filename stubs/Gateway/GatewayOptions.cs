// Stands in for the BLL mini gateway: its command-line settings (addresses, ports, credentials, topics, sandbox folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace Gateway
{
    /// <summary>
    /// The settings of one gateway run, read from "--name value" pairs. The defaults are the
    /// values the app uses (GlobalSettings: user "root" with an empty password, the topics of
    /// the circadian and scheduler services), with the addresses of this machine.
    /// </summary>
    public class GatewayOptions
    {
        /// <summary>
        /// The folder that holds the gateway's filesystem ("/" of the gateway).
        /// </summary>
        public string Root { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "gateway-root");

        /// <summary>
        /// The address the SSH server and the ZeroTier endpoint listen on; it is also the
        /// gateway's LAN (Wi-Fi) address in "ip addr".
        /// </summary>
        public string Address { get; set; } = "127.0.0.2";

        public int SshPort { get; set; } = 2222;
        public string User { get; set; } = "root";
        public string Password { get; set; } = "";

        public string MqttHost { get; set; }
        public int MqttPort { get; set; } = 1883;

        public string CircadianTx { get; set; } = "/axlight/f48e30d0-566f-4524-9130-1d65f17d8a53/cts/nde/8ee098b5-c24b-43c3-9bf3-869a4302adef/axcircadian/";
        public string CircadianRx { get; set; }
        public string SchedulerTx { get; set; } = "/axlight/f48e30d0-566f-4524-9130-1d65f17d8a53/cts/nde/8ee098b5-c24b-43c3-9bf3-869a4302adef/axms/";
        public string SchedulerRx { get; set; }

        /// <summary>
        /// Port of the ZeroTier Central stand-in (member authorisation), on Address.
        /// </summary>
        public int ZeroTierPort { get; set; } = 8080;
        public string ZeroTierNetworkId { get; set; } = "YOUR_NETWORK_ID";
        public string ZeroTierToken { get; set; } = "YOUR_API_TOKEN";

        /// <summary>
        /// The address ZeroTier assigns to the gateway once it is an authorised member.
        /// </summary>
        public string ZeroTierIp { get; set; } = "127.0.0.3";

        /// <summary>
        /// The file where ZeroTier Central keeps its members (outside the gateway's filesystem).
        /// </summary>
        public string CentralStore { get; set; }

        public static string Usage =>
            "Gateway [--root DIR] [--address 127.0.0.2] [--ssh-port 2222] [--user root] [--password \"\"]\n" +
            "        [--mqtt-host ADDRESS] [--mqtt-port 1883]\n" +
            "        [--circadian-tx TOPIC] [--circadian-rx TOPIC] [--scheduler-tx TOPIC] [--scheduler-rx TOPIC]\n" +
            "        [--zerotier-port 8080] [--zerotier-network ID] [--zerotier-token TOKEN] [--zerotier-ip 127.0.0.3]\n" +
            "        [--central-store FILE]";

        public static GatewayOptions Parse(string[] args)
        {
            GatewayOptions o = new GatewayOptions();
            Dictionary<string, Action<string>> setters = new Dictionary<string, Action<string>>
            {
                { "--root", v => o.Root = Path.GetFullPath(v) },
                { "--address", v => o.Address = v },
                { "--ssh-port", v => o.SshPort = ParsePort(v) },
                { "--user", v => o.User = v },
                { "--password", v => o.Password = v },
                { "--mqtt-host", v => o.MqttHost = v },
                { "--mqtt-port", v => o.MqttPort = ParsePort(v) },
                { "--circadian-tx", v => o.CircadianTx = v },
                { "--circadian-rx", v => o.CircadianRx = v },
                { "--scheduler-tx", v => o.SchedulerTx = v },
                { "--scheduler-rx", v => o.SchedulerRx = v },
                { "--zerotier-port", v => o.ZeroTierPort = ParsePort(v) },
                { "--zerotier-network", v => o.ZeroTierNetworkId = v },
                { "--zerotier-token", v => o.ZeroTierToken = v },
                { "--zerotier-ip", v => o.ZeroTierIp = v },
                { "--central-store", v => o.CentralStore = Path.GetFullPath(v) },
            };

            for (int i = 0; i < args.Length; i++)
            {
                if (!setters.TryGetValue(args[i], out Action<string> set))
                {
                    throw new ArgumentException("unknown option " + args[i]);
                }
                if (i + 1 >= args.Length)
                {
                    throw new ArgumentException("missing value for " + args[i]);
                }
                set(args[++i]);
            }

            if (!IPAddress.TryParse(o.Address, out _))
            {
                throw new ArgumentException("--address must be an IP address");
            }
            o.MqttHost = o.MqttHost ?? o.Address;
            o.CircadianRx = o.CircadianRx ?? o.CircadianTx + "rx/";
            o.SchedulerRx = o.SchedulerRx ?? o.SchedulerTx + "rx/";
            o.Root = Path.GetFullPath(o.Root);
            o.CentralStore = o.CentralStore ?? Path.GetFullPath(o.Root.TrimEnd(Path.DirectorySeparatorChar) + ".zerotier-central.json");
            return o;
        }

        static int ParsePort(string v)
        {
            int port = int.Parse(v, CultureInfo.InvariantCulture);
            if (port < 1 || port > 65535)
            {
                throw new ArgumentException("port out of range: " + v);
            }
            return port;
        }
    }
}
