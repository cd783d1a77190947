// Stands in for the cloud web service's database: a JSON store (cloud.json) and the files beside it in its data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace CloudService
{
    /// <summary>
    /// The data folder holds:
    ///   cloud.json            accounts, networks and their users, channels, news, Alexa records,
    ///                         lamp positions, tickets (StoreModels.cs)
    ///   networks/ID.xml       each network's configuration XML, as the app builds it
    ///   alexa/NAME            the Alexa configuration files (LoadAlexaConfigurationFileOnServer)
    ///   maps/ID.txt           each network's map picture, compressed as uploaded (UploadToLocalFile)
    ///   images/NAME           pictures served by GetImage (news pictures)
    ///   outbox/               the mails it would send (Outbox.cs)
    /// A missing cloud.json is created with a few channels and news articles. Every use goes
    /// through Gate; a change is written back at once.
    /// </summary>
    public class CloudStore
    {
        public readonly object Gate = new object();
        public readonly string Folder;
        public readonly Outbox Outbox;
        public CloudData Data { get; private set; }

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { WriteIndented = true, PropertyNameCaseInsensitive = true };

        public CloudStore(string folder)
        {
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            foreach (string sub in new[] { "networks", "alexa", "maps", "images" })
                Directory.CreateDirectory(Path.Combine(Folder, sub));
            Outbox = new Outbox(Folder);
            string path = StorePath;
            if (File.Exists(path))
            {
                Data = JsonSerializer.Deserialize<CloudData>(File.ReadAllText(path), JsonOptions) ?? new CloudData();
            }
            else
            {
                Data = new CloudData();
                Seed(Data);
                Save();
            }
        }

        string StorePath => Path.Combine(Folder, "cloud.json");

        public void Save()
        {
            string temp = StorePath + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(Data, JsonOptions));
            File.Move(temp, StorePath, true);
        }

        #region Files

        /// <summary>
        /// A file of a store folder; the name loses any directory part.
        /// </summary>
        public string FilePath(string sub, string name)
        {
            string file = Path.GetFileName((name ?? "").Replace('\\', '/'));
            if (file == "" || file == "." || file == "..")
                throw new ArgumentException("bad file name");
            return Path.Combine(Folder, sub, file);
        }

        public string ConfigurationPath(string idNetwork) => FilePath("networks", NormId(idNetwork) + ".xml");

        public string ReadConfiguration(string idNetwork)
        {
            string path = ConfigurationPath(idNetwork);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        #endregion

        #region Accounts

        public Account FindAccount(string userName)
        {
            string name = (userName ?? "").Trim();
            if (name == "")
                return null;
            return Data.Accounts.FirstOrDefault(a => string.Equals(a.UserName, name, StringComparison.OrdinalIgnoreCase))
                ?? Data.Accounts.FirstOrDefault(a => string.Equals(a.Email, name, StringComparison.OrdinalIgnoreCase));
        }

        public Account FindAccountById(string idAccount)
        {
            string id = NormId(idAccount);
            return id == "" ? null : Data.Accounts.FirstOrDefault(a => NormId(a.IDAccount) == id);
        }

        /// <summary>
        /// Enabled and validated, within its validity dates.
        /// </summary>
        public static bool IsUsable(Account account)
        {
            DateTime now = DateTime.Now;
            return account.Enabled && account.Validated
                && (account.StartValidation == null || account.StartValidation.Value <= now)
                && (account.EndValidation == null || account.EndValidation.Value > now);
        }

        #endregion

        #region Networks

        public Network FindNetwork(string idNetwork)
        {
            string id = NormId(idNetwork);
            return id == "" ? null : Data.Networks.FirstOrDefault(n => NormId(n.IDNetwork) == id);
        }

        /// <summary>
        /// The account's permission on the network: "Owner", the shared permission, or null.
        /// </summary>
        public static string PermissionOf(Network network, Account account)
        {
            if (NormId(network.OwnerAccount) == NormId(account.IDAccount))
                return "Owner";
            NetworkShare share = network.Users.FirstOrDefault(u => NormId(u.IDAccount) == NormId(account.IDAccount));
            return share?.Permission;
        }

        public IEnumerable<Network> NetworksOf(Account account)
        {
            return Data.Networks.Where(n => PermissionOf(n, account) != null);
        }

        /// <summary>
        /// Deletes a network with everything kept for it.
        /// </summary>
        public void DeleteNetwork(Network network)
        {
            Data.Networks.Remove(network);
            string id = NormId(network.IDNetwork);
            Data.LampPositions.RemoveAll(p => NormId(p.IDNetwork) == id);
            Data.AlexaConfigurations.RemoveAll(c => NormId(c.IDNetwork) == id);
            Data.AlexaRelations.RemoveAll(r => NormId(r.IDNetwork) == id);
            TryDelete(ConfigurationPath(network.IDNetwork));
            TryDelete(FilePath("maps", network.IDNetwork + ".txt"));
        }

        static void TryDelete(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (IOException)
            {
            }
        }

        #endregion

        /// <summary>
        /// An id as compared and kept: a GUID in its plain lower-case form, other text trimmed
        /// and lower-cased.
        /// </summary>
        public static string NormId(string id)
        {
            Guid guid;
            if (Guid.TryParse(id ?? "", out guid))
                return guid.ToString();
            return (id ?? "").Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Channels and news a new store starts with, dated from today.
        /// </summary>
        static void Seed(CloudData data)
        {
            DateTime today = DateTime.Now.Date;
            data.Channels.Add(new Channel { IDChannel = "6f1d3c52-0a6e-4c61-9a55-1f0b8e0c7a01", Name = "Draderex news", Icon = "channel_news.png", IsDefault = true });
            data.Channels.Add(new Channel { IDChannel = "6f1d3c52-0a6e-4c61-9a55-1f0b8e0c7a02", Name = "Lighting tips", Icon = "channel_tips.png" });
            data.Channels.Add(new Channel { IDChannel = "6f1d3c52-0a6e-4c61-9a55-1f0b8e0c7a03", Name = "New products", Icon = "channel_products.png" });

            data.News.Add(new NewsItem
            {
                IDNews = "0b7e2f44-5d1a-4e8b-8c3e-2a9d6b1c0001", IDChannel = "6f1d3c52-0a6e-4c61-9a55-1f0b8e0c7a01",
                Title = "Welcome to Draderex", Preview = "Your lights, your networks, everywhere.",
                Published = today.AddDays(-1).AddHours(9), Updated = today.AddDays(-1).AddHours(9),
                Body = "<h2>Welcome to Draderex</h2><p>Set up your BLL lamps over Bluetooth, group them, and keep your networks in the cloud.</p>"
            });
            data.News.Add(new NewsItem
            {
                IDNews = "0b7e2f44-5d1a-4e8b-8c3e-2a9d6b1c0002", IDChannel = "6f1d3c52-0a6e-4c61-9a55-1f0b8e0c7a02",
                Title = "Circadian lighting", Preview = "Let the colour temperature follow the day.",
                Published = today.AddDays(-3).AddHours(10), Updated = today.AddDays(-3).AddHours(10),
                Body = "<h2>Circadian lighting</h2><p>A circadian cycle changes intensity and colour temperature through the day.</p>"
            });
            data.News.Add(new NewsItem
            {
                IDNews = "0b7e2f44-5d1a-4e8b-8c3e-2a9d6b1c0003", IDChannel = "6f1d3c52-0a6e-4c61-9a55-1f0b8e0c7a03",
                Title = "The mini gateway", Preview = "Control your network from anywhere.",
                Published = today.AddDays(-5).AddHours(11), Updated = today.AddDays(-5).AddHours(11),
                Body = "<h2>The mini gateway</h2><p>The BLL mini gateway joins your network to the internet and to Alexa.</p>"
            });
        }
    }
}
