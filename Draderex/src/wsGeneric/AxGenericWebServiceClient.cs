namespace Draderex.wsGeneric {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class AxGenericWebServiceClient : System.ServiceModel.ClientBase<IAxGenericWebService>, IAxGenericWebService {
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginPingDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndPingDelegate;
        
        private System.Threading.SendOrPostCallback onPingCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlLaunchSqlCommandDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlLaunchSqlCommandDelegate;
        
        private System.Threading.SendOrPostCallback onXmlLaunchSqlCommandCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginIsAccountEnabledDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndIsAccountEnabledDelegate;
        
        private System.Threading.SendOrPostCallback onIsAccountEnabledCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginIsAccountEnabled_v2Delegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndIsAccountEnabled_v2Delegate;
        
        private System.Threading.SendOrPostCallback onIsAccountEnabled_v2CompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginIsClientEnabledDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndIsClientEnabledDelegate;
        
        private System.Threading.SendOrPostCallback onIsClientEnabledCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlCreateAccountDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlCreateAccountDelegate;
        
        private System.Threading.SendOrPostCallback onXmlCreateAccountCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlCreateAccount_v2Delegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlCreateAccount_v2Delegate;
        
        private System.Threading.SendOrPostCallback onXmlCreateAccount_v2CompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlCreateAccount_v3Delegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlCreateAccount_v3Delegate;
        
        private System.Threading.SendOrPostCallback onXmlCreateAccount_v3CompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlValidationByEmailDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlValidationByEmailDelegate;
        
        private System.Threading.SendOrPostCallback onXmlValidationByEmailCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlGetConfigurazioneReteDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlGetConfigurazioneReteDelegate;
        
        private System.Threading.SendOrPostCallback onXmlGetConfigurazioneReteCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlSetConfigurazioneReteDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlSetConfigurazioneReteDelegate;
        
        private System.Threading.SendOrPostCallback onXmlSetConfigurazioneReteCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlGetConfigurazioneReteCompressionDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlGetConfigurazioneReteCompressionDelegate;
        
        private System.Threading.SendOrPostCallback onXmlGetConfigurazioneReteCompressionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlSetConfigurazioneReteCompressionDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlSetConfigurazioneReteCompressionDelegate;
        
        private System.Threading.SendOrPostCallback onXmlSetConfigurazioneReteCompressionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlSetConfigurazioneReteCompression_v2Delegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlSetConfigurazioneReteCompression_v2Delegate;
        
        private System.Threading.SendOrPostCallback onXmlSetConfigurazioneReteCompression_v2CompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlLaunchSqlCommandCompressionDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlLaunchSqlCommandCompressionDelegate;
        
        private System.Threading.SendOrPostCallback onXmlLaunchSqlCommandCompressionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginSubscriptionManageDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndSubscriptionManageDelegate;
        
        private System.Threading.SendOrPostCallback onSubscriptionManageCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginReSendValidationEmailDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndReSendValidationEmailDelegate;
        
        private System.Threading.SendOrPostCallback onReSendValidationEmailCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginTicketRegisterDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndTicketRegisterDelegate;
        
        private System.Threading.SendOrPostCallback onTicketRegisterCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginGetNewsDetailDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndGetNewsDetailDelegate;
        
        private System.Threading.SendOrPostCallback onGetNewsDetailCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlGetDatatimeServerDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlGetDatatimeServerDelegate;
        
        private System.Threading.SendOrPostCallback onXmlGetDatatimeServerCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginPasswordRecoveryDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndPasswordRecoveryDelegate;
        
        private System.Threading.SendOrPostCallback onPasswordRecoveryCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginGetImageDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndGetImageDelegate;
        
        private System.Threading.SendOrPostCallback onGetImageCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginUploadToLocalFileDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndUploadToLocalFileDelegate;
        
        private System.Threading.SendOrPostCallback onUploadToLocalFileCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginGetMapFromCloudDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndGetMapFromCloudDelegate;
        
        private System.Threading.SendOrPostCallback onGetMapFromCloudCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlGetCatalogueDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlGetCatalogueDelegate;
        
        private System.Threading.SendOrPostCallback onXmlGetCatalogueCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginCreateUpdateCPOIDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndCreateUpdateCPOIDelegate;
        
        private System.Threading.SendOrPostCallback onCreateUpdateCPOICompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlGetMultinetworkCompressionDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlGetMultinetworkCompressionDelegate;
        
        private System.Threading.SendOrPostCallback onXmlGetMultinetworkCompressionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlSetMultinetworkCompressionDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlSetMultinetworkCompressionDelegate;
        
        private System.Threading.SendOrPostCallback onXmlSetMultinetworkCompressionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlGetMultinetworkByAccountCompressionDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlGetMultinetworkByAccountCompressionDelegate;
        
        private System.Threading.SendOrPostCallback onXmlGetMultinetworkByAccountCompressionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlGetSchedulerCompressionDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlGetSchedulerCompressionDelegate;
        
        private System.Threading.SendOrPostCallback onXmlGetSchedulerCompressionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginXmlSetSchedulerCompressionDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndXmlSetSchedulerCompressionDelegate;
        
        private System.Threading.SendOrPostCallback onXmlSetSchedulerCompressionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginInsertDatiCollaudoDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndInsertDatiCollaudoDelegate;
        
        private System.Threading.SendOrPostCallback onInsertDatiCollaudoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginCreateRelazioneAccountGiubbottoDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndCreateRelazioneAccountGiubbottoDelegate;
        
        private System.Threading.SendOrPostCallback onCreateRelazioneAccountGiubbottoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginDeleteRelazioneAccountGiubbottoDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndDeleteRelazioneAccountGiubbottoDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteRelazioneAccountGiubbottoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginCheckCodGiubbottoDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndCheckCodGiubbottoDelegate;
        
        private System.Threading.SendOrPostCallback onCheckCodGiubbottoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginGetInfoAccountGiubbottoDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndGetInfoAccountGiubbottoDelegate;
        
        private System.Threading.SendOrPostCallback onGetInfoAccountGiubbottoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginGetStoricoAnomalieDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndGetStoricoAnomalieDelegate;
        
        private System.Threading.SendOrPostCallback onGetStoricoAnomalieCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginLoadAlexaConfigurationFileOnServerDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndLoadAlexaConfigurationFileOnServerDelegate;
        
        private System.Threading.SendOrPostCallback onLoadAlexaConfigurationFileOnServerCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginDeleteAlexaConfigurationFileOnServerDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndDeleteAlexaConfigurationFileOnServerDelegate;
        
        private System.Threading.SendOrPostCallback onDeleteAlexaConfigurationFileOnServerCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public AxGenericWebServiceClient() : 
                base(AxGenericWebServiceClient.GetDefaultBinding(), AxGenericWebServiceClient.GetDefaultEndpointAddress()) {
        }
        
        public AxGenericWebServiceClient(EndpointConfiguration endpointConfiguration) : 
                base(AxGenericWebServiceClient.GetBindingForEndpoint(endpointConfiguration), AxGenericWebServiceClient.GetEndpointAddress(endpointConfiguration)) {
        }
        
        public AxGenericWebServiceClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(AxGenericWebServiceClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            if ((this.Endpoint.Address.Uri.Scheme == System.Uri.UriSchemeHttp)) {
                ((System.ServiceModel.BasicHttpBinding)(this.Endpoint.Binding)).Security.Mode = System.ServiceModel.BasicHttpSecurityMode.None;
            }
        }
        
        public AxGenericWebServiceClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(AxGenericWebServiceClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            if ((this.Endpoint.Address.Uri.Scheme == System.Uri.UriSchemeHttp)) {
                ((System.ServiceModel.BasicHttpBinding)(this.Endpoint.Binding)).Security.Mode = System.ServiceModel.BasicHttpSecurityMode.None;
            }
        }
        
        public AxGenericWebServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Impossibile impostare CookieContainer. Verificare che il binding contenga un elemento " +
                            "HttpCookieContainerBindingElement.");
                }
            }
        }
        
        public event System.EventHandler<PingCompletedEventArgs> PingCompleted;
        
        public event System.EventHandler<XmlLaunchSqlCommandCompletedEventArgs> XmlLaunchSqlCommandCompleted;
        
        public event System.EventHandler<IsAccountEnabledCompletedEventArgs> IsAccountEnabledCompleted;
        
        public event System.EventHandler<IsAccountEnabled_v2CompletedEventArgs> IsAccountEnabled_v2Completed;
        
        public event System.EventHandler<IsClientEnabledCompletedEventArgs> IsClientEnabledCompleted;
        
        public event System.EventHandler<XmlCreateAccountCompletedEventArgs> XmlCreateAccountCompleted;
        
        public event System.EventHandler<XmlCreateAccount_v2CompletedEventArgs> XmlCreateAccount_v2Completed;
        
        public event System.EventHandler<XmlCreateAccount_v3CompletedEventArgs> XmlCreateAccount_v3Completed;
        
        public event System.EventHandler<XmlValidationByEmailCompletedEventArgs> XmlValidationByEmailCompleted;
        
        public event System.EventHandler<XmlGetConfigurazioneReteCompletedEventArgs> XmlGetConfigurazioneReteCompleted;
        
        public event System.EventHandler<XmlSetConfigurazioneReteCompletedEventArgs> XmlSetConfigurazioneReteCompleted;
        
        public event System.EventHandler<XmlGetConfigurazioneReteCompressionCompletedEventArgs> XmlGetConfigurazioneReteCompressionCompleted;
        
        public event System.EventHandler<XmlSetConfigurazioneReteCompressionCompletedEventArgs> XmlSetConfigurazioneReteCompressionCompleted;
        
        public event System.EventHandler<XmlSetConfigurazioneReteCompression_v2CompletedEventArgs> XmlSetConfigurazioneReteCompression_v2Completed;
        
        public event System.EventHandler<XmlLaunchSqlCommandCompressionCompletedEventArgs> XmlLaunchSqlCommandCompressionCompleted;
        
        public event System.EventHandler<SubscriptionManageCompletedEventArgs> SubscriptionManageCompleted;
        
        public event System.EventHandler<ReSendValidationEmailCompletedEventArgs> ReSendValidationEmailCompleted;
        
        public event System.EventHandler<TicketRegisterCompletedEventArgs> TicketRegisterCompleted;
        
        public event System.EventHandler<GetNewsDetailCompletedEventArgs> GetNewsDetailCompleted;
        
        public event System.EventHandler<XmlGetDatatimeServerCompletedEventArgs> XmlGetDatatimeServerCompleted;
        
        public event System.EventHandler<PasswordRecoveryCompletedEventArgs> PasswordRecoveryCompleted;
        
        public event System.EventHandler<GetImageCompletedEventArgs> GetImageCompleted;
        
        public event System.EventHandler<UploadToLocalFileCompletedEventArgs> UploadToLocalFileCompleted;
        
        public event System.EventHandler<GetMapFromCloudCompletedEventArgs> GetMapFromCloudCompleted;
        
        public event System.EventHandler<XmlGetCatalogueCompletedEventArgs> XmlGetCatalogueCompleted;
        
        public event System.EventHandler<CreateUpdateCPOICompletedEventArgs> CreateUpdateCPOICompleted;
        
        public event System.EventHandler<XmlGetMultinetworkCompressionCompletedEventArgs> XmlGetMultinetworkCompressionCompleted;
        
        public event System.EventHandler<XmlSetMultinetworkCompressionCompletedEventArgs> XmlSetMultinetworkCompressionCompleted;
        
        public event System.EventHandler<XmlGetMultinetworkByAccountCompressionCompletedEventArgs> XmlGetMultinetworkByAccountCompressionCompleted;
        
        public event System.EventHandler<XmlGetSchedulerCompressionCompletedEventArgs> XmlGetSchedulerCompressionCompleted;
        
        public event System.EventHandler<XmlSetSchedulerCompressionCompletedEventArgs> XmlSetSchedulerCompressionCompleted;
        
        public event System.EventHandler<InsertDatiCollaudoCompletedEventArgs> InsertDatiCollaudoCompleted;
        
        public event System.EventHandler<CreateRelazioneAccountGiubbottoCompletedEventArgs> CreateRelazioneAccountGiubbottoCompleted;
        
        public event System.EventHandler<DeleteRelazioneAccountGiubbottoCompletedEventArgs> DeleteRelazioneAccountGiubbottoCompleted;
        
        public event System.EventHandler<CheckCodGiubbottoCompletedEventArgs> CheckCodGiubbottoCompleted;
        
        public event System.EventHandler<GetInfoAccountGiubbottoCompletedEventArgs> GetInfoAccountGiubbottoCompleted;
        
        public event System.EventHandler<GetStoricoAnomalieCompletedEventArgs> GetStoricoAnomalieCompleted;
        
        public event System.EventHandler<LoadAlexaConfigurationFileOnServerCompletedEventArgs> LoadAlexaConfigurationFileOnServerCompleted;
        
        public event System.EventHandler<DeleteAlexaConfigurationFileOnServerCompletedEventArgs> DeleteAlexaConfigurationFileOnServerCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginPing(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPing(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndPing(System.IAsyncResult result) {
            return base.Channel.EndPing(result);
        }
        
        private System.IAsyncResult OnBeginPing(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((IAxGenericWebService)(this)).BeginPing(callback, asyncState);
        }
        
        private object[] OnEndPing(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndPing(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPingCompleted(object state) {
            if ((this.PingCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.PingCompleted(this, new PingCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PingAsync() {
            this.PingAsync(null);
        }
        
        public void PingAsync(object userState) {
            if ((this.onBeginPingDelegate == null)) {
                this.onBeginPingDelegate = new BeginOperationDelegate(this.OnBeginPing);
            }
            if ((this.onEndPingDelegate == null)) {
                this.onEndPingDelegate = new EndOperationDelegate(this.OnEndPing);
            }
            if ((this.onPingCompletedDelegate == null)) {
                this.onPingCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPingCompleted);
            }
            base.InvokeAsync(this.onBeginPingDelegate, null, this.onEndPingDelegate, this.onPingCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlLaunchSqlCommand(string wsPassword, string sqlCommand, string userName, string password, string userNameSw, string passwordSw, string deviceCode, string deviceType, string swName, string swVersion, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlLaunchSqlCommand(wsPassword, sqlCommand, userName, password, userNameSw, passwordSw, deviceCode, deviceType, swName, swVersion, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlLaunchSqlCommand(System.IAsyncResult result) {
            return base.Channel.EndXmlLaunchSqlCommand(result);
        }
        
        private System.IAsyncResult OnBeginXmlLaunchSqlCommand(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string sqlCommand = ((string)(inValues[1]));
            string userName = ((string)(inValues[2]));
            string password = ((string)(inValues[3]));
            string userNameSw = ((string)(inValues[4]));
            string passwordSw = ((string)(inValues[5]));
            string deviceCode = ((string)(inValues[6]));
            string deviceType = ((string)(inValues[7]));
            string swName = ((string)(inValues[8]));
            string swVersion = ((string)(inValues[9]));
            return ((IAxGenericWebService)(this)).BeginXmlLaunchSqlCommand(wsPassword, sqlCommand, userName, password, userNameSw, passwordSw, deviceCode, deviceType, swName, swVersion, callback, asyncState);
        }
        
        private object[] OnEndXmlLaunchSqlCommand(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndXmlLaunchSqlCommand(result);
            return new object[] {
                    retVal};
        }
        
        private void OnXmlLaunchSqlCommandCompleted(object state) {
            if ((this.XmlLaunchSqlCommandCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.XmlLaunchSqlCommandCompleted(this, new XmlLaunchSqlCommandCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void XmlLaunchSqlCommandAsync(string wsPassword, string sqlCommand, string userName, string password, string userNameSw, string passwordSw, string deviceCode, string deviceType, string swName, string swVersion) {
            this.XmlLaunchSqlCommandAsync(wsPassword, sqlCommand, userName, password, userNameSw, passwordSw, deviceCode, deviceType, swName, swVersion, null);
        }
        
        public void XmlLaunchSqlCommandAsync(string wsPassword, string sqlCommand, string userName, string password, string userNameSw, string passwordSw, string deviceCode, string deviceType, string swName, string swVersion, object userState) {
            if ((this.onBeginXmlLaunchSqlCommandDelegate == null)) {
                this.onBeginXmlLaunchSqlCommandDelegate = new BeginOperationDelegate(this.OnBeginXmlLaunchSqlCommand);
            }
            if ((this.onEndXmlLaunchSqlCommandDelegate == null)) {
                this.onEndXmlLaunchSqlCommandDelegate = new EndOperationDelegate(this.OnEndXmlLaunchSqlCommand);
            }
            if ((this.onXmlLaunchSqlCommandCompletedDelegate == null)) {
                this.onXmlLaunchSqlCommandCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlLaunchSqlCommandCompleted);
            }
            base.InvokeAsync(this.onBeginXmlLaunchSqlCommandDelegate, new object[] {
                        wsPassword,
                        sqlCommand,
                        userName,
                        password,
                        userNameSw,
                        passwordSw,
                        deviceCode,
                        deviceType,
                        swName,
                        swVersion}, this.onEndXmlLaunchSqlCommandDelegate, this.onXmlLaunchSqlCommandCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginIsAccountEnabled(string wsPassword, string userName, string password, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginIsAccountEnabled(wsPassword, userName, password, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IAxGenericWebService.EndIsAccountEnabled(System.IAsyncResult result) {
            return base.Channel.EndIsAccountEnabled(result);
        }
        
        private System.IAsyncResult OnBeginIsAccountEnabled(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userName = ((string)(inValues[1]));
            string password = ((string)(inValues[2]));
            return ((IAxGenericWebService)(this)).BeginIsAccountEnabled(wsPassword, userName, password, callback, asyncState);
        }
        
        private object[] OnEndIsAccountEnabled(System.IAsyncResult result) {
            int retVal = ((IAxGenericWebService)(this)).EndIsAccountEnabled(result);
            return new object[] {
                    retVal};
        }
        
        private void OnIsAccountEnabledCompleted(object state) {
            if ((this.IsAccountEnabledCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.IsAccountEnabledCompleted(this, new IsAccountEnabledCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void IsAccountEnabledAsync(string wsPassword, string userName, string password) {
            this.IsAccountEnabledAsync(wsPassword, userName, password, null);
        }
    }
}
