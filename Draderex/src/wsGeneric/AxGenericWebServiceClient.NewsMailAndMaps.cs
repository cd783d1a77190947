namespace Draderex.wsGeneric {
    using System;
    
    
    public partial class AxGenericWebServiceClient : System.ServiceModel.ClientBase<IAxGenericWebService>, IAxGenericWebService {

        /// <summary>
        /// Starts SubscriptionManage without blocking the caller. The result comes back only
        /// through the completion callback passed to InvokeAsync, together with the caller's
        /// userState.
        /// </summary>
        public void SubscriptionManageAsync(string wsPassword, string beaconList, string IDUtente, string userNameSw, string passwordSw, short operationType, object userState) {
            if ((this.onBeginSubscriptionManageDelegate == null)) {
                this.onBeginSubscriptionManageDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginSubscriptionManage);
            }
            // They are cached like the begin delegate and created only when still null.
            if ((this.onEndSubscriptionManageDelegate == null)) {
                this.onEndSubscriptionManageDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndSubscriptionManage);
            }
            if ((this.onSubscriptionManageCompletedDelegate == null)) {
                this.onSubscriptionManageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnSubscriptionManageCompleted);
            }
            // The array order must match the index each element is read from when the call is
            // unpacked. operationType is boxed as a short, so the code reading it back must unbox
            // it as short. Unboxing a boxed short as int throws InvalidCastException.
            base.InvokeAsync(this.onBeginSubscriptionManageDelegate, new object[] {
                        wsPassword,
                        beaconList,
                        IDUtente,
                        userNameSw,
                        passwordSw,
                        operationType}, this.onEndSubscriptionManageDelegate, this.onSubscriptionManageCompletedDelegate, userState);
        }
        
        /// <summary>
        /// This is an explicit interface implementation that forwards to the channel proxy.
        /// EditorBrowsable Advanced keeps it out of default IntelliSense lists, and the event-based
        /// ReSendValidationEmailAsync is the surface meant for callers.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginReSendValidationEmail(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string lingua, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginReSendValidationEmail(wsPassword, userNameSw, passwordSw, userName, password, lingua, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndReSendValidationEmail(System.IAsyncResult result) {
            return base.Channel.EndReSendValidationEmail(result);
        }
        
        /// <summary>
        /// Unpacks the array built by ReSendValidationEmailAsync. Every value is a string, so a
        /// reordering on either side still compiles and casts cleanly, and the service gets swapped
        /// credentials with no error raised here.
        /// </summary>
        private System.IAsyncResult OnBeginReSendValidationEmail(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            string userName = ((string)(inValues[3]));
            string password = ((string)(inValues[4]));
            string lingua = ((string)(inValues[5]));
            // The Begin method is an explicit interface implementation. It can be reached only
            // through an IAxGenericWebService reference, hence the cast of this.
            return ((IAxGenericWebService)(this)).BeginReSendValidationEmail(wsPassword, userNameSw, passwordSw, userName, password, lingua, callback, asyncState);
        }
        
        /// <summary>
        /// The single return value is wrapped in a one-element array. ClientBase hands this array
        /// on as Results, so the value always sits at index 0.
        /// </summary>
        private object[] OnEndReSendValidationEmail(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndReSendValidationEmail(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// ClientBase posts this callback to the synchronization context captured when the call
        /// started, so handlers run there, for example on a UI thread. With no handler attached,
        /// the result and any Error are dropped without notice.
        /// </summary>
        private void OnReSendValidationEmailCompleted(object state) {
            if ((this.ReSendValidationEmailCompleted != null)) {
                // The state is the InvokeAsyncCompletedEventArgs that ClientBase builds from what
                // OnEndReSendValidationEmail returned, or from the exception it threw. Results,
                // Error, Cancelled and UserState are copied as they are into the typed args.
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.ReSendValidationEmailCompleted(this, new ReSendValidationEmailCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Passes a null userState. With null, a handler cannot tell two overlapping
        /// ReSendValidationEmail calls apart by UserState.
        /// </summary>
        public void ReSendValidationEmailAsync(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string lingua) {
            this.ReSendValidationEmailAsync(wsPassword, userNameSw, passwordSw, userName, password, lingua, null);
        }
        
        public void ReSendValidationEmailAsync(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string lingua, object userState) {
            // Each delegate is created on the first call only and reused for later calls. A field
            // is null only until that first call sets it.
            if ((this.onBeginReSendValidationEmailDelegate == null)) {
                this.onBeginReSendValidationEmailDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginReSendValidationEmail);
            }
            if ((this.onEndReSendValidationEmailDelegate == null)) {
                this.onEndReSendValidationEmailDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndReSendValidationEmail);
            }
            if ((this.onReSendValidationEmailCompletedDelegate == null)) {
                this.onReSendValidationEmailCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnReSendValidationEmailCompleted);
            }
            base.InvokeAsync(this.onBeginReSendValidationEmailDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        userName,
                        password,
                        lingua}, this.onEndReSendValidationEmailDelegate, this.onReSendValidationEmailCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginTicketRegister(string wsPassword, string IDUtente, string userName, string password, string phoneNumber, string ticketTitle, string ticketDescription, string assistanceLine, string lampName, string lampCode, System.DateTime purchaseDate, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
            // TicketRegister takes userNameSw and passwordSw last, after purchaseDate, not
            // straight after wsPassword as most other operations here do. Arguments pass by
            // position, so keep this order in step with the channel contract.
            return base.Channel.BeginTicketRegister(wsPassword, IDUtente, userName, password, phoneNumber, ticketTitle, ticketDescription, assistanceLine, lampName, lampCode, purchaseDate, userNameSw, passwordSw, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IAxGenericWebService.EndTicketRegister(System.IAsyncResult result) {
            return base.Channel.EndTicketRegister(result);
        }
        
        /// <summary>
        /// Unpacks the array built by TicketRegisterAsync. Index i here must be the i-th element
        /// there. Ten of the thirteen values are strings, so swapping two of them still compiles
        /// and runs, and the service gets the wrong fields without any error.
        /// </summary>
        private System.IAsyncResult OnBeginTicketRegister(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string IDUtente = ((string)(inValues[1]));
            string userName = ((string)(inValues[2]));
            string password = ((string)(inValues[3]));
            string phoneNumber = ((string)(inValues[4]));
            string ticketTitle = ((string)(inValues[5]));
            string ticketDescription = ((string)(inValues[6]));
            string assistanceLine = ((string)(inValues[7]));
            string lampName = ((string)(inValues[8]));
            string lampCode = ((string)(inValues[9]));
            // Unboxing needs this element to be a boxed DateTime. If the array order shifts, a
            // string lands here and the cast throws InvalidCastException instead of sending a
            // wrong value.
            System.DateTime purchaseDate = ((System.DateTime)(inValues[10]));
            string userNameSw = ((string)(inValues[11]));
            string passwordSw = ((string)(inValues[12]));
            return ((IAxGenericWebService)(this)).BeginTicketRegister(wsPassword, IDUtente, userName, password, phoneNumber, ticketTitle, ticketDescription, assistanceLine, lampName, lampCode, purchaseDate, userNameSw, passwordSw, callback, asyncState);
        }
        
        /// <summary>
        /// EndTicketRegister returns an int. It is boxed into the one-element Results array, so
        /// readers must unbox it as int.
        /// </summary>
        private object[] OnEndTicketRegister(System.IAsyncResult result) {
            int retVal = ((IAxGenericWebService)(this)).EndTicketRegister(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// The handler is looked up when this runs, not when the call started. A handler attached
        /// after ReSendValidationEmailAsync but before completion is still called.
        /// </summary>
        private void OnTicketRegisterCompleted(object state) {
            if ((this.TicketRegisterCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.TicketRegisterCompleted(this, new TicketRegisterCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void TicketRegisterAsync(string wsPassword, string IDUtente, string userName, string password, string phoneNumber, string ticketTitle, string ticketDescription, string assistanceLine, string lampName, string lampCode, System.DateTime purchaseDate, string userNameSw, string passwordSw) {
            this.TicketRegisterAsync(wsPassword, IDUtente, userName, password, phoneNumber, ticketTitle, ticketDescription, assistanceLine, lampName, lampCode, purchaseDate, userNameSw, passwordSw, null);
        }
        
        public void TicketRegisterAsync(string wsPassword, string IDUtente, string userName, string password, string phoneNumber, string ticketTitle, string ticketDescription, string assistanceLine, string lampName, string lampCode, System.DateTime purchaseDate, string userNameSw, string passwordSw, object userState) {
            // Only the first call creates these three delegates. Later calls reuse the cached
            // instances.
            if ((this.onBeginTicketRegisterDelegate == null)) {
                this.onBeginTicketRegisterDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginTicketRegister);
            }
            if ((this.onEndTicketRegisterDelegate == null)) {
                this.onEndTicketRegisterDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndTicketRegister);
            }
            if ((this.onTicketRegisterCompletedDelegate == null)) {
                this.onTicketRegisterCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnTicketRegisterCompleted);
            }
            // purchaseDate is a value type, so it is boxed into the array here and unboxed again
            // at index 10 when the call is unpacked.
            base.InvokeAsync(this.onBeginTicketRegisterDelegate, new object[] {
                        wsPassword,
                        IDUtente,
                        userName,
                        password,
                        phoneNumber,
                        ticketTitle,
                        ticketDescription,
                        assistanceLine,
                        lampName,
                        lampCode,
                        purchaseDate,
                        userNameSw,
                        passwordSw}, this.onEndTicketRegisterDelegate, this.onTicketRegisterCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginGetNewsDetail(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNews, string lingua, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetNewsDetail(wsPassword, userNameSw, passwordSw, userName, password, IDNews, lingua, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndGetNewsDetail(System.IAsyncResult result) {
            return base.Channel.EndGetNewsDetail(result);
        }
        
        /// <summary>
        /// The indices follow GetNewsDetailAsync. IDNews sits at 5 and lingua at 6. Both are
        /// strings, so a swap goes unnoticed here.
        /// </summary>
        private System.IAsyncResult OnBeginGetNewsDetail(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            string userName = ((string)(inValues[3]));
            string password = ((string)(inValues[4]));
            string IDNews = ((string)(inValues[5]));
            string lingua = ((string)(inValues[6]));
            return ((IAxGenericWebService)(this)).BeginGetNewsDetail(wsPassword, userNameSw, passwordSw, userName, password, IDNews, lingua, callback, asyncState);
        }
        
        private object[] OnEndGetNewsDetail(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndGetNewsDetail(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// The typed args get the raw Results array. The detail string is its element 0.
        /// </summary>
        private void OnGetNewsDetailCompleted(object state) {
            if ((this.GetNewsDetailCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetNewsDetailCompleted(this, new GetNewsDetailCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetNewsDetailAsync(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNews, string lingua) {
            this.GetNewsDetailAsync(wsPassword, userNameSw, passwordSw, userName, password, IDNews, lingua, null);
        }
        
        public void GetNewsDetailAsync(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNews, string lingua, object userState) {
            if ((this.onBeginGetNewsDetailDelegate == null)) {
                this.onBeginGetNewsDetailDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginGetNewsDetail);
            }
            if ((this.onEndGetNewsDetailDelegate == null)) {
                this.onEndGetNewsDetailDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndGetNewsDetail);
            }
            if ((this.onGetNewsDetailCompletedDelegate == null)) {
                this.onGetNewsDetailCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetNewsDetailCompleted);
            }
            // Seven strings, in the order OnBeginGetNewsDetail reads them back.
            base.InvokeAsync(this.onBeginGetNewsDetailDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        userName,
                        password,
                        IDNews,
                        lingua}, this.onEndGetNewsDetailDelegate, this.onGetNewsDetailCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlGetDatatimeServer(string wsPassword, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlGetDatatimeServer(wsPassword, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlGetDatatimeServer(System.IAsyncResult result) {
            return base.Channel.EndXmlGetDatatimeServer(result);
        }
        
        /// <summary>
        /// XmlGetDatatimeServer carries only wsPassword, so the array has one element, read at
        /// index 0.
        /// </summary>
        private System.IAsyncResult OnBeginXmlGetDatatimeServer(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            return ((IAxGenericWebService)(this)).BeginXmlGetDatatimeServer(wsPassword, callback, asyncState);
        }
        
        /// <summary>
        /// The string from EndXmlGetDatatimeServer goes into Results at index 0 unchanged. It may
        /// be null if the service returns none.
        /// </summary>
        private object[] OnEndXmlGetDatatimeServer(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndXmlGetDatatimeServer(result);
            return new object[] {
                    retVal};
        }
        
        private void OnXmlGetDatatimeServerCompleted(object state) {
            if ((this.XmlGetDatatimeServerCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlGetDatatimeServerCompleted(this, new XmlGetDatatimeServerCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void XmlGetDatatimeServerAsync(string wsPassword) {
            this.XmlGetDatatimeServerAsync(wsPassword, null);
        }
        
        public void XmlGetDatatimeServerAsync(string wsPassword, object userState) {
            if ((this.onBeginXmlGetDatatimeServerDelegate == null)) {
                this.onBeginXmlGetDatatimeServerDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlGetDatatimeServer);
            }
            if ((this.onEndXmlGetDatatimeServerDelegate == null)) {
                this.onEndXmlGetDatatimeServerDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlGetDatatimeServer);
            }
            if ((this.onXmlGetDatatimeServerCompletedDelegate == null)) {
                this.onXmlGetDatatimeServerCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlGetDatatimeServerCompleted);
            }
            // A one-element array. Its sole entry is read back at index 0 when the call is
            // unpacked.
            base.InvokeAsync(this.onBeginXmlGetDatatimeServerDelegate, new object[] {
                        wsPassword}, this.onEndXmlGetDatatimeServerDelegate, this.onXmlGetDatatimeServerCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginPasswordRecovery(string wsPassword, string userNameSw, string passwordSw, string userName, string lingua, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPasswordRecovery(wsPassword, userNameSw, passwordSw, userName, lingua, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndPasswordRecovery(System.IAsyncResult result) {
            return base.Channel.EndPasswordRecovery(result);
        }
        
        /// <summary>
        /// Unlike the other credential operations here, PasswordRecovery has no password parameter,
        /// only userName, so lingua sits at index 4 rather than 5.
        /// </summary>
        private System.IAsyncResult OnBeginPasswordRecovery(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            string userName = ((string)(inValues[3]));
            string lingua = ((string)(inValues[4]));
            return ((IAxGenericWebService)(this)).BeginPasswordRecovery(wsPassword, userNameSw, passwordSw, userName, lingua, callback, asyncState);
        }
        
        private object[] OnEndPasswordRecovery(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndPasswordRecovery(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// The handler is optional. If none is attached, the outcome of the recovery request,
        /// including any Error, is not surfaced.
        /// </summary>
        private void OnPasswordRecoveryCompleted(object state) {
            if ((this.PasswordRecoveryCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.PasswordRecoveryCompleted(this, new PasswordRecoveryCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PasswordRecoveryAsync(string wsPassword, string userNameSw, string passwordSw, string userName, string lingua) {
            this.PasswordRecoveryAsync(wsPassword, userNameSw, passwordSw, userName, lingua, null);
        }
        
        public void PasswordRecoveryAsync(string wsPassword, string userNameSw, string passwordSw, string userName, string lingua, object userState) {
            // They are cached after the first call. The null checks apply only until then.
            if ((this.onBeginPasswordRecoveryDelegate == null)) {
                this.onBeginPasswordRecoveryDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginPasswordRecovery);
            }
            if ((this.onEndPasswordRecoveryDelegate == null)) {
                this.onEndPasswordRecoveryDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndPasswordRecovery);
            }
            if ((this.onPasswordRecoveryCompletedDelegate == null)) {
                this.onPasswordRecoveryCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPasswordRecoveryCompleted);
            }
            // Five elements, in the order OnBeginPasswordRecovery reads them. There is no password
            // between userName and lingua.
            base.InvokeAsync(this.onBeginPasswordRecoveryDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        userName,
                        lingua}, this.onEndPasswordRecoveryDelegate, this.onPasswordRecoveryCompletedDelegate, userState);
        }
        
        /// <summary>
        /// This forwards to the channel proxy. The image bytes come back from EndGetImage.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginGetImage(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string fileName, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetImage(wsPassword, userNameSw, passwordSw, userName, password, fileName, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        byte[] IAxGenericWebService.EndGetImage(System.IAsyncResult result) {
            return base.Channel.EndGetImage(result);
        }
        
        /// <summary>
        /// The indices follow GetImageAsync. fileName is the last string, at index 5, and a shift
        /// would pass a credential as the file name without any cast error.
        /// </summary>
        private System.IAsyncResult OnBeginGetImage(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            string userName = ((string)(inValues[3]));
            string password = ((string)(inValues[4]));
            string fileName = ((string)(inValues[5]));
            return ((IAxGenericWebService)(this)).BeginGetImage(wsPassword, userNameSw, passwordSw, userName, password, fileName, callback, asyncState);
        }
        
        /// <summary>
        /// The byte array from EndGetImage goes into Results as the same instance, not a copy. A
        /// handler that changes it changes what any other reader of Results sees.
        /// </summary>
        private object[] OnEndGetImage(System.IAsyncResult result) {
            byte[] retVal = ((IAxGenericWebService)(this)).EndGetImage(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetImageCompleted(object state) {
            if ((this.GetImageCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetImageCompleted(this, new GetImageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetImageAsync(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string fileName) {
            this.GetImageAsync(wsPassword, userNameSw, passwordSw, userName, password, fileName, null);
        }
        
        public void GetImageAsync(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string fileName, object userState) {
            // The begin, end and completed delegates are built once and kept in fields, so
            // repeated calls do not allocate new ones.
            if ((this.onBeginGetImageDelegate == null)) {
                this.onBeginGetImageDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginGetImage);
            }
            if ((this.onEndGetImageDelegate == null)) {
                this.onEndGetImageDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndGetImage);
            }
            if ((this.onGetImageCompletedDelegate == null)) {
                this.onGetImageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetImageCompleted);
            }
            base.InvokeAsync(this.onBeginGetImageDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        userName,
                        password,
                        fileName}, this.onEndGetImageDelegate, this.onGetImageCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginUploadToLocalFile(string wsPassword, string userNameSw, string passwordSw, int tipoFile, string CompressedString, string fileName, string IDNetwork, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUploadToLocalFile(wsPassword, userNameSw, passwordSw, tipoFile, CompressedString, fileName, IDNetwork, callback, asyncState);
        }
        
        /// <summary>
        /// The bool from the channel is returned as is. A fault surfaces as an exception from this
        /// call, not as false.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IAxGenericWebService.EndUploadToLocalFile(System.IAsyncResult result) {
            return base.Channel.EndUploadToLocalFile(result);
        }
        
        /// <summary>
        /// Index 3 is the only non-string element. An order mistake that moves it fails loudly with
        /// InvalidCastException, but one among the string elements does not.
        /// </summary>
        private System.IAsyncResult OnBeginUploadToLocalFile(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            // Unboxing to int works only because UploadToLocalFileAsync boxes an int parameter at
            // index 3. A boxed value of any other numeric type would throw here.
            int tipoFile = ((int)(inValues[3]));
            string CompressedString = ((string)(inValues[4]));
            string fileName = ((string)(inValues[5]));
            string IDNetwork = ((string)(inValues[6]));
            return ((IAxGenericWebService)(this)).BeginUploadToLocalFile(wsPassword, userNameSw, passwordSw, tipoFile, CompressedString, fileName, IDNetwork, callback, asyncState);
        }
        
        /// <summary>
        /// The bool result is boxed at index 0 of Results. A failed call reaches the completed
        /// handler through Error, not through a false value here.
        /// </summary>
        private object[] OnEndUploadToLocalFile(System.IAsyncResult result) {
            bool retVal = ((IAxGenericWebService)(this)).EndUploadToLocalFile(result);
            return new object[] {
                    retVal};
        }
        
        private void OnUploadToLocalFileCompleted(object state) {
            if ((this.UploadToLocalFileCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.UploadToLocalFileCompleted(this, new UploadToLocalFileCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UploadToLocalFileAsync(string wsPassword, string userNameSw, string passwordSw, int tipoFile, string CompressedString, string fileName, string IDNetwork) {
            this.UploadToLocalFileAsync(wsPassword, userNameSw, passwordSw, tipoFile, CompressedString, fileName, IDNetwork, null);
        }
        
        public void UploadToLocalFileAsync(string wsPassword, string userNameSw, string passwordSw, int tipoFile, string CompressedString, string fileName, string IDNetwork, object userState) {
            if ((this.onBeginUploadToLocalFileDelegate == null)) {
                this.onBeginUploadToLocalFileDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginUploadToLocalFile);
            }
            if ((this.onEndUploadToLocalFileDelegate == null)) {
                this.onEndUploadToLocalFileDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndUploadToLocalFile);
            }
            if ((this.onUploadToLocalFileCompletedDelegate == null)) {
                this.onUploadToLocalFileCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUploadToLocalFileCompleted);
            }
            // tipoFile is boxed as int at index 3, matching the int cast when the call is
            // unpacked. CompressedString is passed on unchanged.
            base.InvokeAsync(this.onBeginUploadToLocalFileDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        tipoFile,
                        CompressedString,
                        fileName,
                        IDNetwork}, this.onEndUploadToLocalFileDelegate, this.onUploadToLocalFileCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginGetMapFromCloud(string wsPassword, string userNameSw, string passwordSw, string IDNetwork, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetMapFromCloud(wsPassword, userNameSw, passwordSw, IDNetwork, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndGetMapFromCloud(System.IAsyncResult result) {
            return base.Channel.EndGetMapFromCloud(result);
        }
        
        /// <summary>
        /// GetMapFromCloud sends only the tool credentials and IDNetwork, with no end-user userName
        /// or password, so the array holds four elements.
        /// </summary>
        private System.IAsyncResult OnBeginGetMapFromCloud(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            string IDNetwork = ((string)(inValues[3]));
            return ((IAxGenericWebService)(this)).BeginGetMapFromCloud(wsPassword, userNameSw, passwordSw, IDNetwork, callback, asyncState);
        }
        
        /// <summary>
        /// The returned string goes into Results at index 0 unchanged. No parsing happens here.
        /// </summary>
        private object[] OnEndGetMapFromCloud(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndGetMapFromCloud(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetMapFromCloudCompleted(object state) {
            if ((this.GetMapFromCloudCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetMapFromCloudCompleted(this, new GetMapFromCloudCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetMapFromCloudAsync(string wsPassword, string userNameSw, string passwordSw, string IDNetwork) {
            this.GetMapFromCloudAsync(wsPassword, userNameSw, passwordSw, IDNetwork, null);
        }
        
        public void GetMapFromCloudAsync(string wsPassword, string userNameSw, string passwordSw, string IDNetwork, object userState) {
            // These are created on the first GetMapFromCloudAsync call only and reused afterwards.
            if ((this.onBeginGetMapFromCloudDelegate == null)) {
                this.onBeginGetMapFromCloudDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginGetMapFromCloud);
            }
            if ((this.onEndGetMapFromCloudDelegate == null)) {
                this.onEndGetMapFromCloudDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndGetMapFromCloud);
            }
            if ((this.onGetMapFromCloudCompletedDelegate == null)) {
                this.onGetMapFromCloudCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetMapFromCloudCompleted);
            }
            base.InvokeAsync(this.onBeginGetMapFromCloudDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        IDNetwork}, this.onEndGetMapFromCloudDelegate, this.onGetMapFromCloudCompletedDelegate, userState);
        }
        
        /// <summary>
        /// This operation takes userName and password before userNameSw and passwordSw.
        /// ReSendValidationEmail, GetNewsDetail and GetImage take them the other way round. All
        /// four are plain strings, so a call copied from one of those would compile and send them
        /// swapped.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlGetCatalogue(string wsPassword, string userName, string password, string userNameSw, string passwordSw, int type, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlGetCatalogue(wsPassword, userName, password, userNameSw, passwordSw, type, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlGetCatalogue(System.IAsyncResult result) {
            return base.Channel.EndXmlGetCatalogue(result);
        }
        
        /// <summary>
        /// Index 5 is the int type. The other five are strings read in the order userName,
        /// password, userNameSw, passwordSw, which differs from most operations in this class.
        /// </summary>
        private System.IAsyncResult OnBeginXmlGetCatalogue(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userName = ((string)(inValues[1]));
            string password = ((string)(inValues[2]));
            string userNameSw = ((string)(inValues[3]));
            string passwordSw = ((string)(inValues[4]));
            // The element must be a boxed int. XmlGetCatalogueAsync boxes its int parameter here,
            // so the cast holds as long as the order does.
            int type = ((int)(inValues[5]));
            return ((IAxGenericWebService)(this)).BeginXmlGetCatalogue(wsPassword, userName, password, userNameSw, passwordSw, type, callback, asyncState);
        }
        
        /// <summary>
        /// The string result goes into Results at index 0 unchanged.
        /// </summary>
        private object[] OnEndXmlGetCatalogue(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndXmlGetCatalogue(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// It runs on the synchronization context captured at the call. Without a handler, the
        /// catalogue string and any Error are discarded.
        /// </summary>
        private void OnXmlGetCatalogueCompleted(object state) {
            if ((this.XmlGetCatalogueCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlGetCatalogueCompleted(this, new XmlGetCatalogueCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Passes a null userState to the overload that takes one.
        /// </summary>
        public void XmlGetCatalogueAsync(string wsPassword, string userName, string password, string userNameSw, string passwordSw, int type) {
            this.XmlGetCatalogueAsync(wsPassword, userName, password, userNameSw, passwordSw, type, null);
        }
    }
}
