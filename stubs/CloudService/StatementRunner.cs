// Stands in for the cloud web service's database queries: runs the named statements of CloudStatements on the store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;

namespace CloudService
{
    /// <summary>
    /// Runs one statement for the caller's account; the store's Gate is held by the caller.
    /// </summary>
    public class StatementRunner
    {
        readonly CloudStore store;

        public StatementRunner(CloudStore store)
        {
            this.store = store;
        }

        /// <summary>
        /// Reads &lt;query name="..."&gt;&lt;param name="..."&gt;value&lt;/param&gt;...&lt;/query&gt;.
        /// </summary>
        public static string Parse(string query, out Dictionary<string, string> values)
        {
            values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            XElement root;
            try
            {
                root = XElement.Parse(query);
            }
            catch (Exception)
            {
                throw new FaultException("The statement is not a named query.");
            }
            string name = (string)root.Attribute("name") ?? "";
            if (root.Name.LocalName != "query" || !CloudStatements.Parameters.ContainsKey(name))
                throw new FaultException("Unknown statement '" + name + "'.");
            foreach (XElement param in root.Elements("param"))
                values[(string)param.Attribute("name") ?? ""] = param.Value;
            foreach (string required in CloudStatements.Required(name))
            {
                if (!values.ContainsKey(required))
                    throw new FaultException("Statement " + name + " needs parameter " + required + ".");
            }
            return name;
        }

        public string Run(Account caller, string name, Dictionary<string, string> p)
        {
            switch (name)
            {
                case CloudStatements.GetAccountInfo:
                    return new ReplyXml().Row("IDAccount", caller.IDAccount, "UserName", caller.UserName, "Email", caller.Email,
                        "UserType", caller.UserType, "Language", caller.Language, "AlexaEnabled", ReplyXml.Bool(caller.AlexaEnabled)).ToString();

                case CloudStatements.GetUsersNetwork:
                    return GetUsersNetwork(caller, p["IDNetwork"]);
                case CloudStatements.SharingNetworkforUser:
                    return SharingNetworkforUser(caller, p["IDNetwork"], p["Email"], Value(p, "Permission"));
                case CloudStatements.RemoveNetworkforUser:
                    return RemoveNetworkforUser(caller, p["IDNetwork"], p["Email"]);

                case CloudStatements.GetChannelsList:
                    return GetChannelsList(caller);
                case CloudStatements.SubscribeChannels:
                    return ReplyXml.Result(0, "Count", Subscribe(store, caller, p["IDChannels"], true).ToString());
                case CloudStatements.UnsubscribeChannels:
                    return ReplyXml.Result(0, "Count", Subscribe(store, caller, p["IDChannels"], false).ToString());
                case CloudStatements.GetPreviewNewsByAccount:
                    return GetPreviewNews(caller, ReadDate(p["Start"]), ReadDate(p["End"]));

                case CloudStatements.SetEnableAlexaForThisAccount:
                case CloudStatements.SetDisableAlexaForThisAccount:
                    caller.AlexaEnabled = name == CloudStatements.SetEnableAlexaForThisAccount;
                    store.Save();
                    return new ReplyXml().Row("AccountAlexa", ReplyXml.Bool(caller.AlexaEnabled)).ToString();
                case CloudStatements.SaveAlexaConfigurationOnDB:
                    return SaveAlexaConfiguration(caller, p["IDNetwork"], p["Configuration"], true);
                case CloudStatements.UpdateAlexaConfigurationOnDB:
                    return SaveAlexaConfiguration(caller, p["IDNetwork"], p["Configuration"], false);
                case CloudStatements.DeleteAlexaConfigurationOnDB:
                    CheckNetworkAccess(caller, p["IDNetwork"]);
                    store.Data.AlexaConfigurations.RemoveAll(c => CloudStore.NormId(c.IDNetwork) == CloudStore.NormId(p["IDNetwork"]));
                    store.Save();
                    return ReplyXml.Result(0);
                case CloudStatements.InsertRelazioneUtenteSkillGatewayConfigurazioneAlexa:
                    return SaveAlexaRelation(caller, p["IDNetwork"], p["IDSkill"], p["GatewayIpAddress"], true);
                case CloudStatements.UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa:
                    return SaveAlexaRelation(caller, p["IDNetwork"], p["IDSkill"], p["GatewayIpAddress"], false);
                case CloudStatements.DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa:
                    CheckNetworkAccess(caller, p["IDNetwork"]);
                    store.Data.AlexaRelations.RemoveAll(r => CloudStore.NormId(r.IDNetwork) == CloudStore.NormId(p["IDNetwork"]));
                    store.Save();
                    return ReplyXml.Result(0);

                case CloudStatements.GetLampsPositions:
                    return GetLampsPositions(caller, p["IDNetwork"]);
            }
            throw new FaultException("Unknown statement '" + name + "'.");
        }

