/*
 * Wraps a generated SOAP client (AxGenericWebServiceClient) so the app can call the remote service
 * and get each answer back through App.RaiseEvent. The constructor builds the client from
 * App.Settings and attaches one completion handler per operation. Each public method fills an
 * App.EndOperationEventArgs with state -1 and the txtError_013 message, then starts the async call
 * with that object as user state. The matching Ws_*Completed handler casts the object back, sets
 * Data and state 1 when the call succeeded, and raises it. Callers match answers to requests by
 * IDRequest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;



using Draderex.wsGeneric;
using Syncfusion.SfCalendar.XForms;

namespace Draderex
{
    /// <summary>
    /// Holds a single proxy, so every request from one instance shares the same endpoint, timeouts
    /// and handler wiring.
    /// </summary>
    public class WsCentral
    {
        /// <summary>
        /// Set only by the constructor. If construction failed it stays null, each public call then
        /// throws inside its own try, and that method's catch raises the failure event.
        /// </summary>
        private AxGenericWebServiceClient ws;

        /// <summary>
        /// The handlers must be attached before any *Async call starts, or that call's completion
        /// would raise nothing. Any exception here is discarded, leaving ws unset.
        /// </summary>
        public WsCentral()
        {
            try
            {
                
                // The endpoint address comes from App.Settings.WsAddress, and it overrides the
                // address stored in the generated endpoint configuration.
                ws = new AxGenericWebServiceClient(AxGenericWebServiceClient.EndpointConfiguration.BasicHttpBinding_IAxGenericWebService, App.Settings.WsAddress);
                // Each timeout is read as whole seconds through TimeSpan(hours, minutes, seconds).
                // A value of 90 becomes 1 minute 30 seconds, and 0 gives a zero timeout.
                ws.Endpoint.Binding.CloseTimeout = new TimeSpan(0, 0, App.Settings.SecCloseTimeout);
                ws.Endpoint.Binding.OpenTimeout = new TimeSpan(0, 0, App.Settings.SecOpenTimeout);
                ws.Endpoint.Binding.ReceiveTimeout = new TimeSpan(0, 0, App.Settings.SecReceiveTimeout);
                ws.Endpoint.Binding.SendTimeout = new TimeSpan(0, 0, App.Settings.SecSendTimeout);

                // There is one handler per operation. Most of them raise the args object that the
                // starting method passed as user state. The Ping and IsClientEnabled handlers are
                // empty.
                ws.IsAccountEnabled_v2Completed += Ws_IsAccountEnabled_v2Completed;
                ws.IsClientEnabledCompleted += Ws_IsClientEnabledCompleted;
                ws.PingCompleted += Ws_PingCompleted;;
                ws.XmlCreateAccount_v2Completed += Ws_XmlCreateAccount_v2Completed;
                ws.XmlGetDatatimeServerCompleted += Ws_XmlGetDatatimeServerCompleted;
                ws.XmlLaunchSqlCommandCompressionCompleted += Ws_XmlLaunchSqlCommandCompressionCompleted;
                ws.XmlGetConfigurazioneReteCompressionCompleted += Ws_XmlGetConfigurazioneReteCompressionCompleted;
                ws.XmlSetConfigurazioneReteCompression_v2Completed += Ws_XmlSetConfigurazioneReteCompression_v2Completed;
                ws.SubscriptionManageCompleted += Ws_SubscriptionManageCompleted;
                ws.ReSendValidationEmailCompleted += Ws_ReSendValidationEmailCompleted;
                ws.GetNewsDetailCompleted += Ws_GetNewsDetailCompleted;
                ws.GetImageCompleted +=  Ws_GetImageCompleted;
                ws.GetMapFromCloudCompleted += Ws_GetMapFromCloudCompleted;
                ws.UploadToLocalFileCompleted += Ws_UploadToLocalFileCompleted;
                ws.CreateUpdateCPOICompleted += Ws_CreateUpdateCPOICompleted;
                ws.TicketRegisterCompleted += Ws_TicketRegisterCompleted;
                ws.PasswordRecoveryCompleted += Ws_PasswordRecoveryCompleted;
                ws.LoadAlexaConfigurationFileOnServerCompleted += Ws_LoadAlexaConfigurationFileOnServerCompleted;
                ws.DeleteAlexaConfigurationFileOnServerCompleted += Ws_DeleteAlexaConfigurationFileOnServerCompleted;


            }
            catch (Exception ex)
            {

            }
        }
        #region WS_FUNCTION
        
        /// <summary>
        /// Asks the server to send the account validation email again for App.CurrentUser, with the
        /// localized link text. The answer arrives in Ws_ReSendValidationEmailCompleted.
        /// </summary>
        public void ResendValidationMail(Guid IdRequest)
        {
            try
            {

                var g = App.Settings;
                // This object is a failure report by default (state -1, txtError_013). The
                // completion handler only upgrades it when the call succeeds, so a cancelled call
                // still reports this default.
                var result = new App.EndOperationEventArgs(App.EnumEventType.WsUpload);
                result.IDRequest = IdRequest;
                result.state = -1;
                result.Message = AppResources.txtError_013;

                // If this call throws, the catch below raises nothing, so no answer is delivered
                // for IdRequest.
                ws.ReSendValidationEmailAsync(g.WsPassword, g.SwUserName, g.SwPassord, App.CurrentUser.Name, App.CurrentUser.pwd, AppResources.txtLocalizeLink, result);



            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// esegue il ping del web service
        /// </summary>
        /// <param name="IdRequest"></param>
        public void PingWs(Guid IdRequest)
        {
            try
            {
                // PingCompleted is wired to an empty handler, so a successful ping raises no
                // event. Only an exception at start-up produces the Error event below.
                ws.PingAsync(IdRequest);
            }
            catch (Exception ex)
            {
                // The Error event carries txtError_003 and the request id, and no Data.
                var e = new App.EndOperationEventArgs(App.EnumEventType.Error);              
                e.Message = AppResources.txtError_003;
                e.IDRequest = IdRequest;
                App.RaiseEvent(this,e);
            }
        }
        /// <summary>
        /// fa il login
        /// </summary>
        /// <param name="IdRequest"></param>
        /// <param name="usr"></param>
        /// <param name="pwd"></param>
        public void CheckIfUserExsist(Guid IdRequest, String usr, String pwd)
        {
            
            // This is a failure report by default. Ws_IsAccountEnabled_v2Completed overwrites
            // state with the server's numeric code and picks a message for it.
            var result = new App.EndOperationEventArgs(App.EnumEventType.WsDownload);
            result.Message = AppResources.txtError_013;
            result.state = -1;
            result.IDRequest = IdRequest;
            try
            {
                // The user name and password are passed in as arguments rather than taken from
                // App.CurrentUser, so this works before a user is logged in.
                ws.IsAccountEnabled_v2Async(App.Settings.WsPassword, usr, pwd, result);


            }
            catch (Exception ex)
            {
                // If the call cannot start, the prepared failure object (WsDownload, state -1,
                // txtError_013) is raised at once.
                App.RaiseEvent(this, result);
                
            }
        }
              
        /// <summary>
        /// esegue una query interpretando una qry sql con codice in compressione
        /// </summary>
        /// <param name="IdRequest"></param>
        /// <param name="qry"></param>
        /// <param name="eventtype"></param>
        public void XmlLaunchSqlcmdCompression(Guid IdRequest, String qry, App.EnumEventType eventtype =  App.EnumEventType.WsDownload)
        {
            try
            {
                var g = App.Settings;
                App.EndOperationEventArgs result = new App.EndOperationEventArgs(eventtype);
                result.IDRequest = IdRequest;
                result.state = -1;
                result.Message = AppResources.txtError_013;
                // The query text is compressed with App.Compression.Zip before sending. The
                // handler applies App.Compression.Unzip to the reply, so both sides must agree on
                // that format.
                String qry_Compress = App.Compression.Zip(qry);
                // The event type chosen by the caller (WsDownload by default) travels inside
                // result. This lets one SQL path report as upload or download.
                ws.XmlLaunchSqlCommandCompressionAsync(g.WsPassword, qry_Compress, App.CurrentUser.Name, App.CurrentUser.pwd, g.SwUserName, g.SwPassord, g.DeviceCode,g.DeviceType, g.SwName, g.SwVersion, result);
            }
            catch (Exception ex)
            {
                var e = new App.EndOperationEventArgs(App.EnumEventType.Error);
                e.IDRequest = IdRequest;
                App.RaiseEvent(this, e);
            }

        }
        
        //ottiene ora da server
        public void XmlGetDateTimeServer(Guid IdRequest)
        {
            // The event is created with type receiveDateTimeFromServer, and the handler sets the
            // same type again on success.
            var e = new App.EndOperationEventArgs(App.EnumEventType.receiveDateTimeFromServer);
            e.IDRequest = IdRequest;
            e.state = -1;
            e.Message = AppResources.txtError_013;
            try
            {
                var g = App.Settings;
                ws.XmlGetDatatimeServerAsync(g.WsPassword, e);
            }
            catch (Exception ex)
            {
                App.RaiseEvent(this, e);              
            }
        }

        /// <summary>
        /// scarica da web service lista di tutti le network in compressione
        /// </summary>
        /// <param name="IdRequest"></param>
        public void XmlGetConfigurazioneReteCompression(Guid IdRequest)
        {
            // Starts with type Error. Ws_XmlGetConfigurazioneReteCompressionCompleted changes it
            // to WsDownload only on success, so a cancelled request arrives typed as Error.
            var e = new App.EndOperationEventArgs(App.EnumEventType.Error);
            e.IDRequest = IdRequest;
            e.state = -1;
            e.Message = AppResources.txtError_013;
            try
            {              
                var g = App.Settings;
                // IdRequest is sent to the server as an argument as well as being carried in e.
                ws.XmlGetConfigurazioneReteCompressionAsync(g.WsPassword, IdRequest, App.CurrentUser.Name, App.CurrentUser.pwd, g.SwUserName, g.SwPassord, e);

            }
            catch (Exception ex)
            {
                App.RaiseEvent(this, e);
                
            }

        }
        // ottiene la mappa dal cloud
        public void GetMapFromCloud(Guid IdRequest)
        {
            // Downloads the map for App.CurrentConfiguration.IDNetwork. The reply comes back
            // through Ws_GetMapFromCloudCompleted.
            var g = App.Settings;
            var result = new App.EndOperationEventArgs(App.EnumEventType.WsDownload);
            try
            {
               
                result.IDRequest = IdRequest;
                result.state =  -1;
                result.Message = AppResources.txtError_013;
                ws.GetMapFromCloudAsync(g.WsPassword, g.SwUserName, g.SwPassord, App.CurrentConfiguration.IDNetwork, result);
            }
            catch (Exception ex)
            {
                // On a start-up exception a fresh Error event is raised with no message, not the
                // prepared result.
                var e = new App.EndOperationEventArgs(App.EnumEventType.Error);
                e.IDRequest = IdRequest;
                App.RaiseEvent(this, e);
            }
        }

        /// <summary>
        /// This handler has the same success/failure shape as most handlers below. When the call is
        /// not cancelled, e.Result is stored and state becomes 1. When it is cancelled, the
        /// caller's defaults stay.
        /// </summary>
        private void Ws_GetMapFromCloudCompleted(object sender, GetMapFromCloudCompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                // In the generated proxy, reading e.Result throws if the call ended with an error.
                // Control then jumps to the catch, which leaves state at -1 and swaps the message
                // to txtError_007.
                if ((!(e == null)) && (e.Cancelled == false))
                {

                    result.Data = e.Result;
                    result.state = 1;
                }
            }
            catch (Exception ex)
            {
                result.Message = AppResources.txtError_007;
            }
            // The event is raised on every path: success, cancellation or error.
            App.RaiseEvent(this, result);
        }


        // caricamento mappa su cloud
        public void UploadMapOnCloud(Guid IdRequest, String CompressedString)
        {
            try
            {

                var g = App.Settings;
                var result = new App.EndOperationEventArgs(App.EnumEventType.WsUpload);
               
                result.IDRequest = IdRequest;
                result.state = -1;
                result.Message = AppResources.txtError_013;
                // The compressed string is sent as given, with no zipping here. The network id is
                // passed in two parameter positions, and the constant 2 is passed through
                // unchanged.
                ws.UploadToLocalFileAsync(g.WsPassword, g.SwUserName, g.SwPassord,2, CompressedString, App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.IDNetwork, result);
               
               
            }
            catch (Exception ex)
            {
                var result = new App.EndOperationEventArgs(App.EnumEventType.Error);
                result.IDRequest = IdRequest;
                App.RaiseEvent(this, result);
            }
        }
        /// <summary>
        /// On success, stores the upload reply in Data with state 1. Cancellation keeps state -1
        /// and txtError_013, and an error from e.Result switches the message to txtError_007.
        /// </summary>
        private void Ws_UploadToLocalFileCompleted(object sender, UploadToLocalFileCompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
                {
                    if ((!(e == null)) && (e.Cancelled == false))
                {

                    result.Data = e.Result;
                    result.state = 1;
                }
            }
            catch (Exception ex)
            {
                result.Message = AppResources.txtError_007;
            }
            App.RaiseEvent(this, result);

        }


        /// <summary>
        /// salva lista posizioni pmi in una tabella temporanea ed aspetta che il client comunichi la creazione della mappa passando come parametro la lista di pmi
        /// </summary>
        /// <param name="IdRequest"></param>
        /// <param name="ListOfPos"></param>
        /// <param name="date"></param>
        public void SaveLampPositionsOnCloud(Guid IdRequest, List<String> ListOfPos, DateTime date)
        {
            try
            {
                var g = App.Settings;
                var result = new App.EndOperationEventArgs(App.EnumEventType.WsDownload);

                result.IDRequest = IdRequest;
                result.state = -1;
                result.Message = AppResources.txtError_013;

                // Copies the caller's list into an ObservableCollection for the proxy call. A null
                // list makes this constructor throw, which goes to the catch and raises the Error
                // event.
                var listdevices = new System.Collections.ObjectModel.ObservableCollection<String>(ListOfPos);
                // The date argument and the current network id go to the server with the list. The
                // reply is handled by Ws_CreateUpdateCPOICompleted.
                ws.CreateUpdateCPOIAsync(g.WsPassword, g.SwUserName, g.SwPassord, App.CurrentUser.Name, App.CurrentUser.pwd, App.CurrentConfiguration.IDNetwork, listdevices, date, result);


            }
            catch (Exception ex)
            {
                // Failure to start is reported as a separate Error event carrying only the request
                // id.
                var result = new App.EndOperationEventArgs(App.EnumEventType.Error);
                result.IDRequest = IdRequest;
                App.RaiseEvent(this, result);


            }
        }

        
        // LoadAlexaConfigurationFileOnServer
        public void LoadAlexaConfigurationFileOnServer(Guid IdRequest,String strFileName, String strText )
        {
            try
            {
                var g = App.Settings;
                var result = new App.EndOperationEventArgs(App.EnumEventType.WsUpload);

                result.IDRequest = IdRequest;
                result.state = -1;
                result.Message = AppResources.txtError_013;


                // Sends the file name and text content as plain strings, with no compression. The
                // answer arrives in Ws_LoadAlexaConfigurationFileOnServerCompleted typed as
                // WsUpload.
                ws.LoadAlexaConfigurationFileOnServerAsync(g.WsPassword, App.CurrentUser.Name, App.CurrentUser.pwd , g.SwUserName, g.SwPassord, strFileName, strText, result);


            }
            catch (Exception ex)
            {
                var result = new App.EndOperationEventArgs(App.EnumEventType.Error);
                result.IDRequest = IdRequest;
                App.RaiseEvent(this, result);


            }
        }

        /// <summary>
        /// On success, puts the server's reply in Data with state 1. Otherwise it keeps the
        /// caller's defaults, or txtError_007 when reading e.Result throws.
        /// </summary>
        private void Ws_LoadAlexaConfigurationFileOnServerCompleted(object sender, LoadAlexaConfigurationFileOnServerCompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                if ((!(e == null)) && (e.Cancelled == false))
                {

                    result.Data = e.Result;
                    result.state = 1;
                }
            }
            catch (Exception ex)
            {
                result.Message = AppResources.txtError_007;
            }
            App.RaiseEvent(this, result);
        }



        // DeleteAlexaConfigurationFileOnServer
        public void DeleteAlexaConfigurationFileOnServer(Guid IdRequest, String strFileName)
        {
            try
            {
                var g = App.Settings;
                var result = new App.EndOperationEventArgs(App.EnumEventType.WsUpload);

                result.IDRequest = IdRequest;
                result.state = -1;
                result.Message = AppResources.txtError_013;


                // Identifies the file to delete by name only, along with the current user's and
                // the app's credentials.
                ws.DeleteAlexaConfigurationFileOnServerAsync(g.WsPassword, App.CurrentUser.Name, App.CurrentUser.pwd, g.SwUserName, g.SwPassord, strFileName, result);


            }
            catch (Exception ex)
            {
                var result = new App.EndOperationEventArgs(App.EnumEventType.Error);
                result.IDRequest = IdRequest;
                App.RaiseEvent(this, result);
            }
        }

        /// <summary>
        /// The outcome follows the same rules as the load handler: state 1 with Data on success,
        /// otherwise -1.
        /// </summary>
        private void Ws_DeleteAlexaConfigurationFileOnServerCompleted(object sender, DeleteAlexaConfigurationFileOnServerCompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                if ((!(e == null)) && (e.Cancelled == false))
                {

                    result.Data = e.Result;
                    result.state = 1;
                }
            }
            catch (Exception ex)
            {
                result.Message = AppResources.txtError_007;
            }
            App.RaiseEvent(this, result);
        }

        /// <summary>
        /// Completes SaveLampPositionsOnCloud. The event keeps the WsDownload type set by that
        /// method.
        /// </summary>
        private void Ws_CreateUpdateCPOICompleted(object sender, CreateUpdateCPOICompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                if ((!(e == null)) && (e.Cancelled == false))
                {

                    result.Data = e.Result;
                    result.state = 1;
                }
            }
            catch (Exception ex)
            {
                result.Message = AppResources.txtError_007;
            }
            App.RaiseEvent(this, result);
        }

        /// <summary>
        /// registra una nuova rete al server
        /// </summary>
        /// <param name="IdRequest"></param>
        /// <param name="network"></param>
        /// <param name="usr"></param>
        public void XmlSetConfigurazioneReteCompression_V2(Guid IdRequest, NetworkInfo network, AppUser usr)
        {
            try
            {

                // Here network.IDNetwork must be a valid GUID string. new Guid throws
                // FormatException otherwise, and the catch turns that into an Error event.
                var g = App.Settings;
                                
                //converto gli id in guid
                Guid idnet = new Guid(network.IDNetwork);
                // The configuration is compressed the same way as SQL queries. The handler unzips
                // the reply.
                String compressedconfig = App.Compression.Zip(network.ConfigurationString);
                Guid? idparent = null;
                // An empty IDParent means no parent and is sent as null. A null IDParent is not
                // equal to "", so it reaches the Guid constructor, which throws and leads to the
                // Error event.
                if (network.IDParent != "")
                    idparent = new Guid(network.IDParent);
                            
                // Unlike most methods, the plain IdRequest Guid is the user state.
                // Ws_XmlSetConfigurazioneReteCompression_v2Completed therefore builds its own
                // result object instead of reusing one.
                ws.XmlSetConfigurazioneReteCompression_v2Async(g.WsPassword, idnet, compressedconfig, network.NetworkName, null, null, null, idparent, usr.Name, usr.pwd, g.SwUserName, g.SwPassord, IdRequest);

            }
            catch (Exception ex)
            {
                // Nothing is sent when the call cannot start. Callers see only this Error event
                // with their request id.
                var event_ = new App.EndOperationEventArgs(App.EnumEventType.Error);
                event_.IDRequest = IdRequest;
                App.RaiseEvent(this, event_);
            }
        }

       /// <summary>
       /// fa il subscribe o unsubscribe di una rete
       /// </summary>
       /// <param name="IdRequest"></param>
       /// <param name="beaconlist"></param>
       /// <param name="usr"></param>
       /// <param name="operationtype"></param>
        public void SubscriptionManage(Guid IdRequest,string beaconlist, AppUser usr, Int16 operationtype)
        {
            try
            {
                var g = App.Settings;
                // Here too the Guid itself is the user state, and the completion handler creates
                // the result. The operation type is passed to the server unchanged.
                ws.SubscriptionManageAsync(g.WsPassword, beaconlist, usr.IDAccount, g.SwUserName, g.SwPassord, operationtype, IdRequest);


            }
            catch (Exception ex)
            {
                // This failure event carries txtError_013, like the default reports elsewhere.
                var result = new App.EndOperationEventArgs(App.EnumEventType.Error);
                result.Message = AppResources.txtError_013;
                result.IDRequest = IdRequest;
                App.RaiseEvent(this, result);

            }
        }
        /// <summary>
        /// crea un account nel server 
        /// </summary>
        /// <param name="idRequest"></param>
        /// <param name="user"></param>
        public void XmlCreateAccount_v2(Guid idRequest, AppUser user)
        {
            // Typed as Error until success. Ws_XmlCreateAccount_v2Completed switches the type to
            // WsUpload only when the call completes without cancellation.
            App.EndOperationEventArgs result = new App.EndOperationEventArgs(App.EnumEventType.Error);
            result.IDRequest = idRequest;
            result.state = -1;
            result.Message = AppResources.txtError_013;


            try
            {
                GlobalSettings g = App.Settings;
                // user.IDAccount must parse as a GUID, or the constructor throws before any
                // request is sent. The prepared Error result is then raised from the catch.
                Guid iGuid = new Guid(user.IDAccount);
                // The service user name here comes from AppResources.SwUserName, while the
                // password comes from settings. The nulls and true flags are passed as literal
                // arguments.
                ws.XmlCreateAccount_v2Async(g.WsPassword, g.SwUserName, g.SwPassord, iGuid, user.Name, user.pwd, user.Email, null, null, null, null, true, null, null, true, AppResources.txtLocalizeLink, AppResources.SwUserName, result);    



            }
            catch (Exception ex)
            {
                App.RaiseEvent(this, result);
                
            }
        }

        /// <summary>
        /// mette il ticket
        /// </summary>
        /// <param name="IdRequest"></param>
        /// <param name="user"></param>
        /// <param name="Title"></param>
        /// <param name="Description"></param>
        /// <param name="Phone"></param>
        public void TicketRegister(Guid IdRequest, AppUser user, String Title, String Description, string Phone)
        {
            var g = App.Settings;
            var result = new App.EndOperationEventArgs(App.EnumEventType.WsUpload);

            result.IDRequest = IdRequest;
            result.state = -1;
            result.Message = AppResources.txtError_013;
            try
            {
                // Sends the ticket with DateTime.Now as its timestamp and two empty strings. The
                // user is identified by IDAccount and Email rather than by name.
                ws.TicketRegisterAsync(g.WsPassword, user.IDAccount, user.Email, user.pwd, Phone, Title, Description, AppResources.txtLocalizeLink, "", "", DateTime.Now, AppResources.SwUserName, g.SwPassord, result);
            }
            catch (Exception ex)
            {
                App.RaiseEvent(this, result);
                
            }
        }

        /// <summary>
        /// esegue il reset dela password e la spedisce via email
        /// </summary>
        /// <param name="IdRequest"></param>
        /// <param name="Email"></param>
        public void PasswordRecovery(Guid IdRequest, String Email)
        {
            var g = App.Settings;
            var result = new App.EndOperationEventArgs(App.EnumEventType.WsUpload);

            result.IDRequest = IdRequest;
            result.state = -1;
            result.Message = AppResources.txtError_013;
            try
            {
                // No logged-in user is needed, because only the email address identifies the
                // account. The reply arrives in Ws_PasswordRecoveryCompleted.
                ws.PasswordRecoveryAsync(g.WsPassword, AppResources.SwUserName, g.SwPassord, Email, AppResources.txtLocalizeLink, result);
            }
            catch (Exception ex)
            {
                App.RaiseEvent(this, result);
                
            }
        }
        /// <summary>
        /// scarica le novità dal server
        /// </summary>
        /// <param name="IdRequest"></param>
        public void GetNewsDetail(Guid IdRequest)
        {
            var g = App.Settings;
            var result = new App.EndOperationEventArgs(App.EnumEventType.WsDownload);

            result.IDRequest = IdRequest;
            result.state = -1;
            result.Message = AppResources.txtError_013;
            try
            {
                // The request id is also sent to the server, converted to its string form.
                ws.GetNewsDetailAsync(g.WsPassword, g.SwUserName, g.SwPassord, App.CurrentUser.Name, App.CurrentUser.pwd, IdRequest.ToString(), AppResources.txtLocalizeLink, result);
            }
            catch (Exception ex)
            {

                App.RaiseEvent(this, result);
                
            }
        }
        /// <summary>
        /// scarica un immagine dal server
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="IdRequest"></param>
        public void GetImage(string filename, Guid IdRequest)
        {
            // Downloads one file by name. Ws_GetImageCompleted tells an image (state 1) apart from
            // no image (state 0).
            App.EndOperationEventArgs result = new App.EndOperationEventArgs(App.EnumEventType.WsDownload);
            result.IDRequest = IdRequest;
            result.state = -1;
            result.Message = AppResources.txtError_013;
            try
            {
                GlobalSettings g = App.Settings;
                ws.GetImageAsync(g.WsPassword, g.SwUserName, g.SwPassord, App.CurrentUser.Name, App.CurrentUser.pwd, filename, result);
            }
            catch (Exception ex)
            {

                App.RaiseEvent(this, result);
               
            }
        }
        #endregion

        #region "WS_Callback"

        private void Ws_GetImageCompleted(object sender, GetImageCompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                if ((!(e == null)) && (e.Cancelled == false))
                {
                    // A null result is a valid answer meaning no image. Example: a missing file
                    // gives state 0 and Data left unset, while bytes returned give state 1.
                    if(e.Result != null)
                    {
                        result.Data = e.Result;
                        result.state = 1;
                    }
                    else
                    {
                        // On this path Message still holds txtError_013 from GetImage, because
                        // this branch does not clear it.
                        result.state = 0;//nessuna immagine presente
                    }
                }
            }
            catch (Exception ex)
            {

            }
            App.RaiseEvent(this, result);
        }
        /// <summary>
        /// Unlike the other handlers, this one copies the server's integer code into state and sets
        /// no Data. Callers must read the state value, not just check whether it equals 1.
        /// </summary>
        private void Ws_IsAccountEnabled_v2Completed(object sender, IsAccountEnabled_v2CompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                if ((!(e == null)) && (e.Cancelled == false))
                {
                    //qui devo controllare i vari stati di uscita
                    result.state = e.Result;
                    // Only the App.WSResponse.ok code clears the message. Any other code at or
                    // above 1 keeps txtError_013.
                    if (result.state == (int)App.WSResponse.ok)
                    {
                        result.Message = "";
                    }
                    else if (result.state < 1)
                    {
                        // Maps each known negative or zero code to its own message. Example: -2
                        // gives txtError_008 and -1 gives txtError_012. A code with no matching
                        // case keeps txtError_013.
                        switch (result.state)
                        {
                            case -1:
                                result.Message = AppResources.txtError_012; //"errore nell'esecuzione della query";
                                break;
                            case (int)App.WSResponse.ko:
                                result.Message = AppResources.txtError_010; //"non esiste l'account";
                                break;
                            case -2:
                                result.Message = AppResources.txtError_008; //"password servizi sbagliata";
                                break;
                            case (int)App.WSResponse.badPassword:
                                result.Message = AppResources.txtError_009; //"password user sbagliata";
                                break;
                            case (int)App.WSResponse.not_valid:
                                result.Message = AppResources.txtBadPassword;
                                break;

                        }

                    }
                }


            }
            catch (Exception ex)
            {
                result.Message = AppResources.txtError_007;
            }
            App.RaiseEvent(this, result);
        }
        /// <summary>
        /// The reply is Unzipped before storing. A reply that cannot be decompressed throws into
        /// the catch, leaving state -1 with txtError_007.
        /// </summary>
        private void Ws_XmlLaunchSqlCommandCompressionCompleted(object sender, XmlLaunchSqlCommandCompressionCompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                if ((!(e == null)) && (e.Cancelled == false))
                {
                    result.Data = App.Compression.Unzip(e.Result);

                    result.state = 1;
                    result.Message = "";

                }
            }
            catch (Exception ex)
            {
                result.Message = AppResources.txtError_007;

            }
            App.RaiseEvent(this, result);
        }
        
        /// <summary>
        /// Sets Type to WsUpload on success, overriding the Error type given in
        /// XmlCreateAccount_v2.
        /// </summary>
        private void Ws_XmlCreateAccount_v2Completed(object sender, XmlCreateAccount_v2CompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                if ((!(e == null)) && (e.Cancelled == false))
                {
                    result.Type = App.EnumEventType.WsUpload;
                    result.Data = e.Result;
                    result.state = 1;
                    result.Message = "";
                }
            }
            catch (Exception ex)
            {
                result.Message = AppResources.txtError_007;
            }
            App.RaiseEvent(this, result);
        }
        /// <summary>
        /// Empty, so completed pings produce no event.
        /// </summary>
        void Ws_PingCompleted(object sender, PingCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Empty. No public method in this class starts IsClientEnabled.
        /// </summary>
        void Ws_IsClientEnabledCompleted(object sender, IsClientEnabledCompletedEventArgs e)
        {

        }
        /// <summary>
        /// Stores the server's date-time reply unchanged as Data.
        /// </summary>
        void Ws_XmlGetDatatimeServerCompleted(object sender, XmlGetDatatimeServerCompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                if ((!(e == null)) && (e.Cancelled == false))
                {
                    result.Type = App.EnumEventType.receiveDateTimeFromServer;
                    result.Data = e.Result;
                    result.state = 1;
                    result.Message = "";
                }
            }
            catch (Exception ex)
            {
                result.Message = AppResources.txtError_007;
            }
            App.RaiseEvent(this, result);
        }

        /// <summary>
        /// The network list arrives compressed and is unzipped before being stored in Data.
        /// </summary>
        private void Ws_XmlGetConfigurazioneReteCompressionCompleted(object sender, XmlGetConfigurazioneReteCompressionCompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                if ((!(e == null)) && (e.Cancelled == false))
                {
                    result.Type = App.EnumEventType.WsDownload;
                    result.Data = App.Compression.Unzip(e.Result);
                    result.state = 1;
                    result.Message = "";
                }
            }
            catch (Exception ex)
            {
                result.Message = AppResources.txtError_007;
            }
            App.RaiseEvent(this, result);
        }
        /// <summary>
        /// The user state is the request Guid, not an args object, so a new failure result is built
        /// here first.
        /// </summary>
        private void Ws_XmlSetConfigurazioneReteCompression_v2Completed(object sender, XmlSetConfigurazioneReteCompression_v2CompletedEventArgs e)
        {
            Guid requestid = Guid.Empty;
            var result = new App.EndOperationEventArgs(App.EnumEventType.WsUpload);
           //prima creo il risultato negativo
            try
            {
                result.state = -1;
                // If UserState is not a Guid, the cast throws. requestid then stays Guid.Empty,
                // and the event is raised with that empty id.
                requestid = (Guid)e.UserState;
                if ((!(e == null)) && (e.Cancelled == false))
                {
                    result.Data = App.Compression.Unzip(e.Result);
                    result.state = 1;
                }
            }
            catch (Exception ex)
            {
                result.state = -1;
            }
            // The request id is applied after the try, so it is set on success and failure alike.
            result.IDRequest = requestid;
            App.RaiseEvent(this, result); ;
        }

        /// <summary>
        /// This handler also receives the plain request Guid and builds its own result. The default
        /// state is -1.
        /// </summary>
        private void Ws_SubscriptionManageCompleted(object sender, SubscriptionManageCompletedEventArgs e)
        {
            Guid requestid = Guid.Empty;
            var result = new App.EndOperationEventArgs(App.EnumEventType.WsUpload);
            //prima creo il risultato negativo
            try
            {
                result.state = -1;
                requestid = (Guid)e.UserState;
                if ((!(e == null)) && (e.Cancelled == false))
                {
                    result.Data = e.Result;
                    // Any non-negative count counts as success. Example: 3 gives state 1, 0 gives
                    // state 1, and -1 keeps state -1 while Data still holds -1.
                    if (e.Result >= 0)//>0 = numero di righe scritte >= 0 flgok 
                    {
                        result.state = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                result.state = -1;
                // The message is set only on this exception path. Success and negative-result
                // events leave Message at its default.
                result.Message = AppResources.txtError_013;
            }
            result.IDRequest = requestid;
            App.RaiseEvent(this, result); ;


        }

        private void Ws_GetNewsDetailCompleted(object sender, GetNewsDetailCompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                if ((!(e == null)) && (e.Cancelled == false))
                {
                    result.Type = App.EnumEventType.WsDownload;
                    result.Data = e.Result;
                    result.state = 1;
                    result.Message = "";
                }
            }
            catch (Exception ex)
            {
                result.Message = AppResources.txtError_007;
            }
            App.RaiseEvent(this, result);
        }
        /// <summary>
        /// The outer try also covers App.RaiseEvent, so an exception thrown during event dispatch
        /// is absorbed here.
        /// </summary>
        private void Ws_ReSendValidationEmailCompleted(object sender, ReSendValidationEmailCompletedEventArgs e)
        {
            try
            {
                var result = (App.EndOperationEventArgs)e.UserState;
                try
                {
                    if ((!(e == null)) && (e.Cancelled == false))
                    {
                        try
                        {
                            // This repeats the outer check. Reaching it requires the same
                            // non-cancelled state, and on success it marks the result WsUpload
                            // with state 1.
                            if ((!(e == null)) && (e.Cancelled == false))
                            {
                                result.Type = App.EnumEventType.WsUpload;
                                result.Data = e.Result;
                                result.state = 1;
                                result.Message = "";
                            }
                        }
                        catch (Exception ex)
                        {
                            result.Message = AppResources.txtError_007;
                        }
                    }
                }
                catch (Exception ex)
                {
                    result.Message = AppResources.txtError_007;
                }
                // Raised whether or not the inner blocks succeeded, carrying either the success
                // data or the failure message.
                App.RaiseEvent(this, result);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// The catch is empty. An error in e.Result therefore leaves state -1 with the txtError_013
        /// set in TicketRegister.
        /// </summary>
        private void Ws_TicketRegisterCompleted(object sender,  TicketRegisterCompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                if ((!(e == null)) && (e.Cancelled == false))
                {
                    result.Data = e.Result;
                    result.state = 1;
                }
            }
            catch (Exception ex)
            {

            }
            App.RaiseEvent(this, result);
        }

        /// <summary>
        /// Completes PasswordRecovery. It has the same rules as the ticket handler: state 1 with
        /// Data on success, otherwise -1 with txtError_013.
        /// </summary>
        private void Ws_PasswordRecoveryCompleted(object sender, PasswordRecoveryCompletedEventArgs e)
        {
            var result = (App.EndOperationEventArgs)e.UserState;
            try
            {
                if ((!(e == null)) && (e.Cancelled == false))
                {
                    result.Data = e.Result;
                    result.state = 1;
                }
            }
            catch (Exception ex)
            {
            }
            App.RaiseEvent(this, result);
        }

       

        #endregion
    }
}
