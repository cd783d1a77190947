/*
 * Lets the user edit one scheduler slot: a start and end time, a weekday, a lighting effect that
 * is a dimmer level, a static scene or a dynamic scene, and a list of destinations. The
 * constructor fills the controls either with defaults for a new rule or by parsing the selected
 * SlotScheduler's time strings, day code and light value. OnAppearing subscribes the page to
 * App.EndOperation, the navigation bar buttons and the MQTT service, and OnDisappearing removes
 * those same subscriptions, so the two must stay paired. Popup results and MQTT connection events
 * both arrive through App_EndOperation. It updates the selected effect and enables Save, and
 * depending on ConnectionState it either reveals the details grid or continues the command
 * exchange.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using static Draderex.App;

namespace Draderex
{
    public partial class SlotSchedulerDetailsPage : ContentPage
    {
        EndOperationEventArgs Event;
        AlertPopup Alert;
        /// <summary>
        /// Non-null while a choice popup opened by the Previous button is pending; App_EndOperation
        /// clears it when a choice arrives.
        /// </summary>
        AlertChoosePopup AlertChoose;
        LoadingPopupPage LoadingWaitIndicatorPage;
        /// <summary>
        /// True while the loading popup is treated as shown; it is cleared before PopAllPopupAsync
        /// so the popup stack is dismissed once per display.
        /// </summary>
        bool bLoadingPopupEnabled = false;
        /// <summary>
        /// Reset to zero whenever this page's subscriber timer is stopped.
        /// </summary>
        int TimeoutMqttConnectionCounter = 0;
        int TIMEOUT_CONNECTION_SEC = 10;                // [10 sec.]
        int TimeoutMqttCommunicationCounter = 0;
        int TIMEOUT_COMMUNICATION_SEC = 3;              // [3 sec.]
        Task MqTTConnectionTask = null;
        /// <summary>
        /// Compared against the three CONN_STATE_* values; while it is CONN_STATE_DEFAULT a
        /// connected event only reveals the details grid, and any other value makes MQTT events
        /// continue through TryToMqttSendCommand.
        /// </summary>
        int ConnectionState = 0;
        int CONN_STATE_DEFAULT = 0;
        int CONN_STATE_WAIT = 1;
        int CONN_STATE_OK = 2;
        bool IsRemote = false;
        TimeSpan TimeSpanStart;
        TimeSpan TimeSpanEnd;
        /// <summary>
        /// Three-digit, zero-padded value strings, e.g. dimmer "050" for a 50% label and scene
        /// "001" for the first static scene.
        /// </summary>
        string strDimmerValue;
        string strSceneValue;
        NetworkInfo CurrentNetwork;
        string ListNetworkError = "";
        string ListSlotNwkGlobal = "";
        string ListCommands = "";
        string ListTopics = "";
        /// <summary>
        /// Holds the day taken from the edited slot's day code, and stays empty for a new rule.
        /// </summary>
        List<string> ListDaysWeek = null;
        List<SlotSchedulerDestination> SlotDestinationList = null;
        /// <summary>
        /// Set to the same list instance as SlotDestinationList in the constructor, not to a copy,
        /// so both names see the same entries.
        /// </summary>
        List<SlotSchedulerDestination> TemporaryDestinationList = null;
        List<SlotScheduler> SlotSchedulerList = null;
        SlotScheduler SlotSchedulerSelected = null;
        /// <summary>
        /// Filled when the dynamic scene popup returns a name matching a driver's dynamic scene;
        /// cleared, along with isDynamicSceneDestination, when a static scene or dimmer level is
        /// chosen.
        /// </summary>
        DynamicScene TemporaryDynamicScene = null;
        bool isDynamicSceneDestination;

        // CONSTRUCTOR -------------------------------------------------
        public SlotSchedulerDetailsPage(string Title, SlotScheduler SlotSelected = null, bool IsRemoteConnection = false)
        {
            // Must run first, since every control referenced below is created by the XAML.
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                // The footer row gets 20 units only on the iPhone X model; Android and other iOS
                // models use 0.
                if (Device.RuntimePlatform == Device.Android)
                {
                    FooterGridRow.Height = 0;
                }
                else if (IosModel == ModelsIos.Iphone_X)
                {
                    FooterGridRow.Height = 20;
                }
                else
                {
                    FooterGridRow.Height = 0;
                }
                // The title passed in also drives later behaviour: OnAppearing enables Save at
                // once when it equals txtNewSchedulerRule.
                NavigationBar.Title = Title;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                NavigationBar.IsSaveVisible = true;
                // Save starts disabled; choosing an effect in a popup enables it, and so does
                // OnAppearing as described there.
                NavigationBar.IsSaveEnabled = false;
                SlotSchedulerSelected = SlotSelected;
                IsRemote = IsRemoteConnection;

                btnRetry.Text = " " + AppResources.txtRetry + " ";
                lblWhere.Text = AppResources.txtWhere;
                // Each weekday label uses the first three characters of its localized name; a name
                // shorter than three characters would throw and end setup in the catch below.
                lblMon.Text = AppResources.txtMonday.Substring(0, 3);
                lblTue.Text = AppResources.txtTuesday.Substring(0, 3);
                lblWed.Text = AppResources.txtWednesday.Substring(0, 3);
                lblThu.Text = AppResources.txtThursday.Substring(0, 3);
                lblFri.Text = AppResources.txtFriday.Substring(0, 3);
                lblSat.Text = AppResources.txtSaturday.Substring(0, 3);
                lblSun.Text = AppResources.txtSunday.Substring(0, 3);
                lblTitleStart.Text = AppResources.txtTimeStart;
                lblTitleEnd.Text = AppResources.txtTimeEnd;
                lblTitleEffect.Text = AppResources.txtEffect;
                lblTitleDimmer.Text = AppResources.txtTitleDimmer.ToUpper();
                lblTitleScene.Text = AppResources.txtStaticScene1.ToUpper();
                lblTitleDynamicScene.Text = AppResources.titleDynamicScenes.ToUpper();

                // A null slot means a new rule: the whole day from 00:00 to 23:59, no weekday, no
                // destinations, and the dimmer effect at 100% selected.
                if (SlotSchedulerSelected == null)
                {
                    TimeSpanStart = new TimeSpan(0, 0, 0);
                    TimeSpanEnd = new TimeSpan(23, 59, 0);
                    TimeStart.Time = TimeSpanStart;
                    TimeEnd.Time = TimeSpanEnd;
                    ListDaysWeek = new List<string>();
                    SlotDestinationList = new List<SlotSchedulerDestination>();
                    TemporaryDestinationList = SlotDestinationList;
                    lblDimmer.Text = "100%";
                    // Strips the trailing percent sign and reformats as three digits: "100%" ->
                    // "100" -> 100 -> "100"; a label of "7%" would give "007".
                    strDimmerValue = Convert.ToUInt16(lblDimmer.Text.Substring(0, lblDimmer.Text.Length - 1)).ToString("D3");
                    lblScene.Text = AppResources.txtStaticScene + " " + (1).ToString();
                    strSceneValue = (1).ToString("D3");
                    lblDynamicScene.Text = AppResources.titleDynamicScenes;
                    GridDimmer.BackgroundColor = Color.FromHex("#88FFFFFF");
                    imgDimmer.Source = (FileImageSource)ImageSource.FromFile("check.png");
                    imgEditDimmer.IsVisible = true;
                    lblDimmer.IsVisible = true;
                }
                else
                {
                    // TimeStart and TimeEnd are read as "HH:mm": characters 0-1 are the hour and
                    // 3-4 the minutes, so "07:30" becomes 7 h 30 min and "23:05" becomes 23 h 5
                    // min.
                    Int16 Hour = Convert.ToInt16(SlotSchedulerSelected.TimeStart.Substring(0, 2));
                    Int16 Minutes = Convert.ToInt16(SlotSchedulerSelected.TimeStart.Substring(3, 2));
                    TimeSpanStart = new TimeSpan(Hour, Minutes, 0);
                    Hour = Convert.ToInt16(SlotSchedulerSelected.TimeEnd.Substring(0, 2));
                    Minutes = Convert.ToInt16(SlotSchedulerSelected.TimeEnd.Substring(3, 2));
                    TimeSpanEnd = new TimeSpan(Hour, Minutes, 0);
                    TimeStart.Time = TimeSpanStart;
                    TimeEnd.Time = TimeSpanEnd;
                    ListDaysWeek = new List<string>();
                    // The character at index 11 of DayCode is read as the weekday number; it both
                    // fills ListDaysWeek through GetDay and highlights the matching grid via
                    // SelectWeekDay.
                    ListDaysWeek.Add(GetDay(Convert.ToInt16(SlotSchedulerSelected.DayCode.Substring(11, 1))));
                    SelectWeekDay(Convert.ToInt16(SlotSchedulerSelected.DayCode.Substring(11, 1)));
                    // A new list with the same elements, so adding or removing destinations on
                    // this page doesn't change the membership of the slot's own DestinationList.
                    SlotDestinationList = new List<SlotSchedulerDestination>(SlotSchedulerSelected.DestinationList);
                    TemporaryDestinationList = SlotDestinationList;
                    // The first character of LightValue chooses the effect: "d" for dimmer, "s"
                    // for static scene, "a" for dynamic scene. The chosen option gets the check
                    // image and the more opaque background. The other two are reset to their
                    // new-rule defaults and hidden.
                    if (SlotSchedulerSelected.LightValue.Substring(0, 1) == "d")
                    {
                        imgDimmer.Source = (FileImageSource)ImageSource.FromFile("check.png");
                        lblDimmer.IsVisible = true;
                        imgEditDimmer.IsVisible = true;
                        GridDimmer.BackgroundColor = Color.FromHex("#88FFFFFF");
                        lblDimmer.Text = SlotSchedulerSelected.LightName;
                        // For a dimmer the stored LightName is the percentage text, so it is
                        // parsed the same way as the default "100%".
                        strDimmerValue = Convert.ToUInt16(lblDimmer.Text.Substring(0, lblDimmer.Text.Length - 1)).ToString("D3");
                        // An empty Source removes the check image from the options that are not
                        // selected.
                        imgScene.Source = "";
                        lblScene.IsVisible = false;
                        imgEditScene.IsVisible = false;
                        GridScene.BackgroundColor = Color.FromHex("#33FFFFFF");
                        lblScene.Text = AppResources.txtStaticScene + " " + (1).ToString();
                        strSceneValue = (1).ToString("D3");
                        imgDynamicScene.Source = "";
                        lblDynamicScene.IsVisible = false;
                        imgEditDynamicScene.IsVisible = false;
                        GridDynamicScene.BackgroundColor = Color.FromHex("#33FFFFFF");
                        lblDynamicScene.Text = AppResources.titleDynamicScenes;
                        imgWhere.Opacity = 1;
                        lblWhere.Opacity = 1;
                    }
                    else
                    {
                        if (SlotSchedulerSelected.LightValue.Substring(0, 1) == "s")
                        {
                            imgScene.Source = (FileImageSource)ImageSource.FromFile("check.png");
                            lblScene.IsVisible = true;
                            imgEditScene.IsVisible = true;
                            GridScene.BackgroundColor = Color.FromHex("#88FFFFFF");
                            lblScene.Text = SlotSchedulerSelected.LightName;
                            // Everything after the "s" is kept as the scene value, e.g. "s005"
                            // gives "005".
                            strSceneValue = SlotSchedulerSelected.LightValue.Substring(1);
                            imgDimmer.Source = "";
                            lblDimmer.IsVisible = false;
                            imgEditDimmer.IsVisible = false;
                            GridDimmer.BackgroundColor = Color.FromHex("#33FFFFFF");
                            lblDimmer.Text = "100%";
                            strDimmerValue = Convert.ToUInt16(lblDimmer.Text.Substring(0, lblDimmer.Text.Length - 1)).ToString("D3");
                            imgDynamicScene.Source = "";
                            lblDynamicScene.IsVisible = false;
                            imgEditDynamicScene.IsVisible = false;
                            GridDynamicScene.BackgroundColor = Color.FromHex("#33FFFFFF");
                            lblDynamicScene.Text = AppResources.titleDynamicScenes;

                            imgWhere.Opacity = 1;
                            lblWhere.Opacity = 1;
                        }
                        else
                        {
                            // A LightValue starting with any other character leaves all three
                            // options as the XAML defines them and sets neither strDimmerValue nor
                            // strSceneValue.
                            if (SlotSchedulerSelected.LightValue.Substring(0, 1) == "a")
                            {
                                imgDynamicScene.Source = (FileImageSource)ImageSource.FromFile("check.png");
                                lblDynamicScene.IsVisible = true;
                                imgEditDynamicScene.IsVisible = true;
                                GridDynamicScene.BackgroundColor = Color.FromHex("#88FFFFFF");
                                lblDynamicScene.Text = SlotSchedulerSelected.LightName;
                                imgDimmer.Source = "";
                                lblDimmer.IsVisible = false;
                                imgEditDimmer.IsVisible = false;
                                GridDimmer.BackgroundColor = Color.FromHex("#33FFFFFF");
                                lblDimmer.Text = "100%";
                                strDimmerValue = Convert.ToUInt16(lblDimmer.Text.Substring(0, lblDimmer.Text.Length - 1)).ToString("D3");
                                imgScene.Source = "";
                                lblScene.IsVisible = false;
                                imgEditScene.IsVisible = false;
                                GridScene.BackgroundColor = Color.FromHex("#33FFFFFF");
                                lblScene.Text = AppResources.txtStaticScene + " " + (1).ToString();
                                strSceneValue = (1).ToString("D3");
                                // With a dynamic scene the Where controls are dimmed to 0.1
                                // opacity; the MQTT connected handler applies the same rule based
                                // on imgEditDynamicScene's visibility.
                                imgWhere.Opacity = 0.1;
                                lblWhere.Opacity = 0.1;
                            }
                        }
                    }
                }

                // CurrentNetwork
                CurrentNetwork = App.CurrentConfiguration;
                // The subtitle shows the network name, or txtError_006 when there is no current
                // configuration.
                if (App.CurrentConfiguration != null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.NetworkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
            catch(Exception)
            {
                // Any exception during setup is swallowed; only the missing-configuration subtitle
                // is set here, so controls set before the failure keep their values and later ones
                // keep their XAML defaults.
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        //--------------------------------------------------------------
        // EVENTS PROCEDURE
        //--------------------------------------------------------------
        private async void App_EndOperation(object sender, EndOperationEventArgs e)
        {
            try
            {
                // The loading popup is dismissed on any incoming event only while ConnectionState
                // is CONN_STATE_DEFAULT; in the other states this step leaves it open.
                if ((ConnectionState == CONN_STATE_DEFAULT) && (bLoadingPopupEnabled == true))
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync(true);
                }
                // Event types are tested one after another. The popup branches return once their
                // data is handled. The remaining branches fall through to the later checks, none
                // of which match a different type.
                if (e.Type == EnumEventType.EventScenePopup)
                {
                    if ((string)e.Data != null)
                    {
                        // Data is '|'-separated; each non-empty piece overwrites the label and
                        // value, so the last non-empty piece wins, e.g. "|Scene 3|" leaves "Scene
                        // 3" with its id from GetSceneIdFromName as three digits.
                        string[] tempStringArray = ((string)e.Data).Split('|');
                        for (int i = 0; i < tempStringArray.Length; i++)
                        {
                            if (tempStringArray[i] != "")
                            {
                                lblScene.Text = tempStringArray[i];
                                strSceneValue = GetSceneIdFromName(tempStringArray[i]).ToString("D3");
                            }
                        }
                        NavigationBar.IsSaveEnabled = true;
                        // Picking a static scene drops any dynamic scene chosen earlier.
                        TemporaryDynamicScene = null;
                        isDynamicSceneDestination = false;
                        return;
                    }
                }
                if (e.Type == EnumEventType.EventDynamicScenePopup)
                {
                    if ((string)e.Data != null)
                    {
                        // Piece 0 is the scene name and any later non-empty piece is a number
                        // stored in strSceneValue, e.g. "Sunset|12" gives the label "Sunset" and
                        // the value "012"; a non-numeric piece throws and ends in AlertErrorBLE.
                        string[] tempStringArray = ((string)e.Data).Split('|');
                        for (int i = 0; i < tempStringArray.Length; i++)
                        {
                            if (tempStringArray[i] != "")
                            {
                                switch (i)
                                {
                                    case 0:
                                        // dynamic scene name string
                                        lblDynamicScene.Text = tempStringArray[i];
                                        break;
                                    default:
                                        // flag
                                        strSceneValue = Convert.ToUInt16(tempStringArray[i]).ToString("D3");
                                        break;
                                }
                            }
                        }
                        // Searches every dynamic scene of every driver of every lamp in the
                        // current network for the chosen name. The last match is kept. With no
                        // match, TemporaryDynamicScene and isDynamicSceneDestination keep their
                        // previous values.
                        for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                        {
                            for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
                            {
                                for (int k = 0; k < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverDynamicScenes.Count; k++)
                                {
                                    if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverDynamicScenes[k].BllNameScene == tempStringArray[0])
                                    {
                                        TemporaryDynamicScene = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverDynamicScenes[k];
                                        isDynamicSceneDestination = true;
                                    }
                                }
                            }
                        }

                        NavigationBar.IsSaveEnabled = true;
                        return;
                    }
                }
                if (e.Type == EnumEventType.EventMenuPopup)
                {
                    if ((string)e.Data != null)
                    {
                        // Data is a percentage label such as "75%", stored as "075".
                        lblDimmer.Text = (string)e.Data;
                        strDimmerValue = Convert.ToUInt16(((string)e.Data).Substring(0, ((string)e.Data).Length - 1)).ToString("D3");
                        NavigationBar.IsSaveEnabled = true;
                        TemporaryDynamicScene = null;
                        isDynamicSceneDestination = false;
                        return;
                    }
                }
                if (e.Type == EnumEventType.EventChoosePopup)
                {
                    // Cleared first so the Previous button can open a new choice popup after this
                    // one closes.
                    AlertChoose = null;
                    if ((string)e.Data != null)
                    {
                        // Replies are compared with the localized button texts. OK clears Alert
                        // and leaves the page only when ConnectionState is CONN_STATE_OK. Confirm
                        // comes from the unsaved-changes prompt and leaves the page without
                        // saving. The upper-case Cancel keeps the page open.
                        if ((string)e.Data == AppResources.txtOK)
                        {
                            Alert = null;
                            if (ConnectionState == CONN_STATE_OK)
                            {
                                await Navigation.PopAsync();
                                return;
                            }
                        }
                        else
                        {
                            if ((string)e.Data == AppResources.txtConfirm)
                            {
                                await Navigation.PopAsync();
                                return;
                            }
                            else
                            {
                                if ((string)e.Data == AppResources.txtCancel.ToUpper())
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
                if (e.Type == EnumEventType.EventMqttConnected)
                {
                    // Ignored unless a connection task has been started. In the default state the
                    // connection only reveals the details grid; otherwise a command exchange is
                    // pending and continues.
                    if (MqTTConnectionTask != null)
                    {
                        if (ConnectionState == CONN_STATE_DEFAULT)
                        {
                            GridDetails.IsVisible = true;
                            if (imgEditDynamicScene.IsVisible == true)
                            {
                                imgWhere.Opacity = 0.1;
                                lblWhere.Opacity = 0.1;
                            }
                            else
                            {
                                imgWhere.Opacity = 1;
                                lblWhere.Opacity = 1;
                            }
                        }
                        else
                        {
                            await TryToMqttSendCommand();
                        }
                    }
                }
                if (e.Type == EnumEventType.EventMqttResponse)
                {
                    // A response stops this page's subscriber timer, keyed by ClassId, and resets
                    // the communication counter before the next step.
                    if (Timersubscribers.Contains(ClassId))
                    {
                        StopTimerForSubscriber(ClassId);
                        TimeoutMqttCommunicationCounter = 0;
                    }
                    if (ConnectionState != CONN_STATE_DEFAULT)
                    {
                        await TryToMqttSendCommand();
                    }
                }
                if (e.Type == EnumEventType.EventMqttFailed)
                {
                    // IsLastConnectionError decides between showing the error and trying again
                    // with TryToMqttSendCommand; timeouts below are handled the same way.
                    if (IsLastConnectionError())
                    {
                        AlertErrorBLE();
                    }
                    else
                    {
                        await TryToMqttSendCommand();
                    }
                }
                if (e.Type == EnumEventType.EventMqttCommunicationTimeout)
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
                // The end of the loading popup is treated as a failure: the popup is dismissed,
                // the connection task is dropped and the error alert is shown.
                if (e.Type == EnumEventType.EventLoadingPopup)
                {
                    if (bLoadingPopupEnabled == true)
                    {
                        bLoadingPopupEnabled = false;
                        await Navigation.PopAllPopupAsync(true);
                    }
                    if (MqTTConnectionTask != null)
                    {
                        MqTTConnectionTask = null;
                    }
                    AlertErrorBLE();
                }
            }
            catch (Exception)
            {
                // Any exception in the handler, including a failed number conversion or a null
                // configuration, is reported through AlertErrorBLE.
                AlertErrorBLE();
            }
        }

        //--------------------------------------------------------------
        // ON APPEARING
        //--------------------------------------------------------------
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Each handler added here is removed in OnDisappearing; without that pairing a
                // page shown again would handle every event twice.
                App.EndOperation += App_EndOperation;

                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnSave_EventClick += NavigationBar_btnSave_EventClick;
                if (App.MqttService == null)
                {
                    // OnDisappearing sets App.MqttService to null, so each appearance fetches the
                    // platform implementation again before subscribing.
                    App.MqttService = DependencyService.Get<InterfaceMQTT>();
                }
                App.MqttService.SomeEvent += MqttEvent;
                ListNetworkError = "";
                SlotSchedulerList = new List<SlotScheduler>();
                // A new rule can be saved at once; for an existing rule, Save is enabled when
                // CheckUpdate returns true for the two destination lists.
                if (NavigationBar.Title == AppResources.txtNewSchedulerRule)
                {
                    NavigationBar.IsSaveEnabled = true;
                }
                else
                {
                    if (CheckUpdate(SlotDestinationList, TemporaryDestinationList) == true)
                    {
                        NavigationBar.IsSaveEnabled = true;
                    }
                }
                // Re-reads the pickers so the stored times match what is shown after returning
                // from another page.
                TimeSpanStart = TimeStart.Time;
                TimeSpanEnd = TimeEnd.Time;
                // Any EndOperation or MQTT events raised from here on reach this page's handlers,
                // since the subscriptions above are already in place.
                InitDraderex();
            }
            catch(Exception)
            {
                
            }
        }

        //--------------------------------------------------------------
        // ON DISAPPEARING
        //--------------------------------------------------------------
        protected override void OnDisappearing()
        {
            try
            {
                // Disconnects and releases the MQTT service before unsubscribing the page, and
                // stops this page's subscriber timer if one is running. base.OnDisappearing runs
                // after the try block, so it is reached even when a step throws.
                App.MqttService.DisconnectMQTT();
                App.MqttService.SomeEvent -= MqttEvent;
                App.MqttService = null;
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnSave_EventClick -= NavigationBar_btnSave_EventClick;
                if (Timersubscribers.Contains(ClassId))
                {
                    StopTimerForSubscriber(ClassId);
                    TimeoutMqttConnectionCounter = 0;
                }
            }
            catch(Exception)
            {

            }
            base.OnDisappearing();
        }

        //--------------------------------------------------------------
        // NAVIGATION BARS EVENTS
        //--------------------------------------------------------------
        private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                // An enabled Save button marks unsaved changes, so leaving asks for confirmation
                // first; the reply returns as an EventChoosePopup in App_EndOperation.
                if (NavigationBar.IsSaveEnabled == true)
                {
                    // The null check keeps a second tap from stacking another popup while one is
                    // open.
                    if (AlertChoose == null)
                    {
                        AlertChoose = new AlertChoosePopup(AppResources.txtAttention, String.Format(AppResources.txtSlotRuleNotAlreadySaved), AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                        await Navigation.PushPopupAsync(AlertChoose, true);
                    }
                }
                else
                {
                    await Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                
            }
        }

        //--------------------------------------------------------------
        // MISCELLANEUS
        //--------------------------------------------------------------
        void SelectWeekDay(int Day)
        {
            try
            {
                // Day numbers run from 0 for Sunday to 6 for Saturday; other values change
                // nothing. Only the matching grid is highlighted and no other grid is reset, so
                // calling it for several days highlights them all.
                switch (Day)
                {
                    case 0:
                        GridSun.BackgroundColor = Color.FromHex("#AAFFFFFF");
                        break;
                    case 1:
                        GridMon.BackgroundColor = Color.FromHex("#AAFFFFFF");
                        break;
                    case 2:
                        GridTue.BackgroundColor = Color.FromHex("#AAFFFFFF");
                        break;
                    case 3:
                        GridWed.BackgroundColor = Color.FromHex("#AAFFFFFF");
                        break;
                    case 4:
                        GridThu.BackgroundColor = Color.FromHex("#AAFFFFFF");
                        break;
                    case 5:
                        GridFri.BackgroundColor = Color.FromHex("#AAFFFFFF");
                        break;
                    case 6:
                        GridSat.BackgroundColor = Color.FromHex("#AAFFFFFF");
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

    }
}
