// Stands in for the cloud web service: the named statements XmlLaunchSqlCommandCompression runs, in one place (names, parameters, reply shapes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace CloudService
{
    /// <summary>
    /// The statements the app sends through XmlLaunchSqlCommandCompression. No SQL travels: the
    /// field sqlCommandCompressed holds (compressed: UTF-8, GZip, Base64) one named statement with
    /// its values apart,
    ///
    ///     &lt;query name="NAME"&gt;&lt;param name="PARAM"&gt;value&lt;/param&gt;...&lt;/query&gt;
    ///
    /// and the reply (compressed the same way) is XML with one element per row and one child
    /// element per column:
    ///
    ///     &lt;results&gt;&lt;row&gt;&lt;COLUMN&gt;value&lt;/COLUMN&gt;...&lt;/row&gt;...&lt;/results&gt;
    ///
    /// The caller is always the account of the operation's userName/password (an enabled,
    /// validated account; else a SOAP fault). An IDAccount parameter is accepted where the app
    /// sends one but the caller's account is used. A statement name not listed here, a missing
    /// required parameter or a value that cannot be read is answered with a SOAP fault, so the
    /// app's event carries no Data. Dates are ISO 8601 ("o"). Result codes: 0 = done, negative =
    /// refused (the codes are listed with each statement).
    ///
    /// Account
    ///   GetAccountInfo()                          -> row: IDAccount, UserName, Email, UserType
    ///                                                (AppUser.Typeusr name), Language, AlexaEnabled
    ///                                                (true|false). The app learns its server
    ///                                                account id and user type after login.
    /// Network users and sharing
    ///   GetUsersNetwork(IDNetwork)                -> one row per user of the network, the owner
    ///                                                first: Email, IDAccount, Permission (Owner |
    ///                                                Administrator | Standard | Limited). Empty
    ///                                                when the caller has no access.
    ///   SharingNetworkforUser(IDNetwork, Email, IDAccount?, Permission?)
    ///                                             -> row: Result. Shares the network with the
    ///                                                account of Email (Permission Administrator |
    ///                                                Standard | Limited, default Limited; sharing
    ///                                                again changes it). 0 done, -1 no account with
    ///                                                that e-mail, -2 network unknown or the caller
    ///                                                is not its owner or administrator, -3 that
    ///                                                account owns the network.
    ///   RemoveNetworkforUser(IDNetwork, Email, IDAccount?)
    ///                                             -> row: Result. The owner naming himself deletes
    ///                                                the network (configuration, users, positions,
    ///                                                map, Alexa records); anybody else naming himself
    ///                                                leaves it; the owner or an administrator naming
    ///                                                another user withdraws that user's access.
    ///                                                0 done (also: the caller names himself and the
    ///                                                network is not on the cloud), -1 that user has
    ///                                                no access, -2 network unknown or the caller may
    ///                                                not remove others.
    /// Channels and news
    ///   GetChannelsList(IDAccount?)               -> one row per channel: IDChannel, Name, Icon,
    ///                                                IsDefault, IsSubscribed (true|false; default
    ///                                                channels are always subscribed).
    ///   SubscribeChannels(IDChannels)             -> row: Result (0), Count. IDChannels: ids
    ///   UnsubscribeChannels(IDChannels)              separated by ','; Count = channels changed
    ///                                                (unknown ids and default channels are skipped).
    ///                                                The same as operation SubscriptionManage, for
    ///                                                the caller's account.
    ///   GetPreviewNewsByAccount(IDAccount?, Start, End)
    ///                                             -> one row per article of a subscribed channel
    ///                                                published between Start and End, newest first:
    ///                                                IDNews, IDChannel, Section (channel name),
    ///                                                Title, Preview, When (published), Updated (the
    ///                                                body's last change), Image (file name for
    ///                                                GetImage, "" = none). The body: GetNewsDetail.
    /// Alexa (the element names are the ones the Alexa pages read)
    ///   SetEnableAlexaForThisAccount(IDAccount?)  -> row: AccountAlexa = true
    ///   SetDisableAlexaForThisAccount(IDAccount?) -> row: AccountAlexa = false
    ///   SaveAlexaConfigurationOnDB(IDNetwork, Configuration)
    ///                                             -> row: IDConfigurazioneAlexa = IDNetwork (stored,
    ///                                                replacing any earlier one)
    ///   UpdateAlexaConfigurationOnDB(IDNetwork, Configuration)
    ///                                             -> row: FileConfigurazioneAlexa = the stored
    ///                                                Configuration; no row when the network has none
    ///   DeleteAlexaConfigurationOnDB(IDNetwork)   -> row: Result = 0 (none of the Alexa elements)
    ///   InsertRelazioneUtenteSkillGatewayConfigurazioneAlexa(IDNetwork, IDAccount?, IDSkill, GatewayIpAddress)
    ///                                             -> row: IDRelazioneUtenteSkillGatewayConfigurazioneAlexa
    ///                                                = the new association's id (a GUID); an earlier
    ///                                                association of the network is replaced
    ///   UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa(IDNetwork, IDSkill, GatewayIpAddress)
    ///                                             -> row: IDRelazioneUtenteSkillGatewayConfigurazioneAlexa
    ///                                                = the association's id; no row when none
    ///   DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa(IDNetwork)
    ///                                             -> row: Result = 0
    ///   The Alexa statements on a network need the caller's access to it when the network is on
    ///   the cloud (else a fault).
    /// Lamp positions (heat map)
    ///   GetLampsPositions(IDNetwork)              -> one row per stored record: Position (the
    ///                                                app's "IdLamp;X;Y;SName;date;address"),
    ///                                                LastModify. Stored by CreateUpdateCPOI.
    /// </summary>
    public static class CloudStatements
    {
        public const string GetAccountInfo = "GetAccountInfo";
        public const string GetUsersNetwork = "GetUsersNetwork";
        public const string SharingNetworkforUser = "SharingNetworkforUser";
        public const string RemoveNetworkforUser = "RemoveNetworkforUser";
        public const string GetChannelsList = "GetChannelsList";
        public const string SubscribeChannels = "SubscribeChannels";
        public const string UnsubscribeChannels = "UnsubscribeChannels";
        public const string GetPreviewNewsByAccount = "GetPreviewNewsByAccount";
        public const string SetEnableAlexaForThisAccount = "SetEnableAlexaForThisAccount";
        public const string SetDisableAlexaForThisAccount = "SetDisableAlexaForThisAccount";
        public const string SaveAlexaConfigurationOnDB = "SaveAlexaConfigurationOnDB";
        public const string UpdateAlexaConfigurationOnDB = "UpdateAlexaConfigurationOnDB";
        public const string DeleteAlexaConfigurationOnDB = "DeleteAlexaConfigurationOnDB";
        public const string InsertRelazioneUtenteSkillGatewayConfigurazioneAlexa = "InsertRelazioneUtenteSkillGatewayConfigurazioneAlexa";
        public const string UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa = "UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa";
        public const string DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa = "DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa";
        public const string GetLampsPositions = "GetLampsPositions";

        /// <summary>
        /// The parameters of each statement; a name ending in '?' may be left out.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string[]> Parameters = new Dictionary<string, string[]>
        {
            [GetAccountInfo] = new string[0],
            [GetUsersNetwork] = new[] { "IDNetwork" },
            [SharingNetworkforUser] = new[] { "IDNetwork", "Email", "IDAccount?", "Permission?" },
            [RemoveNetworkforUser] = new[] { "IDNetwork", "Email", "IDAccount?" },
            [GetChannelsList] = new[] { "IDAccount?" },
            [SubscribeChannels] = new[] { "IDChannels" },
            [UnsubscribeChannels] = new[] { "IDChannels" },
            [GetPreviewNewsByAccount] = new[] { "IDAccount?", "Start", "End" },
            [SetEnableAlexaForThisAccount] = new[] { "IDAccount?" },
            [SetDisableAlexaForThisAccount] = new[] { "IDAccount?" },
            [SaveAlexaConfigurationOnDB] = new[] { "IDNetwork", "Configuration" },
            [UpdateAlexaConfigurationOnDB] = new[] { "IDNetwork", "Configuration" },
            [DeleteAlexaConfigurationOnDB] = new[] { "IDNetwork" },
            [InsertRelazioneUtenteSkillGatewayConfigurazioneAlexa] = new[] { "IDNetwork", "IDAccount?", "IDSkill", "GatewayIpAddress" },
            [UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa] = new[] { "IDNetwork", "IDSkill", "GatewayIpAddress" },
            [DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa] = new[] { "IDNetwork" },
            [GetLampsPositions] = new[] { "IDNetwork" },
        };

        /// <summary>
        /// The required parameter names of a statement.
        /// </summary>
        public static IEnumerable<string> Required(string name)
        {
            return Parameters[name].Where(p => !p.EndsWith("?"));
        }
    }
}
