/*
 * Exposes account-related operations of IAxGenericWebService, plus the begin and end steps of a
 * network-configuration query, as calls that start now and report their outcome later through
 * events. Each public ...Async method packs its arguments into an object array and hands that
 * array, together with three delegates cached in fields, to ClientBase.InvokeAsync. InvokeAsync
 * calls the OnBegin... method, which unpacks the array by position and calls the explicit Begin...
 * implementation that forwards to the channel. When the call finishes, OnEnd... calls End... and
 * wraps the single return value in a one-element array. The completion callback then raises the
 * matching ...Completed event with that array, any error, the cancel flag and the caller's
 * userState.
 */
namespace Draderex.wsGeneric {
    using System;

    public partial class AxGenericWebServiceClient : System.ServiceModel.ClientBase<IAxGenericWebService>, IAxGenericWebService {
        /// <summary>
        /// Starts IsAccountEnabled without blocking the caller and returns at once. Each of the
        /// three delegate fields is filled only while it is still null, so the first call creates
        /// them and every later call reuses the same instances. The outcome comes back through the
        /// completion callback, not a return value, and userState is carried through untouched so a
        /// caller can match overlapping calls.
        /// </summary>
        public void IsAccountEnabledAsync(string wsPassword, string userName, string password, object userState) {
            if ((this.onBeginIsAccountEnabledDelegate == null)) {
                this.onBeginIsAccountEnabledDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginIsAccountEnabled);
            }
            if ((this.onEndIsAccountEnabledDelegate == null)) {
                this.onEndIsAccountEnabledDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndIsAccountEnabled);
            }
            if ((this.onIsAccountEnabledCompletedDelegate == null)) {
                this.onIsAccountEnabledCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnIsAccountEnabledCompleted);
            }
            // InvokeAsync passes this array unchanged to the begin delegate as its inValues. Later
            // it calls the end delegate, then posts the completion delegate with an
            // InvokeAsyncCompletedEventArgs holding the end delegate's array, any exception, the
            // cancel flag and userState.
            base.InvokeAsync(this.onBeginIsAccountEnabledDelegate, new object[] {
                        wsPassword,
                        userName,
                        password}, this.onEndIsAccountEnabledDelegate, this.onIsAccountEnabledCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Explicit interface implementation, so it can be reached only through an
        /// IAxGenericWebService reference; the Advanced editor-browsable setting keeps it out of
        /// default IntelliSense lists. It forwards every argument to base.Channel, and callback and
        /// asyncState pass through untouched.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginIsAccountEnabled_v2(string wsPassword, string userName, string password, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginIsAccountEnabled_v2(wsPassword, userName, password, callback, asyncState);
        }
        
        /// <summary>
        /// Must receive the IAsyncResult returned by the matching BeginIsAccountEnabled_v2. A fault
        /// from the remote call surfaces here as an exception, which InvokeAsync reports through
        /// e.Error instead of letting it escape.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int Draderex.wsGeneric.IAxGenericWebService.EndIsAccountEnabled_v2(System.IAsyncResult result) {
            return base.Channel.EndIsAccountEnabled_v2(result);
        }

        /// <summary>
        /// Reads inValues by fixed position: index 0 wsPassword, 1 userName, 2 password, the same
        /// order IsAccountEnabled_v2Async uses to build the array. Because all three are strings,
        /// swapping two entries would not throw; it would quietly send the wrong values.
        /// </summary>
        private System.IAsyncResult OnBeginIsAccountEnabled_v2(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userName = ((string)(inValues[1]));
            string password = ((string)(inValues[2]));
            // The cast to the interface is needed because BeginIsAccountEnabled_v2 is implemented
            // explicitly and is not callable on this directly.
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginIsAccountEnabled_v2(wsPassword, userName, password, callback, asyncState);
        }
        
        /// <summary>
        /// EndOperationDelegate must return object[], so the int result is boxed into a one-element
        /// array. A returned 1, for example, becomes object[] { 1 }, and that array is what the
        /// completed event later receives as e.Results.
        /// </summary>
        private object[] OnEndIsAccountEnabled_v2(System.IAsyncResult result) {
            int retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndIsAccountEnabled_v2(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Runs through the SendOrPostCallback that InvokeAsync posts, so handlers run on the
        /// synchronization context captured when the call started. The cast relies on state being
        /// the InvokeAsyncCompletedEventArgs that InvokeAsync supplies.
        /// </summary>
        private void OnIsAccountEnabled_v2Completed(object state) {
            // With no subscriber nothing is raised, so the result and any error from the call are
            // dropped without notice.
            if ((this.IsAccountEnabled_v2Completed != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                // Rebuilds the general event args as the operation-specific type, copying results,
                // error, cancel flag and userState unchanged.
                this.IsAccountEnabled_v2Completed(this, new IsAccountEnabled_v2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Convenience overload that passes a null userState; handlers then cannot tell two
        /// concurrent calls of this operation apart.
        /// </summary>
        public void IsAccountEnabled_v2Async(string wsPassword, string userName, string password) {
            this.IsAccountEnabled_v2Async(wsPassword, userName, password, null);
        }
        
        /// <summary>
        /// Same flow as IsAccountEnabledAsync, but for the _v2 operation. Its delegates live in
        /// their own fields, so the two operations never share begin, end or completion callbacks.
        /// </summary>
        public void IsAccountEnabled_v2Async(string wsPassword, string userName, string password, object userState) {
            if ((this.onBeginIsAccountEnabled_v2Delegate == null)) {
                this.onBeginIsAccountEnabled_v2Delegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginIsAccountEnabled_v2);
            }
            if ((this.onEndIsAccountEnabled_v2Delegate == null)) {
                this.onEndIsAccountEnabled_v2Delegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndIsAccountEnabled_v2);
            }
            if ((this.onIsAccountEnabled_v2CompletedDelegate == null)) {
                this.onIsAccountEnabled_v2CompletedDelegate = new System.Threading.SendOrPostCallback(this.OnIsAccountEnabled_v2Completed);
            }
            // The array order here is the contract that OnBeginIsAccountEnabled_v2 reads by index;
            // changing one side without the other breaks the call.
            base.InvokeAsync(this.onBeginIsAccountEnabled_v2Delegate, new object[] {
                        wsPassword,
                        userName,
                        password}, this.onEndIsAccountEnabled_v2Delegate, this.onIsAccountEnabled_v2CompletedDelegate, userState);
        }
        
        /// <summary>
        /// Unlike the account check, this operation takes userNameSw and passwordSw as its second
        /// and third arguments. It forwards them unchanged to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginIsClientEnabled(string wsPassword, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginIsClientEnabled(wsPassword, userNameSw, passwordSw, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the int produced by the remote call; pass it only the IAsyncResult returned by
        /// BeginIsClientEnabled.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int Draderex.wsGeneric.IAxGenericWebService.EndIsClientEnabled(System.IAsyncResult result) {
            return base.Channel.EndIsClientEnabled(result);
        }

        /// <summary>
        /// Positions 0 to 2 hold wsPassword, userNameSw and passwordSw, in the order
        /// IsClientEnabledAsync builds them.
        /// </summary>
        private System.IAsyncResult OnBeginIsClientEnabled(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginIsClientEnabled(wsPassword, userNameSw, passwordSw, callback, asyncState);
        }
        
        /// <summary>
        /// Boxes the int result into the one-element array that InvokeAsync hands on as the event's
        /// Results.
        /// </summary>
        private object[] OnEndIsClientEnabled(System.IAsyncResult result) {
            int retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndIsClientEnabled(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raised on the captured context. If IsClientEnabledCompleted has no handlers, the
        /// outcome, including any error, is discarded.
        /// </summary>
        private void OnIsClientEnabledCompleted(object state) {
            if ((this.IsClientEnabledCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.IsClientEnabledCompleted(this, new IsClientEnabledCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Passes null as userState, so completion handlers receive no way to tell concurrent calls
        /// apart.
        /// </summary>
        public void IsClientEnabledAsync(string wsPassword, string userNameSw, string passwordSw) {
            this.IsClientEnabledAsync(wsPassword, userNameSw, passwordSw, null);
        }
        
        /// <summary>
        /// Creates the three IsClientEnabled delegates on first use only and keeps them in fields
        /// for reuse by later calls.
        /// </summary>
        public void IsClientEnabledAsync(string wsPassword, string userNameSw, string passwordSw, object userState) {
            if ((this.onBeginIsClientEnabledDelegate == null)) {
                this.onBeginIsClientEnabledDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginIsClientEnabled);
            }
            if ((this.onEndIsClientEnabledDelegate == null)) {
                this.onEndIsClientEnabledDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndIsClientEnabled);
            }
            if ((this.onIsClientEnabledCompletedDelegate == null)) {
                this.onIsClientEnabledCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnIsClientEnabledCompleted);
            }
            // The three values must stay in this order to match the indexes OnBeginIsClientEnabled
            // reads.
            base.InvokeAsync(this.onBeginIsClientEnabledDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw}, this.onEndIsClientEnabledDelegate, this.onIsClientEnabledCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Takes fifteen operation arguments before callback and asyncState. The nullable Guid,
        /// DateTime and bool parameters let a caller leave values unset; a null is forwarded to the
        /// channel as null.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginXmlCreateAccount(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, string email, string email2, System.Nullable<System.DateTime> dataAttivazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<bool> abilitato, System.Nullable<System.Guid> idPadre, System.Nullable<System.Guid> idGruppoAccount, System.Nullable<bool> inviaEmailValidazione, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlCreateAccount(wsPassword, userNameSw, passwordSw, idAccount, userName, password, email, email2, dataAttivazione, dataInizioValidita, dataFineValidita, abilitato, idPadre, idGruppoAccount, inviaEmailValidazione, callback, asyncState);
        }
        
        /// <summary>
        /// The result is a string returned as-is from the channel; any parsing of it is left to the
        /// event handler.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string Draderex.wsGeneric.IAxGenericWebService.EndXmlCreateAccount(System.IAsyncResult result) {
            return base.Channel.EndXmlCreateAccount(result);
        }
        
        /// <summary>
        /// Unpacks fifteen slots, indexes 0 to 14, in the exact order XmlCreateAccountAsync builds
        /// them. The casts cannot fail as long as that method fills the array from its own typed
        /// parameters in the same order.
        /// </summary>
        private System.IAsyncResult OnBeginXmlCreateAccount(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            // Unboxing a null slot to Guid? yields a null Guid? rather than throwing, so an
            // idAccount left unset reaches the channel as null.
            System.Nullable<System.Guid> idAccount = ((System.Nullable<System.Guid>)(inValues[3]));
            string userName = ((string)(inValues[4]));
            string password = ((string)(inValues[5]));
            string email = ((string)(inValues[6]));
            string email2 = ((string)(inValues[7]));
            // The three dates at indexes 8, 9 and 10 share one type, so a mix-up between them
            // would compile and run, sending dates in the wrong places.
            System.Nullable<System.DateTime> dataAttivazione = ((System.Nullable<System.DateTime>)(inValues[8]));
            System.Nullable<System.DateTime> dataInizioValidita = ((System.Nullable<System.DateTime>)(inValues[9]));
            System.Nullable<System.DateTime> dataFineValidita = ((System.Nullable<System.DateTime>)(inValues[10]));
            // Index 11 is abilitato and index 14 is inviaEmailValidazione; both are bool?, so
            // their positions also cannot be checked by the casts.
            System.Nullable<bool> abilitato = ((System.Nullable<bool>)(inValues[11]));
            System.Nullable<System.Guid> idPadre = ((System.Nullable<System.Guid>)(inValues[12]));
            System.Nullable<System.Guid> idGruppoAccount = ((System.Nullable<System.Guid>)(inValues[13]));
            System.Nullable<bool> inviaEmailValidazione = ((System.Nullable<bool>)(inValues[14]));
            // Calls through the interface, as the other OnBegin methods do, to reach the explicit
            // BeginXmlCreateAccount.
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginXmlCreateAccount(wsPassword, userNameSw, passwordSw, idAccount, userName, password, email, email2, dataAttivazione, dataInizioValidita, dataFineValidita, abilitato, idPadre, idGruppoAccount, inviaEmailValidazione, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the returned string in a one-element array; a null string from the channel becomes
        /// object[] { null }, not a null array.
        /// </summary>
        private object[] OnEndXmlCreateAccount(System.IAsyncResult result) {
            string retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndXmlCreateAccount(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Turns the general completion args into XmlCreateAccountCompletedEventArgs and raises the
        /// event, but only when at least one handler is attached.
        /// </summary>
        private void OnXmlCreateAccountCompleted(object state) {
            if ((this.XmlCreateAccountCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlCreateAccountCompleted(this, new XmlCreateAccountCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Convenience overload that forwards all fifteen values and a null userState.
        /// </summary>
        public void XmlCreateAccountAsync(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, string email, string email2, System.Nullable<System.DateTime> dataAttivazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<bool> abilitato, System.Nullable<System.Guid> idPadre, System.Nullable<System.Guid> idGruppoAccount, System.Nullable<bool> inviaEmailValidazione) {
            this.XmlCreateAccountAsync(wsPassword, userNameSw, passwordSw, idAccount, userName, password, email, email2, dataAttivazione, dataInizioValidita, dataFineValidita, abilitato, idPadre, idGruppoAccount, inviaEmailValidazione, null);
        }
        
        /// <summary>
        /// The delegate fields are created lazily on first use and then shared by every later
        /// XmlCreateAccount call on this client.
        /// </summary>
        public void XmlCreateAccountAsync(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, string email, string email2, System.Nullable<System.DateTime> dataAttivazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<bool> abilitato, System.Nullable<System.Guid> idPadre, System.Nullable<System.Guid> idGruppoAccount, System.Nullable<bool> inviaEmailValidazione, object userState) {
            if ((this.onBeginXmlCreateAccountDelegate == null)) {
                this.onBeginXmlCreateAccountDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlCreateAccount);
            }
            if ((this.onEndXmlCreateAccountDelegate == null)) {
                this.onEndXmlCreateAccountDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlCreateAccount);
            }
            if ((this.onXmlCreateAccountCompletedDelegate == null)) {
                this.onXmlCreateAccountCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlCreateAccountCompleted);
            }
            // This fifteen-item array is the only link between the typed parameters and
            // OnBeginXmlCreateAccount; its order is index-for-index the order read there.
            base.InvokeAsync(this.onBeginXmlCreateAccountDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        idAccount,
                        userName,
                        password,
                        email,
                        email2,
                        dataAttivazione,
                        dataInizioValidita,
                        dataFineValidita,
                        abilitato,
                        idPadre,
                        idGruppoAccount,
                        inviaEmailValidazione}, this.onEndXmlCreateAccountDelegate, this.onXmlCreateAccountCompletedDelegate, userState);
        }
        
        /// <summary>
        /// The _v2 operation takes the fifteen XmlCreateAccount arguments in the same order and
        /// appends lingua and codapp, for seventeen in all before callback and asyncState.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginXmlCreateAccount_v2(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, string email, string email2, System.Nullable<System.DateTime> dataAttivazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<bool> abilitato, System.Nullable<System.Guid> idPadre, System.Nullable<System.Guid> idGruppoAccount, System.Nullable<bool> inviaEmailValidazione, string lingua, string codapp, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlCreateAccount_v2(wsPassword, userNameSw, passwordSw, idAccount, userName, password, email, email2, dataAttivazione, dataInizioValidita, dataFineValidita, abilitato, idPadre, idGruppoAccount, inviaEmailValidazione, lingua, codapp, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the string result of the _v2 call from the channel unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string Draderex.wsGeneric.IAxGenericWebService.EndXmlCreateAccount_v2(System.IAsyncResult result) {
            return base.Channel.EndXmlCreateAccount_v2(result);
        }
        
        /// <summary>
        /// Reads indexes 0 to 14 exactly as OnBeginXmlCreateAccount does, then the two extra
        /// strings at 15 and 16.
        /// </summary>
        private System.IAsyncResult OnBeginXmlCreateAccount_v2(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            System.Nullable<System.Guid> idAccount = ((System.Nullable<System.Guid>)(inValues[3]));
            string userName = ((string)(inValues[4]));
            string password = ((string)(inValues[5]));
            string email = ((string)(inValues[6]));
            string email2 = ((string)(inValues[7]));
            System.Nullable<System.DateTime> dataAttivazione = ((System.Nullable<System.DateTime>)(inValues[8]));
            System.Nullable<System.DateTime> dataInizioValidita = ((System.Nullable<System.DateTime>)(inValues[9]));
            System.Nullable<System.DateTime> dataFineValidita = ((System.Nullable<System.DateTime>)(inValues[10]));
            System.Nullable<bool> abilitato = ((System.Nullable<bool>)(inValues[11]));
            System.Nullable<System.Guid> idPadre = ((System.Nullable<System.Guid>)(inValues[12]));
            System.Nullable<System.Guid> idGruppoAccount = ((System.Nullable<System.Guid>)(inValues[13]));
            System.Nullable<bool> inviaEmailValidazione = ((System.Nullable<bool>)(inValues[14]));
            // lingua at 15 and codapp at 16 are both strings, so a swap between them would go
            // undetected.
            string lingua = ((string)(inValues[15]));
            string codapp = ((string)(inValues[16]));
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginXmlCreateAccount_v2(wsPassword, userNameSw, passwordSw, idAccount, userName, password, email, email2, dataAttivazione, dataInizioValidita, dataFineValidita, abilitato, idPadre, idGruppoAccount, inviaEmailValidazione, lingua, codapp, callback, asyncState);
        }
        
        /// <summary>
        /// Boxes nothing: the string is placed directly in the one-element Results array.
        /// </summary>
        private object[] OnEndXmlCreateAccount_v2(System.IAsyncResult result) {
            string retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndXmlCreateAccount_v2(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raised only if XmlCreateAccount_v2Completed has subscribers; otherwise the outcome is
        /// dropped.
        /// </summary>
        private void OnXmlCreateAccount_v2Completed(object state) {
            if ((this.XmlCreateAccount_v2Completed != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlCreateAccount_v2Completed(this, new XmlCreateAccount_v2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        /// <summary>
        /// Passes null for userState and forwards all seventeen values in order.
        /// </summary>
        public void XmlCreateAccount_v2Async(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, string email, string email2, System.Nullable<System.DateTime> dataAttivazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<bool> abilitato, System.Nullable<System.Guid> idPadre, System.Nullable<System.Guid> idGruppoAccount, System.Nullable<bool> inviaEmailValidazione, string lingua, string codapp) {
            this.XmlCreateAccount_v2Async(wsPassword, userNameSw, passwordSw, idAccount, userName, password, email, email2, dataAttivazione, dataInizioValidita, dataFineValidita, abilitato, idPadre, idGruppoAccount, inviaEmailValidazione, lingua, codapp, null);
        }

        /// <summary>
        /// Keeps its own three delegate fields, separate from those of XmlCreateAccount and _v3.
        /// </summary>
        public void XmlCreateAccount_v2Async(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, string email, string email2, System.Nullable<System.DateTime> dataAttivazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<bool> abilitato, System.Nullable<System.Guid> idPadre, System.Nullable<System.Guid> idGruppoAccount, System.Nullable<bool> inviaEmailValidazione, string lingua, string codapp, object userState) {
            if ((this.onBeginXmlCreateAccount_v2Delegate == null)) {
                this.onBeginXmlCreateAccount_v2Delegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlCreateAccount_v2);
            }
            if ((this.onEndXmlCreateAccount_v2Delegate == null)) {
                this.onEndXmlCreateAccount_v2Delegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlCreateAccount_v2);
            }
            if ((this.onXmlCreateAccount_v2CompletedDelegate == null)) {
                this.onXmlCreateAccount_v2CompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlCreateAccount_v2Completed);
            }
            // The seventeen entries must keep this order for OnBeginXmlCreateAccount_v2 to read
            // them correctly.
            base.InvokeAsync(this.onBeginXmlCreateAccount_v2Delegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        idAccount,
                        userName,
                        password,
                        email,
                        email2,
                        dataAttivazione,
                        dataInizioValidita,
                        dataFineValidita,
                        abilitato,
                        idPadre,
                        idGruppoAccount,
                        inviaEmailValidazione,
                        lingua,
                        codapp}, this.onEndXmlCreateAccount_v2Delegate, this.onXmlCreateAccount_v2CompletedDelegate, userState);
        }
        
        /// <summary>
        /// The _v3 operation extends _v2 with five more strings, nome, cognome, azienda, telefono
        /// and codiceGiubbotto, for twenty-two arguments before callback and asyncState.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginXmlCreateAccount_v3(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, string email, string email2, System.Nullable<System.DateTime> dataAttivazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<bool> abilitato, System.Nullable<System.Guid> idPadre, System.Nullable<System.Guid> idGruppoAccount, System.Nullable<bool> inviaEmailValidazione, string lingua, string codapp, string nome, string cognome, string azienda, string telefono, string codiceGiubbotto, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlCreateAccount_v3(wsPassword, userNameSw, passwordSw, idAccount, userName, password, email, email2, dataAttivazione, dataInizioValidita, dataFineValidita, abilitato, idPadre, idGruppoAccount, inviaEmailValidazione, lingua, codapp, nome, cognome, azienda, telefono, codiceGiubbotto, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the channel's string result unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string Draderex.wsGeneric.IAxGenericWebService.EndXmlCreateAccount_v3(System.IAsyncResult result) {
            return base.Channel.EndXmlCreateAccount_v3(result);
        }
        
        /// <summary>
        /// Twenty-two slots, indexes 0 to 21; the first seventeen match OnBeginXmlCreateAccount_v2
        /// exactly.
        /// </summary>
        private System.IAsyncResult OnBeginXmlCreateAccount_v3(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            System.Nullable<System.Guid> idAccount = ((System.Nullable<System.Guid>)(inValues[3]));
            string userName = ((string)(inValues[4]));
            string password = ((string)(inValues[5]));
            string email = ((string)(inValues[6]));
            string email2 = ((string)(inValues[7]));
            System.Nullable<System.DateTime> dataAttivazione = ((System.Nullable<System.DateTime>)(inValues[8]));
            System.Nullable<System.DateTime> dataInizioValidita = ((System.Nullable<System.DateTime>)(inValues[9]));
            System.Nullable<System.DateTime> dataFineValidita = ((System.Nullable<System.DateTime>)(inValues[10]));
            System.Nullable<bool> abilitato = ((System.Nullable<bool>)(inValues[11]));
            System.Nullable<System.Guid> idPadre = ((System.Nullable<System.Guid>)(inValues[12]));
            System.Nullable<System.Guid> idGruppoAccount = ((System.Nullable<System.Guid>)(inValues[13]));
            System.Nullable<bool> inviaEmailValidazione = ((System.Nullable<bool>)(inValues[14]));
            string lingua = ((string)(inValues[15]));
            string codapp = ((string)(inValues[16]));
            // The five added strings sit at indexes 17 to 21 in the order nome, cognome, azienda,
            // telefono, codiceGiubbotto; all being strings, only the order protects them.
            string nome = ((string)(inValues[17]));
            string cognome = ((string)(inValues[18]));
            string azienda = ((string)(inValues[19]));
            string telefono = ((string)(inValues[20]));
            string codiceGiubbotto = ((string)(inValues[21]));
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginXmlCreateAccount_v3(wsPassword, userNameSw, passwordSw, idAccount, userName, password, email, email2, dataAttivazione, dataInizioValidita, dataFineValidita, abilitato, idPadre, idGruppoAccount, inviaEmailValidazione, lingua, codapp, nome, cognome, azienda, telefono, codiceGiubbotto, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the string result in the one-element array that becomes e.Results.
        /// </summary>
        private object[] OnEndXmlCreateAccount_v3(System.IAsyncResult result) {
            string retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndXmlCreateAccount_v3(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// With no handler on XmlCreateAccount_v3Completed, the result and any error are lost.
        /// </summary>
        private void OnXmlCreateAccount_v3Completed(object state) {
            if ((this.XmlCreateAccount_v3Completed != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlCreateAccount_v3Completed(this, new XmlCreateAccount_v3CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Forwards the twenty-two values and a null userState to the full overload.
        /// </summary>
        public void XmlCreateAccount_v3Async(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, string email, string email2, System.Nullable<System.DateTime> dataAttivazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<bool> abilitato, System.Nullable<System.Guid> idPadre, System.Nullable<System.Guid> idGruppoAccount, System.Nullable<bool> inviaEmailValidazione, string lingua, string codapp, string nome, string cognome, string azienda, string telefono, string codiceGiubbotto) {
            this.XmlCreateAccount_v3Async(wsPassword, userNameSw, passwordSw, idAccount, userName, password, email, email2, dataAttivazione, dataInizioValidita, dataFineValidita, abilitato, idPadre, idGruppoAccount, inviaEmailValidazione, lingua, codapp, nome, cognome, azienda, telefono, codiceGiubbotto, null);
        }
        
        /// <summary>
        /// Creates the _v3 delegates only on the first call and reuses them after that.
        /// </summary>
        public void XmlCreateAccount_v3Async(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, string email, string email2, System.Nullable<System.DateTime> dataAttivazione, System.Nullable<System.DateTime> dataInizioValidita, System.Nullable<System.DateTime> dataFineValidita, System.Nullable<bool> abilitato, System.Nullable<System.Guid> idPadre, System.Nullable<System.Guid> idGruppoAccount, System.Nullable<bool> inviaEmailValidazione, string lingua, string codapp, string nome, string cognome, string azienda, string telefono, string codiceGiubbotto, object userState) {
            if ((this.onBeginXmlCreateAccount_v3Delegate == null)) {
                this.onBeginXmlCreateAccount_v3Delegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlCreateAccount_v3);
            }
            if ((this.onEndXmlCreateAccount_v3Delegate == null)) {
                this.onEndXmlCreateAccount_v3Delegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlCreateAccount_v3);
            }
            if ((this.onXmlCreateAccount_v3CompletedDelegate == null)) {
                this.onXmlCreateAccount_v3CompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlCreateAccount_v3Completed);
            }
            // The twenty-two entries must stay index-for-index aligned with the reads in
            // OnBeginXmlCreateAccount_v3.
            base.InvokeAsync(this.onBeginXmlCreateAccount_v3Delegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        idAccount,
                        userName,
                        password,
                        email,
                        email2,
                        dataAttivazione,
                        dataInizioValidita,
                        dataFineValidita,
                        abilitato,
                        idPadre,
                        idGruppoAccount,
                        inviaEmailValidazione,
                        lingua,
                        codapp,
                        nome,
                        cognome,
                        azienda,
                        telefono,
                        codiceGiubbotto}, this.onEndXmlCreateAccount_v3Delegate, this.onXmlCreateAccount_v3CompletedDelegate, userState);
        }
        
        /// <summary>
        /// Takes the same first six arguments, in the same order, as the account-creation
        /// operations: the three strings, the nullable idAccount, then userName and password.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginXmlValidationByEmail(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlValidationByEmail(wsPassword, userNameSw, passwordSw, idAccount, userName, password, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the channel's string result unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string Draderex.wsGeneric.IAxGenericWebService.EndXmlValidationByEmail(System.IAsyncResult result) {
            return base.Channel.EndXmlValidationByEmail(result);
        }
        
        /// <summary>
        /// Index 3 is unboxed to Guid?, so a null idAccount passes through as null; the five
        /// strings fill indexes 0 to 2, 4 and 5.
        /// </summary>
        private System.IAsyncResult OnBeginXmlValidationByEmail(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            string userNameSw = ((string)(inValues[1]));
            string passwordSw = ((string)(inValues[2]));
            System.Nullable<System.Guid> idAccount = ((System.Nullable<System.Guid>)(inValues[3]));
            string userName = ((string)(inValues[4]));
            string password = ((string)(inValues[5]));
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginXmlValidationByEmail(wsPassword, userNameSw, passwordSw, idAccount, userName, password, callback, asyncState);
        }
        
        /// <summary>
        /// Places the string result in a one-element array for InvokeAsync.
        /// </summary>
        private object[] OnEndXmlValidationByEmail(System.IAsyncResult result) {
            string retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndXmlValidationByEmail(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raised only when XmlValidationByEmailCompleted has handlers.
        /// </summary>
        private void OnXmlValidationByEmailCompleted(object state) {
            if ((this.XmlValidationByEmailCompleted != null)) {
                System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IAxGenericWebService>.InvokeAsyncCompletedEventArgs)(state));
                this.XmlValidationByEmailCompleted(this, new XmlValidationByEmailCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Passes a null userState.
        /// </summary>
        public void XmlValidationByEmailAsync(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password) {
            this.XmlValidationByEmailAsync(wsPassword, userNameSw, passwordSw, idAccount, userName, password, null);
        }
        
        /// <summary>
        /// Builds the three XmlValidationByEmail delegates on first use and keeps them for later
        /// calls.
        /// </summary>
        public void XmlValidationByEmailAsync(string wsPassword, string userNameSw, string passwordSw, System.Nullable<System.Guid> idAccount, string userName, string password, object userState) {
            if ((this.onBeginXmlValidationByEmailDelegate == null)) {
                this.onBeginXmlValidationByEmailDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.BeginOperationDelegate(this.OnBeginXmlValidationByEmail);
            }
            if ((this.onEndXmlValidationByEmailDelegate == null)) {
                this.onEndXmlValidationByEmailDelegate = new System.ServiceModel.ClientBase<IAxGenericWebService>.EndOperationDelegate(this.OnEndXmlValidationByEmail);
            }
            if ((this.onXmlValidationByEmailCompletedDelegate == null)) {
                this.onXmlValidationByEmailCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnXmlValidationByEmailCompleted);
            }
            // These six entries must match the positions OnBeginXmlValidationByEmail reads.
            base.InvokeAsync(this.onBeginXmlValidationByEmailDelegate, new object[] {
                        wsPassword,
                        userNameSw,
                        passwordSw,
                        idAccount,
                        userName,
                        password}, this.onEndXmlValidationByEmailDelegate, this.onXmlValidationByEmailCompletedDelegate, userState);
        }
        
        /// <summary>
        /// The argument order differs from the other operations here: wsPassword, then the nullable
        /// idConfigurazioneRete, then userName and password, with userNameSw and passwordSw last.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult Draderex.wsGeneric.IAxGenericWebService.BeginXmlGetConfigurazioneRete(string wsPassword, System.Nullable<System.Guid> idConfigurazioneRete, string userName, string password, string userNameSw, string passwordSw, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginXmlGetConfigurazioneRete(wsPassword, idConfigurazioneRete, userName, password, userNameSw, passwordSw, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the channel's string result unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string Draderex.wsGeneric.IAxGenericWebService.EndXmlGetConfigurazioneRete(System.IAsyncResult result) {
            return base.Channel.EndXmlGetConfigurazioneRete(result);
        }
        
        /// <summary>
        /// Index 1 is the Guid?, and userNameSw and passwordSw are read from 4 and 5 rather than 1
        /// and 2, so unpacking copied from another operation would send the wrong values here.
        /// </summary>
        private System.IAsyncResult OnBeginXmlGetConfigurazioneRete(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string wsPassword = ((string)(inValues[0]));
            System.Nullable<System.Guid> idConfigurazioneRete = ((System.Nullable<System.Guid>)(inValues[1]));
            string userName = ((string)(inValues[2]));
            string password = ((string)(inValues[3]));
            string userNameSw = ((string)(inValues[4]));
            string passwordSw = ((string)(inValues[5]));
            return ((Draderex.wsGeneric.IAxGenericWebService)(this)).BeginXmlGetConfigurazioneRete(wsPassword, idConfigurazioneRete, userName, password, userNameSw, passwordSw, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the returned string in the one-element array an EndOperationDelegate must return.
        /// </summary>
        private object[] OnEndXmlGetConfigurazioneRete(System.IAsyncResult result) {
            string retVal = ((Draderex.wsGeneric.IAxGenericWebService)(this)).EndXmlGetConfigurazioneRete(result);
            return new object[] {
                    retVal};
        }
    }
}