        static string Value(Dictionary<string, string> p, string name)
        {
            string value;
            return p.TryGetValue(name, out value) ? value : null;
        }

        static DateTime ReadDate(string text)
        {
            DateTime date;
            if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
                throw new FaultException("Not a date: '" + text + "'.");
            return date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;
        }

        #region Networks

        string GetUsersNetwork(Account caller, string idNetwork)
        {
            ReplyXml reply = new ReplyXml();
            Network network = store.FindNetwork(idNetwork);
            if (network == null || CloudStore.PermissionOf(network, caller) == null)
                return reply.ToString();
            Account owner = store.FindAccountById(network.OwnerAccount);
            if (owner != null)
                reply.Row("Email", owner.Email, "IDAccount", owner.IDAccount, "Permission", "Owner");
            foreach (NetworkShare share in network.Users)
            {
                Account user = store.FindAccountById(share.IDAccount);
                if (user != null)
                    reply.Row("Email", user.Email, "IDAccount", user.IDAccount, "Permission", share.Permission);
            }
            return reply.ToString();
        }

        static bool CanManageUsers(string permission)
        {
            return permission == "Owner" || permission == "Administrator";
        }

        string SharingNetworkforUser(Account caller, string idNetwork, string email, string permission)
        {
            permission = string.IsNullOrWhiteSpace(permission) ? "Limited" : permission.Trim();
            if (permission != "Administrator" && permission != "Standard" && permission != "Limited")
                throw new FaultException("Permission must be Administrator, Standard or Limited.");
            Network network = store.FindNetwork(idNetwork);
            if (network == null || !CanManageUsers(CloudStore.PermissionOf(network, caller)))
                return ReplyXml.Result(-2);
            Account user = store.FindAccount(email);
            if (user == null)
                return ReplyXml.Result(-1);
            if (CloudStore.NormId(user.IDAccount) == CloudStore.NormId(network.OwnerAccount))
                return ReplyXml.Result(-3);
            NetworkShare share = network.Users.FirstOrDefault(u => CloudStore.NormId(u.IDAccount) == CloudStore.NormId(user.IDAccount));
            if (share == null)
            {
                share = new NetworkShare { IDAccount = user.IDAccount, Since = DateTime.Now };
                network.Users.Add(share);
            }
            share.Permission = permission;
            store.Save();
            return ReplyXml.Result(0);
        }

        string RemoveNetworkforUser(Account caller, string idNetwork, string email)
        {
            Account user = store.FindAccount(email);
            bool self = user != null && CloudStore.NormId(user.IDAccount) == CloudStore.NormId(caller.IDAccount);
            Network network = store.FindNetwork(idNetwork);
            if (network == null)
                return ReplyXml.Result(self ? 0 : -2);
            string permission = CloudStore.PermissionOf(network, caller);
            if (self)
            {
                if (permission == null)
                    return ReplyXml.Result(-1);
                if (permission == "Owner")
                    store.DeleteNetwork(network);
                else
                    network.Users.RemoveAll(u => CloudStore.NormId(u.IDAccount) == CloudStore.NormId(caller.IDAccount));
                store.Save();
                return ReplyXml.Result(0);
            }
            if (!CanManageUsers(permission))
                return ReplyXml.Result(-2);
            if (user == null || network.Users.RemoveAll(u => CloudStore.NormId(u.IDAccount) == CloudStore.NormId(user.IDAccount)) == 0)
                return ReplyXml.Result(-1);
            store.Save();
            return ReplyXml.Result(0);
        }

        /// <summary>
        /// A network named by an Alexa or position statement must be accessible to the caller
        /// when it is on the cloud.
        /// </summary>
        void CheckNetworkAccess(Account caller, string idNetwork)
        {
            Network network = store.FindNetwork(idNetwork);
            if (network != null && CloudStore.PermissionOf(network, caller) == null)
                throw new FaultException("No access to network " + idNetwork + ".");
        }

        string GetLampsPositions(Account caller, string idNetwork)
        {
            CheckNetworkAccess(caller, idNetwork);
            ReplyXml reply = new ReplyXml();
            LampPositions positions = store.Data.LampPositions.FirstOrDefault(x => CloudStore.NormId(x.IDNetwork) == CloudStore.NormId(idNetwork));
            if (positions != null)
            {
                foreach (string position in positions.Positions)
                    reply.Row("Position", position, "LastModify", ReplyXml.Date(positions.LastModify));
            }
            return reply.ToString();
        }

