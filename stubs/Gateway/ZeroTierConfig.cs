// Stands in for the BLL mini gateway: its zerotier service (the UCI file /etc/config/zerotier, the secret generation on restart, the zt interface).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Gateway
{
    /// <summary>
    /// The gateway's ZeroTier client as OpenWrt's zerotier package runs it. The UCI file holds one
    /// section per instance ("config zerotier 'name'") with "option enabled", "option secret" and
    /// "list join" lines. "/etc/init.d/zerotier restart" generates an identity for an enabled
    /// instance whose secret is 'generate' and writes it back into the file, as the package's init
    /// script does (printing "Generate secret - please wait..."). The identity is
    /// "&lt;10 hex member id&gt;:0:&lt;public key&gt;:&lt;private key&gt;", so the secret line is
    /// longer than 250 characters and its first ten characters after the quote are the member id the
    /// app authorises. The instance has a zt interface with an address once ZeroTier Central holds
    /// that member as authorised on a network the instance joins.
    /// </summary>
    public class ZeroTierConfig
    {
        public const string ConfigPath = "/etc/config/zerotier";

        readonly GatewayFileSystem files;

        public ZeroTierConfig(GatewayFileSystem files)
        {
            this.files = files;
        }

        /// <summary>
        /// One instance of the UCI file.
        /// </summary>
        public class Instance
        {
            public string Name = "";
            public bool Enabled;
            public string Secret = "";
            public List<string> Joins = new List<string>();
            /// <summary>
            /// Index of the "option secret" line in the file's lines, -1 if none.
            /// </summary>
            public int SecretLine = -1;

            public string MemberId => Secret.Length >= 10 && Secret.Contains(":") ? Secret.Substring(0, 10) : "";
        }

        public List<Instance> Read(out string[] lines)
        {
            string text = files.ReadText(ConfigPath) ?? "";
            lines = text.Split('\n');
            List<Instance> instances = new List<Instance>();
            Instance current = null;
            for (int i = 0; i < lines.Length; i++)
            {
                List<string> words = SplitUciLine(lines[i]);
                if (words.Count == 0)
                {
                    continue;
                }
                if (words[0] == "config")
                {
                    current = null;
                    if (words.Count >= 2 && words[1] == "zerotier")
                    {
                        current = new Instance { Name = words.Count >= 3 ? words[2] : "" };
                        instances.Add(current);
                    }
                }
                else if (current != null && words.Count >= 2)
                {
                    string value = words.Count >= 3 ? words[2] : "";
                    if (words[0] == "option" && words[1] == "enabled")
                    {
                        current.Enabled = value == "1" || value == "true" || value == "on" || value == "yes";
                    }
                    else if (words[0] == "option" && words[1] == "secret")
                    {
                        current.Secret = value;
                        current.SecretLine = i;
                    }
                    else if (words[0] == "list" && words[1] == "join")
                    {
                        current.Joins.Add(value);
                    }
                }
            }
            return instances;
        }

        /// <summary>
        /// "/etc/init.d/zerotier restart": what the init script prints.
        /// </summary>
        public string Restart()
        {
            StringBuilder output = new StringBuilder();
            lock (GatewayFileSystem.Sync)
            {
                List<Instance> instances = Read(out string[] lines);
                bool changed = false;
                foreach (Instance instance in instances)
                {
                    if (instance.Enabled && instance.Secret == "generate" && instance.SecretLine >= 0)
                    {
                        output.Append("Generate secret - please wait...\n");
                        instance.Secret = GenerateIdentity();
                        lines[instance.SecretLine] = "\toption secret '" + instance.Secret + "'";
                        changed = true;
                    }
                }
                if (changed)
                {
                    files.WriteText(ConfigPath, string.Join("\n", lines));
                }
            }
            return output.ToString();
        }

        /// <summary>
        /// The zt interfaces the running instances have: (interface name, address) for each network
        /// the instance joins on which Central holds its member id as authorised.
        /// </summary>
        public List<KeyValuePair<string, string>> Interfaces(ZeroTierCentral central)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            foreach (Instance instance in Read(out _))
            {
                if (!instance.Enabled || instance.MemberId == "")
                {
                    continue;
                }
                foreach (string network in instance.Joins)
                {
                    string ip = central.AssignedAddress(network, instance.MemberId);
                    if (ip != null)
                    {
                        result.Add(new KeyValuePair<string, string>(InterfaceName(network), ip));
                    }
                }
            }
            return result;
        }

        static string InterfaceName(string network)
        {
            // ZeroTier names its Linux interfaces "zt" plus a hash of the network id.
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(network));
                return "zt" + Convert.ToHexString(hash, 0, 4).ToLowerInvariant();
            }
        }

        /// <summary>
        /// A new identity as zerotier-idtool writes it: a 40-bit address (not 0, not starting with
        /// ff), type 0, a 64-byte public key and a 64-byte private key, in hex.
        /// </summary>
        public static string GenerateIdentity()
        {
            byte[] address = new byte[5];
            do
            {
                RandomNumberGenerator.Fill(address);
            }
            while (address[0] == 0xff || Array.TrueForAll(address, b => b == 0));
            byte[] publicKey = RandomNumberGenerator.GetBytes(64);
            byte[] privateKey = RandomNumberGenerator.GetBytes(64);
            return Convert.ToHexString(address).ToLowerInvariant() + ":0:" +
                   Convert.ToHexString(publicKey).ToLowerInvariant() + ":" +
                   Convert.ToHexString(privateKey).ToLowerInvariant();
        }

        /// <summary>
        /// The words of a UCI line, with single- or double-quoted values unquoted.
        /// </summary>
        static List<string> SplitUciLine(string line)
        {
            List<string> words = new List<string>();
            string trimmed = line.Trim();
            if (trimmed.StartsWith("#"))
            {
                return words;
            }
            StringBuilder word = null;
            char quote = '\0';
            foreach (char c in trimmed)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                    else
                    {
                        word.Append(c);
                    }
                }
                else if (c == '\'' || c == '"')
                {
                    word = word ?? new StringBuilder();
                    quote = c;
                }
                else if (char.IsWhiteSpace(c))
                {
                    if (word != null)
                    {
                        words.Add(word.ToString());
                        word = null;
                    }
                }
                else
                {
                    word = word ?? new StringBuilder();
                    word.Append(c);
                }
            }
            if (word != null)
            {
                words.Add(word.ToString());
            }
            return words;
        }
    }
}
