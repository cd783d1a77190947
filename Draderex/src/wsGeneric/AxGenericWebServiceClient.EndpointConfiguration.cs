/*
 * Client channel code for the DeleteAlexaConfigurationFileOnServer service operation, in the
 * asynchronous Begin/End style. The Begin call packs its arguments and starts the request. The End
 * call must be given the IAsyncResult that Begin returned, and it yields the service's boolean
 * result. Warning 1591 for missing XML documentation is turned off for this code.
 */
#pragma warning disable 1591

namespace Draderex.wsGeneric {
    
    
    public partial class AxGenericWebServiceClient : System.ServiceModel.ClientBase<IAxGenericWebService>, IAxGenericWebService {
        public enum EndpointConfiguration {
            BasicHttpBinding_IAxGenericWebService,
        }

        private partial class AxGenericWebServiceClientChannel : System.ServiceModel.ClientBase<IAxGenericWebService>.ChannelBase<IAxGenericWebService>, IAxGenericWebService {
            
            public System.IAsyncResult BeginDeleteAlexaConfigurationFileOnServer(string wsPassword, string userName, string password, string userNameSw, string passwordSw, string strFileName, System.AsyncCallback callback, object asyncState) {
                // The array order must match the operation's parameter order, because the
                // arguments are passed by position.
                object[] _args = new object[6];
                _args[0] = wsPassword;
                _args[1] = userName;
                _args[2] = password;
                _args[3] = userNameSw;
                _args[4] = passwordSw;
                _args[5] = strFileName;
                return base.BeginInvoke("DeleteAlexaConfigurationFileOnServer", _args, callback, asyncState);
            }
            
            public bool EndDeleteAlexaConfigurationFileOnServer(System.IAsyncResult result) {
                object[] _args = new object[0];
                return ((bool)(base.EndInvoke("DeleteAlexaConfigurationFileOnServer", _args, result)));
            }
        }
    }
}
#pragma warning restore 1591
