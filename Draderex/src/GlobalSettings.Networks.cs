/*
 * Stores the current user's network list, each network's compressed configuration and each
 * network's user list in files, and rebuilds App.Networks and App.CurrentConfiguration from them.
 * SaveListNetworks writes the list and the id of the current network. LoadListNetwork reads the
 * list back through ReadNetworks, which also pulls each configuration through
 * LoadCompressionConfigurationFile, then restores the current network through
 * SetCurrentConfiguration. Networks of the basic-mode user, stored under LocalUserName, can be
 * copied into a cloud user's list and marked for upload through CheckIfRefreshcloud. Every public
 * method swallows all exceptions, so a failure can leave state partly updated.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Draderex
{
    public partial class GlobalSettings
    {
        /// <summary>
        /// Name the basic-mode (local) user is stored under
        /// </summary>
        public const string LocalUserName = "LocalUser";

        /// <summary>
        /// The list file is named after the user, so each user, including LocalUserName, has a list
        /// of their own; the current network is stored inside it.
        /// </summary>
        static string NetworkListFileName(string username)
        {
            return "networks_" + FileKey(username) + ".json";
        }

        /// <summary>
        /// Depends only on the network id, not on the user, so every user whose list holds the same
        /// network reads and writes the same configuration file.
        /// </summary>
        static string ConfigurationFileName(string idNetwork)
        {
            return "network_" + FileKey(idNetwork) + ".cfg";
        }

        static string NetworkUsersFileName(string idNetwork)
        {
            return "users_" + FileKey(idNetwork) + ".json";
        }

        #region Network list

        /// <summary>
        /// Stores the networks of the current user (App.Networks) and which one is current.
        /// Networks marked deleted (IDParent "Deleted") are left out, with their configuration.
        /// </summary>
        public void SaveListNetworks()
        {
            try
            {
                JArray networks = new JArray();
                foreach (NetworkInfo network in App.Networks.ListNetwork)
                {
                    // Saving is the point where a deleted network's files are removed; the network
                    // stays in App.Networks in memory until the next LoadListNetwork, which no
                    // longer finds it.
                    if (network.IDParent == "Deleted")
                    {
                        DeleteFile(ConfigurationFileName(network.IDNetwork));
                        DeleteFile(NetworkUsersFileName(network.IDNetwork));
                        continue;
                    }
                    // ReadNetworks reads these exact keys back with hard casts, so a key renamed
                    // or dropped here makes that read throw, and every later entry is lost. The
                    // configuration is not part of the entry; it lives in its own file.
                    networks.Add(new JObject
                    {
                        ["IDNetwork"] = network.IDNetwork,
                        ["NetworkName"] = network.NetworkName,
                        ["Version"] = network.Version,
                        ["StartValidation"] = network.StartValidation,
                        ["EndValidation"] = network.EndValidation,
                        ["LastModified"] = network.LastModified,
                        ["LastServerDate"] = network.LastServerDate,
                        ["IDParent"] = network.IDParent,
                        ["PermissionType"] = (int)network.PermissionType,
                        ["Icon"] = network.Icon,
                        ["BackgroundColor"] = network.BackgroundColor.ToHex(),
                        ["BackgroundImage"] = network.BackgroundImage,
                        ["Badge"] = network.Badge,
                        ["CloudEnabled"] = network.CloudEnabled,
                        ["RequestUpdate"] = network.RequestUpdate,
                        ["IsAlexaConfigured"] = network.IsAlexaConfigured
                    });
                }
                // "" means no current network, and LoadListNetwork treats it that way.
                JObject stored = new JObject
                {
                    ["CurrentNetwork"] = App.CurrentConfiguration != null ? App.CurrentConfiguration.IDNetwork : "",
                    ["Networks"] = networks
                };
                // Written under whoever App.CurrentUser is at call time, so after a user switch
                // the list lands in the new user's file.
                WriteFile(NetworkListFileName(App.CurrentUser.Name), stored.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills App.Networks with the stored networks of the current user, each with its
        /// configuration, and makes the stored current network current again.
        /// </summary>
        public void LoadListNetwork()
        {
            try
            {
                if (App.Networks == null)
                    App.Networks = new lstNetworkinfo();
                // Cleared first, so the in-memory list mirrors the file alone and an empty or
                // missing file leaves no networks.
                App.Networks.ListNetwork.Clear();
                App.Networks.IDUSer = App.CurrentUser.Name;

                string currentNetwork;
                // Gets whatever entries ReadNetworks parsed before any error.
                foreach (NetworkInfo network in ReadNetworks(App.CurrentUser.Name, out currentNetwork))
                    App.Networks.Add(network);

                // SaveChoice is false because this choice is already stored. If the stored id is
                // missing from the list, the existing current network is kept when it is still
                // listed. It is replaced by an empty NetworkInfo when it belongs to a network not
                // in this list, for example after a user switch.
                if (currentNetwork != "" && App.Networks.ExistNetworkinList(currentNetwork, lstNetworkinfo.searchtype.NetworkID))
                    SetCurrentConfiguration(currentNetwork, false, "");
                else if (App.CurrentConfiguration != null && App.CurrentConfiguration.IDNetwork != ""
                    && !App.Networks.ExistNetworkinList(App.CurrentConfiguration.IDNetwork, lstNetworkinfo.searchtype.NetworkID))
                    App.CurrentConfiguration = new NetworkInfo();
            }
            catch (Exception)
            {
            }
        }

        List<NetworkInfo> ReadNetworks(string username, out string currentNetwork)
        {
            List<NetworkInfo> networks = new List<NetworkInfo>();
            // Set before the try, so the out value is "" on every early return or error.
            currentNetwork = "";
            try
            {
                string text = ReadFile(NetworkListFileName(username));
                if (text == "")
                    return networks;
                JObject stored = JObject.Parse(text);
                currentNetwork = (string)stored["CurrentNetwork"] ?? "";
                // An entry that fails a cast ends the loop. Entries already added are kept, and
                // currentNetwork may already be set.
                foreach (JObject item in (JArray)stored["Networks"])
                {
                    NetworkInfo network = new NetworkInfo();
                    network.IDNetwork = (string)item["IDNetwork"];
                    network.NetworkName = (string)item["NetworkName"];
                    network.Version = (string)item["Version"];
                    network.StartValidation = (DateTime)item["StartValidation"];
                    network.EndValidation = (DateTime)item["EndValidation"];
                    network.LastModified = (DateTime)item["LastModified"];
                    network.LastServerDate = (DateTime)item["LastServerDate"];
                    network.IDParent = (string)item["IDParent"];
                    network.PermissionType = (NetworkInfo.Typeusr)(int)item["PermissionType"];
                    network.Icon = (string)item["Icon"];
                    network.BackgroundColor = Color.FromHex((string)item["BackgroundColor"]);
                    network.BackgroundImage = (string)item["BackgroundImage"];
                    network.Badge = (int)item["Badge"];
                    network.CloudEnabled = (bool)item["CloudEnabled"];
                    network.RequestUpdate = (bool)item["RequestUpdate"];
                    network.IsAlexaConfigured = (bool)item["IsAlexaConfigured"];
                    // Empty when the network has no stored configuration.
                    network.ConfigurationString = LoadCompressionConfigurationFile(network.IDNetwork);
                    networks.Add(network);
                }
            }
            catch (Exception)
            {
            }
            return networks;
        }

        /// <summary>
        /// Makes the network current: its configuration (the given one, else the stored one) is
        /// parsed into it and it becomes App.CurrentConfiguration. With SaveChoice the choice is
        /// stored, so it is current again at the next start.
        /// </summary>
        public void SetCurrentConfiguration(string IDNetwork, bool SaveChoice, string Configuration)
        {
            try
            {
                NetworkInfo network = App.Networks.GetNetworkInfo(IDNetwork);
                // An unknown id changes nothing, including the current network.
                if (network == null)
                    return;
                // Order of precedence: the passed configuration, then the one already in memory,
                // then the stored file.
                if (Configuration != null && Configuration != "")
                    network.ConfigurationString = Configuration;
                else if (network.ConfigurationString == null || network.ConfigurationString == "")
                    network.ConfigurationString = LoadCompressionConfigurationFile(IDNetwork);

                // Parsed before the assignment, so if parsing throws, the previous current network
                // stays current.
                network.SetNetworkFromCurrentConfig();
                App.CurrentConfiguration = network;
                isNetworkChanged = true;

                // Saving the list stores the new current id, which LoadListNetwork restores at the
                // next start.
                if (SaveChoice)
                    SaveListNetworks();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True when the current user is a cloud user and the local (basic-mode) user has networks
        /// this user has not imported yet.
        /// </summary>
        public bool CheckEnableImportNwk()
        {
            try
            {
                return GetLocalNetworksToImport().Count > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the local user's networks to the current user's list (each with its configuration),
        /// marks them for the cloud upload and stores the list.
        /// </summary>
        public void ImportNetworkFromLocalUser()
        {
            try
            {
                // Read fresh from the local user's file, so these are new objects, not shared with
                // any in-memory list.
                List<NetworkInfo> imported = GetLocalNetworksToImport();
                foreach (NetworkInfo network in imported)
                {
                    network.PermissionType = NetworkInfo.Typeusr.Owner;
                    network.CheckForCloudRefresh();
                    App.Networks.Add(network);
                }
                // Stored once so all imported networks are on disk; CheckIfRefreshcloud then saves
                // again for each network it marks.
                SaveListNetworks();
                foreach (NetworkInfo network in imported)
                    CheckIfRefreshcloud(network.IDNetwork);
            }
            catch (Exception)
            {
            }
        }

        List<NetworkInfo> GetLocalNetworksToImport()
        {
            List<NetworkInfo> networks = new List<NetworkInfo>();
            // Only a cloud-enabled user who is neither of local type nor the local user itself can
            // import; otherwise the result is empty.
            if (App.CurrentUser == null || !App.CurrentUser.CloudEnabled || App.CurrentUser.Usertype == AppUser.Typeusr.Local
                || App.CurrentUser.Name == LocalUserName)
                return networks;
            string currentNetwork;
            foreach (NetworkInfo network in ReadNetworks(LocalUserName, out currentNetwork))
            {
                // Only networks with an empty IDParent that are not already listed qualify; any
                // network with a parent, "Deleted" included, is skipped.
                if (network.IDParent == "" && !App.Networks.ExistNetworkinList(network.IDNetwork, lstNetworkinfo.searchtype.NetworkID))
                    networks.Add(network);
            }
            return networks;
        }

        #endregion

        #region Network configuration

        /// <summary>
        /// Stores a network's configuration XML (compressed) and keeps the listed network in step.
        /// </summary>
        public async Task SaveCompressionConfigurationFile(string IDNetwork, string Configuration)
        {
            try
            {
                // Tolerates a null App.Networks; the file is written even when the network is not
                // listed.
                NetworkInfo network = App.Networks != null ? App.Networks.GetNetworkInfo(IDNetwork) : null;
                if (network != null)
                    network.ConfigurationString = Configuration;
                // A null configuration is stored as the compressed empty string.
                await fManager.SaveTextAsync(App.Compression.Zip(Configuration ?? ""), FolderType.ApplicationData, ConfigurationFileName(IDNetwork), false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The stored configuration XML of a network; "" when there is none.
        /// </summary>
        public string LoadCompressionConfigurationFile(string IDNetwork)
        {
            try
            {
                string text = ReadFile(ConfigurationFileName(IDNetwork));
                if (text == "")
                    return "";
                // A file that fails to decompress throws and yields "", the same as no file.
                return App.Compression.Unzip(text);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Marks a network for the next cloud upload (cloud users and cloud networks only) and
        /// starts it.
        /// </summary>
        public void CheckIfRefreshcloud(string IDNetwork)
        {
            try
            {
                NetworkInfo network = App.Networks.GetNetworkInfo(IDNetwork);
                // Returns without any change for unknown networks, for users without cloud, and
                // for networks without cloud.
                if (network == null || App.CurrentUser == null || !App.CurrentUser.CloudEnabled || !network.CloudEnabled)
                    return;
                // The request flag is stored in the list before the upload starts.
                network.RequestUpdate = true;
                SaveListNetworks();
                UploadNetworkOnCloud(network);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Users of a network

        /// <summary>
        /// Reads the stored users of a network into network.Users.
        /// </summary>
        public void LoadNetworkUsers(NetworkInfo network)
        {
            try
            {
                // Replaced before reading, so a missing or bad file leaves an empty or partial
                // list and never the previous users.
                network.Users = new UsersInfo();
                string text = ReadFile(NetworkUsersFileName(network.IDNetwork));
                if (text == "")
                    return;
                foreach (JObject item in JArray.Parse(text))
                {
                    AppUser user = new AppUser((string)item["Name"]);
                    user.Email = (string)item["Email"];
                    user.IDAccount = (string)item["IDAccount"];
                    // Stored as the enum's integer (see SaveNetworkUsers), so a change to the
                    // enum's numbering changes how saved files read back.
                    user.NetworkPermission = (AppUser.Typeusr)(int)item["NetworkPermission"];
                    network.Users.ListUsers.Add(user);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores the users of a network.
        /// </summary>
        public void SaveNetworkUsers(NetworkInfo network)
        {
            try
            {
                JArray users = new JArray();
                foreach (AppUser user in network.Users.ListUsers)
                {
                    users.Add(new JObject
                    {
                        ["Name"] = user.Name,
                        ["Email"] = user.Email,
                        ["IDAccount"] = user.IDAccount,
                        ["NetworkPermission"] = (int)user.NetworkPermission
                    });
                }
                // Overwrites the whole file with the current list.
                WriteFile(NetworkUsersFileName(network.IDNetwork), users.ToString());
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
