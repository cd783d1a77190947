namespace Draderex.wsGeneric {
    
    
    public partial class AxGenericWebServiceClient : System.ServiceModel.ClientBase<IAxGenericWebService>, IAxGenericWebService {
        
        private partial class AxGenericWebServiceClientChannel : System.ServiceModel.ClientBase<IAxGenericWebService>.ChannelBase<IAxGenericWebService>, IAxGenericWebService {
            /// <summary>
            /// Private channel that carries out the service contract. Each Begin method packs its
            /// arguments into an object array and hands it, with the operation name, to the base
            /// ChannelBase BeginInvoke. Each End method collects the reply through EndInvoke. The
            /// client passed in ties this channel to that client's endpoint. Every Begin call must
            /// be paired with the matching End call, using the IAsyncResult it returned.
            /// </summary>
            public AxGenericWebServiceClientChannel(System.ServiceModel.ClientBase<IAxGenericWebService> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginPing(System.AsyncCallback callback, object asyncState) {
                // Ping has no parameters, so the array is empty. In every Begin method the array
                // length equals the number of data parameters; callback and asyncState never go
                // into it.
                object[] _args = new object[0];
                // The string must match the contract's operation name exactly. The compiler does
                // not check it, so a misspelling only shows up when the call runs.
                return base.BeginInvoke("Ping", _args, callback, asyncState);
            }
            
            public string EndPing(System.IAsyncResult result) {
                // EndInvoke writes out and ref parameters into this array. No operation here
                // declares any, so a zero-length array is enough in every End method.
                object[] _args = new object[0];
                // Casting a null reply to string yields null rather than throwing, so callers of
                // the string-returning End methods can receive null.
                return ((string)(base.EndInvoke("Ping", _args, result)));
            }
            
            public System.IAsyncResult BeginXmlLaunchSqlCommand(string wsPassword, string sqlCommand, string userName, string password, string userNameSw, string passwordSw, string deviceCode, string deviceType, string swName, string swVersion, System.AsyncCallback callback, object asyncState) {
                // Ten slots for the ten data parameters, for example XmlLaunchSqlCommand: 12
                // method parameters minus callback and asyncState gives 10.
                object[] _args = new object[10];
                // Slots are matched to the operation's parameters by position. Swapping two string
                // slots still compiles, but each value is then sent as the other parameter.
                _args[0] = wsPassword;
                _args[1] = sqlCommand;
                _args[2] = userName;
                _args[3] = password;
                _args[4] = userNameSw;
                _args[5] = passwordSw;
                _args[6] = deviceCode;
                _args[7] = deviceType;
                _args[8] = swName;
                _args[9] = swVersion;
                return base.BeginInvoke("XmlLaunchSqlCommand", _args, callback, asyncState);
            }
            
            public string EndXmlLaunchSqlCommand(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlLaunchSqlCommand", _args, result)));
            }
            
            public System.IAsyncResult BeginIsAccountEnabled(string wsPassword, string userName, string password, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = wsPassword;
                _args[1] = userName;
                _args[2] = password;
                return base.BeginInvoke("IsAccountEnabled", _args, callback, asyncState);
            }
            
            /// <summary>
            /// Same three-slot layout as the other IsAccountEnabled variants; the reply is an int
            /// status.
            /// </summary>
            public int EndIsAccountEnabled(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The (int) cast unboxes. A null reply would make it throw NullReferenceException,
                // and a boxed value of another type would throw InvalidCastException.
                return ((int)(base.EndInvoke("IsAccountEnabled", _args, result)));
            }
            
            /// <summary>
            /// Takes exactly the same three arguments as IsAccountEnabled. Only the operation name
            /// decides which server operation runs, so exchanging the two needs no change to the
            /// array.
            /// </summary>
            public System.IAsyncResult BeginIsAccountEnabled_v2(string wsPassword, string userName, string password, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = wsPassword;
                _args[1] = userName;
                _args[2] = password;
                return base.BeginInvoke("IsAccountEnabled_v2", _args, callback, asyncState);
            }
            
            public int EndIsAccountEnabled_v2(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((int)(base.EndInvoke("IsAccountEnabled_v2", _args, result)));
            }
            
            /// <summary>
            /// Unlike the IsAccountEnabled pair, slots 1 and 2 hold the userNameSw and passwordSw
            /// pair, not userName and password.
            /// </summary>
            public System.IAsyncResult BeginIsClientEnabled(string wsPassword, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                return base.BeginInvoke("IsClientEnabled", _args, callback, asyncState);
            }
            
            public int EndIsClientEnabled(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((int)(base.EndInvoke("IsClientEnabled", _args, result)));
            }
            
            /// <summary>
            /// Fifteen data parameters, so fifteen slots: the Sw credentials first, then the
            /// account data, then the flags.
            /// </summary>
            public System.IAsyncResult BeginXmlCreateAccount(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, string email, string email2, System.Nullable<System.DateTime> dataAttivazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<bool> abilitato, System.Nullable<System.Guid> idPadre, System.Nullable<System.Guid> idGruppoAccount, System.Nullable<bool> inviaEmailValidazione, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[15];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                // Boxing a Nullable<Guid> with no value stores a null reference. With a value, it
                // stores a boxed Guid. Either way the slot never holds a boxed Nullable.
                _args[3] = idAccount;
                _args[4] = userName;
                _args[5] = password;
                _args[6] = email;
                _args[7] = email2;
                _args[8] = dataAttivazione;
                _args[9] = dataInizioValidita;
                _args[10] = dataFineValidita;
                // abilitato is a Nullable<bool> and boxes the same way: a null reference when it
                // has no value, otherwise a boxed bool.
                _args[11] = abilitato;
                _args[12] = idPadre;
                _args[13] = idGruppoAccount;
                _args[14] = inviaEmailValidazione;
                return base.BeginInvoke("XmlCreateAccount", _args, callback, asyncState);
            }
            
            public string EndXmlCreateAccount(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlCreateAccount", _args, result)));
            }
            
            public System.IAsyncResult BeginXmlCreateAccount_v2(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, string email, string email2, System.Nullable<System.DateTime> dataAttivazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<bool> abilitato, System.Nullable<System.Guid> idPadre, System.Nullable<System.Guid> idGruppoAccount, System.Nullable<bool> inviaEmailValidazione, string lingua, string codapp, System.AsyncCallback callback, object asyncState) {
                // Slots 0 to 14 are laid out exactly as in XmlCreateAccount; lingua and codapp are
                // appended at 15 and 16, for 17 in total.
                object[] _args = new object[17];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = idAccount;
                _args[4] = userName;
                _args[5] = password;
                _args[6] = email;
                _args[7] = email2;
                _args[8] = dataAttivazione;
                _args[9] = dataInizioValidita;
                _args[10] = dataFineValidita;
                _args[11] = abilitato;
                _args[12] = idPadre;
                _args[13] = idGruppoAccount;
                _args[14] = inviaEmailValidazione;
                _args[15] = lingua;
                _args[16] = codapp;
                return base.BeginInvoke("XmlCreateAccount_v2", _args, callback, asyncState);
            }
            
            public string EndXmlCreateAccount_v2(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlCreateAccount_v2", _args, result)));
            }
            
            public System.IAsyncResult BeginXmlCreateAccount_v3(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, string email, string email2, System.Nullable<System.DateTime> dataAttivazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<bool> abilitato, System.Nullable<System.Guid> idPadre, System.Nullable<System.Guid> idGruppoAccount, System.Nullable<bool> inviaEmailValidazione, string lingua, string codapp, string nome, string cognome, string azienda, string telefono, string codiceGiubbotto, System.AsyncCallback callback, object asyncState) {
                // Keeps the 17-slot layout of XmlCreateAccount_v2 and appends nome, cognome,
                // azienda, telefono and codiceGiubbotto at 17 to 21, for 22 in total.
                object[] _args = new object[22];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = idAccount;
                _args[4] = userName;
                _args[5] = password;
                _args[6] = email;
                _args[7] = email2;
                _args[8] = dataAttivazione;
                _args[9] = dataInizioValidita;
                _args[10] = dataFineValidita;
                _args[11] = abilitato;
                _args[12] = idPadre;
                _args[13] = idGruppoAccount;
                _args[14] = inviaEmailValidazione;
                _args[15] = lingua;
                _args[16] = codapp;
                _args[17] = nome;
                _args[18] = cognome;
                _args[19] = azienda;
                _args[20] = telefono;
                _args[21] = codiceGiubbotto;
                return base.BeginInvoke("XmlCreateAccount_v3", _args, callback, asyncState);
            }
            
            public string EndXmlCreateAccount_v3(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlCreateAccount_v3", _args, result)));
            }
            
            /// <summary>
            /// Sw credentials go in slots 1 and 2, ahead of the account's own userName and password
            /// in 4 and 5.
            /// </summary>
            public System.IAsyncResult BeginXmlValidationByEmail(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[6];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = idAccount;
                _args[4] = userName;
                _args[5] = password;
                return base.BeginInvoke("XmlValidationByEmail", _args, callback, asyncState);
            }
            
            public string EndXmlValidationByEmail(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlValidationByEmail", _args, result)));
            }
            
            /// <summary>
            /// Here the account credentials (slots 2 and 3) come before the Sw credentials (4 and
            /// 5), the reverse of XmlValidationByEmail. Check the order whenever a Begin method is
            /// copied from another.
            /// </summary>
            public System.IAsyncResult BeginXmlGetConfigurazioneRete(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[6];
                _args[0] = wsPassword;
                _args[1] = idConfigurazioneRete;
                _args[2] = userName;
                _args[3] = password;
                _args[4] = userNameSw;
                _args[5] = passwordSw;
                return base.BeginInvoke("XmlGetConfigurazioneRete", _args, callback, asyncState);
            }
            
            public string EndXmlGetConfigurazioneRete(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlGetConfigurazioneRete", _args, result)));
            }
            
            public System.IAsyncResult BeginXmlSetConfigurazioneRete(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string fileConfigurazione, string networkName, System.Nullable<System.DateTime> dataOperazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
                // Twelve slots. dataOperazione sits at index 4, ahead of the two validity dates at
                // 5 and 6.
                object[] _args = new object[12];
                _args[0] = wsPassword;
                _args[1] = idConfigurazioneRete;
                _args[2] = fileConfigurazione;
                _args[3] = networkName;
                _args[4] = dataOperazione;
                _args[5] = dataInizioValidita;
                _args[6] = dataFineValidita;
                // tipoPermesso is a Nullable<int>; with no value it is stored as a null reference.
                _args[7] = tipoPermesso;
                _args[8] = userName;
                _args[9] = password;
                _args[10] = userNameSw;
                _args[11] = passwordSw;
                return base.BeginInvoke("XmlSetConfigurazioneRete", _args, callback, asyncState);
            }
            
            public string EndXmlSetConfigurazioneRete(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlSetConfigurazioneRete", _args, result)));
            }
            
            /// <summary>
            /// Same six-slot layout as XmlGetConfigurazioneRete; only the operation name differs.
            /// </summary>
            public System.IAsyncResult BeginXmlGetConfigurazioneReteCompression(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[6];
                _args[0] = wsPassword;
                _args[1] = idConfigurazioneRete;
                _args[2] = userName;
                _args[3] = password;
                _args[4] = userNameSw;
                _args[5] = passwordSw;
                return base.BeginInvoke("XmlGetConfigurazioneReteCompression", _args, callback, asyncState);
            }
            
            public string EndXmlGetConfigurazioneReteCompression(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlGetConfigurazioneReteCompression", _args, result)));
            }
            
            public System.IAsyncResult BeginXmlSetConfigurazioneReteCompression(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string fileConfigurazioneCompressed, string networkName, System.Nullable<System.DateTime> dataOperazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
                // Same layout as XmlSetConfigurazioneRete, with the compressed text in slot 2. The
                // string is passed on exactly as given, and this channel does no compression
                // itself.
                object[] _args = new object[12];
                _args[0] = wsPassword;
                _args[1] = idConfigurazioneRete;
                _args[2] = fileConfigurazioneCompressed;
                _args[3] = networkName;
                _args[4] = dataOperazione;
                _args[5] = dataInizioValidita;
                _args[6] = dataFineValidita;
                _args[7] = tipoPermesso;
                _args[8] = userName;
                _args[9] = password;
                _args[10] = userNameSw;
                _args[11] = passwordSw;
                return base.BeginInvoke("XmlSetConfigurazioneReteCompression", _args, callback, asyncState);
            }
            
            public string EndXmlSetConfigurazioneReteCompression(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlSetConfigurazioneReteCompression", _args, result)));
            }
            
            public System.IAsyncResult BeginXmlSetConfigurazioneReteCompression_v2(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string fileConfigurazioneCompressed, string networkName, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, System.Nullable<System.Guid> idParent, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
                // Still twelve slots like XmlSetConfigurazioneReteCompression, but with a
                // different layout. dataOperazione is dropped, the validity dates move to 4 and 5,
                // tipoPermesso moves to 6, and idParent takes 7. Moving a call between the two
                // means remapping the indexes, not just renaming the operation.
                object[] _args = new object[12];
                _args[0] = wsPassword;
                _args[1] = idConfigurazioneRete;
                _args[2] = fileConfigurazioneCompressed;
                _args[3] = networkName;
                _args[4] = dataInizioValidita;
                _args[5] = dataFineValidita;
                _args[6] = tipoPermesso;
                // idParent is a Nullable<Guid>; with no value it is stored as a null reference.
                _args[7] = idParent;
                _args[8] = userName;
                _args[9] = password;
                _args[10] = userNameSw;
                _args[11] = passwordSw;
                return base.BeginInvoke("XmlSetConfigurazioneReteCompression_v2", _args, callback, asyncState);
            }
            
            public string EndXmlSetConfigurazioneReteCompression_v2(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlSetConfigurazioneReteCompression_v2", _args, result)));
            }
            
            public System.IAsyncResult BeginXmlLaunchSqlCommandCompression(string wsPassword, string sqlCommandCompressed, string userName, string password, string userNameSw, string passwordSw, string deviceCode, string deviceType, string swName, string swVersion, System.AsyncCallback callback, object asyncState) {
                // Same ten-slot layout as XmlLaunchSqlCommand, with the already compressed command
                // in slot 1.
                object[] _args = new object[10];
                _args[0] = wsPassword;
                _args[1] = sqlCommandCompressed;
                _args[2] = userName;
                _args[3] = password;
                _args[4] = userNameSw;
                _args[5] = passwordSw;
                _args[6] = deviceCode;
                _args[7] = deviceType;
                _args[8] = swName;
                _args[9] = swVersion;
                return base.BeginInvoke("XmlLaunchSqlCommandCompression", _args, callback, asyncState);
            }
            
            public string EndXmlLaunchSqlCommandCompression(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlLaunchSqlCommandCompression", _args, result)));
            }
            
            /// <summary>
            /// beaconList and IDUtente are plain strings passed through unchanged.
            /// </summary>
            public System.IAsyncResult BeginSubscriptionManage(string wsPassword, string beaconList, string IDUtente, string userNameSw, string passwordSw, short operationType, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[6];
                _args[0] = wsPassword;
                _args[1] = beaconList;
                _args[2] = IDUtente;
                _args[3] = userNameSw;
                _args[4] = passwordSw;
                // operationType is a non-nullable short, so it is always boxed as an Int16 value
                // and never sent as null.
                _args[5] = operationType;
                return base.BeginInvoke("SubscriptionManage", _args, callback, asyncState);
            }
            
            public int EndSubscriptionManage(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((int)(base.EndInvoke("SubscriptionManage", _args, result)));
            }
            
            /// <summary>
            /// Six slots: Sw credentials first, then the account credentials, then lingua.
            /// </summary>
            public System.IAsyncResult BeginReSendValidationEmail(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string lingua, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[6];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = userName;
                _args[4] = password;
                _args[5] = lingua;
                return base.BeginInvoke("ReSendValidationEmail", _args, callback, asyncState);
            }
            
            public string EndReSendValidationEmail(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("ReSendValidationEmail", _args, result)));
            }
            
            /// <summary>
            /// Thirteen slots. Here the Sw credentials come last, at 11 and 12, after all the
            /// ticket data.
            /// </summary>
            public System.IAsyncResult BeginTicketRegister(string wsPassword, string IDUtente, string userName, string password, string phoneNumber, string ticketTitle, string ticketDescription, string assistanceLine, string lampName, string lampCode, System.DateTime purchaseDate, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[13];
                _args[0] = wsPassword;
                _args[1] = IDUtente;
                _args[2] = userName;
                _args[3] = password;
                _args[4] = phoneNumber;
                _args[5] = ticketTitle;
                _args[6] = ticketDescription;
                _args[7] = assistanceLine;
                _args[8] = lampName;
                _args[9] = lampCode;
                // purchaseDate is a non-nullable DateTime, so a value is always sent. A caller
                // that leaves it unset sends DateTime.MinValue.
                _args[10] = purchaseDate;
                _args[11] = userNameSw;
                _args[12] = passwordSw;
                return base.BeginInvoke("TicketRegister", _args, callback, asyncState);
            }
            
            public int EndTicketRegister(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((int)(base.EndInvoke("TicketRegister", _args, result)));
            }
            
            /// <summary>
            /// Seven slots: credentials in 1 to 4, then IDNews at 5 and lingua at 6.
            /// </summary>
            public System.IAsyncResult BeginGetNewsDetail(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNews, string lingua, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[7];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = userName;
                _args[4] = password;
                _args[5] = IDNews;
                _args[6] = lingua;
                return base.BeginInvoke("GetNewsDetail", _args, callback, asyncState);
            }
            
            public string EndGetNewsDetail(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("GetNewsDetail", _args, result)));
            }
            
            /// <summary>
            /// The only data argument is wsPassword, so the array has a single slot.
            /// </summary>
            public System.IAsyncResult BeginXmlGetDatatimeServer(string wsPassword, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = wsPassword;
                return base.BeginInvoke("XmlGetDatatimeServer", _args, callback, asyncState);
            }
            
            public string EndXmlGetDatatimeServer(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlGetDatatimeServer", _args, result)));
            }
            
            /// <summary>
            /// Five slots. There is no account password, only the userName at 3 and lingua at 4.
            /// </summary>
            public System.IAsyncResult BeginPasswordRecovery(string wsPassword, string userNameSw, string passwordSw, string userName, string lingua, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[5];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = userName;
                _args[4] = lingua;
                return base.BeginInvoke("PasswordRecovery", _args, callback, asyncState);
            }
            
            public string EndPasswordRecovery(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("PasswordRecovery", _args, result)));
            }
            
            /// <summary>
            /// Six slots; fileName at 5 follows both credential pairs.
            /// </summary>
            public System.IAsyncResult BeginGetImage(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string fileName, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[6];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = userName;
                _args[4] = password;
                _args[5] = fileName;
                return base.BeginInvoke("GetImage", _args, callback, asyncState);
            }
            
            public byte[] EndGetImage(System.IAsyncResult result) {
                object[] _args = new object[0];
                // A null reply passes through the byte[] cast as null, not as a zero-length array.
                return ((byte[])(base.EndInvoke("GetImage", _args, result)));
            }
            
            /// <summary>
            /// Seven slots. tipoFile is a non-nullable int, always sent as a value; the payload
            /// string is at 4.
            /// </summary>
            public System.IAsyncResult BeginUploadToLocalFile(string wsPassword, string userNameSw, string passwordSw, int tipoFile, string CompressedString, string fileName, string IDNetwork, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[7];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = tipoFile;
                _args[4] = CompressedString;
                _args[5] = fileName;
                _args[6] = IDNetwork;
                return base.BeginInvoke("UploadToLocalFile", _args, callback, asyncState);
            }
            
            public bool EndUploadToLocalFile(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The (bool) cast unboxes. A null reply would throw NullReferenceException here
                // rather than read as false.
                return ((bool)(base.EndInvoke("UploadToLocalFile", _args, result)));
            }
            
            /// <summary>
            /// Four slots: the Sw credentials and IDNetwork, with no account credentials.
            /// </summary>
            public System.IAsyncResult BeginGetMapFromCloud(string wsPassword, string userNameSw, string passwordSw, string IDNetwork, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[4];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = IDNetwork;
                return base.BeginInvoke("GetMapFromCloud", _args, callback, asyncState);
            }
            
            public string EndGetMapFromCloud(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("GetMapFromCloud", _args, result)));
            }
            
            /// <summary>
            /// Account credentials come before the Sw credentials here; type is a non-nullable int
            /// at slot 5.
            /// </summary>
            public System.IAsyncResult BeginXmlGetCatalogue(string wsPassword, string userName, string password, string userNameSw, string passwordSw, int type, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[6];
                _args[0] = wsPassword;
                _args[1] = userName;
                _args[2] = password;
                _args[3] = userNameSw;
                _args[4] = passwordSw;
                _args[5] = type;
                return base.BeginInvoke("XmlGetCatalogue", _args, callback, asyncState);
            }
            
            public string EndXmlGetCatalogue(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlGetCatalogue", _args, result)));
            }
            
            public System.IAsyncResult BeginCreateUpdateCPOI(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNetwork, System.Collections.ObjectModel.ObservableCollection<string> lstOfPositions, System.DateTime dateLastModify, System.AsyncCallback callback, object asyncState) {
                // Eight slots: credentials in 1 to 4, then IDNetwork, the position list and the
                // modification date.
                object[] _args = new object[8];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = userName;
                _args[4] = password;
                _args[5] = IDNetwork;
                // The slot holds a reference to the caller's collection, not a copy of it.
                _args[6] = lstOfPositions;
                // dateLastModify is a non-nullable DateTime, so it always carries a value.
                _args[7] = dateLastModify;
                return base.BeginInvoke("CreateUpdateCPOI", _args, callback, asyncState);
            }
            
            public int EndCreateUpdateCPOI(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((int)(base.EndInvoke("CreateUpdateCPOI", _args, result)));
            }
            
            /// <summary>
            /// Same six-slot layout as XmlGetConfigurazioneReteCompression, keyed by idMultinetwork
            /// instead.
            /// </summary>
            public System.IAsyncResult BeginXmlGetMultinetworkCompression(string wsPassword, System.Nullable<System.Guid> idMultinetwork, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[6];
                _args[0] = wsPassword;
                _args[1] = idMultinetwork;
                _args[2] = userName;
                _args[3] = password;
                _args[4] = userNameSw;
                _args[5] = passwordSw;
                return base.BeginInvoke("XmlGetMultinetworkCompression", _args, callback, asyncState);
            }
            
            public string EndXmlGetMultinetworkCompression(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlGetMultinetworkCompression", _args, result)));
            }
            
            public System.IAsyncResult BeginXmlSetMultinetworkCompression(string wsPassword, System.Nullable<System.Guid> idMultinetwork, string fileConfigurazioneCompressed, string multinetworkName, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, System.Nullable<System.Guid> idParent, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
                // Same twelve-slot layout as XmlSetConfigurazioneReteCompression_v2, with the
                // multinetwork id and name in slots 1 and 3.
                object[] _args = new object[12];
                _args[0] = wsPassword;
                _args[1] = idMultinetwork;
                _args[2] = fileConfigurazioneCompressed;
                _args[3] = multinetworkName;
                _args[4] = dataInizioValidita;
                _args[5] = dataFineValidita;
                _args[6] = tipoPermesso;
                _args[7] = idParent;
                _args[8] = userName;
                _args[9] = password;
                _args[10] = userNameSw;
                _args[11] = passwordSw;
                return base.BeginInvoke("XmlSetMultinetworkCompression", _args, callback, asyncState);
            }
            
            public string EndXmlSetMultinetworkCompression(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlSetMultinetworkCompression", _args, result)));
            }
            
            public System.IAsyncResult BeginXmlGetMultinetworkByAccountCompression(string wsPassword, System.Nullable<System.Guid> idAccount, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
                // Six slots keyed by idAccount, which is stored as a null reference when it has no
                // value.
                object[] _args = new object[6];
                _args[0] = wsPassword;
                _args[1] = idAccount;
                _args[2] = userName;
                _args[3] = password;
                _args[4] = userNameSw;
                _args[5] = passwordSw;
                return base.BeginInvoke("XmlGetMultinetworkByAccountCompression", _args, callback, asyncState);
            }
            
            public string EndXmlGetMultinetworkByAccountCompression(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlGetMultinetworkByAccountCompression", _args, result)));
            }
            
            public System.IAsyncResult BeginXmlGetSchedulerCompression(string wsPassword, System.Nullable<System.Guid> idNetwork, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
                // Six slots keyed by idNetwork, in the same order as the other Get...Compression
                // calls.
                object[] _args = new object[6];
                _args[0] = wsPassword;
                _args[1] = idNetwork;
                _args[2] = userName;
                _args[3] = password;
                _args[4] = userNameSw;
                _args[5] = passwordSw;
                return base.BeginInvoke("XmlGetSchedulerCompression", _args, callback, asyncState);
            }
            
            public string EndXmlGetSchedulerCompression(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlGetSchedulerCompression", _args, result)));
            }
            
            public System.IAsyncResult BeginXmlSetSchedulerCompression(string wsPassword, System.Nullable<System.Guid> idNetwork, string fileConfigurazioneCompressed, string networkName, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
                // Eight slots. Unlike the other Set...Compression calls, there are no validity
                // dates, no tipoPermesso and no parent id.
                object[] _args = new object[8];
                _args[0] = wsPassword;
                _args[1] = idNetwork;
                _args[2] = fileConfigurazioneCompressed;
                _args[3] = networkName;
                _args[4] = userName;
                _args[5] = password;
                _args[6] = userNameSw;
                _args[7] = passwordSw;
                return base.BeginInvoke("XmlSetSchedulerCompression", _args, callback, asyncState);
            }
            
            public string EndXmlSetSchedulerCompression(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("XmlSetSchedulerCompression", _args, result)));
            }
            
            /// <summary>
            /// Six slots. The compressed payload comes last, after both credential pairs.
            /// </summary>
            public System.IAsyncResult BeginInsertDatiCollaudo(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string collaudoCompressed, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[6];
                _args[0] = wsPassword;
                _args[1] = userName;
                _args[2] = password;
                _args[3] = userNameSw;
                _args[4] = passwordSw;
                _args[5] = collaudoCompressed;
                return base.BeginInvoke("InsertDatiCollaudo", _args, callback, asyncState);
            }
            
            public int EndInsertDatiCollaudo(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((int)(base.EndInvoke("InsertDatiCollaudo", _args, result)));
            }
            
            /// <summary>
            /// idAccount is a non-nullable Guid here, so it is always boxed as a Guid value and
            /// never null, unlike the Nullable&lt;Guid&gt; ids of the create-account calls.
            /// </summary>
            public System.IAsyncResult BeginCreateRelazioneAccountGiubbotto(string wsPassword, string userNameSw, string passwordSw, System.Guid idAccount, string codGiubbotto, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[5];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = idAccount;
                _args[4] = codGiubbotto;
                return base.BeginInvoke("CreateRelazioneAccountGiubbotto", _args, callback, asyncState);
            }
            
            public string EndCreateRelazioneAccountGiubbotto(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("CreateRelazioneAccountGiubbotto", _args, result)));
            }
            
            /// <summary>
            /// Same five-slot layout as CreateRelazioneAccountGiubbotto. Only the operation name
            /// tells the two apart, so a wrong name would run the other operation with no error
            /// from the compiler.
            /// </summary>
            public System.IAsyncResult BeginDeleteRelazioneAccountGiubbotto(string wsPassword, string userNameSw, string passwordSw, System.Guid idAccount, string codGiubbotto, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[5];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = idAccount;
                _args[4] = codGiubbotto;
                return base.BeginInvoke("DeleteRelazioneAccountGiubbotto", _args, callback, asyncState);
            }
            
            public string EndDeleteRelazioneAccountGiubbotto(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("DeleteRelazioneAccountGiubbotto", _args, result)));
            }
            
            /// <summary>
            /// Four slots: the Sw credentials and the code to check.
            /// </summary>
            public System.IAsyncResult BeginCheckCodGiubbotto(string wsPassword, string userNameSw, string passwordSw, string codGiubbotto, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[4];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = codGiubbotto;
                return base.BeginInvoke("CheckCodGiubbotto", _args, callback, asyncState);
            }
            
            public string EndCheckCodGiubbotto(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("CheckCodGiubbotto", _args, result)));
            }
            
            /// <summary>
            /// Five slots: Sw credentials first, then the account's userName and password.
            /// </summary>
            public System.IAsyncResult BeginGetInfoAccountGiubbotto(string wsPassword, string userNameSw, string passwordSw, string userName, string password, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[5];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = userName;
                _args[4] = password;
                return base.BeginInvoke("GetInfoAccountGiubbotto", _args, callback, asyncState);
            }
            
            public string EndGetInfoAccountGiubbotto(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("GetInfoAccountGiubbotto", _args, result)));
            }
            
            /// <summary>
            /// Same five-slot layout as the account/code relation calls, with a non-nullable
            /// idAccount.
            /// </summary>
            public System.IAsyncResult BeginGetStoricoAnomalie(string wsPassword, string userNameSw, string passwordSw, System.Guid idAccount, string codGiubbotto, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[5];
                _args[0] = wsPassword;
                _args[1] = userNameSw;
                _args[2] = passwordSw;
                _args[3] = idAccount;
                _args[4] = codGiubbotto;
                return base.BeginInvoke("GetStoricoAnomalie", _args, callback, asyncState);
            }
            
            public string EndGetStoricoAnomalie(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((string)(base.EndInvoke("GetStoricoAnomalie", _args, result)));
            }
            
            /// <summary>
            /// Seven slots. Account credentials come before the Sw credentials, the reverse of
            /// GetInfoAccountGiubbotto, and the file name and text sit at 5 and 6.
            /// </summary>
            public System.IAsyncResult BeginLoadAlexaConfigurationFileOnServer(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName, string text, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[7];
                _args[0] = wsPassword;
                _args[1] = userName;
                _args[2] = password;
                _args[3] = userNameSw;
                _args[4] = passwordSw;
                _args[5] = strFileName;
                _args[6] = text;
                return base.BeginInvoke("LoadAlexaConfigurationFileOnServer", _args, callback, asyncState);
            }
            
            public bool EndLoadAlexaConfigurationFileOnServer(System.IAsyncResult result) {
                object[] _args = new object[0];
                // Unboxes a bool like EndUploadToLocalFile; a null reply would throw instead of
                // reading as false.
                return ((bool)(base.EndInvoke("LoadAlexaConfigurationFileOnServer", _args, result)));
            }
        }
    }
}
