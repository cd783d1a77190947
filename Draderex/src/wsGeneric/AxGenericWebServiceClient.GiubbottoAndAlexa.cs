/*
 * Exposes a set of remote service operations through a client built on WCF's ClientBase, each in
 * two styles: explicit Begin/End interface methods that forward to the channel, and event-based
 * XxxAsync methods that raise an XxxCompleted event. An XxxAsync call lazily creates three cached
 * delegates and passes them with a packed argument array to ClientBase.InvokeAsync. InvokeAsync
 * runs the OnBegin delegate, which unpacks the array and calls the interface Begin method, then
 * the OnEnd delegate, which wraps the returned value in a one-element array. It then posts the
 * OnCompleted callback, which raises the public event. OpenAsync and CloseAsync follow the same
 * path for the connection itself, and the static helpers build the single supported binding and
 * address.
 */
namespace Draderex.wsGeneric {
    using System;
    
    
    public partial class AxGenericWebServiceClient : System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>, Draderex.wsGeneric.IAxGenericWebService {
        
        /// <summary>
        /// Unpacks the argument array built by CreateRelazioneAccountGiubbottoAsync strictly by
        /// position (0 wsPassword, 1 userNameSw, 2 passwordSw, 3 idAccount, 4 codGiubbotto), so
        /// both places must change together. Slot 3 is unboxed to Guid, so anything else stored
        /// there throws InvalidCastException. The call goes through the interface cast, so it
        /// reaches the explicit Begin implementation rather than this private helper.
        /// </summary>
        private System.IAsyncResult OnBeginCreateRelazioneAccountGiubbotto(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            System.Guid idAccount = ((System.Guid)(inValues[3]));
            string codGiubbotto = ((string)(inValues[4]));
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginCreateRelazioneAccountGiubbotto(wsPassword, userNameSw, passwordSw, idAccount, codGiubbotto, callback, asyncState);
        }
        
