/*
 * Declares a WCF service contract whose every operation is split into a Begin/End pair under the
 * asynchronous programming model. A caller invokes a Begin method with the operation's arguments,
 * a completion callback and a state object. It then passes the returned IAsyncResult to the
 * matching End method to get the typed reply or the exception that reports a failure. Most
 * operations take wsPassword first, followed by an account credential pair, a software credential
 * pair, or both, and many exchange payloads as strings whose names mark them as compressed. The
 * interface holds no state, so each Begin/End pair stands on its own.
 */
namespace Draderex.wsGeneric {
    
    
    /// <summary>
    /// ConfigurationName ties this contract to the endpoint entries that name it in configuration,
    /// so renaming it without updating those entries leaves the client unable to resolve its
    /// endpoint.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(ConfigurationName="wsGeneric.IAxGenericWebService")]
    public interface IAxGenericWebService {
        
        /// <summary>
        /// AsyncPattern=true makes WCF treat BeginPing and EndPing as one operation named Ping.
        /// Action and ReplyAction must match the service's values exactly, or request and reply
        /// messages will not be matched.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/Ping", ReplyAction="http://tempuri.org/IAxGenericWebService/PingResponse")]
        global::System.IAsyncResult BeginPing(global::System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// EndPing carries no attribute because WCF pairs it with BeginPing by name. Call it once
        /// with the IAsyncResult that BeginPing returned; it blocks if the call has not yet
        /// completed.
        /// </summary>
        string EndPing(global::System.IAsyncResult result);
        
        /// <summary>
        /// Sends sqlCommand as a plain string together with two credential pairs and four device
        /// and software identifiers. Every one of these is a positional string, so swapped
        /// arguments still compile and fail only at run time.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlLaunchSqlCommand", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlLaunchSqlCommandResponse")]
        global::System.IAsyncResult BeginXmlLaunchSqlCommand(string wsPassword, string sqlCommand, string userName, string password, string userNameSw, string passwordSw, string deviceCode, string deviceType, string swName, string swVersion, global::System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// The reply is a string, and a fault raised by the service surfaces as an exception from
        /// this End call rather than from the Begin call.
        /// </summary>
        string EndXmlLaunchSqlCommand(global::System.IAsyncResult result);
        
        /// <summary>
        /// Takes wsPassword and then only the account pair userName and password, with no software
        /// credentials; the reply is an int, not a bool.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/IsAccountEnabled", ReplyAction="http://tempuri.org/IAxGenericWebService/IsAccountEnabledResponse")]
        global::System.IAsyncResult BeginIsAccountEnabled(string wsPassword, string userName, string password, global::System.AsyncCallback callback, object asyncState);
        
        int EndIsAccountEnabled(global::System.IAsyncResult result);
        
        /// <summary>
        /// Has exactly the same parameter list as IsAccountEnabled. Only the operation name, and
        /// therefore the Action, tells the service which of the two the caller wants.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/IsAccountEnabled_v2", ReplyAction="http://tempuri.org/IAxGenericWebService/IsAccountEnabled_v2Response")]
        global::System.IAsyncResult BeginIsAccountEnabled_v2(string wsPassword, string userName, string password, global::System.AsyncCallback callback, object asyncState);
        
        int EndIsAccountEnabled_v2(global::System.IAsyncResult result);
        
        /// <summary>
        /// Takes only the software credential pair userNameSw and passwordSw, whereas
        /// IsAccountEnabled takes the account pair.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/IsClientEnabled", ReplyAction="http://tempuri.org/IAxGenericWebService/IsClientEnabledResponse")]
        global::System.IAsyncResult BeginIsClientEnabled(string wsPassword, string userNameSw, string passwordSw, global::System.AsyncCallback callback, object asyncState);
        
        int EndIsClientEnabled(global::System.IAsyncResult result);
        
        /// <summary>
        /// Every non-string account field is nullable, so a caller can pass null for any Guid,
        /// DateTime or bool it does not set. The account pair comes after the software pair here.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlCreateAccount", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlCreateAccountResponse")]
        global::System.IAsyncResult BeginXmlCreateAccount(string wsPassword, string userNameSw, string passwordSw, global::System.Nullable<global::System.Guid> idAccount, string userName, string password, string email, string email2, global::System.Nullable<global::System.DateTime> dataAttivazione, global::System.Nullable<global::System.DateTime> dataInizioValidita, global::System.Nullable<global::System.DateTime> dataFineValidita, global::System.Nullable<bool> abilitato, global::System.Nullable<global::System.Guid> idPadre, global::System.Nullable<global::System.Guid> idGruppoAccount, global::System.Nullable<bool> inviaEmailValidazione, global::System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// Returns the service's reply as an unparsed string; this contract does not define its
        /// format.
        /// </summary>
        string EndXmlCreateAccount(global::System.IAsyncResult result);
        
        /// <summary>
        /// Extends XmlCreateAccount by appending lingua and codapp after inviaEmailValidazione,
        /// while every earlier parameter keeps its position.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlCreateAccount_v2", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlCreateAccount_v2Response")]
        global::System.IAsyncResult BeginXmlCreateAccount_v2(string wsPassword, string userNameSw, string passwordSw, global::System.Nullable<global::System.Guid> idAccount, string userName, string password, string email, string email2, global::System.Nullable<global::System.DateTime> dataAttivazione, global::System.Nullable<global::System.DateTime> dataInizioValidita, global::System.Nullable<global::System.DateTime> dataFineValidita, global::System.Nullable<bool> abilitato, global::System.Nullable<global::System.Guid> idPadre, global::System.Nullable<global::System.Guid> idGruppoAccount, global::System.Nullable<bool> inviaEmailValidazione, string lingua, string codapp, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlCreateAccount_v2(global::System.IAsyncResult result);
        
        /// <summary>
        /// Extends XmlCreateAccount_v2 by appending nome, cognome, azienda, telefono and
        /// codiceGiubbotto, giving 22 data parameters before the callback and state.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlCreateAccount_v3", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlCreateAccount_v3Response")]
        global::System.IAsyncResult BeginXmlCreateAccount_v3(string wsPassword, string userNameSw, string passwordSw, global::System.Nullable<global::System.Guid> idAccount, string userName, string password, string email, string email2, global::System.Nullable<global::System.DateTime> dataAttivazione, global::System.Nullable<global::System.DateTime> dataInizioValidita, global::System.Nullable<global::System.DateTime> dataFineValidita, global::System.Nullable<bool> abilitato, global::System.Nullable<global::System.Guid> idPadre, global::System.Nullable<global::System.Guid> idGruppoAccount, global::System.Nullable<bool> inviaEmailValidazione, string lingua, string codapp, string nome, string cognome, string azienda, string telefono, string codiceGiubbotto, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlCreateAccount_v3(global::System.IAsyncResult result);
        
        /// <summary>
        /// Identifies the account by the nullable idAccount plus userName and password, all placed
        /// after the software credential pair.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlValidationByEmail", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlValidationByEmailResponse")]
        global::System.IAsyncResult BeginXmlValidationByEmail(string wsPassword, string userNameSw, string passwordSw, global::System.Nullable<global::System.Guid> idAccount, string userName, string password, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlValidationByEmail(global::System.IAsyncResult result);
        
        /// <summary>
        /// Reads by the nullable idConfigurazioneRete. Here the account pair precedes the software
        /// pair, the reverse of the account-creation operations, so check the order at each call
        /// site.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlGetConfigurazioneRete", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlGetConfigurazioneReteResponse")]
        global::System.IAsyncResult BeginXmlGetConfigurazioneRete(string wsPassword, global::System.Nullable<global::System.Guid> idConfigurazioneRete, string userName, string password, string userNameSw, string passwordSw, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlGetConfigurazioneRete(global::System.IAsyncResult result);
        
        /// <summary>
        /// Uploads fileConfigurazione as a plain string with its metadata: networkName, three
        /// nullable DateTimes and a nullable int tipoPermesso, followed by both credential pairs.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlSetConfigurazioneRete", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlSetConfigurazioneReteResponse")]
        global::System.IAsyncResult BeginXmlSetConfigurazioneRete(string wsPassword, global::System.Nullable<global::System.Guid> idConfigurazioneRete, string fileConfigurazione, string networkName, global::System.Nullable<global::System.DateTime> dataOperazione, global::System.Nullable<global::System.DateTime> dataInizioValidita, global::System.Nullable<global::System.DateTime> dataFineValidita, global::System.Nullable<int> tipoPermesso, string userName, string password, string userNameSw, string passwordSw, global::System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// Any failure surfaces here as an exception; a completed call yields the service's string
        /// reply.
        /// </summary>
        string EndXmlSetConfigurazioneRete(global::System.IAsyncResult result);
        
        /// <summary>
        /// Takes the same arguments as XmlGetConfigurazioneRete. The two differ only in operation
        /// name, so the content of the reply string is decided by the service, not by this
        /// contract.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlGetConfigurazioneReteCompression", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlGetConfigurazioneReteCompressionResponse")]
        global::System.IAsyncResult BeginXmlGetConfigurazioneReteCompression(string wsPassword, global::System.Nullable<global::System.Guid> idConfigurazioneRete, string userName, string password, string userNameSw, string passwordSw, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlGetConfigurazioneReteCompression(global::System.IAsyncResult result);
        
        /// <summary>
        /// Mirrors XmlSetConfigurazioneRete but takes fileConfigurazioneCompressed. The contract
        /// only carries the string, so the caller must prepare its content before calling.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlSetConfigurazioneReteCompression", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlSetConfigurazioneReteCompressionResponse")]
        global::System.IAsyncResult BeginXmlSetConfigurazioneReteCompression(string wsPassword, global::System.Nullable<global::System.Guid> idConfigurazioneRete, string fileConfigurazioneCompressed, string networkName, global::System.Nullable<global::System.DateTime> dataOperazione, global::System.Nullable<global::System.DateTime> dataInizioValidita, global::System.Nullable<global::System.DateTime> dataFineValidita, global::System.Nullable<int> tipoPermesso, string userName, string password, string userNameSw, string passwordSw, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlSetConfigurazioneReteCompression(global::System.IAsyncResult result);
        
        /// <summary>
        /// Differs from XmlSetConfigurazioneReteCompression by dropping dataOperazione and adding a
        /// nullable idParent after tipoPermesso. Positional calls written for the first version
        /// therefore do not line up with this one.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlSetConfigurazioneReteCompression_v2", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlSetConfigurazioneReteCompression_v2Response")]
        global::System.IAsyncResult BeginXmlSetConfigurazioneReteCompression_v2(string wsPassword, global::System.Nullable<global::System.Guid> idConfigurazioneRete, string fileConfigurazioneCompressed, string networkName, global::System.Nullable<global::System.DateTime> dataInizioValidita, global::System.Nullable<global::System.DateTime> dataFineValidita, global::System.Nullable<int> tipoPermesso, global::System.Nullable<global::System.Guid> idParent, string userName, string password, string userNameSw, string passwordSw, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlSetConfigurazioneReteCompression_v2(global::System.IAsyncResult result);
        
        /// <summary>
        /// Has the same shape as XmlLaunchSqlCommand, with sqlCommandCompressed in place of
        /// sqlCommand; the string is sent exactly as the caller gives it.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlLaunchSqlCommandCompression", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlLaunchSqlCommandCompressionResponse")]
        global::System.IAsyncResult BeginXmlLaunchSqlCommandCompression(string wsPassword, string sqlCommandCompressed, string userName, string password, string userNameSw, string passwordSw, string deviceCode, string deviceType, string swName, string swVersion, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlLaunchSqlCommandCompression(global::System.IAsyncResult result);
        
        /// <summary>
        /// beaconList and IDUtente are plain strings and operationType is a short, placed after the
        /// software credentials; there are no account credentials.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/SubscriptionManage", ReplyAction="http://tempuri.org/IAxGenericWebService/SubscriptionManageResponse")]
        global::System.IAsyncResult BeginSubscriptionManage(string wsPassword, string beaconList, string IDUtente, string userNameSw, string passwordSw, short operationType, global::System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// The int result and any service fault are both obtained only through this call.
        /// </summary>
        int EndSubscriptionManage(global::System.IAsyncResult result);
        
        /// <summary>
        /// Takes the software credentials, then the account credentials, then lingua; the reply is
        /// a string.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/ReSendValidationEmail", ReplyAction="http://tempuri.org/IAxGenericWebService/ReSendValidationEmailResponse")]
        global::System.IAsyncResult BeginReSendValidationEmail(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string lingua, global::System.AsyncCallback callback, object asyncState);
        
        string EndReSendValidationEmail(global::System.IAsyncResult result);
        
        /// <summary>
        /// The software credentials come last here, after the ticket fields. purchaseDate is a
        /// non-nullable DateTime, so a value must always be supplied.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/TicketRegister", ReplyAction="http://tempuri.org/IAxGenericWebService/TicketRegisterResponse")]
        global::System.IAsyncResult BeginTicketRegister(string wsPassword, string IDUtente, string userName, string password, string phoneNumber, string ticketTitle, string ticketDescription, string assistanceLine, string lampName, string lampCode, global::System.DateTime purchaseDate, string userNameSw, string passwordSw, global::System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// Returns an int; a service fault is raised here as an exception instead.
        /// </summary>
        int EndTicketRegister(global::System.IAsyncResult result);
        
        /// <summary>
        /// IDNews is passed as a string rather than a Guid, together with lingua and both
        /// credential pairs.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/GetNewsDetail", ReplyAction="http://tempuri.org/IAxGenericWebService/GetNewsDetailResponse")]
        global::System.IAsyncResult BeginGetNewsDetail(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNews, string lingua, global::System.AsyncCallback callback, object asyncState);
        
        string EndGetNewsDetail(global::System.IAsyncResult result);
        
        /// <summary>
        /// Like Ping, this operation takes only wsPassword besides the callback and state. It
        /// returns a string that the caller must parse itself.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlGetDatatimeServer", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlGetDatatimeServerResponse")]
        global::System.IAsyncResult BeginXmlGetDatatimeServer(string wsPassword, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlGetDatatimeServer(global::System.IAsyncResult result);
        
        /// <summary>
        /// Unlike most account operations, takes userName without a password, followed by lingua
        /// after the software credentials.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/PasswordRecovery", ReplyAction="http://tempuri.org/IAxGenericWebService/PasswordRecoveryResponse")]
        global::System.IAsyncResult BeginPasswordRecovery(string wsPassword, string userNameSw, string passwordSw, string userName, string lingua, global::System.AsyncCallback callback, object asyncState);
        
        string EndPasswordRecovery(global::System.IAsyncResult result);
        
        /// <summary>
        /// Its End method is the only one in the contract that returns a byte array, so the reply
        /// arrives as raw bytes rather than a string.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/GetImage", ReplyAction="http://tempuri.org/IAxGenericWebService/GetImageResponse")]
        global::System.IAsyncResult BeginGetImage(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string fileName, global::System.AsyncCallback callback, object asyncState);
        
        byte[] EndGetImage(global::System.IAsyncResult result);
        
        /// <summary>
        /// tipoFile is an int and the file body travels as CompressedString. IDNetwork is a string
        /// here, while several other operations take network ids as nullable Guids.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/UploadToLocalFile", ReplyAction="http://tempuri.org/IAxGenericWebService/UploadToLocalFileResponse")]
        global::System.IAsyncResult BeginUploadToLocalFile(string wsPassword, string userNameSw, string passwordSw, int tipoFile, string CompressedString, string fileName, string IDNetwork, global::System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// The result is a bool. False is an ordinary reply, while transport or service errors
        /// surface as exceptions from this call.
        /// </summary>
        bool EndUploadToLocalFile(global::System.IAsyncResult result);
        
        /// <summary>
        /// Takes only the software credentials plus IDNetwork as a string, with no account
        /// credentials.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/GetMapFromCloud", ReplyAction="http://tempuri.org/IAxGenericWebService/GetMapFromCloudResponse")]
        global::System.IAsyncResult BeginGetMapFromCloud(string wsPassword, string userNameSw, string passwordSw, string IDNetwork, global::System.AsyncCallback callback, object asyncState);
        
        string EndGetMapFromCloud(global::System.IAsyncResult result);
        
        /// <summary>
        /// type is a non-nullable int after both credential pairs, so a value must always be
        /// passed.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlGetCatalogue", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlGetCatalogueResponse")]
        global::System.IAsyncResult BeginXmlGetCatalogue(string wsPassword, string userName, string password, string userNameSw, string passwordSw, int type, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlGetCatalogue(global::System.IAsyncResult result);
        
        /// <summary>
        /// lstOfPositions is an ObservableCollection of strings, which is serialized as a sequence
        /// of strings. dateLastModify is a non-nullable DateTime, so it must always be set.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/CreateUpdateCPOI", ReplyAction="http://tempuri.org/IAxGenericWebService/CreateUpdateCPOIResponse")]
        global::System.IAsyncResult BeginCreateUpdateCPOI(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNetwork, global::System.Collections.ObjectModel.ObservableCollection<string> lstOfPositions, global::System.DateTime dateLastModify, global::System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// Returns an int result, or throws here if the call failed.
        /// </summary>
        int EndCreateUpdateCPOI(global::System.IAsyncResult result);
        
        /// <summary>
        /// Reads by the nullable idMultinetwork, with the account pair before the software pair, as
        /// in XmlGetConfigurazioneReteCompression.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlGetMultinetworkCompression", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlGetMultinetworkCompressionResponse")]
        global::System.IAsyncResult BeginXmlGetMultinetworkCompression(string wsPassword, global::System.Nullable<global::System.Guid> idMultinetwork, string userName, string password, string userNameSw, string passwordSw, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlGetMultinetworkCompression(global::System.IAsyncResult result);
        
        /// <summary>
        /// Parallels XmlSetConfigurazioneReteCompression_v2, with multinetworkName in place of
        /// networkName: it has no dataOperazione and takes a nullable idParent after tipoPermesso.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlSetMultinetworkCompression", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlSetMultinetworkCompressionResponse")]
        global::System.IAsyncResult BeginXmlSetMultinetworkCompression(string wsPassword, global::System.Nullable<global::System.Guid> idMultinetwork, string fileConfigurazioneCompressed, string multinetworkName, global::System.Nullable<global::System.DateTime> dataInizioValidita, global::System.Nullable<global::System.DateTime> dataFineValidita, global::System.Nullable<int> tipoPermesso, global::System.Nullable<global::System.Guid> idParent, string userName, string password, string userNameSw, string passwordSw, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlSetMultinetworkCompression(global::System.IAsyncResult result);
        
        /// <summary>
        /// Keyed by the nullable idAccount instead of a network or multinetwork id; the credential
        /// order is otherwise the same as the preceding getters.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlGetMultinetworkByAccountCompression", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlGetMultinetworkByAccountCompressionResponse")]
        global::System.IAsyncResult BeginXmlGetMultinetworkByAccountCompression(string wsPassword, global::System.Nullable<global::System.Guid> idAccount, string userName, string password, string userNameSw, string passwordSw, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlGetMultinetworkByAccountCompression(global::System.IAsyncResult result);
        
        /// <summary>
        /// Keyed by the nullable idNetwork, with the same credential order as the other compressed
        /// getters.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlGetSchedulerCompression", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlGetSchedulerCompressionResponse")]
        global::System.IAsyncResult BeginXmlGetSchedulerCompression(string wsPassword, global::System.Nullable<global::System.Guid> idNetwork, string userName, string password, string userNameSw, string passwordSw, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlGetSchedulerCompression(global::System.IAsyncResult result);
        
        /// <summary>
        /// Unlike the configuration setters, this operation carries no validity dates, tipoPermesso
        /// or idParent: only the compressed payload, networkName and both credential pairs.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/XmlSetSchedulerCompression", ReplyAction="http://tempuri.org/IAxGenericWebService/XmlSetSchedulerCompressionResponse")]
        global::System.IAsyncResult BeginXmlSetSchedulerCompression(string wsPassword, global::System.Nullable<global::System.Guid> idNetwork, string fileConfigurazioneCompressed, string networkName, string userName, string password, string userNameSw, string passwordSw, global::System.AsyncCallback callback, object asyncState);
        
        string EndXmlSetSchedulerCompression(global::System.IAsyncResult result);
        
        /// <summary>
        /// collaudoCompressed comes last, after both credential pairs, and the reply is an int.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/InsertDatiCollaudo", ReplyAction="http://tempuri.org/IAxGenericWebService/InsertDatiCollaudoResponse")]
        global::System.IAsyncResult BeginInsertDatiCollaudo(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string collaudoCompressed, global::System.AsyncCallback callback, object asyncState);
        
        int EndInsertDatiCollaudo(global::System.IAsyncResult result);
        
        /// <summary>
        /// idAccount is a non-nullable Guid in this operation and in
        /// DeleteRelazioneAccountGiubbotto and GetStoricoAnomalie, so a value must always be
        /// passed; codGiubbotto is a string.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/CreateRelazioneAccountGiubbotto", ReplyAction="http://tempuri.org/IAxGenericWebService/CreateRelazioneAccountGiubbottoResponse")]
        global::System.IAsyncResult BeginCreateRelazioneAccountGiubbotto(string wsPassword, string userNameSw, string passwordSw, global::System.Guid idAccount, string codGiubbotto, global::System.AsyncCallback callback, object asyncState);
        
        string EndCreateRelazioneAccountGiubbotto(global::System.IAsyncResult result);
        
        /// <summary>
        /// Takes exactly the same arguments as CreateRelazioneAccountGiubbotto. Only the operation
        /// name and its Action tell the service which one to perform.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/DeleteRelazioneAccountGiubbotto", ReplyAction="http://tempuri.org/IAxGenericWebService/DeleteRelazioneAccountGiubbottoResponse")]
        global::System.IAsyncResult BeginDeleteRelazioneAccountGiubbotto(string wsPassword, string userNameSw, string passwordSw, global::System.Guid idAccount, string codGiubbotto, global::System.AsyncCallback callback, object asyncState);
        
        string EndDeleteRelazioneAccountGiubbotto(global::System.IAsyncResult result);
        
        /// <summary>
        /// Takes only the software credentials and codGiubbotto, with no account identity.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/CheckCodGiubbotto", ReplyAction="http://tempuri.org/IAxGenericWebService/CheckCodGiubbottoResponse")]
        global::System.IAsyncResult BeginCheckCodGiubbotto(string wsPassword, string userNameSw, string passwordSw, string codGiubbotto, global::System.AsyncCallback callback, object asyncState);
        
        string EndCheckCodGiubbotto(global::System.IAsyncResult result);
        
        /// <summary>
        /// Identifies the account by userName and password rather than by idAccount.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/GetInfoAccountGiubbotto", ReplyAction="http://tempuri.org/IAxGenericWebService/GetInfoAccountGiubbottoResponse")]
        global::System.IAsyncResult BeginGetInfoAccountGiubbotto(string wsPassword, string userNameSw, string passwordSw, string userName, string password, global::System.AsyncCallback callback, object asyncState);
        
        string EndGetInfoAccountGiubbotto(global::System.IAsyncResult result);
        
        /// <summary>
        /// Has the same argument list as CreateRelazioneAccountGiubbotto: a non-nullable Guid
        /// idAccount and codGiubbotto after the software credentials.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/GetStoricoAnomalie", ReplyAction="http://tempuri.org/IAxGenericWebService/GetStoricoAnomalieResponse")]
        global::System.IAsyncResult BeginGetStoricoAnomalie(string wsPassword, string userNameSw, string passwordSw, global::System.Guid idAccount, string codGiubbotto, global::System.AsyncCallback callback, object asyncState);
        
        string EndGetStoricoAnomalie(global::System.IAsyncResult result);
        
        /// <summary>
        /// Sends strFileName and text as two separate strings after both credential pairs; the
        /// matching End method returns a bool.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/LoadAlexaConfigurationFileOnServer", ReplyAction="http://tempuri.org/IAxGenericWebService/LoadAlexaConfigurationFileOnServerResponse")]
        global::System.IAsyncResult BeginLoadAlexaConfigurationFileOnServer(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName, string text, global::System.AsyncCallback callback, object asyncState);
        
        bool EndLoadAlexaConfigurationFileOnServer(global::System.IAsyncResult result);
        
        /// <summary>
        /// Takes the same arguments as the previous operation but without text, and also completes
        /// with a bool.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IAxGenericWebService/DeleteAlexaConfigurationFileOnServer", ReplyAction="http://tempuri.org/IAxGenericWebService/DeleteAlexaConfigurationFileOnServerResponse")]
        global::System.IAsyncResult BeginDeleteAlexaConfigurationFileOnServer(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName, global::System.AsyncCallback callback, object asyncState);
        
        /// <summary>
        /// Like every End method here, call it once per IAsyncResult from its own Begin method.
        /// Passing a result from another operation's Begin does not match this operation's call.
        /// </summary>
        bool EndDeleteAlexaConfigurationFileOnServer(global::System.IAsyncResult result);
    }
}
