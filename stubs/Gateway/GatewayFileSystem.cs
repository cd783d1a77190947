// Stands in for the BLL mini gateway: its filesystem, a sandbox folder whose top is the gateway's "/".
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Gateway
{
    /// <summary>
    /// Maps the gateway's absolute paths into the sandbox folder and creates, on the first start,
    /// the files and folders a mini gateway has that the app reads or writes: /etc/config/zerotier,
    /// the heat-map folders (/www/Heatmap/images, /www, /root, /tmp with GeneralSummary.txt) and the
    /// store of the circadian service (/circadian). The schedule files (/calendar.txt,
    /// /holidays.txt) exist once the app sends a calendar. All file work of the SSH server and the
    /// MQTT responder takes Sync, so the two never see a half-written file.
    /// </summary>
    public class GatewayFileSystem
    {
        public static readonly object Sync = new object();

        /// <summary>
        /// The home folder of root on the gateway: relative paths start there.
        /// </summary>
        public const string Home = "/root";

        public string Root { get; }

        public GatewayFileSystem(string root)
        {
            Root = Path.GetFullPath(root);
        }

        /// <summary>
        /// Creates the folders and seed files that are missing; existing files are kept, so a
        /// restarted gateway has what the app left on it.
        /// </summary>
        public void Seed(string zeroTierNetworkId)
        {
            lock (Sync)
            {
                foreach (string dir in new[] { "/etc/config", "/etc/init.d", "/bin", "/root", "/tmp", "/www/Heatmap/images", "/circadian" })
                {
                    Directory.CreateDirectory(ToLocal(dir));
                }

                // OpenWrt's UCI file of the zerotier package: one instance joining the network
                // the app authorises the gateway on. The secret is empty until the app asks for a
                // generated one.
                string zerotier = ToLocal(ZeroTierConfig.ConfigPath);
                if (!File.Exists(zerotier))
                {
                    File.WriteAllText(zerotier,
                        "config zerotier 'sample_config'\n" +
                        "\toption enabled '1'\n" +
                        "\toption port '9993'\n" +
                        "\toption secret ''\n" +
                        "\tlist join '" + zeroTierNetworkId + "'\n");
                }

                // The mesh summary the gateway's "mh" process keeps: one line per PIR node; none yet.
                string summary = ToLocal("/tmp/GeneralSummary.txt");
                if (!File.Exists(summary))
                {
                    File.WriteAllText(summary, "");
                }
            }
        }

        /// <summary>
        /// The gateway path of a path as a command names it: relative paths start at /root; "." and
        /// ".." are resolved, and nothing goes above "/".
        /// </summary>
        public static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return Home;
            }
            string full = path.StartsWith("/") ? path : Home + "/" + path;
            List<string> parts = new List<string>();
            foreach (string part in full.Split('/'))
            {
                if (part == "" || part == ".")
                {
                    continue;
                }
                if (part == "..")
                {
                    if (parts.Count > 0)
                    {
                        parts.RemoveAt(parts.Count - 1);
                    }
                    continue;
                }
                parts.Add(part);
            }
            return "/" + string.Join("/", parts);
        }

        /// <summary>
        /// The sandbox file of a gateway path.
        /// </summary>
        public string ToLocal(string gatewayPath)
        {
            string normalized = Normalize(gatewayPath);
            if (normalized == "/")
            {
                return Root;
            }
            return Path.Combine(Root, normalized.Substring(1).Replace('/', Path.DirectorySeparatorChar));
        }

        public bool FileExists(string gatewayPath)
        {
            return File.Exists(ToLocal(gatewayPath));
        }

        public bool DirectoryExists(string gatewayPath)
        {
            return Directory.Exists(ToLocal(gatewayPath));
        }

        public string ReadText(string gatewayPath)
        {
            lock (Sync)
            {
                string local = ToLocal(gatewayPath);
                return File.Exists(local) ? File.ReadAllText(local, Encoding.UTF8) : null;
            }
        }

        public void WriteText(string gatewayPath, string text)
        {
            lock (Sync)
            {
                string local = ToLocal(gatewayPath);
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllText(local, text, new UTF8Encoding(false));
            }
        }
    }
}
