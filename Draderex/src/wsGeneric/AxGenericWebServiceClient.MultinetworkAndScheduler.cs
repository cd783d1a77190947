/*
 * Wraps remote operations of IAxGenericWebService in an event-based asynchronous client built on
 * WCF's ClientBase. For each operation, a public ...Async method caches three delegates in fields
 * on first use, packs its arguments into an object array and hands everything to
 * ClientBase.InvokeAsync. The begin delegate unpacks that array by index and calls the explicit
 * interface Begin method, which forwards to the channel. When the call finishes, the end delegate
 * calls the matching End method and wraps its return value in a one-element array, and the
 * completed callback turns ClientBase's completion arguments into a typed ...Completed event. The
 * array order written by each Async method must match the indices its begin delegate reads, and
 * that order differs between operations.
 */
namespace Draderex.wsGeneric {
    
    
    public partial class AxGenericWebServiceClient : System.ServiceModel.ClientBase<IAxGenericWebService>, IAxGenericWebService {
        
        /// <summary>
        /// Starts the catalogue request and returns at once, without waiting for the service. The
        /// outcome is delivered only through the completed callback. userState is passed to
        /// InvokeAsync with the arguments, so the completion can be matched to this particular
        /// call.
        /// </summary>
        public void XmlGetCatalogueAsync(string wsPassword, string userName, string password, string userNameSw, string passwordSw, int type, object userState) {
            // The three delegates are built only on the first call and kept in fields, so every
            // later call of this operation reuses the same instances instead of allocating new
            // ones.
            if ((this.onBeginXmlGetCatalogueDelegate == null)) {
                this.onBeginXmlGetCatalogueDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlGetCatalogue);
            }
            if ((this.onEndXmlGetCatalogueDelegate == null)) {
                this.onEndXmlGetCatalogueDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlGetCatalogue);
            }
            if ((this.onXmlGetCatalogueCompletedDelegate == null)) {
                this.onXmlGetCatalogueCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlGetCatalogueCompleted);
            }
            // Packs six values in the order wsPassword, userName, password, userNameSw,
            // passwordSw, type; the int is boxed. The begin delegate receives this array as its
            // inValues, so any reordering here must be matched where the array is unpacked.
            base.InvokeAsync(this.onBeginXmlGetCatalogueDelegate, new object[] {
                        wsPassword,
                        userName,
                        password,
                        userNameSw,
                        passwordSw,
                        type}, this.onEndXmlGetCatalogueDelegate, this.onXmlGetCatalogueCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Explicit interface implementation, so it can only be called through an
        /// IAxGenericWebService reference. The attribute marks it Advanced, so editors may hide it
        /// from completion lists. It returns the IAsyncResult that must later be passed to
        /// EndCreateUpdateCPOI.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginCreateUpdateCPOI(string wsPassword, string userNameSw, string passwordSw, string userName, string password, 
                string IDNetwork, System.Collections.ObjectModel.ObservableCollection<string> lstOfPositions, System.DateTime dateLastModify, System.AsyncCallback callback, object asyncState) {
            // Forwards every argument unchanged to the channel proxy. When the call comes through
            // CreateUpdateCPOIAsync, callback and asyncState are the ones ClientBase supplies.
            return base.Channel.BeginCreateUpdateCPOI(wsPassword, userNameSw, passwordSw, userName, password, IDNetwork, lstOfPositions, dateLastModify, callback, asyncState);
        }
        
        /// <summary>
        /// Completes the call begun above and must receive the IAsyncResult that
        /// BeginCreateUpdateCPOI returned. It yields the service's int result, and a fault or
        /// communication error from the channel is thrown from here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IAxGenericWebService.EndCreateUpdateCPOI(System.IAsyncResult result) {
            return base.Channel.EndCreateUpdateCPOI(result);
        }
        
        /// <summary>
        /// Begin delegate for InvokeAsync. It turns the untyped array built by
        /// CreateUpdateCPOIAsync back into typed arguments by fixed index; a slot holding the wrong
        /// type throws InvalidCastException.
        /// </summary>
        private System.IAsyncResult OnBeginCreateUpdateCPOI(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Indices 0 to 4 are the credential strings in the order wsPassword, userNameSw,
            // passwordSw, userName, password. The Sw pair comes first here, unlike the other
            // operations in this class.
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            string userName = ((string)(inValues[3]));
            string password = ((string)(inValues[4]));
            string IDNetwork = ((string)(inValues[5]));
            // The cast of a null slot gives a null collection without throwing, and that null is
            // passed on to the channel unchanged.
            System.Collections.ObjectModel.ObservableCollection<string> lstOfPositions = ((System.Collections.ObjectModel.ObservableCollection<string>)(inValues[6]));
            // Unboxing to DateTime needs a non-null boxed DateTime. CreateUpdateCPOIAsync always
            // supplies one, because its parameter is a value type.
            System.DateTime dateLastModify = ((System.DateTime)(inValues[7]));
            // The cast to the interface is needed because BeginCreateUpdateCPOI is implemented
            // explicitly and cannot be called on this directly.
            return ((IAxGenericWebService)(this)).BeginCreateUpdateCPOI(wsPassword, userNameSw, passwordSw, userName, password, IDNetwork, lstOfPositions, dateLastModify, callback, asyncState);
        }
        
        /// <summary>
        /// End delegate. It boxes the int reply as the only element of the array that ClientBase
        /// later exposes as Results on the completion arguments.
        /// </summary>
        private object[] OnEndCreateUpdateCPOI(System.IAsyncResult result) {
            int retVal = ((IAxGenericWebService)(this)).EndCreateUpdateCPOI(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Completed callback, which InvokeAsync posts through its SendOrPostCallback once the call
        /// ends. When a synchronization context was current at the start, for example a UI thread,
        /// the callback runs there; the state object is ClientBase's InvokeAsyncCompletedEventArgs.
        /// </summary>
        private void OnCreateUpdateCPOICompleted(object state) {
            // With no subscriber the outcome, including any error, is dropped without notice.
            if ((this.CreateUpdateCPOICompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                // Copies Results, Error, Cancelled and UserState into the typed arguments. When
                // the End call threw, ClientBase puts the exception in Error, and Results then
                // does not hold a valid return value.
                this.CreateUpdateCPOICompleted(this, new CreateUpdateCPOICompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Convenience overload that passes a null userState. Overlapping calls started through it
        /// cannot be told apart by UserState in CreateUpdateCPOICompleted.
        /// </summary>
        public void CreateUpdateCPOIAsync(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNetwork, System.Collections.ObjectModel.ObservableCollection<string> lstOfPositions, System.DateTime dateLastModify) {
            this.CreateUpdateCPOIAsync(wsPassword, userNameSw, passwordSw, userName, password, IDNetwork, lstOfPositions, dateLastModify, null);
        }
        
        /// <summary>
        /// Starts CreateUpdateCPOI and returns immediately; the outcome arrives only through
        /// CreateUpdateCPOICompleted. The delegate fields are filled on first use, as in the other
        /// Async methods here.
        /// </summary>
        public void CreateUpdateCPOIAsync(string wsPassword, string userNameSw, string passwordSw, string userName, string password, string IDNetwork, System.Collections.ObjectModel.ObservableCollection<string> lstOfPositions, System.DateTime dateLastModify, object userState) {
            if ((this.onBeginCreateUpdateCPOIDelegate == null)) {
                this.onBeginCreateUpdateCPOIDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginCreateUpdateCPOI);
            }
            if ((this.onEndCreateUpdateCPOIDelegate == null)) {
                this.onEndCreateUpdateCPOIDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndCreateUpdateCPOI);
            }
            if ((this.onCreateUpdateCPOICompletedDelegate == null)) {
                this.onCreateUpdateCPOICompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCreateUpdateCPOICompleted);
            }
            // Packs eight values in the order OnBeginCreateUpdateCPOI reads them: index 5 is
            // IDNetwork, 6 is lstOfPositions and 7 is dateLastModify. The date is boxed here and
            // unboxed there.
            base.InvokeAsync(this.onBeginCreateUpdateCPOIDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        userName,
                        password,
                        IDNetwork,
                        lstOfPositions,
                        dateLastModify}, this.onEndCreateUpdateCPOIDelegate, this.onCreateUpdateCPOICompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begins the multinetwork read on the channel. idMultinetwork is a nullable Guid, so a
        /// request may be sent without an id value.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlGetMultinetworkCompression(string wsPassword, System.Nullable<System.Guid> idMultinetwork, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlGetMultinetworkCompression(wsPassword, idMultinetwork, userName, password, userNameSw, passwordSw, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the service's reply as a string exactly as the channel gives it; nothing in this
        /// class decodes or checks its content.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlGetMultinetworkCompression(System.IAsyncResult result) {
            return base.Channel.EndXmlGetMultinetworkCompression(result);
        }
        
        /// <summary>
        /// Unpacks six values. A boxed null at index 1 casts to a Nullable&lt;Guid&gt; without a
        /// value rather than throwing, so an absent id passes through intact.
        /// </summary>
        private System.IAsyncResult OnBeginXmlGetMultinetworkCompression(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            System.Nullable<System.Guid> idMultinetwork = ((System.Nullable<System.Guid>)(inValues[1]));
            string userName = ((string)(inValues[2]));
            string password = ((string)(inValues[3]));
            string userNameSw = ((string)(inValues[4]));
            string passwordSw = ((string)(inValues[5]));
            return ((IAxGenericWebService)(this)).BeginXmlGetMultinetworkCompression(wsPassword, idMultinetwork, userName, password, userNameSw, passwordSw, callback, asyncState);
        }
        
        /// <summary>
        /// The string reply, which may be null, becomes Results[0].
        /// </summary>
        private object[] OnEndXmlGetMultinetworkCompression(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndXmlGetMultinetworkCompression(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises XmlGetMultinetworkCompressionCompleted only if something has subscribed. The
        /// typed arguments carry the error or cancellation flag in place of the reply when the call
        /// did not succeed.
        /// </summary>
        private void OnXmlGetMultinetworkCompressionCompleted(object state) {
            if ((this.XmlGetMultinetworkCompressionCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlGetMultinetworkCompressionCompleted(this, new XmlGetMultinetworkCompressionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload with a null userState, for callers that never run two of these requests at the
        /// same time or do not need to tell them apart.
        /// </summary>
        public void XmlGetMultinetworkCompressionAsync(string wsPassword, System.Nullable<System.Guid> idMultinetwork, string userName, string password, string userNameSw, string passwordSw) {
            this.XmlGetMultinetworkCompressionAsync(wsPassword, idMultinetwork, userName, password, userNameSw, passwordSw, null);
        }
        
        /// <summary>
        /// The delegate fields are created lazily and then shared by every call of this operation
        /// on this client instance.
        /// </summary>
        public void XmlGetMultinetworkCompressionAsync(string wsPassword, System.Nullable<System.Guid> idMultinetwork, string userName, string password, string userNameSw, string passwordSw, object userState) {
            if ((this.onBeginXmlGetMultinetworkCompressionDelegate == null)) {
                this.onBeginXmlGetMultinetworkCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlGetMultinetworkCompression);
            }
            if ((this.onEndXmlGetMultinetworkCompressionDelegate == null)) {
                this.onEndXmlGetMultinetworkCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlGetMultinetworkCompression);
            }
            if ((this.onXmlGetMultinetworkCompressionCompletedDelegate == null)) {
                this.onXmlGetMultinetworkCompressionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlGetMultinetworkCompressionCompleted);
            }
            // Pack order is wsPassword, idMultinetwork, userName, password, userNameSw,
            // passwordSw: user credentials before the Sw pair, the reverse of CreateUpdateCPOI.
            base.InvokeAsync(this.onBeginXmlGetMultinetworkCompressionDelegate, new object[] {
                        wsPassword,
                        idMultinetwork,
                        userName,
                        password,
                        userNameSw,
                        passwordSw}, this.onEndXmlGetMultinetworkCompressionDelegate, this.onXmlGetMultinetworkCompressionCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begins storing a multinetwork. The dates, tipoPermesso and idParent are all nullable, so
        /// any of them may be sent without a value.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlSetMultinetworkCompression(string wsPassword, System.Nullable<System.Guid> idMultinetwork, string fileConfigurazioneCompressed, string multinetworkName, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, System.Nullable<System.Guid> idParent, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlSetMultinetworkCompression(wsPassword, idMultinetwork, fileConfigurazioneCompressed, multinetworkName, dataInizioValidita, dataFineValidita, tipoPermesso, idParent, userName, password, userNameSw, passwordSw, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlSetMultinetworkCompression(System.IAsyncResult result) {
            // Returns the service's string reply for the store call; a fault from the channel is
            // thrown here rather than returned.
            return base.Channel.EndXmlSetMultinetworkCompression(result);
        }
        
        /// <summary>
        /// Reads twelve values. Indices 4 to 7 are nullable value types, so each accepts a boxed
        /// null, but a boxed value of another type, such as a long in slot 6, throws
        /// InvalidCastException on unboxing. The typed Async parameters keep that from happening.
        /// </summary>
        private System.IAsyncResult OnBeginXmlSetMultinetworkCompression(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            System.Nullable<System.Guid> idMultinetwork = ((System.Nullable<System.Guid>)(inValues[1]));
            string fileConfigurazioneCompressed = ((string)(inValues[2]));
            string multinetworkName = ((string)(inValues[3]));
            System.Nullable<System.DateTime> dataInizioValidita = ((System.Nullable<System.DateTime>)(inValues[4]));
            System.Nullable<System.DateTime> dataFineValidita = ((System.Nullable<System.DateTime>)(inValues[5]));
            System.Nullable<int> tipoPermesso = ((System.Nullable<int>)(inValues[6]));
            System.Nullable<System.Guid> idParent = ((System.Nullable<System.Guid>)(inValues[7]));
            string userName = ((string)(inValues[8]));
            string password = ((string)(inValues[9]));
            string userNameSw = ((string)(inValues[10]));
            string passwordSw = ((string)(inValues[11]));
            return ((IAxGenericWebService)(this)).BeginXmlSetMultinetworkCompression(wsPassword, idMultinetwork, fileConfigurazioneCompressed, multinetworkName, dataInizioValidita, dataFineValidita, tipoPermesso, idParent, userName, password, userNameSw, passwordSw, callback, asyncState);
        }
        
        /// <summary>
        /// Boxes nothing: the reply is already a reference type, and it is stored as the single
        /// Results element.
        /// </summary>
        private object[] OnEndXmlSetMultinetworkCompression(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndXmlSetMultinetworkCompression(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Forwards the completion to XmlSetMultinetworkCompressionCompleted. Its sender is this
        /// client, so one handler can serve several client instances.
        /// </summary>
        private void OnXmlSetMultinetworkCompressionCompleted(object state) {
            if ((this.XmlSetMultinetworkCompressionCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlSetMultinetworkCompressionCompleted(this, new XmlSetMultinetworkCompressionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Delegates to the full overload with userState null.
        /// </summary>
        public void XmlSetMultinetworkCompressionAsync(string wsPassword, System.Nullable<System.Guid> idMultinetwork, string fileConfigurazioneCompressed, string multinetworkName, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, System.Nullable<System.Guid> idParent, string userName, string password, string userNameSw, string passwordSw) {
            this.XmlSetMultinetworkCompressionAsync(wsPassword, idMultinetwork, fileConfigurazioneCompressed, multinetworkName, dataInizioValidita, dataFineValidita, tipoPermesso, idParent, userName, password, userNameSw, passwordSw, null);
        }
        
        /// <summary>
        /// Starts the store call and returns at once. Whether the service accepted the data is
        /// known only when the completed event fires.
        /// </summary>
        public void XmlSetMultinetworkCompressionAsync(string wsPassword, System.Nullable<System.Guid> idMultinetwork, string fileConfigurazioneCompressed, string multinetworkName, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<int> tipoPermesso, System.Nullable<System.Guid> idParent, string userName, string password, string userNameSw, string passwordSw, object userState) {
            if ((this.onBeginXmlSetMultinetworkCompressionDelegate == null)) {
                this.onBeginXmlSetMultinetworkCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlSetMultinetworkCompression);
            }
            if ((this.onEndXmlSetMultinetworkCompressionDelegate == null)) {
                this.onEndXmlSetMultinetworkCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlSetMultinetworkCompression);
            }
            if ((this.onXmlSetMultinetworkCompressionCompletedDelegate == null)) {
                this.onXmlSetMultinetworkCompressionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlSetMultinetworkCompressionCompleted);
            }
            // Packs twelve values; each position must equal the index read in
            // OnBeginXmlSetMultinetworkCompression, for example tipoPermesso at 6 and idParent at
            // 7. Swapping dataInizioValidita and dataFineValidita here would still compile and
            // would send the two dates reversed, because both slots have the same type.
            base.InvokeAsync(this.onBeginXmlSetMultinetworkCompressionDelegate, new object[] {
                        wsPassword,
                        idMultinetwork,
                        fileConfigurazioneCompressed,
                        multinetworkName,
                        dataInizioValidita,
                        dataFineValidita,
                        tipoPermesso,
                        idParent,
                        userName,
                        password,
                        userNameSw,
                        passwordSw}, this.onEndXmlSetMultinetworkCompressionDelegate, this.onXmlSetMultinetworkCompressionCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begins a multinetwork read keyed by account. idAccount is nullable here, unlike the
        /// plain Guid that CreateRelazioneAccountGiubbotto requires.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlGetMultinetworkByAccountCompression(string wsPassword, System.Nullable<System.Guid> idAccount, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlGetMultinetworkByAccountCompression(wsPassword, idAccount, userName, password, userNameSw, passwordSw, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlGetMultinetworkByAccountCompression(System.IAsyncResult result) {
            // Completes the by-account read and returns its string reply.
            return base.Channel.EndXmlGetMultinetworkByAccountCompression(result);
        }
        
        /// <summary>
        /// Unpacks six values, with the same layout as OnBeginXmlGetMultinetworkCompression except
        /// that slot 1 holds idAccount.
        /// </summary>
        private System.IAsyncResult OnBeginXmlGetMultinetworkByAccountCompression(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            System.Nullable<System.Guid> idAccount = ((System.Nullable<System.Guid>)(inValues[1]));
            string userName = ((string)(inValues[2]));
            string password = ((string)(inValues[3]));
            string userNameSw = ((string)(inValues[4]));
            string passwordSw = ((string)(inValues[5]));
            return ((IAxGenericWebService)(this)).BeginXmlGetMultinetworkByAccountCompression(wsPassword, idAccount, userName, password, userNameSw, passwordSw, callback, asyncState);
        }
        
        /// <summary>
        /// Stores the string reply as Results[0] for the typed completed arguments.
        /// </summary>
        private object[] OnEndXmlGetMultinetworkByAccountCompression(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndXmlGetMultinetworkByAccountCompression(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises XmlGetMultinetworkByAccountCompressionCompleted only when it has a subscriber;
        /// otherwise the result is discarded.
        /// </summary>
        private void OnXmlGetMultinetworkByAccountCompressionCompleted(object state) {
            if ((this.XmlGetMultinetworkByAccountCompressionCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlGetMultinetworkByAccountCompressionCompleted(this, new XmlGetMultinetworkByAccountCompressionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload that passes a null userState.
        /// </summary>
        public void XmlGetMultinetworkByAccountCompressionAsync(string wsPassword, System.Nullable<System.Guid> idAccount, string userName, string password, string userNameSw, string passwordSw) {
            this.XmlGetMultinetworkByAccountCompressionAsync(wsPassword, idAccount, userName, password, userNameSw, passwordSw, null);
        }
        
        /// <summary>
        /// Caches the three delegates on first use, then hands the packed arguments to InvokeAsync.
        /// </summary>
        public void XmlGetMultinetworkByAccountCompressionAsync(string wsPassword, System.Nullable<System.Guid> idAccount, string userName, string password, string userNameSw, string passwordSw, object userState) {
            if ((this.onBeginXmlGetMultinetworkByAccountCompressionDelegate == null)) {
                this.onBeginXmlGetMultinetworkByAccountCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlGetMultinetworkByAccountCompression);
            }
            if ((this.onEndXmlGetMultinetworkByAccountCompressionDelegate == null)) {
                this.onEndXmlGetMultinetworkByAccountCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlGetMultinetworkByAccountCompression);
            }
            if ((this.onXmlGetMultinetworkByAccountCompressionCompletedDelegate == null)) {
                this.onXmlGetMultinetworkByAccountCompressionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlGetMultinetworkByAccountCompressionCompleted);
            }
            // Packs six values in the order wsPassword, idAccount, userName, password, userNameSw,
            // passwordSw, matching indices 0 to 5 in the begin delegate.
            base.InvokeAsync(this.onBeginXmlGetMultinetworkByAccountCompressionDelegate, new object[] {
                        wsPassword,
                        idAccount,
                        userName,
                        password,
                        userNameSw,
                        passwordSw}, this.onEndXmlGetMultinetworkByAccountCompressionDelegate, this.onXmlGetMultinetworkByAccountCompressionCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begins reading the scheduler for a network; idNetwork is nullable.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlGetSchedulerCompression(string wsPassword, System.Nullable<System.Guid> idNetwork, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlGetSchedulerCompression(wsPassword, idNetwork, userName, password, userNameSw, passwordSw, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlGetSchedulerCompression(System.IAsyncResult result) {
            // Completes the scheduler read and returns the string reply from the channel.
            return base.Channel.EndXmlGetSchedulerCompression(result);
        }
        
        /// <summary>
        /// Unpacks six values; slot 1 holds idNetwork, which may be a boxed null.
        /// </summary>
        private System.IAsyncResult OnBeginXmlGetSchedulerCompression(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            System.Nullable<System.Guid> idNetwork = ((System.Nullable<System.Guid>)(inValues[1]));
            string userName = ((string)(inValues[2]));
            string password = ((string)(inValues[3]));
            string userNameSw = ((string)(inValues[4]));
            string passwordSw = ((string)(inValues[5]));
            return ((IAxGenericWebService)(this)).BeginXmlGetSchedulerCompression(wsPassword, idNetwork, userName, password, userNameSw, passwordSw, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the string reply as the single Results element.
        /// </summary>
        private object[] OnEndXmlGetSchedulerCompression(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndXmlGetSchedulerCompression(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises XmlGetSchedulerCompressionCompleted only when a handler is attached, passing
        /// along the caller's UserState.
        /// </summary>
        private void OnXmlGetSchedulerCompressionCompleted(object state) {
            if ((this.XmlGetSchedulerCompressionCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlGetSchedulerCompressionCompleted(this, new XmlGetSchedulerCompressionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload with a null userState.
        /// </summary>
        public void XmlGetSchedulerCompressionAsync(string wsPassword, System.Nullable<System.Guid> idNetwork, string userName, string password, string userNameSw, string passwordSw) {
            this.XmlGetSchedulerCompressionAsync(wsPassword, idNetwork, userName, password, userNameSw, passwordSw, null);
        }
        
        /// <summary>
        /// Starts the scheduler read and returns without blocking the caller.
        /// </summary>
        public void XmlGetSchedulerCompressionAsync(string wsPassword, System.Nullable<System.Guid> idNetwork, string userName, string password, string userNameSw, string passwordSw, object userState) {
            if ((this.onBeginXmlGetSchedulerCompressionDelegate == null)) {
                this.onBeginXmlGetSchedulerCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlGetSchedulerCompression);
            }
            if ((this.onEndXmlGetSchedulerCompressionDelegate == null)) {
                this.onEndXmlGetSchedulerCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlGetSchedulerCompression);
            }
            if ((this.onXmlGetSchedulerCompressionCompletedDelegate == null)) {
                this.onXmlGetSchedulerCompressionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlGetSchedulerCompressionCompleted);
            }
            // Packs the same six-slot layout as the other read operations, with idNetwork in slot
            // 1.
            base.InvokeAsync(this.onBeginXmlGetSchedulerCompressionDelegate, new object[] {
                        wsPassword,
                        idNetwork,
                        userName,
                        password,
                        userNameSw,
                        passwordSw}, this.onEndXmlGetSchedulerCompressionDelegate, this.onXmlGetSchedulerCompressionCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begins storing a scheduler: idNetwork, the fileConfigurazioneCompressed text and
        /// networkName come before the four credential strings.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginXmlSetSchedulerCompression(string wsPassword, System.Nullable<System.Guid> idNetwork, string fileConfigurazioneCompressed, string networkName, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlSetSchedulerCompression(wsPassword, idNetwork, fileConfigurazioneCompressed, networkName, userName, password, userNameSw, passwordSw, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndXmlSetSchedulerCompression(System.IAsyncResult result) {
            // Completes the scheduler store and returns the service's string reply.
            return base.Channel.EndXmlSetSchedulerCompression(result);
        }
        
        /// <summary>
        /// Reads eight values; indices 2 and 3 are both strings, so a swap between
        /// fileConfigurazioneCompressed and networkName in the packing code would not be caught by
        /// these casts.
        /// </summary>
        private System.IAsyncResult OnBeginXmlSetSchedulerCompression(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            System.Nullable<System.Guid> idNetwork = ((System.Nullable<System.Guid>)(inValues[1]));
            string fileConfigurazioneCompressed = ((string)(inValues[2]));
            string networkName = ((string)(inValues[3]));
            string userName = ((string)(inValues[4]));
            string password = ((string)(inValues[5]));
            string userNameSw = ((string)(inValues[6]));
            string passwordSw = ((string)(inValues[7]));
            return ((IAxGenericWebService)(this)).BeginXmlSetSchedulerCompression(wsPassword, idNetwork, fileConfigurazioneCompressed, networkName, userName, password, userNameSw, passwordSw, callback, asyncState);
        }
        
        /// <summary>
        /// Places the reply in a one-element array for ClientBase.
        /// </summary>
        private object[] OnEndXmlSetSchedulerCompression(System.IAsyncResult result) {
            string retVal = ((IAxGenericWebService)(this)).EndXmlSetSchedulerCompression(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Forwards the completion to XmlSetSchedulerCompressionCompleted, converting ClientBase's
        /// generic arguments into the typed ones.
        /// </summary>
        private void OnXmlSetSchedulerCompressionCompleted(object state) {
            if ((this.XmlSetSchedulerCompressionCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlSetSchedulerCompressionCompleted(this, new XmlSetSchedulerCompressionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload that passes a null userState.
        /// </summary>
        public void XmlSetSchedulerCompressionAsync(string wsPassword, System.Nullable<System.Guid> idNetwork, string fileConfigurazioneCompressed, string networkName, string userName, string password, string userNameSw, string passwordSw) {
            this.XmlSetSchedulerCompressionAsync(wsPassword, idNetwork, fileConfigurazioneCompressed, networkName, userName, password, userNameSw, passwordSw, null);
        }
        
        /// <summary>
        /// Starts the scheduler store; the result or error arrives only through
        /// XmlSetSchedulerCompressionCompleted.
        /// </summary>
        public void XmlSetSchedulerCompressionAsync(string wsPassword, System.Nullable<System.Guid> idNetwork, string fileConfigurazioneCompressed, string networkName, string userName, string password, string userNameSw, string passwordSw, object userState) {
            if ((this.onBeginXmlSetSchedulerCompressionDelegate == null)) {
                this.onBeginXmlSetSchedulerCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlSetSchedulerCompression);
            }
            if ((this.onEndXmlSetSchedulerCompressionDelegate == null)) {
                this.onEndXmlSetSchedulerCompressionDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlSetSchedulerCompression);
            }
            if ((this.onXmlSetSchedulerCompressionCompletedDelegate == null)) {
                this.onXmlSetSchedulerCompressionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlSetSchedulerCompressionCompleted);
            }
            // Packs eight values: wsPassword, idNetwork, fileConfigurazioneCompressed,
            // networkName, then userName, password, userNameSw, passwordSw.
            base.InvokeAsync(this.onBeginXmlSetSchedulerCompressionDelegate, new object[] {
                        wsPassword,
                        idNetwork,
                        fileConfigurazioneCompressed,
                        networkName,
                        userName,
                        password,
                        userNameSw,
                        passwordSw}, this.onEndXmlSetSchedulerCompressionDelegate, this.onXmlSetSchedulerCompressionCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begins sending collaudoCompressed to the service; unlike the other store calls here,
        /// this operation ends with an int rather than a string.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginInsertDatiCollaudo(string wsPassword, string userName, string password, string userNameSw, string passwordSw, 
                string collaudoCompressed, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginInsertDatiCollaudo(wsPassword, userName, password, userNameSw, passwordSw, collaudoCompressed, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IAxGenericWebService.EndInsertDatiCollaudo(System.IAsyncResult result) {
            // Returns the service's int reply; a channel fault is thrown here instead.
            return base.Channel.EndInsertDatiCollaudo(result);
        }
        
        /// <summary>
        /// Unpacks six string values, with the credentials at indices 0 to 4 and collaudoCompressed
        /// last at index 5.
        /// </summary>
        private System.IAsyncResult OnBeginInsertDatiCollaudo(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userName = ((string)(inValues[1]));
            string password = ((string)(inValues[2]));
            string userNameSw = ((string)(inValues[3]));
            string passwordSw = ((string)(inValues[4]));
            string collaudoCompressed = ((string)(inValues[5]));
            return ((IAxGenericWebService)(this)).BeginInsertDatiCollaudo(wsPassword, userName, password, userNameSw, passwordSw, collaudoCompressed, callback, asyncState);
        }
        
        /// <summary>
        /// Boxes the int reply as Results[0].
        /// </summary>
        private object[] OnEndInsertDatiCollaudo(System.IAsyncResult result) {
            int retVal = ((IAxGenericWebService)(this)).EndInsertDatiCollaudo(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises InsertDatiCollaudoCompleted only when a handler is attached.
        /// </summary>
        private void OnInsertDatiCollaudoCompleted(object state) {
            if ((this.InsertDatiCollaudoCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.InsertDatiCollaudoCompleted(this, new InsertDatiCollaudoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Overload with a null userState.
        /// </summary>
        public void InsertDatiCollaudoAsync(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string collaudoCompressed) {
            this.InsertDatiCollaudoAsync(wsPassword, userName, password, userNameSw, passwordSw, collaudoCompressed, null);
        }
        
        /// <summary>
        /// Starts InsertDatiCollaudo and returns at once; the delegates are cached on the first
        /// call.
        /// </summary>
        public void InsertDatiCollaudoAsync(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string collaudoCompressed, object userState) {
            if ((this.onBeginInsertDatiCollaudoDelegate == null)) {
                this.onBeginInsertDatiCollaudoDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginInsertDatiCollaudo);
            }
            if ((this.onEndInsertDatiCollaudoDelegate == null)) {
                this.onEndInsertDatiCollaudoDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndInsertDatiCollaudo);
            }
            if ((this.onInsertDatiCollaudoCompletedDelegate == null)) {
                this.onInsertDatiCollaudoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnInsertDatiCollaudoCompleted);
            }
            // The packing order here must match the begin delegate's indices, with
            // collaudoCompressed last.
            base.InvokeAsync(this.onBeginInsertDatiCollaudoDelegate, new object[] {
                        wsPassword,
                        userName,
                        password,
                        userNameSw,
                        passwordSw,
                        collaudoCompressed}, this.onEndInsertDatiCollaudoDelegate, this.onInsertDatiCollaudoCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begins CreateRelazioneAccountGiubbotto. Only the Sw credential pair is sent, and
        /// idAccount is a non-nullable Guid, so the caller must supply a value.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAxGenericWebService.BeginCreateRelazioneAccountGiubbotto(string wsPassword, string userNameSw, string passwordSw, System.Guid idAccount, string codGiubbotto, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCreateRelazioneAccountGiubbotto(wsPassword, userNameSw, passwordSw, idAccount, codGiubbotto, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IAxGenericWebService.EndCreateRelazioneAccountGiubbotto(System.IAsyncResult result) {
            // Completes the call and returns the service's string reply as the channel gives it.
            return base.Channel.EndCreateRelazioneAccountGiubbotto(result);
        }
    }
}
