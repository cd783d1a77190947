// Stands in for the cloud web service: the server side of the app's contract (Draderex/src/wsGeneric/IAxGenericWebService.cs), only the operations WsCentral calls.
using System;
using System.ServiceModel;

namespace CloudService
{
    /// <summary>
    /// The app's generated contract declares every operation in the Begin/End pattern, which
    /// SoapCore cannot serve, so the operations WsCentral calls are declared here as plain
    /// methods with the same Action strings, names and parameter names (in the same order): the
    /// messages on the wire are the same (namespace http://tempuri.org/, request element = the
    /// operation name, reply element = OpResponse holding OpResult).
    /// </summary>
    [ServiceContract(Namespace = "http://tempuri.org/", Name = "IAxGenericWebService")]
    public interface IAxGenericWebService
    {
        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/Ping", ReplyAction = "http://tempuri.org/IAxGenericWebService/PingResponse")]
        string Ping();

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/IsAccountEnabled_v2", ReplyAction = "http://tempuri.org/IAxGenericWebService/IsAccountEnabled_v2Response")]
        int IsAccountEnabled_v2(string wsPassword, string userName, string password);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/XmlCreateAccount_v2", ReplyAction = "http://tempuri.org/IAxGenericWebService/XmlCreateAccount_v2Response")]
        string XmlCreateAccount_v2(string wsPassword, string userNameSw, string passwordSw, Guid? idAccount, string userName, string password, string email, string email2, DateTime? dataAttivazione, DateTime? dataInizioValidita, DateTime? dataFineValidita, bool? abilitato, Guid? idPadre, Guid? idGruppoAccount, bool? inviaEmailValidazione, string lingua, string codapp);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/ReSendValidationEmail", ReplyAction = "http://tempuri.org/IAxGenericWebService/ReSendValidationEmailResponse")]
        string ReSendValidationEmail(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string lingua);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/PasswordRecovery", ReplyAction = "http://tempuri.org/IAxGenericWebService/PasswordRecoveryResponse")]
        string PasswordRecovery(string wsPassword, string userNameSw, string passwordSw, string userName, string lingua);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/XmlLaunchSqlCommandCompression", ReplyAction = "http://tempuri.org/IAxGenericWebService/XmlLaunchSqlCommandCompressionResponse")]
        string XmlLaunchSqlCommandCompression(string wsPassword, string sqlCommandCompressed, string userName, string password, string userNameSw, string passwordSw, string deviceCode, string deviceType, string swName, string swVersion);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/XmlGetDatatimeServer", ReplyAction = "http://tempuri.org/IAxGenericWebService/XmlGetDatatimeServerResponse")]
        string XmlGetDatatimeServer(string wsPassword);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/XmlGetConfigurazioneReteCompression", ReplyAction = "http://tempuri.org/IAxGenericWebService/XmlGetConfigurazioneReteCompressionResponse")]
        string XmlGetConfigurazioneReteCompression(string wsPassword, Guid? idConfigurazioneRete, string userName, string password, string userNameSw, string passwordSw);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/XmlSetConfigurazioneReteCompression_v2", ReplyAction = "http://tempuri.org/IAxGenericWebService/XmlSetConfigurazioneReteCompression_v2Response")]
        string XmlSetConfigurazioneReteCompression_v2(string wsPassword, Guid? idConfigurazioneRete, string fileConfigurazioneCompressed, string networkName, DateTime? dataInizioValidita, DateTime? dataFineValidita, int? tipoPermesso, Guid? idParent, string userName, string password, string userNameSw, string passwordSw);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/SubscriptionManage", ReplyAction = "http://tempuri.org/IAxGenericWebService/SubscriptionManageResponse")]
        int SubscriptionManage(string wsPassword, string beaconList, string IDUtente, string userNameSw, string passwordSw, short operationType);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/TicketRegister", ReplyAction = "http://tempuri.org/IAxGenericWebService/TicketRegisterResponse")]
        int TicketRegister(string wsPassword, string IDUtente, string userName, string password, string phoneNumber, string ticketTitle, string ticketDescription, string assistanceLine, string lampName, string lampCode, DateTime purchaseDate, string userNameSw, string passwordSw);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/GetNewsDetail", ReplyAction = "http://tempuri.org/IAxGenericWebService/GetNewsDetailResponse")]
        string GetNewsDetail(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNews, string lingua);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/GetImage", ReplyAction = "http://tempuri.org/IAxGenericWebService/GetImageResponse")]
        byte[] GetImage(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string fileName);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/UploadToLocalFile", ReplyAction = "http://tempuri.org/IAxGenericWebService/UploadToLocalFileResponse")]
        bool UploadToLocalFile(string wsPassword, string userNameSw, string passwordSw, int tipoFile, string CompressedString, string fileName, string IDNetwork);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/GetMapFromCloud", ReplyAction = "http://tempuri.org/IAxGenericWebService/GetMapFromCloudResponse")]
        string GetMapFromCloud(string wsPassword, string userNameSw, string passwordSw, string IDNetwork);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/CreateUpdateCPOI", ReplyAction = "http://tempuri.org/IAxGenericWebService/CreateUpdateCPOIResponse")]
        int CreateUpdateCPOI(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNetwork, string[] lstOfPositions, DateTime dateLastModify);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/LoadAlexaConfigurationFileOnServer", ReplyAction = "http://tempuri.org/IAxGenericWebService/LoadAlexaConfigurationFileOnServerResponse")]
        bool LoadAlexaConfigurationFileOnServer(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName, string text);

        [OperationContract(Action = "http://tempuri.org/IAxGenericWebService/DeleteAlexaConfigurationFileOnServer", ReplyAction = "http://tempuri.org/IAxGenericWebService/DeleteAlexaConfigurationFileOnServerResponse")]
        bool DeleteAlexaConfigurationFileOnServer(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName);
    }
}
