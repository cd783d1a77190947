using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The cloud calls, through App.Ws (WsCentral). Calls with an operation of their own use it;
    /// the others go through XmlLaunchSqlCommandCompression as a named statement with its values
    /// (&lt;query name="..."&gt;&lt;param name="..."&gt;value&lt;/param&gt;...&lt;/query&gt;), whose
    /// reply is XML with one element per row and one child element per column. Replies the pages
    /// do not read themselves are turned here into the events the pages wait for.
    /// </summary>
    public partial class GlobalSettings
    {
        /// <summary>
        /// Requests whose reply is handled here: request id -> what was asked
        /// </summary>
        Dictionary<Guid, string> pendingRequests = new Dictionary<Guid, string>();
        /// <summary>
        /// Articles waiting for their body (GetNewsDetail), by news id
        /// </summary>
        Dictionary<string, News> newsWaitingBody = new Dictionary<string, News>();

        #region Account

        /// <summary>
        /// Asks the cloud whether the account is enabled (IsAccountEnabled_v2). The reply comes as
        /// WsDownload with the request id and the result code in state. An enabled account's
        /// details (id, e-mail, user type) are then read into the current user (GetAccountInfo).
        /// With UpdateUser the reply is taken here too: an enabled account marks the current user
        /// as known on the cloud; with NotifyUser a refused account is reported to the user
        /// (DisplayAlert), and a logged user refused by a check of the stored user is sent back to
        /// the login page (requestRefreshLogin). A check of the stored user (UpdateUser) without a
        /// kept password is left to the login page.
        /// </summary>
        public void CheckUserCloud(Guid IdRequest, string UserName, string Password, bool UpdateUser, bool NotifyUser)
        {
            try
            {
                if (UpdateUser && string.IsNullOrEmpty(Password))
                    return;
                pendingRequests[IdRequest] = "CheckUserCloud|" + UpdateUser + "|" + NotifyUser;
                App.Ws.CheckIfUserExsist(IdRequest, UserName, Password);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the current user's cloud id, e-mail and user type (GetAccountInfo).
        /// </summary>
        void GetAccountInfo()
        {
            Guid IdRequest = Guid.NewGuid();
            pendingRequests[IdRequest] = "GetAccountInfo";
            LaunchQuery(IdRequest, "GetAccountInfo");
        }

        public void CreateUserCloud(Guid IdRequest, AppUser user)
        {
            try
            {
                App.Ws.XmlCreateAccount_v2(IdRequest, user);
            }
            catch (Exception)
            {
            }
        }

        public void ReSendValidationEmail(Guid IdRequest, AppUser user)
        {
            try
            {
                App.Ws.ResendValidationMail(IdRequest);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Result code of an account creation or validation mail reply: the reply is the code
        /// ("0" = done). No e-mail id travels with it.
        /// </summary>
        public int ParseResultCreateUserOnCloud(string Result, string Key, out string IDEmail)
        {
            IDEmail = "";
            return ParseResultCode(Result);
        }

        public void RequestPasswordRecovery(Guid IdRequest, string Email)
        {
            try
            {
                App.Ws.PasswordRecovery(IdRequest, Email);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Forgets what belongs to the user who logs off.
        /// </summary>
        public void ResetForLogOff()
        {
            MessagesforUsers.Clear();
            pendingRequests.Clear();
            newsWaitingBody.Clear();
            App.Channels = new List<NewsChannel>();
            checkLocalNetworkUsers = true;
            forcerefreshnews = false;
        }

        #endregion

        #region Networks

        /// <summary>
        /// Uploads a network's configuration (XmlSetConfigurazioneReteCompression_v2); when it is
        /// stored, the network no longer waits for an upload; refused, the user is checked again.
        /// </summary>
        void UploadNetworkOnCloud(NetworkInfo network)
        {
            Guid IdRequest = Guid.NewGuid();
            pendingRequests[IdRequest] = "UploadNetwork|" + network.IDNetwork;
            App.Ws.XmlSetConfigurazioneReteCompression_V2(IdRequest, network, App.CurrentUser);
        }

        /// <summary>
        /// Downloads the current user's networks (XmlGetConfigurazioneReteCompression): new ones
        /// are added, the others take the cloud's configuration unless they wait for an upload.
        /// Raises receivenewlistnetwork, and receivenewconfigurationstring when the current
        /// network changed.
        /// </summary>
        void DownloadNetworks()
        {
            Guid IdRequest = Guid.NewGuid();
            pendingRequests[IdRequest] = "DownloadNetworks";
            App.Ws.XmlGetConfigurazioneReteCompression(IdRequest);
        }

        /// <summary>
        /// Downloads the users a network is shared with into network.Users (raises
        /// receivelistusers).
        /// </summary>
        public void GetUsersNetwork(Guid IDNetwork)
        {
            try
            {
                Guid IdRequest = Guid.NewGuid();
                pendingRequests[IdRequest] = "GetUsersNetwork|" + IDNetwork.ToString();
                LaunchQuery(IdRequest, "GetUsersNetwork", "IDNetwork", IDNetwork.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shares a network with a user. Answers with EventAddUserNetwork, Data = 0 when done.
        /// </summary>
        public void SharingNetworkforUser(Guid IdRequest, AppUser user, string IDNetwork)
        {
            try
            {
                pendingRequests[IdRequest] = "SharingNetworkforUser";
                LaunchQuery(IdRequest, "SharingNetworkforUser", "IDNetwork", IDNetwork, "Email", user.Name,
                    "IDAccount", user.IDAccount, "Permission", user.NetworkPermission.ToString());
            }
            catch (Exception)
            {
                RaiseResult(App.EnumEventType.EventAddUserNetwork, IdRequest, (int)EnumRemoveUserNetwork.OperationFailed);
            }
        }

        /// <summary>
        /// Withdraws a user's access to a network (the owner's own access: the network is
        /// deleted). Answers with EventRemoveUserNetwork, Data = OperationComplete when done; a
        /// network that exists only on this device is answered at once.
        /// </summary>
        public void RemoveNetworkforUser(Guid IdRequest, AppUser user, string IDNetwork)
        {
            try
            {
                NetworkInfo network = App.Networks.GetNetworkInfo(IDNetwork);
                if (!App.CurrentUser.CloudEnabled || network == null || !network.CloudEnabled)
                {
                    RaiseResult(App.EnumEventType.EventRemoveUserNetwork, IdRequest, (int)EnumRemoveUserNetwork.OperationComplete);
                    return;
                }
                pendingRequests[IdRequest] = "RemoveNetworkforUser";
                LaunchQuery(IdRequest, "RemoveNetworkforUser", "IDNetwork", IDNetwork, "Email", user.Name, "IDAccount", user.IDAccount);
            }
            catch (Exception)
            {
                RaiseResult(App.EnumEventType.EventRemoveUserNetwork, IdRequest, (int)EnumRemoveUserNetwork.OperationFailed);
            }
        }

        #endregion

        #region Channels and news

        /// <summary>
        /// Downloads the channels of the account into App.Channels and stores them; raises
        /// receiveChannels (at once, with the stored list, for a user without cloud).
        /// </summary>
        public void GetChannelsList(Guid IdRequest)
        {
            try
            {
                if (!App.CurrentUser.CloudEnabled)
                {
                    RaiseResult(App.EnumEventType.receiveChannels, IdRequest, 1);
                    return;
                }
                pendingRequests[IdRequest] = "GetChannelsList";
                LaunchQuery(IdRequest, "GetChannelsList", "IDAccount", App.CurrentUser.IDAccount);
            }
            catch (Exception)
            {
                RaiseResult(App.EnumEventType.receiveChannels, IdRequest, 1);
            }
        }

        /// <summary>
        /// Subscribes the account to those of the channels that are now subscribed.
        /// </summary>
        public void SubscribeChannels(List<NewsChannel> channels)
        {
            SendSubscriptions(channels, true);
        }

        /// <summary>
        /// Unsubscribes the account from those of the channels that are no longer subscribed.
        /// </summary>
        public void UnscribeChannels(List<NewsChannel> channels)
        {
            SendSubscriptions(channels, false);
        }

        void SendSubscriptions(List<NewsChannel> channels, bool subscribe)
        {
            try
            {
                List<string> ids = new List<string>();
                foreach (NewsChannel channel in channels)
                {
                    if (channel.IsSubscribed == subscribe)
                    {
                        ids.Add(channel.IDChannel);
                        channel.ischanged = false;
                    }
                }
                if (ids.Count > 0 && App.CurrentUser.CloudEnabled)
                    App.Ws.SubscriptionManage(Guid.NewGuid(), string.Join(",", ids), App.CurrentUser, (short)(subscribe ? 1 : 0));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Asks the previews of the news of the subscribed channels published between the two
        /// dates; the reply comes as receivenews, Data = the List&lt;News&gt; (newest first).
        /// </summary>
        public void GetPreviewNewsByAccount(Guid IdRequest, DateTime Start, DateTime End)
        {
            try
            {
                pendingRequests[IdRequest] = "GetPreviewNewsByAccount";
                LaunchQuery(IdRequest, "GetPreviewNewsByAccount", "IDAccount", App.CurrentUser.IDAccount,
                    "Start", Start.ToString("o"), "End", End.ToString("o"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Downloads the body of the article with this id (an article read before with
        /// LoadCompressionBodyOfNews), stores it and raises receivenewsdetail.
        /// </summary>
        public void GetNewsDetail(Guid IDNews)
        {
            try
            {
                pendingRequests[IDNews] = "GetNewsDetail";
                App.Ws.GetNewsDetail(IDNews);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Alexa

        public void SetEnableAlexaForThisAccount(Guid IdRequest, string IDAccount)
        {
            LaunchQuery(IdRequest, "SetEnableAlexaForThisAccount", "IDAccount", IDAccount);
        }

        public void SetDisableAlexaForThisAccount(Guid IdRequest, string IDAccount)
        {
            LaunchQuery(IdRequest, "SetDisableAlexaForThisAccount", "IDAccount", IDAccount);
        }

        public void SaveAlexaConfigurationOnDB(Guid IdRequest, string IDNetwork, string Configuration)
        {
            LaunchQuery(IdRequest, "SaveAlexaConfigurationOnDB", "IDNetwork", IDNetwork, "Configuration", Configuration);
        }

        public void UpdateAlexaConfigurationOnDB(Guid IdRequest, string IDNetwork, string Configuration)
        {
            LaunchQuery(IdRequest, "UpdateAlexaConfigurationOnDB", "IDNetwork", IDNetwork, "Configuration", Configuration);
        }

        public void DeleteAlexaConfigurationOnDB(Guid IdRequest, string IDNetwork)
        {
            LaunchQuery(IdRequest, "DeleteAlexaConfigurationOnDB", "IDNetwork", IDNetwork);
        }

        public void InsertRelazioneUtenteSkillGatewayConfigurazioneAlexa(Guid IdRequest, string IDNetwork, string IDAccount, string IDSkill, string GatewayIpAddress)
        {
            LaunchQuery(IdRequest, "InsertRelazioneUtenteSkillGatewayConfigurazioneAlexa", "IDNetwork", IDNetwork, "IDAccount", IDAccount,
                "IDSkill", IDSkill, "GatewayIpAddress", GatewayIpAddress);
        }

        public void UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa(Guid IdRequest, string IDNetwork, string IDSkill, string GatewayIpAddress)
        {
            LaunchQuery(IdRequest, "UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa", "IDNetwork", IDNetwork,
                "IDSkill", IDSkill, "GatewayIpAddress", GatewayIpAddress);
        }

        public void DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa(Guid IdRequest, string IDNetwork)
        {
            LaunchQuery(IdRequest, "DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa", "IDNetwork", IDNetwork);
        }

        public void LoadAlexaConfigurationFileOnServer(Guid IdRequest, string FileName, string Text)
        {
            try
            {
                App.Ws.LoadAlexaConfigurationFileOnServer(IdRequest, FileName, Text);
            }
            catch (Exception)
            {
            }
        }

        public void DeleteAlexaConfigurationFileOnServer(Guid IdRequest, string FileName)
        {
            try
            {
                App.Ws.DeleteAlexaConfigurationFileOnServer(IdRequest, FileName);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Heat map
        // A cloud position record is "IdLamp;X;Y;SName;date;address", records separated by '|'.

        public void DownloadMapFromCloud(Guid IdRequest)
        {
            try
            {
                App.Ws.GetMapFromCloud(IdRequest);
            }
            catch (Exception)
            {
            }
        }

        public void UploadMapOnCloud(Guid IdRequest, string CompressedString)
        {
            try
            {
                App.Ws.UploadMapOnCloud(IdRequest, CompressedString);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores the positions of the placed lamps of the current network on the cloud.
        /// </summary>
        public void SaveLampsPositionsOnCloud(Guid IdRequest, DateTime dateLastModify)
        {
            try
            {
                List<string> positions = new List<string>();
                foreach (LampDetails lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (lamp.IdLamp != null && lamp.IsPlaced && lamp.ListLampDrivers.Count > 0)
                    {
                        positions.Add(lamp.IdLamp + ";" + lamp.Position.X.ToString(CultureInfo.InvariantCulture) + ";" +
                            lamp.Position.Y.ToString(CultureInfo.InvariantCulture) + ";" + lamp.ListLampDrivers[0].BllSName + ";" +
                            dateLastModify.ToString("o") + ";" + lamp.ListLampDrivers[0].BllAddress);
                    }
                }
                App.Ws.SaveLampPositionsOnCloud(IdRequest, positions, dateLastModify);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The same store, made for the gateway's files.
        /// </summary>
        public void SaveLampsPositionsOnCloudForGw(Guid IdRequest, DateTime dateLastModify)
        {
            SaveLampsPositionsOnCloud(IdRequest, dateLastModify);
        }

        public void DownloadLampPosFromCloud(Guid IdRequest)
        {
            LaunchQuery(IdRequest, "GetLampsPositions", "IDNetwork", App.CurrentConfiguration.IDNetwork);
        }

        public void DownloadLampPosToGenerateFile(Guid IdRequest)
        {
            LaunchQuery(IdRequest, "GetLampsPositions", "IDNetwork", App.CurrentConfiguration.IDNetwork);
        }

        /// <summary>
        /// The position records of a GetLampsPositions reply (column Position of each row),
        /// joined with '|'.
        /// </summary>
        public string ParseResultLampsPosFromCloud(string Result, string Key, out string IDNetworkAttachment)
        {
            IDNetworkAttachment = "";
            string records = "";
            foreach (Dictionary<string, string> row in ParseRows(Result))
            {
                string position;
                if (row.TryGetValue("Position", out position) && position != "")
                    records += position + "|";
            }
            return records;
        }

        /// <summary>
        /// 0 when an attachment upload was stored.
        /// </summary>
        public int ParseResultInsertInAttachment(string Result, string Key, out string IDNetworkAttachment)
        {
            IDNetworkAttachment = "";
            bool stored;
            if (bool.TryParse((Result ?? "").Trim(), out stored))
                return stored ? 0 : -1;
            return ParseResultCode(Result) >= 0 ? 0 : -1;
        }

        /// <summary>
        /// Places the current network's lamps at the positions of cloud records.
        /// </summary>
        public void LoadLampsPositionsFromCloud(string Records)
        {
            try
            {
                foreach (string record in Records.Split('|'))
                {
                    if (record == "")
                        continue;
                    string[] fields = record.Split(';');
                    PlaceLamp(App.CurrentConfiguration, fields[0], fields[1], fields[2]);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Replies

        void Settings_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                if (e.Type != App.EnumEventType.WsDownload && e.Type != App.EnumEventType.WsUpload && e.Type != App.EnumEventType.Error)
                    return;
                string job;
                if (!pendingRequests.TryGetValue(e.IDRequest, out job))
                    return;
                pendingRequests.Remove(e.IDRequest);

                string reply = (e.state == (int)App.WSResponse.ok && e.Data != null) ? e.Data.ToString() : null;
                string[] parts = job.Split('|');
                switch (parts[0])
                {
                    case "CheckUserCloud":
                        if (e.state == (int)App.WSResponse.ok)
                        {
                            if (parts[1] == true.ToString())
                                App.CurrentUser.RemoteExists = true;
                            // After the pages took the reply (the login page accepts the user).
                            Device.BeginInvokeOnMainThread(GetAccountInfo);
                        }
                        else if (parts[2] == true.ToString() && e.Type != App.EnumEventType.Error
                            && (e.state == (int)App.WSResponse.not_valid || e.state == (int)App.WSResponse.badPassword || e.state == (int)App.WSResponse.ko))
                        {
                            // A stored user refused while logged in logs in again (first, as the pages
                            // it leaves close their popups).
                            if (parts[1] == true.ToString() && App.CurrentUser.IsLogged)
                                App.RaiseEvent(this, new App.EndOperationEventArgs(App.EnumEventType.requestRefreshLogin));
                            MessagesforUsers.Add(e.Message);
                            App.RaiseEvent(this, new App.EndOperationEventArgs(App.EnumEventType.DisplayAlert));
                        }
                        break;

                    case "UploadNetwork":
                        if (e.state == (int)App.WSResponse.ok)
                        {
                            NetworkInfo network = App.Networks.GetNetworkInfo(parts[1]);
                            if (network != null)
                            {
                                network.RequestUpdate = false;
                                network.LastServerDate = DateTime.Now;
                                SaveListNetworks();
                            }
                        }
                        else
                            // Refused (e.g. the password was changed elsewhere): the user is checked again.
                            CheckUserCloud(Guid.NewGuid(), App.CurrentUser.Name, App.CurrentUser.pwd, true, true);
                        break;

                    case "RemoveNetworkforUser":
                        RaiseResult(App.EnumEventType.EventRemoveUserNetwork, e.IDRequest, reply == null ? (int)EnumRemoveUserNetwork.OperationFailed : ParseResultCode(reply));
                        break;

                    case "SharingNetworkforUser":
                        RaiseResult(App.EnumEventType.EventAddUserNetwork, e.IDRequest, reply == null ? (int)EnumRemoveUserNetwork.OperationFailed : ParseResultCode(reply));
                        break;

                    case "GetUsersNetwork":
                        if (reply != null)
                        {
                            NetworkInfo network = App.Networks.GetNetworkInfo(parts[1]);
                            if (network != null)
                            {
                                network.Users = new UsersInfo();
                                foreach (Dictionary<string, string> row in ParseRows(reply))
                                {
                                    AppUser user = new AppUser(Column(row, "Email"));
                                    user.Email = Column(row, "Email");
                                    user.IDAccount = Column(row, "IDAccount");
                                    AppUser.Typeusr permission;
                                    if (Enum.TryParse(Column(row, "Permission"), out permission))
                                        user.NetworkPermission = permission;
                                    network.Users.ListUsers.Add(user);
                                }
                                SaveNetworkUsers(network);
                            }
                        }
                        RaiseResult(App.EnumEventType.receivelistusers, e.IDRequest, e.state);
                        break;

                    case "GetChannelsList":
                        if (reply != null)
                        {
                            List<NewsChannel> channels = new List<NewsChannel>();
                            foreach (Dictionary<string, string> row in ParseRows(reply))
                            {
                                NewsChannel channel = new NewsChannel();
                                channel.IDChannel = Column(row, "IDChannel");
                                channel.Name = Column(row, "Name");
                                channel.Icon = Column(row, "Icon");
                                channel.isdefault = Column(row, "IsDefault").ToLower() == "true";
                                channel.IsSubscribed = channel.isdefault || Column(row, "IsSubscribed").ToLower() == "true";
                                channels.Add(channel);
                            }
                            App.Channels = channels;
                            SaveListChannels();
                        }
                        RaiseResult(App.EnumEventType.receiveChannels, e.IDRequest, e.state);
                        break;

                    case "GetAccountInfo":
                        foreach (Dictionary<string, string> row in ParseRows(reply ?? ""))
                        {
                            if (!string.Equals(Column(row, "UserName"), App.CurrentUser.Name, StringComparison.OrdinalIgnoreCase))
                                continue;
                            App.CurrentUser.IDAccount = Column(row, "IDAccount");
                            App.CurrentUser.Email = Column(row, "Email");
                            AppUser.Typeusr type;
                            if (Enum.TryParse(Column(row, "UserType"), out type) && type != App.CurrentUser.Usertype)
                            {
                                App.CurrentUser.Usertype = type;
                                isUserChanged = true;
                                App.RaiseEvent(this, new App.EndOperationEventArgs(App.EnumEventType.requestRefreshMainMenu));
                            }
                            if (App.CurrentUser.IsLogged)
                            {
                                SaveCredentials();
                                DownloadNetworks();
                            }
                        }
                        break;

                    case "DownloadNetworks":
                        if (reply == null)
                            break;
                        bool currentChanged = false;
                        foreach (Dictionary<string, string> row in ParseRows(reply))
                        {
                            string configuration = Column(row, "Configuration");
                            NetworkInfo network = App.Networks.GetNetworkInfo(Column(row, "IDNetwork"));
                            if (network == null)
                            {
                                network = new NetworkInfo();
                                network.IDNetwork = Column(row, "IDNetwork");
                                network.CloudEnabled = true;
                                App.Networks.Add(network);
                            }
                            else if (network.RequestUpdate || network.ConfigurationString == configuration)
                                continue;
                            else if (App.CurrentConfiguration != null && App.CurrentConfiguration.IDNetwork == network.IDNetwork)
                                currentChanged = true;
                            network.NetworkName = Column(row, "NetworkName");
                            network.IDParent = Column(row, "IDParent");
                            NetworkInfo.Typeusr permission;
                            if (Enum.TryParse(Column(row, "PermissionType"), out permission))
                                network.PermissionType = permission;
                            network.RequestUpdate = false;
                            network.ConfigurationString = configuration;
                            WriteFile(ConfigurationFileName(network.IDNetwork), App.Compression.Zip(configuration));
                        }
                        SaveListNetworks();
                        if (currentChanged)
                        {
                            SetCurrentConfiguration(App.CurrentConfiguration.IDNetwork, false, "");
                            RaiseResult(App.EnumEventType.receivenewconfigurationstring, e.IDRequest, 1);
                        }
                        RaiseResult(App.EnumEventType.receivenewlistnetwork, e.IDRequest, 1);
                        break;

                    case "GetPreviewNewsByAccount":
                        List<News> list = new List<News>();
                        foreach (Dictionary<string, string> row in ParseRows(reply ?? ""))
                        {
                            News item = new News();
                            item.IDNews = Column(row, "IDNews");
                            item.Section = Column(row, "Section");
                            DateTime when;
                            item.When = DateTime.TryParse(Column(row, "When"), CultureInfo.InvariantCulture, DateTimeStyles.None, out when) ? when.ToString("d") : Column(row, "When");
                            list.Add(item);
                        }
                        App.EndOperationEventArgs answer = new App.EndOperationEventArgs(App.EnumEventType.receivenews);
                        answer.IDRequest = e.IDRequest;
                        answer.Data = list;
                        answer.state = e.state;
                        App.RaiseEvent(this, answer);
                        break;

                    case "GetNewsDetail":
                        News news;
                        if (reply != null && newsWaitingBody.TryGetValue(e.IDRequest.ToString(), out news))
                        {
                            news.Body = reply;
                            news.RequireUpdatebody = false;
                            SaveCompressionBodyOfNews(news);
                            RaiseResult(App.EnumEventType.receivenewsdetail, e.IDRequest, 1);
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        void RaiseResult(App.EnumEventType type, Guid IdRequest, int result)
        {
            App.EndOperationEventArgs e = new App.EndOperationEventArgs(type);
            e.IDRequest = IdRequest;
            e.Data = result;
            e.state = result;
            e.Message = "";
            App.RaiseEvent(this, e);
        }

        #endregion

        #region Named statements

        void LaunchQuery(Guid IdRequest, string Name, params string[] Parameters)
        {
            LaunchQuery(IdRequest, Name, App.EnumEventType.WsDownload, Parameters);
        }

        /// <summary>
        /// Sends a named statement; Parameters are name, value pairs.
        /// </summary>
        void LaunchQuery(Guid IdRequest, string Name, App.EnumEventType EventType, params string[] Parameters)
        {
            XElement query = new XElement("query", new XAttribute("name", Name));
            for (int i = 0; i + 1 < Parameters.Length; i += 2)
                query.Add(new XElement("param", new XAttribute("name", Parameters[i]), Parameters[i + 1] ?? ""));
            App.Ws.XmlLaunchSqlcmdCompression(IdRequest, query.ToString(SaveOptions.DisableFormatting), EventType);
        }

        /// <summary>
        /// The rows of a reply: each element whose children are all plain values, as column name
        /// -> value.
        /// </summary>
        static List<Dictionary<string, string>> ParseRows(string Result)
        {
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            try
            {
                XDocument document = XDocument.Parse(Result);
                foreach (XElement row in document.Descendants().Where(x => x.HasElements && x.Elements().All(c => !c.HasElements)))
                {
                    Dictionary<string, string> columns = new Dictionary<string, string>();
                    foreach (XElement column in row.Elements())
                        columns[column.Name.LocalName] = column.Value.Trim();
                    rows.Add(columns);
                }
            }
            catch (Exception)
            {
            }
            return rows;
        }

        static string Column(Dictionary<string, string> row, string name)
        {
            string value;
            return row.TryGetValue(name, out value) ? value : "";
        }

        /// <summary>
        /// The result code of a reply: the reply itself, or the first value of an XML reply; -1
        /// when there is none.
        /// </summary>
        static int ParseResultCode(string Result)
        {
            int code;
            if (Result == null)
                return -1;
            if (int.TryParse(Result.Trim(), out code))
                return code;
            try
            {
                XElement value = XDocument.Parse(Result).Descendants().FirstOrDefault(x => !x.HasElements);
                if (value != null && int.TryParse(value.Value.Trim(), out code))
                    return code;
            }
            catch (Exception)
            {
            }
            return -1;
        }

        #endregion
    }
}
