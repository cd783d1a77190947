/*
 * Builds or edits one circadian cycle: a destination (one lamp, one group or the whole network), a
 * colour-temperature range, a set of days and up to 24 time slots. It then turns them into text
 * commands sent over MQTT. Every popup answer and MQTT outcome comes back through
 * App.EndOperation, and App_EndOperation dispatches on the event type. That makes the handler the
 * hub between the gesture handlers, the popups and the connection code. The slots, destination and
 * range being edited live in App.CircadianToSave, which OnAppearing, the list rebuilds and
 * SaveCircadianCycle all read and write. Saving fills two parallel semicolon-terminated queues,
 * ListCommands and ListTopics, and each EventMqttResponse sends the next entry until both are
 * empty.
 */
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircadianSettingsPage : ContentPage
    {
        #region Fields

        /// <summary>
        /// Tells the first OnAppearing apart from later ones, such as coming back from a pushed
        /// slot page. In create mode only the first one starts from an empty list, and later ones
        /// rebuild from the working copy's slots.
        /// </summary>
        private bool IsPageFirstAppearing = true;

        /// <summary>
        /// Shared holder for every event this page raises through App.RaiseEvent. It is overwritten
        /// on each raise, including from the background connection task.
        /// </summary>
        App.EndOperationEventArgs Event;
        /// <summary>
        /// Each popup field is null when no such popup is guarded. OptionsPopup and Alert are reset
        /// as soon as the push returns, so they only block a second push in flight. DoubleInput and
        /// AlertChoose stay set until their answer event clears them.
        /// </summary>
        OptionsMenuPopup OptionsPopup;
        DoubleInputPopup DoubleInput;
        AlertChoosePopup AlertChoose;
        /// <summary>
        /// Set by OpenLoadingPopup and cleared by CloseLoadingPopup, so at most one loading popup
        /// is pushed at a time.
        /// </summary>
        LoadingPopupPage Loading;
        AlertPopup Alert;

        /// <summary>
        /// The cycle being edited. In create mode it stays null until the first save creates and
        /// registers it.
        /// </summary>
        CircadianCycle SelectedCircadian;
        /// <summary>
        /// Holds the slot between the delete request and the answer to the confirmation prompt.
        /// </summary>
        CircadianCycleSlot CircadianSlotToDelete;
        CircadianCycleSlot CircadianSlotToEdit;
        /// <summary>
        /// The page's BindingContext. It is replaced with a new view model on every rebuild, not
        /// changed in place.
        /// </summary>
        CircadianCycleSlotListViewModel MyCircadianCycle;
        /// <summary>
        /// Routes the next EventChoosePopup answer to the delete branch instead of the leave-page
        /// branch, because both prompts report through the same event.
        /// </summary>
        Boolean IsDeleting = false;
        /// <summary>
        /// Entries of the settings menu. The create-slot entry is dropped once the list holds 24 or
        /// more slots.
        /// </summary>
        List<String> Options;
        /// <summary>
        /// Counts timer ticks since a connection attempt began. CheckTimeoutConnect compares it
        /// against TIMEOUT_CONNECTION_SEC.
        /// </summary>
        int TimeoutMqttConnectionCounter;
        /// <summary>
        /// Phase of the MQTT exchange. DEFAULT is the initial connect that reveals the editor, WAIT
        /// means a save has queued commands, and OK is set once the final alert is shown.
        /// </summary>
        int ConnectionState;
        int TIMEOUT_CONNECTION_SEC = 10;
        /// <summary>
        /// Reset to zero whenever an MQTT response stops this page's timer.
        /// </summary>
        int TimeoutMqttCommunicationCounter;
        int TIMEOUT_COMMUNICATION_SEC = 3;
        /// <summary>
        /// Has no initializer, so it is 0 and matches ConnectionState's starting value.
        /// </summary>
        int CONN_STATE_DEFAULT;
        int CONN_STATE_WAIT = 1;
        int CONN_STATE_OK = 2;
        /// <summary>
        /// Non-null while a connection attempt is recorded. The connected handler ignores events
        /// when it is null, and timeouts, AlertErrorBLE and OnAppearing clear it.
        /// </summary>
        Task MqTTConnectionTask;
        /// <summary>
        /// While false, each connection attempt starts the timeout timer.
        /// </summary>
        bool IsRemote;
        bool IsEditMode;
        /// <summary>
        /// Newline-separated names of networks whose send or connection failed.
        /// IsLastConnectionError counts its non-empty lines.
        /// </summary>
        String ListNetworkError;
        /// <summary>
        /// Queue of commands, each ending in ';', consumed from the front. ListTopics is kept in
        /// step, so the n-th topic belongs to the n-th command.
        /// </summary>
        String ListCommands;
        String ListTopics;
        /// <summary>
        /// Network configuration this page works against. It starts as App.CurrentConfiguration and
        /// may be swapped during connection retries.
        /// </summary>
        NetworkInfo CurrentNetwork;

        /// <summary>
        /// Written into every day command after the date, and used as the ID of a newly created
        /// cycle.
        /// </summary>
        string strNewCircadianID;
        string strNewCircadianName = "";
        /// <summary>
        /// Days chosen for the cycle. Edit mode fills it from the stored "MM-DD" strings, and the
        /// calendar popup replaces it. Saving requires at least one entry.
        /// </summary>
        List<DateTime> SelectedDatesList;
        /// <summary>
        /// Days already used by other cycles, rebuilt each time the calendar opens so the popup can
        /// block them.
        /// </summary>
        List<DateTime> NonSelectableDatesList;

        #endregion

        #region Constructor

        /// <summary>
        /// Create-mode constructor. SelectedCircadian stays null, and IsEditMode keeps its default
        /// false.
        /// </summary>
        public CircadianSettingsPage(String _strNewCircadianName, String _strNewCircadianID)
        {
            // Runs first because every helper below touches named XAML elements such as
            // NavigationBar and the labels.
            InitializeComponent();
			CurrentNetwork = App.CurrentConfiguration;
            strNewCircadianID = _strNewCircadianID;
            strNewCircadianName = _strNewCircadianName;
            NavigationPage.SetHasNavigationBar(this, false);
            SetFooterGridRowHeight();
            SetNavBarProperty();
            SetLabelText();
            // Fresh working copy for a new cycle. Everything the page edits is stored here until
            // it is saved.
            App.CircadianToSave = new CircadianCycleDetail();
        }
        /// <summary>
        /// Constructor taking an existing cycle. _SelectedCircadian must not be null, because its
        /// CircadianDetails is read outside any guard at the end.
        /// </summary>
        public CircadianSettingsPage(CircadianCycle _SelectedCircadian, String _strNewCircadianName, string _strNewCircadianID, bool _IsEditMode)
        {
            InitializeComponent();
            CurrentNetwork = App.CurrentConfiguration;
            SelectedCircadian = _SelectedCircadian;
            strNewCircadianID = _strNewCircadianID;
            strNewCircadianName = _strNewCircadianName;
            IsEditMode = _IsEditMode;
            NavigationPage.SetHasNavigationBar(this, false);
            SetFooterGridRowHeight();
            SetNavBarProperty();
            SetLabelText();
            if (IsEditMode)
            {
                // Only edit mode shows the stored destination, range and days. It also fills
                // SelectedDatesList.
                SetCircadianParameters();
            }
            // The cycle's details become the working copy, including when _IsEditMode is false.
            App.CircadianToSave = SelectedCircadian.CircadianDetails;
        }

        #endregion

        #region Page events
        /// <summary>
        /// Subscribes the event handlers on every appearance, paired with the unsubscribes in
        /// OnDisappearing so they never stack. It then rebuilds the slot list and reconnects each
        /// time the page is shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Added inside the try, so an exception here stops the rest of the setup silently.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnSetting_EventClick += NavigationBar_btnSetting_EventClick;

                //on app will be in Low Memory, check to reload from files, instead of use default constructor.
                if (IsPageFirstAppearing)
                {
                    // Cleared at once so any later appearance takes one of the rebuild branches
                    // below.
                    IsPageFirstAppearing = false;
                    if(IsEditMode)
					    MyCircadianCycle = new CircadianCycleSlotListViewModel(SelectedCircadian, SelectedCircadian.CircadianDetails.SlotList);
                    else
                        MyCircadianCycle = new CircadianCycleSlotListViewModel();
                }
                else if (IsEditMode)
				{
                    // Edit mode always reloads from the stored cycle's slot list.
                    MyCircadianCycle = new CircadianCycleSlotListViewModel(SelectedCircadian, SelectedCircadian.CircadianDetails.SlotList);
				}
				else
				{
                    // Create mode picks up slots added meanwhile, because they are held in the
                    // working copy's SlotList.
                    MyCircadianCycle = new CircadianCycleSlotListViewModel(App.CircadianToSave.SlotList);
				}
                // Sizes the list view to its content: the per-row height times the slot count, so
                // 5 slots of 40 units request 200.
                CircadianCycleSlotList.HeightRequest = ListViewRowHeight * MyCircadianCycle.CircadianCycleSlotList.Count();
				BindingContext = MyCircadianCycle;

				// Caps a cycle at 24 slots by offering only the save entry from then on.
				if (MyCircadianCycle.CircadianCycleSlotList.Count() >= 24)
				{
					Options = new List<String>
					{
						AppResources.txtSaveNewCircadianCycle
					};
				}
				else
				{
					Options = new List<String>
					{
						AppResources.txtSaveNewCircadianCycle,
						AppResources.txtCreateNewCircadianSlot,
					};
				}

                // Writes the view model's slots back into the working copy, so the saved command
                // and the displayed list agree.
                CopySlot(MyCircadianCycle.CircadianCycleSlotList);
                if (App.MqttService == null)
                {
                    // The MQTT service is resolved lazily through DependencyService and then
                    // shared through App.
                    App.MqttService = DependencyService.Get<InterfaceMQTT>();
                }
                if (MqTTConnectionTask != null)
                {
                    // Drops the reference to any earlier attempt so TryToMqttConnect starts a new
                    // one.
                    MqTTConnectionTask = null;
                }
                // The editing grids are revealed later, by the EventMqttConnected branch, while
                // the state is still DEFAULT.
                InitDraderex();
            }
            catch (Exception)
            {}
		}
        /// <summary>
        /// Removes the handlers so events raised while another page is in front are not handled
        /// here.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnSetting_EventClick -= NavigationBar_btnSetting_EventClick;
                
            }
            catch (Exception)
            { }
            base.OnDisappearing();
        }
        #endregion

        #region App event
        /// <summary>
        /// Dispatches on e.Type. Popups post their answers here, and the MQTT code posts connected,
        /// response, failed and timeout events. The whole body is wrapped, so any exception is
        /// dropped.
        /// </summary>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // During the initial connect every event closes the loading popup. After a save
                // the popup stays open until the queue is drained.
                if (ConnectionState == CONN_STATE_DEFAULT)
                {
                    await CloseLoadingPopup();
                }
                if (e.Type == App.EnumEventType.EventMenuPopup)
                {
                    string Data = (String)e.Data;
                    // With exactly one lamp, that lamp is used directly if a lamp with a W or TW
                    // first driver exists. Otherwise a selection popup opens, and its answer
                    // returns as EventSelectedItem.
                    if (Data == AppResources.txtDynamicSceneLamp)
                    {
                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count == 1)
                        {
                            if (CheckLampType())
                            {
                                // Destination is stored as the lamp label, a '|', then the lamp
                                // name. Later code splits on '|' to get the name back, and the
                                // label shows it with ": " instead.
                                App.CircadianToSave.Destination = AppResources.txtDynamicSceneLamp + "|" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].LampName;
                                lblWhere.Text = AppResources.txtDynamicSceneLamp + ": " + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].LampName;
                                lblWhere.IsVisible = true;
                            }
                            else
                            {
                                OpenAlertPopup(AppResources.txtAttention, AppResources.txtLampNoWOrTWType, false, false);
                            }
                        }
                        else
                        {
                            DestinationSelectionPopup LampSelectionPopup = new DestinationSelectionPopup(true, false, false, "");
                            await Navigation.PushPopupAsync(LampSelectionPopup, true);
                        }
                    }
                    else if (Data == AppResources.txtDynamicSceneGroup)
                    {
                        // With exactly one group, CheckGroupType looks for any suitable group, and
                        // GetGroup supplies the first group's name.
                        if (App.CurrentConfiguration.GetGroupCount() == 1)
                        {
                            if (CheckGroupType())
                            {
                                App.CircadianToSave.Destination = AppResources.txtDynamicSceneGroup + "|" + GetGroup().Name;
                                lblWhere.Text = AppResources.txtDynamicSceneGroup + ": " + GetGroup().Name;
                                lblWhere.IsVisible = true;
                            }
                            else
                            {
                                OpenAlertPopup(AppResources.txtAttention, AppResources.txtGroupNoWOrTWType, false, false);
                            }
                        }
                        else
                        {
                            // Same popup as for lamps, with its third argument true. The choice
                            // comes back as EventSelectedGroup.
                            DestinationSelectionPopup GroupSelectionPopup = new DestinationSelectionPopup(true, false, true, "");
                            await Navigation.PushPopupAsync(GroupSelectionPopup, true);
                        }
                    }
                    else if (Data == AppResources.txtDynamicSceneNwk)
                    {
                        // The network destination has no '|' part. GetBllAddressByDestination
                        // matches it by equality, not Contains.
                        App.CircadianToSave.Destination = AppResources.txtDynamicSceneNwk;
                        lblWhere.Text = AppResources.txtDynamicSceneNwk;
                        lblWhere.IsVisible = true;
                    }
                    else if (Data == AppResources.txtSensorMode_6)
                    {
                        // Both repeat entries only rebuild the list from the working copy's slots;
                        // App.CircadianToSave.Repeat is not changed here.
                        UpdateViewModel(App.CircadianToSave.SlotList);
                    }
                    else if (Data == AppResources.txtSensorMode_1)
                    {
                        UpdateViewModel(App.CircadianToSave.SlotList);
                    }

                    else if (Data == AppResources.txtCreateNewCircadianSlot)
                    {
                        // A new slot needs a complete destination, range and days first. The slot
                        // page receives the Repeat flag and the address derived from the
                        // destination.
                        if (CheckIfAllConfigParametersOK())
                        {
                            await Navigation.PushAsync(new CircadianSlotSettingsPage(App.CircadianToSave.Repeat, GetBllAddressByDestination()));
                        }
                        else
                        {
                            OpenAlertPopup(AppResources.txtAttention, AppResources.txtCompleteParametersBeforeCreatingSlot, false, false);
                        }
                    }
                    else if (Data == AppResources.txtSaveNewCircadianCycle)
                    {
                        // Clearing Repeat here means the save path gives every slot an end of its
                        // start plus one minute.
                        App.CircadianToSave.Repeat = false;
                        if (CheckIfAllConfigParametersOK())
                        {
                            // Not awaited, because SaveCircadianCycle is async void. It reports
                            // its own errors through a popup.
                            SaveCircadianCycle();
                        }
                        else
                        {
                            OpenAlertPopup(AppResources.txtAttention, AppResources.txtCompleteParametersBeforeSaving, false, false);
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventSelectedItem)
                {
                    if (e.Data != null)
                    {
                        // The lamp popup hands back a LampDetails, and its LampName becomes the
                        // destination name.
                        App.CircadianToSave.Destination = AppResources.txtDynamicSceneLamp + "|" + ((LampDetails)e.Data).LampName;
                        lblWhere.Text = AppResources.txtDynamicSceneLamp + ": " + ((LampDetails)e.Data).LampName;
                        lblWhere.IsVisible = true;
                    }
                }
                else if (e.Type == App.EnumEventType.EventSelectedGroup)
                {
                    if (e.Data != null)
                    {
                        // The group popup also returns a LampDetails, whose LampName holds the
                        // group name.
                        App.CircadianToSave.Destination = AppResources.txtDynamicSceneGroup + "|" + ((LampDetails)e.Data).LampName;
                        lblWhere.Text = AppResources.txtDynamicSceneGroup + ": " + ((LampDetails)e.Data).LampName;
                        lblWhere.IsVisible = true;
                    }
                }
                else if (e.Type == App.EnumEventType.EventInputPopup)
                {
                    // Cleared first so the range can be opened again whatever the answer.
                    DoubleInput = null;
                    // An empty string is treated as a cancel. Otherwise the data is "MIN|MAX". For
                    // example, "3000|6000" passes the check and shows as "MIN: 3000" and "MAX:
                    // 6000" on two lines.
                    if (e.Data.ToString() != "")
                    {
                        if (CheckIfTCValueAreValid(e.Data.ToString().Split('|')[0], e.Data.ToString().Split('|')[1]))
                        {
                            App.CircadianToSave.TCRange[0] = e.Data.ToString().Split('|')[0];
                            App.CircadianToSave.TCRange[1] = e.Data.ToString().Split('|')[1];
                            lblTCRange.IsVisible = true;
                            lblTCRange.Text = "MIN: " + App.CircadianToSave.TCRange[0] + "\nMAX: " + App.CircadianToSave.TCRange[1];
                        }
                        else
                        {
                            OpenAlertPopup(AppResources.txtAttention, AppResources.txtTCValueNotValid, false, false);
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventCloseInputPopup)
                {
                    DoubleInput = null;
                }
                else if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    if (e.Data != null)
                    {
                        // The touched slot is kept and opened in its settings page with the edit
                        // flag set.
                        CircadianSlotToEdit = (CircadianCycleSlot)e.Data;
                        if (CheckIfAllConfigParametersOK())
                        {
                            await Navigation.PushAsync(new CircadianSlotSettingsPage(CircadianSlotToEdit, true, App.CircadianToSave.Repeat, GetBllAddressByDestination()));
                        }
                        else
                        {
                            OpenAlertPopup(AppResources.txtAttention, AppResources.txtCompleteParametersBeforeEditingSlot, false, false);
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventDeleteItem)
                {
                    // Set before the prompt opens so the answer is routed to the delete branch.
                    IsDeleting = true;
                    CircadianSlotToDelete = (CircadianCycleSlot)e.Data;
                    OpenAlertChoosePopup(AppResources.txtAttention, AppResources.txtDeleteCircadianSlotMsg, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                }
                else if(e.Type == App.EnumEventType.EventChoosePopup)
                {
                    // Cleared so the next confirmation prompt can open.
                    AlertChoose = null;
                    if(e.Data.ToString() != "")
                    {
                        if(IsDeleting)
                        {
                            // Any answer ends delete mode, whether confirm, cancel or something
                            // else.
                            IsDeleting = false;
                            if (e.Data.ToString() == AppResources.txtConfirm)
                            {
                                if(CircadianSlotToDelete != null)
                                {
                                    if(DeleteSlotFromMySlotList(CircadianSlotToDelete))
                                    {
                                        // The list is rebuilt only when the slot was found and
                                        // removed.
                                        UpdateViewModel(App.CircadianToSave.SlotList);
                                    }
                                   
                                }
                            }
                            else if (e.Data.ToString() == AppResources.txtCancel)
                            {
                                CircadianSlotToDelete = null;
                            }
                        }
                        else
                        {
                            // This prompt comes from the back button. Confirm leaves without
                            // saving, and an OK answer persists the network configuration first.
                            if (e.Data.ToString() == AppResources.txtConfirm)
                            {
                                await Navigation.PopAsync();
                            }
                            else if (e.Data.ToString() == AppResources.txtCancel)
                            {
                                
                            }
                            else if (e.Data.ToString() == AppResources.txtOK)
                            {
                                await SaveNetworkConfiguration();
                                await Navigation.PopAsync();
                            }
                        }
                       
                    }
                }
                else if (e.Type == App.EnumEventType.EventMqttConnected)
                {
                    // A connected event only counts while an attempt is recorded. During the
                    // initial connect it reveals the editor; after a save it starts draining the
                    // command queue.
                    if (MqTTConnectionTask != null)
                    {
                        if (ConnectionState == CONN_STATE_DEFAULT)
                        {
                            lblMsgError.IsVisible = false;
                            btnRetry.IsVisible = false;
                            NavigationBar.IsAddVisible = false;
                            NavigationBar.IsHamburgerVisible = false;
                            NavigationBar.IsPreviousVisible = true;
							NavigationBar.IsSettingVisible = true;
							GridParametersSettings.IsVisible = true;
							GridSelectDays.IsVisible = true;
							BoxView_SelectDays.IsEnabled = true;
							CircadianCycleSlotList.IsVisible = true;
                            NavigationBar.IsSaveEnabled = false;
                        }
                        else
                        {
                            await TryToMqttSendCommand();
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventMqttResponse)
                {
                    // A response stops this page's timer and resets the counter, so the exchange
                    // is not timed out meanwhile.
                    if (App.Timersubscribers.Contains(ClassId))
                    {
                        App.StopTimerForSubscriber(ClassId);
                        TimeoutMqttCommunicationCounter = 0;
                    }
                    if (ConnectionState != CONN_STATE_DEFAULT)
                    {
                        // Each response triggers the next send. TryToMqttSendCommand raises this
                        // same event after each successful send, which drives the queue one
                        // command at a time.
                        await TryToMqttSendCommand();
                    }
                }
                else if (e.Type == App.EnumEventType.EventMqttFailed)
                {
                    // The first failure since the error list was reset shows the error view. Later
                    // failures try the send path again.
                    if (IsLastConnectionError())
                    {
                        AlertErrorBLE();
                    }
                    else
                    {
                        await TryToMqttSendCommand();
                    }
                }
                else if (e.Type == App.EnumEventType.EventMqttCommunicationTimeout)
                {
                    if (IsLastConnectionError())
                    {
                        AlertErrorBLE();
                    }
                    else
                    {
                        await TryToMqttSendCommand();
                    }
                }
                else if (e.Type == App.EnumEventType.EventMultiSelectionCalendar)
                {
                    if (e.Data != null)
                    {
                        if (SelectedDatesList == null)
                        {
                            SelectedDatesList = new List<DateTime>();
                        }
                        // The calendar's result replaces the whole list.
                        SelectedDatesList = (List<DateTime>)e.Data;
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region NavBar events
        private void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                // Leaving always asks first. The answer arrives as EventChoosePopup with
                // IsDeleting false.
                OpenAlertChoosePopup(AppResources.txtAttention, AppResources.txtEnOceanMode2NotSavedChangesMsg, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
            }
            catch (Exception)
            {
            }
        }
        private async void NavigationBar_btnSetting_EventClick(object sender, EventArgs e)
        {
            try
            {
                // The local name hides the field, so this.Options supplies the current menu
                // entries.
                OptionsMenuPopup Options = new OptionsMenuPopup(this.Options, AppResources.txtOptions, AppResources.txtClose);
                await Navigation.PushPopupAsync(Options, true);
                Options = null;
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Gestures
        private async void BoxView_GridWhere_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Tap feedback: fades to 25% over 125 ms, waits 100 ms, then fades back before
                // opening the menu.
                await GridWhere.FadeTo(0.25, 125, Easing.CubicIn);
                await Task.Delay(100);
                await GridWhere.FadeTo(1, 125, Easing.CubicIn);

                if (OptionsPopup == null)
                {
                    OptionsPopup = new OptionsMenuPopup(new List<String>
                    {
                        AppResources.txtDynamicSceneLamp, AppResources.txtDynamicSceneGroup, AppResources.txtDynamicSceneNwk
                    },AppResources.txtDestination.ToUpper(), AppResources.txtCancel.ToUpper());

                    await Navigation.PushPopupAsync(OptionsPopup, true);
                    OptionsPopup = null;
                }
            }
            catch (Exception)
            {
            }
        }
        private async void BoxView_GridTCRange_Tapped(object sender, EventArgs e)
        {
            try
            {
                await GridTCRange.FadeTo(0.25, 125, Easing.CubicIn);
                await Task.Delay(100);
                await GridTCRange.FadeTo(1, 125, Easing.CubicIn);

                // The range popup is prefilled with the current range when both values parse as
                // integers, or else with 2500 and 6500.
                if (DoubleInput == null)
                {
                    if (App.CircadianToSave.TCRange[0] != "" && int.TryParse(App.CircadianToSave.TCRange[0], out int min) &&
                        App.CircadianToSave.TCRange[1] != "" && int.TryParse(App.CircadianToSave.TCRange[1], out int max))
                    {
                        DoubleInput = new DoubleInputPopup(AppResources.titleTCRange.ToUpper(), App.CircadianToSave.TCRange[0], App.CircadianToSave.TCRange[1], true, true, AppResources.txtTCRangeMsg, "MIN", "MAX", true);
                    }
                    else
                    {
                        DoubleInput = new DoubleInputPopup(AppResources.titleTCRange.ToUpper(), "2500", "6500", true, true, AppResources.txtTCRangeMsg, "MIN", "MAX", true);
                    }
                    await Navigation.PushPopupAsync(DoubleInput, true);
                }
            }
            catch (Exception)
            {
            }
        }

        private async void BoxView_GridRepeat_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (OptionsPopup == null)
                {
                    // The repeat menu reports its choice through EventMenuPopup with the repeat
                    // entries.
                    OptionsPopup = new OptionsMenuPopup(new List<String>
                    {
                        AppResources.txtSensorMode_6,  AppResources.txtSensorMode_1
                    }, AppResources.txtDestination.ToUpper(), AppResources.txtCancel);

                    await Navigation.PushPopupAsync(OptionsPopup, true);
                    OptionsPopup = null;
                }
            }
            catch(Exception)
            {}
        }
        /// <summary>
        /// Turns stored "MM-DD" strings into dates of the current year, so "03-15" becomes 15 March
        /// of this year. Other cycles' days are blocked and the edited cycle's own days are
        /// pre-selected.
        /// </summary>
        private async void GridSelectDays_Tapped(object sender, EventArgs e)
        {
            try
            {
                await GridSelectDays.FadeTo(0.25, 125, Easing.CubicIn);
                await Task.Delay(100);
                await GridSelectDays.FadeTo(1, 125, Easing.CubicIn);
                if (IsEditMode)
                {
                    NonSelectableDatesList = new List<DateTime>();
                    if (CurrentNetwork.ListCircadianCycles.Count > 0)
                    {
                        // Rebuilt from the matching stored cycle only when no selection exists
                        // yet. Edit mode normally has one from SetCircadianParameters.
                        if (SelectedDatesList == null)
						{
							SelectedDatesList = new List<DateTime>();
							foreach (CircadianCycle Circadian in CurrentNetwork.ListCircadianCycles)
							{
								// A cycle matches when both its name and its ID equal the edited
								// cycle's.
								if (Circadian.CircadianName == SelectedCircadian.CircadianName &&
									Circadian.IDCircardian == SelectedCircadian.IDCircardian &&
									Circadian.IDTemplate == Circadian.IDTemplate)
								{
									foreach (String strDates in Circadian.DateList)
									{
										var SelectedDate = new DateTime(DateTime.Now.Year,
										Convert.ToInt32(strDates.Split('-')[0]),
										Convert.ToInt32(strDates.Split('-')[1]));
										SelectedDatesList.Add(SelectedDate);
									}
								}
								else
								{
									foreach (String strDates in Circadian.DateList)
									{
										var Date = new DateTime(DateTime.Now.Year,
										Convert.ToInt32(strDates.Split('-')[0]),
										Convert.ToInt32(strDates.Split('-')[1]));
										NonSelectableDatesList.Add(Date);
									}
								}
							}
						}
						//We need to fill the other circadian when we open this page.
						else
						{
							foreach (CircadianCycle Circadian in CurrentNetwork.ListCircadianCycles)
							{
								if (!(Circadian.CircadianName == SelectedCircadian.CircadianName && Circadian.IDCircardian == SelectedCircadian.IDCircardian &&
									Circadian.IDTemplate == Circadian.IDTemplate))
								{
									foreach (String strDates in Circadian.DateList)
									{
										var Date = new DateTime(DateTime.Now.Year,
										Convert.ToInt32(strDates.Split('-')[0]),
										Convert.ToInt32(strDates.Split('-')[1]));
										NonSelectableDatesList.Add(Date);
									}
								}
							}
						}
                        
                        
                    }
                    await Navigation.PushPopupAsync(new MultiSelectionCalendarPopup(AppResources.txtSelectDays.ToUpper(), SelectedDatesList, NonSelectableDatesList), true);
                    
                }
                else
                {
                    // In create mode every stored cycle's days are blocked.
                    NonSelectableDatesList = new List<DateTime>();
                    if (CurrentNetwork.ListCircadianCycles.Count > 0)
                    {
                        foreach (CircadianCycle Circadian in CurrentNetwork.ListCircadianCycles)
                        {
                            //Get all date from all circadian to disabled them for selection.
                            foreach (String strDates in Circadian.DateList)
                            {
                                var Date = new DateTime(DateTime.Now.Year,
                                Convert.ToInt32(strDates.Split('-')[0]),
                                Convert.ToInt32(strDates.Split('-')[1]));
                                NonSelectableDatesList.Add(Date);
                            }
                        }
                        // Passes the current selection when there is one, so reopening keeps
                        // earlier picks.
                        if (SelectedDatesList != null)
                        {
                            await Navigation.PushPopupAsync(new MultiSelectionCalendarPopup(AppResources.txtSelectDays.ToUpper(), SelectedDatesList, NonSelectableDatesList), true);
                        }
                        else
                        {
                            await Navigation.PushPopupAsync(new MultiSelectionCalendarPopup(AppResources.txtSelectDays.ToUpper(), NonSelectableDatesList), true);
                        }
                    }
                    else
                    {
                        if (SelectedDatesList != null)
                        {
                            await Navigation.PushPopupAsync(new MultiSelectionCalendarPopup(AppResources.txtSelectDays.ToUpper(), SelectedDatesList, NonSelectableDatesList), true);
                        }
                        else
                        {
                            // With no stored cycles and no selection, the calendar opens with only
                            // its title.
                            await Navigation.PushPopupAsync(new MultiSelectionCalendarPopup(AppResources.txtSelectDays.ToUpper()), true);
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Gives the footer a 20-unit row only on the iPhone X model and 0 everywhere else.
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
        private void SetNavBarProperty()
        {
            try
            {
                NavigationBar.Title = AppResources.titleCircadianCycleConfiguration;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsAddVisible = false;
                NavigationBar.IsPreviousVisible = true;
                NavigationBar.IsSettingVisible = true;
                // An empty or null network name shows an error text as the subtitle.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null && App.CurrentConfiguration.AppBllNetworkDetails.NwkName != "")
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
            catch (Exception)
            {
            }
        }
        private void SetLabelText()
        {
            try
            {
                lblTitleWhere.Text = AppResources.titleWhere.ToUpper();
                lblTitleTCRange.Text = AppResources.titleTCRange.ToUpper();
                lblSelectDays.Text = AppResources.txtSelectDays.ToUpper();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Fills the labels from the stored cycle. A lamp or group destination is split at '|' into
        /// "label: name", while the network destination is shown as is.
        /// </summary>
        private void SetCircadianParameters()
        {
            try
            {
                lblWhere.IsVisible = true;
                lblTCRange.IsVisible = true;
                if (SelectedCircadian.CircadianDetails.Destination != AppResources.txtDynamicSceneNwk)
                {
                    lblWhere.Text = SelectedCircadian.CircadianDetails.Destination.Split('|')[0] + ": " + SelectedCircadian.CircadianDetails.Destination.Split('|')[1];
                }
                else
                {
                    lblWhere.Text = SelectedCircadian.CircadianDetails.Destination;
                }
                lblTCRange.Text = "MIN: " + SelectedCircadian.CircadianDetails.TCRange[0] + "\n\rMAX: " + SelectedCircadian.CircadianDetails.TCRange[1];

                // Stored days have no year, so each is placed in the current year.
                SelectedDatesList = new List<DateTime>();
                foreach (String strDates in SelectedCircadian.DateList)
                {
                    var SelectedDate = new DateTime(DateTime.Now.Year,
                    Convert.ToInt32(strDates.Split('-')[0]),
                    Convert.ToInt32(strDates.Split('-')[1]));
                    SelectedDatesList.Add(SelectedDate);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Clears the working copy's slot list, then appends each given slot in order.
        /// </summary>
        private void CopySlot(List<CircadianCycleSlot> SlotList)
        {
            try
            {
                App.CircadianToSave.SlotList.Clear();
                foreach (CircadianCycleSlot Slot in SlotList)
                {
                    App.CircadianToSave.SlotList.Add(Slot);
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Walks a ToList snapshot so removing from the live list does not disturb the loop. It
        /// removes only the first slot that == matches and reports whether one was found.
        /// </summary>
        private bool DeleteSlotFromMySlotList(CircadianCycleSlot SlotToDelete)
        {
            try
            {
                foreach (var Slot in App.CircadianToSave.SlotList.ToList())
                {
                    if(Slot == SlotToDelete)
                    {
                        App.CircadianToSave.SlotList.Remove(Slot);
                        return true;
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
		/// Same rebuild as in OnAppearing. A null list gives an empty view model, and the 24-slot
		/// cap on the menu is applied again.
		/// </summary>
		private void UpdateViewModel(List<CircadianCycleSlot> SlotsList = null)
        {
            try 
            {
                if(SlotsList != null)
                {
                     MyCircadianCycle = new CircadianCycleSlotListViewModel(SlotsList);
                }
                else
                {
					MyCircadianCycle = new CircadianCycleSlotListViewModel();
                }
				CircadianCycleSlotList.HeightRequest = ListViewRowHeight * MyCircadianCycle.CircadianCycleSlotList.Count();
                BindingContext = MyCircadianCycle;

				if (MyCircadianCycle.CircadianCycleSlotList.Count() >= 24)
				{
					Options = new List<String>
					{
						AppResources.txtSaveNewCircadianCycle
					};
				}
				else
				{
					Options = new List<String>
					{
						AppResources.txtSaveNewCircadianCycle,
						AppResources.txtCreateNewCircadianSlot,
					};
				}

                CopySlot(MyCircadianCycle.CircadianCycleSlotList);
            }
            catch (Exception)
            {}
        }
        /// <summary>
        /// Returns true only when all of these hold: the destination names a lamp, group or
        /// network; both range values parse as integers; both labels are visible and non-empty; and
        /// at least one day is selected. Any exception, such as a null range array, gives false.
        /// </summary>
        private bool CheckIfAllConfigParametersOK()
        {
            try
            {
                if (App.CircadianToSave.Destination != "" && App.CircadianToSave.Destination != null &&
                    (App.CircadianToSave.Destination.Contains(AppResources.txtDynamicSceneLamp) || App.CircadianToSave.Destination.Contains(AppResources.txtDynamicSceneGroup) ||
                    App.CircadianToSave.Destination.Contains(AppResources.txtDynamicSceneNwk)) && lblWhere.Text != "" && lblWhere.IsVisible &&
                    App.CircadianToSave.TCRange[0] != "" && App.CircadianToSave.TCRange[1] != "" && App.CircadianToSave.TCRange[0] != null && App.CircadianToSave.TCRange[1] != null &&
                    int.TryParse(App.CircadianToSave.TCRange[0], out int min) && int.TryParse(App.CircadianToSave.TCRange[1], out int max) && lblTCRange.Text != "" && lblTCRange.IsVisible
                    && (App.CircadianToSave.Repeat || (!App.CircadianToSave.Repeat)) && SelectedDatesList != null && SelectedDatesList.Count > 0)

                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Builds the whole command queue for one save, then starts a connect in the WAIT state, so
        /// the connected event sends the queue. For network destination, template "003", day 15
        /// March, ID 7, range 2700-6500 and one slot at 06:30 with intensity "80 %" and blue 500,
        /// the day command is "!#circadia|003|03-15|7|2700-6500|#d06:30a06:31z000d080b0500#!".
        /// </summary>
        private async void SaveCircadianCycle()
        {
            try
            {
                // Create mode registers the new cycle in the configuration before commands are
                // built, once: a second save of the page sends the same cycle again.
                if (!IsEditMode && SelectedCircadian == null)
                {
                    SelectedCircadian = CreateNewCircadian(strNewCircadianName, strNewCircadianID);
                }
				string strAddress = "";
				int Address = 0;
                string Command = "";
                ListTopics = "";
				ListCommands = "";
                // The loading popup stays open until TryToMqttConnect finds the queue empty.
                await OpenLoadingPopup(true, AppResources.txtPleaseWait, AppResources.txtSavingData, false);
                // Runs before the commands are built because each slot command reads
                // BlueChannelValue.
                SetBlueChannelValue();

				if (App.CircadianToSave.Destination.Contains(AppResources.txtDynamicSceneLamp))
				{
					// Lamp address: the driver's hex address parsed and raised by 100, so "1A"
					// gives 26 + 100 = 126, written in decimal.
					strAddress = GetLamp(App.CircadianToSave.Destination.Split('|')[1]);
                    Address = int.Parse(GetLamp(App.CircadianToSave.Destination.Split('|')[1]), System.Globalization.NumberStyles.HexNumber) + 100;
				}
				else if (App.CircadianToSave.Destination.Contains(AppResources.txtDynamicSceneGroup))
				{
					// Group address: the group's ID character read as hex and padded to three
					// digits, so 'B' gives "011".
					char IDGroup = GetGroupID(App.CircadianToSave.Destination.Split('|')[1]);
                    strAddress = GetGroupIDInDecimal(IDGroup);
				}
				else if (App.CircadianToSave.Destination.Contains(AppResources.txtDynamicSceneNwk))
				{
					strAddress = "000";
				}


                // Queues a removal for stored days that are no longer selected. With 03-14 dropped
                // it reads "!#removeci|003|03-14.txt|". A bare "|" means nothing is removed, which
                // is also the result when the stored day list cannot be read.
                if (GetDaysToDelete(SelectedDatesList) != "|")
                {
                    ListCommands += "!#removeci|" + SelectedCircadian.IDTemplate + GetDaysToDelete(SelectedDatesList) + ";";
                    ListTopics += App.Settings.strTopicMqttCircadianTx + ";";
                }

				 
				// Each selected day becomes its own "!#circadia" command with every slot appended.
				// All day commands go to the circadian Tx topic.
				foreach (DateTime Date in SelectedDatesList)
                {
                   
                    Command = "!#circadia|";
					
                    // Edit mode reuses the cycle's existing template ID. In create mode, every
                    // day gets the lowest free ID, which the new cycle took when it was created.
                    if (IsEditMode)
                    {
                        Command += SelectedCircadian.IDTemplate + "|";
                    }
                    else
                    {
                        Command += SelectedCircadian.IDTemplate + "|";
                    }
                    
                    
                    
                    // Month and day are both padded to two digits, so 5 March gives "03-05".
                    Command += AddZero(Date.Month) + "-" + AddZero(Date.Day) + "|";

                    Command += strNewCircadianID + "|" + App.CircadianToSave.TCRange[0] + "-" + App.CircadianToSave.TCRange[1] + "|";

					foreach (CircadianCycleSlot Slot in App.CircadianToSave.SlotList)
					{

						Command += "#d" + Slot.TimeStart;
						// Repeat branch: an empty end, or an end exactly one minute after the
						// start, is recomputed from the neighbouring slot. Otherwise the stored
						// end is kept, and if either time fails to parse the slot gets no "a"
						// part.
						if (App.CircadianToSave.Repeat)
						{
							if (Slot.TimeEnd == "")
							{
                                ManageTimeEndForRepeat(Slot);
								Command += "a" + Slot.TimeEnd;
							}
							else
							{
                                if(TimeSpan.TryParse(Slot.TimeStart, out TimeSpan TimeStart) && TimeSpan.TryParse(Slot.TimeEnd, out TimeSpan TimeEnd))
                                {
                                    if(TimeStart.Add(new TimeSpan(0,1,0)) == TimeEnd)
                                    {
                                        ManageTimeEndForRepeat(Slot);
                                        Command += "a" + Slot.TimeEnd;
                                    }
                                    else
                                    {
                                        Command += "a" + Slot.TimeEnd;
                                    }
                                }
								
							}
						}
						else
						{
                            // End is the start plus one minute, cut to the first five characters
                            // of the TimeSpan text. "06:30" gives "06:31", while "23:59" gives
                            // "1.00:00:00", cut to "1.00:".
                            if(TimeSpan.TryParse(Slot.TimeStart, out TimeSpan Time))
                            {
                                Command += "a" + Time.Add(new TimeSpan(0, 1, 0)).ToString().Substring(0,5);
                            }
							
						}
						// Network and group destinations use the padded address text, and lamps
						// use the numeric address.
						if (App.CircadianToSave.Destination.Contains(AppResources.txtDynamicSceneNwk))
						{
							Command += "z" + strAddress;
						}
						else if (App.CircadianToSave.Destination.Contains(AppResources.txtDynamicSceneGroup))
						{
							Command += "z" + strAddress;
						}
						else
						{
							Command += "z" + Address.ToString();
						}
                        // Intensity loses its last two characters and is padded to three digits.
                        // The blue value is padded to four digits, so "75 %" and "500" give
                        // "d075b0500".
                        Command += "d" + Convert.ToInt32(Slot.LightIntensity.Substring(0, Slot.LightIntensity.Length - 2)).ToString("D3") + "b" + Convert.ToInt32(Slot.BlueChannelValue).ToString("D4");
					}
                    Command += "#!;";
					ListCommands += Command;
					ListTopics += App.Settings.strTopicMqttCircadianTx + ";";
				}
                // Only a new cycle records its days, as "MM-DD" strings. Edit mode leaves the
                // stored day list as it was.
                if (!IsEditMode)
                    SelectedCircadian.DateList = SelectedDatesList.Select(x => AddZero(x.Month) + "-" + AddZero(x.Day)).ToList();

				// Every save ends with "!#resetcou" on the same topic, after all day commands.
				ListCommands += "!#resetcou;";
				ListTopics += App.Settings.strTopicMqttCircadianTx + ";";
				// WAIT makes the coming EventMqttConnected send the queue instead of re-showing
				// the editor.
				ConnectionState = CONN_STATE_WAIT;
                await TryToMqttConnect();
            }
            catch (Exception)
            {
                // Any exception while building closes the loading popup and asks the user to check
                // the fields.
                await CloseLoadingPopup();
                OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorSavingDataCheckFields, false, false);
            }
        }
        /// <summary>
        /// Fills missing blue values before saving. The range popup keeps max above min, so the
        /// divisor is non-zero for a range entered there.
        /// </summary>
        private void SetBlueChannelValue()
        {
            try
            {
                foreach (CircadianCycleSlot Slot in App.CircadianToSave.SlotList)
                {
                   if(Slot.BlueChannelValue == "")
                    {
                        double Value = Convert.ToInt32(Slot.TemperatureColor.Substring(0, Slot.TemperatureColor.Length - 2));
                        double Min = Convert.ToInt32(App.CircadianToSave.TCRange[0]);
                        double Max = Convert.ToInt32(App.CircadianToSave.TCRange[1]);
                        // Maps the slot's colour temperature linearly onto 0–1000 within the TC
                        // range. The numeric part is taken by dropping the last two characters.
                        // For example, 4500 within 2500–6500 gives (2000 / 4000) × 1000 = 500.
                        // Only slots with no blue value yet are filled, with the value rounded
                        // to a whole number (the command carries it as four digits).
                        Slot.BlueChannelValue = ((int)Math.Round(((Value - Min)/(Max - Min))*1000)).ToString();
                    }
                   
                }
            }
            catch(Exception)
            {}
        }
		/// <summary>
		/// Looks up the first lamp with that exact name and returns its first driver's address, or
		/// "" when none matches.
		/// </summary>
		private String GetLamp(String strLampName)
		{
			try
			{
				foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
				{
					if (Lamp.LampName == strLampName)
					{
						return Lamp.ListLampDrivers[0].BllAddress;
					}
				}
				return "";
			}
			catch (Exception)
			{
				return "";
			}
		}
        /// <summary>
        /// True as soon as any homogeneous group's first displayed control has device type W or TW
        /// and control type W or TW.
        /// </summary>
        private bool CheckGroupType()
        {
            try
            {
                foreach (Group Group in App.CurrentConfiguration.GetAllGroup())
                {
                    if (Group.Type == Group.GroupType.homogeneous)
                    {
                        if (Group.cntrlDisplayed[0].BllDeviceType == "W" || Group.cntrlDisplayed[0].BllDeviceType == "TW")
                        {
                            if (Group.cntrlDisplayed[0].ControlType == ControlDriver.W || Group.cntrlDisplayed[0].ControlType == ControlDriver.TW)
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
        /// Returns the first group, or null on failure; a null makes the caller's .Name throw into
        /// its own catch.
        /// </summary>
        private Group GetGroup()
        {
            try
            {
                return App.CurrentConfiguration.GetAllGroup()[0];
            }
            catch (Exception)
            {
                return default(Group);
            }
        }
        /// <summary>
        /// Returns the ID of the first group with that name, or '0' when none matches.
        /// </summary>
        private char GetGroupID(string strGroupName)
        {
            try
            {
                foreach (Group Group in App.CurrentConfiguration.GetAllGroup())
                {
                    if (Group.Name == strGroupName)
                    {
                        return Group.Id;
                    }
                }
                return '0';
            }
            catch (Exception)
            {
                return '0';
            }
        }
        /// <summary>
        /// True if any lamp's first driver has device type W or TW. It is only called when the
        /// network has one lamp.
        /// </summary>
        private bool CheckLampType()
        {
            try
            {
                foreach (LampDetails LampDetails in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (LampDetails.ListLampDrivers[0].BllDeviceType == "W" || LampDetails.ListLampDrivers[0].BllDeviceType == "TW")
                    {
                        return true;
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
        /// With exactly one "MGW" driver and no "GTW" driver, the address is that lamp's
        /// DCHPIpAddress. With one "GTW" and no "MGW", it is the configured old-gateway address.
        /// Any other mix gives "".
        /// </summary>
        private String GetIpToConnectTo()
        {
            try
            {
                if (GetNumberOfMiniGwInNetwork() == 1 && GetNumberOfOldGwInNetwork() == 0)
                {
                    if (GetLampBySname("MGW").DCHPIpAddress == App.Settings.IPAddressNewGateway)
                        return App.Settings.IPAddressNewGateway;
                    return GetLampBySname("MGW").DCHPIpAddress;
                }
                else if (GetNumberOfMiniGwInNetwork() == 0 && GetNumberOfOldGwInNetwork() == 1)
                    return App.Settings.IPAddressOldGateway; //IP Address of old gateway
                else
                    return "";

            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Counts drivers, not lamps, so a lamp with two "MGW" drivers counts twice. A null
        /// configuration gives 0.
        /// </summary>
        private int GetNumberOfMiniGwInNetwork()
        {
            try
            {
                int Mgw = 0;
                if (App.CurrentConfiguration != null)
                {
                    foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails LampDriver in Lamp.ListLampDrivers)
                        {
                            if (LampDriver.BllSName.Contains("MGW"))
                            {
                                Mgw++;
                            }
                        }
                    }
                }
                return Mgw;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Same count as above, for drivers whose short name contains "GTW".
        /// </summary>
        private int GetNumberOfOldGwInNetwork()
        {
            try
            {
                int OldGtw = 0;
                if (App.CurrentConfiguration != null)
                {
                    foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails LampDriver in Lamp.ListLampDrivers)
                        {
                            if (LampDriver.BllSName.Contains("GTW"))
                            {
                                OldGtw++;
                            }
                        }
                    }
                }
                return OldGtw;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Returns the first lamp with any driver whose short name contains the text, or null.
        /// </summary>
        private LampDetails GetLampBySname(String strSname)
        {
            try
            {
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails LampDriver in Lamp.ListLampDrivers)
                    {
                        if (LampDriver.BllSName.Contains(strSname))
                        {
                            return Lamp;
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
        /// Appends the current network name to the error list and counts the non-empty lines. On
        /// the first failure, for example "" becoming "\nHome" with count 1, it clears both queues
        /// and returns true. Later it may switch CurrentNetwork to the app's network and returns
        /// false, so the caller tries the send again. Any exception gives true.
        /// </summary>
        private bool IsLastConnectionError()
        {
            try
            {
                int count = 0;
                ListNetworkError += "\n" + CurrentNetwork.NetworkName;
                String IDNetWork = CurrentNetwork.IDNetwork;
                String[] NetworkArray = ListNetworkError.Split('\n');
                foreach (String strNetwork in NetworkArray)
                {
                    if (strNetwork != "")
                    {
                        count++;
                    }
                }

                if (count == 1)
                {
                    ListTopics = "";
                    ListCommands = "";
                    return true;
                }
                else
                {
                    NetworkInfo OldNetwork = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork);
                    if (CurrentNetwork.IDNetwork != OldNetwork.IDNetwork)
                    {
                        if (!ListNetworkError.Contains(OldNetwork.NetworkName))
                        {
                            CurrentNetwork = OldNetwork;
                        }
                    }
                    else
                    {
                        if (IDNetWork == OldNetwork.IDNetwork)
                        {
                            ListTopics = "";
                            ListCommands = "";
                        }
                    }
                    return false;
                }
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Shows the gateway error with a retry button and hides the editing grids and the settings
        /// button. It also drops the connection attempt so the next one starts fresh.
        /// </summary>
        public async void AlertErrorBLE()
        {
            try
            {
                await CloseLoadingPopup();
                if (MqTTConnectionTask != null)
                {
                    MqTTConnectionTask = null;
                }

                lblMsgError.Text = AppResources.txtGwConnectionError;
                lblMsgError.IsVisible = true;
                btnRetry.IsVisible = true;
                btnRetry.Text = AppResources.txtRetry;

                NavigationBar.IsAddVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsPreviousVisible = true;
                NavigationBar.IsSettingVisible = false;
                GridParametersSettings.IsVisible = false;
                GridSelectDays.IsVisible = false;
                BoxView_SelectDays.IsEnabled = false;
                CircadianCycleSlotList.IsVisible = false;
                NavigationBar.IsSaveEnabled = false;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Pads 0 to 9 to two digits; every other value, such as 12 or -1, is returned as its plain
        /// text.
        /// </summary>
        public String AddZero(int number)
        {
            try
            {
                switch (number)
                {
                    case 0:
                        return "00";
                    case 1:
                        return "01";
                    case 2:
                        return "02";
                    case 3:
                        return "03";
                    case 4:
                        return "04";
                    case 5:
                        return "05";
                    case 6:
                        return "06";
                    case 7:
                        return "07";
                    case 8:
                        return "08";
                    case 9:
                        return "09";
                    default:
                        return number.ToString();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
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
        /// The configuration string is refreshed before the file write because the write stores
        /// CurrentNetwork.ConfigurationString.
        /// </summary>
        private async Task SaveNetworkConfiguration()
        {
            try
            {
                UpdateNetworkConfigurationSting();
                //Saves the configuration to the phone memory
                await App.Settings.SaveCompressionConfigurationFile(CurrentNetwork.IDNetwork,
                    CurrentNetwork.ConfigurationString);
                // The cloud check runs only for users with the cloud enabled. The network list is
                // saved and the refresh check runs for every user.
                if (App.CurrentUser.CloudEnabled)
                    CurrentNetwork.CheckForCloudRefresh();
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(CurrentNetwork.IDNetwork);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Valid only when both parse, min is at least 2000, max is at most 7000 and max is
        /// strictly above min. For example, 2500 and 2500 are rejected.
        /// </summary>
        private bool CheckIfTCValueAreValid(string strTCMin, string strTCMax)
        {
            try
            {
                if (int.TryParse(strTCMin, out int min) && int.TryParse(strTCMax, out int max) &&
                    min >= 2000 && max <= 7000 && max > min)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the lowest ID from 1 to 54 not used by any stored cycle, as three digits, so 1
        /// becomes "001". When all 54 are taken the index fails and "" is returned.
        /// </summary>
        private String GetAvailableIDTemplate()
        {
            try
            {
				List<int> AvailableID = new List<int>();
				for (int i = 1; i <= 54; i++)
				{
					AvailableID.Add(i);
				}

                foreach (var Data in AvailableID.ToList())
                {
                    foreach (CircadianCycle Circadian in App.CurrentConfiguration.ListCircadianCycles)
                    {
                        if (Data.ToString("D3") == Circadian.IDTemplate)
                        {
                            AvailableID.Remove(Data);
                        }
                    }
                }
                return AvailableID[0].ToString("D3");
            }
            catch (Exception)
            {
                return "";
            }
        }
       /// <summary>
       /// Finds the slot by ID and start time and sets its end from its position in the list. The
       /// last slot ends one minute after its own start; any other ends one minute before the next
       /// slot's start, so a next start of "08:00" gives "07:59".
       /// </summary>
       private void ManageTimeEndForRepeat(CircadianCycleSlot CircadianSlot)
        {
            try
            {
                
                int lastItemIndex = App.CircadianToSave.SlotList.Count - 1;
                //order by timestart
                App.CircadianToSave.SlotList.OrderBy(x => x.TimeStart);

                TimeSpan TimeSpanAdd = new TimeSpan(0, 1, 0);
                for (int i = 0; i < App.CircadianToSave.SlotList.Count; i++)
                {
                    if(App.CircadianToSave.SlotList[i].ID == CircadianSlot.ID && 
                        App.CircadianToSave.SlotList[i].TimeStart == CircadianSlot.TimeStart)
                    {
                        if (i == lastItemIndex)
                        {
                            if(TimeSpan.TryParse(App.CircadianToSave.SlotList[i].TimeStart, out TimeSpan TimeStart))
                            {
                                App.CircadianToSave.SlotList[i].TimeEnd = AddZero(TimeStart.Add(TimeSpanAdd).Hours) + ":" + AddZero(TimeStart.Add(TimeSpanAdd).Minutes);
                            }
                            
                        }
                        else
                        {
                            if(TimeSpan.TryParse(App.CircadianToSave.SlotList[i + 1].TimeStart, out TimeSpan TimeStart))
                            {
                                App.CircadianToSave.SlotList[i].TimeEnd = AddZero(TimeStart.Subtract(TimeSpanAdd).Hours) + ":" + AddZero(TimeStart.Subtract(TimeSpanAdd).Minutes);
                            }
                            
                        }
                    }
                }
            }
            catch(Exception)
            {}
		}
        /// <summary>
        /// Reads the one-character group ID as hex and pads the decimal value to three digits. 'B'
        /// gives 11 and then "011", and '5' gives "005"; a non-hex character gives "".
        /// </summary>
        private String GetGroupIDInDecimal(char IDGroup)
        {
            try
            {
                var temp = "00" + IDGroup.ToString();
                int ByteValue = Convert.ToInt32(temp, 16);

                switch (ByteValue.ToString().Length)
                {
                    case 1:
                        temp = "00" + ByteValue.ToString();
                        break;
                    case 2:
                        temp = "0" + ByteValue.ToString();
                        break;
                }
                return temp;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// New cycles start enabled, take the lowest free template ID and are added to the current
        /// configuration.
        /// </summary>
        private CircadianCycle CreateNewCircadian(String strName, String strIDCircadian)
        {
            // On failure it returns null, so the caller's next read of IDTemplate throws into its
            // error alert.
            try
            {
                CircadianCycle Circadian = new CircadianCycle();
                Circadian.IDNetwork = App.CurrentConfiguration.IDNetwork;
                Circadian.IDCircardian = strIDCircadian;
                Circadian.CircadianName = strName;
                Circadian.IsEnabled = true;
                Circadian.IDTemplate = GetAvailableIDTemplate();
                App.CurrentConfiguration.ListCircadianCycles.Add(Circadian);
                return Circadian;
            }
            catch (Exception)
            {
                return default(CircadianCycle);
            }
        }

        /// <summary>
        /// Adds only dates not already present. A null SelectedDatesList ends in the catch without
        /// change.
        /// </summary>
        private void FillSelectedDatesList(List<DateTime> ListDates)
        {
            try
            {
                foreach (DateTime Date in ListDates)
                {
                    if (!SelectedDatesList.Contains(Date))
                    {
                        SelectedDatesList.Add(Date);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts with "|" and appends "MM-DD.txt|" for each stored day not among the selected
        /// dates. For stored days "03-14" and "03-15" with only 15 March selected, it returns
        /// "|03-14.txt|".
        /// </summary>
        private String GetDaysToDelete(List<DateTime> SelectedDates)
        {
            String MsgToSend = "|";
            Boolean IsDateFound = false;
			try
            {
                foreach (String strDate in SelectedCircadian.DateList)
                {
                    IsDateFound = false;
					DateTime DateToChecked = new DateTime(DateTime.Now.Year, Convert.ToInt32(strDate.Split('-')[0]),
						Convert.ToInt32(strDate.Split('-')[1]));
					foreach (DateTime Date in SelectedDates)
					{
                        // Stored days are placed in the current year, so a selected date in
                        // another year never matches.
                        if (DateToChecked.Year == Date.Year && DateToChecked.Month == Date.Month && DateToChecked.Day == Date.Day)
						{
							IsDateFound = true;
						}
						
					}
                    if (!IsDateFound)
                    {
                        MsgToSend += strDate + ".txt|";
                    }
				}
                return MsgToSend;
			}
			catch (Exception)
			{
                return MsgToSend;
			}
        }
        /// <summary>
        /// Address handed to the slot page: the lamp's hex address, the group's ID character, or
        /// "FFFF" for exactly the network destination. It returns "" when the destination is empty
        /// or unmatched.
        /// </summary>
        private String GetBllAddressByDestination()
        {
            try
            {
                if (App.CircadianToSave.Destination != "" && App.CircadianToSave.Destination != null)
                {
                    if (App.CircadianToSave.Destination.Contains(AppResources.txtDynamicSceneLamp))
                    {
                        return GetLamp(App.CircadianToSave.Destination.Split('|')[1]);
                    }
                    else if (App.CircadianToSave.Destination.Contains(AppResources.txtDynamicSceneGroup))
                    {
                        return GetGroupID(App.CircadianToSave.Destination.Split('|')[1]).ToString();
                    }
                    else if(App.CircadianToSave.Destination == AppResources.txtDynamicSceneNwk)
                    {
                        return "FFFF";
                    }
                    else
                    {
                        return "";
                    }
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
        /// The guard only blocks a second push while one is in flight, because the field is cleared
        /// once the push completes.
        /// </summary>
        async void OpenAlertPopup(String strTitle, String strMessage, bool ShowImage = false, bool ReturnValue = false)
        {
            try
            {
                if (Alert == null)
                {
                    Alert = new AlertPopup(strTitle, strMessage, ShowImage, ReturnValue, false);
                    await Navigation.PushPopupAsync(Alert, true);
                    Alert = null;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// AlertChoose stays set until EventChoosePopup clears it, so any prompt requested
        /// meanwhile is dropped.
        /// </summary>
        async void OpenAlertChoosePopup(String strTitle, String strMessage, String strAccept, String strCancel)
        {
            try
            {
                if (AlertChoose == null)
                {
                    AlertChoose = new AlertChoosePopup(strTitle, strMessage, strAccept, strCancel);
                    await Navigation.PushPopupAsync(AlertChoose, true);
                }
            }
            catch (Exception)
            {
            }
        }
        private async Task OpenLoadingPopup(bool ShowText, String strTitle, String strMessage, bool Cancel)
        {
            try
            {
                if (Loading == null)
                {
                    Loading = new LoadingPopupPage(ShowText, strTitle, strMessage, Cancel);
                    await Navigation.PushPopupAsync(Loading, true);
                }
            }
            catch (Exception)
            {
            }
        }
        private async Task CloseLoadingPopup()
        {
            try
            {
                // The field is cleared before the pop, so a later call does nothing unless a new
                // loading popup was opened.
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
        #endregion

        #region Button event
        private async void btnRetry_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Press feedback: scales to 110% over 50 ms, pauses 100 ms, then returns to normal
                // size.
                await btnRetry.ScaleTo(1.1, 50, Easing.Linear);
                await Task.Delay(100);
                await btnRetry.ScaleTo(1, 50, Easing.Linear);

                // Retry repeats the full initial connect, clearing the error text and both queues.
                InitDraderex();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Mqtt

        /// <summary>
        /// Starts from a clean slate: empty queues, an empty error list and the DEFAULT state. The
        /// successful connect therefore reveals the editor instead of sending.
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
                ListTopics = "";
                ListCommands = "";

                ConnectionState = CONN_STATE_DEFAULT;
                await TryToMqttConnect();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts a new connection when in DEFAULT or when no attempt is recorded. Otherwise, with
        /// commands left, it resumes sending on the same network by raising EventMqttConnected, or
        /// reconnects when the app's network differs. With the queue empty it closes the loading
        /// popup and shows a completion alert, or an error alert listing failed networks.
        /// </summary>
        private async Task TryToMqttConnect()
        {
            try
            {
                //Connect to MQTT client
                if ((ConnectionState == CONN_STATE_DEFAULT) || (MqTTConnectionTask == null))
                {

                    if (!IsRemote)
                    {
                        TimeoutMqttConnectionCounter = 0;
                        App.StartTimer(tick_TimeoutDriverConnect, ClassId);
                    }
                    MqTTConnectionTask = new Task(() => { MqttConnecting(); });
                    // The connect itself runs on a background task so the blocking ConnectMQTT
                    // call does not hold the UI.
                    MqTTConnectionTask.Start();
                }
                else
                {

                    NetworkInfo SelectedNetwork;
                    Boolean IsConfigSent = false;
                    int NetworkToSend = 0;
                    SelectedNetwork = App.CurrentConfiguration;

                    if (CurrentNetwork.IDNetwork == SelectedNetwork.IDNetwork)
                    {
                        if (ListCommands != "")
                        {
                            Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttConnected);
                            App.RaiseEvent(this, Event);
                            IsConfigSent = true;
                        }
                    }

                    if (!IsConfigSent)
                    {
                        if (ListCommands != "")
                        {
                            // The app's network differs, so CurrentNetwork follows it before
                            // reconnecting.
                            CurrentNetwork = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork);
                            if (!IsRemote)
                            {
                                TimeoutMqttConnectionCounter = 0;
                                App.StartTimer(tick_TimeoutDriverConnect, ClassId);
                            }
                            MqTTConnectionTask = new Task(() => { MqttConnecting(); });
                            MqTTConnectionTask.Start();
                        }
                        else
                            NetworkToSend++;
                    }
                    // Set only when no commands remain, so this is the end of a save.
                    if (NetworkToSend == 1)
                    {
                        await CloseLoadingPopup();
                        if (ListNetworkError != "")
                        {
                            // OK marks the exchange finished. The error list is emptied after it
                            // is shown.
                            ConnectionState = CONN_STATE_OK;
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtMqttSendingError + ListNetworkError, false, true, false);
                            await Navigation.PushPopupAsync(Alert, true);
                            ListNetworkError = "";
                        }
                        else
                        {
                            ConnectionState = CONN_STATE_OK;
                            Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtGwDataSendComplete, false, true, false);
                            await Navigation.PushPopupAsync(Alert, true);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sends only the front command, 600 ms after the call. On success it removes that command
        /// and its topic from the front of both queues and raises EventMqttResponse, which calls
        /// back here for the next one. For "A;B;" it sends A and leaves "B;". An empty queue
        /// finishes through TryToMqttConnect.
        /// </summary>
        private async Task TryToMqttSendCommand()
        {
            try
            {
                if (ConnectionState != CONN_STATE_DEFAULT)
                {
                    NetworkInfo SelectedNetwork;
                    SelectedNetwork = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork);
                    if (ListCommands != "")
                    {
                        if (CurrentNetwork.IDNetwork == SelectedNetwork.IDNetwork)
                        {
                            string[] strCommands = ListCommands.Split(';');
                            string[] strTopics = ListTopics.Split(';');
                            int j = 0;
                            // The empty last element after the final ';' marks the end. The return
                            // inside the loop means one command is sent per call.
                            while (strCommands[j] != "")
                            {
                                await Task.Delay(600);
                                if (!App.MqttService.SendMessage(strTopics[j], strCommands[j]))
                                {

                                    // A failed send records the network, drops the rest of the
                                    // queue and returns without raising any event.
                                    ListNetworkError += "\n" + CurrentNetwork.NetworkName;
                                    ListCommands = "";
                                    ListTopics = "";
                                    return;
                                }
                                ListTopics = ListTopics.Remove(0, strTopics[j].Length + 1);
                                ListCommands = ListCommands.Remove(0, strCommands[j].Length + 1);
                                Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttResponse);
                                Event.Data = "";
                                App.RaiseEvent(this, Event);
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (CurrentNetwork.IDNetwork == SelectedNetwork.IDNetwork)
                        {
                            await TryToMqttConnect();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Runs on the timer's thread, so the timeout check is moved to the main thread.
        /// App.CheckTimerEnd's result is returned to the timer.
        /// </summary>
        public bool tick_TimeoutDriverConnect()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() => { CheckTimeoutConnect(); });
            }
            catch (Exception)
            {
            }
            return App.CheckTimerEnd();

        }

        /// <summary>
        /// Acts only while this page's ClassId is subscribed. The counter is checked before it is
        /// incremented, so with a limit of 10 the failure is raised on the twelfth tick, when the
        /// counter reads 11.
        /// </summary>
        private void CheckTimeoutConnect()
        {
            if (App.Timersubscribers.Contains(ClassId))
            {
                try
                {
                    if ((TimeoutMqttConnectionCounter > TIMEOUT_CONNECTION_SEC) && (MqTTConnectionTask != null))
                    {
                        //Connection has timed out
                        MqTTConnectionTask = null;
                        if (App.Timersubscribers.Contains(ClassId))
                        {
                            App.StopTimerForSubscriber(ClassId);
                            TimeoutMqttConnectionCounter = 0;
                        }
                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttFailed);
                        App.RaiseEvent(this, Event);
                    }
                    TimeoutMqttConnectionCounter++;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs on the background task. Either way it stops this page's timer and then raises
        /// connected or failed. A connected event that arrives after a timeout cleared the task is
        /// ignored by the handler.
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

        #endregion
    }
}
