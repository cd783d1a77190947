// Stands in for the cloud web service (AxGenericWebService.svc): the operations WsCentral calls, each doing its work on the JSON store.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;

namespace CloudService
{
    /// <summary>
    /// Credentials: wsPassword must be the service password (CloudSettings.WsPassword); the
    /// application account (userNameSw / passwordSw) is taken as sent. The user is the account
    /// of userName / password: found by user name or e-mail, case-insensitively; usable when
    /// enabled, validated and within its validity dates.
    /// Refusals come back in the operation's own form where it has one (a code, false); the
    /// operations that return data refuse with a SOAP fault.
    /// </summary>
    public class AxGenericWebService : IAxGenericWebService
    {
        readonly CloudStore store;
        readonly CloudSettings settings;
        readonly IHttpContextAccessor http;
        readonly StatementRunner statements;

        public AxGenericWebService(CloudStore store, CloudSettings settings, IHttpContextAccessor http)
        {
            this.store = store;
            this.settings = settings;
            this.http = http;
            statements = new StatementRunner(store);
        }

        #region Credentials

        bool ServiceOk(string wsPassword)
        {
            return wsPassword == settings.WsPassword;
        }

        void RequireService(string wsPassword)
        {
            if (!ServiceOk(wsPassword))
                throw new FaultException("Wrong service password.");
        }

        /// <summary>
        /// The IsAccountEnabled_v2 code of a user: 1 usable, 0 no such account, -3 wrong
        /// password, -4 not enabled (not validated yet, disabled, or outside its validity dates).
        /// </summary>
        int AccountState(string userName, string password, out Account account)
        {
            account = store.FindAccount(userName);
            if (account == null)
                return 0;
            if (account.Password != (password ?? ""))
                return -3;
            if (!CloudStore.IsUsable(account))
                return -4;
            return 1;
        }

        /// <summary>
        /// The usable account of the call, else a fault.
        /// </summary>
        Account RequireUser(string wsPassword, string userName, string password)
        {
            RequireService(wsPassword);
            Account account;
            switch (AccountState(userName, password, out account))
            {
                case 1:
                    return account;
                case 0:
                    throw new FaultException("The account does not exist.");
                case -3:
                    throw new FaultException("Wrong user password.");
                default:
                    throw new FaultException("The account is not enabled.");
            }
        }

        #endregion

        #region Mail

        string ValidationLink(Account account)
        {
            HttpRequest request = http.HttpContext?.Request;
            string host = request != null ? request.Scheme + "://" + request.Host + request.PathBase : "";
            return host + Program.ValidationPath + "?code=" + account.ValidationCode;
        }

        void SendValidationMail(Account account, string lingua)
        {
            store.Outbox.Send("validation", account.Email, "Confirm your Draderex account", lingua,
                "Hello,\n\nconfirm the account " + account.UserName + " by opening this link:\n" + ValidationLink(account)
                + "\n\nValidation code: " + account.ValidationCode + "\n");
        }

        #endregion

        public string Ping()
        {
            return "OK";
        }