        /// <summary>
        /// InvokeAsync expects the outcome as an object array, so the single string result is
        /// placed at index 0; that array becomes e.Results in the completion callback. A fault
        /// raised by the End call is captured by InvokeAsync and reported through e.Error instead
        /// of being thrown to the caller.
        /// </summary>
        private object[] OnEndCreateRelazioneAccountGiubbotto(System.IAsyncResult result) {
            string retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndCreateRelazioneAccountGiubbotto(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Runs through the SynchronizationContext captured when InvokeAsync was called, so
        /// subscribers usually run on the thread that started the call. With no subscriber the
        /// result, including any error, is silently dropped. The state argument is always the
        /// InvokeAsyncCompletedEventArgs built by InvokeAsync, which is why the direct cast is
        /// used.
        /// </summary>
        private void OnCreateRelazioneAccountGiubbottoCompleted(object state) {
            if ((this.CreateRelazioneAccountGiubbottoCompleted != null)) {
                System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.CreateRelazioneAccountGiubbottoCompleted(this, new CreateRelazioneAccountGiubbottoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Convenience overload that passes a null userState. With a null state, several
        /// overlapping calls of this operation cannot be told apart in the completed handler.
        /// </summary>
        public void CreateRelazioneAccountGiubbottoAsync(string wsPassword, string userNameSw, string passwordSw, System.Guid idAccount, string codGiubbotto) {
            this.CreateRelazioneAccountGiubbottoAsync(wsPassword, userNameSw, passwordSw, idAccount, codGiubbotto, null);
        }
        
        /// <summary>
        /// The three delegates are created on first use and cached in instance fields, so later
        /// calls reuse them. The null checks are not synchronized; two threads racing here would
        /// each build a delegate, which is harmless because both wrap the same method.
        /// </summary>
        public void CreateRelazioneAccountGiubbottoAsync(string wsPassword, string userNameSw, string passwordSw, System.Guid idAccount, string codGiubbotto, object userState) {
            if ((this.onBeginCreateRelazioneAccountGiubbottoDelegate == null)) {
                this.onBeginCreateRelazioneAccountGiubbottoDelegate = new BeginOperationDelegate(this.OnBeginCreateRelazioneAccountGiubbotto);
            }
            if ((this.onEndCreateRelazioneAccountGiubbottoDelegate == null)) {
                this.onEndCreateRelazioneAccountGiubbottoDelegate = new EndOperationDelegate(this.OnEndCreateRelazioneAccountGiubbotto);
            }
            if ((this.onCreateRelazioneAccountGiubbottoCompletedDelegate == null)) {
                this.onCreateRelazioneAccountGiubbottoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreateRelazioneAccountGiubbottoCompleted);
            }
            // The order of values in this array defines the indexes
            // OnBeginCreateRelazioneAccountGiubbotto reads. userState is handed back unchanged in
            // the completed event arguments.
            base.InvokeAsync(this.onBeginCreateRelazioneAccountGiubbottoDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        idAccount,
                        codGiubbotto}, this.onEndCreateRelazioneAccountGiubbottoDelegate, this.onCreateRelazioneAccountGiubbottoCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Explicit interface implementation that forwards straight to the channel. Marking it
        /// EditorBrowsable Advanced keeps it out of ordinary member lists, steering callers toward
        /// DeleteRelazioneAccountGiubbottoAsync. Because it is explicit, it can only be reached
        /// through an IAxGenericWebService reference, as the private helpers below do.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginDeleteRelazioneAccountGiubbotto(string wsPassword, string userNameSw, string passwordSw, System.Guid idAccount, string codGiubbotto, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteRelazioneAccountGiubbotto(wsPassword, userNameSw, passwordSw, idAccount, codGiubbotto, callback, asyncState);
        }
        
        /// <summary>
        /// Must receive the IAsyncResult returned by the matching Begin call. Any fault from the
        /// service surfaces here as an exception when End is called, not when Begin is.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string Draderex.wsGeneric.IAxGenericWebService.EndDeleteRelazioneAccountGiubbotto(System.IAsyncResult result) {
            return base.Channel.EndDeleteRelazioneAccountGiubbotto(result);
        }
        
        /// <summary>
        /// Same layout as the create operation: Guid account at index 3 and codGiubbotto at index
        /// 4, matching the array built in DeleteRelazioneAccountGiubbottoAsync.
        /// </summary>
        private System.IAsyncResult OnBeginDeleteRelazioneAccountGiubbotto(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            System.Guid idAccount = ((System.Guid)(inValues[3]));
            string codGiubbotto = ((string)(inValues[4]));
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginDeleteRelazioneAccountGiubbotto(wsPassword, userNameSw, passwordSw, idAccount, codGiubbotto, callback, asyncState);
        }
        
        /// <summary>
        /// The string result ends up at e.Results[0] for
        /// DeleteRelazioneAccountGiubbottoCompletedEventArgs.
        /// </summary>
        private object[] OnEndDeleteRelazioneAccountGiubbotto(System.IAsyncResult result) {
            string retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndDeleteRelazioneAccountGiubbotto(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Skips the event when nobody has subscribed; otherwise it copies results, error, cancel
        /// flag and user state into the operation-specific arguments.
        /// </summary>
        private void OnDeleteRelazioneAccountGiubbottoCompleted(object state) {
            if ((this.DeleteRelazioneAccountGiubbottoCompleted != null)) {
                System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.DeleteRelazioneAccountGiubbottoCompleted(this, new DeleteRelazioneAccountGiubbottoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload with a null userState.
        /// </summary>
        public void DeleteRelazioneAccountGiubbottoAsync(string wsPassword, string userNameSw, string passwordSw, System.Guid idAccount, string codGiubbotto) {
            this.DeleteRelazioneAccountGiubbottoAsync(wsPassword, userNameSw, passwordSw, idAccount, codGiubbotto, null);
        }
        
        /// <summary>
        /// Each operation has its own trio of cached delegates, so lazy creation for one operation
        /// does not affect any other.
        /// </summary>
        public void DeleteRelazioneAccountGiubbottoAsync(string wsPassword, string userNameSw, string passwordSw, System.Guid idAccount, string codGiubbotto, object userState) {
            if ((this.onBeginDeleteRelazioneAccountGiubbottoDelegate == null)) {
                this.onBeginDeleteRelazioneAccountGiubbottoDelegate = new BeginOperationDelegate(this.OnBeginDeleteRelazioneAccountGiubbotto);
            }
            if ((this.onEndDeleteRelazioneAccountGiubbottoDelegate == null)) {
                this.onEndDeleteRelazioneAccountGiubbottoDelegate = new EndOperationDelegate(this.OnEndDeleteRelazioneAccountGiubbotto);
            }
            if ((this.onDeleteRelazioneAccountGiubbottoCompletedDelegate == null)) {
                this.onDeleteRelazioneAccountGiubbottoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteRelazioneAccountGiubbottoCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteRelazioneAccountGiubbottoDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        idAccount,
                        codGiubbotto}, this.onEndDeleteRelazioneAccountGiubbottoDelegate, this.onDeleteRelazioneAccountGiubbottoCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Unlike the create and delete operations, this one takes no account Guid, only the three
        /// leading credential strings and codGiubbotto.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginCheckCodGiubbotto(string wsPassword, string userNameSw, string passwordSw, string codGiubbotto, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCheckCodGiubbotto(wsPassword, userNameSw, passwordSw, codGiubbotto, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the service's string reply unchanged; this client does not interpret it.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string Draderex.wsGeneric.IAxGenericWebService.EndCheckCodGiubbotto(System.IAsyncResult result) {
            return base.Channel.EndCheckCodGiubbotto(result);
        }
        
        /// <summary>
        /// Four slots only: the code string sits at index 3 here, not 4, because no Guid precedes
        /// it. Copying the unpacking from a five-argument operation would read past the end of the
        /// array and throw IndexOutOfRangeException.
        /// </summary>
        private System.IAsyncResult OnBeginCheckCodGiubbotto(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            string codGiubbotto = ((string)(inValues[3]));
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginCheckCodGiubbotto(wsPassword, userNameSw, passwordSw, codGiubbotto, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the string reply as the single element expected by
        /// CheckCodGiubbottoCompletedEventArgs.
        /// </summary>
        private object[] OnEndCheckCodGiubbotto(System.IAsyncResult result) {
            string retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndCheckCodGiubbotto(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raised once per CheckCodGiubbottoAsync call, on the captured context, only when a
        /// handler is attached.
        /// </summary>
        private void OnCheckCodGiubbottoCompleted(object state) {
            if ((this.CheckCodGiubbottoCompleted != null)) {
                System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.CheckCodGiubbottoCompleted(this, new CheckCodGiubbottoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload with a null userState.
        /// </summary>
        public void CheckCodGiubbottoAsync(string wsPassword, string userNameSw, string passwordSw, string codGiubbotto) {
            this.CheckCodGiubbottoAsync(wsPassword, userNameSw, passwordSw, codGiubbotto, null);
        }
        
        /// <summary>
        /// The array built below has four elements, in the same order OnBeginCheckCodGiubbotto
        /// reads them.
        /// </summary>
        public void CheckCodGiubbottoAsync(string wsPassword, string userNameSw, string passwordSw, string codGiubbotto, object userState) {
            if ((this.onBeginCheckCodGiubbottoDelegate == null)) {
                this.onBeginCheckCodGiubbottoDelegate = new BeginOperationDelegate(this.OnBeginCheckCodGiubbotto);
            }
            if ((this.onEndCheckCodGiubbottoDelegate == null)) {
                this.onEndCheckCodGiubbottoDelegate = new EndOperationDelegate(this.OnEndCheckCodGiubbotto);
            }
            if ((this.onCheckCodGiubbottoCompletedDelegate == null)) {
                this.onCheckCodGiubbottoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCheckCodGiubbottoCompleted);
            }
            base.InvokeAsync(this.onBeginCheckCodGiubbottoDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        codGiubbotto}, this.onEndCheckCodGiubbottoDelegate, this.onCheckCodGiubbottoCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Takes two credential pairs: userNameSw and passwordSw in positions 2 and 3 after
        /// wsPassword, then userName and password. All five are plain strings, so swapping pairs
        /// compiles without complaint.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginGetInfoAccountGiubbotto(string wsPassword, string userNameSw, string passwordSw, string userName, string password, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetInfoAccountGiubbotto(wsPassword, userNameSw, passwordSw, userName, password, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string Draderex.wsGeneric.IAxGenericWebService.EndGetInfoAccountGiubbotto(System.IAsyncResult result) {
            return base.Channel.EndGetInfoAccountGiubbotto(result);
        }
        
        /// <summary>
        /// Indexes 3 and 4 hold userName and password; keeping them after the userNameSw/passwordSw
        /// pair must match GetInfoAccountGiubbottoAsync.
        /// </summary>
        private System.IAsyncResult OnBeginGetInfoAccountGiubbotto(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            string userName = ((string)(inValues[3]));
            string password = ((string)(inValues[4]));
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginGetInfoAccountGiubbotto(wsPassword, userNameSw, passwordSw, userName, password, callback, asyncState);
        }
        
        /// <summary>
        /// The string reply becomes e.Results[0] for GetInfoAccountGiubbottoCompletedEventArgs.
        /// </summary>
        private object[] OnEndGetInfoAccountGiubbotto(System.IAsyncResult result) {
            string retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndGetInfoAccountGiubbotto(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Does nothing when GetInfoAccountGiubbottoCompleted has no handlers.
        /// </summary>
        private void OnGetInfoAccountGiubbottoCompleted(object state) {
            if ((this.GetInfoAccountGiubbottoCompleted != null)) {
                System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetInfoAccountGiubbottoCompleted(this, new GetInfoAccountGiubbottoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload with a null userState.
        /// </summary>
        public void GetInfoAccountGiubbottoAsync(string wsPassword, string userNameSw, string passwordSw, string userName, string password) {
            this.GetInfoAccountGiubbottoAsync(wsPassword, userNameSw, passwordSw, userName, password, null);
        }
        
        /// <summary>
        /// Builds the five-element array in the order userName, password after the shared
        /// credential strings.
        /// </summary>
        public void GetInfoAccountGiubbottoAsync(string wsPassword, string userNameSw, string passwordSw, string userName, string password, object userState) {
            if ((this.onBeginGetInfoAccountGiubbottoDelegate == null)) {
                this.onBeginGetInfoAccountGiubbottoDelegate = new BeginOperationDelegate(this.OnBeginGetInfoAccountGiubbotto);
            }
            if ((this.onEndGetInfoAccountGiubbottoDelegate == null)) {
                this.onEndGetInfoAccountGiubbottoDelegate = new EndOperationDelegate(this.OnEndGetInfoAccountGiubbotto);
            }
            if ((this.onGetInfoAccountGiubbottoCompletedDelegate == null)) {
                this.onGetInfoAccountGiubbottoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetInfoAccountGiubbottoCompleted);
            }
            base.InvokeAsync(this.onBeginGetInfoAccountGiubbottoDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        userName,
                        password}, this.onEndGetInfoAccountGiubbottoDelegate, this.onGetInfoAccountGiubbottoCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Same parameter shape as the create and delete operations: credential strings, an account
        /// Guid, and codGiubbotto.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginGetStoricoAnomalie(string wsPassword, string userNameSw, string passwordSw, System.Guid idAccount, string codGiubbotto, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetStoricoAnomalie(wsPassword, userNameSw, passwordSw, idAccount, codGiubbotto, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the reply as one string; any structure inside it is left for the caller to
        /// parse.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string Draderex.wsGeneric.IAxGenericWebService.EndGetStoricoAnomalie(System.IAsyncResult result) {
            return base.Channel.EndGetStoricoAnomalie(result);
        }
        
        /// <summary>
        /// Guid at index 3 is unboxed; a non-Guid value there throws InvalidCastException inside
        /// InvokeAsync, which is then reported through e.Error.
        /// </summary>
        private System.IAsyncResult OnBeginGetStoricoAnomalie(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            System.Guid idAccount = ((System.Guid)(inValues[3]));
            string codGiubbotto = ((string)(inValues[4]));
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginGetStoricoAnomalie(wsPassword, userNameSw, passwordSw, idAccount, codGiubbotto, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the string reply for GetStoricoAnomalieCompletedEventArgs.
        /// </summary>
        private object[] OnEndGetStoricoAnomalie(System.IAsyncResult result) {
            string retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndGetStoricoAnomalie(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raised only if a handler is attached; results from calls made before subscribing are
        /// lost.
        /// </summary>
        private void OnGetStoricoAnomalieCompleted(object state) {
            if ((this.GetStoricoAnomalieCompleted != null)) {
                System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetStoricoAnomalieCompleted(this, new GetStoricoAnomalieCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload with a null userState.
        /// </summary>
        public void GetStoricoAnomalieAsync(string wsPassword, string userNameSw, string passwordSw, System.Guid idAccount, string codGiubbotto) {
            this.GetStoricoAnomalieAsync(wsPassword, userNameSw, passwordSw, idAccount, codGiubbotto, null);
        }
        
        /// <summary>
        /// Caches its delegates on first use and starts the call through InvokeAsync.
        /// </summary>
        public void GetStoricoAnomalieAsync(string wsPassword, string userNameSw, string passwordSw, System.Guid idAccount, string codGiubbotto, object userState) {
            if ((this.onBeginGetStoricoAnomalieDelegate == null)) {
                this.onBeginGetStoricoAnomalieDelegate = new BeginOperationDelegate(this.OnBeginGetStoricoAnomalie);
            }
            if ((this.onEndGetStoricoAnomalieDelegate == null)) {
                this.onEndGetStoricoAnomalieDelegate = new EndOperationDelegate(this.OnEndGetStoricoAnomalie);
            }
            if ((this.onGetStoricoAnomalieCompletedDelegate == null)) {
                this.onGetStoricoAnomalieCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetStoricoAnomalieCompleted);
            }
            base.InvokeAsync(this.onBeginGetStoricoAnomalieDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        idAccount,
                        codGiubbotto}, this.onEndGetStoricoAnomalieDelegate, this.onGetStoricoAnomalieCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Parameter order differs from the other operations: userName and password come right
        /// after wsPassword, before userNameSw and passwordSw, then the file name and its text. The
        /// result is a bool rather than a string.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginLoadAlexaConfigurationFileOnServer(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName, string text, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLoadAlexaConfigurationFileOnServer(wsPassword, userName, password, userNameSw, passwordSw, strFileName, text, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the service's bool reply.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool Draderex.wsGeneric.IAxGenericWebService.EndLoadAlexaConfigurationFileOnServer(System.IAsyncResult result) {
            return base.Channel.EndLoadAlexaConfigurationFileOnServer(result);
        }
        
        /// <summary>
        /// Seven slots, read in the same order as LoadAlexaConfigurationFileOnServerAsync writes
        /// them: wsPassword, userName, password, userNameSw, passwordSw, strFileName, text.
        /// </summary>
        private System.IAsyncResult OnBeginLoadAlexaConfigurationFileOnServer(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userName = ((string)(inValues[1]));
            string password = ((string)(inValues[2]));
            string userNameSw = ((string)(inValues[3]));
            string passwordSw = ((string)(inValues[4]));
            string strFileName = ((string)(inValues[5]));
            string text = ((string)(inValues[6]));
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginLoadAlexaConfigurationFileOnServer(wsPassword, userName, password, userNameSw, passwordSw, strFileName, text, callback, asyncState);
        }
        
        /// <summary>
        /// The bool is boxed into the one-element array, so e.Results[0] holds a boxed bool here
        /// rather than a string.
        /// </summary>
        private object[] OnEndLoadAlexaConfigurationFileOnServer(System.IAsyncResult result) {
            bool retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndLoadAlexaConfigurationFileOnServer(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Passes results, error, cancellation and user state into
        /// LoadAlexaConfigurationFileOnServerCompletedEventArgs when a handler exists.
        /// </summary>
        private void OnLoadAlexaConfigurationFileOnServerCompleted(object state) {
            if ((this.LoadAlexaConfigurationFileOnServerCompleted != null)) {
                System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.LoadAlexaConfigurationFileOnServerCompleted(this, new LoadAlexaConfigurationFileOnServerCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload with a null userState.
        /// </summary>
        public void LoadAlexaConfigurationFileOnServerAsync(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName, string text) {
            this.LoadAlexaConfigurationFileOnServerAsync(wsPassword, userName, password, userNameSw, passwordSw, strFileName, text, null);
        }
        
        /// <summary>
        /// The text argument travels inside the same packed array as the credentials; its size
        /// counts toward the message size limit set in GetBindingForEndpoint.
        /// </summary>
        public void LoadAlexaConfigurationFileOnServerAsync(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName, string text, object userState) {
            if ((this.onBeginLoadAlexaConfigurationFileOnServerDelegate == null)) {
                this.onBeginLoadAlexaConfigurationFileOnServerDelegate = new BeginOperationDelegate(this.OnBeginLoadAlexaConfigurationFileOnServer);
            }
            if ((this.onEndLoadAlexaConfigurationFileOnServerDelegate == null)) {
                this.onEndLoadAlexaConfigurationFileOnServerDelegate = new EndOperationDelegate(this.OnEndLoadAlexaConfigurationFileOnServer);
            }
            if ((this.onLoadAlexaConfigurationFileOnServerCompletedDelegate == null)) {
                this.onLoadAlexaConfigurationFileOnServerCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLoadAlexaConfigurationFileOnServerCompleted);
            }
            // The order here must stay aligned with the indexes read in
            // OnBeginLoadAlexaConfigurationFileOnServer.
            base.InvokeAsync(this.onBeginLoadAlexaConfigurationFileOnServerDelegate, new object[] {
                        wsPassword,
                        userName,
                        password,
                        userNameSw,
                        passwordSw,
                        strFileName,
                        text}, this.onEndLoadAlexaConfigurationFileOnServerDelegate, this.onLoadAlexaConfigurationFileOnServerCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Same argument order as the load operation minus the text: wsPassword, userName,
        /// password, userNameSw, passwordSw, strFileName.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginDeleteAlexaConfigurationFileOnServer(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDeleteAlexaConfigurationFileOnServer(wsPassword, userName, password, userNameSw, passwordSw, strFileName, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the service's bool reply.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool Draderex.wsGeneric.IAxGenericWebService.EndDeleteAlexaConfigurationFileOnServer(System.IAsyncResult result) {
            return base.Channel.EndDeleteAlexaConfigurationFileOnServer(result);
        }
        
        /// <summary>
        /// Six slots, with strFileName last at index 5.
        /// </summary>
        private System.IAsyncResult OnBeginDeleteAlexaConfigurationFileOnServer(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userName = ((string)(inValues[1]));
            string password = ((string)(inValues[2]));
            string userNameSw = ((string)(inValues[3]));
            string passwordSw = ((string)(inValues[4]));
            string strFileName = ((string)(inValues[5]));
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginDeleteAlexaConfigurationFileOnServer(wsPassword, userName, password, userNameSw, passwordSw, strFileName, callback, asyncState);
        }
        
        /// <summary>
        /// Boxes the bool reply as e.Results[0].
        /// </summary>
        private object[] OnEndDeleteAlexaConfigurationFileOnServer(System.IAsyncResult result) {
            bool retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndDeleteAlexaConfigurationFileOnServer(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raised on the captured context only when DeleteAlexaConfigurationFileOnServerCompleted
        /// has subscribers.
        /// </summary>
        private void OnDeleteAlexaConfigurationFileOnServerCompleted(object state) {
            if ((this.DeleteAlexaConfigurationFileOnServerCompleted != null)) {
                System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.DeleteAlexaConfigurationFileOnServerCompleted(this, new DeleteAlexaConfigurationFileOnServerCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload with a null userState.
        /// </summary>
        public void DeleteAlexaConfigurationFileOnServerAsync(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName) {
            this.DeleteAlexaConfigurationFileOnServerAsync(wsPassword, userName, password, userNameSw, passwordSw, strFileName, null);
        }
        
        /// <summary>
        /// Caches the three delegates, then starts the call with a six-element array.
        /// </summary>
        public void DeleteAlexaConfigurationFileOnServerAsync(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName, object userState) {
            if ((this.onBeginDeleteAlexaConfigurationFileOnServerDelegate == null)) {
                this.onBeginDeleteAlexaConfigurationFileOnServerDelegate = new BeginOperationDelegate(this.OnBeginDeleteAlexaConfigurationFileOnServer);
            }
            if ((this.onEndDeleteAlexaConfigurationFileOnServerDelegate == null)) {
                this.onEndDeleteAlexaConfigurationFileOnServerDelegate = new EndOperationDelegate(this.OnEndDeleteAlexaConfigurationFileOnServer);
            }
            if ((this.onDeleteAlexaConfigurationFileOnServerCompletedDelegate == null)) {
                this.onDeleteAlexaConfigurationFileOnServerCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDeleteAlexaConfigurationFileOnServerCompleted);
            }
            base.InvokeAsync(this.onBeginDeleteAlexaConfigurationFileOnServerDelegate, new object[] {
                        wsPassword,
                        userName,
                        password,
                        userNameSw,
                        passwordSw,
                        strFileName}, this.onEndDeleteAlexaConfigurationFileOnServerDelegate, this.onDeleteAlexaConfigurationFileOnServerCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Opening takes no arguments, so inValues is ignored. The call goes to the
        /// ICommunicationObject implementation of ClientBase, which opens the underlying channel.
        /// </summary>
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        /// <summary>
        /// Returns null because opening produces no result values; InvokeAsync accepts that as an
        /// empty result.
        /// </summary>
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        /// <summary>
        /// Uses plain AsyncCompletedEventArgs because there is no result to carry, only error,
        /// cancellation and user state.
        /// </summary>
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload with a null userState.
        /// </summary>
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        /// <summary>
        /// Same lazy-delegate pattern as the service operations, with null in place of an argument
        /// array.
        /// </summary>
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            // A failed open is not thrown here; it arrives later as e.Error in OpenCompleted.
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Closes the connection through the ICommunicationObject implementation; inValues is
        /// unused.
        /// </summary>
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        /// <summary>
        /// Returns null because closing yields no result.
        /// </summary>
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        /// <summary>
        /// Reports only error, cancellation and user state, since there is no result value.
        /// </summary>
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Draderex.wsGeneric.IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload with a null userState.
        /// </summary>
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        /// <summary>
        /// Once the close completes, the client object cannot be reopened; a new client is needed
        /// for further calls.
        /// </summary>
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            // Passes null for the arguments because closing needs none.
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Supplies the object that ClientBase hands back as base.Channel, which every explicit
        /// Begin/End method above forwards to.
        /// </summary>
        protected override Draderex.wsGeneric.IAxGenericWebService CreateChannel() {
            return new AxGenericWebServiceClientChannel(this);
        }
        
        /// <summary>
        /// Only one endpoint configuration is recognized; any other EndpointConfiguration value
        /// throws InvalidOperationException with its name in the message.
        /// </summary>
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_IAxGenericWebService)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                // Raises both size limits from the 65536-byte defaults to int.MaxValue, so large
                // replies or uploaded file text are not rejected by the binding. MaxBufferSize
                // cannot exceed MaxReceivedMessageSize, so the two are set together.
                result.MaxBufferSize = int.MaxValue;
                result.MaxReceivedMessageSize = int.MaxValue;
                // Transport security makes the binding require an https address, which matches the
                // address returned by GetEndpointAddress; an http address would be rejected.
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            // Reached only for a value other than the single known configuration, for example an
            // integer cast to EndpointConfiguration.
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        /// <summary>
        /// Maps the single known configuration to a fixed address compiled into the client; other
        /// values throw like GetBindingForEndpoint.
        /// </summary>
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EndpointConfiguration.BasicHttpBinding_IAxGenericWebService)) {
                // The scheme must stay https to agree with the Transport security mode set on the
                // binding.
                return new System.ServiceModel.EndpointAddress("https://www.srv.service.example/AppBLLPlus/ws/AxGenericWebService/AxGenericWebService.svc");
            }
            // Same failure as in GetBindingForEndpoint for an unknown configuration.
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        /// <summary>
        /// The default binding is always the one built for the single known configuration.
        /// </summary>
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return AxGenericWebServiceClient.GetBindingForEndpoint(EndpointConfiguration.BasicHttpBinding_IAxGenericWebService);
        }
        
        /// <summary>
        /// The default address is likewise the fixed address of the single known configuration, so
        /// the default binding and address always agree.
        /// </summary>
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return AxGenericWebServiceClient.GetEndpointAddress(EndpointConfiguration.BasicHttpBinding_IAxGenericWebService);
        }
    }
}
