/*
 * Drives the editor for one scheduler rule. The rule has When, Where and What sections, and when
 * it is saved it becomes calendar text that is published over MQTT. Both constructors fill the
 * shared App.NewSlotScheduler working copy, and the edit constructor also keeps a separate copy in
 * CurrentSlot so the stored slot can be found and deleted later. OnAppearing re-reads
 * App.NewSlotScheduler into the three section labels and opens an MQTT connection, and popup
 * choices, picked times and connection, response, failure and timeout results come back through
 * App_EndOperation. Saving runs CheckFields, then SaveSlotsScheduler to expand the rule into
 * SlotScheduler entries, then CreateSlotsSchedulerMessage to merge them into the network's
 * ConfigurationString or ConfigurationStringHolidays, then TryToMqttConnect and
 * TryToMqttSendCommand to publish. ConnectionState tells the shared event handler whether the page
 * is only connecting so it can display itself or is carrying a pending save.
 */
using Plugin.Media;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleSettingsPage : ContentPage
    {
        /// <summary>
        /// Event args object reused for every event this page raises through App.RaiseEvent; each
        /// raise replaces the previous instance before passing it on.
        /// </summary>
        App.EndOperationEventArgs Event;
        /// <summary>
        /// Set while a choice dialog is open so OpenAlertChoosePopup shows at most one;
        /// App_EndOperation sets it back to null when the EventChoosePopup answer arrives.
        /// </summary>
        AlertChoosePopup AlertChoose;
        /// <summary>
        /// Destination menu opened from the Where section; the entry the user picks comes back as
        /// an EventMenuPopup event handled in App_EndOperation.
        /// </summary>
        OptionsMenuPopup OptionsPopup;
        /// <summary>
        /// Loading popup currently on screen, or null; OpenLoadingPopup and CloseLoadingPopup use
        /// it so one loading popup is pushed and popped at a time.
        /// </summary>
        LoadingPopupPage LoadingPopup;
        /// <summary>
        /// Alert popup reference used by OpenAlertPopup as a guard during the push and by
        /// TryToMqttConnect for the final outcome alert.
        /// </summary>
        AlertPopup Alert;
        /// <summary>
        /// Fresh empty list handed to SlotSchedulerDestinationPage when the destination kind
        /// changes; it is also the first list CheckUpdate compares when OnAppearing decides about
        /// Save.
        /// </summary>
        List<SlotSchedulerDestination> SlotDestinationList;
        /// <summary>
        /// Second list passed to CheckUpdate together with SlotDestinationList when OnAppearing
        /// decides whether Save should be enabled.
        /// </summary>
        List<SlotSchedulerDestination> TemporaryDestinationList;
        /// <summary>
        /// Expanded slots built by SaveSlotsScheduler and read by CreateSlotsSchedulerMessage;
        /// OnAppearing replaces it with a new list and each save clears it before filling it again.
        /// </summary>
        List<SlotScheduler> SlotSchedulerList;
        /// <summary>
        /// Untouched copy of the stored slot in edit mode, null for a new rule; it keeps the
        /// original day code, times, destination, light code and IDSlot that the edit-mode removal
        /// needs while the user changes App.NewSlotScheduler.
        /// </summary>
        SlotScheduler CurrentSlot;
        /// <summary>
        /// Network the pending commands belong to; sends go ahead only while it still has the same
        /// ID as the current configuration, so a network switch is noticed.
        /// </summary>
        NetworkInfo CurrentNetwork;
        /// <summary>
        /// Newline-separated names of networks whose send failed; IsLastConnectionError counts its
        /// non-empty lines and TryToMqttConnect shows it in the final alert.
        /// </summary>
        string ListNetworkError;

        /// <summary>
        /// Pending MQTT payloads separated by ';' and paired by position with ListTopics;
        /// CreateSlotsSchedulerMessage leaves the full updated calendar text here and
        /// TryToMqttSendCommand empties it as it publishes.
        /// </summary>
        string ListCommands;
        /// <summary>
        /// Pending MQTT topics, each followed by ';', one for every payload in ListCommands at the
        /// same position.
        /// </summary>
        string ListTopics;
        /// <summary>
        /// Limit for TimeoutMqttConnectionCounter; CheckTimeoutConnect raises a connection failure
        /// once the counter has gone above this value.
        /// </summary>
        int TIMEOUT_CONNECTION_SEC = 10;
        int TIMEOUT_COMMUNICATION_SEC = 3;
        /// <summary>
        /// True when the gateway is reached remotely; then no local connection timer is started and
        /// the loading popups use the remote text.
        /// </summary>
        bool IsRemote;
        /// <summary>
        /// False for a new rule and true when an existing slot was passed in; it changes how
        /// destination choices reopen and makes saving remove the stored entry before writing the
        /// new one.
        /// </summary>
        bool IsEditMode;
        /// <summary>
        /// Ticks counted by CheckTimeoutConnect since the current connection attempt began; set
        /// back to 0 whenever this page's timer is stopped.
        /// </summary>
        int TimeoutMqttConnectionCounter;
        int TimeoutMqttCommunicationCounter;

        /// <summary>
        /// Save state shared with App_EndOperation: CONN_STATE_DEFAULT means the page is only
        /// connecting to show itself, CONN_STATE_WAIT means calendar text is waiting to be sent,
        /// CONN_STATE_OK means sending ended and its result was shown.
        /// </summary>
        int ConnectionState;
        int CONN_STATE_DEFAULT = 0;
        int CONN_STATE_WAIT = 1;
        int CONN_STATE_OK = 2;
        /// <summary>
        /// Background task running MqttConnecting; null means no attempt is tracked, which makes
        /// TryToMqttConnect start a fresh one, and both a timeout and AlertErrorBLE set it to null.
        /// </summary>
        Task MqTTConnectionTask;

        /// <summary>
        /// Dynamic scene resolved from the chosen effect value by CheckIfWhatSectionHasBeenFilled;
        /// SaveSlotsScheduler and CreateSlotsSchedulerMessage read its destination kind and master
        /// address, so that check must have run for a dynamic-scene rule before it is saved.
        /// </summary>
        DynamicScene TemporaryDynamicScene;

        /// <summary>
        /// True while a picked end time is being applied; it makes the OK and Yes answers of the
        /// choice dialog open the end-time picker instead of leaving the page.
        /// </summary>
        bool IsSettingEndTime;
        /// <summary>
        /// True while the rule holds a dynamic scene; when the user switches to another effect in
        /// edit mode, the What check uses it to clear the scene's destination and end time once and
        /// then resets it.
        /// </summary>
        bool IsDynamicSceneSchedule;
        /// <summary>
        /// Checked together with CheckFields before a dialog answer or a picked end time triggers a
        /// save; CreateSlotsSchedulerMessage sets it back to false once the calendar text is built.
        /// </summary>
        bool IsSaving;
        /// <summary>
        /// Network IDs whose slots are written with the whole-network code "z000"; the
        /// static-effect save resets it to empty, and CreateSlotsSchedulerMessage copies it and
        /// removes each ID after its first use.
        /// </summary>
        string ListSlotNwkGlobal = "";
        /// <summary>
        /// Passed in by the edit constructor; when true every generated light code is written in
        /// upper case, as A000 rather than a000.
        /// </summary>
        bool IsSlotDisabled;

        /// <summary>
        /// Sets up the page for a new rule: App.NewSlotScheduler starts empty, IsEditMode is false,
        /// and SetImgEditVisibility leaves only When editable so the sections are filled in the
        /// order When, Where, What.
        /// </summary>
        public ScheduleSettingsPage(string strPageName, bool IsRemoteConnection = false)
        {
            try
            {
                // InitializeComponent must run first because every following setup call touches
                // controls declared in the XAML.
                this.InitializeComponent();
                NavigationPage.SetHasNavigationBar(this, false);
                // Remembered as the send target so later sends can tell whether the user switched
                // network in the meantime.
                CurrentNetwork = App.CurrentConfiguration;
                IsRemote = IsRemoteConnection;
                // The section checks run by OnAppearing read this shared object, so it is created
                // before the page can appear.
                App.NewSlotScheduler = new SlotScheduler();
                IsEditMode = false;
                SetFooterGridRowHeight();
                SetNavBarProperty(strPageName);
                SetGridOpacity();
                SetLabelTextAndFontProperty();
                SetImgEditVisibility();
            }
            catch (Exception)
            {
                // Any setup step can throw; the subtitle is replaced by the error text only when
                // no network configuration is loaded, otherwise the failure stays silent.
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        /// <summary>
        /// Sets up the page to edit an existing slot. CurrentSlot and App.NewSlotScheduler each get
        /// their own copy of Schedule through FillSlotScheduler, so edits change only the working
        /// copy and the original values stay available to find and delete the stored entry.
        /// </summary>
        public ScheduleSettingsPage(string strPageName, SlotScheduler Schedule, bool IsRemoteConnection = false, bool _IsSlotDisabled = false)
        {
            try
            {
                this.InitializeComponent();
                NavigationPage.SetHasNavigationBar(this, false);
                CurrentNetwork = App.CurrentConfiguration;
                IsRemote = IsRemoteConnection;
                IsSlotDisabled = _IsSlotDisabled;
                App.NewSlotScheduler = new SlotScheduler();
                IsEditMode = true;
                if (Schedule != null)
                {
                    CurrentSlot = new SlotScheduler();
                    CurrentSlot = FillSlotScheduler(Schedule);
                    App.NewSlotScheduler = FillSlotScheduler(Schedule);
                    // The destination text after its first character is read as a number to choose
                    // the destination label: 1 to 99 is a group, above 100 is a lamp, and anything
                    // else, such as 0 or exactly 100, is the whole network. For example "012"
                    // gives 12, a group, and "112" gives 112, a lamp.
                    if (Convert.ToInt32(Schedule.Destination.Substring(1)) < 100 && Convert.ToInt32(Schedule.Destination.Substring(1)) > 0)
                    {
                        App.NewSlotScheduler.Destination = AppResources.txtDynamicSceneGroup;
                    }
                    else if (Convert.ToInt32(Schedule.Destination.Substring(1)) > 100)
                    {
                        App.NewSlotScheduler.Destination = AppResources.txtDynamicSceneLamp;
                    }
                    else
                    {
                        App.NewSlotScheduler.Destination = AppResources.txtWholeNetwork;
                    }
                }
                // Remembers whether the stored rule was a dynamic scene, so that the What check
                // can notice a switch to another effect and reset the scene's destination and end
                // time.
                if (Schedule.Effect == AppResources.txtDynamicScene)
                {
                    IsDynamicSceneSchedule = true;

                }
                else
                {
                    IsDynamicSceneSchedule = false;
                }
                SetFooterGridRowHeight();
                SetNavBarProperty(strPageName);
                SetGridOpacity();
                SetLabelTextAndFontProperty();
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
        /// Runs each time the page comes to the front, including on return from the When, Where and
        /// What pages, so the labels are rebuilt from App.NewSlotScheduler and the connection is
        /// started again every time.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Handlers are attached here and detached in OnDisappearing, so each return to the
                // page subscribes once instead of stacking duplicate handlers on the shared App
                // events.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnSave_EventClick += NavigationBar_btnSave_EventClick;
                // The MQTT service is resolved through DependencyService only on first use and
                // then kept on App for later calls.
                if (App.MqttService == null)
                {
                    App.MqttService = DependencyService.Get<InterfaceMQTT>();
                }
                App.MqttService.SomeEvent += MqttEvent;
                // Each appearance starts with no recorded network failures, so
                // IsLastConnectionError counts from this empty text.
                ListNetworkError = "";
                // A new list is created on every appearance, so slots built in an earlier save are
                // not carried over.
                SlotSchedulerList = new List<SlotScheduler>();
                // Order matters: the What check can clear the destination and end time of a former
                // dynamic scene and then redraw When itself, and for a dynamic scene it replaces
                // the destination list and sets TemporaryDynamicScene.
                CheckIfWhenSectionHasBeenFilled();
                CheckIfWhereSectionHasBeenFilled();
                CheckIfWhatSectionHasBeenFilled();
                // Save is enabled for the new-rule and update-rule titles; for any other title
                // only a change between the two destination lists enables it.
                if (NavigationBar.Title == AppResources.txtNewSchedulerRule)
                {
                    NavigationBar.IsSaveEnabled = true;
                }
                else if (NavigationBar.Title == AppResources.txtUpdateSchedulerRule)
                {
                    NavigationBar.IsSaveEnabled = true;
                }
                else if(CheckUpdate(SlotDestinationList, TemporaryDestinationList))
                {
                    NavigationBar.IsSaveEnabled = true;
                }
                // Starts the display connection in CONN_STATE_DEFAULT; the details grid becomes
                // visible when the connected event arrives.
                InitDraderex();
            }
            catch (Exception)
            {

            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                // Mirrors the subscriptions made in OnAppearing so a page that is no longer
                // visible does not act on shared App events.
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnSave_EventClick -= NavigationBar_btnSave_EventClick;
                App.MqttService.SomeEvent -= MqttEvent;
            }
            catch (Exception)
            {

            }
            base.OnDisappearing();
        }

        /// <summary>
        /// Single entry point for results from popups and from the MQTT connection, dispatched on
        /// e.Type; each handled case ends with return, so one event leads to one action.
        /// </summary>
        async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // While only connecting for display, any event ends the wait and the loading popup
                // is closed; during a save the popup stays until TryToMqttConnect reports the
                // outcome.
                if (ConnectionState == CONN_STATE_DEFAULT)
                {
                    await CloseLoadingPopup();
                }
                // A destination kind picked from the Where menu. For lamps and groups a
                // SlotSchedulerDestinationPage is pushed: if the current destination is already of
                // that kind, the existing DestinationList is handed over for editing, otherwise
                // the destination label switches and a fresh empty list is passed.
                if (e.Type == App.EnumEventType.EventMenuPopup)
                {
                    if (e.Data.ToString() != "")
                    {
                        if (e.Data.ToString() == AppResources.txtDynamicSceneLamp)
                        {
                            // In edit mode the existing list is reused whenever the destination is
                            // already lamps; for a new rule it is reused only if it also holds
                            // entries, so an empty leftover list takes the fresh-list path.
                            if (IsEditMode)
                            {
                                if (App.NewSlotScheduler.Destination == AppResources.txtDynamicSceneLamp)
                                {
                                    // se l'effetto nello slot corrente è dinamico e la destinazione è luminarie, passo allo schermo della destinazione il valore della destinazione
                                    await Navigation.PushAsync(new SlotSchedulerDestinationPage(App.NewSlotScheduler.DestinationList, true, true));
                                }
                                else
                                {
                                    // The label is switched before the page opens, so on return
                                    // the Where check already shows the lamp kind.
                                    App.NewSlotScheduler.Destination = AppResources.txtDynamicSceneLamp;
                                    SlotDestinationList = new List<SlotSchedulerDestination>();
                                    await Navigation.PushAsync(new SlotSchedulerDestinationPage(SlotDestinationList, true, false));
                                }
                            }
                            else
                            {
                                if (App.NewSlotScheduler.Destination == AppResources.txtDynamicSceneLamp && App.NewSlotScheduler.DestinationList.Count > 0)
                                {
                                    // se l'effetto nello slot corrente è dinamico e la destinazione è luminarie, passo allo schermo della destinazione il valore della destinazione
                                    await Navigation.PushAsync(new SlotSchedulerDestinationPage(App.NewSlotScheduler.DestinationList, true, true));
                                }
                                else
                                {
                                    App.NewSlotScheduler.Destination = AppResources.txtDynamicSceneLamp;
                                    SlotDestinationList = new List<SlotSchedulerDestination>();
                                    await Navigation.PushAsync(new SlotSchedulerDestinationPage(SlotDestinationList, true, false));
                                }
                            }
                            return;
                        }
                        else if (e.Data.ToString() == AppResources.txtDynamicSceneGroup)
                        {
                            // Groups follow the lamp logic, with one more edit-mode case: a rule
                            // that targeted the whole network switches to groups with a fresh
                            // empty list but passes true as the third argument, like the reuse
                            // case.
                            if (IsEditMode)
                            {
                                if (App.NewSlotScheduler.Destination == AppResources.txtDynamicSceneGroup)
                                {
                                    // se l'effetto nello slot corrente è dinamico e la destinazione è gruppi, passo allo schermo della destinazione il valore della destinazione
                                    await Navigation.PushAsync(new SlotSchedulerDestinationPage(App.NewSlotScheduler.DestinationList, false, true));
                                }
                                else if (App.NewSlotScheduler.Destination == AppResources.txtWholeNetwork)
                                {
                                    App.NewSlotScheduler.Destination = AppResources.txtDynamicSceneGroup;
                                    SlotDestinationList = new List<SlotSchedulerDestination>();
                                    await Navigation.PushAsync(new SlotSchedulerDestinationPage(SlotDestinationList, false, true));
                                }
                                else
                                {
                                    App.NewSlotScheduler.Destination = AppResources.txtDynamicSceneGroup;
                                    SlotDestinationList = new List<SlotSchedulerDestination>();
                                    await Navigation.PushAsync(new SlotSchedulerDestinationPage(SlotDestinationList, false, false));
                                }
                            }
                            else
                            {
                                // For a new rule an existing group list is reused only when it is
                                // not empty.
                                if (App.NewSlotScheduler.Destination == AppResources.txtDynamicSceneGroup && App.NewSlotScheduler.DestinationList.Count > 0)
                                {
                                    // se l'effetto nello slot corrente è dinamico e la destinazione è gruppi, passo allo schermo della destinazione il valore della destinazione
                                    await Navigation.PushAsync(new SlotSchedulerDestinationPage(App.NewSlotScheduler.DestinationList, false, true));
                                }
                                else
                                {
                                    App.NewSlotScheduler.Destination = AppResources.txtDynamicSceneGroup;
                                    SlotDestinationList = new List<SlotSchedulerDestination>();
                                    await Navigation.PushAsync(new SlotSchedulerDestinationPage(SlotDestinationList, false, false));
                                }
                            }
                            return;
                        }
                        else if (e.Data.ToString() == AppResources.txtDynamicSceneNwk)
                        {
                            // The whole-network choice opens no picker page: the destination
                            // becomes one entry named with the network label for the current
                            // network, Where is marked complete and What is unlocked at once.
                            App.NewSlotScheduler.Destination = AppResources.txtDynamicSceneNwk;

                            imgEditWhat.IsVisible = true;

                            imgWhere.IsVisible = true;
                            imgWhere.Source = "check.png";
                            lblWhere.IsVisible = true;
                            lblWhere.FontSize = 15f;
                            lblWhere.Text = e.Data.ToString();

                            // Earlier lamp or group entries are dropped so the rule never mixes
                            // whole-network and individual targets.
                            if (App.NewSlotScheduler.DestinationList.Count > 0)
                            {
                                App.NewSlotScheduler.DestinationList.Clear();
                            }
                            SlotSchedulerDestination NewGroup = new SlotSchedulerDestination();
                            NewGroup.GroupName = e.Data.ToString();
                            // The entry carries the current network ID, which is the only network
                            // CreateSlotsSchedulerMessage writes.
                            NewGroup.IdNetwork = App.CurrentConfiguration.IDNetwork;
                            App.NewSlotScheduler.DestinationList.Add(NewGroup);
                            return;
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventMqttConnected)
                {
                    // A connection result counts only while a connection task is tracked; a
                    // timeout sets the task to null, so a success arriving after that is ignored.
                    if (MqTTConnectionTask != null)
                    {
                        if (ConnectionState == CONN_STATE_DEFAULT) // Se non c'è una stange concettuale passa ad attendere i messaggi da parte dei driver...
                        {
                            // The details grid is revealed only after the display connection
                            // succeeds; AlertErrorBLE hides it again on failure.
                            GridDetails.IsVisible = true;
                        }
                        else // Se lo stato della macchina è: PRONTO AD INVIARE DATI, riprende l'invio dei dati
                        {
                            // A connection made during a save means calendar text is pending, so
                            // the next queued command is sent.
                            await TryToMqttSendCommand();
                        }
                        return;
                    }
                }
                else if (e.Type == App.EnumEventType.EventMqttResponse)
                {
                    // A response means the gateway answered, so this page's timer is stopped and
                    // the communication counter set back to 0.
                    if (App.Timersubscribers.Contains(ClassId))
                    {
                        App.StopTimerForSubscriber(ClassId);
                        TimeoutMqttCommunicationCounter = 0;
                    }
                    if (ConnectionState != CONN_STATE_DEFAULT) // Supera comunque la comunicazione al fine di evitare sospensioni inattese
                    {
                        await TryToMqttSendCommand();
                    }
                    return;
                }
                else if (e.Type == App.EnumEventType.EventMqttFailed)
                {
                    // When IsLastConnectionError says this is the first recorded failure, the flow
                    // stops with the error view and Retry button; otherwise the send is tried
                    // again.
                    if (IsLastConnectionError())
                    {
                        AlertErrorBLE();
                        return;
                    }
                    else
                    {
                        await TryToMqttSendCommand();
                        return;
                    }
                }
                else if (e.Type == App.EnumEventType.EventMqttCommunicationTimeout)
                {
                    // A communication timeout is handled exactly like a connection failure.
                    if (IsLastConnectionError())
                    {
                        AlertErrorBLE();
                        return;
                    }
                    else
                    {
                        await TryToMqttSendCommand();
                        return;
                    }
                }
                else if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    // The dialog has answered, so the guard is cleared and a later choice dialog
                    // can be opened.
                    AlertChoose = null;
                    if (e.Data != null && e.Data.ToString() != "")
                    {
                        // OK and Yes behave the same: while an end time is being applied they open
                        // the end-time picker, otherwise they leave the page.
                        if (e.Data.ToString() == AppResources.txtOK)
                        {
                            if (IsSettingEndTime)
                            {
                                IsSettingEndTime = false;
                                // The picker's result comes back later as an EventTimePickerPopup
                                // event.
                                TimePickerPopup TimePicker = new TimePickerPopup(AppResources.titleSetEndTime, "");
                                await Navigation.PushPopupAsync(TimePicker);
                            }
                            else
                            {
                                // Leaves the editor without touching App.NewSlotScheduler, unlike
                                // the Previous button, which sets it to null first.
                                await Navigation.PopAsync();
                            }
                        }
                        else if (e.Data.ToString() == AppResources.txtConfirm)
                        {
                            // Confirm is the accept text of the end-time request raised from
                            // CheckIfWhenSectionHasBeenFilled, so it opens the picker directly.
                            TimePickerPopup TimePicker = new TimePickerPopup(AppResources.titleSetEndTime, "");
                            await Navigation.PushPopupAsync(TimePicker);
                        }
                        else if (e.Data.ToString() == AppResources.txtYes)
                        {
                            if (IsSettingEndTime)
                            {
                                IsSettingEndTime = false;
                                TimePickerPopup TimePicker = new TimePickerPopup(AppResources.titleSetEndTime, "");
                                await Navigation.PushPopupAsync(TimePicker);
                            }
                            else
                            {
                                await Navigation.PopAsync();
                            }
                        }
                        else if (e.Data.ToString() == AppResources.txtNo)
                        {
                            // No drops the end time; if a save was under way and the fields are
                            // still valid, the rule is saved as it is, and a dynamic scene without
                            // an end time then runs to 23:59 in SaveSlotsScheduler.
                            IsSettingEndTime = false;
                            if (IsSaving && CheckFields())
                            {
                                await SaveSlotsScheduler();
                            }
                        }

                    }
                    return;
                }
                else if (e.Type == App.EnumEventType.EventTimePickerPopup)
                {
                    // A time chosen in the end-time picker; it is accepted only if it is later
                    // than the start on the same day.
                    if (e.Data.ToString() != "")
                    {
                        if(e.Data != null)
                        {
                            // Set before checking, so an OK or Yes on the interval-error alert
                            // leads back to the picker.
                            IsSettingEndTime = true;
                            // A start longer than HH:mm is cut from index 13 so that
                            // TimeSpan.TryParse reads only the time, and the trimmed value is
                            // written back to App.NewSlotScheduler.
                            if (App.NewSlotScheduler.TimeStart.Length > 5)
                            {
                                App.NewSlotScheduler.TimeStart = App.NewSlotScheduler.TimeStart.Substring(13);
                            }
                            TimeSpan drawerSelectedTimeSpan;
                            TimeSpan isActiveTimeSpan;
                            // Both values must parse; if either fails nothing changes and no alert
                            // appears.
                            if (TimeSpan.TryParse(e.Data.ToString(), out drawerSelectedTimeSpan) && TimeSpan.TryParse(App.NewSlotScheduler.TimeStart, out isActiveTimeSpan))
                            {
                                // Example: start 18:00 and picked 19:05 stores "19:05" and redraws
                                // When; picked 17:30 or exactly 18:00 shows the interval error and
                                // leaves TimeEnd unchanged.
                                if (isActiveTimeSpan < drawerSelectedTimeSpan)
                                {
                                    // AddZero pads each part to two digits, so 9 hours and 5
                                    // minutes become "09:05".
                                    App.NewSlotScheduler.TimeEnd = AddZero(drawerSelectedTimeSpan.Hours) + ":" + AddZero(drawerSelectedTimeSpan.Minutes);
                                    SetTimeEndText();
                                    // When the picker was opened as part of a save, the save
                                    // continues as soon as a valid end time is set.
                                    if (IsSaving && CheckFields())
                                    {
                                        await SaveSlotsScheduler();
                                    }
                                    IsSettingEndTime = false;
                                }
                                else
                                {
                                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtIntervalTimeError, true);
                                }
                            }
                        }
                    }
                    return;
                }
            }
            catch (Exception)
            {

            }
        }
        
        /// <summary>
        /// Previous discards the rule being edited by setting the shared App.NewSlotScheduler to
        /// null before leaving.
        /// </summary>
        async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                App.NewSlotScheduler = null;
                await Navigation.PopAsync();
            }
            catch (Exception)
            {

            }
        }

        async void NavigationBar_btnSave_EventClick(object sender, EventArgs e)
        {
            try
            {
                // The save runs only when CheckFields passes; CheckFields itself shows an alert
                // for each missing part.
                if (CheckFields())
                {
                    await SaveSlotsScheduler();
                }
            }
            catch (Exception)
            {

            }
        }
        void MqttEvent(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Retry plays a short scale animation as tap feedback and then restarts the display
        /// connection from CONN_STATE_DEFAULT through InitDraderex.
        /// </summary>
        async void btnRetry_Clicked(object sender, EventArgs e)
        {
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
        /// Expands App.NewSlotScheduler into SlotSchedulerList, one entry per selected weekday and
        /// destination, or per destination for a specific date. It then removes the stored slot
        /// when updating and hands over to CreateSlotsSchedulerMessage. Dynamic scenes get a
        /// closing OffSlot after each entry, while dimmer, static scene and on/off rules become
        /// one-minute slots. Any exception closes the loading popup and shows the sending error.
        /// </summary>
        public async Task SaveSlotsScheduler()
        {
            try
            {
                Boolean IsTimeEndPresent = false;
                // The loading popup stays open for the whole save; TryToMqttConnect closes it once
                // the outcome is known.
                if (IsRemote)
                {
                    await OpenLoadingPopup(AppResources.txtConnectingRemoteBll);
                }
                else
                {
                    await OpenLoadingPopup(AppResources.txtConnectingBll);
                }
                // Dynamic-scene rule: each selected day gets a slot from start to end and an
                // OffSlot just after it.
                if (App.NewSlotScheduler.Effect == AppResources.txtDynamicScene)
                {
                    SlotScheduler NewSlot = null;
                    SlotScheduler OffSlot = null;
                    // Cleared so entries from an earlier save attempt on this page are not written
                    // again.
                    SlotSchedulerList.Clear();
                    // Collects the days that receive an OffSlot moved to the following day, so
                    // they can be added to WeekDayList later.
                    List<string> temporaryWeekDays = new List<string>();
                    if (App.NewSlotScheduler.WeekDayList.Count > 0)
                    {
                        // Every weekday is combined with every destination, so two days and one
                        // destination give two scene slots and two OffSlots.
                        foreach (string WeekDay in App.NewSlotScheduler.WeekDayList)
                        {
                            foreach (SlotSchedulerDestination Group in App.NewSlotScheduler.DestinationList)
                            {
                                #region CREO OGGETTO SLOT
                                
                                NewSlot = new SlotScheduler();
                                // Day codes run from Sunday 0 to Saturday 6, as returned by
                                // GetDayCodeByDay.
                                NewSlot.DayCode = GetDayCodeByDay(WeekDay).ToString();
                                NewSlot.TimeStart = App.NewSlotScheduler.TimeStart;
                                // Without an end time the scene runs to 23:59, which sends its
                                // OffSlot to the next day.
                                if (App.NewSlotScheduler.TimeEnd != "")
                                {
                                    NewSlot.TimeEnd = App.NewSlotScheduler.TimeEnd;
                                }
                                else
                                {
                                    NewSlot.TimeEnd = "23:59";
                                }
                                NewSlot.IsTimeEndVisible = true;
                                // Light code of the scene slot; the upper-case form marks a
                                // disabled slot.
                                if (IsSlotDisabled)
                                {
                                    NewSlot.LightValue = "A000";
                                }
                                else
                                {
                                    NewSlot.LightValue = "a000";
                                }
                                // The destination code depends on what the scene targets. For
                                // lamps, a lamp whose name matches and whose first driver has the
                                // scene's master address is used: its address is read as
                                // hexadecimal and 100 is added, so "0C" gives 12 + 100 = "112".
                                // For groups the group ID is written on three digits, so 7 gives
                                // "007". For the network the code is "000", but only with master
                                // address "FFFF". In all other cases the destination keeps its
                                // default.
                                switch (TemporaryDynamicScene.BllSceneDestionation)
                                {
                                    case 1: //LUMINARIES
                                        if (TemporaryDynamicScene.BllMasterAddress != "")
                                        {
                                            foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                                            {
                                                if (Lamp.LampName == Group.GroupName && Lamp.ListLampDrivers[0].BllAddress == TemporaryDynamicScene.BllMasterAddress)
                                                {
                                                    int LampAddress = Convert.ToInt32(GetLampBllAddress(Group), 16);
                                                    LampAddress = LampAddress + 100;
                                                    NewSlot.Destination = LampAddress.ToString();
                                                }
                                            }
                                        }
                                        break;
                                    case 2: //GROUPS
                                        if (TemporaryDynamicScene.BllMasterAddress != "")
                                        {
                                            NewSlot.Destination = (App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).GetGroupIdDec(Group.GroupName)).ToString("D3");
                                        }
                                        break;
                                    case 3: //NETWORK
                                        if (TemporaryDynamicScene.BllMasterAddress == "FFFF")
                                        {
                                            NewSlot.Destination = "000";
                                        }
                                        break;
                                }


                                // The slot keeps the destination's network, and
                                // CreateSlotsSchedulerMessage writes only slots of the current
                                // network.
                                NewSlot.IdNetwork = Group.IdNetwork;
                                SlotSchedulerList.Add(NewSlot);

                                // 23:58 takes this path too: the same-day rule would give 23:59 to
                                // 24:00, and TimeSpan.Hours reports 24:00 as 0.
                                if (NewSlot.TimeEnd == "23:59" || NewSlot.TimeEnd == "23:58") //LO SLOT TERMINA ALLE 23:59, PERTANTO NE CREO UNO NUOVO CHE FARÁ POSSIBILMENTE SPENGERE LE LUCI ALLE 00:01
                                {
                                    IsTimeEndPresent = true;
                                    OffSlot = new SlotScheduler();
                                    // Saturday is code 6 and 6 + 1 would give 7, which no day has,
                                    // so the next day is written as 0.
                                    if(WeekDay == AppResources.txtSaturday)
                                    {
                                        OffSlot.DayCode = "0"; //SNELLIMENTO QUERY PER TERMINAZIONE LUCI ALLE 23:59 -> DIVISO IN MEZZI GIORNI, PERTANTO NEL CASO SIA UNO DI QUELLI CON 23:59, PASSIAMO AL SUCCESSIVO CALENDARIO (0 = DOMENICA) CHE DOVRÁ TERMINARE LE LUCI ALLE 00:00
                                    }
                                    else
                                    {
                                        OffSlot.DayCode = (GetDayCodeByDay(WeekDay) + 1).ToString();
                                    }
                                    // The next-day closing slot lasts one minute from midnight.
                                    OffSlot.TimeStart = "00:00";
                                    OffSlot.TimeEnd = "00:01";
                                    OffSlot.IsTimeEndVisible = true;
                                    if (IsSlotDisabled)
                                    {
                                        OffSlot.LightValue = "A002";
                                    }
                                    else
                                    {
                                        OffSlot.LightValue = "a002";
                                    }
                                    // The OffSlot targets the same destination as the scene slot
                                    // it closes.
                                    OffSlot.Destination = NewSlot.Destination;
                                    OffSlot.IdNetwork = Group.IdNetwork;
                                    SlotSchedulerList.Add(OffSlot);
                                }
                                else //LO SLOT NON TERMINA ENTRO LE 23:59, PERTANTO PREVEDO UN SPEGNIMENTO LUCI SULLO STESSO CALENDARIO ORE DOPO
                                {
                                    // Otherwise the OffSlot stays on the same day, starting one
                                    // minute after the end and lasting one minute: end 21:30 gives
                                    // 21:31 to 21:32.
                                    OffSlot = new SlotScheduler();
                                    OffSlot.DayCode = GetDayCodeByDay(WeekDay).ToString();
                                    TimeSpan isActiveTimeSpan;
                                    if (TimeSpan.TryParse(NewSlot.TimeEnd, out isActiveTimeSpan))
                                    {
                                        OffSlot.TimeStart = AddZero(isActiveTimeSpan.Add(new TimeSpan(0, 1, 0)).Hours) + ":" + AddZero(isActiveTimeSpan.Add(new TimeSpan(0, 1, 0)).Minutes);
                                        OffSlot.TimeEnd = AddZero(isActiveTimeSpan.Add(new TimeSpan(0, 2, 0)).Hours) + ":" + AddZero(isActiveTimeSpan.Add(new TimeSpan(0, 2, 0)).Minutes);
                                    }
                                    else
                                    {
                                        // An end time that does not parse leaves the OffSlot times
                                        // empty.
                                        OffSlot.TimeStart = "";
                                        OffSlot.TimeEnd = "";
                                    }
                                    OffSlot.IsTimeEndVisible = true;
                                    if (IsSlotDisabled)
                                    {
                                        OffSlot.LightValue = "A002";
                                    }
                                    else
                                    {
                                        OffSlot.LightValue = "a002";
                                    }
                                    OffSlot.Destination = NewSlot.Destination;
                                    OffSlot.IdNetwork = Group.IdNetwork;
                                    SlotSchedulerList.Add(OffSlot);
                                    IsTimeEndPresent = false;
                                }
                                // Records the next day's name for the OffSlot just built; for
                                // Saturday that is Sunday, code 0.
                                if (IsTimeEndPresent)
                                {
                                    if(NewSlot.DayCode == "6") //NELLO SNELLIMENTO QUERY PER TERMINAZIONE LUCI ALLE 23:59 -> DIVISO IN MEZZI GIORNI, PERTANTO NEL CASO SIA UNO DI QUELLI CON 23:59, PASSIAMO AL SUCCESSIVO CALENDARIO (0 = DOMENICA) CHE DOVRÁ TERMINARE LE LUCI ALLE 00:00
                                    {
                                        temporaryWeekDays.Add(GetDayByDayCode("0").ToString());
                                    }
                                    else
                                    {
                                        temporaryWeekDays.Add(GetDayByDayCode(OffSlot.DayCode).ToString());
                                    }
                                    
                                    IsTimeEndPresent = false;
                                }
                                #endregion
                    
                            }
                        }
                        // These days are appended to WeekDayList itself.
                        // CreateSlotsSchedulerMessage walks WeekDayList and matches day codes, so
                        // it also writes the OffSlots that fell on the next day. Example: Monday
                        // with end 23:59 adds Tuesday, so the Tuesday 00:00 to 00:01 slot is
                        // stored. Days already in the list are not added twice.
                        foreach(string addWeekDay in temporaryWeekDays)
                        {
                            if (!App.NewSlotScheduler.WeekDayList.Contains(addWeekDay))
                            {
                                App.NewSlotScheduler.WeekDayList.Add(addWeekDay);
                            }
                        }
                    }
                    else
                    {
                        // Specific-date dynamic scene: slots are built the same way but carry no
                        // day code; the date is taken from the slot or from the rule when the text
                        // is written.
                        foreach (SlotSchedulerDestination Group in App.NewSlotScheduler.DestinationList)
                        {
                            #region CREO OGGETTO SLOT
                            NewSlot = new SlotScheduler();
                            NewSlot.TimeStart = App.NewSlotScheduler.TimeStart;
                            if (App.NewSlotScheduler.TimeEnd != "")
                            {
                                NewSlot.TimeEnd = App.NewSlotScheduler.TimeEnd;
                            }
                            else
                            {
                                NewSlot.TimeEnd = "23:59";
                            }
                            NewSlot.IsTimeEndVisible = true;
                            if (IsSlotDisabled)
                            {
                                NewSlot.LightValue = "A000";
                            }
                            else
                            {
                                NewSlot.LightValue = "a000";
                            }
                            switch (TemporaryDynamicScene.BllSceneDestionation)
                            {
                                case 1: //LUMINARIES
                                    if (TemporaryDynamicScene.BllMasterAddress != "")
                                    {
                                        foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                                        {
                                            if (Lamp.LampName == Group.GroupName && Lamp.ListLampDrivers[0].BllAddress == TemporaryDynamicScene.BllMasterAddress)
                                            {
                                                int LampAddress = Convert.ToInt32(GetLampBllAddress(Group), 16);
                                                LampAddress = LampAddress + 100;
                                                NewSlot.Destination = LampAddress.ToString();
                                            }
                                        }
                                    }
                                    break;
                                case 2: //GROUPS
                                    if (TemporaryDynamicScene.BllMasterAddress != "")
                                    {
                                        NewSlot.Destination = (App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).GetGroupIdDec(Group.GroupName)).ToString("D3");
                                    }
                                    break;
                                case 3: //NETWORK
                                    if (TemporaryDynamicScene.BllMasterAddress == "FFFF")
                                    {
                                        NewSlot.Destination = "000";
                                    }
                                    break;
                            }


                            NewSlot.IdNetwork = Group.IdNetwork;
                            SlotSchedulerList.Add(NewSlot);

                            if (NewSlot.TimeEnd == "23:59" || NewSlot.TimeEnd == "23:58") //LO SLOT TERMINA ALLE 23:59, PERTANTO NE CREO UNO NUOVO CHE FARÁ POSSIBILMENTE SPENGERE LE LUCI ALLE 00:01
                            {
                                IsTimeEndPresent = true;
                                OffSlot = new SlotScheduler();
                                // The next-day OffSlot carries its own date, one day after the
                                // rule's date, so CreateSlotsSchedulerMessage files it under the
                                // following holiday entry; 31 December rolls over to 1 January of
                                // the next year.
                                OffSlot.SpecificDate = App.NewSlotScheduler.SpecificDate.AddDays(1);
                                OffSlot.TimeStart = "00:00";
                                OffSlot.TimeEnd = "00:01";
                                OffSlot.IsTimeEndVisible = true;
                                if (IsSlotDisabled)
                                {
                                    OffSlot.LightValue = "A002";
                                }
                                else
                                {
                                    OffSlot.LightValue = "a002";
                                }
                                OffSlot.Destination = NewSlot.Destination;
                                OffSlot.IdNetwork = Group.IdNetwork;
                                SlotSchedulerList.Add(OffSlot);
                            }
                            else //LO SLOT NON TERMINA ENTRO LE 23:59, PERTANTO PREVEDO UN SPEGNIMENTO LUCI SULLO STESSO CALENDARIO ORE DOPO
                            {
                                // This same-day OffSlot leaves SpecificDate unset, and
                                // CreateSlotsSchedulerMessage then falls back to the rule's date.
                                OffSlot = new SlotScheduler();
                                TimeSpan isActiveTimeSpan;
                                if (TimeSpan.TryParse(NewSlot.TimeEnd, out isActiveTimeSpan))
                                {
                                    OffSlot.TimeStart = AddZero(isActiveTimeSpan.Add(new TimeSpan(0, 1, 0)).Hours) + ":" + AddZero(isActiveTimeSpan.Add(new TimeSpan(0, 1, 0)).Minutes);
                                    OffSlot.TimeEnd = AddZero(isActiveTimeSpan.Add(new TimeSpan(0, 2, 0)).Hours) + ":" + AddZero(isActiveTimeSpan.Add(new TimeSpan(0, 2, 0)).Minutes);
                                }
                                else
                                {
                                    OffSlot.TimeStart = "";
                                    OffSlot.TimeEnd = "";
                                }
                                OffSlot.IsTimeEndVisible = true;
                                if (IsSlotDisabled)
                                {
                                    OffSlot.LightValue = "A002";
                                }
                                else
                                {
                                    OffSlot.LightValue = "a002";
                                }
                                OffSlot.Destination = NewSlot.Destination;
                                OffSlot.IdNetwork = Group.IdNetwork;
                                SlotSchedulerList.Add(OffSlot);
                                IsTimeEndPresent = false;
                            }
                            #endregion

                        }
                        foreach (string addWeekDay in temporaryWeekDays)
                        {
                            if (!App.NewSlotScheduler.WeekDayList.Contains(addWeekDay))
                            {
                                App.NewSlotScheduler.WeekDayList.Add(addWeekDay);
                            }
                        }
                    }
                    // When updating, the stored entry is deleted from the calendar text first, so
                    // the rule is replaced rather than duplicated.
                    if (NavigationBar.Title == AppResources.txtUpdateSchedulerRule && IsEditMode)
                    {
                        RemoveSlotSelectedFromSchedulerEditMode(); // if we are editing an existing slot, delete it from the scheduler
                    }
                    // Both calls merge SlotSchedulerList into the current network's calendar text
                    // and start the send.
                    if (IsEditMode)
                    {
                        CreateSlotsSchedulerMessage(true);
                    }
                    else
                    {
                        CreateSlotsSchedulerMessage();
                    }
                    // Save is turned off after one submission; OnAppearing enables it again for
                    // the new and update titles.
                    NavigationBar.IsSaveEnabled = false;
                }
                else if (App.NewSlotScheduler.Effect == AppResources.txtTitleDimmer
                   || App.NewSlotScheduler.Effect == AppResources.txtStaticScene1
                   || App.NewSlotScheduler.Effect == AppResources.txtOnOff)
                {
                    // Dimmer, static scene and on/off rules; ListSlotNwkGlobal is reset so this
                    // save starts with no network marked for whole-network addressing.
                    ListSlotNwkGlobal = "";
                    App.NewSlotScheduler.EnableExternalCommands = false;
                    // Cleared so only the slots built now are written.
                    SlotSchedulerList.Clear();
                    SlotScheduler NewSlot;
                    if (App.NewSlotScheduler.WeekDayList.Count > 0)
                    {
                        foreach (string WeekDay in App.NewSlotScheduler.WeekDayList)
                        {
                            foreach (SlotSchedulerDestination Group in App.NewSlotScheduler.DestinationList)
                            {
                                #region CREO OGGETTO SLOT
                                
                                NewSlot = new SlotScheduler();
                                NewSlot.DayCode = GetDayCodeByDay(WeekDay).ToString();
                                NewSlot.TimeStart = App.NewSlotScheduler.TimeStart;
                                TimeSpan isActiveTimeSpan;
                                // These effects act at one moment, so each slot ends one minute
                                // after its start: 07:00 gives 07:01, and 23:59 gives 00:00
                                // because TimeSpan.Hours wraps at a full day. A start that does
                                // not parse gets 23:59, and in both cases the end time stays
                                // hidden.
                                if (TimeSpan.TryParse(App.NewSlotScheduler.TimeStart, out isActiveTimeSpan))
                                {
                                    isActiveTimeSpan = isActiveTimeSpan.Add(new TimeSpan(0, 1, 0));
                                    NewSlot.IsTimeEndVisible = false;
                                    NewSlot.EffectTitleRow = 0;
                                    NewSlot.EffectValueRow = 1;
                                    NewSlot.TimeEnd = PutZeroInFrontOfNumber(isActiveTimeSpan.Hours.ToString()) + ":" + PutZeroInFrontOfNumber(isActiveTimeSpan.Minutes.ToString());
                                }
                                else
                                {
                                    NewSlot.IsTimeEndVisible = false;
                                    NewSlot.EffectTitleRow = 0;
                                    NewSlot.EffectValueRow = 1;
                                    NewSlot.TimeEnd = "23:59";
                                }
                                // Light code is a letter for the effect followed by its value.
                                // Dimmer MIN becomes d000 and other dimmer values are appended as
                                // given, so "050" gives d050. A static scene appends EffectValue
                                // after s, and on/off gives o001 for 1 and o000 for 0.
                                if (App.NewSlotScheduler.Effect == AppResources.txtTitleDimmer)
                                {
                                    if(App.NewSlotScheduler.EffectValue == "MIN")
                                    {
                                        NewSlot.LightValue = "d000";
                                    }
                                    else
                                    {
                                        NewSlot.LightValue ="d" + App.NewSlotScheduler.EffectValue;
                                    }
                                }
                                else if (App.NewSlotScheduler.Effect == AppResources.txtStaticScene1)
                                {
                                    NewSlot.LightValue = "s" + App.NewSlotScheduler.EffectValue;
                                }
                                else if (App.NewSlotScheduler.Effect == AppResources.txtOnOff)
                                {
                                    if (App.NewSlotScheduler.EffectValue == "0")
                                    {
                                        NewSlot.LightValue = "o000";
                                    }
                                    else if (App.NewSlotScheduler.EffectValue == "1")
                                    {
                                        NewSlot.LightValue = "o001";
                                    }
                                }
                                // A disabled slot gets the same code in upper case, for example
                                // D050 instead of d050.
                                if (IsSlotDisabled)
                                {
                                    NewSlot.LightValue = NewSlot.LightValue.ToUpper();
                                }

                                // Destination code: "000" for the whole-network entry. Otherwise a
                                // network listed in ListSlotNwkGlobal gets an empty code here and
                                // "z000" later. Single devices and lamp destinations use the
                                // lamp's hexadecimal address plus 100. Anything else uses the
                                // group ID on three digits, looked up in the slot's own network.
                                if (Group.GroupName != AppResources.txtDynamicSceneNwk)
                                {
                                    if (ListSlotNwkGlobal.Contains(Group.IdNetwork))
                                    {
                                        NewSlot.Destination = "";
                                    }
                                    else
                                    {
                                        if (App.NewSlotScheduler.strDestination == AppResources.txtSingleDevice || App.NewSlotScheduler.Destination == AppResources.txtDynamicSceneLamp || App.NewSlotScheduler.strDestination == AppResources.txtSingleDevices)
                                        {
                                            int LampAddress = Convert.ToInt32(GetLampBllAddress(Group), 16);
                                            LampAddress = LampAddress + 100;
                                            NewSlot.Destination = LampAddress.ToString();
                                        }
                                        else
                                        {
                                            NewSlot.Destination = (App.Networks.GetNetworkInfo(Group.IdNetwork).GetGroupIdDec(Group.GroupName)).ToString("D3");
                                        }
                                    }
                                }
                                else
                                {
                                    NewSlot.Destination = "000";
                                }

                                // The slot keeps the destination's network, so slots for other
                                // networks can be skipped when the text is written.
                                NewSlot.IdNetwork = Group.IdNetwork;
                                SlotSchedulerList.Add(NewSlot);

                                #endregion

                            }
                        }
                    }
                    else
                    {
                        // Specific-date static rule: one slot per destination, with no day code.
                        foreach (SlotSchedulerDestination Group in App.NewSlotScheduler.DestinationList)
                        {
                            #region CREO OGGETTO SLOT
                            NewSlot = new SlotScheduler();
                            string TempTimeStart = "";
                            NewSlot.TimeStart = App.NewSlotScheduler.TimeStart;
                            // A start longer than HH:mm is cut from index 13 before parsing. The
                            // slot still keeps the full start text, and
                            // CreateSlotsSchedulerMessage trims it the same way.
                            if (App.NewSlotScheduler.TimeStart.Length > 5)
                            {
                                TempTimeStart = App.NewSlotScheduler.TimeStart.Substring(13);
                            }
                            else
                            {
                                TempTimeStart = App.NewSlotScheduler.TimeStart;
                            }

                            TimeSpan isActiveTimeSpan;
                            if (TimeSpan.TryParse(TempTimeStart, out isActiveTimeSpan))
                            {
                                isActiveTimeSpan = isActiveTimeSpan.Add(new TimeSpan(0, 1, 0));
                                NewSlot.IsTimeEndVisible = false;
                                NewSlot.EffectTitleRow = 0;
                                NewSlot.EffectValueRow = 1;
                                NewSlot.TimeEnd = PutZeroInFrontOfNumber(isActiveTimeSpan.Hours.ToString()) + ":" + PutZeroInFrontOfNumber(isActiveTimeSpan.Minutes.ToString());
                            }
                            else
                            {
                                NewSlot.IsTimeEndVisible = false;
                                NewSlot.EffectTitleRow = 0;
                                NewSlot.EffectValueRow = 1;
                                NewSlot.TimeEnd = "23:59";
                            }
                            if (App.NewSlotScheduler.Effect == AppResources.txtTitleDimmer)
                            {
                                if (App.NewSlotScheduler.EffectValue == "MIN")
                                {
                                    NewSlot.LightValue = "d000";
                                }
                                else
                                {
                                    NewSlot.LightValue = "d" + App.NewSlotScheduler.EffectValue;
                                }
                            }
                            else if (App.NewSlotScheduler.Effect == AppResources.txtStaticScene1)
                            {
                                NewSlot.LightValue = "s" + App.NewSlotScheduler.EffectValue;
                            }
                            else if (App.NewSlotScheduler.Effect == AppResources.txtOnOff)
                            {
                                if (App.NewSlotScheduler.EffectValue == "0")
                                {
                                    NewSlot.LightValue = "o000";
                                }
                                else if (App.NewSlotScheduler.EffectValue == "1")
                                {
                                    NewSlot.LightValue = "o001";
                                }
                            }
                            if (IsSlotDisabled)
                            {
                                NewSlot.LightValue = NewSlot.LightValue.ToUpper();
                            }

                            if (Group.GroupName != AppResources.txtDynamicSceneNwk)
                            {
                                if (ListSlotNwkGlobal.Contains(Group.IdNetwork))
                                {
                                    NewSlot.Destination = "";
                                }
                                else
                                {
                                    if (App.NewSlotScheduler.strDestination == AppResources.txtSingleDevice || App.NewSlotScheduler.Destination == AppResources.txtDynamicSceneLamp || App.NewSlotScheduler.strDestination == AppResources.txtSingleDevices)
                                    {
                                        int LampAddress = Convert.ToInt32(GetLampBllAddress(Group), 16);
                                        LampAddress = LampAddress + 100;
                                        NewSlot.Destination = LampAddress.ToString();
                                    }
                                    else
                                    {
                                        NewSlot.Destination = (App.Networks.GetNetworkInfo(Group.IdNetwork).GetGroupIdDec(Group.GroupName)).ToString("D3");
                                    }
                                }
                            }
                            else
                            {
                                NewSlot.Destination = "000";
                            }

                            NewSlot.IdNetwork = Group.IdNetwork;
                            SlotSchedulerList.Add(NewSlot);

                            #endregion

                        }
                    }
                    // As in the scene branch, an update first deletes the stored entry and then
                    // writes the new slots.
                    if (NavigationBar.Title == AppResources.txtUpdateSchedulerRule && IsEditMode)
                    {
                        RemoveSlotSelectedFromSchedulerEditMode(); // if we are editing an existing slot, delete it from the scheduler
                    }
                    if (IsEditMode)
                    {
                        CreateSlotsSchedulerMessage(true);
                    }
                    else
                    {
                        CreateSlotsSchedulerMessage();
                    }
                    NavigationBar.IsSaveEnabled = false;
                }
            }
            catch (Exception)
            {
                // Closes the popup opened at the start of the save and tells the user the data was
                // not sent.
                await CloseLoadingPopup();
                OpenAlertPopup(AppResources.txtAttention, AppResources.txtMqttSendingError, false);
            }
        }

        /// <summary>
        /// Deletes the slot held in App.NewSlotScheduler from the weekday calendar by rebuilding
        /// its text fragment and replacing it with nothing, then writes the result back to
        /// ConfigurationString. That text is a '|'-separated list of day segments, each starting
        /// with "!#calendar:" and a day code, as written by CreateSlotsSchedulerMessage.
        /// </summary>
        public void RemoveSlotSelectedFromScheduler()
        {
            try
            {
                // slot selezionato = App.NewSlotScheduler
                // slot calendario interessato = Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString == [IdNetwork] = slot.IdNetwork (da controllare per network singolo o network scena)
                string[] _StringSplitter00 = null;
                string result = "";
                string result2 = "";

                _StringSplitter00 = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split('|');

                if (App.NewSlotScheduler != null)
                {

                    if (App.NewSlotScheduler.Effect == AppResources.txtDynamicScene)
                    {
                        // Only the first segment containing the slot's DayCode is changed, because
                        // the loop breaks after handling it.
                        for (int index = 0; index < _StringSplitter00.Length; index++)
                        {
                            if (_StringSplitter00[index].Contains(App.NewSlotScheduler.DayCode))
                            {
                                //query per rimozione luci
                                result = "";
                                // The fragment follows the layout CreateSlotsSchedulerMessage
                                // writes: "#d", start, "a", end, destination, light code; start
                                // 07:00 and end 07:01 begin it as "#d07:00a07:01".
                                result = result + "#d" + App.NewSlotScheduler.TimeStart + "a" + App.NewSlotScheduler.TimeEnd;
                                if (App.NewSlotScheduler.strDestination == AppResources.txtDynamicSceneLamp)
                                {
                                    result = result + App.NewSlotScheduler.Destination;
                                }
                                else if (App.NewSlotScheduler.strDestination.Contains(AppResources.txtGroup))
                                {
                                    result = result + App.NewSlotScheduler.Destination;
                                }
                                // se la destinazione è tutta la rete, e il destination è 000, allora devo puntare all'appendice z000
                                else if (App.NewSlotScheduler.strDestination == AppResources.txtDynamicSceneNwk && Convert.ToInt32(App.NewSlotScheduler.Destination.Substring(1, 3)) == 0)
                                {
                                    result = result + "z000";
                                }
                                result = result + App.NewSlotScheduler.LightValue;
                                _StringSplitter00[index] = _StringSplitter00[index].Replace(result, "");
                                // For an a000 scene slot, result2 becomes the matching closing
                                // fragment ending in a002 so it can be removed next; with an end
                                // of 23:59 it starts with "#d00:00a00:01", the next-day closing
                                // time used by SaveSlotsScheduler.
                                if (App.NewSlotScheduler.LightValue == "a000")
                                {
                                    //query per rimozione luci CHIUSURA
                                    result2 = "";
                                    if (App.NewSlotScheduler.TimeEnd == "23:59")
                                    {
                                        result2 = result2 + "#d00:00a00:01";
                                    }
                                    else if (App.NewSlotScheduler.TimeEnd == "23:58")
                                    {
                                        //do nothing, non vi è possibilità di offbait, prosegue ed esce dal ciclo
                                    }
                                    else
                                    {
                                        TimeSpan isActiveTimeSpan;
                                        TimeSpan.TryParse(App.NewSlotScheduler.TimeEnd, out isActiveTimeSpan);
                                    }
                                    if (App.NewSlotScheduler.strDestination == AppResources.txtDynamicSceneLamp)
                                    {
                                        result2 = result2 + App.NewSlotScheduler.Destination;
                                    }
                                    else if (App.NewSlotScheduler.strDestination.Contains(AppResources.txtGroup))
                                    {
                                        result2 = result2 + App.NewSlotScheduler.Destination;
                                    }
                                    // se la destinazione è tutta la rete, e il destination è 000, allora devo puntare all'appendice z000
                                    else if (App.NewSlotScheduler.strDestination == AppResources.txtDynamicSceneNwk && Convert.ToInt32(App.NewSlotScheduler.Destination.Substring(1, 3)) == 0)
                                    {
                                        result2 = result2 + "z000";
                                    }
                                    result2 = result2 + "a002";
                                }
                                break; //l'if sopra determina l'uscita dal ciclo
                            }
                        }
                        /////////RIMOZIONE SPEGNIMENTO LUCI ALLE 23:59//////////
                        if (App.NewSlotScheduler.TimeEnd == "23:59")
                        {
                            // Character 11 of DayCode is the day digit, right after the
                            // 11-character "!#calendar:" prefix; for Saturday, 6, the closing
                            // fragment is searched in the Sunday segment "!#calendar:0#".
                            if (App.NewSlotScheduler.DayCode.Substring(11, 1) == "6")
                            {
                                for (int index = 0; index < _StringSplitter00.Length; index++)
                                {
                                    if (_StringSplitter00[index].Contains("!#calendar:0#") && _StringSplitter00[index].Contains("a002") && _StringSplitter00[index].Contains(result2))
                                    {
                                        _StringSplitter00[index] = _StringSplitter00[index].Replace(result2, "");
                                    }
                                }
                            }
                            else
                            {
                                for (int index = 0; index < _StringSplitter00.Length; index++)
                                {
                                    // For any other day the closing fragment is searched in the
                                    // segment of the next day, so day 3 looks in "!#calendar:4#".
                                    if (_StringSplitter00[index].Contains("!#calendar:" + (Convert.ToInt32(App.NewSlotScheduler.DayCode.Substring(11, 1)) + 1).ToString() + "#") && _StringSplitter00[index].Contains("a002") && _StringSplitter00[index].Contains(result2))
                                    {
                                        _StringSplitter00[index] = _StringSplitter00[index].Replace(result2, "");
                                    }
                                }
                            }
                        }
                        else if (App.NewSlotScheduler.TimeEnd == "23:58")
                        {
                            //do nothing, non vi è possibilità di offbait, prosegue ed esce dal ciclo
                        }
                        else
                        {
                            for (int index = 0; index < _StringSplitter00.Length; index++)
                            {
                                if (_StringSplitter00[index].Contains(App.NewSlotScheduler.DayCode) && _StringSplitter00[index].Contains("a002") && _StringSplitter00[index].Contains(result2))
                                {
                                    _StringSplitter00[index] = _StringSplitter00[index].Replace(result2, "");
                                }
                            }
                        }

                        result2 = "";
                        // Same rebuild as in the edit-mode removal: segments of 14 characters or
                        // fewer are dropped and a '|' is added after each kept one.
                        foreach (string splitRes in _StringSplitter00)
                        {
                            if (splitRes.Length > 14)
                            {
                                result2 = result2 + splitRes + "|";
                            }
                        }
                    }

                    else
                    {
                        SlotSchedulerDestination DynamicSceneDestination;
                        List<string> NetworkNotChecked = new List<string>();
                        foreach (string Network in NetworkNotChecked)
                        {
                            for (int i = App.NewSlotScheduler.DestinationList.Count - 1; i >= 0; i--)
                            {
                                if (App.NewSlotScheduler.DestinationList[i].IdNetwork == Network)
                                {
                                    App.NewSlotScheduler.DestinationList.RemoveAt(i);
                                }
                            }
                            DynamicSceneDestination = new SlotSchedulerDestination();
                            DynamicSceneDestination.IdNetwork = Network;
                            DynamicSceneDestination.GroupName = "";
                            App.NewSlotScheduler.DestinationList.Add(DynamicSceneDestination);
                        }
                        // Non-dynamic slots: for each destination on the current network, the
                        // fragment ending in "z" plus the three-digit group ID, or "z000" when the
                        // entry has no group name, is removed from the first segment containing
                        // the DayCode.
                        for (int index = 0; index < _StringSplitter00.Length; index++)
                        {
                            if (_StringSplitter00[index].Contains(App.NewSlotScheduler.DayCode))
                            {
                                foreach (SlotSchedulerDestination Group in App.NewSlotScheduler.DestinationList)
                                {
                                    if (Group.IdNetwork == App.CurrentConfiguration.IDNetwork)
                                    {
                                        result = "";
                                        result = result + "#d" + App.NewSlotScheduler.TimeStart + "a" + App.NewSlotScheduler.TimeEnd;
                                        if (Group.GroupName != "")
                                        {
                                            // The group ID is looked up in the current network and
                                            // written on three digits, so 7 gives "z007".
                                            result = result + "z" + (App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).GetGroupIdDec(Group.GroupName)).ToString("D3");
                                        }
                                        else
                                        {
                                            // se la rete su cui insisto non ha una destinazione selezionata, allora utilizzo il destination 000 con il suffisso z000
                                            result = result + "z000";
                                        }
                                        result = result + App.NewSlotScheduler.LightValue;

                                        _StringSplitter00[index] = _StringSplitter00[index].Replace(result, "");
                                    }
                                }
                                break;
                            }
                        }

                        result2 = "";
                        foreach (string splitRes in _StringSplitter00)
                        {
                            if (splitRes.Length > 14)
                            {
                                result2 = result2 + splitRes + "|";
                            }
                        }
                    }
                    // The rebuilt text replaces the current network's stored weekday calendar.
                    App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = result2;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Deletes the stored slot being edited, described by CurrentSlot, from the calendar text
        /// before the edited version is written. Slots are matched by the ID in square brackets
        /// rather than by rebuilding their text. Holiday slots, whose DayCode contains "holidays",
        /// are handled in ConfigurationStringHolidays and all others in ConfigurationString, and
        /// the rebuilt text goes back to the same string.
        /// </summary>
        public void RemoveSlotSelectedFromSchedulerEditMode()
        {
            try
            {
                // slot selezionato = App.NewSlotScheduler
                // slot calendario interessato = Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString == [IdNetwork] = slot.IdNetwork (da controllare per network singolo o network scena)
                string[] _StringSplitter00 = null;
                string result;
                string result2;
                if (CurrentSlot.DayCode.Contains("holidays"))
                {
                    _StringSplitter00 = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays.Split('|');
                }
                else
                {
                    _StringSplitter00 = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split('|');
                }
                if (CurrentSlot != null)
                {
                    // A dynamic scene is removed by its own IDSlot, since all scene slots written
                    // for one day share the same bracketed ID.
                    if (CurrentSlot.Effect == AppResources.txtDynamicScene)
                    {
                        for (int index = 0; index < _StringSplitter00.Length; index++)
                        {
                            // A matching segment is split on ']' so that each piece is one slot
                            // ending just before its bracket, like "#d07:00a07:01z005d050[<id>";
                            // the last piece is the segment's closing "#!", which is skipped.
                            if (_StringSplitter00[index].Contains(CurrentSlot.DayCode))
                            {
                                string[] arrSplitSlots = _StringSplitter00[index].Split(']');
                                List<string> listStrSlots = new List<string>();
                                List<string> TempListStrSlotsToRemove = new List<string>();
                                if (arrSplitSlots.Length > 0)
                                {
                                    for (int i = 0; i < arrSplitSlots.Length; i++)
                                    {
                                        if (arrSplitSlots[i] != "#!")
                                        {
                                            // The first piece still carries the segment header:
                                            // "!#holidays:" plus an eight-digit date is 19
                                            // characters and "!#calendar:" plus one digit is 12,
                                            // so "!#calendar:3#d07:00..." becomes "#d07:00...".
                                            if (arrSplitSlots[i].Contains("holidays"))
                                            {
                                                arrSplitSlots[i] = arrSplitSlots[i].Substring(19);
                                            }
                                            else if (arrSplitSlots[i].Contains("calendar"))
                                            {
                                                arrSplitSlots[i] = arrSplitSlots[i].Substring(12);
                                            }
                                            listStrSlots.Add(arrSplitSlots[i]);
                                        }
                                    }
                                    // Every slot whose text contains CurrentSlot.IDSlot is removed
                                    // together with its ']', so all slots written with that ID go
                                    // at once.
                                    foreach (string splitSlot in listStrSlots)
                                    {
                                        if (splitSlot.Contains(CurrentSlot.IDSlot))
                                        {
                                            TempListStrSlotsToRemove.Add(splitSlot);
                                        }
                                    }
                                    foreach (string splitSlot in TempListStrSlotsToRemove)
                                    {
                                        _StringSplitter00[index] = _StringSplitter00[index].Replace(splitSlot + "]", "");
                                    }
                                }
                            }
                        }
                        result2 = "";
                        // Rebuild keeps segments longer than 14 characters and joins them with
                        // '|'. A weekday segment left with no slots is "!#calendar:3" plus "#!",
                        // exactly 14 characters, so it is dropped, like the empty piece after the
                        // final '|'.
                        foreach (string splitRes in _StringSplitter00)
                        {
                            if (splitRes.Length > 14)
                            {
                                result2 = result2 + splitRes + "|";
                            }
                        }
                    }

                    else
                    {
                        SlotSchedulerDestination DynamicSceneDestination;
                        List<string> NetworkNotChecked = new List<string>();
                        foreach (string Network in NetworkNotChecked)
                        {
                            for (int i = CurrentSlot.DestinationList.Count - 1; i >= 0; i--)
                            {
                                if (CurrentSlot.DestinationList[i].IdNetwork == Network)
                                {
                                    CurrentSlot.DestinationList.RemoveAt(i);
                                }
                            }
                            DynamicSceneDestination = new SlotSchedulerDestination();
                            DynamicSceneDestination.IdNetwork = Network;
                            DynamicSceneDestination.GroupName = "";
                            CurrentSlot.DestinationList.Add(DynamicSceneDestination);
                        }
                        // Non-dynamic slots: GetIDSlot collects the IDs of slots that match each
                        // destination, light code and times, and every slot containing one of
                        // those IDs is removed.
                        for (int index = 0; index < _StringSplitter00.Length; index++)
                        {
                            if (_StringSplitter00[index].Contains(CurrentSlot.DayCode))
                            {
                                if (CurrentSlot.DestinationList.Count > 0)
                                {
                                    foreach (SlotSchedulerDestination Group in CurrentSlot.DestinationList)
                                    {
                                        if (Group.IdNetwork == App.CurrentConfiguration.IDNetwork)
                                        {
                                            List<string> listSlots = new List<string>();
                                            // Holiday slots look up their IDs in the holidays
                                            // text, matching the string being edited here.
                                            if (CurrentSlot.DayCode.Contains("holidays"))
                                            {
                                                listSlots = GetIDSlot(Group.GroupName, true);
                                            }
                                            else
                                            {
                                                listSlots = GetIDSlot(Group.GroupName);
                                            }
                                            string[] arrSplitSlots = _StringSplitter00[index].Split(']');
                                            List<string> listStrSlots = new List<string>();
                                            List<string> TempListStrSlotsToRemove = new List<string>();
                                            if (arrSplitSlots.Length > 0)
                                            {
                                                for (int i = 0; i < arrSplitSlots.Length; i++)
                                                {
                                                    if (arrSplitSlots[i] != "#!")
                                                    {
                                                        if (arrSplitSlots[i].Contains("holidays"))
                                                        {
                                                            arrSplitSlots[i] = arrSplitSlots[i].Substring(19);
                                                        }
                                                        else if (arrSplitSlots[i].Contains("calendar"))
                                                        {
                                                            arrSplitSlots[i] = arrSplitSlots[i].Substring(12);
                                                        }
                                                        listStrSlots.Add(arrSplitSlots[i]);
                                                    }
                                                }
                                                // A slot is removed if it contains any of the
                                                // collected IDs; the same piece may be listed twice,
                                                // and the second Replace then finds nothing.
                                                foreach (string splitSlot in listStrSlots)
                                                {
                                                    foreach (string ListSlot in listSlots)
                                                    {
                                                        if (splitSlot.Contains(ListSlot))
                                                        {
                                                            TempListStrSlotsToRemove.Add(splitSlot);
                                                        }
                                                    }
                                                }
                                                foreach (string splitSlot in TempListStrSlotsToRemove)
                                                {
                                                    _StringSplitter00[index] = _StringSplitter00[index].Replace(splitSlot + "]", "");
                                                }
                                            }
                                        }
                                    } 
                                }
                                else
                                {
                                    // Without destination entries, a slot whose destination number
                                    // is 0 is the whole network and is removed by its rebuilt text
                                    // with "z000".
                                    if (Convert.ToInt32(CurrentSlot.Destination.Substring(1)) == 0)
                                    {
                                        result = "";
                                        result = result + "#d" + CurrentSlot.TimeStart + "a" + CurrentSlot.TimeEnd;
                                        // se la rete su cui insisto non ha una destinazione selezionata, allora utilizzo il destination 000 con il suffisso z000
                                        result = result + "z000";
                                        result = result + CurrentSlot.LightValue;
                                        _StringSplitter00[index] = _StringSplitter00[index].Replace(result, "");
                                    }
                                }
                            }
                        }
                        result2 = "";
                        foreach (string splitRes in _StringSplitter00)
                        {
                            if (splitRes.Length > 14)
                            {
                                result2 = result2 + splitRes + "|";
                            }
                        }
                    }
                    if (CurrentSlot.DayCode.Contains("holidays"))
                    {
                        App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays = result2;
                    }
                    else 
                    {
                        App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = result2;
                    }

                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Merges SlotSchedulerList into the current network's calendar text and queues that text
        /// for MQTT. Weekday rules go into ConfigurationString under one "!#calendar:" segment per
        /// day code, and specific-date rules go into ConfigurationStringHolidays under
        /// "!#holidays:" plus the date as yyyyMMdd. Only slots of the current network are written.
        /// It ends by switching to CONN_STATE_WAIT and starting TryToMqttConnect.
        /// </summary>
        public void CreateSlotsSchedulerMessage(bool IsHolidaysEditMode = false)
        {
            try
            {
                // Both queues start empty for this save, so no leftover command from the display
                // connection is sent.
                ListTopics = "";
                ListCommands = "";

                // Topics and commands are paired by index after splitting on ';'. The trailing ';'
                // leaves an empty last element. The calendar goes to the scheduler topic, where
                // the list page reads it back.
                ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";

                string TempNewConfigurationStringSlot = "";
                string ConfString = "";
                string[] SplitedString;

                if (App.NewSlotScheduler.Effect == AppResources.txtDynamicScene)
                {
                    if (App.NewSlotScheduler.WeekDayList.Count > 0)
                    {
                        // A new GUID per weekday: every scene slot written for that day carries
                        // the same bracketed ID.
                        foreach (string WeekDay in App.NewSlotScheduler.WeekDayList)
                        {
                            Guid guid = System.Guid.NewGuid();
                            string guidString = guid.ToString();
                            foreach (SlotScheduler Slot in SlotSchedulerList)
                            {
                                // Slots of other networks are skipped; only the current network's
                                // calendar is edited here.
                                if (Slot.IdNetwork == App.CurrentConfiguration.IDNetwork)
                                {
                                    // Each slot is written in the pass for its own day, and
                                    // OffSlots moved to the next day are written in that day's
                                    // pass, which is why SaveSlotsScheduler adds the next day to
                                    // WeekDayList.
                                    if (Slot.DayCode == GetDayCodeByDay(WeekDay).ToString())
                                    {
                                        TempNewConfigurationStringSlot = "";
                                        // Fragment: "#d", start, "a", end, "z" plus the
                                        // destination code, light code, ID in brackets and a
                                        // closing "#!", for example
                                        // "#d20:00a23:59z007a000[<id>]#!". For a network scene
                                        // "z000" is written only when the master address is
                                        // "FFFF".
                                        TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "#d" + Slot.TimeStart + "a" + Slot.TimeEnd;
                                        switch (TemporaryDynamicScene.BllSceneDestionation)
                                        {
                                            case 1: //LUMINARIES
                                                if (TemporaryDynamicScene.BllMasterAddress != "")
                                                {
                                                    TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "z" + Slot.Destination;
                                                }
                                                break;
                                            case 2: //GROUPS
                                                if (TemporaryDynamicScene.BllMasterAddress != "")
                                                {
                                                    TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "z" + Slot.Destination;
                                                }
                                                break;
                                            case 3: //NETWORK
                                                if (TemporaryDynamicScene.BllMasterAddress == "FFFF")
                                                {
                                                    TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "z000";
                                                }
                                                break;
                                        }
                                        
                                        TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + Slot.LightValue;
                                        TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "[" + guidString + "]";
                                        TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "#!";
                                        bool IsCalendarPresent = false;

                                        // The current text is split on '|' into day segments, and
                                        // the first segment containing "calendar:" plus the day
                                        // code receives the fragment.
                                        SplitedString = null;
                                        //Split current data with Cloud one to uniform it
                                        SplitedString = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split('|');
                                        for (int index = 0; index < SplitedString.Length; index++)
                                        {
                                            if (SplitedString[index].Contains("calendar:" + GetDayCodeByDay(WeekDay).ToString()))
                                            {
                                                IsCalendarPresent = true;
                                                // The segment's closing "#!", its last two
                                                // characters, is cut and the new fragment, which
                                                // ends with its own "#!", is appended:
                                                // "!#calendar:1#d07:00a07:01z005d050[<id1>]#!"
                                                // becomes
                                                // "!#calendar:1#d07:00a07:01z005d050[<id1>]#d08:00a08:01z000o001[<id2>]#!".
                                                SplitedString[index] = SplitedString[index].Substring(0, SplitedString[index].Length - 2) + TempNewConfigurationStringSlot;
                                                break;
                                            }
                                        }
                                        // A day with no segment yet gets a new one appended at the
                                        // end and closed with '|'. The same assignment stores the
                                        // calendar and fills ListCommands, so after the loop
                                        // ListCommands holds the whole updated calendar text, not
                                        // just the new slot.
                                        if (IsCalendarPresent == false)
                                        {
                                            TempNewConfigurationStringSlot = "!#calendar:" + Slot.DayCode + TempNewConfigurationStringSlot + "|";
                                            ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString + TempNewConfigurationStringSlot;
                                        }
                                        else
                                        {
                                            // Otherwise the segments are joined again; empty
                                            // pieces, such as the one after a trailing '|', are
                                            // skipped so no "||" appears.
                                            ConfString = "";
                                            //Combine Again modified string
                                            foreach (string word in SplitedString)
                                            {
                                                if (word != "")
                                                {
                                                    ConfString = ConfString + word + "|";
                                                }
                                            }
                                            ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = ConfString;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Specific-date scene: one GUID is shared by every slot written in this
                        // save.
                        Guid guid = System.Guid.NewGuid();
                        string guidString = guid.ToString();

                        foreach (SlotScheduler Slot in SlotSchedulerList)
                        {
                            if (Slot.IdNetwork == App.CurrentConfiguration.IDNetwork)
                            {
                                TempNewConfigurationStringSlot = "";
                                // A start longer than HH:mm is cut from index 13, giving the same
                                // "#dHH:mm" layout as weekday slots.
                                if (Slot.TimeStart.Length > 5)
                                {
                                    TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "#d" + Slot.TimeStart.Substring(13) + "a" + Slot.TimeEnd;
                                }
                                else
                                {
                                    TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "#d" + Slot.TimeStart + "a" + Slot.TimeEnd;
                                }
                                switch (TemporaryDynamicScene.BllSceneDestionation)
                                {
                                    case 1: //LUMINARIES
                                        if (TemporaryDynamicScene.BllMasterAddress != "")
                                        {
                                            TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "z" + Slot.Destination;
                                        }
                                        break;
                                    case 2: //GROUPS
                                        if (TemporaryDynamicScene.BllMasterAddress != "")
                                        {
                                            TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "z" + Slot.Destination;
                                        }
                                        break;
                                    case 3: //NETWORK
                                        if (TemporaryDynamicScene.BllMasterAddress == "FFFF")
                                        {
                                            TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "z000";
                                        }
                                        break;
                                }
                                TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + Slot.LightValue;
                                TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "[" + guidString + "]";
                                TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "#!";
                                bool IsCalendarPresent = false;
                                // A slot's own SpecificDate wins, as for the next-day OffSlot, and
                                // a slot without one uses the rule's date.
                                DateTime SlotDate = Slot.SpecificDate != DateTime.MinValue ? Slot.SpecificDate : App.NewSlotScheduler.SpecificDate;

                                SplitedString = null;
                                //Split current data with Cloud one to uniform it
                                SplitedString = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays.Split('|');
                                for (int index = 0; index < SplitedString.Length; index++)
                                {
                                    // The holiday key is "holidays:" plus the year, the
                                    // zero-padded month and the zero-padded day, so 5 March 2024
                                    // gives "holidays:20240305".
                                    if (SplitedString[index].Contains("holidays:" + SlotDate.Year + PutZeroInFrontOfNumber(SlotDate.Month.ToString()) + PutZeroInFrontOfNumber(SlotDate.Day.ToString())))
                                    {
                                        IsCalendarPresent = true;
                                        SplitedString[index] = SplitedString[index].Substring(0, SplitedString[index].Length - 2) + TempNewConfigurationStringSlot;
                                        break;
                                    }
                                }
                                if (IsCalendarPresent == false)
                                {
                                    TempNewConfigurationStringSlot = "!#holidays:" + SlotDate.Year + PutZeroInFrontOfNumber(SlotDate.Month.ToString()) + PutZeroInFrontOfNumber(SlotDate.Day.ToString()) + TempNewConfigurationStringSlot + "|";
                                    ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays + TempNewConfigurationStringSlot;
                                }
                                else
                                {
                                    ConfString = "";
                                    //Combine Again modified string
                                    foreach (string word in SplitedString)
                                    {
                                        if (word != "")
                                        {
                                            ConfString = ConfString + word + "|";
                                        }
                                    }
                                    ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays = ConfString;
                                }
                            }
                        }
                    }
                    // The rule has been turned into calendar text, so IsSaving is cleared for
                    // later dialog or picker answers.
                    IsSaving = false;
                }
                else
                {
                    // Non-dynamic rules use the same merge, with a new GUID for each slot instead
                    // of one per day.
                    if (App.NewSlotScheduler.WeekDayList.Count > 0)
                    {
                        foreach (string WeekDay in App.NewSlotScheduler.WeekDayList)
                        {
                            // Per-day copy of the whole-network set: the first slot of a listed
                            // network gets "z000" and its ID is removed from the copy, so later
                            // slots of that network on the same day use their own destination.
                            string ListSlotNwk = ListSlotNwkGlobal;
                            foreach (SlotScheduler Slot in SlotSchedulerList)
                            {
                                if (Slot.IdNetwork == App.CurrentConfiguration.IDNetwork)
                                {
                                    if (Slot.DayCode == GetDayCodeByDay(WeekDay).ToString())
                                    {
                                        TempNewConfigurationStringSlot = "";
                                        // A slot is written only if its network still needs the
                                        // whole-network code or it has a destination; slots left
                                        // with an empty destination are skipped.
                                        if (ListSlotNwk.Contains(Slot.IdNetwork) || Slot.Destination != "")
                                        {
                                            TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "#d" + Slot.TimeStart + "a" + Slot.TimeEnd;
                                            if (Slot.Destination != AppResources.txtDynamicSceneNwk)
                                            {
                                                if (ListSlotNwk.Contains(Slot.IdNetwork))
                                                {
                                                    TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "z000";
                                                    ListSlotNwk = ListSlotNwk.Replace(Slot.IdNetwork, "");
                                                }
                                                else if (Slot.Destination != "")
                                                {
                                                    TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "z" + Slot.Destination;
                                                }
                                            }
                                            else
                                            {
                                                TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "z000";
                                            }

                                            TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + Slot.LightValue;
                                            // Each slot gets its own bracketed ID, so GetIDSlot
                                            // can later pick out exactly the slots of one
                                            // destination.
                                            TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "[" + Guid.NewGuid().ToString() + "]";
                                            TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "#!";
                                            bool IsCalendarPresent = false;

                                            SplitedString = null;
                                            //Split current data with Cloud one to uniform it
                                            SplitedString = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split('|');
                                            for (int index = 0; index < SplitedString.Length; index++)
                                            {
                                                if (SplitedString[index].Contains("calendar:" + GetDayCodeByDay(WeekDay).ToString()))
                                                {
                                                    IsCalendarPresent = true;
                                                    SplitedString[index] = SplitedString[index].Substring(0, SplitedString[index].Length - 2) + TempNewConfigurationStringSlot;
                                                    break;
                                                }
                                            }
                                            if (IsCalendarPresent == false)
                                            {
                                                TempNewConfigurationStringSlot = "!#calendar:" + Slot.DayCode + TempNewConfigurationStringSlot + "|";
                                                ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString + TempNewConfigurationStringSlot;
                                            }
                                            else
                                            {
                                                ConfString = "";
                                                //Combine Again modified string
                                                foreach (string word in SplitedString)
                                                {
                                                    if (word != "")
                                                    {
                                                        ConfString = ConfString + word + "|";
                                                    }
                                                }
                                                ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = ConfString;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Specific-date non-dynamic rule: every slot is filed under the holiday
                        // key of App.NewSlotScheduler.SpecificDate, because these slots carry no
                        // date of their own.
                        string ListSlotNwk = ListSlotNwkGlobal;
                        foreach (SlotScheduler Slot in SlotSchedulerList)
                        {
                            if (Slot.IdNetwork == App.CurrentConfiguration.IDNetwork)
                            {
                                TempNewConfigurationStringSlot = "";

                                if (ListSlotNwk.Contains(Slot.IdNetwork) || Slot.Destination != "")
                                {
                                    if (Slot.TimeStart.Length > 5)
                                    {
                                        TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "#d" + Slot.TimeStart.Substring(13) + "a" + Slot.TimeEnd;
                                    }
                                    else
                                    {
                                        TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "#d" + Slot.TimeStart + "a" + Slot.TimeEnd;
                                    }
                                    if (Slot.Destination != AppResources.txtDynamicSceneNwk)
                                    {
                                        if (ListSlotNwk.Contains(Slot.IdNetwork))
                                        {
                                            TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "z000";
                                            ListSlotNwk = ListSlotNwk.Replace(Slot.IdNetwork, "");
                                        }
                                        else if (Slot.Destination != "")
                                        {
                                            TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "z" + Slot.Destination;
                                        }
                                    }
                                    else
                                    {
                                        TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "z000";
                                    }

                                    TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + Slot.LightValue;
                                    TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "[" + Guid.NewGuid().ToString() + "]";
                                    TempNewConfigurationStringSlot = TempNewConfigurationStringSlot + "#!";
                                    bool IsCalendarPresent = false;

                                    SplitedString = null;
                                    //Split current data with Cloud one to uniform it
                                    SplitedString = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays.Split('|');
                                    for (int index = 0; index < SplitedString.Length; index++)
                                    {
                                        if (SplitedString[index].Contains("holidays:" + App.NewSlotScheduler.SpecificDate.Year + PutZeroInFrontOfNumber(App.NewSlotScheduler.SpecificDate.Month.ToString()) + PutZeroInFrontOfNumber(App.NewSlotScheduler.SpecificDate.Day.ToString())))
                                        {
                                            IsCalendarPresent = true;
                                            SplitedString[index] = SplitedString[index].Substring(0, SplitedString[index].Length - 2) + TempNewConfigurationStringSlot;
                                            break;
                                        }
                                    }
                                    if (IsCalendarPresent == false)
                                    {
                                        TempNewConfigurationStringSlot = "!#holidays:" + App.NewSlotScheduler.SpecificDate.Year + PutZeroInFrontOfNumber(App.NewSlotScheduler.SpecificDate.Month.ToString()) + PutZeroInFrontOfNumber(App.NewSlotScheduler.SpecificDate.Day.ToString()) + TempNewConfigurationStringSlot + "|";
                                        ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays + TempNewConfigurationStringSlot;
                                    }
                                    else
                                    {
                                        ConfString = "";
                                        //Combine Again modified string
                                        foreach (string word in SplitedString)
                                        {
                                            if (word != "")
                                            {
                                                ConfString = ConfString + word + "|";
                                            }
                                        }
                                        ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays = ConfString;
                                    }
                                }
                            }
                        }
                    }
                    IsSaving = false;
                }
                // The calendar text is ready; CONN_STATE_WAIT makes the connection events send
                // ListCommands instead of only showing the page.
                ConnectionState = CONN_STATE_WAIT;
                TryToMqttConnect();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sets up the navigation bar for the editor: the title comes from the caller, Previous and
        /// Save are shown, Save starts disabled until OnAppearing enables it, and the subtitle
        /// shows the network name or, without a configuration, an error text.
        /// </summary>
        void SetNavBarProperty(string strPageName)
        {
            try
            {
                NavigationBar.Title = strPageName;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                NavigationBar.IsSaveVisible = true;
                NavigationBar.IsSaveEnabled = false;
                if(App.CurrentConfiguration != null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.NetworkName;                    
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

        /// <summary>
        /// For a new rule only When can be edited at first; the section checks unlock Where once
        /// When is complete and What once Where is complete.
        /// </summary>
        void SetImgEditVisibility()
        {
            try
            {
                imgEditWhen.IsVisible = true;
                imgEditWhat.IsVisible = false;
                imgEditWhere.IsVisible = false;
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Bottom padding row: 20 on an iPhone X model, 0 on Android and on every other iOS model.
        /// </summary>
        void SetFooterGridRowHeight()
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
        /// Section titles are shown in upper case with a font size of 30.
        /// </summary>
        void SetLabelTextAndFontProperty()
        {
            try
            {
                lblTitleWhat.Text = AppResources.titleWhat.ToUpper();
                lblTitleWhen.Text = AppResources.titleWhen.ToUpper();
                lblTitleWhere.Text = AppResources.titleWhere.ToUpper();
                lblTitleWhat.FontSize = 30f;
                lblTitleWhen.FontSize = 30f;
                lblTitleWhere.FontSize = 30f;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// #33FFFFFF is white with an alpha byte of 0x33, 51 of 255 or about 20% opacity, so each
        /// section grid slightly lightens what lies behind it.
        /// </summary>
        void SetGridOpacity()
        {
            try
            {
                GridWhen.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridWhere.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridWhat.BackgroundColor = Color.FromHex("#33FFFFFF");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Fills the three section labels from a slot and marks every section complete; the day
        /// name comes from character 11 of DayCode, the digit after "!#calendar:".
        /// </summary>
        void SetValueForEditMode(SlotScheduler slot)
        {
            try
            {
                imgWhen.IsVisible = true;
                imgWhen.Source = "check.png";
                imgWhat.IsVisible = true;
                imgWhat.Source = "check.png";
                imgWhere.IsVisible = true;
                imgWhere.Source = "check.png";
                lblWhen.Text = AppResources.txtSelectedTime + " " +  slot.TimeStart + "\r\n";
                lblWhen.Text = lblWhen.Text + AppResources.txtSelectedPeriod + " " + GetDayByDayCode(slot.DayCode.Substring(11, 1));
                lblWhat.Text = slot.Effect + " " + slot.EffectValue;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reports whether two destination lists differ. It returns true when the counts differ or
        /// any position has another group name or network ID, and false when they match or are both
        /// empty. Entries are compared by position, so the same entries in another order count as a
        /// change. A null list makes the Count access throw, and the catch returns false.
        /// </summary>
        public Boolean CheckUpdate(List<SlotSchedulerDestination> New, List<SlotSchedulerDestination> Old)
        {
            try
            {
                if (New.Count == Old.Count)
                {
                    if (New.Count > 0)
                    {
                        // Example: one entry "Hall" against one entry "Kitchen" on the same
                        // network returns true at index 0; the same single entry in both lists
                        // returns false.
                        for (int i = 0; i < New.Count; i++)
                        {
                            if (New[i].GroupName != Old[i].GroupName || New[i].IdNetwork != Old[i].IdNetwork)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Maps a localized day name to the calendar day code, Sunday 0 through Saturday 6; a name
        /// that matches none of them returns 99.
        /// </summary>
        int GetDayCodeByDay(string WeekDay)
        {
            try
            {
                //Codes are different, because code saved on server is not the same as that of Microsoft's one... good job guys!
                if(WeekDay == AppResources.txtMonday)
                {
                    return 1;
                }
                else if (WeekDay == AppResources.txtTuesday)
                {
                    return 2;
                }
                else if (WeekDay == AppResources.txtWednesday)
                {
                    return 3;
                }
                else if (WeekDay == AppResources.txtThursday)
                {
                    return 4;
                }
                else if (WeekDay == AppResources.txtFriday)
                {
                    return 5;
                }
                else if (WeekDay == AppResources.txtSaturday)
                {
                    return 6;
                }
                else if (WeekDay == AppResources.txtSunday)
                {
                    return 0;
                }
            }
            catch(Exception)
            {

            }
            // Reached when no name matched or an exception was caught; 99 lies outside the 0 to 6
            // range of real days.
            return 99;
        }

        /// <summary>
        /// Reverse of GetDayCodeByDay for the codes "0" to "6"; any other text returns an empty
        /// string.
        /// </summary>
        string GetDayByDayCode(string DayCode)
        {
            try
            {
                //Codes are different, because code saved on server is not the same as that of Microsoft's one... good job guys!
                switch (DayCode)
                {
                    case "0":
                        return AppResources.txtSunday;
                    case "1":
                        return AppResources.txtMonday;
                    case "2":
                        return AppResources.txtTuesday;
                    case "3":
                        return AppResources.txtWednesday;
                    case "4":
                        return AppResources.txtThursday;
                    case "5":
                        return AppResources.txtFriday;
                    case "6":
                        return AppResources.txtSaturday;
                }
                return "";
            }
            catch(Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Rebuilds the When label from App.NewSlotScheduler. Once a start time and at least one
        /// weekday or a specific date are set, it shows the check mark and unlocks Where; otherwise
        /// the check mark is hidden and the label stays empty.
        /// </summary>
        void CheckIfWhenSectionHasBeenFilled()
        {
            try
            {
                // The label is cleared first, so a section that is no longer complete shows no
                // stale text.
                lblWhen.Text = "";
                if (App.NewSlotScheduler != null)
                {
                    if (App.NewSlotScheduler.TimeStart != "")
                    {
                        if (App.NewSlotScheduler.WeekDayList.Count > 0 || App.NewSlotScheduler.SpecificDate != DateTime.MinValue)
                        {
                            lblWhen.IsVisible = true;
                            lblWhen.FontSize = 15f;

                            // A start that contains '/' and is longer than HH:mm carries a prefix,
                            // so only the part from index 13 on is shown.
                            if (App.NewSlotScheduler.TimeStart.ToString().Contains("/") && App.NewSlotScheduler.TimeStart.ToString().Length > 5)
                            {
                                lblWhen.Text = AppResources.txtSelectedTime + " " + App.NewSlotScheduler.TimeStart.ToString().Substring(13) + "\r\n";
                            }
                            else
                            {
                                lblWhen.Text = AppResources.txtSelectedTime + " " + App.NewSlotScheduler.TimeStart.ToString() + "\r\n";
                            }
                            // A specific date takes precedence over weekdays and is shown as
                            // dd/MM/yyyy with zero padding, for example 05/03/2024.
                            if (App.NewSlotScheduler.SpecificDate != DateTime.MinValue)
                            {
                                lblWhen.Text = lblWhen.Text + PutZeroInFrontOfNumber(App.NewSlotScheduler.SpecificDate.Day.ToString()) + "/" + PutZeroInFrontOfNumber(App.NewSlotScheduler.SpecificDate.Month.ToString()) + "/" + PutZeroInFrontOfNumber(App.NewSlotScheduler.SpecificDate.Year.ToString());
                            }
                            else if (App.NewSlotScheduler.WeekDayList.Count > 0)
                            {
                                string TempWeekDays = "";
                                foreach (string WeekDay in App.NewSlotScheduler.WeekDayList)
                                {
                                    TempWeekDays = TempWeekDays + WeekDay + ", ";
                                }
                                // Removes the trailing ", ": Monday and Wednesday give "Monday,
                                // Wednesday".
                                TempWeekDays = TempWeekDays.Substring(0, TempWeekDays.Length - 2);
                                lblWhen.Text = lblWhen.Text + AppResources.txtEvery + ": " + TempWeekDays;
                            }
                            imgWhen.IsVisible = true;
                            imgWhen.Source = "check.png";
                            // A completed When section unlocks the Where section.
                            imgEditWhere.IsVisible = true;
                            // A new dynamic-scene rule, or a stored one whose start changes, asks
                            // for an end time, because the scene's closing slot depends on it.
                            if ((CurrentSlot == null || App.NewSlotScheduler.TimeStart != CurrentSlot.TimeStart) && 
                                App.NewSlotScheduler.Effect == AppResources.txtDynamicScene && 
                                App.NewSlotScheduler.EffectValue != "")
                            {
                                OpenAlertChoosePopup(AppResources.txtAttention, AppResources.txtSetTimeEndRequest, AppResources.txtConfirm, AppResources.txtCancel);
                            }
                        }
                        else
                        {
                            imgWhen.IsVisible = false;
                        }
                    }
                    else
                    {
                        imgWhen.IsVisible = false;
                    }
                }
                else
                {
                    imgWhen.IsVisible = false;
                }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Rebuilds the Where label from the destination label and list. The section is complete
        /// only with a non-empty destination label and at least one entry, and then What is
        /// unlocked. The whole-network label is shown alone, and other kinds show the label
        /// followed by the entry names.
        /// </summary>
        void CheckIfWhereSectionHasBeenFilled()
        {
            try
            {
                lblWhere.Text = "";
                if (App.NewSlotScheduler != null)
                {
                    if (App.NewSlotScheduler.Destination != "")
                    {
                        if (App.NewSlotScheduler.DestinationList != null)
                        {
                            if (App.NewSlotScheduler.DestinationList.Count > 0)
                            {
                                lblWhere.IsVisible = true;
                                lblWhere.FontSize = 15f;
                                if (App.NewSlotScheduler.Destination == AppResources.txtWholeNetwork)
                                {
                                    lblWhere.Text = App.NewSlotScheduler.Destination;
                                }
                                else
                                {
                                    string TemporarySlot = "";
                                    foreach (SlotSchedulerDestination Group in App.NewSlotScheduler.DestinationList)
                                    {
                                        TemporarySlot = TemporarySlot + Group.GroupName + ", ";
                                    }
                                    // Removes the trailing ", ": entries Hall and Kitchen under
                                    // the group label give "<label>: Hall, Kitchen".
                                    TemporarySlot = TemporarySlot.Substring(0, TemporarySlot.Length - 2);
                                    lblWhere.Text = App.NewSlotScheduler.Destination + ": " + TemporarySlot;
                                }
                                imgWhere.IsVisible = true;
                                imgWhere.Source = "check.png";
                                // A completed Where section unlocks the What section.
                                imgEditWhat.IsVisible = true;
                                
                            }
                            else
                            {
                                imgWhere.IsVisible = false;
                            }
                        }
                        else
                        {
                            imgWhere.IsVisible = false;
                        }
                    }
                    else
                    {
                        imgWhere.IsVisible = false;
                    }
                }
                else
                {
                    imgWhere.IsVisible = false;
                }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Rebuilds the What label from the effect and its value. For a dynamic scene it also fills
        /// the Where section and the destination list from the scene itself. The section is
        /// complete when both effect and value are set.
        /// </summary>
        void CheckIfWhatSectionHasBeenFilled()
        {
            try
            {
                // The label is cleared first so an incomplete section shows nothing.
                lblWhat.Text = "";
                if (App.NewSlotScheduler != null)
                {
                    if (App.NewSlotScheduler.Effect != "")
                    {
                        if (App.NewSlotScheduler.EffectValue != "")
                        {

                            lblWhat.IsVisible = true;
                            lblWhat.FontSize = 15f;
                            if (App.NewSlotScheduler.Effect == AppResources.txtTitleDimmer)
                            {
                                if (App.NewSlotScheduler.EffectValue != "MIN")
                                {
                                    // GetDimmerValue drops leading zeros, so a value of "050" is
                                    // shown as 50%.
                                    lblWhat.Text = App.NewSlotScheduler.Effect + ": " + GetDimmerValue(App.NewSlotScheduler.EffectValue) + "%";
                                }
                                else
                                {
                                    lblWhat.Text = App.NewSlotScheduler.Effect + ": " + App.NewSlotScheduler.EffectValue;
                                }

                                // Editing a stored dynamic-scene rule into a dimmer clears the
                                // scene's destination and end time, so the user picks a
                                // destination again, and redraws When without the end time;
                                // resetting the flag makes this happen once.
                                if (IsEditMode && IsDynamicSceneSchedule && CurrentSlot.Effect == AppResources.txtDynamicScene)
                                {
                                    imgWhere.IsVisible = false;
                                    lblWhere.Text = "";
                                    App.NewSlotScheduler.Destination = "";
                                    App.NewSlotScheduler.DestinationList.Clear();
                                    IsDynamicSceneSchedule = false;
                                    App.NewSlotScheduler.TimeEnd = "";
                                    CheckIfWhenSectionHasBeenFilled();
                                }
                            }
                            else if (App.NewSlotScheduler.Effect == AppResources.txtStaticScene1)
                            {
                                lblWhat.Text = App.NewSlotScheduler.Effect + ": " + GetSceneNameFromId(Convert.ToInt32(App.NewSlotScheduler.EffectValue));
                                // Same reset for a static scene, but only while Where still shows
                                // a completed destination.
                                if(IsEditMode && IsDynamicSceneSchedule && CurrentSlot.Effect == AppResources.txtDynamicScene && lblWhere.Text != "" && imgWhere.IsVisible)
                                {
                                    imgWhere.IsVisible = false;
                                    lblWhere.Text = "";
                                    App.NewSlotScheduler.Destination = "";
                                    App.NewSlotScheduler.DestinationList.Clear();
                                    IsDynamicSceneSchedule = false;
                                    App.NewSlotScheduler.TimeEnd = "";
                                    CheckIfWhenSectionHasBeenFilled();
                                }
                            }
                            else if (App.NewSlotScheduler.Effect == AppResources.txtDynamicScene)
                            {
                                IsDynamicSceneSchedule = true;
                                lblWhat.Text = App.NewSlotScheduler.Effect + ": " + App.NewSlotScheduler.EffectValue;
                                imgWhere.IsVisible = true;
                                imgWhere.Source = "check.png";

                                lblWhere.IsVisible = true;
                                lblWhere.FontSize = 15f;

                                // The scene found by name defines where it acts, so the Where
                                // label is built from its destination kind and text, and the
                                // result is kept in TemporaryDynamicScene for the save.
                                TemporaryDynamicScene = GetDynamicSceneFromName(App.NewSlotScheduler.EffectValue);
                               switch (TemporaryDynamicScene.BllSceneDestionation)
                               {
                                   case 1: //LUMINARIES
                                        // Lamp scenes show the whole destination text after the
                                        // label, group scenes the part after its first ':', and
                                        // network scenes the text alone.
                                        lblWhere.Text = AppResources.txtDynamicSceneLamp + ": " + TemporaryDynamicScene.DestinationString;
                                        break;
                                   case 2: //GROUPS
                                        lblWhere.Text = AppResources.txtDynamicSceneGroup + ":" + TemporaryDynamicScene.DestinationString.Split(':')[1];
                                        break;
                                   case 3: //NETWORK
                                        lblWhere.Text =  TemporaryDynamicScene.DestinationString;
                                        break;
                               }
                               
                                // The destination text becomes the single destination entry: the
                                // whole text for a network scene, the part after the first ':' and
                                // before any second one when there is one ("Groups: Hall" gives
                                // "Hall"), or else the trimmed text.
                                SlotSchedulerDestination TempSlot = new SlotSchedulerDestination();
                                // se si sta palianndo di destinazione 3 (whole network) allora non devo fare la split...
                                if(TemporaryDynamicScene.BllSceneDestionation == (int)App.SceneDestination.Network)
                                {
                                    TempSlot.GroupName = TemporaryDynamicScene.DestinationString;
                                }
                                else if (TemporaryDynamicScene.DestinationString.Contains(":"))
                                {
                                    TempSlot.GroupName = TemporaryDynamicScene.DestinationString.Split(':')[1].Trim();
                                }
                                else
                                {
                                    TempSlot.GroupName = TemporaryDynamicScene.DestinationString.Trim();
                                }
                                // The entry belongs to the current network, the only network
                                // CreateSlotsSchedulerMessage writes.
                                TempSlot.IdNetwork = App.CurrentConfiguration.IDNetwork;
                                Boolean AlreadyPresent = true;
                                // The list is cleared first, so after this block it holds exactly
                                // this one entry.
                                App.NewSlotScheduler.DestinationList.Clear();
                                if (App.NewSlotScheduler.DestinationList.Count > 0)
                                {
                                    foreach (SlotSchedulerDestination NetworkDestination in App.NewSlotScheduler.DestinationList)
                                    {
                                        if (NetworkDestination.GroupName == TempSlot.GroupName && NetworkDestination.IdNetwork == TempSlot.IdNetwork)
                                        {
                                            AlreadyPresent = false;
                                        }
                                    }
                                    if (AlreadyPresent)
                                    {
                                        App.NewSlotScheduler.DestinationList.Add(TempSlot);
                                    }
                                }
                                else
                                {
                                    App.NewSlotScheduler.DestinationList.Add(TempSlot);
                                }
                                // Redraws When with the scene's end time if one is already set and
                                // parses.
                                SetTimeEndText();
                            }
                            else if (App.NewSlotScheduler.Effect == AppResources.txtOnOff)
                            {
                                string TempValue = "";
                                // On/off values 1 and 0 are shown as ON and OFF; any other value
                                // shows an empty state after the effect name.
                                if (App.NewSlotScheduler.EffectValue == "1")
                                {
                                    TempValue = "ON";
                                }
                                else if (App.NewSlotScheduler.EffectValue == "0")
                                {
                                    TempValue = "OFF";
                                }
                                lblWhat.Text = App.NewSlotScheduler.Effect + ": " + TempValue;
                                if (IsEditMode && IsDynamicSceneSchedule && CurrentSlot.Effect == AppResources.txtDynamicScene)
                                {
                                    imgWhere.IsVisible = false;
                                    lblWhere.Text = "";
                                    App.NewSlotScheduler.Destination = "";
                                    App.NewSlotScheduler.DestinationList.Clear();
                                    IsDynamicSceneSchedule = false;
                                    App.NewSlotScheduler.TimeEnd = "";
                                    CheckIfWhenSectionHasBeenFilled();
                                }
                            }

                            // What counts as complete for any effect that has a value, including
                            // effect names not handled above.
                            imgWhat.IsVisible = true;
                            imgWhat.Source = "check.png";
                        }
                        else
                        {
                            imgWhat.IsVisible = false;
                        }
                    }
                    else
                    {
                        imgWhat.IsVisible = false;
                    }
                }
                else
                {
                    imgWhat.IsVisible = false;
                }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Redraws the When label with both start and end time. It does nothing unless TimeEnd is
        /// set and parses as a time, and it marks When complete only with a start plus weekdays or
        /// a specific date.
        /// </summary>
        void SetTimeEndText()
        {
            try
            {
                TimeSpan TimeEndSpan;

                if (App.NewSlotScheduler.TimeEnd != "")
                {
                    if (TimeSpan.TryParse(App.NewSlotScheduler.TimeEnd, out TimeEndSpan))
                    {
                        if (App.NewSlotScheduler != null)
                        {
                            if (App.NewSlotScheduler.TimeStart != "")
                            {
                                if (App.NewSlotScheduler.WeekDayList.Count > 0 || App.NewSlotScheduler.SpecificDate != DateTime.MinValue)
                                {
                                    lblWhen.IsVisible = true;
                                    lblWhen.FontSize = 15f;

                                    if (App.NewSlotScheduler.TimeStart.Length > 5)
                                    {
                                        lblWhen.Text = AppResources.txtSelectedStartTime + " " + App.NewSlotScheduler.TimeStart.Substring(13) + "\r\n";
                                    }
                                    else
                                    {
                                        lblWhen.Text = AppResources.txtSelectedStartTime + " " + App.NewSlotScheduler.TimeStart + "\r\n";
                                    }
                                    // The end time is padded again from the parsed TimeSpan, so
                                    // "9:5" is shown as 09:05.
                                    lblWhen.Text = lblWhen.Text + AppResources.txtSelectedEndTime + " " + AddZero(TimeEndSpan.Hours) + ":" + AddZero(TimeEndSpan.Minutes) + "\r\n";
                                    if (App.NewSlotScheduler.WeekDayList.Count > 0)
                                    {
                                        string TempWeekDays = "";
                                        foreach (string WeekDay in App.NewSlotScheduler.WeekDayList)
                                        {
                                            if (WeekDay.Contains("Holidays"))
                                            {
                                                // Holiday entries are read by position: characters 9
                                                // to 12 give the year, 13 and 14 the month, 15 and
                                                // 16 the day, shown as dd/MM/yyyy.
                                                TempWeekDays = TempWeekDays + PutZeroInFrontOfNumber(WeekDay.Substring(15, 2)) + "/" + PutZeroInFrontOfNumber(WeekDay.Substring(13,2)) + "/" + WeekDay.Substring(9, 4);
                                            }
                                            else
                                            {
                                                TempWeekDays = TempWeekDays + WeekDay + ", ";
                                            }    
                                        }
                                        TempWeekDays = TempWeekDays.Substring(0, TempWeekDays.Length - 2);
                                        lblWhen.Text = lblWhen.Text + AppResources.txtSelectedPeriod + " " + TempWeekDays;
                                    }
                                    else
                                    {
                                        // Specific dates are shown here without zero padding, for
                                        // example 5/3/2024.
                                        lblWhen.Text = lblWhen.Text + AppResources.txtSelectedPeriod + " " + App.NewSlotScheduler.SpecificDate.Day.ToString() + "/" + App.NewSlotScheduler.SpecificDate.Month.ToString() + "/" + App.NewSlotScheduler.SpecificDate.Year.ToString();
                                    }

                                    imgWhen.IsVisible = true;
                                    imgWhen.Source = "check.png";
                                }
                                else
                                {
                                    imgWhen.IsVisible = false;
                                }
                            }
                            else
                            {
                                imgWhen.IsVisible = false;
                            }
                        }
                    }
                }
                

            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Validates the three sections before a save and returns true only when all pass. Error
        /// starts true and is set to false by each failing check. Each section needs both a
        /// completed label and its underlying values, and every failing check opens its own alert.
        /// A dynamic scene can pass Where with an empty destination list.
        /// </summary>
        Boolean CheckFields()
        {
            try
            {
                bool Error = true;
                // When counts only if its check mark shows and its label has text; start time and
                // days are then checked one by one.
                if(imgWhen.IsVisible && lblWhen.Text != "" && lblWhen.Text != null)
                {
                    if(App.NewSlotScheduler.TimeStart == "" || App.NewSlotScheduler.TimeStart == null)
                    {
                        Error = false;
                        OpenAlertPopup(AppResources.txtAttention, AppResources.txtScheduleTimeStartSelectionError, false);
                    }
                    if(App.NewSlotScheduler.WeekDayList.Count == 0 && App.NewSlotScheduler.SpecificDate == DateTime.MinValue)
                    {
                        Error = false;
                        OpenAlertPopup(AppResources.txtAttention, AppResources.txtScheduleDaySelectionError, false);                    
                    }
                }
                else
                {
                    Error = false;
                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtScheduleWhenSectionSelectionError, false);
                }
                // What needs both an effect and a value, besides a completed label.
                if (imgWhat.IsVisible && lblWhat.Text != "" && lblWhat.Text != null)
                {
                    if(App.NewSlotScheduler.Effect == "" || App.NewSlotScheduler.Effect == null || App.NewSlotScheduler.EffectValue == "" || App.NewSlotScheduler.EffectValue == null)
                    {
                        Error = false;
                        OpenAlertPopup(AppResources.txtAttention, AppResources.txtScheduleEffectSelectionError, false);
                    }
                }
                else
                {
                    Error = false;
                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtScheduleWhatSectionSelectionError, false);
                }
                // Where needs a completed label, and a destination entry unless the effect is a
                // dynamic scene.
                if (imgWhere.IsVisible && lblWhere.Text != "" && lblWhere.Text != null)
                {
                    if(App.NewSlotScheduler.DestinationList.Count == 0 && App.NewSlotScheduler.Effect != AppResources.txtDynamicScene)
                    {
                        Error = false;
                        OpenAlertPopup(AppResources.txtAttention, AppResources.txtScheduleDestSelectionError, false);
                    }
                }
                else
                {
                    Error = false;
                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtScheduleWhereSectionSelectionError, false);
                }

                return Error;
            }
            catch (Exception)
            {
                // Any exception counts as a failed check, so the save does not run.
                return false;
            }
        }

        /// <summary>
        /// Pads 0 to 9 to two digits for time parts; any other value is returned as plain text, so
        /// 12 stays "12".
        /// </summary>
        string AddZero(int number)
        {
            try
            {
                switch(number)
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
            catch(Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Finds a dynamic scene by name among the scenes of each lamp's first driver in the
        /// current network and returns the first match; no match or an exception gives null.
        /// </summary>
        DynamicScene GetDynamicSceneFromName(string SceneSelected)
        {
            try
            {
                List<LampDetails> TemporaryListLamp = App.CurrentConfiguration.GetLampsInNetwork();
                foreach (LampDetails lamp in TemporaryListLamp)
                {
                    for (int index = 0; index < lamp.ListLampDrivers[0].ListDriverDynamicScenes.Count; index++)
                    {
                        if (lamp.ListLampDrivers[0].ListDriverDynamicScenes[index].BllNameScene == SceneSelected)
                        {
                            return lamp.ListLampDrivers[0].ListDriverDynamicScenes[index];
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
        /// Copies a slot field by field into a new SlotScheduler with new destination and weekday
        /// lists, so changing the copy's lists leaves the source untouched. The title fields are
        /// set from resources instead of copied. Any exception, such as a null list in the source,
        /// returns null.
        /// </summary>
        SlotScheduler FillSlotScheduler(SlotScheduler slot)
        {
            try
            {
                SlotScheduler TempSlot = new SlotScheduler();
                TempSlot.IdNetwork = slot.IdNetwork;
                TempSlot.TitleTimeStart = AppResources.txtTimeStart;
                TempSlot.TitleTimeEnd = AppResources.txtTimeEnd;
                TempSlot.TitleDestination = AppResources.txtWhere;
                TempSlot.TitleLightValue = AppResources.txtEffect;
                TempSlot.DayCode = slot.DayCode;
                TempSlot.TimeStart = slot.TimeStart;
                TempSlot.TimeEnd = slot.TimeEnd;
                TempSlot.Destination = slot.Destination;
                TempSlot.LightValue = slot.LightValue;
                TempSlot.LightName = slot.LightName;
                TempSlot.BackgroundSlot = slot.BackgroundSlot;
                TempSlot.strDestination = slot.strDestination;
                TempSlot.IsDeletable = slot.IsDeletable;
                TempSlot.SpecificDate = slot.SpecificDate;
                TempSlot.Effect = slot.Effect;
                TempSlot.EffectValue = slot.EffectValue;
                TempSlot.EnableDisable = slot.EnableDisable;
                TempSlot.EnableExternalCommands = slot.EnableExternalCommands;
                TempSlot.IDSlot = slot.IDSlot;
                TempSlot.IsVisible = slot.IsVisible;
                // New destination objects are created, so editing an entry of the copy does not
                // change the source's entry.
                TempSlot.DestinationList = new List<SlotSchedulerDestination>();
                foreach (SlotSchedulerDestination TempDest in slot.DestinationList)
                {
                    SlotSchedulerDestination Destination = new SlotSchedulerDestination();
                    Destination.IdNetwork = TempDest.IdNetwork;
                    Destination.GroupName = TempDest.GroupName;
                    TempSlot.DestinationList.Add(Destination);
                }
                TempSlot.WeekDayList = new List<string>();
                foreach (string WeekDay in slot.WeekDayList)
                {
                    TempSlot.WeekDayList.Add(WeekDay);
                }
                return TempSlot;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first-driver address of the first lamp in the current network whose name
        /// equals the destination name; a destination of another network or an unknown name gives
        /// an empty string.
        /// </summary>
        string GetLampBllAddress(SlotSchedulerDestination Destination)
        {
            try
            {
                if (Destination.IdNetwork == App.CurrentConfiguration.IDNetwork)
                {
                    foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        if (Destination.GroupName == Lamp.LampName)
                        {
                            return Lamp.ListLampDrivers[0].BllAddress;
                        }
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
        /// Puts the page into its connection error state: closes the loading popup, drops the
        /// connection task so the next attempt starts fresh, shows the error text and Retry, hides
        /// the details and disables Save.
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
                GridDetails.IsVisible = false;
                NavigationBar.IsSaveEnabled = false;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Pushes a loading popup with the given text unless one is already tracked, so repeated
        /// calls during a save do not stack popups.
        /// </summary>
        private async Task OpenLoadingPopup(string strText = "")
        {
            try
            {
                if (LoadingPopup == null)
                {
                    if (strText != "")
                    {
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, strText);
                    }
                    else
                    {
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, "");
                    }
                    await Navigation.PushPopupAsync(LoadingPopup);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Pops the top popup only if this page opened a loading popup, then clears the reference
        /// so a new one can be opened.
        /// </summary>
        private async Task CloseLoadingPopup()
        {
            try
            {
                if (LoadingPopup != null)
                {
                    await Navigation.PopPopupAsync();
                    LoadingPopup = null;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows an alert; Alert is set back to null after the push completes, so a later alert can
        /// be shown.
        /// </summary>
        private async void OpenAlertPopup(string strTitle, string strMessage, bool returnValue)
        {
            try
            {
                if (Alert == null)
                {
                    Alert = new AlertPopup(strTitle, strMessage, false, returnValue, false);
                    await Navigation.PushPopupAsync(Alert);
                    Alert = null;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Parses the dimmer value as an integer to drop leading zeros: "050" gives "50", and text
        /// that is not a number gives an empty string.
        /// </summary>
        string GetDimmerValue(string value)
        {
            try
            {
                int TempValue = Convert.ToInt32(value);
                return TempValue.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Starts from the generic static scene label followed by the ID, then scans the scenes of
        /// each lamp's first driver for that ID. A lamp without it, or a name different from the
        /// first one found, keeps the generic label. When the scan ends with IsTheSame still true
        /// and a name found, that name is used instead. Any exception gives an empty string.
        /// </summary>
        string GetSceneNameFromId(int SceneId)
        {
            string TemporaryName = "";
            try
            {
                switch (SceneId)
                {
                    case 1:
                        TemporaryName = AppResources.txtStaticScene + " 1";
                        break;
                    case 2:
                        TemporaryName = AppResources.txtStaticScene + " 2";
                        break;
                    case 3:
                        TemporaryName = AppResources.txtStaticScene + " 3";
                        break;
                    default:
                        TemporaryName = AppResources.txtStaticScene + " " + SceneId.ToString();
                        break;
                }
                int i;
                string Temp = "";
                Boolean IsTheSame = true;
                Boolean bFound = false;
                // Every lamp in the current network takes part, so the name is replaced only if
                // each of them has the scene ID.
                List<LampDetails> ListOfLights = App.CurrentConfiguration.GetLampsInNetwork();
                foreach (LampDetails lamp in ListOfLights)
                {
                    bFound = false;
                    for (i = 0; i < lamp.ListLampDrivers[0].ListDriverScenes.Count; i++)
                    {
                        if (lamp.ListLampDrivers[0].ListDriverScenes[i].BllIdScene == SceneId)
                        {
                            bFound = true;
                            if (Temp == "")
                            {
                                Temp = lamp.ListLampDrivers[0].ListDriverScenes[i].BllNameScene;
                                break;
                            }
                            if (Temp != lamp.ListLampDrivers[0].ListDriverScenes[i].BllNameScene)
                            {
                                IsTheSame = false;
                                break;
                            }
                        }
                    }
                    if (bFound)
                    {
                        if (Temp != lamp.ListLampDrivers[0].ListDriverScenes[i].BllNameScene)
                        {
                            IsTheSame = false;
                            break;
                        }
                    }
                    else
                    {
                        IsTheSame = false;
                    }
                }

                if (IsTheSame && Temp != "")
                {
                    TemporaryName = Temp;
                }
            }
            catch (Exception)
            {
                TemporaryName = "";
            }

            return TemporaryName;
        }

        /// <summary>
        /// Returns the ID of the first dynamic scene with that name plus 10, so ID 3 gives 13; no
        /// match or an exception gives 0.
        /// </summary>
        int GetDynamicSceneIdFromName(string SceneSelected)
        {
            try
            {
                List<LampDetails> TemporaryListLamp = App.CurrentConfiguration.GetLampsInNetwork();
                foreach (LampDetails lamp in TemporaryListLamp)
                {
                    for (int index = 0; index < lamp.ListLampDrivers[0].ListDriverDynamicScenes.Count; index++)
                    {
                        if (lamp.ListLampDrivers[0].ListDriverDynamicScenes[index].BllNameScene == SceneSelected)
                        {
                            return lamp.ListLampDrivers[0].ListDriverDynamicScenes[index].BllIdScene + 10;
                        }
                    }
                }
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Opens a choice dialog unless one is pending; AlertChoose stays set until
        /// App_EndOperation receives the answer.
        /// </summary>
        private async void OpenAlertChoosePopup(string strTitle, string strMessage, string strAcceptText, string strCancelText)
        {
            try
            {
                if (AlertChoose == null)
                {
                    AlertChoose = new AlertChoosePopup(strTitle, strMessage, strAcceptText, strCancelText);
                    await Navigation.PushPopupAsync(AlertChoose);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Collects the bracketed IDs of slots in CurrentSlot's day segment that match one
        /// destination, CurrentSlot's light code and its start and end times. It relies on the
        /// fixed fragment layout: in "#d07:00a07:01z005d050[&lt;id&gt;", characters 2 to 6 are the
        /// start, 8 to 12 the end, 17 to 20 the light code, and the text after '[' is the ID. It
        /// returns an empty list when nothing matches.
        /// </summary>
        List<string> GetIDSlot(string LampName, bool IsHolidays = false)
        {
            try
            {
                List<string> TempList = new List<string>();
                string[] _StringSplitter00 = null;
                if (IsHolidays)
                {
                    _StringSplitter00 = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays.Split('|');
                }
                else
                {
                    _StringSplitter00 = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split('|');
                }
                for (int index = 0; index < _StringSplitter00.Length; index++)
                {
                    // Only segments containing CurrentSlot.DayCode are searched.
                    if (_StringSplitter00[index].Contains(CurrentSlot.DayCode))
                    {
                        string[] arrSplitSlots = _StringSplitter00[index].Split(']');
                        List<string> listStrSlots = new List<string>();
                        if (arrSplitSlots.Length > 0)
                        {
                            for (int i = 0; i < arrSplitSlots.Length; i++)
                            {
                                if (arrSplitSlots[i] != "#!")
                                {
                                    if (arrSplitSlots[i].Contains("calendar"))
                                    {
                                        arrSplitSlots[i] = arrSplitSlots[i].Substring(12);
                                    }
                                    else if(arrSplitSlots[i].Contains("holidays"))
                                    {
                                        // A holiday header is "!#holidays:" plus eight date digits
                                        // plus '#', 20 characters; cutting it and putting back '#'
                                        // gives the same "#d..." layout as weekday slots.
                                        arrSplitSlots[i] = "#" + arrSplitSlots[i].Substring(20);
                                    }
                                    listStrSlots.Add(arrSplitSlots[i]);
                                }
                            }
                            // Group destinations are matched on "z" plus the three-digit group ID,
                            // and all others on "z" plus the lamp code from
                            // GetAddressInHexFromLampName.
                            if (CurrentSlot.strDestination.Contains(AppResources.txtGroups) || CurrentSlot.strDestination.Contains(AppResources.txtGroup))
                            {                                
                                foreach (string splitSlot in listStrSlots)
                                {
                                    if (splitSlot.Contains("z" + GetAddressForGroup(LampName)) && splitSlot.Substring(17, 4) == CurrentSlot.LightValue)
                                    {
                                        // A start longer than 13 characters is compared from index
                                        // 13 on, the same trimming used elsewhere on this page.
                                        if (CurrentSlot.TimeStart.Length > 13)
                                        {
                                            if (splitSlot.Substring(2, 5) == CurrentSlot.TimeStart.Substring(13) &&
                                                splitSlot.Substring(8, 5) == CurrentSlot.TimeEnd)
                                            {
                                                // The piece ends just before ']', so the text after
                                                // '[' is the whole ID.
                                                TempList.Add(splitSlot.Split('[')[1]);
                                            }
                                        }
                                        else
                                        {
                                            if (splitSlot.Substring(2, 5) == CurrentSlot.TimeStart &&
                                                splitSlot.Substring(8, 5) == CurrentSlot.TimeEnd)
                                            {
                                                TempList.Add(splitSlot.Split('[')[1]);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (string splitSlot in listStrSlots)
                                {
                                    if (splitSlot.Contains("z" + GetAddressInHexFromLampName(LampName)) && splitSlot.Substring(17, 4) == CurrentSlot.LightValue)
                                    {
                                        if (CurrentSlot.TimeStart.Length > 13)
                                        {
                                            if (splitSlot.Substring(2, 5) == CurrentSlot.TimeStart.Substring(13) &&
                                                splitSlot.Substring(8, 5) == CurrentSlot.TimeEnd)
                                            {
                                                TempList.Add(splitSlot.Split('[')[1]);
                                            }
                                        }
                                        else
                                        {
                                            if (splitSlot.Substring(2, 5) == CurrentSlot.TimeStart &&
                                                splitSlot.Substring(8, 5) == CurrentSlot.TimeEnd)
                                            {
                                                TempList.Add(splitSlot.Split('[')[1]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return TempList;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Group ID of the current configuration on three digits, for example 7 gives "007"; an
        /// exception gives an empty string.
        /// </summary>
        string GetAddressForGroup(string GroupName)
        {
            try
            {
                return App.CurrentConfiguration.GetGroupIdDec(GroupName).ToString("D3");
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns a lamp's driver address, read as hexadecimal, plus 100 as decimal text: "1A"
        /// gives 26 + 100 = "126". The whole-network label gives "000" and an unknown lamp gives
        /// "0". For a lamp with several drivers, the last driver checked sets the value.
        /// </summary>
        string GetAddressInHexFromLampName(string LampName)
        {
            try
            {
                int iTemp = 0;
                if (LampName != AppResources.txtWholeNetwork)
                {
                    foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails LampDriver in Lamp.ListLampDrivers)
                        {
                            if(Lamp.LampName == LampName)
                            {
                                iTemp = Convert.ToInt32(LampDriver.BllAddress, 16);
                                iTemp = iTemp + 100;
                            }
                        }
                    }
                }
                else if(LampName == AppResources.txtWholeNetwork)
                {
                    return "000";
                }
                return iTemp.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// String form of AddZero: "0" to "9" get a leading zero and anything else is returned
        /// unchanged, so "12" and "2024" stay as they are.
        /// </summary>
        string PutZeroInFrontOfNumber(string number)
        {
            try
            {
                switch (number)
                {
                    case "0":
                        return "00";
                    case "1":
                        return "01";
                    case "2":
                        return "02";
                    case "3":
                        return "03";
                    case "4":
                        return "04";
                    case "5":
                        return "05";
                    case "6":
                        return "06";
                    case "7":
                        return "07";
                    case "8":
                        return "08";
                    case "9":
                        return "09";
                    default:
                        return number;
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Rewrites the When label with the start time and the specific date as dd/MM/yyyy, and
        /// turns off external commands on the working slot.
        /// </summary>
        void CheckIfTimeEndCanBeShowned()
        {
            try
            {
                App.NewSlotScheduler.EnableExternalCommands = false;
                // A start longer than HH:mm is shown from index 13 on.
                if (App.NewSlotScheduler.TimeStart.Length > 5)
                {
                    lblWhen.Text = AppResources.txtSelectedTime + " " + App.NewSlotScheduler.TimeStart.Substring(13) + "\r\n" +
                                    AppResources.txtSelectedPeriod + " " + PutZeroInFrontOfNumber(App.NewSlotScheduler.SpecificDate.Day.ToString()) + "/" +
                                    PutZeroInFrontOfNumber(App.NewSlotScheduler.SpecificDate.Month.ToString()) + "/" +
                                    App.NewSlotScheduler.SpecificDate.Year.ToString();
                }
                else
                {
                    lblWhen.Text = AppResources.txtSelectedTime + " " + App.NewSlotScheduler.TimeStart + "\r\n" +
                                    AppResources.txtSelectedPeriod + " " + PutZeroInFrontOfNumber(App.NewSlotScheduler.SpecificDate.Day.ToString()) + "/" +
                                    PutZeroInFrontOfNumber(App.NewSlotScheduler.SpecificDate.Month.ToString()) + "/" +
                                    App.NewSlotScheduler.SpecificDate.Year.ToString();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Starts the display connection: clears the error view, shows the loading popup, empties
        /// both queues and sets CONN_STATE_DEFAULT, so a successful connection only reveals the
        /// details and sends nothing.
        /// </summary>
        public async void InitDraderex()
        {
            try
            {
                lblMsgError.Text = "";
                lblMsgError.IsVisible = false;
                btnRetry.IsVisible = false;
                if (IsRemote)
                {
                    await OpenLoadingPopup(AppResources.txtConnectingRemoteBll);
                }
                else
                {
                    await OpenLoadingPopup(AppResources.txtConnectingBll);
                }
                ListTopics = "";
                ListCommands = "";
                ConnectionState = CONN_STATE_DEFAULT;
                TryToMqttConnect();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Either starts a new connection attempt or, when one is tracked, moves a pending save
        /// forward. With CONN_STATE_DEFAULT or no task it runs MqttConnecting on a background task,
        /// with the timeout timer for local connections. Otherwise, with commands queued on the
        /// same network it raises EventMqttConnected so App_EndOperation sends them. With nothing
        /// queued it closes the loading popup, sets CONN_STATE_OK and shows the completion alert or
        /// the failed networks.
        /// </summary>
        private async void TryToMqttConnect()// Gestisce la connessione MQTT autonomamente
        {
            try
            {
                if (ConnectionState == CONN_STATE_DEFAULT || MqTTConnectionTask == null)
                {
                    // Remote connections get no local timeout; only the result of ConnectMQTT
                    // decides.
                    if (!IsRemote) //Tempo massimo da assegnare per la connessione MQTT
                    {
                        TimeoutMqttConnectionCounter = 0;
                        // The timer is registered under this page's ClassId, which the tick
                        // handler and every stop call check.
                        App.StartTimer(tick_TimeoutDriverConnect, ClassId);
                    }
                    // The connect call runs off the UI thread, and its result comes back as an
                    // event raised by MqttConnecting.
                    MqTTConnectionTask = new Task(() =>
                    {
                        MqttConnecting();
                    });
                    MqTTConnectionTask.Start();
                }
                else// In questo caso tenta l'invio/ripetizione del messaggio
                {
                    NetworkInfo TempNetwork;
                    Boolean IsConnectedNetwork = false;
                    int NullClasses = 0;
                    TempNetwork = App.CurrentConfiguration;
                    // Same network and commands pending: the existing connection is reused by
                    // raising the connected event instead of reconnecting.
                    if (CurrentNetwork.IDNetwork == TempNetwork.IDNetwork && ListCommands != "")
                    {
                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttConnected);
                        App.RaiseEvent(this, Event);
                        IsConnectedNetwork = true;
                    }

                    if (!IsConnectedNetwork)
                    {
                        if (ListCommands != "")
                        {
                            // The user switched network, so the send target follows the current
                            // configuration and a new connection is opened for it.
                            CurrentNetwork = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork);
                            if (!IsRemote)
                            {
                                TimeoutMqttConnectionCounter = 0;
                                App.StartTimer(tick_TimeoutDriverConnect, ClassId);
                            }
                            MqTTConnectionTask = new Task(() =>
                            {
                                MqttConnecting();
                            });
                            MqTTConnectionTask.Start();
                        }
                        else
                        {
                            NullClasses++;
                        }
                    }
                    // NullClasses reaches 1 only when nothing is left to send, which marks the end
                    // of the save.
                    if (NullClasses == 1)
                    {
                        await CloseLoadingPopup();
                        if (ListNetworkError != "")
                        {
                            // ConnectionState becomes CONN_STATE_OK whether or not a network
                            // failed; the alert text tells the two outcomes apart.
                            ConnectionState = CONN_STATE_OK;
                            // The failure alert lists the failed network names after the error
                            // text, and then the list is emptied.
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtMqttSendingError + ListNetworkError, false, true, false);
                            await Navigation.PushPopupAsync(Alert);
                            ListNetworkError = "";
                        }
                        else
                        {
                            ConnectionState = CONN_STATE_OK;
                            Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtGwDataSendComplete, false, true, false);
                            await Navigation.PushPopupAsync(Alert);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sends one queued command per call. After a 600 ms pause it publishes the first command
        /// on its topic, trims both from the queues and raises EventMqttResponse, whose handler
        /// calls back here. When the queue is empty it calls TryToMqttConnect to report the
        /// outcome. Example: with ListTopics "topic;" and one calendar text in ListCommands, one
        /// call sends it and empties ListCommands, and the response event then leads to the
        /// completion alert.
        /// </summary>
        private async Task TryToMqttSendCommand()
        {
            try
            {
                // While only connecting for display nothing is sent.
                if (ConnectionState != CONN_STATE_DEFAULT)
                {
                    NetworkInfo TempNetwork;
                    TempNetwork = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork);
                    if (ListCommands != "") // Se ci sono comandi da inviare
                    {
                        // Commands are sent only while the user is still on the network they were
                        // built for.
                        if (CurrentNetwork.IDNetwork == TempNetwork.IDNetwork)
                        {
                            string[] strCommands = ListCommands.Split(';');
                            string[] strTopics = ListTopics.Split(';');
                            int i = 0;
                            while (strCommands[i] != "")
                            {
                                await Task.Delay(600);
                                // A failed publish records the network name and drops the whole
                                // remaining queue.
                                if (!App.MqttService.SendMessage(strTopics[i], strCommands[i]))
                                {
                                    ListNetworkError = ListNetworkError + "\n" + CurrentNetwork.NetworkName;
                                    ListCommands = "";
                                    ListTopics = "";
                                    break;
                                }
                                // The sent text is cut from the front of each queue; the ';' after
                                // the topic remains, so "topic;" becomes ";".
                                ListTopics = ListTopics.Remove(0, strTopics[i].Length);
                                ListCommands = ListCommands.Remove(0, strCommands[i].Length);
                                Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttResponse);
                                Event.Data = "";
                                App.RaiseEvent(this, Event);
                                // Leaves after one publish; the raised response event drives the
                                // next step.
                                break;
                            }
                        }
                    }
                    else if (CurrentNetwork.IDNetwork == TempNetwork.IDNetwork)
                    {
                        // Nothing left to send on the same network, so TryToMqttConnect reports
                        // the outcome and closes the popup.
                        TryToMqttConnect();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// When can be edited once its edit icon shows. In edit mode the When page gets the working
        /// slot; for a new rule it gets the slot only if a start and a day or date are already
        /// chosen, otherwise an empty page opens.
        /// </summary>
        async void BoxView_GridWhen_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgEditWhen.IsVisible)
                {
                    // The grid fades out and back in as tap feedback before navigating.
                    await GridWhen.FadeTo(0.25, 125, Easing.CubicIn);
                    await Task.Delay(100);
                    await GridWhen.FadeTo(1, 125, Easing.CubicIn);
                    if (IsEditMode)
                    {
                        await Navigation.PushAsync(new ScheduleWhenPage(App.NewSlotScheduler, true, false));
                    }
                    else
                    {
                        if (App.NewSlotScheduler.TimeStart != "")
                        {
                            if (App.NewSlotScheduler.WeekDayList.Count > 0 || App.NewSlotScheduler.SpecificDate != DateTime.MinValue)
                            {
                                await Navigation.PushAsync(new ScheduleWhenPage(App.NewSlotScheduler, false, true));
                            }
                            else
                            {
                                await Navigation.PushAsync(new ScheduleWhenPage());
                            }
                        }
                        else
                        {
                            await Navigation.PushAsync(new ScheduleWhenPage());
                        }
                    }
                }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Where can be edited once When is complete. A dynamic scene fixes its own destination, so
        /// an alert explains that instead of opening the menu.
        /// </summary>
        async void BoxView_GridWhere_Tapped(object sender,  EventArgs e)
        {
            try
            {
                if (imgEditWhere.IsVisible)
                {
                    await GridWhere.FadeTo(0.25, 125, Easing.CubicIn);
                    await Task.Delay(100);
                    await GridWhere.FadeTo(1, 125, Easing.CubicIn);
                    if (App.NewSlotScheduler.Effect != AppResources.txtDynamicScene)
                    {
                        // The three destination kinds; the chosen one returns as an EventMenuPopup
                        // event.
                        OptionsPopup = new OptionsMenuPopup(new List<string>
                            {
                                AppResources.txtDynamicSceneLamp,
                                AppResources.txtDynamicSceneGroup,
                                AppResources.txtDynamicSceneNwk
                            }, AppResources.txtSelectSchedulerDestination.ToUpper()
                                , AppResources.txtCancel);
                        await Navigation.PushPopupAsync(OptionsPopup);
                    }
                    else
                    {
                        OpenAlertPopup(AppResources.txtAttention, AppResources.txtDestinationAlreadySetDueToDynamicScene, false);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// What can be edited once Where is complete. The What page gets the working slot in edit
        /// mode or when an effect and value already exist; otherwise it opens empty.
        /// </summary>
        async void BoxView_GridWhat_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgEditWhat.IsVisible)
                {
                    await GridWhat.FadeTo(0.25, 125, Easing.CubicIn);
                    await Task.Delay(100);
                    await GridWhat.FadeTo(1, 125, Easing.CubicIn);
                    if (IsEditMode)
                    {
                        await Navigation.PushAsync(new ScheduleWhatPage(App.NewSlotScheduler, true));
                    }
                    else
                    {
                        if (App.NewSlotScheduler.Effect != "" && App.NewSlotScheduler.EffectValue != "")
                        {
                            await Navigation.PushAsync(new ScheduleWhatPage(App.NewSlotScheduler, true));
                        }
                        else
                        {
                            await Navigation.PushAsync(new ScheduleWhatPage());
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Timer callback: the timeout check is moved to the main thread, and the callback returns
        /// whatever App.CheckTimerEnd reports.
        /// </summary>
        public bool tick_TimeoutDriverConnect()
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
        /// Counts ticks while this page is registered with the timer. The counter is checked before
        /// it is incremented, so with a limit of 10 the failure fires on the twelfth tick, provided
        /// the task is still tracked. It then drops the task, stops the timer and raises
        /// EventMqttFailed.
        /// </summary>
        private void CheckTimeoutConnect()
        {
            // Ticks that arrive after this page's timer was stopped do nothing.
            if (App.Timersubscribers.Contains(ClassId))
            {
                try
                {
                    if (TimeoutMqttConnectionCounter > TIMEOUT_CONNECTION_SEC && MqTTConnectionTask != null) // Se è andato in timeout e la task è viva
                    {
                        MqTTConnectionTask = null; // Termina la task personalmente
                        if (App.Timersubscribers.Contains(ClassId)) // ed arresta il timer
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
        /// Runs on the connection task: connects to the address from GetIpToConnectTo, stops this
        /// page's timeout timer on both outcomes, and raises EventMqttConnected or EventMqttFailed.
        /// </summary>
        protected void MqttConnecting()// Manda e gestisce la richiesta di connessione
        {
            try
            {
                // GetIpToConnectTo returns an empty string when the gateway mix fits neither of
                // its cases, and that value is passed to ConnectMQTT unchanged.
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
        /// Records a failure of CurrentNetwork and decides whether to stop. The name is appended to
        /// ListNetworkError and its non-empty lines are counted; exactly one means this is the
        /// first recorded failure, so the queues are cleared and true is returned. With more, the
        /// target moves to the current configuration if it is another network not yet listed, or
        /// the queues are cleared if it is the same network, and false lets the caller try again.
        /// Any exception returns true.
        /// </summary>
        private Boolean IsLastConnectionError() // Controlla quanti errori di sincronizzazione ci sono stati
        {
            int index = 0;
            string CurrentIDNetwork = "";
            try
            {
                index = 0;
                ListNetworkError = ListNetworkError + "\n" + CurrentNetwork.NetworkName;
                CurrentIDNetwork = CurrentNetwork.IDNetwork;
                // Example: "" becomes "\nNet A", which splits into "" and "Net A", one non-empty
                // line, so true is returned.
                string[] StringSplitter = ListNetworkError.Split('\n');
                foreach (var word in StringSplitter)
                {
                    if (word != "")
                    {
                        index++;
                    }
                }
                if (index == 1)
                {
                    ListTopics = "";
                    ListCommands = "";
                    return true;
                }
                NetworkInfo TempNetwork = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork);
                // A different current network not yet listed becomes the new target, so the retry
                // goes to it.
                if (CurrentNetwork.IDNetwork != TempNetwork.IDNetwork && !ListNetworkError.Contains(TempNetwork.NetworkName))
                {
                    CurrentNetwork = TempNetwork;
                }
                else if (CurrentIDNetwork == TempNetwork.IDNetwork)
                {
                    ListTopics = "";
                    ListCommands = "";
                }
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Counts drivers in the current network whose short name contains MGW; GetIpToConnectTo
        /// uses the count to choose the gateway address.
        /// </summary>
        private int GetNumberOfMiniGwInNetwork()
        {
            try
            {
                int Counter = 0;
                if (App.CurrentConfiguration != null)
                {
                    foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails LampDriver in Lamp.ListLampDrivers)
                        {
                            // Contains rather than equality, so any short name with MGW in it is
                            // counted.
                            if (LampDriver.BllSName.Contains("MGW"))
                            {
                                Counter = Counter + 1;
                            }
                        }
                    }
                }
                return Counter;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Counts drivers in the current network whose short name contains GTW, the second count
        /// GetIpToConnectTo needs.
        /// </summary>
        private int GetNumberOfOldGwInNetwork()
        {
            try
            {
                int Counter = 0;
                if (App.CurrentConfiguration != null)
                {
                    foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails LampDriver in Lamp.ListLampDrivers)
                        {
                            if (LampDriver.BllSName.Contains("GTW"))
                            {
                                Counter = Counter + 1;
                            }
                        }
                    }
                }
                return Counter;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the first lamp of the current network that has a driver whose short name
        /// contains the text, or null.
        /// </summary>
        private LampDetails GetLampBySname(string strSname)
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
        /// Chooses the address to connect to from the gateway counts. Exactly one MGW and no GTW
        /// gives that lamp's DHCP address; the settings value is returned only when it is the same
        /// address. Exactly one GTW and no MGW gives the configured old-gateway address. Any other
        /// mix, such as two MGW drivers or one of each, gives an empty string.
        /// </summary>
        private string GetIpToConnectTo()
        {
            try
            {
                if (GetNumberOfMiniGwInNetwork() == 1 && GetNumberOfOldGwInNetwork() == 0)
                {
                    if (GetLampBySname("MGW").DCHPIpAddress == App.Settings.IPAddressNewGateway)
                    {
                        return App.Settings.IPAddressNewGateway;
                    }
                    else
                    {
                        return GetLampBySname("MGW").DCHPIpAddress;
                    }
                }
                else if (GetNumberOfMiniGwInNetwork() == 0 && GetNumberOfOldGwInNetwork() == 1)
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
    }
}
