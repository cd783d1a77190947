/*
 * Exposes the network-configuration, compressed SQL command and subscription operations of the
 * IAxGenericWebService contract through WCF ClientBase, in two call styles. The first style is
 * explicit Begin/End interface members that forward straight to the channel. The second is
 * event-based *Async methods for callers that want a completion event. Each event-based call packs
 * its arguments into an object array and hands ClientBase.InvokeAsync three delegates that are
 * created lazily and cached in fields. The begin handler unpacks the array by position and calls
 * the explicit Begin member, the end handler wraps the reply in a one-element array, and the
 * completion handler raises the matching *Completed event on the synchronization context that
 * InvokeAsync captured. Arguments are matched only by position, so each Async method and its
 * OnBegin handler must agree index by index.
 */
namespace Draderex.wsGeneric {
    public partial class AxGenericWebServiceClient : System.ServiceModel.ClientBase<IAxGenericWebService>, IAxGenericWebService {
        /// <summary>
        /// Completion callback for XmlGetConfigurazioneRete. InvokeAsync posts it with the
        /// InvokeAsyncCompletedEventArgs built from the end handler's result or from the exception
        /// it caught, so this method sees the outcome of the whole call rather than a raw
        /// IAsyncResult.
        /// </summary>
        private void OnXmlGetConfigurazioneReteCompleted(object state) {
            // With no subscriber the outcome, including any error, is dropped silently; nothing is
            // thrown back to whoever called XmlGetConfigurazioneReteAsync.
            if ((this.XmlGetConfigurazioneReteCompleted != null)) {
                // The state object is the args instance that ClientBase built for this operation,
                // so the cast matches what InvokeAsync posts.
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                // Results, Error, Cancelled and UserState are copied into the operation-specific
                // args type, so subscribers receive a typed event; UserState is whatever object
                // the caller passed to the Async overload.
                this.XmlGetConfigurazioneReteCompleted(this, new XmlGetConfigurazioneReteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Convenience overload that passes a null userState; every call made this way carries the
        /// same null UserState, so subscribers cannot tell such calls apart by it.
        /// </summary>
        public void XmlGetConfigurazioneReteAsync(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string userName, string password, string userNameSw, string passwordSw) {
            this.XmlGetConfigurazioneReteAsync(wsPassword, idConfigurazioneRete, userName, password, userNameSw, passwordSw, null);
        }

        /// <summary>
        /// Starts XmlGetConfigurazioneRete without blocking: the method returns once the request is
        /// handed to InvokeAsync, and the reply arrives only through
        /// XmlGetConfigurazioneReteCompleted.
        /// </summary>
        public void XmlGetConfigurazioneReteAsync(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string userName, string password, string userNameSw, string passwordSw, object userState) {
            // Each of the three delegates is created on first use and kept in a field, so later
            // calls reuse the same instances instead of allocating new ones.
            if ((this.onBeginXmlGetConfigurazioneReteDelegate == null)) {
                this.onBeginXmlGetConfigurazioneReteDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlGetConfigurazioneRete);
            }
            if ((this.onEndXmlGetConfigurazioneReteDelegate == null)) {
                this.onEndXmlGetConfigurazioneReteDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlGetConfigurazioneRete);
            }
            // SendOrPostCallback is the delegate type ClientBase posts to the captured context,
            // which is why the completion handler takes a plain object state.
            if ((this.onXmlGetConfigurazioneReteCompletedDelegate == null)) {
                this.onXmlGetConfigurazioneReteCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlGetConfigurazioneReteCompleted);
            }
            // The order of this array is the contract with OnBeginXmlGetConfigurazioneRete, which
            // reads the values back by index. For example, idConfigurazioneRete must stay at index
            // 1 and passwordSw at index 5. A null Guid? is boxed here as a null reference.
            base.InvokeAsync(this.onBeginXmlGetConfigurazioneReteDelegate, new object[] {
                        wsPassword,
                        idConfigurazioneRete,
                        userName,
                        password,
                        userNameSw,
                        passwordSw}, this.onEndXmlGetConfigurazioneReteDelegate, this.onXmlGetConfigurazioneReteCompletedDelegate, userState);
        }

