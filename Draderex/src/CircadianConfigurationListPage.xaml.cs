/*
 * Lists the circadian cycles stored for the current network and keeps them in step with a gateway
 * reached over MQTT. On appearing, the page checks that the network has a gateway lamp with a
 * usable address. It then queues topic and command pairs in two semicolon-separated strings and
 * connects on a background task. Replies, failures and timeouts all come back through
 * App.RaiseEvent into App_EndOperation, which sends the next queued command until the queue is
 * empty. TryToMqttConnect then raises a final response that returns ConnectionState to default and
 * redraws the list. The rename, delete and scheduler-state popups report their results through the
 * same event, and boolean flags record which operation each result belongs to.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using FFImageLoading.Forms;
using SkiaSharp.Views.Forms;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircadianConfigurationListPage : ContentPage
    {
        /// <summary>
        /// Non-null while the loading popup is up. OpenLoadingPopup opens one only when this is
        /// null, and CloseLoadingPopup clears it before popping, so at most one loading popup is
        /// stacked.
        /// </summary>
        private LoadingPopupPage Loading = null;
        /// <summary>
        /// Shared by the new-cycle prompt and the rename prompt. While it is non-null no second
        /// prompt opens, until EventInputPopup or EventCloseInputPopup clears it.
        /// </summary>
        private InputPopup Input = null;
        private AlertPopup Alert = null;
        /// <summary>
        /// Confirmation popup used for both the status change and the delete. It stays set after
        /// being shown and is cleared only when EventChoosePopup arrives, so a second confirmation
        /// cannot open before the first is answered.
        /// </summary>
        private AlertChoosePopup ChoosePopup = null;
        /// <summary>
        /// Reused for every event this page raises through App.RaiseEvent.
        /// </summary>
        private App.EndOperationEventArgs Event;
        /// <summary>
        /// Non-null while this page owns a connection attempt or connection. EventMqttConnected is
        /// acted on only while it is set, so a connect that completes after the timeout has cleared
        /// it is ignored.
        /// </summary>
        private Task MqTTConnectionTask = null;
        /// <summary>
        /// ListNetworkError holds newline-separated names of networks that failed. ListCommands and
        /// ListTopics are queues whose entries each end in ';'. They pair by position: the i-th
        /// command goes to the i-th topic, and the first entry of both is removed once it is sent.
        /// </summary>
        private string ListNetworkError
            ,ListCommands
            ,ListTopics;

        /// <summary>
        /// CONN_STATE_WAIT while a queue is being worked through. CONN_STATE_DEFAULT once it is
        /// finished, which makes the next response redraw the list instead of sending more.
        /// </summary>
        private int ConnectionState;
        private int CONN_STATE_DEFAULT = 0
            ,CONN_STATE_WAIT = 1;

        /// <summary>
        /// Flags that tie a popup result or a sent command to the operation in progress.
        /// TryToMqttSendCommand reads them to decide whether a reply timeout is started.
        /// </summary>
        private bool IsRemote
            , IsDeleteCircadian
            , IsDeleteAllDay
            , IsEnableDisableSlot
            , IsChangingCircadianStatus
            , IsRenameCircadian;


        /// <summary>
        /// Limits are counted in timer ticks. The connection check fails once the counter exceeds
        /// 10, which is on the twelfth tick after a reset. The communication check fails at 3 or
        /// more, which is on the fourth tick.
        /// </summary>
        private int TIMEOUT_CONNECTION_SEC = 10
                , TIMEOUT_COMMUNICATION_SEC = 3
                , TimeoutMqttConnectionCounter = 0
                , TimeoutMqttCommunicationCounter = 0;
              


        /// <summary>
        /// Network captured at construction or at a network switch. Before sending or storing, it
        /// is compared by IDNetwork with App.CurrentConfiguration, so replies are applied only to
        /// the network they were requested for.
        /// </summary>
        private NetworkInfo CurrentNetwork;

        /// <summary>
        /// Rebuilt by ShowMqttCircadian on every redraw and set as the binding context.
        /// </summary>
        private CircadianConfigurationListViewModel MyCircadiansList;

        /// <summary>
        /// Target of the rename prompt, set by EventSelectedItem and read when the new name
        /// arrives.
        /// </summary>
        private CircadianCycle CircadianToRename;
        /// <summary>
        /// Target of the delete confirmation. CreateCommandsForDelete and RemoveCircadianFromList
        /// both read it.
        /// </summary>
        private CircadianCycle CircadianToDelete;

        /// <summary>
        /// If a set-up step throws and no network is selected, the subtitle shows the error text.
        /// With a network selected, the exception is dropped.
        /// </summary>
        public CircadianConfigurationListPage()
        {
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                SetFooterGridRowHeight();
                SetNavBarProperty();
                SetControlLabelText();
                CurrentNetwork = App.CurrentConfiguration;
            }
            catch (Exception)
            {
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }

        }

        /// <summary>
        /// Hooks the app and MQTT events, then either starts the gateway exchange or shows one of
        /// three messages: no network selected, no gateway driver, or a gateway without a usable
        /// address. OnDisappearing undoes the hooks, which keeps handlers from piling up across
        /// appearances.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();


            try
            {
                App.EndOperation += App_EndOperation;
                NavigationBar.btnAdd_EventClick += NavigationBar_btnAdd_EventClick;

                // OnDisappearing sets the service to null, so a fresh instance is fetched from the
                // DependencyService each time the page appears.
                if (App.MqttService == null)
                {
                    App.MqttService = DependencyService.Get<InterfaceMQTT>();
                }

                // Clearing the task makes the next TryToMqttConnect open a new connection rather
                // than reuse the previous one.
                if (MqTTConnectionTask != null)
                {
                    MqTTConnectionTask = null;
                }

                App.MqttService.SomeEvent += MqttEvent;

                if (App.CurrentConfiguration != null)
                {
                    // CheckMGWDevice looks for any driver whose short name contains MGW.
                    // CheckMGWWifiSettings then requires such a lamp to have a usable DHCP
                    // address, which GetIpToConnectTo later connects to.
                    if (CheckMGWDevice())
                    {
                        if (CheckMGWWifiSettings())
                        {
                            lblMsgError.IsVisible = false;
                            InitDraderex();
                        }
                        else
                        {
                            // The status control is hidden along with showing the message, so
                            // switching the scheduler is not offered without a gateway.
                            imgCircadianStatus.IsVisible = false;
                            lblCircadianStatus.IsVisible = false;
                            boxSchedulerStatus.IsVisible = false;
                            boxSchedulerStatus.IsEnabled = false;
                            lblMsgError.IsVisible = true;
                            lblMsgError.Text = AppResources.txtNoMGWWifiSettingsFound;
                        }
                    }
                    else
                    {
                        imgCircadianStatus.IsVisible = false;
                        lblCircadianStatus.IsVisible = false;
                        boxSchedulerStatus.IsVisible = false;
                        boxSchedulerStatus.IsEnabled = false;
                        lblMsgError.IsVisible = true;
                        lblMsgError.Text = AppResources.txtNoMGWDeviceInNetwork;
                    }
                }
                else
                {
                    imgCircadianStatus.IsVisible = false;
                    lblCircadianStatus.IsVisible = false;
                    boxSchedulerStatus.IsVisible = false;
                    boxSchedulerStatus.IsEnabled = false;
                    lblMsgError.IsVisible = true;
                    lblMsgError.Text = AppResources.txtNoNetworkSelected;
                }
            }
            catch (Exception)
            {

            }


        }

        /// <summary>
        /// Disconnects and releases the MQTT service and unhooks both handlers, then stops any
        /// timer this page started. Exceptions are dropped so that base.OnDisappearing is still
        /// called last.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                App.MqttService.DisconnectMQTT();
                App.MqttService.SomeEvent -= MqttEvent;
                App.MqttService = null;

                App.EndOperation -= App_EndOperation;
                NavigationBar.btnAdd_EventClick -= NavigationBar_btnAdd_EventClick;


                // The connection timer and the communication timer are both keyed by ClassId, so
                // this stops whichever one is running.
                if (App.Timersubscribers.Contains(ClassId))
                {
                    App.StopTimerForSubscriber(ClassId);
                    TimeoutMqttConnectionCounter = 0;
                }
            }
            catch (Exception)
            {

            }
            base.OnDisappearing();
        }

        //*************************************************************************************//

        async void App_EndOperation(Object sender, App.EndOperationEventArgs e)
        {
            // Handles every App.EndOperation event: connection results, gateway replies, timeouts
            // and popup results, with e.Type alone choosing the branch. Any exception is dropped,
            // so a branch that fails part-way leaves popups and flags as they were.
            try
            {
                if (e.Type == App.EnumEventType.EventMqttConnected)
                {
                    // The page subscribes to the Rx topic before the first queued command goes
                    // out, so the reply arrives on a topic already listened to.
                    if (this.MqTTConnectionTask != null)
                    {
                        if (App.MqttService.Subscrive(App.Settings.strTopicMqttCircadianRx))
                        {
                            await TryToMqttSendCommand();

                        }
                        else
                        {

                            // A failed subscribe is shown as a gateway connection error with the
                            // retry button.
                            AlertErrorBLE();
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventMqttResponse)
                {
                    // Any reply stops the reply timeout started for the command that was just
                    // sent.
                    if (App.Timersubscribers.Contains(ClassId))
                    {
                        App.StopTimerForSubscriber(ClassId);
                        TimeoutMqttCommunicationCounter = 0;
                    }


                    if (e.Data != null)
                    {
                        // Reply to getcirca: cycle records that are merged into the stored cycles.
                        if (e.Data.ToString().StartsWith("!#circadia"))
                        {
                            SetCurrentGwCircadian(e.Data.ToString());

                        }
                        else if (e.Data.ToString().Length == 1)
                        {
                            // A one-character reply is the getstate answer: "1" enables every
                            // stored cycle and "0" disables them. Other single characters are
                            // ignored.
                            if (e.Data.ToString() == "0")
                            {
                                SetCurrentGwCircadianStatus(false);
                            }
                            else if (e.Data.ToString() == "1")
                            {
                                SetCurrentGwCircadianStatus(true);
                            }
                        }
                        else if (e.Data.ToString() == "OK")
                        {
                            // OK confirms the removeci command. The cycle is removed locally only
                            // after this confirmation, and then the network is saved and the list
                            // redrawn.
                            if (RemoveCircadianFromList())
                            {

                                await SaveNetworkConfiguration();

                                ShowMqttCircadian();

                                await CloseLoadingPopup();
                                OpenAlertPopup(AppResources.txtOperationComplete, AppResources.txtCircadianDeletionComplete, false, false);

                            }
                        }

                        // Reached for every non-null reply, including the empty one raised for set
                        // commands and the final one from TryToMqttConnect. In wait state the next
                        // queued command is sent. In default state the queue is done, so the list
                        // is drawn and adding is enabled.
                        if (ConnectionState == CONN_STATE_DEFAULT)
                        {
                            ShowMqttCircadian();
                            NavigationBar.IsAddVisible = true;
                        }
                        else
                        {
                            await TryToMqttSendCommand();
                        }

                    }
                }
                else if (e.Type == App.EnumEventType.EventMqttFailed || e.Type == App.EnumEventType.EventMqttCommunicationTimeout)
                {
                    // IsLastConnectionError decides between the error screen and another send, and
                    // it may empty the queues first.
                    if (IsLastConnectionError())
                    {
                        AlertErrorBLE();
                    }
                    else
                    {
                        await TryToMqttSendCommand();
                    }
                }
                else if (e.Type == App.EnumEventType.EventInputPopup)
                {
                    // The loading popup covers the gap before navigation or saving.
                    await OpenLoadingPopup(true, AppResources.txtPleaseWait, "", false);
                    Input = null;

                    // One prompt serves both naming a new cycle and renaming one.
                    // IsRenameCircadian, set when an item was selected, tells them apart. An empty
                    // name is rejected in both cases.
                    if (IsRenameCircadian == false)
                    {
                        if (e.Data.ToString() != "")
                        {
                            await CloseLoadingPopup();
                            // The new cycle gets a fresh GUID string as its id and is configured
                            // on the settings page. It is not added to this list here.
                            await Navigation.PushAsync(new CircadianSettingsPage(e.Data.ToString(), Guid.NewGuid().ToString()));
                        }
                        else
                        {
                            await CloseLoadingPopup();
                            OpenAlertPopup(AppResources.txtAttention, AppResources.txtNotValidValue, false, false);
                        }
                    }
                    else
                    {
                        // The flag is cleared before the result is used, so the next prompt starts
                        // out as a new-cycle prompt.
                        IsRenameCircadian = false;
                        if (e.Data.ToString() != "")
                        {
                            // Renames by old name, so every cycle sharing that name is renamed.
                            RenameCircadian(CircadianToRename.CircadianName, e.Data.ToString());
                            await SaveNetworkConfiguration();
                            await CloseLoadingPopup();
                            ShowMqttCircadian();
                        }
                        else
                        {
                            await CloseLoadingPopup();
                            OpenAlertPopup(AppResources.txtAttention, AppResources.txtNotValidValue, false, false);
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventCloseInputPopup)
                {
                    Input = null;
                }
                else if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    if (e.Data != null)
                    {
                        // Touching an item opens the settings page for that cycle, with its name
                        // and id.
                        CircadianCycle cc = (CircadianCycle)e.Data;
                        await Navigation.PushAsync(new CircadianSettingsPage((CircadianCycle)e.Data, cc.CircadianName, cc.IDCircardian, true));
                    }
                }
                else if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    
                    // Cleared first so that a later confirmation can open. The result text then
                    // decides the action.
                    ChoosePopup = null;
                    if (e.Data.ToString() != "" && e.Data != null)
                    {
                        // The popups were created with txtConfirm and the upper-cased txtCancel,
                        // so results are compared with exactly those strings.
                        if (e.Data.ToString() == AppResources.txtConfirm)
                        {
                            if (IsChangingCircadianStatus)
                            {
                                IsChangingCircadianStatus = true;
                                // The label shows the action on offer. The disable text means the
                                // scheduler is on, so confirming turns it off.
                                if (lblCircadianStatus.Text == AppResources.txtDisableCircadian)
                                {
                                    SetCircadianStatus(false);
                                }
                                else
                                {
                                    SetCircadianStatus(true);
                                }

                            }
                            else if (IsDeleteCircadian)
                            {
                                // A delete queues a single removeci command and stays in wait
                                // state. The OK reply then removes the cycle locally.
                                if (CircadianToDelete != null)
                                {
                                    await OpenLoadingPopup(true, AppResources.txtPleaseWait, AppResources.txtDeletingData, false);
                                    CreateCommandsForDelete();
                                    ConnectionState = CONN_STATE_WAIT;
                                    await TryToMqttSendCommand();
                                }
                            }
                        }
                        else if (e.Data.ToString() == AppResources.txtCancel.ToUpper())
                        {
                            // Cancel clears both pending operations, since either one could have
                            // opened this popup.
                            IsChangingCircadianStatus = false;
                            IsDeleteCircadian = false;
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventMenuPopup)
                {
                    if (e.Data.ToString() != "")
                    {
                        // The menu has a single option, which opens the rename prompt filled in
                        // with the current name.
                        if (e.Data.ToString() == AppResources.txtRenameCircadianCycle)
                        {
                            if (Input == null)
                            {
                                Input = new InputPopup(AppResources.txtRenameCircadianCycle, CircadianToRename.CircadianName,false);
                                await Navigation.PushPopupAsync(Input);
                            }
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventSelectedItem)
                {
                    if (e.Data != null)
                    {
                        // The item is marked for renaming before the menu is shown, so the later
                        // EventInputPopup is handled as a rename.
                        CircadianToRename = (CircadianCycle)e.Data;
                        IsRenameCircadian = true;

                        List<string> OptionsList = new List<string>();
                        OptionsList.Add(AppResources.txtRenameCircadianCycle);

                        OptionsMenuPopup OptionsMenu = new OptionsMenuPopup(OptionsList,AppResources.txtOptions,AppResources.txtClose);
                        await Navigation.PushPopupAsync(OptionsMenu);
                    }
                }
                else if(e.Type == App.EnumEventType.EventCloseMenuPopup)
                {
                    // A closed menu clears the rename flag, so a later name prompt creates a new
                    // cycle.
                    IsRenameCircadian = false;
                }
                else if (e.Type == App.EnumEventType.EventDeleteItem)
                {
                    if (e.Data != null)
                    {
                        // The target and flag are stored before the confirmation opens.
                        // EventChoosePopup acts on them after Confirm.
                        CircadianToDelete = (CircadianCycle)e.Data;
                        IsDeleteCircadian = true;
                        OpenAlertChoosePopup(AppResources.txtAttention, AppResources.txtDeleteCircadianMsg, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                    }
                        
                }
            }
            catch (Exception)
            {

            }
        }


        //**** EVENT ***********************************************************************//
        private async void NavigationBar_btnAdd_EventClick(System.Object sender, System.EventArgs e)
        {
            // Opens the new-cycle name prompt unless one is already open. The entered name comes
            // back as EventInputPopup with IsRenameCircadian false.
            try
            {
                // At most 54 cycles, one per gateway template id (001-054). With 53 stored, one
                // more can be added; at 54 the alert is shown instead.
                if (App.CurrentConfiguration.ListCircadianCycles.Count < 54)
                {
                    if (Input == null)
                    {
                        Input = new InputPopup(AppResources.txtNewCircadianCycle, AppResources.txtEnterCircadianCycleName,false);
                        await Navigation.PushPopupAsync(Input);
                    }
                }
                else
                {
                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtReachedMaxNumberCircadianTemplateMsg, false, false);
                }
            }
            catch (Exception)
            {


            }



        }


        //**** METHODES ********************************************************************//

        async void btnRetry_Clicked(object sender, EventArgs e)
        {

            // A short scale animation gives tap feedback. The exchange is then restarted, which
            // also clears the error text and ListNetworkError.
            try
            {
                await btnRetry.ScaleTo(1.1, 50, Easing.Linear);
                await Task.Delay(100);
                await btnRetry.ScaleTo(1, 50, Easing.Linear);
                InitDraderex();

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Asks to switch the gateway scheduler on or off. Taps are ignored while the retry button
        /// is visible, that is after a connection error. Limited or unknown users, or a network
        /// with limited permission, get an alert instead. IsChangingCircadianStatus is set before
        /// the confirmation opens, so EventChoosePopup knows what Confirm applies to.
        /// </summary>
        private async void imgCircadianStatus_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (btnRetry.IsVisible == false)
                {
                    if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited && App.CurrentUser.UserUnknown == false)
                    {
                        await imgCircadianStatus.ScaleTo(1.3, 50, Easing.Linear);
                        await Task.Delay(100);
                        await imgCircadianStatus.ScaleTo(1, 50, Easing.Linear);

                        IsChangingCircadianStatus = true;
                        if (lblCircadianStatus.Text == AppResources.txtDisableCircadian)
                        {
                            ChoosePopup = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtDisableCircadianMsg, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                            await Navigation.PushPopupAsync(ChoosePopup);
                        }
                        else
                        {
                            ChoosePopup = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtEnableCircadianMsg, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                            await Navigation.PushPopupAsync(ChoosePopup);
                        }

                    }
                    else
                    {
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        //**** MQTT METHODS ****************************************************************//

        private void MqttEvent(object sender, EventArgs e)
        {
            // Turns each message from the MQTT service into an EventMqttResponse carrying the
            // message, so gateway replies go through App_EndOperation like every other event. A
            // null payload is dropped, and a failed cast is swallowed.
            try
            {
                if(((MqttEventArgs)e)._message != null)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttResponse);
                    Event.Data = ((MqttEventArgs)e)._message;
                    App.RaiseEvent(this, Event);
                }
                
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Starts the refresh exchange. It clears the error state, shows the loading popup, queues
        /// getcirca and getstate on the Tx topic and connects. Replies then flow through
        /// App_EndOperation until the queue is empty.
        /// </summary>
        public async void InitDraderex()
        {
            try
            {
  
                lblMsgError.Text = "";
                lblMsgError.IsVisible = false;
                btnRetry.IsVisible = false;
                await OpenLoadingPopup(true, AppResources.txtPleaseWait, AppResources.txtConnectingBll, false);

                
                ListNetworkError = "";

                // After both lines the strings read "topic;topic;" and
                // "!#getcirca#!\n\r;!#getstate\n\r;". Splitting either one on ';' leaves a
                // trailing empty entry, which ends the send loop.
                ListTopics = "";
                ListTopics = (ListTopics + App.Settings.strTopicMqttCircadianTx + ";");
                ListTopics = (ListTopics + App.Settings.strTopicMqttCircadianTx + ";");

                ListCommands = "";


                ListCommands = (ListCommands + "!#getcirca#!" + "\n\r" + ";");
                ListCommands = (ListCommands + "!#getstate" + "\n\r" + ";");


                // Wait state makes each reply send the next command instead of redrawing the list.
                ConnectionState = CONN_STATE_WAIT;
                TryToMqttConnect();
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// With no connection held, it starts one. With a connection held, it continues the queue
        /// on the same network, reconnects if the selected network has changed, or finishes the
        /// exchange when the queue is empty.
        /// </summary>
        private async void TryToMqttConnect()
        {
            try
            {
                // With no task, the page is not connected. A connection timer starts unless the
                // page is remote, and MqttConnecting runs on a background task that reports back
                // with EventMqttConnected or EventMqttFailed.
                if (ConnectionState == CONN_STATE_DEFAULT || this.MqTTConnectionTask == null)
                {
                    if (IsRemote == false)
                    {
                        TimeoutMqttConnectionCounter = 0;
                        App.StartTimer(tick_TimeoutDriverConnect, ClassId);
                    }

                    this.MqTTConnectionTask = new Task(() =>
                    {

                        MqttConnecting();

                    });
                    this.MqTTConnectionTask.Start();
                }
                else
                {

                    bool connected = false;
                    int MqttError = 0;
                    NetworkInfo CurrNetwork = App.CurrentConfiguration; ;

                    // Same network with commands left: the existing connection is reused by
                    // raising EventMqttConnected, which subscribes and sends the next command.
                    if (CurrentNetwork.IDNetwork == CurrNetwork.IDNetwork)
                    {

                        if (ListCommands != "")
                        {
                            Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttConnected);

                            App.RaiseEvent(this, Event);
                            connected = true;
                        }
                    }

                    if (connected == false)
                    {

                        // Network changed with commands left: CurrentNetwork follows the new
                        // selection and a new connection is made.
                        if (ListCommands != "")
                        {

                            CurrentNetwork = App.CurrentConfiguration;
                            if (IsRemote == false)
                            {
                                TimeoutMqttConnectionCounter = 0;
                                App.StartTimer(tick_TimeoutDriverConnect, ClassId);
                            }

                            this.MqTTConnectionTask = new Task(() =>
                            {

                                MqttConnecting();

                            });
                            this.MqTTConnectionTask.Start();
                        }
                        else
                        {
                            // Nothing is left to send. MqttError is local, so it can only be 0 or
                            // 1 here.
                            MqttError++;
                        }
                    }

                    // End of the exchange. The state returns to default, operation flags are
                    // cleared and a last non-empty response is raised. Its text matches none of
                    // the reply checks in App_EndOperation, so in default state it only redraws
                    // the list and shows the add button. If any network failed during the
                    // exchange, a sending-error alert follows.
                    if (MqttError == 1)
                    {
                        ConnectionState = CONN_STATE_DEFAULT;

                        if (IsDeleteCircadian || IsDeleteAllDay)
                        {
                            IsDeleteCircadian = IsDeleteAllDay = false;
                        }
                        IsChangingCircadianStatus = false;

                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttResponse);
                        Event.Data = "Finito";
                        App.RaiseEvent(this, Event);

                        if (ListNetworkError != "")
                        {
                            AlertPopup Popup = new AlertPopup(AppResources.txtAttention, AppResources.txtMqttSendingError + App.CurrentConfiguration.NetworkName, false, false, false);
                            await Navigation.PushPopupAsync(Popup);
                        }

                    }
                }
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Timer callback for the connection timeout. It posts the check to the main thread and
        /// hands the value of App.CheckTimerEnd back to the timer.
        /// </summary>
        public Boolean tick_TimeoutDriverConnect()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckTimeoutConnect();
                });
            }
            catch (Exception)
            {

            }
            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Counts ticks while a timer for this page is registered. Past the limit, with a
        /// connection attempt still owned, the task is dropped, the timer stopped and
        /// EventMqttFailed raised. The increment comes after the check, so the counter reads 1
        /// after a timeout, and TryToMqttConnect resets it before the next attempt.
        /// </summary>
        private void CheckTimeoutConnect()
        {
            if (App.Timersubscribers.Contains(ClassId))
            {
                try
                {
                    if (TimeoutMqttConnectionCounter > TIMEOUT_CONNECTION_SEC)
                    {
                        // With no task held there is no attempt to fail, so nothing is raised and
                        // the counter keeps rising.
                        if (this.MqTTConnectionTask != null)
                        {
                            this.MqTTConnectionTask = null;
                            if (App.Timersubscribers.Contains(ClassId))
                            {
                                App.StopTimerForSubscriber(ClassId);
                                TimeoutMqttConnectionCounter = 0;
                            }
                            Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttFailed);
                            App.RaiseEvent(this, Event);
                        }
                    }
                    TimeoutMqttConnectionCounter++;
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Runs on the background task. It connects to the address from GetIpToConnectTo, which is
        /// empty when no single gateway is identified. The connection timer is stopped on success
        /// or failure, then EventMqttConnected or EventMqttFailed is raised.
        /// </summary>
        protected void MqttConnecting()
        {

            try
            {
                if (App.MqttService.ConnectMQTT(GetIpToConnectTo()))
                {
                    if (App.Timersubscribers.Contains(ClassId))
                    {
                        App.StopTimerForSubscriber(ClassId);
                        TimeoutMqttConnectionCounter = 0;
                    }
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttConnected);
                    App.RaiseEvent(this, Event);
                }
                else
                {
                    if (App.Timersubscribers.Contains(ClassId))
                    {
                        App.StopTimerForSubscriber(ClassId);
                        TimeoutMqttConnectionCounter = 0;
                    }
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttFailed);
                    App.RaiseEvent(this, Event);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sends only the first queued command, after a 600 ms delay, and then stops. The next
        /// command goes out when a reply comes back through App_EndOperation, or when an empty
        /// reply is raised here for set commands.
        /// </summary>
        private async Task TryToMqttSendCommand()
        {

            try
            {
                // In default state no exchange is running, so nothing is sent.
                if (ConnectionState != CONN_STATE_DEFAULT)
                {

                    NetworkInfo CurrNetwork = App.CurrentConfiguration; ;

                    if (ListCommands != "")
                    {
                        // Commands go out only while the selected network is still the one the
                        // queue was built for.
                        if (CurrentNetwork.IDNetwork == CurrNetwork.IDNetwork)
                        {
                            string[] strCommands = ListCommands.Split(';');
                            string[] strTopics = ListTopics.Split(';');

                            // Stops at the empty entry after the last ';'. Every branch below
                            // breaks after one send, so at most one command leaves per call.
                            for (int i = 0; strCommands[i] != ""; i++)
                            {
                                await Task.Delay(600);

                                if (App.MqttService.SendMessage(strTopics[i], strCommands[i]) == false)
                                {

                                    // A failed send records the network name in the error list and
                                    // empties both queues.
                                    ListNetworkError = ListNetworkError + "\n" + CurrentNetwork.NetworkName;
                                    ListCommands = "";
                                    ListTopics = "";
                                    break;
                                }
                                else
                                {

                                    // While a delete, slot or status change is in progress, no
                                    // communication timeout is started for the sent command.
                                    // Commands containing "set" get an empty response raised here
                                    // at once, so the queue moves on without waiting for the
                                    // gateway. Other commands wait for a real reply, such as "OK"
                                    // after a delete. IsChangingCircadianStatus is not cleared
                                    // here, so it keeps every command of a status change on this
                                    // path until the queue is done.
                                    if (IsDeleteCircadian == true || IsDeleteAllDay == true || IsEnableDisableSlot == true || IsChangingCircadianStatus == true)
                                    {

                                        // Removes the sent entry and its ';' from the front of
                                        // each queue, so "a\n\r;b\n\r;" becomes "b\n\r;".
                                        ListTopics = ListTopics.Remove(0, strTopics[i].Length + 1);
                                        ListCommands = ListCommands.Remove(0, strCommands[i].Length + 1);

                                        // The delete, all-day and slot flags last for a single
                                        // sent command.
                                        IsDeleteCircadian = IsDeleteAllDay = IsEnableDisableSlot = false;
                                        if (strCommands[i].Contains("set") == true)
                                        {
                                            Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttResponse);
                                            Event.Data = "";
                                            App.RaiseEvent(this, Event);
                                            break;
                                        }

                                        if (strCommands[i].Contains("calendar") == true || strCommands[i].Contains("holidays") == true)
                                        {
                                            Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttResponse);
                                            Event.Data = "";
                                            App.RaiseEvent(this, Event);
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        ListTopics = ListTopics.Remove(0, strTopics[i].Length + 1);
                                        ListCommands = ListCommands.Remove(0, strCommands[i].Length + 1);

                                        // Normal path: a reply timeout starts for this command,
                                        // and any response that arrives stops it.
                                        TimeoutMqttCommunicationCounter = 0;
                                        App.StartTimer(tick_TimeoutDriverCommunication, ClassId);
                                        break;
                                    }

                                }

                            }

                        }
                    }
                    else if (CurrentNetwork.IDNetwork == CurrNetwork.IDNetwork)
                    {
                        // Empty queue on the same network: TryToMqttConnect winds the exchange
                        // down and returns to default state.
                        TryToMqttConnect();
                    }

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Timer callback for the reply timeout. Like the connection tick, it posts the check to
        /// the main thread and returns App.CheckTimerEnd.
        /// </summary>
        public Boolean tick_TimeoutDriverCommunication()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckTimeoutCommunication();
                });
            }
            catch (Exception)
            {

            }
            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Once the counter reaches the limit, the timer is stopped and
        /// EventMqttCommunicationTimeout is raised, which App_EndOperation treats like a connection
        /// failure. The increment after the check leaves the counter at 1 after a timeout, and the
        /// next send resets it to 0.
        /// </summary>
        private void CheckTimeoutCommunication()
        {
            if (App.Timersubscribers.Contains(ClassId))
            {
                try
                {
                    if (TimeoutMqttCommunicationCounter >= TIMEOUT_COMMUNICATION_SEC)
                    {
                        if (App.Timersubscribers.Contains(ClassId))
                        {
                            App.StopTimerForSubscriber(ClassId);
                            TimeoutMqttCommunicationCounter = 0;
                        }

                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttCommunicationTimeout);
                        App.RaiseEvent(this, Event);


                    }
                    TimeoutMqttCommunicationCounter++;
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// Closes the loading popup and redraws from stored data. The status control follows the
        /// first cycle's IsEnabled, and the list comes from a view model built on CurrentNetwork.
        /// An empty list shows the create-new message instead.
        /// </summary>
        private async void ShowMqttCircadian()
        {
            try
            {
                await CloseLoadingPopup();

                // When the scheduler is enabled the control offers disabling, and the other way
                // round.
                if (CheckCircadianStatus())
                {
                    imgCircadianStatus.Source = "scheduler_disable";
                    lblCircadianStatus.Text = AppResources.txtDisableCircadian;
                }
                else
                {
                    imgCircadianStatus.Source = "scheduler_enable";
                    lblCircadianStatus.Text = AppResources.txtEnableCircadian;
                }

                imgCircadianStatus.Opacity = 1;
                lblCircadianStatus.Opacity = 1;

                MyCircadiansList = new CircadianConfigurationListViewModel(CurrentNetwork);

                if (MyCircadiansList.IsEmpty() == true)
                {
                    CircadianList.IsVisible = false;
                    lblMsgError.IsVisible = true;
                    lblMsgError.Text = AppResources.txtCreateNewCircadianMsg;
                }
                else
                {
                    CircadianList.IsVisible = true;
                    // The list is sized to hold every row. For example, 5 cycles at a row height
                    // of 60 give a height of 300.
                    CircadianList.HeightRequest = ListViewRowHeight * MyCircadiansList.CircadianList.Count;
                    BindingContext = MyCircadiansList;
                }
                
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The footer row is 20 only on iOS with the iPhone X model. Android and every other iOS
        /// model get 0.
        /// </summary>
        private void SetFooterGridRowHeight()
        {
            try
            {
                if (Device.RuntimePlatform == "Android")
                {
                    FooterGridRow.Height = 0;
                }
                else
                {
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        FooterGridRow.Height = 20;
                    }
                    else
                    {
                        FooterGridRow.Height = 0;
                    }
                }

            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// The add button stays hidden until the first exchange finishes in App_EndOperation. The
        /// subtitle shows the network's name, or the error text when that name is null or empty.
        /// </summary>
        private void SetNavBarProperty()
        {
            try
            {
                this.NavigationBar.Title = AppResources.titleCircadianCycle;
                this.NavigationBar.IsTitleVisible = true;
                this.NavigationBar.IsSubtitleVisible = true;
                this.NavigationBar.IsLogoVisible = false;
                this.NavigationBar.IsHamburgerVisible = true;
                this.NavigationBar.IsCancelVisible = false;
                this.NavigationBar.IsAddVisible = false;

                


                if(App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null && App.CurrentConfiguration.AppBllNetworkDetails.NwkName != "")
                {
                    this.NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                }
                else
                {
                    this.NavigationBar.Subtitle = AppResources.txtError_006;
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Picks the gateway address from driver counts. Exactly one MGW driver and no GTW driver
        /// gives that lamp's DHCP address. Exactly one GTW driver and no MGW driver gives the
        /// configured old-gateway address. Any other mix, such as two MGW drivers or one of each,
        /// gives an empty string, and so does an exception.
        /// </summary>
        private string GetIpToConnectTo()
        {
            try
            {
                if ((GetNumberOfMiniGwInNetwork() == 1) && (GetNumberOfOldGwInNetwork() == 0))
                {
                    if(GetLampBySname("MGW").DCHPIpAddress == App.Settings.IPAddressNewGateway)
                    {
                        return App.Settings.IPAddressNewGateway;
                    }
                    else
                    {
                        return GetLampBySname("MGW").DCHPIpAddress;
                    }
                }
                else if ((GetNumberOfMiniGwInNetwork() == 0) && (GetNumberOfOldGwInNetwork() == 1))
                {
                    return App.Settings.IPAddressOldGateway;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Counts drivers, not lamps, whose short name contains MGW, so one lamp with two such
        /// drivers counts 2. Returns 0 with no selected network or on an exception.
        /// </summary>
        private int GetNumberOfMiniGwInNetwork()
        {
            try
            {
                int NumMiniGw = 0;
                if (App.CurrentConfiguration != null)
                {
                    foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                        {
                            if (Driver.BllSName.Contains("MGW"))
                            {
                                NumMiniGw++;
                            }
                        }
                    }
                }
                return NumMiniGw;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Same count as for MGW, but for drivers whose short name contains GTW.
        /// </summary>
        private int GetNumberOfOldGwInNetwork()
        {
            try
            {
                int NumOldGw = 0;
                if (App.CurrentConfiguration != null)
                {
                    foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                        {
                            if (Driver.BllSName.Contains("GTW"))
                            {
                                NumOldGw++;
                            }
                        }
                    }
                }

                return NumOldGw;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the first lamp that has a driver whose short name contains the given text.
        /// Returns null when none does, or on an exception.
        /// </summary>
        private LampDetails GetLampBySname(string strSname)
        {
            try
            {
                foreach (LampDetails lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails drv in lamp.ListLampDrivers)
                    {
                        if (drv.BllSName.Contains(strSname))
                        {
                            return lamp;
                        }
                    }
                }

                return null;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Shows the gateway connection error. It closes the loading popup and drops the connection
        /// task so the next try reconnects. It hides the list and add button, shows the retry
        /// button, dims the status control and clears any pending delete.
        /// </summary>
        private async void AlertErrorBLE()
        {
            try
            {

                await CloseLoadingPopup();

                if (this.MqTTConnectionTask != null)
                {
                    this.MqTTConnectionTask = null;
                }



                lblMsgError.Text = AppResources.txtGwConnectionError;
                lblMsgError.IsVisible = true;
                btnRetry.IsVisible = true;
                CircadianList.IsVisible = false;
                NavigationBar.IsAddVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsPreviousVisible = false;

                imgCircadianStatus.Opacity = 0.1;
                lblCircadianStatus.Opacity = 0.1;

                if (IsDeleteCircadian || IsDeleteAllDay)
                {
                    IsDeleteCircadian = IsDeleteAllDay = false;
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Sets IsEnabled on the first cycle of the network held by App.Networks, but only while
        /// the selected network is still CurrentNetwork. An empty cycle list throws, and the
        /// exception is swallowed.
        /// </summary>
        private void SetCurrentGwCircadianCycleStatus(bool State)
        {
            try
            {
                if (App.CurrentConfiguration.IDNetwork == CurrentNetwork.IDNetwork)
                {
                    App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).ListCircadianCycles[0].IsEnabled = State;

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores a scheduler text, with newlines removed, as the configuration string of the first
        /// cycle of the selected network. A text containing calendar:7 is stored as empty.
        /// </summary>
        private void SetCurrentGwCircadianCycleCalendar(string SchedulerFile)
        {
            try
            {
                if (App.CurrentConfiguration.IDNetwork == CurrentNetwork.IDNetwork)
                {
                    App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).ListCircadianCycles[0].IDNetwork = App.CurrentConfiguration.IDNetwork;
                    SchedulerFile = SchedulerFile.Replace("\n", "");
                    if (SchedulerFile.Contains("calendar:7"))
                    {
                        SchedulerFile = "";
                    }
                    App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).ListCircadianCycles[0].ConfigurationString = SchedulerFile;


                }
            }
            catch (Exception)
            {

            }
        }



        /// <summary>
        /// Returns true when a failure should end the exchange with the error screen, and false
        /// when the caller should retry. Along the way it may switch the network or clear the
        /// queues. An exception also counts as the final error.
        /// </summary>
        private bool IsLastConnectionError()
        {
            try
            {
                int numError = 0;
                string strIDInfo = CurrentNetwork.IDNetwork;

                // The current network name is appended to the error list and the non-empty lines
                // are counted. InitDraderex clears the list, so the first failure after a start
                // always counts as one. It empties the queues and reports the error. Later
                // failures return false, and the caller retries the send.
                ListNetworkError = ListNetworkError + "\n" + CurrentNetwork.NetworkName;

                foreach (string strError in ListNetworkError.Split('\n'))
                {
                    if (strError != "")  numError++;
                }

                if (numError == 1)
                {
                    ListTopics = "";
                    ListCommands = "";
                    return true;
                }
                else
                {

                    // On later failures, if the selection has moved to a network not yet in the
                    // error list, the exchange follows it. If the failed network is still
                    // selected, the queues are emptied, so the retry winds down to the
                    // sending-error alert in TryToMqttConnect.
                    NetworkInfo CurrNetwork = App.CurrentConfiguration;


                    if (CurrentNetwork.IDNetwork != CurrNetwork.IDNetwork && ListNetworkError.Contains(CurrNetwork.NetworkName) == false)
                    {
                        CurrentNetwork = CurrNetwork;
                    }
                    else if (strIDInfo == CurrNetwork.IDNetwork)
                    {
                        ListTopics = "";
                        ListCommands = "";
                    }

                }
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Pads the retry text with a space on each side. The status label starts on the disable
        /// text until the first redraw.
        /// </summary>
        private void SetControlLabelText()
        {
            try
            {
                btnRetry.Text = " " + AppResources.txtRetry + " ";
                lblCircadianStatus.Text = AppResources.txtDisableCircadian;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Merges a getcirca reply into the stored cycles of the selected network. Records in the
        /// reply are separated by '&amp;'. Split on '|', field 2 is matched against IDCircardian,
        /// field 1 is the template id, field 3 is the range as "low-high", field 4 is the
        /// configuration string, and fields from 5 on are date tags. Records with no matching cycle
        /// are ignored, and no cycle is added.
        /// </summary>
        private void SetCurrentGwCircadian(string CircadianConfiguration)
        {
            try
            {
                List<string> Tags = null;
                // A record with too few fields, or a range without '-', throws and ends the whole
                // merge. Values already written stay as they are.
                string[] CircadianCycle = CircadianConfiguration.Split('&');

                if (App.CurrentConfiguration.IDNetwork == CurrentNetwork.IDNetwork)
                {
                    if (App.CurrentConfiguration.ListCircadianCycles.Count > 0)
                    {
                        foreach (var CC in App.CurrentConfiguration.ListCircadianCycles)
                        {
                            // Every stored cycle gets the network id, even one that no record
                            // matches.
                            CC.IDNetwork = App.CurrentConfiguration.IDNetwork;

                            foreach (string C in CircadianCycle)
                            {
                                if (C != "")
                                {
                                    // The record "x|T|C|A-B|S|d1||d2" matches cycle id C and sets
                                    // template T, range A and B, configuration S and tags d1 and
                                    // d2. The empty field between the tags is skipped.
                                    if (CC.IDCircardian == C.Split('|')[2])
                                    {

                                        string[] ss = C.Split('|');
                                        Tags = null;
                                        if (ss.Length > 5)
                                        {
                                            Tags = new List<string>();

                                            for (int i = 5; i < ss.Length; i++)
                                            {
                                                if (ss[i] != "")
                                                {
                                                    Tags.Add(ss[i]);
                                                }
                                            }
                                        }

                                        if (CC.IDTemplate != C.Split('|')[1])
                                        {
                                            CC.IDTemplate = C.Split('|')[1];
                                        }

                                        if (CC.CircadianDetails.TCRange[0] != C.Split('|')[3].Split('-')[0])
                                        {
                                            CC.CircadianDetails.TCRange[0] = C.Split('|')[3].Split('-')[0];
                                        }

                                        if (CC.CircadianDetails.TCRange[1] != C.Split('|')[3].Split('-')[1])
                                        {
                                            CC.CircadianDetails.TCRange[1] = C.Split('|')[3].Split('-')[1];
                                        }

                                        // The dates are replaced only when the record carries at
                                        // least one tag, and duplicate tags are dropped.
                                        if (Tags != null && Tags.Count > 0)
                                        {
                                            CC.DateList.Clear();
                                            foreach (string tag in Tags)
                                            {
                                                if (CC.DateList.Contains(tag) == false)
                                                {
                                                    CC.DateList.Add(tag);
                                                }
                                            }
                                        }

                                        if (CC.ConfigurationString != C.Split('|')[4])
                                        {
                                            CC.ConfigurationString = C.Split('|')[4];
                                        }

                                    }
                                }
                            }
                            
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Queues the state change followed by getcirca and getstate, so the stored cycles and the
        /// status control are refreshed from the gateway afterwards. State true sends setstop0 and
        /// false sends setstop1.
        /// </summary>
        private async void SetCircadianStatus(bool State)
        {
            try
            {
                lblMsgError.Text = "";
                lblMsgError.IsVisible = false;
                btnRetry.IsVisible = false;
                await OpenLoadingPopup(true, AppResources.txtPleaseWait, AppResources.txtConnectingBll, false);

                ListTopics = "";
                ListCommands = "";

                // Three topics pair by position with the three commands below, all on the
                // circadian Tx topic.
                ListTopics = ListTopics + App.Settings.strTopicMqttCircadianTx + ";";
                ListTopics = ListTopics + App.Settings.strTopicMqttCircadianTx + ";";
                ListTopics = ListTopics + App.Settings.strTopicMqttCircadianTx + ";";


                if (State == true)
                {
                    ListCommands = ListCommands + "!#setstop0" + "\n\r" + ";";
                }
                else
                {
                    ListCommands = ListCommands + "!#setstop1" + "\n\r" + ";";
                }

                ListCommands = ListCommands + "!#getcirca#!" + "\n\r" + ";";
                ListCommands = ListCommands + "!#getstate" + "\n\r" + ";";




                // Starts like InitDraderex, but ListNetworkError is left as it is, so earlier
                // failures still count in IsLastConnectionError.
                ConnectionState = CONN_STATE_WAIT;
                TryToMqttConnect();
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Applies the getstate answer to every stored cycle of the selected network. Nothing
        /// changes if the network has been switched.
        /// </summary>
        private void SetCurrentGwCircadianStatus(bool State)
        {
            try
            {
                if (App.CurrentConfiguration.IDNetwork == CurrentNetwork.IDNetwork)
                {
                    if (App.CurrentConfiguration.ListCircadianCycles.Count > 0)
                    {
                        foreach (CircadianCycle CircCyc in App.CurrentConfiguration.ListCircadianCycles)
                        {
                            CircCyc.IsEnabled = State;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns IsEnabled of the first cycle only, because the loop returns on its first pass.
        /// Returns false for an empty list or on an exception.
        /// </summary>
        private bool CheckCircadianStatus()
        {
            try
            {

                if (App.CurrentConfiguration.ListCircadianCycles.Count > 0)
                {
                    foreach (CircadianCycle CircCyc in App.CurrentConfiguration.ListCircadianCycles)
                    {
                        return CircCyc.IsEnabled;
                    }
                }
                return false;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Renames every cycle whose name exactly equals the old name.
        /// </summary>
        private void RenameCircadian(string CircadianOldName, string CircadianNewName)
        {
            try
            {
                if (App.CurrentConfiguration.ListCircadianCycles.Count > 0)
                {
                    foreach (CircadianCycle cc in App.CurrentConfiguration.ListCircadianCycles)
                    {
                        if (cc.CircadianName == CircadianOldName)
                        {
                            cc.CircadianName = CircadianNewName;
                        }
                    }
                }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Rebuilds the configuration string first, so the compressed file saved under the network
        /// id holds the latest changes. It then marks the cloud copy when the user has cloud
        /// enabled, saves the network list and checks for a cloud refresh. An exception silently
        /// skips the remaining steps.
        /// </summary>
        private async Task SaveNetworkConfiguration()
        {
            try
            {
                UpdateNetworkConfigurationSting();

                await App.Settings.SaveCompressionConfigurationFile(CurrentNetwork.IDNetwork, CurrentNetwork.ConfigurationString);

                if (App.CurrentUser.CloudEnabled == true)
                {
                    CurrentNetwork.CheckForCloudRefresh();
                }
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(CurrentNetwork.IDNetwork);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The separate try keeps a failure in UpdateConfigurationString from stopping the save
        /// that follows it.
        /// </summary>
        private void UpdateNetworkConfigurationSting()
        {
            try
            {
                CurrentNetwork.UpdateConfigurationString();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Replaces both queues with one removeci command and one Tx topic. For template T with
        /// dates a and b, the command is "!#removeci|T|a.txt|b.txt|;", and unlike the other
        /// commands it has no line ending.
        /// </summary>
        private void CreateCommandsForDelete()
        {
            try
            {
                ListCommands = "";
                ListTopics = "";
                ListCommands = (ListCommands + "!#removeci|" + CircadianToDelete.IDTemplate  + "|");
                foreach(string tag in CircadianToDelete.DateList)
                {
                    ListCommands = (ListCommands + tag + ".txt" + "|");
                }
                ListCommands = (ListCommands + ";");
                ListTopics = (ListTopics + App.Settings.strTopicMqttCircadianTx + ";");
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Removes the first cycle that matches the delete target on name, id and template.
        /// Returning right after Remove keeps the foreach from moving on over the changed list.
        /// Returns false when nothing matches, and then the OK reply changes nothing.
        /// </summary>
        private bool RemoveCircadianFromList()
        {
            try
            {
                foreach(CircadianCycle circadiancycle in App.CurrentConfiguration.ListCircadianCycles)
                {
                    if(circadiancycle.CircadianName == CircadianToDelete.CircadianName && circadiancycle.IDCircardian == CircadianToDelete.IDCircardian && circadiancycle.IDTemplate == CircadianToDelete.IDTemplate)
                    {
                        App.CurrentConfiguration.ListCircadianCycles.Remove(circadiancycle);
                        return true;
                    }
                }
                return false;

            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True as soon as any driver's short name contains MGW. False when none does, when no
        /// network is selected, or on an exception.
        /// </summary>
        private bool CheckMGWDevice()
        {
            try
            {
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails Drv in Lamp.ListLampDrivers)
                    {
                        if (Drv.BllSName.Contains("MGW"))
                        {
                            return true;
                        }
                    }
                }

                return false;

            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// True when a lamp with an MGW driver has a DHCP address that is non-null, non-empty and
        /// none of the excluded values listed. Lamps without an MGW driver are not checked.
        /// </summary>
        private bool CheckMGWWifiSettings()
        {
            try
            {
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails Drv in Lamp.ListLampDrivers)
                    {
                        if (Drv.BllSName.Contains("MGW"))
                        {
                            if ((Lamp.DCHPIpAddress != "") && (Lamp.DCHPIpAddress != "192.168.3.200") && (Lamp.DCHPIpAddress != "0.0.0.0") && (Lamp.DCHPIpAddress != "192.168.5.1") && (Lamp.DCHPIpAddress != null))
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;

            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Shows a one-off alert. The guard blocks a second alert only while the push is in
        /// progress.
        /// </summary>
        async void OpenAlertPopup(string strTitle, string strMessage, bool ShowImage = false, bool ReturnValue = false)
        {
            try
            {
                if (Alert == null)
                {
                    Alert = new AlertPopup(strTitle, strMessage, ShowImage, ReturnValue, false);
                    await Navigation.PushPopupAsync(Alert);
                    Alert = null;
                }
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Opens the confirmation unless one is still pending. EventChoosePopup clears ChoosePopup
        /// once it is answered.
        /// </summary>
        async void OpenAlertChoosePopup(string strTitle, string strMessage, string strAccept, string strCancel)
        {
            try
            {
                if (ChoosePopup == null)
                {
                    ChoosePopup = new AlertChoosePopup(strTitle, strMessage, strAccept, strCancel);
                    await Navigation.PushPopupAsync(ChoosePopup);
                }
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Pushes a loading popup unless one is already up, so repeated calls during one exchange
        /// share a single popup.
        /// </summary>
        async Task OpenLoadingPopup(bool ShowText, string strTitle, string strMessage, bool Cancel)
        {
            try
            {
                if (Loading == null)
                {
                    Loading = new LoadingPopupPage(ShowText, strTitle, strMessage, Cancel);
                    await Navigation.PushPopupAsync(Loading);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The field is cleared before the pop, so a second close during the await does nothing.
        /// PopPopupAsync removes the topmost popup.
        /// </summary>
        async Task CloseLoadingPopup()
        {
            try
            {
                if (Loading != null)
                {
                    Loading = null;

                    await Navigation.PopPopupAsync();
                }
            }
            catch (Exception)
            {

            }
        }


    }
}