        #endregion

        #region Channels and news

        string GetChannelsList(Account caller)
        {
            ReplyXml reply = new ReplyXml();
            foreach (Channel channel in store.Data.Channels)
            {
                bool subscribed = channel.IsDefault || caller.Channels.Contains(CloudStore.NormId(channel.IDChannel));
                reply.Row("IDChannel", channel.IDChannel, "Name", channel.Name, "Icon", channel.Icon,
                    "IsDefault", ReplyXml.Bool(channel.IsDefault), "IsSubscribed", ReplyXml.Bool(subscribed));
            }
            return reply.ToString();
        }

        /// <summary>
        /// Subscribes or unsubscribes the account to the listed channels (ids separated by ',' or
        /// ';'); the number of channels whose subscription changed. Unknown ids and default
        /// channels are skipped. Saves the store.
        /// </summary>
        public static int Subscribe(CloudStore store, Account account, string idChannels, bool subscribe)
        {
            int count = 0;
            foreach (string item in (idChannels ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string id = CloudStore.NormId(item);
                Channel channel = store.Data.Channels.FirstOrDefault(c => CloudStore.NormId(c.IDChannel) == id);
                if (channel == null || channel.IsDefault)
                    continue;
                if (subscribe && !account.Channels.Contains(id))
                {
                    account.Channels.Add(id);
                    count++;
                }
                else if (!subscribe && account.Channels.Remove(id))
                {
                    count++;
                }
            }
            store.Save();
            return count;
        }

        string GetPreviewNews(Account caller, DateTime start, DateTime end)
        {
            ReplyXml reply = new ReplyXml();
            var articles = store.Data.News
                .Where(n => n.Published >= start && n.Published <= end)
                .OrderByDescending(n => n.Published);
            foreach (NewsItem news in articles)
            {
                Channel channel = store.Data.Channels.FirstOrDefault(c => CloudStore.NormId(c.IDChannel) == CloudStore.NormId(news.IDChannel));
                if (channel == null || !(channel.IsDefault || caller.Channels.Contains(CloudStore.NormId(channel.IDChannel))))
                    continue;
                reply.Row("IDNews", news.IDNews, "IDChannel", channel.IDChannel, "Section", channel.Name, "Title", news.Title,
                    "Preview", news.Preview, "When", ReplyXml.Date(news.Published), "Updated", ReplyXml.Date(news.Updated), "Image", news.Image);
            }
            return reply.ToString();
        }

        #endregion

        #region Alexa

        string SaveAlexaConfiguration(Account caller, string idNetwork, string configuration, bool insert)
        {
            CheckNetworkAccess(caller, idNetwork);
            AlexaConfiguration stored = store.Data.AlexaConfigurations.FirstOrDefault(c => CloudStore.NormId(c.IDNetwork) == CloudStore.NormId(idNetwork));
            if (stored == null)
            {
                if (!insert)
                    return new ReplyXml().ToString();
                stored = new AlexaConfiguration { IDNetwork = idNetwork };
                store.Data.AlexaConfigurations.Add(stored);
            }
            stored.IDAccount = caller.IDAccount;
            stored.Configuration = configuration;
            stored.Updated = DateTime.Now;
            store.Save();
            if (insert)
                return new ReplyXml().Row("IDConfigurazioneAlexa", stored.IDNetwork).ToString();
            return new ReplyXml().Row("FileConfigurazioneAlexa", stored.Configuration).ToString();
        }

        string SaveAlexaRelation(Account caller, string idNetwork, string idSkill, string gatewayIpAddress, bool insert)
        {
            CheckNetworkAccess(caller, idNetwork);
            string id = CloudStore.NormId(idNetwork);
            AlexaRelation relation = store.Data.AlexaRelations.FirstOrDefault(r => CloudStore.NormId(r.IDNetwork) == id);
            if (insert)
            {
                store.Data.AlexaRelations.RemoveAll(r => CloudStore.NormId(r.IDNetwork) == id);
                relation = new AlexaRelation { IDRelation = Guid.NewGuid().ToString(), IDNetwork = idNetwork };
                store.Data.AlexaRelations.Add(relation);
            }
            else if (relation == null)
            {
                return new ReplyXml().ToString();
            }
            relation.IDAccount = caller.IDAccount;
            relation.IDSkill = idSkill;
            relation.GatewayIpAddress = gatewayIpAddress;
            relation.Updated = DateTime.Now;
            store.Save();
            return new ReplyXml().Row("IDRelazioneUtenteSkillGatewayConfigurazioneAlexa", relation.IDRelation).ToString();
        }

        #endregion
    }
}