        /// <summary>
        /// Explicit interface member marked Advanced so editors hide it from ordinary completion
        /// lists; the caller keeps the returned IAsyncResult and must pass it to
        /// EndXmlSetConfigurazioneRete to obtain the reply.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlSetConfigurazioneRete(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string fileConfigurazione, string networkName, System.Nullable<System.DateTime> dataOperazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
            // Forwards every argument, callback and asyncState included, unchanged to the channel
            // that ClientBase exposes; nothing is validated or converted on the client side.
            return base.Channel.BeginXmlSetConfigurazioneRete(wsPassword, idConfigurazioneRete, fileConfigurazione, networkName, dataOperazione, dataInizioValidita, dataFineValidita, tipoPermesso, 
                        userName, password, userNameSw, passwordSw, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlSetConfigurazioneRete(System.IAsyncResult result) {
            // Completes the call on the channel and returns the service's string reply; a service
            // fault is thrown from this End call.
            return base.Channel.EndXmlSetConfigurazioneRete(result);
        }

        /// <summary>
        /// Begin handler given to InvokeAsync. It unpacks the twelve values that
        /// XmlSetConfigurazioneReteAsync packed and starts the call through the explicit interface
        /// member, so both call styles share one channel path.
        /// </summary>
        private System.IAsyncResult OnBeginXmlSetConfigurazioneRete(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            // Unboxing a null slot to Nullable<T> yields a null value, so callers may pass null
            // for any of the nullable Guid, DateTime and int arguments.
            System.Nullable<System.Guid> idConfigurazioneRete = ((System.Nullable<System.Guid>)(inValues[1]));
            string fileConfigurazione = ((string)(inValues[2]));
            string networkName = ((string)(inValues[3]));
            System.Nullable<System.DateTime> dataOperazione = ((System.Nullable<System.DateTime>)(inValues[4]));
            System.Nullable<System.DateTime> dataInizioValidita = ((System.Nullable<System.DateTime>)(inValues[5]));
            System.Nullable<System.DateTime> dataFineValidita = ((System.Nullable<System.DateTime>)(inValues[6]));
            System.Nullable<int> tipoPermesso = ((System.Nullable<int>)(inValues[7]));
            string userName = ((string)(inValues[8]));
            string password = ((string)(inValues[9]));
            string userNameSw = ((string)(inValues[10]));
            string passwordSw = ((string)(inValues[11]));
            // The cast to the interface is required because Begin is implemented explicitly and
            // cannot be reached through this otherwise.
            return ((IAxGenericWebService)(this)).BeginXmlSetConfigurazioneRete(wsPassword, idConfigurazioneRete, fileConfigurazione, networkName, dataOperazione, dataInizioValidita, dataFineValidita, tipoPermesso, userName, password, userNameSw, passwordSw, callback, asyncState);
        }

        /// <summary>
        /// End handler: completes the call and wraps the single string reply in a one-element
        /// array, which ClientBase later delivers to the completion callback as Results.
        /// </summary>
        private object[] OnEndXmlSetConfigurazioneRete(System.IAsyncResult result) {
            // If the service faulted, the exception raised here is caught by InvokeAsync and
            // delivered in Error instead of propagating to the caller.
            string retVal = ((IAxGenericWebService)(this)).EndXmlSetConfigurazioneRete(result);
            return new object[] {
                    retVal};
        }

        /// <summary>
        /// Raises XmlSetConfigurazioneReteCompleted on the context that was captured when the call
        /// began, e.g. a UI thread when the call was started from one.
        /// </summary>
        private void OnXmlSetConfigurazioneReteCompleted(object state) {
            // A call started while no handler is attached finishes without any notification, even
            // on error.
            if ((this.XmlSetConfigurazioneReteCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlSetConfigurazioneReteCompleted(this, new XmlSetConfigurazioneReteCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Overload without userState, forwarding null to the full overload.
        /// </summary>
        public void XmlSetConfigurazioneReteAsync(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string fileConfigurazione, string networkName, System.Nullable<System.DateTime> dataOperazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, string userName, string password, string userNameSw, string passwordSw) {
            this.XmlSetConfigurazioneReteAsync(wsPassword, idConfigurazioneRete, fileConfigurazione, networkName, dataOperazione, dataInizioValidita, dataFineValidita, tipoPermesso, userName, password, userNameSw, passwordSw, null);
        }

        /// <summary>
        /// Event-based entry for XmlSetConfigurazioneRete. It returns at once; the string reply, an
        /// error or a cancellation arrives later through XmlSetConfigurazioneReteCompleted together
        /// with userState.
        /// </summary>
        public void XmlSetConfigurazioneReteAsync(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string fileConfigurazione, string networkName, System.Nullable<System.DateTime> dataOperazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, string userName, string password, string userNameSw, string passwordSw, object userState) {
            // These cached delegates bind this operation to OnBeginXmlSetConfigurazioneRete,
            // OnEndXmlSetConfigurazioneRete and OnXmlSetConfigurazioneReteCompleted; pointing one
            // at another operation's handler would mix up argument layouts or events.
            if ((this.onBeginXmlSetConfigurazioneReteDelegate == null)) {
                this.onBeginXmlSetConfigurazioneReteDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlSetConfigurazioneRete);
            }
            if ((this.onEndXmlSetConfigurazioneReteDelegate == null)) {
                this.onEndXmlSetConfigurazioneReteDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlSetConfigurazioneRete);
            }
            if ((this.onXmlSetConfigurazioneReteCompletedDelegate == null)) {
                this.onXmlSetConfigurazioneReteCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlSetConfigurazioneReteCompleted);
            }
            // Twelve values in a fixed order: dataOperazione, dataInizioValidita and
            // dataFineValidita at indexes 4, 5 and 6, tipoPermesso at 7, then the four credential
            // strings at 8 to 11, exactly the positions OnBeginXmlSetConfigurazioneRete reads.
            base.InvokeAsync(this.onBeginXmlSetConfigurazioneReteDelegate, new object[] {
                        wsPassword,
                        idConfigurazioneRete,
                        fileConfigurazione,
                        networkName,
                        dataOperazione,
                        dataInizioValidita,
                        dataFineValidita,
                        tipoPermesso,
                        userName,
                        password,
                        userNameSw,
                        passwordSw}, this.onEndXmlSetConfigurazioneReteDelegate, this.onXmlSetConfigurazioneReteCompletedDelegate, userState);
        }

        /// <summary>
        /// Compressed-get variant taking the same six inputs as XmlGetConfigurazioneRete. The
        /// string reply is returned by EndXmlGetConfigurazioneReteCompression as the channel yields
        /// it, with no decompression in this client.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlGetConfigurazioneReteCompression(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
            // Pure pass-through to the channel, so any handling of the compressed form lies
            // outside this class.
            return base.Channel.BeginXmlGetConfigurazioneReteCompression(wsPassword, idConfigurazioneRete, userName, password, userNameSw, passwordSw, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlGetConfigurazioneReteCompression(System.IAsyncResult result) {
            // Returns the compressed-get reply string exactly as the channel produced it.
            return base.Channel.EndXmlGetConfigurazioneReteCompression(result);
        }

        /// <summary>
        /// Reads the six values back in the order XmlGetConfigurazioneReteCompressionAsync stored
        /// them, indexes 0 to 5, with userName at 2.
        /// </summary>
        private System.IAsyncResult OnBeginXmlGetConfigurazioneReteCompression(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            System.Nullable<System.Guid> idConfigurazioneRete = ((System.Nullable<System.Guid>)(inValues[1]));
            string userName = ((string)(inValues[2]));
            string password = ((string)(inValues[3]));
            string userNameSw = ((string)(inValues[4]));
            string passwordSw = ((string)(inValues[5]));
            return ((IAxGenericWebService)(this)).BeginXmlGetConfigurazioneReteCompression(wsPassword, idConfigurazioneRete, userName, password, userNameSw, passwordSw, callback, asyncState);
        }

        /// <summary>
        /// Wraps the string reply as the sole element of Results for the completion callback.
        /// </summary>
        private object[] OnEndXmlGetConfigurazioneReteCompression(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndXmlGetConfigurazioneReteCompression(result);
            return new object[] {
                    retVal};
        }

        /// <summary>
        /// Completion callback for the compressed get. It has its own event, so subscribers of
        /// XmlGetConfigurazioneReteCompleted never see these results.
        /// </summary>
        private void OnXmlGetConfigurazioneReteCompressionCompleted(object state) {
            if ((this.XmlGetConfigurazioneReteCompressionCompleted != null)) {
                // The posted state is the ClientBase args for this call, carrying the reply array
                // or the error.
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlGetConfigurazioneReteCompressionCompleted(this, new XmlGetConfigurazioneReteCompressionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Same call with a null userState.
        /// </summary>
        public void XmlGetConfigurazioneReteCompressionAsync(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string userName, string password, string userNameSw, string passwordSw) {
            this.XmlGetConfigurazioneReteCompressionAsync(wsPassword, idConfigurazioneRete, userName, password, userNameSw, passwordSw, null);
        }

        /// <summary>
        /// Event-based compressed get. It is built the same way as XmlGetConfigurazioneReteAsync
        /// but bound to its own three cached delegates.
        /// </summary>
        public void XmlGetConfigurazioneReteCompressionAsync(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string userName, string password, string userNameSw, string passwordSw, object userState) {
            if ((this.onBeginXmlGetConfigurazioneReteCompressionDelegate == null)) {
                this.onBeginXmlGetConfigurazioneReteCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlGetConfigurazioneReteCompression);
            }
            if ((this.onEndXmlGetConfigurazioneReteCompressionDelegate == null)) {
                this.onEndXmlGetConfigurazioneReteCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlGetConfigurazioneReteCompression);
            }
            if ((this.onXmlGetConfigurazioneReteCompressionCompletedDelegate == null)) {
                this.onXmlGetConfigurazioneReteCompressionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlGetConfigurazioneReteCompressionCompleted);
            }
            // Same six-slot layout as the uncompressed get; changing it here requires the same
            // change in OnBeginXmlGetConfigurazioneReteCompression.
            base.InvokeAsync(this.onBeginXmlGetConfigurazioneReteCompressionDelegate, new object[] {
                        wsPassword,
                        idConfigurazioneRete,
                        userName,
                        password,
                        userNameSw,
                        passwordSw}, this.onEndXmlGetConfigurazioneReteCompressionDelegate, this.onXmlGetConfigurazioneReteCompressionCompletedDelegate, userState);
        }

        /// <summary>
        /// Compressed-set variant with the same twelve parameters as XmlSetConfigurazioneRete,
        /// except that the configuration travels as fileConfigurazioneCompressed.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlSetConfigurazioneReteCompression(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string fileConfigurazioneCompressed, string networkName, System.Nullable<System.DateTime> dataOperazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
            // The compressed content is forwarded untouched; any compression must already have
            // been applied by the caller.
            return base.Channel.BeginXmlSetConfigurazioneReteCompression(wsPassword, idConfigurazioneRete, fileConfigurazioneCompressed, networkName, dataOperazione, dataInizioValidita, dataFineValidita, tipoPermesso, 
                        userName, password, userNameSw, passwordSw, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlSetConfigurazioneReteCompression(System.IAsyncResult result) {
            // Returns the service's string reply for the compressed set; a fault is thrown here.
            return base.Channel.EndXmlSetConfigurazioneReteCompression(result);
        }

        /// <summary>
        /// Unpacks twelve values at the same positions as OnBeginXmlSetConfigurazioneRete, with
        /// index 2 now holding the compressed configuration string.
        /// </summary>
        private System.IAsyncResult OnBeginXmlSetConfigurazioneReteCompression(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            System.Nullable<System.Guid> idConfigurazioneRete = ((System.Nullable<System.Guid>)(inValues[1]));
            string fileConfigurazioneCompressed = ((string)(inValues[2]));
            string networkName = ((string)(inValues[3]));
            System.Nullable<System.DateTime> dataOperazione = ((System.Nullable<System.DateTime>)(inValues[4]));
            System.Nullable<System.DateTime> dataInizioValidita = ((System.Nullable<System.DateTime>)(inValues[5]));
            System.Nullable<System.DateTime> dataFineValidita = ((System.Nullable<System.DateTime>)(inValues[6]));
            System.Nullable<int> tipoPermesso = ((System.Nullable<int>)(inValues[7]));
            string userName = ((string)(inValues[8]));
            string password = ((string)(inValues[9]));
            string userNameSw = ((string)(inValues[10]));
            string passwordSw = ((string)(inValues[11]));
            return ((IAxGenericWebService)(this)).BeginXmlSetConfigurazioneReteCompression(wsPassword, idConfigurazioneRete, fileConfigurazioneCompressed, networkName, dataOperazione, dataInizioValidita, dataFineValidita, tipoPermesso, userName, password, userNameSw, passwordSw, callback, asyncState);
        }

        /// <summary>
        /// One-element Results array holding the string reply of the compressed set.
        /// </summary>
        private object[] OnEndXmlSetConfigurazioneReteCompression(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndXmlSetConfigurazioneReteCompression(result);
            return new object[] {
                    retVal};
        }

        /// <summary>
        /// Raises XmlSetConfigurazioneReteCompressionCompleted only when a handler is attached.
        /// </summary>
        private void OnXmlSetConfigurazioneReteCompressionCompleted(object state) {
            if ((this.XmlSetConfigurazioneReteCompressionCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlSetConfigurazioneReteCompressionCompleted(this, new XmlSetConfigurazioneReteCompressionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Forwards with a null userState.
        /// </summary>
        public void XmlSetConfigurazioneReteCompressionAsync(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string fileConfigurazioneCompressed, string networkName, System.Nullable<System.DateTime> dataOperazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, string userName, string password, string userNameSw, string passwordSw) {
            this.XmlSetConfigurazioneReteCompressionAsync(wsPassword, idConfigurazioneRete, fileConfigurazioneCompressed, networkName, dataOperazione, dataInizioValidita, dataFineValidita, tipoPermesso, userName, password, userNameSw, passwordSw, null);
        }

        /// <summary>
        /// Event-based compressed set. It returns immediately, and the outcome is reported only
        /// through XmlSetConfigurazioneReteCompressionCompleted.
        /// </summary>
        public void XmlSetConfigurazioneReteCompressionAsync(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string fileConfigurazioneCompressed, string networkName, System.Nullable<System.DateTime> dataOperazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, string userName, string password, string userNameSw, string passwordSw, object userState) {
            if ((this.onBeginXmlSetConfigurazioneReteCompressionDelegate == null)) {
                this.onBeginXmlSetConfigurazioneReteCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlSetConfigurazioneReteCompression);
            }
            if ((this.onEndXmlSetConfigurazioneReteCompressionDelegate == null)) {
                this.onEndXmlSetConfigurazioneReteCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlSetConfigurazioneReteCompression);
            }
            if ((this.onXmlSetConfigurazioneReteCompressionCompletedDelegate == null)) {
                this.onXmlSetConfigurazioneReteCompressionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlSetConfigurazioneReteCompressionCompleted);
            }
            // The layout matches the non-compressed set slot for slot, e.g. tipoPermesso at 7 and
            // passwordSw at 11.
            base.InvokeAsync(this.onBeginXmlSetConfigurazioneReteCompressionDelegate, new object[] {
                        wsPassword,
                        idConfigurazioneRete,
                        fileConfigurazioneCompressed,
                        networkName,
                        dataOperazione,
                        dataInizioValidita,
                        dataFineValidita,
                        tipoPermesso,
                        userName,
                        password,
                        userNameSw,
                        passwordSw}, this.onEndXmlSetConfigurazioneReteCompressionDelegate, this.onXmlSetConfigurazioneReteCompressionCompletedDelegate, userState);
        }

        /// <summary>
        /// The v2 compressed set drops dataOperazione and adds idParent, so its twelve-value layout
        /// differs from the other set operations even though the count is the same.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlSetConfigurazioneReteCompression_v2(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string fileConfigurazioneCompressed, string networkName, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, System.Nullable<System.Guid> idParent, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
            // Forwards idParent in eighth position, after tipoPermesso, matching the contract's
            // parameter order.
            return base.Channel.BeginXmlSetConfigurazioneReteCompression_v2(wsPassword, idConfigurazioneRete, fileConfigurazioneCompressed, networkName, dataInizioValidita, dataFineValidita, tipoPermesso, idParent, 
                        userName, password, userNameSw, passwordSw, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlSetConfigurazioneReteCompression_v2(System.IAsyncResult result) {
            // Returns the v2 reply string; like the other End members, this is where a fault from
            // the service appears.
            return base.Channel.EndXmlSetConfigurazioneReteCompression_v2(result);
        }

        /// <summary>
        /// The positions here differ from the non-v2 handler: dataInizioValidita sits at index 4
        /// instead of 5, and index 7 holds idParent rather than tipoPermesso.
        /// </summary>
        private System.IAsyncResult OnBeginXmlSetConfigurazioneReteCompression_v2(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            System.Nullable<System.Guid> idConfigurazioneRete = ((System.Nullable<System.Guid>)(inValues[1]));
            string fileConfigurazioneCompressed = ((string)(inValues[2]));
            string networkName = ((string)(inValues[3]));
            System.Nullable<System.DateTime> dataInizioValidita = ((System.Nullable<System.DateTime>)(inValues[4]));
            System.Nullable<System.DateTime> dataFineValidita = ((System.Nullable<System.DateTime>)(inValues[5]));
            // Reading index 7 as int? would throw InvalidCastException whenever a Guid is present,
            // so this handler must not be copied from the non-v2 one unchanged.
            System.Nullable<int> tipoPermesso = ((System.Nullable<int>)(inValues[6]));
            System.Nullable<System.Guid> idParent = ((System.Nullable<System.Guid>)(inValues[7]));
            string userName = ((string)(inValues[8]));
            string password = ((string)(inValues[9]));
            string userNameSw = ((string)(inValues[10]));
            string passwordSw = ((string)(inValues[11]));
            return ((IAxGenericWebService)(this)).BeginXmlSetConfigurazioneReteCompression_v2(wsPassword, idConfigurazioneRete, fileConfigurazioneCompressed, networkName, dataInizioValidita, dataFineValidita, tipoPermesso, idParent, userName, password, userNameSw, passwordSw, callback, asyncState);
        }

        /// <summary>
        /// Wraps the v2 string reply into the one-element Results array.
        /// </summary>
        private object[] OnEndXmlSetConfigurazioneReteCompression_v2(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndXmlSetConfigurazioneReteCompression_v2(result);
            return new object[] {
                    retVal};
        }

        /// <summary>
        /// Completion callback for v2; it uses its own event and args type, separate from the
        /// non-v2 compressed set.
        /// </summary>
        private void OnXmlSetConfigurazioneReteCompression_v2Completed(object state) {
            if ((this.XmlSetConfigurazioneReteCompression_v2Completed != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlSetConfigurazioneReteCompression_v2Completed(this, new XmlSetConfigurazioneReteCompression_v2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Null-userState overload for the v2 compressed set.
        /// </summary>
        public void XmlSetConfigurazioneReteCompression_v2Async(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string fileConfigurazioneCompressed, string networkName, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, System.Nullable<System.Guid> idParent, string userName, string password, string userNameSw, string passwordSw) {
            this.XmlSetConfigurazioneReteCompression_v2Async(wsPassword, idConfigurazioneRete, fileConfigurazioneCompressed, networkName, dataInizioValidita, dataFineValidita, tipoPermesso, idParent, userName, password, userNameSw, passwordSw, null);
        }

        /// <summary>
        /// Event-based v2 compressed set, with its own lazily cached begin, end and completion
        /// delegates.
        /// </summary>
        public void XmlSetConfigurazioneReteCompression_v2Async(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string fileConfigurazioneCompressed, string networkName, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, System.Nullable<System.Guid> idParent, string userName, string password, string userNameSw, string passwordSw, object userState) {
            if ((this.onBeginXmlSetConfigurazioneReteCompression_v2Delegate == null)) {
                this.onBeginXmlSetConfigurazioneReteCompression_v2Delegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlSetConfigurazioneReteCompression_v2);
            }
            if ((this.onEndXmlSetConfigurazioneReteCompression_v2Delegate == null)) {
                this.onEndXmlSetConfigurazioneReteCompression_v2Delegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlSetConfigurazioneReteCompression_v2);
            }
            if ((this.onXmlSetConfigurazioneReteCompression_v2CompletedDelegate == null)) {
                this.onXmlSetConfigurazioneReteCompression_v2CompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlSetConfigurazioneReteCompression_v2Completed);
            }
            // Order written here is the one OnBeginXmlSetConfigurazioneReteCompression_v2 expects:
            // tipoPermesso at 6, idParent at 7, credentials at 8 to 11.
            base.InvokeAsync(this.onBeginXmlSetConfigurazioneReteCompression_v2Delegate, new object[] {
                        wsPassword,
                        idConfigurazioneRete,
                        fileConfigurazioneCompressed,
                        networkName,
                        dataInizioValidita,
                        dataFineValidita,
                        tipoPermesso,
                        idParent,
                        userName,
                        password,
                        userNameSw,
                        passwordSw}, this.onEndXmlSetConfigurazioneReteCompression_v2Delegate, this.onXmlSetConfigurazioneReteCompression_v2CompletedDelegate, userState);
        }

        /// <summary>
        /// Sends a compressed SQL command string together with credentials and four device and
        /// software descriptors (deviceCode, deviceType, swName, swVersion).
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlLaunchSqlCommandCompression(string wsPassword, string sqlCommandCompressed, string userName, string password, string userNameSw, string passwordSw, string deviceCode, string deviceType, string swName, string swVersion, System.AsyncCallback callback, object asyncState) {
            // The command string is passed straight to the channel; this client neither inspects
            // nor alters it.
            return base.Channel.BeginXmlLaunchSqlCommandCompression(wsPassword, sqlCommandCompressed, userName, password, userNameSw, passwordSw, deviceCode, deviceType, swName, swVersion, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlLaunchSqlCommandCompression(System.IAsyncResult result) {
            // Returns the string reply for the command call; faults surface here.
            return base.Channel.EndXmlLaunchSqlCommandCompression(result);
        }

        /// <summary>
        /// Ten values, indexes 0 to 9; the four device and software strings follow the four
        /// credential strings.
        /// </summary>
        private System.IAsyncResult OnBeginXmlLaunchSqlCommandCompression(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string sqlCommandCompressed = ((string)(inValues[1]));
            string userName = ((string)(inValues[2]));
            string password = ((string)(inValues[3]));
            string userNameSw = ((string)(inValues[4]));
            string passwordSw = ((string)(inValues[5]));
            string deviceCode = ((string)(inValues[6]));
            string deviceType = ((string)(inValues[7]));
            string swName = ((string)(inValues[8]));
            string swVersion = ((string)(inValues[9]));
            // Starts the call through the explicit interface member, so the event-based and
            // Begin/End styles reach the channel the same way.
            return ((IAxGenericWebService)(this)).BeginXmlLaunchSqlCommandCompression(wsPassword, sqlCommandCompressed, userName, password, userNameSw, passwordSw, deviceCode, deviceType, swName, swVersion, callback, asyncState);
        }

        /// <summary>
        /// Wraps the command call's string reply as the only element of Results.
        /// </summary>
        private object[] OnEndXmlLaunchSqlCommandCompression(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndXmlLaunchSqlCommandCompression(result);
            return new object[] {
                    retVal};
        }

        /// <summary>
        /// Raises XmlLaunchSqlCommandCompressionCompleted with the reply or error, on the captured
        /// context.
        /// </summary>
        private void OnXmlLaunchSqlCommandCompressionCompleted(object state) {
            if ((this.XmlLaunchSqlCommandCompressionCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlLaunchSqlCommandCompressionCompleted(this, new XmlLaunchSqlCommandCompressionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Forwards with a null userState.
        /// </summary>
        public void XmlLaunchSqlCommandCompressionAsync(string wsPassword, string sqlCommandCompressed, string userName, string password, string userNameSw, string passwordSw, string deviceCode, string deviceType, string swName, string swVersion) {
            this.XmlLaunchSqlCommandCompressionAsync(wsPassword, sqlCommandCompressed, userName, password, userNameSw, passwordSw, deviceCode, deviceType, swName, swVersion, null);
        }

        /// <summary>
        /// Event-based entry for the compressed command call, returning before the service answers.
        /// </summary>
        public void XmlLaunchSqlCommandCompressionAsync(string wsPassword, string sqlCommandCompressed, string userName, string password, string userNameSw, string passwordSw, string deviceCode, string deviceType, string swName, string swVersion, object userState) {
            if ((this.onBeginXmlLaunchSqlCommandCompressionDelegate == null)) {
                this.onBeginXmlLaunchSqlCommandCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlLaunchSqlCommandCompression);
            }
            if ((this.onEndXmlLaunchSqlCommandCompressionDelegate == null)) {
                this.onEndXmlLaunchSqlCommandCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlLaunchSqlCommandCompression);
            }
            if ((this.onXmlLaunchSqlCommandCompressionCompletedDelegate == null)) {
                this.onXmlLaunchSqlCommandCompressionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlLaunchSqlCommandCompressionCompleted);
            }
            // Ten-slot layout that OnBeginXmlLaunchSqlCommandCompression reads back, e.g.
            // swVersion last at index 9.
            base.InvokeAsync(this.onBeginXmlLaunchSqlCommandCompressionDelegate, new object[] {
                        wsPassword,
                        sqlCommandCompressed,
                        userName,
                        password,
                        userNameSw,
                        passwordSw,
                        deviceCode,
                        deviceType,
                        swName,
                        swVersion}, this.onEndXmlLaunchSqlCommandCompressionDelegate, this.onXmlLaunchSqlCommandCompressionCompletedDelegate, userState);
        }

        /// <summary>
        /// The subscription call differs from the others: it takes IDUtente instead of userName and
        /// password, plus a short operationType, and its reply is an int rather than a string.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginSubscriptionManage(string wsPassword, string beaconList, string IDUtente, string userNameSw, string passwordSw, short operationType, System.AsyncCallback callback, object asyncState) {
            // All six inputs plus callback and asyncState go to the channel unchanged.
            return base.Channel.BeginSubscriptionManage(wsPassword, beaconList, IDUtente, userNameSw, passwordSw, operationType, callback, asyncState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IAxGenericWebService.EndSubscriptionManage(System.IAsyncResult result) {
            // Returns the int reply as produced by the channel; this client leaves its
            // interpretation to the caller.
            return base.Channel.EndSubscriptionManage(result);
        }

        /// <summary>
        /// Unpacks six values: four strings at 0 to 4 and operationType at 5.
        /// </summary>
        private System.IAsyncResult OnBeginSubscriptionManage(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string beaconList = ((string)(inValues[1]));
            string IDUtente = ((string)(inValues[2]));
            string userNameSw = ((string)(inValues[3]));
            string passwordSw = ((string)(inValues[4]));
            // Unboxing needs the slot to hold exactly a boxed short. SubscriptionManageAsync's
            // short parameter ensures that, but a boxed int here would throw InvalidCastException
            // and a null would throw NullReferenceException.
            short operationType = ((short)(inValues[5]));
            return ((IAxGenericWebService)(this)).BeginSubscriptionManage(wsPassword, beaconList, IDUtente, userNameSw, passwordSw, operationType, callback, asyncState);
        }

        /// <summary>
        /// End handler for the subscription call; the int reply is boxed into the one-element
        /// Results array.
        /// </summary>
        private object[] OnEndSubscriptionManage(System.IAsyncResult result) {
            int retVal = ((IAxGenericWebService)(this)).EndSubscriptionManage(result);
            return new object[] {
                    retVal};
        }

        /// <summary>
        /// Raises SubscriptionManageCompleted with the boxed int, the error or the cancellation,
        /// when a handler is attached.
        /// </summary>
        private void OnSubscriptionManageCompleted(object state) {
            if ((this.SubscriptionManageCompleted != null)) {
                // The cast holds because InvokeAsync posts its own completed-args object as the
                // state.
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.SubscriptionManageCompleted(this, new SubscriptionManageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Convenience overload for the subscription call without a userState.
        /// </summary>
        public void SubscriptionManageAsync(string wsPassword, string beaconList, string IDUtente, string userNameSw, string passwordSw, short operationType) {
            // Passes null as userState to the overload that carries it, which starts the call
            // through InvokeAsync like the other operations.
            this.SubscriptionManageAsync(wsPassword, beaconList, IDUtente, userNameSw, passwordSw, operationType, null);
        }
    }
}