        public int IsAccountEnabled_v2(string wsPassword, string userName, string password)
        {
            try
            {
                lock (store.Gate)
                {
                    if (!ServiceOk(wsPassword))
                        return -2;
                    Account account;
                    return AccountState(userName, password, out account);
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// "0" created (and the validation mail sent), "-1" an account with that user name,
        /// e-mail or id exists, "-2" wrong service password, "-3" no user name or password.
        /// </summary>
        public string XmlCreateAccount_v2(string wsPassword, string userNameSw, string passwordSw, Guid? idAccount, string userName, string password, string email, string email2, DateTime? dataAttivazione, DateTime? dataInizioValidita, DateTime? dataFineValidita, bool? abilitato, Guid? idPadre, Guid? idGruppoAccount, bool? inviaEmailValidazione, string lingua, string codapp)
        {
            lock (store.Gate)
            {
                if (!ServiceOk(wsPassword))
                    return "-2";
                string name = (userName ?? "").Trim();
                string mail = string.IsNullOrWhiteSpace(email) ? name : email.Trim();
                if (name == "" || string.IsNullOrEmpty(password))
                    return "-3";
                if (store.FindAccount(name) != null || store.FindAccount(mail) != null
                    || (idAccount != null && store.FindAccountById(idAccount.Value.ToString()) != null))
                    return "-1";

                bool sendMail = inviaEmailValidazione ?? true;
                Account account = new Account
                {
                    IDAccount = (idAccount ?? Guid.NewGuid()).ToString(),
                    UserName = name,
                    Email = mail,
                    Password = password,
                    Enabled = abilitato ?? true,
                    Validated = !sendMail,
                    ValidationCode = Guid.NewGuid().ToString("N"),
                    Language = lingua ?? "",
                    AppCode = codapp ?? "",
                    Created = dataAttivazione ?? DateTime.Now,
                    StartValidation = dataInizioValidita,
                    EndValidation = dataFineValidita,
                    IDParent = idPadre?.ToString() ?? "",
                    IDGroup = idGruppoAccount?.ToString() ?? ""
                };
                store.Data.Accounts.Add(account);
                store.Save();
                if (sendMail)
                    SendValidationMail(account, lingua);
                return "0";
            }
        }

        /// <summary>
        /// "0" sent again, "-1" no such account or wrong password, "-2" wrong service password,
        /// "-3" already validated (nothing sent).
        /// </summary>
        public string ReSendValidationEmail(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string lingua)
        {
            lock (store.Gate)
            {
                if (!ServiceOk(wsPassword))
                    return "-2";
                Account account = store.FindAccount(userName);
                if (account == null || account.Password != (password ?? ""))
                    return "-1";
                if (account.Validated)
                    return "-3";
                SendValidationMail(account, lingua);
                return "0";
            }
        }

        /// <summary>
        /// Gives the account a new password and mails it. "0" mailed, "-1" no account with that
        /// address, "-2" wrong service password, "-5" the account is not enabled.
        /// </summary>
        public string PasswordRecovery(string wsPassword, string userNameSw, string passwordSw, string userName, string lingua)
        {
            lock (store.Gate)
            {
                if (!ServiceOk(wsPassword))
                    return "-2";
                Account account = store.FindAccount(userName);
                if (account == null)
                    return "-1";
                if (!CloudStore.IsUsable(account))
                    return "-5";
                account.Password = NewPassword();
                store.Save();
                store.Outbox.Send("recovery", account.Email, "Your new Draderex password", lingua,
                    "Hello,\n\nthe password of the account " + account.UserName + " has been reset.\nNew password: " + account.Password + "\n");
                return "0";
            }
        }

        static string NewPassword()
        {
            const string chars = "abcdefghjkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            Random random = new Random();
            char[] password = new char[10];
            for (int i = 0; i < password.Length; i++)
                password[i] = chars[random.Next(chars.Length)];
            return new string(password);
        }

        /// <summary>
        /// Runs the named statement in sqlCommandCompressed (CloudStatements) for the user;
        /// the reply XML, compressed.
        /// </summary>
        public string XmlLaunchSqlCommandCompression(string wsPassword, string sqlCommandCompressed, string userName, string password, string userNameSw, string passwordSw, string deviceCode, string deviceType, string swName, string swVersion)
        {
            lock (store.Gate)
            {
                Account caller = RequireUser(wsPassword, userName, password);
                string query;
                try
                {
                    query = Compression.Unzip(sqlCommandCompressed);
                }
                catch (Exception)
                {
                    throw new FaultException("sqlCommandCompressed is not compressed text.");
                }
                System.Collections.Generic.Dictionary<string, string> values;
                string name = StatementRunner.Parse(query, out values);
                return Compression.Zip(statements.Run(caller, name, values));
            }
        }

        public string XmlGetDatatimeServer(string wsPassword)
        {
            RequireService(wsPassword);
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        /// <summary>
        /// The user's networks (owned and shared), compressed: one row each with IDNetwork,
        /// NetworkName, IDParent, PermissionType (Owner | Administrator | Standard | Limited),
        /// Owner (e-mail), StartValidation, EndValidation, LastServerDate and Configuration (the
        /// network's configuration XML as text). When idConfigurazioneRete names one of them,
        /// only that one.
        /// </summary>
        public string XmlGetConfigurazioneReteCompression(string wsPassword, Guid? idConfigurazioneRete, string userName, string password, string userNameSw, string passwordSw)
        {
            lock (store.Gate)
            {
                Account caller = RequireUser(wsPassword, userName, password);
                var networks = store.NetworksOf(caller).ToList();
                if (idConfigurazioneRete != null)
                {
                    var one = networks.Where(n => CloudStore.NormId(n.IDNetwork) == idConfigurazioneRete.Value.ToString()).ToList();
                    if (one.Count > 0)
                        networks = one;
                }
                ReplyXml reply = new ReplyXml();
                foreach (Network network in networks)
                {
                    Account owner = store.FindAccountById(network.OwnerAccount);
                    reply.Row("IDNetwork", network.IDNetwork, "NetworkName", network.NetworkName, "IDParent", network.IDParent,
                        "PermissionType", CloudStore.PermissionOf(network, caller), "Owner", owner?.Email ?? "",
                        "StartValidation", ReplyXml.Date(network.StartValidation), "EndValidation", ReplyXml.Date(network.EndValidation),
                        "LastServerDate", ReplyXml.Date(network.LastServerDate), "Configuration", store.ReadConfiguration(network.IDNetwork));
                }
                return Compression.Zip(reply.ToString());
            }
        }

        /// <summary>
        /// Stores a network's configuration (a new network belongs to the user). Compressed
        /// reply, one row: Result (0 stored, -1 the user may not change this network: Limited or
        /// no access, -2 the configuration is not XML), IDNetwork, LastServerDate.
        /// </summary>
        public string XmlSetConfigurazioneReteCompression_v2(string wsPassword, Guid? idConfigurazioneRete, string fileConfigurazioneCompressed, string networkName, DateTime? dataInizioValidita, DateTime? dataFineValidita, int? tipoPermesso, Guid? idParent, string userName, string password, string userNameSw, string passwordSw)
        {
            lock (store.Gate)
            {
                Account caller = RequireUser(wsPassword, userName, password);
                if (idConfigurazioneRete == null)
                    throw new FaultException("idConfigurazioneRete is missing.");
                string id = idConfigurazioneRete.Value.ToString();
                string configuration;
                try
                {
                    configuration = Compression.Unzip(fileConfigurazioneCompressed);
                }
                catch (Exception)
                {
                    throw new FaultException("fileConfigurazioneCompressed is not compressed text.");
                }
                if (configuration.Trim() != "")
                {
                    try
                    {
                        XDocument.Parse(configuration);
                    }
                    catch (Exception)
                    {
                        return Compression.Zip(ReplyXml.Result(-2, "IDNetwork", id));
                    }
                }

                Network network = store.FindNetwork(id);
                if (network == null)
                {
                    network = new Network { IDNetwork = id, OwnerAccount = caller.IDAccount, Created = DateTime.Now };
                    store.Data.Networks.Add(network);
                }
                else
                {
                    string permission = CloudStore.PermissionOf(network, caller);
                    if (permission == null || permission == "Limited")
                        return Compression.Zip(ReplyXml.Result(-1, "IDNetwork", id));
                }
                if (!string.IsNullOrEmpty(networkName))
                    network.NetworkName = networkName;
                if (dataInizioValidita != null)
                    network.StartValidation = dataInizioValidita;
                if (dataFineValidita != null)
                    network.EndValidation = dataFineValidita;
                if (tipoPermesso != null)
                    network.PermissionType = tipoPermesso;
                network.IDParent = idParent?.ToString() ?? "";
                network.LastServerDate = DateTime.Now;
                File.WriteAllText(store.ConfigurationPath(id), configuration);
                store.Save();
                return Compression.Zip(ReplyXml.Result(0, "IDNetwork", id, "LastServerDate", ReplyXml.Date(network.LastServerDate)));
            }
        }

        /// <summary>
        /// Subscribes (operationType 1) or unsubscribes (0) the account IDUtente to the channels
        /// of beaconList (ids separated by ','): the number of channels changed; -1 no such
        /// account, -2 wrong service password, -3 unknown operation type.
        /// </summary>
        public int SubscriptionManage(string wsPassword, string beaconList, string IDUtente, string userNameSw, string passwordSw, short operationType)
        {
            lock (store.Gate)
            {
                if (!ServiceOk(wsPassword))
                    return -2;
                Account account = store.FindAccountById(IDUtente);
                if (account == null)
                    return -1;
                if (operationType != 0 && operationType != 1)
                    return -3;
                return StatementRunner.Subscribe(store, account, beaconList, operationType == 1);
            }
        }

        /// <summary>
        /// Records a customer-service ticket and mails it to customer service: the ticket number
        /// (1, 2, ...); else -2 wrong service password, or the user's IsAccountEnabled_v2 code
        /// (0, -3, -4).
        /// </summary>
        public int TicketRegister(string wsPassword, string IDUtente, string userName, string password, string phoneNumber, string ticketTitle, string ticketDescription, string assistanceLine, string lampName, string lampCode, DateTime purchaseDate, string userNameSw, string passwordSw)
        {
            lock (store.Gate)
            {
                if (!ServiceOk(wsPassword))
                    return -2;
                Account account;
                int state = AccountState(userName, password, out account);
                if (state != 1)
                    return state;
                Ticket ticket = new Ticket
                {
                    Number = store.Data.Tickets.Count == 0 ? 1 : store.Data.Tickets.Max(t => t.Number) + 1,
                    IDAccount = account.IDAccount,
                    UserName = account.UserName,
                    PhoneNumber = phoneNumber ?? "",
                    Title = ticketTitle ?? "",
                    Description = ticketDescription ?? "",
                    AssistanceLine = assistanceLine ?? "",
                    LampName = lampName ?? "",
                    LampCode = lampCode ?? "",
                    PurchaseDate = purchaseDate,
                    Created = DateTime.Now
                };
                store.Data.Tickets.Add(ticket);
                store.Save();
                store.Outbox.Send("ticket", settings.SupportAddress, "Ticket " + ticket.Number + ": " + ticket.Title, assistanceLine,
                    "From: " + account.Email + "\nPhone: " + ticket.PhoneNumber + "\nLamp: " + ticket.LampName + " " + ticket.LampCode
                    + "\n\n" + ticket.Description + "\n");
                return ticket.Number;
            }
        }

        /// <summary>
        /// The HTML body of an article; "" when there is no such article.
        /// </summary>
        public string GetNewsDetail(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNews, string lingua)
        {
            lock (store.Gate)
            {
                RequireUser(wsPassword, userName, password);
                NewsItem news = store.Data.News.FirstOrDefault(n => CloudStore.NormId(n.IDNews) == CloudStore.NormId(IDNews));
                return news?.Body ?? "";
            }
        }

        /// <summary>
        /// The bytes of a picture of images/; nil when there is none.
        /// </summary>
        public byte[] GetImage(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string fileName)
        {
            lock (store.Gate)
            {
                RequireUser(wsPassword, userName, password);
                try
                {
                    string path = store.FilePath("images", fileName);
                    return File.Exists(path) ? File.ReadAllBytes(path) : null;
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Stores an uploaded file: tipoFile 2 = a network's map picture (CompressedString kept
        /// as sent, as maps/fileName.txt). False for a wrong service password, another type or
        /// no file name.
        /// </summary>
        public bool UploadToLocalFile(string wsPassword, string userNameSw, string passwordSw, int tipoFile, string CompressedString, string fileName, string IDNetwork)
        {
            lock (store.Gate)
            {
                if (!ServiceOk(wsPassword) || tipoFile != 2 || string.IsNullOrWhiteSpace(fileName) || CompressedString == null)
                    return false;
                try
                {
                    File.WriteAllText(store.FilePath("maps", fileName + ".txt"), CompressedString);
                    return true;
                }
                catch (ArgumentException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The network's map picture as uploaded (compressed); "" when there is none.
        /// </summary>
        public string GetMapFromCloud(string wsPassword, string userNameSw, string passwordSw, string IDNetwork)
        {
            lock (store.Gate)
            {
                RequireService(wsPassword);
                try
                {
                    string path = store.FilePath("maps", IDNetwork + ".txt");
                    return File.Exists(path) ? File.ReadAllText(path) : "";
                }
                catch (ArgumentException)
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Replaces the stored lamp positions of a network (read back by GetLampsPositions): the
        /// number stored; -1 the user has no access to the network, -2 wrong service password, or
        /// the user's IsAccountEnabled_v2 code (0, -3, -4).
        /// </summary>
        public int CreateUpdateCPOI(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNetwork, string[] lstOfPositions, DateTime dateLastModify)
        {
            lock (store.Gate)
            {
                if (!ServiceOk(wsPassword))
                    return -2;
                Account account;
                int state = AccountState(userName, password, out account);
                if (state != 1)
                    return state;
                Network network = store.FindNetwork(IDNetwork);
                if (network != null && CloudStore.PermissionOf(network, account) == null)
                    return -1;
                string id = CloudStore.NormId(IDNetwork);
                store.Data.LampPositions.RemoveAll(p => CloudStore.NormId(p.IDNetwork) == id);
                LampPositions positions = new LampPositions
                {
                    IDNetwork = IDNetwork ?? "",
                    IDAccount = account.IDAccount,
                    Positions = (lstOfPositions ?? new string[0]).Where(p => !string.IsNullOrEmpty(p)).ToList(),
                    LastModify = dateLastModify
                };
                store.Data.LampPositions.Add(positions);
                store.Save();
                return positions.Positions.Count;
            }
        }

        /// <summary>
        /// Stores an Alexa configuration file (alexa/strFileName). False for wrong credentials or
        /// a bad file name.
        /// </summary>
        public bool LoadAlexaConfigurationFileOnServer(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName, string text)
        {
            lock (store.Gate)
            {
                Account account;
                if (!ServiceOk(wsPassword) || AccountState(userName, password, out account) != 1)
                    return false;
                try
                {
                    File.WriteAllText(store.FilePath("alexa", strFileName), text ?? "");
                    return true;
                }
                catch (ArgumentException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes an Alexa configuration file: true when it was there and is gone.
        /// </summary>
        public bool DeleteAlexaConfigurationFileOnServer(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName)
        {
            lock (store.Gate)
            {
                Account account;
                if (!ServiceOk(wsPassword) || AccountState(userName, password, out account) != 1)
                    return false;
                try
                {
                    string path = store.FilePath("alexa", strFileName);
                    if (!File.Exists(path))
                        return false;
                    File.Delete(path);
                    return true;
                }
                catch (ArgumentException)
                {
                    return false;
                }
            }
        }
    }
}
