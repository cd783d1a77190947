/*
 * Shows the lighting schedule stored on the current network's gateway and edits it by exchanging
 * text commands with the gateway over MQTT. Each operation fills two parallel ';'-separated
 * queues, ListTopics and ListCommands, sets ConnectionState to the wait value and calls
 * TryToMqttConnect. The connect, reply, failure and timeout events then all come back through
 * App_EndOperation, which sends one queued command per step through TryToMqttSendCommand until the
 * queue is empty, and then redraws the list with ShowMqttScheduler. Rule deletion and single-entry
 * toggling rewrite the cached calendar or holidays text by string surgery before sending it back.
 * A full erase goes over SSH, and the mini gateway's address is refreshed over Bluetooth. The page
 * shares state through its own flags and through static App members, so OnAppearing must attach
 * the handlers before any operation runs, and OnDisappearing detaches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;


using System.Net.Http;

using UXDivers.Artina.Shared;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulesListPage : ContentPage
    {
        /// <summary>
        /// VARIABILI PER EVENTI DI COMUNICAZIONE CON MESSAGING CENTER
        /// </summary>

        App.EndOperationEventArgs Event;
        

        /// <summary>
        ///  VARIABI PRIVATE
        /// </summary>

        // PER GESTIONE SCENARI IN MULTI RETE
        private SchedulingNetworkViewModel MyMultinetworkScheduler;

        // DICHIARAZIONE PAGINA MENU
        OptionsMenuPopup OptionsMenu;

        // DICHIARAZIONE PAGINA ALERT
        AlertPopup Alert;

        // DICHIARAZIONE PAGINA ALERT E SCELTA
        AlertChoosePopup ChoosePopup;

        // DICHIARAZIONE PAGINA MESSAGGIO DA MANDARE
        InputPopup SendMsgPopup;

        // DICHIARAZIONE PAGINA LOADING
        private LoadingPopupPage Loading;

        /// <summary>
        /// PER GESTIONE MQTT
        /// PER GESTIONE POPUP LOADING CON MESSAGING CENTER
        /// </summary>
        private int TIMEOUT_CONNECTION_SEC = 10;
        /// <summary>
        /// Both limits are counted in timer ticks, not in measured time: CheckTimeoutConnect and
        /// CheckTimeoutCommunication add one per tick. With these values the connect failure fires
        /// on the twelfth tick and the communication timeout on the fourth, as traced in those
        /// methods.
        /// </summary>
        private int TIMEOUT_COMMUNICATION_SEC = 3;

        /// <summary>
        /// Reset to 0 whenever the connect timer is started or stopped, so each connection attempt
        /// counts from zero.
        /// </summary>
        private int TimeoutMqttConnectionCounter = 0;
        /// <summary>
        /// Reset to 0 when a reply stops the communication timer and again before each publish
        /// restarts it, so the count always measures from the last command sent.
        /// </summary>
        private int TimeoutMqttCommunicationCounter = 0;
        
        /// <summary>
        /// Holds the background task that runs MqttConnecting, and also serves as a flag: null
        /// means no connection attempt is live. TryToMqttConnect, the EventMqttConnected branch and
        /// CheckTimeoutConnect all test it. AlertErrorBLE, OnAppearing and the connect timeout
        /// clear it, so the next request starts a fresh connection and a late connect event from an
        /// abandoned task is ignored.
        /// </summary>
        private Task MqTTConnectionTask;
        /// <summary>
        /// Holds either CONN_STATE_DEFAULT (idle) or CONN_STATE_WAIT (a queue is being worked
        /// through). The reply handler uses it to choose between redrawing the page and sending the
        /// next queued command. It goes back to idle only when TryToMqttConnect finds the queue
        /// empty.
        /// </summary>
        private int ConnectionState;
        /// <summary>
        /// Has no initializer, so it holds the int default 0, which differs from CONN_STATE_WAIT's
        /// 1. ConnectionState also starts at 0, so a new page begins in the idle state.
        /// </summary>
        private int CONN_STATE_DEFAULT;
        private int CONN_STATE_WAIT = 1;

        // DICHIARAZIONE PAGINA MINIGATEWAY POPUP
        MiniGwWaitingStatePopup MiniGwPopup;

        // DICHIARAZIONE PAGINA WAIT INDICATOR 
        LoadingPopupPage LoadingWaitIndicatorPage;

        /// <summary>
        /// Set when an operation method pushes LoadingWaitIndicatorPage, and cleared by whichever
        /// path closes it. Closing on this flag uses PopAllPopupAsync, which also removes any other
        /// popup on screen. The separate Loading field and its Open/Close helpers track a second
        /// loading popup, which is popped singly.
        /// </summary>
        private bool bLoadingPopupEnabled = false;    // TRUE: POPUP LOADING ATTIVO

        /// <summary>
        /// Each failing network name is appended with a leading '\n'. InitDraderex empties the
        /// field. IsLastConnectionError counts its non-empty lines, and a non-empty value at the
        /// end of a run makes TryToMqttConnect show the sending-error popup.
        /// </summary>
        private string ListNetworkError;                                // STRINGA DI RETI IN ERRORE
        private bool IsRemote = false;                                  // TRUE: SE STAI GESTENDO UNA RETE IN REMOTO 
        /// <summary>
        /// These four flags tell the confirm branch of App_EndOperation what the user agreed to,
        /// and tell TryToMqttSendCommand to treat the first queued command as a write. A Cancel
        /// answer clears all of them together with IsDeletingAllScheduler.
        /// </summary>
        private bool IsDeleteRule = false;                              // TRUE: SE RIMUOVI REGOLA/SCENARIO  
        private bool IsDeleteAllDay = false;                            // TRUE: SE RIMUOVI UNA GIORNATA COMPLETA
        private bool IsEnableDisableSlot = false;                       // TRUE: SE ABILITI/DISABILITI SINGOLO SCENARIO
        private bool IsChangingSchedulerStatus = false;                 // TRUE: SE MODIFICA LO STATO (ABILITATO/DISABILITATO)
        /// <summary>
        /// Set by imgDeleteScheduler_Tapped. The confirm branch reaches this flag only when the
        /// delete, whole-day and single-entry flags are all clear, and
        /// ManageCalendarAndHolidaysFileDeleting clears it as soon as it starts.
        /// </summary>
        private bool IsDeletingAllScheduler = false;                    // TRUE: → FALSE: CANCELLAZIONE DELLO SCHEDULER SELEZIONATO

        /// <summary>
        /// Kept apart from App.CurrentConfiguration so replies can be tied to the network they were
        /// sent for. The SetCurrentGwScheduler methods drop a reply when the two IDs differ, and
        /// TryToMqttConnect and IsLastConnectionError compare them to notice a change of network.
        /// </summary>
        private NetworkInfo CurrentNetwork;                             // CONFIGURAZIONE CORRENTE PER ASSOCIARE LA GIUSTA RISPOSTA MQTT (EVENTO MqttEvent)
        /// <summary>
        /// Both queues follow one rule: every element ends with ';', and the n-th topic goes with
        /// the n-th command. Example after InitDraderex: the commands
        /// "!#getlistc#!\n\r;!#getlisth#!\n\r;!#getstate\n\r;" split at ';' into four parts, the
        /// last one empty, and that empty part is what ends the sending loop.
        /// </summary>
        private string ListCommands;                                    // LISTA COMANDI DA INVIARE AL GATEWAY 
        private string ListTopics;                                      // LISTA TOPIC DOVE INVIARE I COMANDI
        /// <summary>
        /// Set by the touch, delete and select branches and read later by the confirm branch, so it
        /// must still hold the tapped entry when the choice popup answers. GetIDSlot reads this
        /// field directly rather than a parameter.
        /// </summary>
        private SlotScheduler SlotSelected;                             // STRUTTURA DATI DEL GIORNO O CALENDARIO O VACANZA SELEZIONATO 

        /// <summary>
        /// PER GESTIONE IMPOSTAZIONI GATEWAY
        /// </summary>
        private string strMyGatewayModel;                     /// MODELLI DI GATEWAY

        /// <summary>
        /// GetGatewayIpAddress fills this from the settings value for the detected model. It is the
        /// target of the MQTT connection and of every SSH call, and it stays empty if no gateway
        /// model is found.
        /// </summary>
        private string GatewayIpAddress = "";

        
        /// <summary>
        /// Sets up only the static parts of the page. Network data, the gateway checks and the
        /// connection are all handled later in OnAppearing.
        /// </summary>
        public SchedulesListPage()
        {   
            InitializeComponent();

            try
            {
                
                // SE ANDROID NON MOSTRA LA BARRA DI NAVIGAZIONE → PWA ATTIVA! 
                // SE IOS ATTIVA: IPAD → NON MOSTRA LA BARRA DI NAVIGAZIONE, I PHONE       → MOSTRA LA BARRA DI NAVIGAZIONE
                NavigationPage.SetHasNavigationBar(this, false);

                // Only the Iphone_X model value gets a 20-unit footer row; Android and every other
                // iOS model get 0.
                if (Device.RuntimePlatform == "Android")
                {
                    // SE ANDROID
                    this.FooterGridRow.Height = 0;
                }
                else if (App.IosModel == App.ModelsIos.Iphone_X)
                {
                    this.FooterGridRow.Height = 20;
                }
                else
                {
                    // SE IOS E IS NOT IPHONE X
                    this.FooterGridRow.Height = 0;
                }

                /// INIZIALIZZAZIONE DELLA BARRA DI NAVIGAZIONE
                /// INIZIALIZZAZIONE DEL PULSANTE SELEXIONA GIORNO 
                /// TITOLO DELLA PAGINA
                this.NavigationBar.Title = AppResources.titleScheduling;
                this.NavigationBar.IsTitleVisible = true;

                this.NavigationBar.IsSubtitleVisible = true;
                /// IMMAGINE DEL LOGO DIABLED!
                this.NavigationBar.IsLogoVisible = false;

                /// INIZIALIZZAZIONE DELLA BARRA DI NAVIGAZIONE
                this.NavigationBar.IsHamburgerVisible = true;

                this.NavigationBar.IsCancelVisible = false;

                this.NavigationBar.IsPreviousVisible = false;


                // A new page starts with no pending delete, so a stale confirm cannot be routed to
                // a deletion.
                IsRemote = false;
                IsDeleteRule = false;
                IsDeleteAllDay = false;

                btnRetry.Text = " " + AppResources.txtRetry + " ";
                lblSchedulerStatus.Text = AppResources.txtDisableScheduler;
                lblDeleteScheduler.Text = AppResources.txtDeleteAllScheduler;

                /// PER CONNESSIONE MQTT
                /// PROPRIETA DELLA RETE ATTUALMENTE IN USO
                CurrentNetwork = App.CurrentConfiguration;

                /// PRENDO IL NOME DELLA RETE 
                if (App.CurrentConfiguration != null)
                {
                    // Without a current network the subtitle shows an error text instead, and
                    // OnAppearing later shows the no-network message in the body.
                    this.NavigationBar.Subtitle = App.CurrentConfiguration.NetworkName;
                }
                else
                {
                    this.NavigationBar.Subtitle = AppResources.txtError_006;
                }


                /// INIZIALIZZAZIONE DELLA LISTA DELLA SETTIMANA
                /// PARTE 2 → CALCOLO DEL GIORNO E RENDERLO COME STRINGA
                switch (DateTime.Today.DayOfWeek)
                {
                    // Maps today's weekday to its localized name, so the page opens on today's
                    // entries. The " ▼ " added after the switch is the same marker the menu branch
                    // of App_EndOperation appends when it writes a newly chosen day onto the
                    // button.
                    case DayOfWeek.Monday:
                        btnDaySelected.Text = AppResources.txtMonday;
                        break;
                    case DayOfWeek.Tuesday:
                        btnDaySelected.Text = AppResources.txtTuesday;
                        break;
                    case DayOfWeek.Wednesday:
                        btnDaySelected.Text = AppResources.txtWednesday;
                        break;
                    case DayOfWeek.Thursday:
                        btnDaySelected.Text = AppResources.txtThursday;
                        break;
                    case DayOfWeek.Friday:
                        btnDaySelected.Text = AppResources.txtFriday;
                        break;
                    case DayOfWeek.Saturday:
                        btnDaySelected.Text = AppResources.txtSaturday;
                        break;
                    case DayOfWeek.Sunday:
                        btnDaySelected.Text = AppResources.txtSunday;
                        break;
                    default:
                        break;
                }
                btnDaySelected.Text += " ▼ ";

            }
            catch (Exception ex)
            {
                // On failure only the subtitle is repaired; labels set before the exception keep
                // whatever they had.
                if (App.CurrentConfiguration == null)
                {
                    this.NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }


        }







        /// <summary>
        /// Central handler for everything raised through App.RaiseEvent while the page is shown:
        /// list taps, popup answers, MQTT connect, reply, failure and timeout, and the mini gateway
        /// popup. The first step closes the operation's loading popup once ConnectionState is idle
        /// again, so any event that arrives after a run has finished also clears a lingering popup.
        /// An exception in any branch ends in AlertErrorBLE, which shows the connection error and
        /// greys out the controls.
        /// </summary>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
        
                /// CHIUSURA DELLA POPUP
                if (ConnectionState == CONN_STATE_DEFAULT && bLoadingPopupEnabled == true)
                {
                    // Cleared before the await so that a second event arriving during the pop does
                    // not try to pop again.
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync(true);
                }

                /// TOUCH DI UN ELEMENTO
                if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    // The cast is repeated in each test, and a null Data skips the branch. A
                    // stopped-dynamic-scene entry cannot be edited here; tapping it only shows a
                    // notice.
                    if ((SlotScheduler)e.Data != null)
                    {
                        /// SE è DIVERSO DAL DRIVER DELLO SCENARIO DINAMICO:
                        if (((SlotScheduler)e.Data).LightName != AppResources.txtStopDynamicScene)
                        {
                            /// SE è COLOR ROSSO = DISABILITATO
                            if (((SlotScheduler)e.Data).BackgroundSlot == Color.Red)
                            {
                                // Editing requires a non-limited user, a non-limited permission on
                                // the network and a known user; the same three-part test guards
                                // every editing action on this page. A red background marks a
                                // disabled entry, and that is passed to ScheduleSettingsPage as
                                // its last argument: true in this branch, false in the other.
                                if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited && App.CurrentUser.UserUnknown != true)
                                {
                                    await Navigation.PushAsync(new ScheduleSettingsPage(AppResources.txtUpdateSchedulerRule, ((SlotScheduler)e.Data), false, true));
                                }else{
                                    // Alert guards only while the push is awaited, because it is
                                    // set back to null right after. The next denial can therefore
                                    // open a new popup.
                                    if (Alert == null)
                                    {
                                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                                        await Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                    }
                                }
                            }
                            else
                            {
                                if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited && App.CurrentUser.UserUnknown != true)
                                {
                                    await Navigation.PushAsync(new ScheduleSettingsPage(AppResources.txtUpdateSchedulerRule, ((SlotScheduler)e.Data), false, false));
                                }else{
                                    if (Alert == null)
                                    {
                                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                                        await Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                    }
                                }
                            }

                        }
                        else    // SE È LO SCENARIO DINAMICO DI STOP:
                        {
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtEditStopDynamicSceneSlot, false, false, false);
                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                            }
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventDeleteItem)
                {
                    /// CANCELLO LO SLOT SELEZIONATO
                    if ((SlotScheduler)e.Data != null)
                    {
                        if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited && App.CurrentUser.UserUnknown != true)
                        {
                            // The delete is not done here. The flag and SlotSelected are stored,
                            // and the work happens when the confirm answer arrives in the
                            // EventChoosePopup branch, which calls DeleteRuleFromScheduler.
                            IsDeleteRule = true;
                            SlotSelected = (SlotScheduler)e.Data;

                            ChoosePopup = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtDeleteRuleMsg, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                            await Navigation.PushPopupAsync(ChoosePopup);

                        }
                        else{
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                            }
                        }

                    }


                }
                else if (e.Type == App.EnumEventType.EventSelectedItem)     // ABILITA/DISABILITA SCENARIO SINGOLO
                {
                    if((SlotScheduler)e.Data != null)
                    {
                        // Green (#2AB200) marks an enabled entry, so the popup offers to disable
                        // it; any other color offers to enable it. The confirm branch repeats this
                        // color test to pick the argument of EnableDisableSingleSlot.
                        SlotSelected = (SlotScheduler)e.Data;

                        IsEnableDisableSlot = true;

                        /// 2AB200 : VERDE
                        /// FF0000 : ROSSO
                        if (SlotSelected.BackgroundSlot == Color.FromHex("#2AB200"))
                        {
                            ChoosePopup = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtDisableSingleSlot, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                            await Navigation.PushPopupAsync(ChoosePopup);
                        }
                        else
                        {
                            ChoosePopup = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtEnableSingleSlot, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                            await Navigation.PushPopupAsync(ChoosePopup);
                        }

                    }

                }
                else if (e.Type == App.EnumEventType.EventMenuPopup)
                {
                    /// MODIFICO IL TESTO SUL BUTTON PERCHE' È CAMBIATO IL GIORNO
                    if((string)e.Data != null)
                    {
                        // Only the first three characters of the chosen name are compared, so
                        // picking the day already shown leaves the text unchanged. Either way the
                        // list is rebuilt for the day now on the button. A choice shorter than
                        // three characters makes Substring throw, and the outer catch turns that
                        // into the connection error.
                        if (!btnDaySelected.Text.Contains(((string)e.Data).Substring(0, 3)))
                        {
                            btnDaySelected.Text = (string)e.Data + " ▼ ";
                        }   

                        ShowMqttScheduler();
                    }
                }
                else if(e.Type == App.EnumEventType.EventChoosePopup)
                {

                    /// RISPOSTA DELLA POPUP DI SCELTA
                    if((string)e.Data != null)
                    {
                        // Releases the guard used by imgDeleteScheduler_Tapped, so the next choice
                        // popup can open.
                        ChoosePopup = null;
                        // A Confirm answer is routed by flag priority. Delete rule comes first.
                        // Then, when no whole-day delete is pending, come the single-entry toggle,
                        // then the full erase, and last the scheduler status. The status direction
                        // is read from the label text that ShowMqttScheduler set, so the label's
                        // wording decides whether false or true is sent.
                        if ((string)e.Data == AppResources.txtConfirm)
                        {
                            /// SE SONO IN CANCELLAZIONE DI UN REGOLA/SCENARIO
                            if (IsDeleteRule == true)
                            {
                                DeleteRuleFromScheduler(SlotSelected);
                            }
                            else if (IsDeleteAllDay == false)
                            {
                                if (IsEnableDisableSlot == true)
                                {
                                    if (SlotSelected.BackgroundSlot == Color.FromHex("#2AB200"))
                                    {
                                        EnableDisableSingleSlot(SlotSelected, false);
                                    }
                                    else
                                    {
                                        EnableDisableSingleSlot(SlotSelected, true);
                                    }
                                }
                                else
                                {
                                    if (IsDeletingAllScheduler == true)
                                    {
                                        ManageCalendarAndHolidaysFileDeleting();
                                    }
                                    else
                                    {
                                        IsChangingSchedulerStatus = true;
                                        if (lblSchedulerStatus.Text == AppResources.txtDisableScheduler)
                                        {
                                            SetSchedulerStatus(false);
                                        }
                                        else
                                        {
                                            SetSchedulerStatus(true);
                                        }
                                    }
                                }

                            }

                        }
                        else if ((string)e.Data == AppResources.txtCancel.ToUpper())
                        {
                            // A Cancel answer drops every pending choice, so a later confirm
                            // cannot act on a stale entry.
                            IsDeletingAllScheduler = false;
                            IsDeleteRule = false;
                            IsDeleteAllDay = false;
                            IsEnableDisableSlot = false;
                            IsChangingSchedulerStatus = false;
                            SlotSelected = null;
                        }
                        else if ((string)e.Data == AppResources.txtOK)
                        {
                            // Only the completed erase answers OK. It ends the SSH session and
                            // drops the manager. It then clears the shown list and both cached
                            // scheduler strings before redrawing, so nothing from before the
                            // erase stays on screen.
                            await DisconnectFromGatewaySSH();
                            App.SshManager = null;
                            MyMultinetworkScheduler.DayWeekSlotSchedulerList.Clear();
                            App.CurrentConfiguration.NetworkScheduler.ConfigurationString = "";
                            App.CurrentConfiguration.NetworkScheduler.ConfigurationStringHolidays = "";
                            ShowMqttScheduler();
                        }
                    }

                }
                else if (e.Type == App.EnumEventType.EventMqttConnected)
                {
                    /// SE è UNA CONNESSIONE CON UN TASK → ESEGUO LA CONNESSIONE MQTT
                    if (MqTTConnectionTask != null)
                    {
                        /// CONNESSIONE AVVENUTA CON SUCCESSO → MI SOTTOSCRIVO AL TOPIC IN ASCOLTO
                        if (App.MqttService.Subscrive(App.Settings.strTopicMqttSchedulerRx))
                        {
                            /// SPEDISCO I COMANDI
                            await TryToMqttSendCommand();
                        }
                        else        // CONNESSIONE MQTT RIFIUTATA
                        {
                            // Reached when subscribing to the receive topic fails. The whole
                            // branch acts only while MqTTConnectionTask is set, so a connect event
                            // that arrives after the timeout or AlertErrorBLE has cleared the task
                            // is ignored. On success the first queued command goes out through
                            // TryToMqttSendCommand.
                            AlertErrorBLE();
                        }
                    }

                }
                else if (e.Type == App.EnumEventType.EventMqttResponse)
                {
                    /// SE ARRIVA UNA RISPOSTA MQTT BISOGNA BLOCCARE IL TIMER DI COUNTDOWN PER LE RISPOSTE
                    /// STOP TIMER 
                    if(App.Timersubscribers.Contains(this.ClassId))
                    {
                        // Any reply stops the communication timer first, so the timeout cannot
                        // fire for a command that was answered.
                        App.StopTimerForSubscriber(this.ClassId);
                        TimeoutMqttCommunicationCounter = 0;
                    }

                    // A null Data skips the routing. After the reply is stored, ConnectionState
                    // decides the next step: when idle the page is redrawn, and while waiting the
                    // next queued command is sent. This is how the queue advances one command per
                    // reply.
                    if ((string)e.Data != null)
                    {
                        /// SE è UNA RISPOSTA MQTT DI CALENDAR E DI HOLIDAYS
                        if (((string)e.Data).StartsWith("!#calendar:"))
                        {
                            // Replies are routed by prefix. Calendar and holidays lists replace
                            // the cached strings, and a one-character reply maps "0" to false and
                            // "1" to true for the scheduler state. Anything else, such as the
                            // "Finito" or empty marker this page raises itself, only drives the
                            // next step below.
                            SetCurrentGwSchedulerCalendar((string)e.Data);
                            
                        }
                        else if (((string)e.Data).StartsWith("!#holidays:"))
                        {
                            SetCurrentGwSchedulerHolidays((string)e.Data);
                            
                        }
                        else if(((string)e.Data).Length == 1)
                        {
                            //STATO →  1: ENABLED - 0: DISABLED 
                            if((string)e.Data == "0")
                            {
                                SetCurrentGwSchedulerStatus(false);
                            }
                            else if((string)e.Data == "1")
                            {
                                SetCurrentGwSchedulerStatus(true);
                            }   
                        }

                        /// INZIO
                        if (ConnectionState == CONN_STATE_DEFAULT)
                        {
                            /// GENERAZIONE DELLA PAGINA
                            ShowMqttScheduler();
                            return;
                        }
                        else
                        {
                            /// INVIO COMANDO SUCCESSIVO
                            await TryToMqttSendCommand();
                            return;
                        }
                    }

                }
                else if (e.Type == App.EnumEventType.EventMqttFailed)
                {
                    // Connection failure and communication timeout share this logic.
                    // IsLastConnectionError records the failing network; when it is the only one
                    // recorded, that method empties the queues and returns true, so the error view
                    // is shown. Otherwise it returns false, and the queue is carried on by
                    // TryToMqttSendCommand.
                    if (IsLastConnectionError())
                    {
                        AlertErrorBLE();
                        return;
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
                        return;
                    }
                    else
                    {
                        await TryToMqttSendCommand();
                    }
                }
                else if (e.Type == App.EnumEventType.EventLoadingPopup)
                {
                    /// CHIUSURA DELLA POPUP
                    if (bLoadingPopupEnabled == true)
                    {
                        bLoadingPopupEnabled = false;
                        await Navigation.PopAllPopupAsync(true);
                    }



                    // This event always ends in the error view. Clearing the task makes the next
                    // retry start a new connection in TryToMqttConnect instead of reusing the old
                    // one.
                    if (MqTTConnectionTask != null)
                    {
                        /// TENTATIVO DI RICONNESSIONE
                        MqTTConnectionTask = null;
                    }
                    AlertErrorBLE();
                }
                else if (e.Type == App.EnumEventType.EventMiniGwStatePopup && e.Data.ToString() != "" && e.Data != null)
                {
                    // Data goes through Convert.ToInt32, so it must hold a number, and only 0 and
                    // 3 are acted on. For 0 the IP is read back over Bluetooth and the
                    // configuration is saved whether or not the read worked; only the closing
                    // alert differs. For 3 the configuration is saved and the Wi-Fi error shown,
                    // with no read.
                    if (Convert.ToInt32(e.Data) == 0)
                    {
                        await OpenLoadingPopup(true, AppResources.txtPleaseWait, AppResources.txtSavingData, false);

                        if (await GetAndSetMiniGwIPAddress())
                        {
                            // The save sequence is: rebuild the configuration string, write the
                            // compressed file for the network, ask for a cloud refresh when the
                            // user has cloud enabled, then save the network list. The same
                            // sequence is repeated in each branch.
                            App.CurrentConfiguration.UpdateConfigurationString();
                            await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                            if (App.CurrentUser.CloudEnabled == true)
                            {
                                App.CurrentConfiguration.CheckForCloudRefresh();
                            }

                            App.Settings.SaveListNetworks();
                            App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                            await CloseLoadingPopup();

                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtConfigurationSavingCompleted, false, false, false);
                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                            }


                        }
                        else
                        {
                            App.CurrentConfiguration.UpdateConfigurationString();
                            await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                            if (App.CurrentUser.CloudEnabled == true)
                            {
                                App.CurrentConfiguration.CheckForCloudRefresh();
                            }

                            App.Settings.SaveListNetworks();
                            App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                            await CloseLoadingPopup();

                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorConnectingWiFi + "\r\n" + AppResources.txtPressOnUpdateOnlyIpButton);
                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                            }

                        }
                    }
                    else if (Convert.ToInt32(e.Data) == 3)
                    {
                        App.CurrentConfiguration.UpdateConfigurationString();
                        await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                        if (App.CurrentUser.CloudEnabled == true)
                        {
                            App.CurrentConfiguration.CheckForCloudRefresh();
                        }

                        App.Settings.SaveListNetworks();
                        App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorConnectingWiFi);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }


                }

            }
            catch (Exception ex)
            {
                AlertErrorBLE();
            }

        }       // End AppInterface_EndOperation






        /// <summary>
        /// OnAppearing override of the Page event
        /// </summary>
        protected override void OnAppearing()
        {
            // Handlers are attached on every appearance and detached in OnDisappearing. The two
            // must stay balanced, or each event would be handled more than once.
            base.OnAppearing();

            try      // TRY NUMERO 1
            {
                App.EndOperation += new App.EndOperationHandler(App_EndOperation);
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;

                /// PER GESTIONE CONNESSIONE MQTT CON GTW
                if (App.MqttService == null)
                {
                    // OnDisappearing sets App.MqttService to null, so a page that comes back gets
                    // a new instance here before SomeEvent is subscribed.
                    App.MqttService = DependencyService.Get<InterfaceMQTT>(DependencyFetchTarget.GlobalInstance);
                }

                if (MqTTConnectionTask != null)
                {
                    // A task left from an earlier appearance is dropped so that TryToMqttConnect
                    // starts a fresh connection.
                    MqTTConnectionTask = null;
                }

                App.MqttService.SomeEvent += MqttEvent;

                if (App.CurrentConfiguration != null)
                {
                    /// VERIFICA SULL'ESISTENZA DEL GTW
                    if (CheckGatewayDevice())
                    {
                        // Must run before the model test below, because this call is what sets
                        // strMyGatewayModel and GatewayIpAddress.
                        GetGatewayIpAddress();

                        if(strMyGatewayModel == "MGW")
                        {
                            // A mini gateway is contacted only once it has a usable stored IP (see
                            // CheckMGWIpAddress). Until then the status, delete and day controls
                            // stay hidden or disabled, and a message asks for the Wi-Fi settings.
                            if(CheckMGWIpAddress())
                            {
                                InitDraderex();
                            }
                            else       
                            {                    
                                /// OBBLIGATORIO FINCHE NON SONO STATI INSERITI I VALORI CORRETTI
                                imgSchedulerStatus.IsVisible = false;
                                lblSchedulerStatus.IsVisible = false;
                                boxSchedulerStatus.IsVisible = false;
                                boxSchedulerStatus.IsEnabled = false;
                                imgDeleteScheduler.IsVisible = false;
                                lblDeleteScheduler.IsVisible = false;
                                boxDeleteScheduler.IsVisible = false;
                                boxDeleteScheduler.IsEnabled = false;
                                btnDaySelected.IsEnabled = false;


                                lblMsgError.IsVisible = true;
                                lblMsgError.Text = AppResources.txtNoMGWWifiSettingsFound;     
                            }

                        }
                        else
                        {
                            InitDraderex();
                        }

                    }
                    else
                    {
                        // With no gateway device in the network, the same locked-down view is
                        // shown with a different message.
                        imgSchedulerStatus.IsVisible = false;
                        lblSchedulerStatus.IsVisible = false;
                        boxSchedulerStatus.IsVisible = false;
                        boxSchedulerStatus.IsEnabled = false;
                        imgDeleteScheduler.IsVisible = false;
                        lblDeleteScheduler.IsVisible = false;
                        boxDeleteScheduler.IsVisible = false;
                        boxDeleteScheduler.IsEnabled = false;
                        btnDaySelected.IsEnabled = false;

                        lblMsgError.IsVisible = true;
                        lblMsgError.Text = AppResources.txtNoGatewayDeviceInNetwork;
                    }

                }
                else       // VIENE VISUALIZZATO QUANDO CHIUDO E RIAPRO
                {
                    imgSchedulerStatus.IsVisible = false;
                    lblSchedulerStatus.IsVisible = false;
                    boxSchedulerStatus.IsVisible = false;
                    boxSchedulerStatus.IsEnabled = false;
                    imgDeleteScheduler.IsVisible = false;
                    lblDeleteScheduler.IsVisible = false;
                    boxDeleteScheduler.IsVisible = false;
                    boxDeleteScheduler.IsEnabled = false;
                    btnDaySelected.IsEnabled = false;


                    lblMsgError.IsVisible = true;
                    lblMsgError.Text = AppResources.txtNoNetworkSelected;
                }

            }       // TRY NUMERO 1
            catch (Exception ex)
            {
            }

        }   // OnAppearing           






        /// <summary>
        /// OnDisappearing override of the Page event
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                // The connection is closed and the handler detached before the shared service is
                // set to null; OnAppearing then creates a new service on the next visit.
                App.MqttService.DisconnectMQTT();
                App.MqttService.SomeEvent -= MqttEvent;
                App.MqttService = null;

                // Removal works with a new delegate because delegates compare by target and
                // method, so this detaches the one added in OnAppearing.
                App.EndOperation -= new App.EndOperationHandler(App_EndOperation);
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;

                // Both timers are registered under this page's ClassId, so a single stop here
                // covers whichever one is running.
                if(App.Timersubscribers.Contains(this.ClassId))
                {
                    App.StopTimerForSubscriber(this.ClassId);
                    TimeoutMqttConnectionCounter = 0;
                }
            }
            catch (Exception ex)
            {
            }

            base.OnDisappearing();
        }       // OnDisappearing END






        async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                // Going back pops this page, which triggers OnDisappearing and releases the MQTT
                // connection; a failure here is ignored.
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                
            }
        }       // NavigationBar_btnPrevious_EventClick End







        /// <summary>
        /// INIZIALIZZAZIONE DELL'APP AVVIANDO IL RECUPERO DELLE RETI E 
        /// IL CALCOLO DEI PARAMETRI UTILE PER LE CHIAMATE MQTT
        /// </summary>
        public async void InitDraderex()
        {
            // Loads the schedule for the first time and on every retry. It clears the error view,
            // shows the loading popup and queues three reads, then hands over to TryToMqttConnect.
            // It also resets ListNetworkError, which the other operations leave as it is.
            try
            {
                /// RIMUOVO TUTTI I PARAMETRI A VIDEO PER IL CARICAMENTO
                this.lblMsgError.Text = "";
                this.lblMsgError.IsVisible = false;
                this.btnRetry.IsVisible = false;

                this.ShowUpdateIpAddressButton(false);
                ///MESSAGGIO DI CARICAMENTO PER CONNESSIONE AL GATEWAY IN CORSO...
                if (bLoadingPopupEnabled == false)
                {
                    // The flag stops a second loading popup from being pushed when an operation
                    // starts while one is already shown. The same block opens each operation
                    // method.
                    bLoadingPopupEnabled = true;
                    if (IsRemote == true)
                    {
                        LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingRemoteBll);
                    }
                    else
                    {
                        LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingBll);
                    }

                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                }

                /// PULISCO LE VARIABILI E INIZIALIZZO IL TUTTO
                ListNetworkError = "";
                // Queues three reads on the transmit topic: calendar list, holidays list and
                // scheduler state. Each reply fills the cache and triggers the next send. After
                // the state reply, TryToMqttSendCommand finds the queue empty, TryToMqttConnect
                // sets the idle state and raises "Finito", and that leads to ShowMqttScheduler.
                ListTopics = "";
                ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";
                ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";
                ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";
                ListCommands = "";
                ListCommands += "!#getlistc#!\n\r;";
                ListCommands += "!#getlisth#!\n\r;";
                ListCommands += "!#getstate\n\r;";
                // Must be set before TryToMqttConnect, because the reply handler sends further
                // commands only while the state is waiting.
                ConnectionState = CONN_STATE_WAIT;

                /// PRONTO ALLA CONNESSIONE!
                TryToMqttConnect();
            }
            catch (Exception ex)
            {
            }
        }       // InitDraderex






        /// <summary>
        /// FUNZIONE DI RIMOZIONE DI UNA REGOLA/SCENARIO DALLO SCHEDULER
        /// </summary>
        /// <param name="SlotSelected"></param>
        public async void DeleteRuleFromScheduler(SlotScheduler SlotSelected)
        {
            // Removes the selected rule by editing a copy of the cached text. The text is split at
            // '|' into one element per day line; the matching line is edited in place; short lines
            // are dropped and the rest rejoined. The result then both replaces the cache and
            // becomes the first queued command, followed by a reload of the same list.
            try
            {
                if (SlotSelected != null)
                {

                    /// MESSAGGIO DI CARICAMENTO PER CONNESSIONE AL GATEWAY IN CORSO...
                    if (bLoadingPopupEnabled == false)
                    {
                        bLoadingPopupEnabled = true;
                        if (IsRemote == true)
                        {
                            LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingRemoteBll);
                        }
                        else
                        {
                            LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingBll);
                        }

                        await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                    }


                    string[] Split = null;
                    string NewListSlot;

                    /// PULISCO LE VARIABILI PRIMA DI RICARICARLE
                    ListTopics = "";
                    ListCommands = "";

                    #region  Calendar

                    // DayCode decides which cache is edited: "calendar" selects
                    // ConfigurationString and "holidays" selects ConfigurationStringHolidays. Any
                    // other code leaves both queues empty, so the run ends without a write.
                    if (SlotSelected.DayCode.Contains("calendar"))
                    {

                        /// SE è UNO SCENARIO DINAMICO
                        if (SlotSelected.LightValue.StartsWith("a"))
                        {
                            ListTopics = "";
                            ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";

                            /// PULISCO LA VARIABILE
                            ListCommands = "";

                            Split = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split(new Char[] { '|' });

                            for (int i = 0; i < Split.Length; i++)
                            {
                                if (Split[i].Contains(SlotSelected.DayCode))
                                {
                                    // Each line is cut at ']' into entries. Example line
                                    // "!#calendar:2#d08:00a15:00z105x050[7]#!": the parts are
                                    // "!#calendar:2#d08:00a15:00z105x050[7" and "#!". The "#!"
                                    // part is skipped, and Substring(12) strips the 12-character
                                    // "!#calendar:2", so the first entry reads
                                    // "#d08:00a15:00z105x050[7".
                                    string[] Commands = Split[i].Split(new Char[] { ']' });
                                    List<string> TempList = new List<string>();
                                    List<string> ListSlotDeleted = new List<string>();
                                    List<string> CommonSlot = new List<string>();

                                    if (Commands.Length != 0)
                                    {
                                        for (int j = 0; j < Commands.Length; j++)
                                        {
                                            if (Commands[j] != "#!")
                                            {
                                                if (Commands[j].Contains("calendar"))
                                                {
                                                    Commands[j] = Commands[j].Substring(12);
                                                }

                                                TempList.Add(Commands[j]);
                                            }
                                        }

                                        foreach (string ResultParse in TempList)
                                        {
                                            // Fixed offsets in an entry "#d08:00a15:00z105x050[7":
                                            // Substring(2,5) is the start "08:00", Substring(8,5)
                                            // the end "15:00", Substring(17,4) the light value
                                            // "x050", and the text after '[' is the ID "7". An
                                            // entry shorter than 21 characters makes Substring
                                            // throw, and the whole delete ends in the catch with
                                            // nothing sent.
                                            if (ResultParse.Contains(SlotSelected.Destination) &&
                                                ResultParse.Substring(17, 4) == SlotSelected.LightValue &&
                                                ResultParse.Substring(2, 5) == SlotSelected.TimeStart &&
                                                ResultParse.Substring(8, 5) == SlotSelected.TimeEnd)
                                            {
                                                CommonSlot.Add(ResultParse.Split(new Char[] { '[' })[1]);
                                            }
                                        }
                                    }

                                    /// FINE SE HO TROVATO ESATTAMENTE LO SCENARIO DINAMICO SELEZIONATO

                                    /// TROVO GLI ID DEGLI SCENARI SELEZIONATI
                                    foreach (string Result in TempList)
                                    {
                                        // Every entry whose text contains a matched ID is
                                        // collected. A short ID such as "7" can also occur inside
                                        // the times or light value of another entry, and that
                                        // entry is collected as well.
                                        foreach (string Result1 in CommonSlot)
                                        {
                                            if (Result.Contains(Result1))
                                            {
                                                ListSlotDeleted.Add(Result);
                                            }
                                        }
                                    }

                                    // ID here is the whole entry text, so replacing it plus its
                                    // ']' removes exactly that entry, for example
                                    // "#d08:00a15:00z105x050[7]", and leaves the rest of the line.
                                    foreach (string ID in ListSlotDeleted)
                                    {
                                        /// CANCELLO TUTTA LA RIGA IN BASE AL SINGOLO ID
                                        Split[i] = Split[i].Replace(ID + "]", "");
                                    }
                                }
                            }

                            NewListSlot = "";
                            foreach (string Result in Split)
                            {
                                // Lines of 14 characters or fewer are dropped. That covers the
                                // empty part after the trailing '|' and a day line left with no
                                // entries, such as "!#calendar:2#!" (exactly 14 characters). If
                                // nothing remains, "!#calendar:7#!|" is sent instead, and
                                // SetCurrentGwSchedulerCalendar later reads that back as an empty
                                // schedule.
                                if (Result.Length > 14)
                                {
                                    NewListSlot += Result + "|";
                                }
                            }

                            if (NewListSlot == "")
                            {
                                NewListSlot = "!#calendar:7#!" + "|";
                            }
                        }       // end dello scenario dinamico
                        else        // Infissi  -  Group  - Def
                        {

                            /// STEP 3 → PER TUTTE LE DESTINAZIONI CREO I VARI COMANDI DA MANDARE
                            ListTopics = "";
                            ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";

                            /// PULISCO LA VARIABILE
                            ListCommands = "";
                            Split = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split(new Char[] { '|' });


                            /// STEP 4 →
                            for (int i = 0; i < Split.Length; i++)
                            {
                                if (Split[i].Contains(SlotSelected.DayCode))
                                {
                                    // Only destinations on the current network are handled. For
                                    // each one, GetIDSlot returns the IDs of matching entries, and
                                    // every entry containing one of them is removed. The break
                                    // below stops at the first line that holds the day code.
                                    foreach (SlotSchedulerDestination SchedulerDestination in SlotSelected.DestinationList)
                                    {
                                        if (SchedulerDestination.IdNetwork == App.CurrentConfiguration.IDNetwork)
                                        {

                                            // GetIDSlot can return null when its parsing throws.
                                            // The foreach over LightIDs then throws, and the
                                            // delete ends in the catch with nothing sent.
                                            List<string> LightIDs = GetIDSlot(SchedulerDestination.GroupName, false);

                                            string[] Commands = Split[i].Split(new Char[] { ']' });
                                            List<string> TempList = new List<string>();
                                            List<string> ListSlotDeleted = new List<string>();

                                            if (Commands.Length != 0)
                                            {
                                                for (int j = 0; j < Commands.Length; j++)
                                                {
                                                    if (Commands[j] != "#!")
                                                    {
                                                        if (Commands[j].Contains("calendar"))
                                                        {
                                                            Commands[j] = Commands[j].Substring(12);
                                                        }

                                                        TempList.Add(Commands[j]);
                                                    }
                                                }
                                                foreach (string Result in TempList)
                                                {
                                                    foreach (string Result1 in LightIDs)
                                                    {
                                                        if (Result.Contains(Result1))
                                                        {
                                                            ListSlotDeleted.Add(Result);
                                                        }
                                                    }
                                                }

                                                foreach (string ID in ListSlotDeleted)
                                                {
                                                    // REMOVE WHOLE ROW WHEN SINGLE ID MATCH
                                                    Split[i] = Split[i].Replace(ID + "]", "");
                                                }
                                            }
                                        }
                                    }

                                    break;
                                }
                            }

                            NewListSlot = "";
                            foreach (string Result in Split)
                            {
                                if (Result.Length > 14)
                                {
                                    NewListSlot += Result + "|";
                                }
                            }

                            if (NewListSlot == "")
                            {
                                NewListSlot = "!#calendar:7#!" + "|";
                            }
                        }       
                        //End Infissi



                        /// STEP 5 → RISCRIVO LA RIGA DEL GATEWAY CON LE MODIFICHE DI CANCELLAZIONE DELLO SLOT SELEZIONATO
                        ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = NewListSlot;


                        /// STEP 6 → AGGIUNGO LA RISPOSTA DA RILASCIARE NEL CASO DI CORRETTA CANCELLAZIONE
                        ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";
                        // The leading ';' closes the configuration command. The reload that
                        // follows rereads the list after the write. Its transmit topic is paired
                        // with it, after the topic of the write.
                        ListCommands += ";!#getlistc#!\n\r;";

                   
                    }       // End calendar
                    #endregion

                    #region Holidays
                    else if (SlotSelected.DayCode.Contains("holidays"))
                    {

                        /// SE è UNO SCENARIO DINAMICO
                        if (SlotSelected.LightValue.StartsWith("a"))
                        {
                            ListTopics = "";
                            ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";      

                            /// PULISCO LA VARIABILE
                            ListCommands = "";

                            // Same dynamic-scene removal as the calendar branch, applied to the
                            // holidays cache, whose lines carry a date after the prefix.
                            Split = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays.Split(new Char[] { '|' });

                            for (int i = 0; i < Split.Length; i++)
                            {
                                if (Split[i].Contains(SlotSelected.DayCode))
                                {
                                    string[] Commands = Split[i].Split(new Char[] { ']' });
                                    List<string> TempList = new List<string>();
                                    List<string> ListSlotDeleted = new List<string>();
                                    List<string> CommonSlot = new List<string>();

                                    if (Commands.Length != 0)
                                    {
                                        for (int j = 0; j < Commands.Length; j++)
                                        {
                                            if (Commands[j] != "#!")
                                            {
                                                if (Commands[j].Contains("holidays"))
                                                {
                                                    // A holiday line carries an eight-digit date after
                                                    // "!#holidays:", so the prefix to strip is 11 + 8 =
                                                    // 19 characters, compared with 12 for a calendar
                                                    // line.
                                                    Commands[j] = Commands[j].Substring(19);
                                                }

                                                TempList.Add(Commands[j]);
                                            }
                                        }

                                        foreach (string ResultParse in TempList)
                                        {
                                            if (ResultParse.Contains(SlotSelected.Destination) &&
                                                ResultParse.Substring(17, 4) == SlotSelected.LightValue)
                                            {

                                                // A TimeStart longer than five characters is
                                                // compared from index 13 on, so only its tail has to
                                                // match the entry's start time; a five-character
                                                // TimeStart is compared whole.
                                                if (SlotSelected.TimeStart.Length > 5)
                                                {
                                                    if (ResultParse.Substring(2, 5) == SlotSelected.TimeStart.Substring(13) &&
                                                     ResultParse.Substring(8, 5) == SlotSelected.TimeEnd)
                                                    {
                                                        CommonSlot.Add(ResultParse.Split(new Char[] { '[' })[1]);
                                                    }
                                                }
                                                else
                                                {
                                                    if (ResultParse.Substring(2, 5) == SlotSelected.TimeStart &&
                                                     ResultParse.Substring(8, 5) == SlotSelected.TimeEnd)
                                                    {
                                                        CommonSlot.Add(ResultParse.Split(new Char[] { '[' })[1]);
                                                    }
                                                }

                                            }
                                        }
                                    }

                                    /// FINE SE HO TROVATO ESATTAMENTE LO SCENARIO DINAMICO SELEZIONATO

                                    /// TROVO GLI ID DEGLI SCENARI SELEZIONATI
                                    foreach (string Result in TempList)
                                    {
                                        foreach (string Result1 in CommonSlot)
                                        {
                                            if (Result.Contains(Result1))
                                            {
                                                ListSlotDeleted.Add(Result);
                                            }
                                        }
                                    }

                                    /// NELLE FESTIVITÀ NON CANCELLO L'INTERA RIGA, PERCHÈ POTREBBE ESSERCI ALMENO UNA RIGA DI QUELLA DATA.
                                    if (TempList.Count > 2)
                                    {
                                        foreach (string ID in ListSlotDeleted)
                                        {
                                            /// CANCELLO TUTTA LA RIGA IN BASE AL SINGOLO ID
                                            Split[i] = Split[i].Replace(ID + "]", "");
                                        }
                                    }
                                    else
                                    {
                                        foreach (string ID in ListSlotDeleted)
                                        {
                                            /// SE L'ULTIMO ID = SCENARIO DINAMICO, CANCELLO TUTTA LA RIGA
                                            if (ID.Substring(17, 4) == "A000" || ID.Substring(17, 4) == "a000")
                                            {
                                                Split[i] = Split[i].Replace(Split[i].Substring(0, 19) + ID + "]", "");
                                            }
                                            else
                                            {
                                                Split[i] = Split[i].Replace(ID + "]", "");
                                            }
                                        }
                                    }


                                }
                            }

                            NewListSlot = "";
                            foreach (string Result in Split)
                            {
                                if (Result.Length > 14)
                                {
                                    NewListSlot += Result + "|";
                                }
                            }

                            if (NewListSlot == "")
                            {
                                // This empty-holidays text "!#holidays:#!|" is exactly the reply
                                // SetCurrentGwSchedulerHolidays stores as "".
                                NewListSlot = "!#holidays:" + "#!|";
                            }
                        }       // end dello scenario dinamico

                        // Infissi  -  Group  - Def
                        else
                        {

                            /// STEP 3 → PER TUTTE LE DESTINAZIONI CREO I VARI COMANDI DA MANDARE
                            ListTopics = "";
                            ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";

                            /// PULISCO LA VARIABILE
                            ListCommands = "";
                            Split = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays.Split(new Char[] { '|' });


                            /// STEP 4 →
                            for (int i = 0; i < Split.Length; i++)
                            {
                                // Holiday lines are found by day code plus the date as YYYYMMDD.
                                // PutZeroInFrontOfNumber pads month and day, so month 3 and day 9
                                // become "03" and "09".
                                if (Split[i].Contains(  SlotSelected.DayCode 
                                                        + SlotSelected.SpecificDate.Year.ToString() 
                                                        + PutZeroInFrontOfNumber(SlotSelected.SpecificDate.Month.ToString()) 
                                                        + PutZeroInFrontOfNumber(SlotSelected.SpecificDate.Day.ToString())
                                                        ))
                                {
                                    foreach (SlotSchedulerDestination SchedulerDestination in SlotSelected.DestinationList)
                                    {
                                        if (SchedulerDestination.IdNetwork == App.CurrentConfiguration.IDNetwork)
                                        {

                                            // The true flag makes GetIDSlot search the holidays
                                            // cache with the same day-plus-date key used here.
                                            List<string> LightIDs = GetIDSlot(SchedulerDestination.GroupName, true);


                                            string[] Commands = Split[i].Split(new Char[] { ']' });
                                            List<string> TempList = new List<string>();
                                            List<string> ListSlotDeleted = new List<string>();

                                            if (Commands.Length != 0)
                                            {
                                                for (int j = 0; j < Commands.Length; j++)
                                                {
                                                    if (Commands[j] != "#!")
                                                    {
                                                        if (Commands[j].Contains("holidays"))
                                                        {
                                                            Commands[j] = Commands[j].Substring(19);
                                                        }

                                                        TempList.Add(Commands[j]);
                                                    }
                                                }
                                                foreach (string Result in TempList)
                                                {
                                                    foreach (string Result1 in LightIDs)
                                                    {
                                                        if (Result.Contains(Result1))
                                                        {
                                                            ListSlotDeleted.Add(Result);
                                                        }
                                                    }
                                                }

                                                // With more than one entry only the matched entries
                                                // go. With a single entry the 19-character date
                                                // prefix is removed with it, which leaves just "#!";
                                                // the length filter below then drops that line.
                                                if (TempList.Count > 1)
                                                {
                                                    foreach (string ID in ListSlotDeleted)
                                                    {
                                                        // REMOVE WHOLE ROW WHEN SINGLE ID MATCH
                                                        Split[i] = Split[i].Replace(ID + "]", "");
                                                    }
                                                }
                                                else
                                                {
                                                    /// CANCELLO TUTTA LA RIGA
                                                    foreach (string ID in ListSlotDeleted)
                                                    {
                                                        Split[i] = Split[i].Replace(Split[i].Substring(0, 19) + ID + "]", "");
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    break;
                                }
                            }

                            NewListSlot = "";
                            foreach (string Result in Split)
                            {
                                if (Result.Length > 14)
                                {
                                    NewListSlot += Result + "|";
                                }
                            }

                            if (NewListSlot == "")
                            {
                                NewListSlot = "!#holidays:" + "#!|";
                            }
                        }       

                        /// STEP 5 → RISCRIVO LA RIGA DEL GATEWAY CON LE MODIFICHE DI CANCELLAZIONE DELLO SLOT SELEZIONATO
                        ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays = NewListSlot;


                        /// STEP 6 → AGGIUNGO LA RISPOSTA DA RILASCIARE NEL CASO DI CORRETTA CANCELLAZIONE
                        ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";
                        // Pairs with the topic added above, so the queue holds the holidays write
                        // followed by a reload of the holidays list.
                        ListCommands += ";!#getlisth#!\n\r;";


                    }       // End holidays
                    #endregion


                    /// CONNESSIONE ED INVIO DEI COMANDI
                    ConnectionState = CONN_STATE_WAIT;
                    // The cache edit is already done; from here the queued commands go through the
                    // normal connect-and-send path.
                    TryToMqttConnect();
                }
            }
            catch (Exception ex)
            {
            }
        }





        /// <summary>
        /// RITORNO GLI ID DEGLI SLOT IN CUI LAMPIONE APPARTIENE
        /// ANCHE DELLO SCENARIO STESSO 
        /// </summary>
        /// <param name="LampName"></param>
        /// <returns></returns>
        private List<string> GetIDSlot(string LampName, bool IsHolidays = false)
        {
            // Collects the IDs of entries for the day in SlotSelected whose destination, light
            // value and times all match. The destination code is "z" plus the group ID for groups,
            // "z000" for the whole network, and "z" plus the lamp's decimal address otherwise. The
            // method reads the SlotSelected field, so that field must hold the entry first. It
            // returns an empty list when nothing matches and null when parsing throws.
            try
            {
                List<string> IDs = new List<string>();


                #region Normal Slot
                if (!IsHolidays)
                {
                    string[] Split = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split(new Char[] { '|' });
                    for (int i = 0; i < Split.Length; i++)
                    {
                        // Unlike the delete loop, this loop does not break, so every line
                        // containing the day code is searched and IDs from all of them are
                        // gathered.
                        if (Split[i].Contains(SlotSelected.DayCode))
                        {
                            string[] Commands = Split[i].Split(new Char[] { ']' });
                            List<string> TempList = new List<string>();

                            if (Commands.Length != 0)
                            {
                                for (int j = 0; j < Commands.Length; j++)
                                {
                                    if (Commands[j] != "#!")
                                    {
                                        if (Commands[j].Contains("calendar"))
                                        {
                                            Commands[j] = Commands[j].Substring(12);
                                        }

                                        TempList.Add(Commands[j]);
                                    }
                                }



                                /// PASSO III - GENERO UN COMANDO PER OGNI SLOT DELLO SCHEDULEE
                                /// GRUPPI OF LAMPS                                
                                if (SlotSelected.strDestination.Contains(AppResources.txtGroups) || SlotSelected.strDestination.Contains(AppResources.txtGroup))
                                {
                                    /// CIRCA → SE è UN GRUPPO
                                    foreach (string Res in TempList)
                                    {
                                        // A group entry carries "z" plus the three-digit group ID
                                        // from GetAddressForGroup; for example, group 5 gives
                                        // "z005". The match is by Contains, so the code can appear
                                        // anywhere in the entry.
                                        if (Res.Contains("z" + GetAddressForGroup(LampName)) && Res.Substring(17, 4) == SlotSelected.LightValue)
                                        {

                                            if (SlotSelected.TimeStart.Length > 5)
                                            {
                                                if (Res.Substring(2, 5) == SlotSelected.TimeStart.Substring(13) &&
                                                Res.Substring(8, 5) == SlotSelected.TimeEnd)
                                                {
                                                    IDs.Add(Res.Split(new Char[] { '[' })[1]);
                                                }
                                            }
                                            else
                                            {
                                                if (Res.Substring(2, 5) == SlotSelected.TimeStart &&
                                                Res.Substring(8, 5) == SlotSelected.TimeEnd)
                                                {
                                                    IDs.Add(Res.Split(new Char[] { '[' })[1]);
                                                }
                                            }

                                        }
                                    }
                                }
                                else if (SlotSelected.strDestination.Contains(AppResources.txtWholeNetwork))        // WHOLE NETWORK
                                {
                                    foreach (string Res in TempList)
                                    {
                                        if (Res.Contains("z000") && Res.Substring(17, 4) == SlotSelected.LightValue)
                                        {
                                            if (SlotSelected.TimeStart.Length > 5)
                                            {
                                                if (Res.Substring(2, 5) == SlotSelected.TimeStart.Substring(13) &&
                                                Res.Substring(8, 5) == SlotSelected.TimeEnd)
                                                {
                                                    IDs.Add(Res.Split(new Char[] { '[' })[1]);
                                                }
                                            }
                                            else
                                            {
                                                if (Res.Substring(2, 5) == SlotSelected.TimeStart &&
                                                Res.Substring(8, 5) == SlotSelected.TimeEnd)
                                                {
                                                    IDs.Add(Res.Split(new Char[] { '[' })[1]);
                                                }
                                            }

                                        }
                                    }
                                }
                                else        // SINGLE LAMP
                                {
                                    /// CIRCA → SE è UNA LAMPADINA SINGOLA
                                    foreach (string Res in TempList)
                                    {


                                        // A lamp entry carries "z" plus
                                        // GetAddressInHexFromLampName's result. A lamp that is not
                                        // found yields "000", so its search uses the same "z000"
                                        // as the whole-network case.
                                        if (Res.Contains("z" + GetAddressInHexFromLampName(LampName)) && Res.Substring(17, 4) == SlotSelected.LightValue)
                                        {
                                            if (SlotSelected.TimeStart.Length > 5)
                                            {
                                                if (Res.Substring(2, 5) == SlotSelected.TimeStart.Substring(13) &&
                                                Res.Substring(8, 5) == SlotSelected.TimeEnd)
                                                {
                                                    IDs.Add(Res.Split(new Char[] { '[' })[1]);
                                                }
                                            }
                                            else
                                            {
                                                if (Res.Substring(2, 5) == SlotSelected.TimeStart &&
                                                Res.Substring(8, 5) == SlotSelected.TimeEnd)
                                                {
                                                    IDs.Add(Res.Split(new Char[] { '[' })[1]);
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }


                }
                #endregion


                #region Holidays
                else
                {
                    // The holidays path mirrors the calendar path. The only differences are the
                    // day-plus-date line key and the 19-character prefix strip.
                    string[] Split = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays.Split(new Char[] { '|' });
                    for (int i = 0; i < Split.Length; i++)
                    {
                        if (Split[i].Contains(  SlotSelected.DayCode +
                                                                                        SlotSelected.SpecificDate.Year.ToString() +
                                                                                        PutZeroInFrontOfNumber(SlotSelected.SpecificDate.Month.ToString()) +
                                                                                        PutZeroInFrontOfNumber(SlotSelected.SpecificDate.Day.ToString())    ))
                        {
                            string[] Commands = Split[i].Split(new Char[] { ']' });
                            List<string> TempList = new List<string>();

                            if (Commands.Length != 0)
                            {
                                for (int j = 0; j < Commands.Length; j++)
                                {
                                    if (Commands[j] != "#!")
                                    {
                                        if (Commands[j].Contains("holidays"))
                                        {
                                            Commands[j] = Commands[j].Substring(19);
                                        }

                                        TempList.Add(Commands[j]);
                                    }
                                }



                                /// PASSO III - GENERO UN COMANDO PER OGNI SLOT DELLO SCHEDULEE
                                /// GRUPPI OF LAMPS                                
                                if (SlotSelected.strDestination.Contains(AppResources.txtGroups) || SlotSelected.strDestination.Contains(AppResources.txtGroup))
                                {
                                    /// CIRCA → SE è UN GRUPPO
                                    foreach (string Res in TempList)
                                    {
                                        if (Res.Contains("z" + GetAddressForGroup(LampName)) && Res.Substring(17, 4) == SlotSelected.LightValue)
                                        {

                                            if (SlotSelected.TimeStart.Length > 5)
                                            {
                                                if (Res.Substring(2, 5) == SlotSelected.TimeStart.Substring(13) &&
                                                Res.Substring(8, 5) == SlotSelected.TimeEnd)
                                                {
                                                    IDs.Add(Res.Split(new Char[] { '[' })[1]);
                                                }
                                            }
                                            else
                                            {
                                                if (Res.Substring(2, 5) == SlotSelected.TimeStart &&
                                                Res.Substring(8, 5) == SlotSelected.TimeEnd)
                                                {
                                                    IDs.Add(Res.Split(new Char[] { '[' })[1]);
                                                }
                                            }

                                        }
                                    }
                                }
                                else if (SlotSelected.strDestination.Contains(AppResources.txtWholeNetwork))        // WHOLE NETWORK
                                {
                                    foreach (string Res in TempList)
                                    {
                                        if (Res.Contains("z000") && Res.Substring(17, 4) == SlotSelected.LightValue)
                                        {
                                            if (SlotSelected.TimeStart.Length > 5)
                                            {
                                                if (Res.Substring(2, 5) == SlotSelected.TimeStart.Substring(13) &&
                                                Res.Substring(8, 5) == SlotSelected.TimeEnd)
                                                {
                                                    IDs.Add(Res.Split(new Char[] { '[' })[1]);
                                                }
                                            }
                                            else
                                            {
                                                if (Res.Substring(2, 5) == SlotSelected.TimeStart &&
                                                Res.Substring(8, 5) == SlotSelected.TimeEnd)
                                                {
                                                    IDs.Add(Res.Split(new Char[] { '[' })[1]);
                                                }
                                            }

                                        }
                                    }
                                }
                                else        // SINGLE LAMP
                                {
                                    /// CIRCA → SE è UNA LAMPADINA SINGOLA
                                    foreach (string Res in TempList)
                                    {


                                        if (Res.Contains("z" + GetAddressInHexFromLampName(LampName)) && Res.Substring(17, 4) == SlotSelected.LightValue)
                                        {
                                            if (SlotSelected.TimeStart.Length > 5)
                                            {
                                                if (Res.Substring(2, 5) == SlotSelected.TimeStart.Substring(13) &&
                                                Res.Substring(8, 5) == SlotSelected.TimeEnd)
                                                {
                                                    IDs.Add(Res.Split(new Char[] { '[' })[1]);
                                                }
                                            }
                                            else
                                            {
                                                if (Res.Substring(2, 5) == SlotSelected.TimeStart &&
                                                Res.Substring(8, 5) == SlotSelected.TimeEnd)
                                                {
                                                    IDs.Add(Res.Split(new Char[] { '[' })[1]);
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                #endregion

                return IDs;
            }
            catch (Exception ex)
            {
                return null;
            }
        }







        /// <summary>
        /// Converts the matching lamp's hex BllAddress to decimal and adds 100; for example, "0A"
        /// gives 10 + 100 = "110". When the lamp has several drivers, the last driver's address
        /// wins because the loops never stop early. No match returns "000", and a bad hex string
        /// returns "" from the catch.
        /// </summary>
        private string GetAddressInHexFromLampName(string LampName)
        {
            try
            {
                /// CALCOLO LO SPOSTAMENTO DI 100 DECIMALE E PREPARO LA GESTIONE A LED
                int DecNumber = 0;
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                    {
                        if (Lamp.LampName == LampName)
                        {
                            DecNumber = Convert.ToInt32(Driver.BllAddress, 16);
                            DecNumber += 100;
                        }
                    }
                }
                if (DecNumber == 0)
                {
                    return "000";
                }
                else
                {
                    return DecNumber.ToString();
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }






        /// <summary>
        /// Formats the group's decimal ID as at least three digits, so 7 becomes "007" and 1234
        /// stays "1234". Returns "" if the lookup throws.
        /// </summary>
        private string GetAddressForGroup(string GroupName)
        {
            try
            {
                int DecNumber = App.CurrentConfiguration.GetGroupIdDec(GroupName);

                return DecNumber.ToString("D3");
            }
            catch (Exception ex)
            {
                return "";
            }
        }







        /// <summary>
        /// Flips one entry between enabled and disabled by rewriting it in the cached calendar or
        /// holidays text: a lower-case light value means enabled and upper-case means disabled. The
        /// new text is queued, followed by reloads of both lists. A dynamic scene whose light value
        /// is "a000" or "A000" also flips a companion "002" entry placed just after its end time,
        /// which may sit on the next day's line.
        /// </summary>
        public async void EnableDisableSingleSlot(SlotScheduler SlotSelected, bool IsEnable)
        {
            try
            {
                if (SlotSelected != null)
                {

                    /// MESSAGGIO DI CARICAMENTO PER CONNESSIONE AL GATEWAY IN CORSO...
                    if (bLoadingPopupEnabled == false)
                    {
                        bLoadingPopupEnabled = true;
                        if (IsRemote == true)
                        {
                            LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingRemoteBll);
                        }
                        else
                        {
                            LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingBll);
                        }

                        await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                    }


                    string[] Split = null;
                    string NewListSlot;
                    string OldListSlot = "";
                    string FinalOldSlot = "";
                    string FinalNewSlot = "";

                    /// PULISCO LE VARIABILI PRIMA DI RICARICARLE
                    /// NEL PROGETTO LE RIEMPO SUBITO PER LA DURATA DELL' HANDSHAKE
                    ListTopics = "";
                    ListCommands = "";


                    /// PER TUTTE LE DESTINAZIONI
                    /// STEP.2 - CREO I VARI COMANDI DA MANDARE
                    ListTopics = "";
                    ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";

                    /// PULISCO LA VARIABILE
                    ListCommands = "";


                    /// STEP 5-A → SE è UNO SCENARIO DINAMICO
                    if (SlotSelected.LightValue.StartsWith("a") || SlotSelected.LightValue.StartsWith("A"))
                    {
                        if(SlotSelected.DayCode.Contains("holidays"))
                        {
                            Split = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays.Split(new Char[] { '|' });
                        }else{
                            Split = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split(new Char[] { '|' });
                        }
                        

                        for (int i = 0; i < Split.Length; i++)
                        {
                            if (Split[i].Contains(SlotSelected.DayCode))
                            {
                                string Search = "";
                                FinalOldSlot = "";


                                if (SlotSelected.TimeStart.Length > 5)
                                {
                                    // Search is the entry text from the times through the
                                    // destination and light value, for example "#d08:00a15:00" +
                                    // "z000" + light value. FinalNewSlot is the same text with
                                    // only the light value's case changed, so the Replace below
                                    // changes nothing but that case.
                                    Search += "#d" + SlotSelected.TimeStart.Substring(13) + "a" + SlotSelected.TimeEnd;
                                }else{
                                    Search += "#d" + SlotSelected.TimeStart + "a" + SlotSelected.TimeEnd;
                                }



                                // Destination is appended as it stands, and its characters 1 to 3
                                // are read as a number. Zero together with the network label means
                                // the whole network; the companion step below also treats 1 to 99
                                // as a group and values above 100 as a lamp. If strDestination
                                // fits none of the labels, Search gets no destination part and may
                                // match nothing.
                                if (SlotSelected.strDestination == AppResources.txtDynamicSceneNwk && Convert.ToInt32(SlotSelected.Destination.Substring(1, 3)) == 0)
                                {
                                    Search += "z000";     // WHOLE NETWORK  
                                }
                                else if (SlotSelected.strDestination.Contains(AppResources.txtGroup))
                                {
                                    Search += SlotSelected.Destination;     // LAMP
                                }
                                else if(SlotSelected.strDestination ==  AppResources.txtDynamicSceneLamp || SlotSelected.strDestination.Contains(AppResources.txtDynamicSceneLamp) )
                                {
                                    Search += SlotSelected.Destination;     // LAMP
                                }

                                FinalNewSlot = Search;
                                Search += SlotSelected.LightValue;     // SCENA DINAMICA
                                if (IsEnable == true)
                                {
                                    FinalNewSlot += SlotSelected.LightValue.ToLower();                                
                                }else{
                                    FinalNewSlot += SlotSelected.LightValue.ToUpper();                                                                     
                                }
                                Split[i] = Split[i].Replace(Search, FinalNewSlot);

                                /// SE LA SLOT NON E' 23:59 AGGIORNO LA SLOT TERMINALE SU HALO OFF (!)
                                if (SlotSelected.LightValue == "a000" || SlotSelected.LightValue == "A000")
                                {
                                    OldListSlot = "";
                                    // The companion entry is expected one minute after the end.
                                    // For an end of "18:30", parsing gives 18:30:00; adding one
                                    // and two minutes and trimming the seconds gives "18:31" and
                                    // "18:32", so the search text is "#d18:31a18:32". An end of
                                    // "23:59" or "23:58" uses "#d00:00a00:01" instead, on the next
                                    // day's line.
                                    if (SlotSelected.TimeEnd == "23:59" || SlotSelected.TimeEnd == "23:58")
                                    {
                                        OldListSlot += "#d00:00a00:01";
                                    }else{
                                        TimeSpan ParsedTimeSpan;
                                        TimeSpan.TryParse(SlotSelected.TimeEnd, out ParsedTimeSpan);

                                        OldListSlot += "#d" + ParsedTimeSpan.Add(new TimeSpan(0, 1, 0)).ToString().Substring(0, ParsedTimeSpan.ToString().Length - 3) + "a" + ParsedTimeSpan.Add(new TimeSpan(0, 2, 0)).ToString().Substring(0, ParsedTimeSpan.ToString().Length - 3) ;
                                    }


                              
                                    
                                    /// SE è UN GRUPPO
                                    if (SlotSelected.strDestination == AppResources.txtDynamicSceneNwk && Convert.ToInt32(SlotSelected.Destination.Substring(1, 3)) == 0)
                                    {
                                        OldListSlot += "z000";     // WHOLE NETWORK
                                    }
                                    else if (SlotSelected.strDestination.Contains(AppResources.txtGroup) && Convert.ToInt32(SlotSelected.Destination.Substring(1, 3)) > 0 && Convert.ToInt32(SlotSelected.Destination.Substring(1, 3)) < 100)
                                    {
                                        OldListSlot += SlotSelected.Destination;     // LAMP
                                    }
                                    else if(SlotSelected.strDestination ==  AppResources.txtDynamicSceneLamp || SlotSelected.strDestination.Contains(AppResources.txtDynamicSceneLamp) )
                                    {
                                        if(Convert.ToInt32(SlotSelected.Destination.Substring(1, 3)) > 100)         // SOLO LAMPADE
                                        {
                                            OldListSlot += SlotSelected.Destination;     // LAMP
                                        }
                                    }                                    


                                    FinalOldSlot = OldListSlot;

                                    // The companion follows the scene: enabling searches for
                                    // "A002" and writes "a002", and disabling does the reverse.
                                    if (IsEnable == true)
                                    {
                                        OldListSlot += "A002";     // SCENA DINAMICA
                                        FinalOldSlot += "a002";     // SCENA DINAMICA
                                    }else{
                                        OldListSlot += "a002";     // SCENA DINAMICA
                                        FinalOldSlot += "A002";     // SCENA DINAMICA
                                    }





                                }

                                break;
                            }
                        }

                        


                        if (SlotSelected.TimeEnd == "23:59" || SlotSelected.TimeEnd == "23:58")
                        {
                            // DayCode character 11 is the digit after "!#calendar:". Day 6 wraps
                            // to the line "!#calendar:0#"; any other day d looks in "!#calendar:"
                            // + (d + 1) + "#", so day 3 looks in day 4. The replace happens only
                            // if that line holds a "002" entry and contains the exact search text.
                            if (SlotSelected.DayCode.Substring(11, 1) == "6")
                            {
                                for (int i = 0; i < Split.Length; i++)
                                {
                                    if(Split[i].Contains("!#calendar:0#"))
                                    {
                                        if (Split[i].Contains("a002") || Split[i].Contains("A002"))
                                        {
                                            if (OldListSlot != "" && Split[i].Contains(OldListSlot))
                                            {
                                                Split[i] = Split[i].Replace(OldListSlot, FinalOldSlot);
                                            }
                                        }
                                    }
                                }

                            }
                            else
                            {

                                for (int i = 0; i < Split.Length; i++)
                                {
                                    string temp = (Convert.ToInt32(SlotSelected.DayCode.Substring(11, 1)) + 1).ToString();

                                    if (Split[i].Contains("!#calendar:" + temp + "#"))
                                    {
                                        if (Split[i].Contains("a002") || Split[i].Contains("A002"))
                                        {
                                            if (OldListSlot != "" && Split[i].Contains(OldListSlot))
                                            {
                                                Split[i] = Split[i].Replace(OldListSlot, FinalOldSlot);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            // The scene ends before midnight, so the companion is searched on the
                            // same day line.
                            for (int i = 0; i < Split.Length; i++)
                            {
                                if (Split[i].Contains(SlotSelected.DayCode))
                                {
                                    if (Split[i].Contains("a002") || Split[i].Contains("A002"))
                                    {
                                        if (OldListSlot != "" && Split[i].Contains(OldListSlot))
                                        {
                                            Split[i] = Split[i].Replace(OldListSlot, FinalOldSlot);
                                        }
                                    }
                                }
                            }
                        }











                        NewListSlot = "";
                        foreach (string Result in Split)
                        {
                            if (Result.Length > 14)
                            {
                                NewListSlot += Result + "|";
                            }
                        }

                        if (NewListSlot == "")
                        {
                            NewListSlot = "!#calendar:7#!" + "|";
                        }
                    }       // end dello scenario dinamico 
                    /// Step.5-B → SE NON E' E' UNO SCENARIO DINAMICO → IE' UNA SLOT NORMALE
                    else
                    {

                        // Infissi  -  Group  - Def

                        /// STEP 3 → PER TUTTE LE DESTINAZIONI CREO I VARI COMANDI DA MANDARE
                        ListTopics = "";
                        ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";

                        /// PULISCO LA VARIABILE
                        ListCommands = "";

                        if (SlotSelected.DayCode.Contains("holidays"))
                        {
                            Split = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays.Split(new Char[] { '|' });
                        }else{
                            Split = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split(new Char[] { '|' });
                        }


                        /// STEP 4 →
                        for (int i = 0; i < Split.Length; i++)
                        {
                            if (Split[i].Contains(SlotSelected.DayCode))
                            {
                                foreach (SlotSchedulerDestination SchedulerDestination in SlotSelected.DestinationList)
                                {
                                    if (SchedulerDestination.IdNetwork == App.CurrentConfiguration.IDNetwork)
                                    {
                                        string Search = "";

                                        if (SlotSelected.TimeStart.Length > 5)
                                        {
                                            Search += "#d" + SlotSelected.TimeStart.Substring(13) + "a" + SlotSelected.TimeEnd;
                                        }else{
                                            Search += "#d" + SlotSelected.TimeStart + "a" + SlotSelected.TimeEnd;
                                        }


                                        // An empty GroupName means the whole network. Otherwise
                                        // strDestination's label picks the encoding: a lamp with
                                        // address "0A" gives "z110", group 5 gives "z005", and any
                                        // other label gives "z000".
                                        if (SchedulerDestination.GroupName != "")
                                        {


                                            /// SE è UN SINGOLO DRIVER
                                            if(SlotSelected.strDestination.Contains(AppResources.txtDynamicSceneLamp) || 
                                                SlotSelected.strDestination.Contains(AppResources.txtSingleDevices) ||
                                                SlotSelected.strDestination.Contains(AppResources.txtSingleDevice))
                                            {
                                                // GetBllAddressByLampName returns "" for an unknown
                                                // lamp. The hex conversion then throws, and the call
                                                // ends in the catch with nothing queued.
                                                Search += "z" + (Convert.ToInt32(GetBllAddressByLampName(SchedulerDestination.GroupName), 16) + 100).ToString("D3");     // LAMP
                                            }
                                            /// SE è UN GRUPPO
                                            else if (SlotSelected.strDestination.Contains(AppResources.txtGroup) || 
                                                    SlotSelected.strDestination.Contains(AppResources.txtGroups)) 
                                            {
                                                Search += "z" +  App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).GetGroupIdDec(SchedulerDestination.GroupName).ToString("D3");     // LAMP
                                            }
                                            else
                                            {
                                                Search += "z000";     // WHOLE NETWORK
                                            }

                                        }
                                        else
                                        {
                                            Search += "z000";     // WHOLE NETWORK
                                        }

                                        string temp = Search;
                                        Search += SlotSelected.LightValue;


                                        if (IsEnable == true)
                                        {
                                            temp += SlotSelected.LightValue.ToLower();
                                        }
                                        else
                                        {
                                            temp += SlotSelected.LightValue.ToUpper();
                                        }
                                        List<string> LightIDs = new List<string>();

                                        if (SlotSelected.DayCode.Contains("holidays"))
                                        {
                                            LightIDs = GetIDSlot(SchedulerDestination.GroupName, true);        // TRUE → CAPISCO CHE È UNA FESTIVITÀ
                                        }else{
                                            LightIDs = GetIDSlot(SchedulerDestination.GroupName);
                                        }


                                        // Only the first ID from GetIDSlot is used, with its
                                        // brackets. An empty or null result makes LightIDs[0]
                                        // throw, and the call ends in the catch with nothing
                                        // queued and the loading popup still open.
                                        Split[i] = Split[i].Replace(Search + "[" + LightIDs[0] + "]", temp + "[" + LightIDs[0] + "]");

                                    }
                                }

                                break;
                            }
                        }

                        NewListSlot = "";
                        foreach (string Result in Split)
                        {
                            if (Result.Length > 14)
                            {
                                NewListSlot += Result + "|";
                            }
                        }

                        if (SlotSelected.DayCode.Contains("holidays"))
                        {
                            if (NewListSlot == "")
                            {
                                NewListSlot = "!#holidays:" + "#!" + "|";
                            }
                        }else{
                            if (NewListSlot == "")
                            {
                                NewListSlot = "!#calendar:7#!" + "|";
                            }
                        }

                    }
                    
                    if(SlotSelected.DayCode.Contains("holidays"))
                    {
                        // The new text ends with ';', so it becomes the first queue element; here
                        // the separator is added after the write rather than in front of the
                        // reload.
                        ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays = NewListSlot + ";";
                    }else{
                        ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = NewListSlot + ";";
                    }




                    // Three topics are paired with three commands: the topic of the write,
                    // then the transmit topic for each of the two reloads.
                    ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";
                    ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";
                    ListCommands += ("!#getlistc#!" + "\n\r" + ";");
                    ListCommands += ("!#getlisth#!" + "\n\r" + ";");


                    ConnectionState = CONN_STATE_WAIT;
                    TryToMqttConnect();
                }
            }
            catch (Exception ex)
            {
            }
        }







        /// <summary>
        /// True (enable) sends "!#setstop0" and false sends "!#setstop1". Both list reloads and a
        /// state read follow, so four commands go out on four topics. The "set" in the first
        /// command is what TryToMqttSendCommand looks for when it moves on without waiting for that
        /// command's reply.
        /// </summary>
        public async void SetSchedulerStatus(bool State)
        {
            try
            {
                /// RIMUOVO TUTTI I PARAMETRI A VIDEO PER IL CARICAMENTO
                this.lblMsgError.Text = "";
                this.lblMsgError.IsVisible = false;
                this.btnRetry.IsVisible = false;

                /// MESSAGGIO DI CARICAMENTO PER CONNESSIONE AL GATEWAY IN CORSO...
                if (bLoadingPopupEnabled == false)
                {
                    bLoadingPopupEnabled = true;
                    if (IsRemote == true)
                    {
                        LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingRemoteBll);
                    }
                    else
                    {
                        LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingBll);
                    }

                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                }


                /// PULISCO LE VARIABILI PRIMA DI RICARICARLE
                /// NEL PROGETTO LE RIEMPO SUBITO PER LA DURATA DELL' HANDSHAKE
                ListTopics = "";
                ListCommands = "";


                /// PER TUTTE LE DESTINAZIONI
                /// STEP.2 - CREO I VARI COMANDI DA MANDARE


                /// PER ABILITARE/DISABILITRE LO SCHEDULER
                ListTopics = "";
                ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";
                ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";
                ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";
                ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";

                /// PULISCO LA VARIABILE
                ListCommands = "";
                if (State == true)
                {
                    ListCommands += "!#setstop0" + "\n\r" + ";";
                }
                else
                {
                    ListCommands += "!#setstop1" + "\n\r" + ";";
                }

                ListCommands += "!#getlistc#!" + "\n\r" + ";";
                ListCommands += "!#getlisth#!" + "\n\r" + ";";
                ListCommands += "!#getstate" + "\n\r" + ";";


                ConnectionState = CONN_STATE_WAIT;
                TryToMqttConnect();
            }
            catch (Exception ex)
            {

            }
        }





        /// <summary>
        /// Rebuilds the list from the cached scheduler of the current network without contacting
        /// the gateway. This is why it can run both at the end of any queue and right after a day
        /// change.
        /// </summary>
        public async void ShowMqttScheduler()
        {
            try
            {
                bool IsSchedulerEnabled = true;

                /// CHIUSURA DELLa POPUP DI LOADING
                if (bLoadingPopupEnabled == true)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync(true);
                }

                List<Scheduler> ListNetworks = new List<Scheduler>();
                ListNetworks.Add(App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler);

                /// STATO DELLO SCHEDULER

                if (App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.IsEnabled == false)
                {
                    IsSchedulerEnabled = false;
                }



                /// GESTIONE DELLO STATO DELL' L' IMMAGINE E DEL TESTO
                if (IsSchedulerEnabled == true)
                {
                    // The image and label offer the opposite of the current state: an enabled
                    // scheduler shows the disable action. The confirm branch of App_EndOperation
                    // reads this label text to decide what to send.
                    imgSchedulerStatus.Source = "scheduler_disable";
                    lblSchedulerStatus.Text = AppResources.txtDisableScheduler;
                }
                else
                {
                    imgSchedulerStatus.Source = "scheduler_enable";
                    lblSchedulerStatus.Text = AppResources.txtEnableScheduler;
                }


                imgSchedulerStatus.Opacity = 1;
                lblSchedulerStatus.Opacity = 1;
                imgDeleteScheduler.Opacity = 1;
                lblDeleteScheduler.Opacity = 1;

                btnDaySelected.Opacity = 1;
                btnDaySelected.IsEnabled = true;

                // The view model receives the button's day text, so the day chosen in the menu
                // decides what it builds. The OK branch of App_EndOperation later clears this
                // instance's list, so that branch expects this field to be set.
                MyMultinetworkScheduler = new SchedulingNetworkViewModel(ListNetworks, btnDaySelected.Text, IsSchedulerEnabled);


                /// SE NON C'È NESSUNA REGOLA DOPO IL PARSING LA LISTA RESTERÀ VUOTA!
                if (MyMultinetworkScheduler.IsEmpty())
                {
                    // An empty result hides the list and shows the create-rule message; the add
                    // button still appears for users with edit rights.
                    ListSchedulerSlots.IsVisible = false;
                    if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited && App.CurrentUser.UserUnknown != true)
                    {
                        btnAddSlot.IsVisible = true;
                    }
                    ShowUpdateIpAddressButton(false);
                    lblMsgError.Text = AppResources.txtCreateNewRuleMsg;
                    lblMsgError.IsVisible = true;
                    btnRetry.IsVisible = false;
                    return;
                }


                /// ICONA DI REFRESH
                /// ICONA DI AGGIUNTA                
                lblMsgError.IsVisible = false;
                btnRetry.IsVisible = false;

                if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited && App.CurrentUser.UserUnknown != true)
                {
                    btnAddSlot.IsVisible = true;
                }


                ListSchedulerSlots.IsVisible = true;
                // The height follows the row count; for example, four rows make the list four row
                // heights tall.
                ListSchedulerSlots.HeightRequest = (ListViewRowHeight * MyMultinetworkScheduler.DayWeekSlotSchedulerList.Count);
                this.BindingContext = MyMultinetworkScheduler;

            }
            catch (Exception ex)
            {
            }
        }






        /// <summary>
        /// SETTAGGIO DEL CALENDARIO → PARSING E SALVATAGGIO SULLA VARIABILE DEL GATEWAY
        ///                     
        ///  1)   !#calendar:14:0800F00FA001]3:0800F00Fz00CA002]4:0800F00Fz00CA002].#!
        ///       |       |  │  |  |    |    |   │  |      |
        ///       │  1    │  2   3    4    5    6   7      8
        ///       
        /// NOME   = ID NETWORK
        /// 1      = RIGA DEL DATABASE: !#calendar≡14 → Calendar7-Day
        /// 2      = Numero Slot dello Scheduler 
        /// 3      = Local ID dello StartTime
        /// 4      = StartTime 08:00 
        /// 5      = Local ID dello EndTime
        /// 6      = EndTime 15:00
        /// 7      = LampName → Freddo 4000K
        /// 8      = Ligh Value → Accesso 100%
        /// 
        /// </summary>
        /// <param name="SchedulerFile"></param>
        public void SetCurrentGwSchedulerCalendar(string SchedulerFile)
        {
            // Stores a calendar reply only while the current network is still the one the commands
            // were sent for; otherwise the reply is dropped. Line feeds are removed first. A reply
            // containing "calendar:7", the text the delete path sends for an empty schedule, is
            // stored as "" so the list shows no entries.
            try
            {
                if (App.CurrentConfiguration.IDNetwork == CurrentNetwork.IDNetwork)
                {
                    App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.IdNetwork = App.CurrentConfiguration.IDNetwork;
                    SchedulerFile = SchedulerFile.Replace("\n", "");

                    if (SchedulerFile.Contains("calendar:7"))
                    {
                        SchedulerFile = "";
                    }

                    App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = SchedulerFile;
                }
            }
            catch (Exception ex)
            {
            }

        }





        /// <summary>
        /// SETTAGGIO DELLE vacanze                          
        /// </summary>
        /// <param name="SchedulerFile"></param>
        public void SetCurrentGwSchedulerHolidays(string SchedulerFile)
        {
            // Same rules as the calendar setter. Here the exact empty reply "!#holidays:#!|" is
            // the one stored as "".
            try
            {
                if (App.CurrentConfiguration.IDNetwork == CurrentNetwork.IDNetwork)
                {
                    App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.IdNetwork = App.CurrentConfiguration.IDNetwork;
                    SchedulerFile = SchedulerFile.Replace("\n", "");

                    if (SchedulerFile.Contains("!#holidays:#!|"))
                    {
                        SchedulerFile = "";
                    }

                    App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationStringHolidays = SchedulerFile;
                }
            }
            catch (Exception ex)
            {
            }

        }






        /// <summary>
        /// SETTAGGIO DELLO STATO DELLO SCHEDULER                             
        /// </summary>
        /// <param name="State"></param>
        public void SetCurrentGwSchedulerStatus(bool State)
        {
            // IsEnabled is the value ShowMqttScheduler reads to choose the image and label, so it
            // takes effect on the next redraw.
            try
            {
                if (App.CurrentConfiguration.IDNetwork == CurrentNetwork.IDNetwork)
                {
                    App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.IsEnabled = State;
                }
            }
            catch (Exception ex)
            {
            }

        }




        /// <summary>
        /// ALLERT MESSAGE PER ERRORE CONNESSIONE GATEWAY
        /// </summary>
        public async void AlertErrorBLE()
        {
            // Shows the connection error view: it closes the loading popup, drops the connection
            // task, shows the retry button, hides the list and add button, and greys the other
            // controls to 0.1 opacity. imgSchedulerStatus_Tapped and imgDeleteScheduler_Tapped
            // check btnRetry.IsVisible, so those taps do nothing until a retry succeeds.
            try
            {
                /// CHIUSURA DELLa POPUP DI LOADING
                if (bLoadingPopupEnabled == true)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync(true);
                }

                /// RESET DEL TASK DI CONNESSIONE
                if (MqTTConnectionTask != null)
                {
                    MqTTConnectionTask = null;
                }

                lblMsgError.Text = AppResources.txtGwConnectionError;
                lblMsgError.IsVisible = true;
                btnRetry.IsVisible = true;


                // The update-IP button appears only if ShowUpdateIpAddressButton finds both an
                // SSID and a usable IP for the mini gateway.
                this.ShowUpdateIpAddressButton(true);

                /// DISABILITAZIONE DEI CONTROLLI
                btnAddSlot.IsVisible = false;

                ListSchedulerSlots.IsVisible = false;

                NavigationBar.IsAddVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsPreviousVisible = false;

                imgSchedulerStatus.Opacity = 0.1;
                lblSchedulerStatus.Opacity = 0.1;
                imgDeleteScheduler.Opacity = 0.1;
                lblDeleteScheduler.Opacity = 0.1;

                btnDaySelected.Opacity = 0.1;
                btnDaySelected.IsEnabled = false;

                /// RESTORE DELLE VARIABILI 
                if (IsDeleteRule == true || IsDeleteAllDay == true)
                {
                    IsDeleteRule = false;
                    IsDeleteAllDay = false;
                }
            }
            catch (Exception ex)
            {
            }
        }






        /// <summary>
        /// CONNESSIONE AL GATEWAY MQTT
        /// </summary>
        private async void TryToMqttConnect()
        {
            // Either starts a new connection, or, when a connection task exists and the state is
            // waiting, decides the next step from the queue. With commands left on the same
            // network, it raises EventMqttConnected itself so the existing connection is reused
            // without reconnecting. With an empty queue, it ends the run.
            try
            {

                /// SE SONO NELL'AZIONE DEFAULT O NON STO PIÙ TENTANDO LA CONNESSIONE (Task = null)
                if (ConnectionState == CONN_STATE_DEFAULT || MqTTConnectionTask == null)
                {
                    /// SE è UNA RETE IN LOCALE
                    if (IsRemote == false)
                    {
                        // The connect timer runs only for local networks; a remote attempt waits
                        // for MqttConnecting's own result.
                        TimeoutMqttConnectionCounter = 0;
                        App.StartTimer(tick_TimeoutDriverConnect, this.ClassId);
                    }

                    /// PARTE UN THREAD 
                    MqTTConnectionTask = new Task(() =>
                    {

                        // MqttConnecting waits on the broker connection, so it runs on a separate
                        // task and reports back only through the events it raises.
                        MqttConnecting();

                    });
                    MqTTConnectionTask.Start();
                }
                else        // SPIEGAZIONE STEP PER L'INVIO DEI COMANDI AL GTW
                {

                    NetworkInfo NetInfo;
                    bool ReadyToSend = false;
                    int NoCommand = 0;

                    /// STEP 1 → CONFRONTO LA RETE ATTUALE (CurrentConfiguration) CON LA VARIABILE GLOBALE (CurrentNetwork)
                    /// SE SONO NELLO STESSO NETWORK E NON HO FINITO DI INVIARE TUTTI I COMANDI → RILASCIA EventMqttConnected
                    NetInfo = App.CurrentConfiguration;

                    // Same network with commands left: the existing connection is reused, and the
                    // raised event makes the handler subscribe and send the first command.
                    if (CurrentNetwork.IDNetwork == NetInfo.IDNetwork && ListCommands != "")
                    {
                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttConnected);
                        App.RaiseEvent(this, Event);

                        ReadyToSend = true;
                    }


                    /// STEP 2 → AGGIORNO LA RETE ATTUALE CON LA VARIABILE GLOBALE DI CURRENT NETWORK
                    /// PERCHÉ MI METTO IN CONNESSIONE CON UN NUOVO GTW
                    if (ReadyToSend == false)
                    {
                        // The network changed since the commands were queued, so CurrentNetwork is
                        // switched over and a new connection is started for it.
                        if (ListCommands != "")
                        {
                            CurrentNetwork = App.CurrentConfiguration;

                            if (IsRemote == false)
                            {
                                TimeoutMqttConnectionCounter = 0;
                                App.StartTimer(tick_TimeoutDriverConnect, this.ClassId);
                            }

                            /// CONNESSIONE CON IL BROKER TRAMITE MQTTCONNECTING!

                            MqTTConnectionTask = new Task(() =>
                            {
                                MqttConnecting();
                            });
                            MqTTConnectionTask.Start();

                        }
                        else
                        {
                            NoCommand++;
                        }

                    }

                    //ALLERT
                    if (NoCommand == 1)
                    {
                        // End of a run. The state returns to idle before "Finito" is raised, so
                        // the reply handler takes the redraw path instead of sending again. Any
                        // recorded failures then produce the sending-error popup.
                        ConnectionState = CONN_STATE_DEFAULT;

                        if (IsDeleteRule == true || IsDeleteAllDay == true)
                        {
                            IsDeleteRule = false;
                            IsDeleteAllDay = false;

                        }

                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttResponse);
                        Event.Data = "Finito";
                        App.RaiseEvent(this, Event);

                        if(ListNetworkError != "")
                        {
                            AlertPopup mypopup = new AlertPopup(AppResources.txtAttention,
                                                                AppResources.txtMqttSendingError + App.CurrentConfiguration.NetworkName,
                                                                false
                                                                );
                            await Navigation.PushPopupAsync(mypopup);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }







        /// <summary>
        /// INVIO COMANDI DOPO L'EVENTO DI CONNESSIONE CON IL GATEWAY MQTT
        /// </summary>
        private async Task TryToMqttSendCommand()       // ALLA CONNESSIONE EFFETTUATA!
        {
            // Sends at most one command per call. After a 600 ms pause the head of both queues is
            // published and removed, the communication timer is started, and the call returns. The
            // next command goes out when a reply or timeout event calls this again. With an empty
            // queue it hands over to TryToMqttConnect, which ends the run.
            try
            {

                if (ConnectionState != CONN_STATE_DEFAULT)
                {
                    NetworkInfo NetInfo;
                    string[] strCommands;
                    string[] strTopics;

                    /// STEP 1 → CONFRONTO LA RETE ATTUALE (CurrentConfiguration) CON LA VARIABILE GLOBALE (CurrentNetwork)
                    /// SE SONO UGUALI NON CI SONO STATE VARIAZIONI DI RETE
                    NetInfo = App.CurrentConfiguration;

                    if (ListCommands != "")
                    {
                        if (CurrentNetwork.IDNetwork == NetInfo.IDNetwork)
                        {

                            // CALCOLO IL NUMERO DI PUBLISH
                            strCommands = ListCommands.Split(new Char[] { ';' });
                            strTopics = ListTopics.Split(new Char[] { ';' });


                            int j = 0;
                            // j stays 0, so the loop only ever looks at the head of the queue; the
                            // empty last element from Split(';') is what stops it.
                            while (strCommands[j] != "")
                            {
                                await Task.Delay(600);



                                /// PUBLISH DEL TOPIC E DEL COMANDO
                                if (!App.MqttService.SendMessage(strTopics[j], strCommands[j]))
                                {
                                    // A failed publish records the network name and empties both
                                    // queues; no communication timer is started for this command.
                                    ListNetworkError = ListNetworkError + "\n" + CurrentNetwork.NetworkName;

                                    /// SE I PUBLISH NON ESCONO
                                    ListCommands = "";
                                    ListTopics = "";
                                    return;
                                }


                                /// CANCELLAZIONE DELLE SINGOLE RETI DALLA LISTA DEI COMANDI EFFETTUATI
                                if (IsDeleteRule == true || IsDeleteAllDay == true || IsEnableDisableSlot == true || IsChangingSchedulerStatus == true)
                                {
                                    // Example: with ListCommands "A;B;" and head "A", Remove(0, 1
                                    // + 1) leaves "B;". The topic queue loses its head in the same
                                    // way, which keeps the pairs aligned.
                                    ListTopics = ListTopics.Remove(0, strTopics[j].Length + 1);
                                    ListCommands = ListCommands.Remove(0, strCommands[j].Length + 1);

                                    // The first command after a write-type operation counts as the
                                    // write itself, and three flags are cleared here;
                                    // IsChangingSchedulerStatus is not among them. For a command
                                    // containing "set", "calendar" or "holidays", an empty
                                    // EventMqttResponse is raised instead of starting the timer,
                                    // so the handler sends the next command without waiting for a
                                    // reply. Any other command returns here with no timer.
                                    IsDeleteRule = IsDeleteAllDay = IsEnableDisableSlot = false;

                                    if (strCommands[j].Contains("set"))       // ENABLE DISABLE SCHEDULER
                                    {
                                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttResponse);
                                        Event.Data = "";
                                        App.RaiseEvent(this, Event);
                                        break;
                                    }
                                    else if (strCommands[j].Contains("calendar") || strCommands[j].Contains("holidays"))
                                    {
                                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttResponse);
                                        Event.Data = "";
                                        App.RaiseEvent(this, Event);
                                        break;
                                    }
                                    return;
                                }


                                /// STEP 3 →  CANCELLAZIONE DEI COMANDI INVIATI
                                ListTopics = ListTopics.Remove(0, strTopics[j].Length + 1);
                                ListCommands = ListCommands.Remove(0, strCommands[j].Length + 1);



                                /// PER EVITARE CHIAMATE A RUOTA QUANDO CONTATTO NUOVAMENTE GATEWAY
                                TimeoutMqttCommunicationCounter = 0;
                                App.StartTimer(tick_TimeoutDriverCommunication, this.ClassId);
                                return;

                            }
                        }
                    }
                    else        // IN CASO REALE
                    {
                        if (CurrentNetwork.IDNetwork == NetInfo.IDNetwork)
                        {
                            // The queue is empty but the state is still waiting, so
                            // TryToMqttConnect finishes the run. Nothing happens if the network
                            // changed in the meantime.
                            TryToMqttConnect();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
            }
        }








        /// <summary>
        /// FUNZIONE PER CHECCKARE DI ESSERE À L'ULTIMA CONFIGURAZIONE DISPONIBILE
        /// </summary>
        private bool IsLastConnectionError()
        {
            // Records the failing network and decides whether to show the error now. Example:
            // starting from "", the first failure gives "\nNet", which splits into "" and "Net", a
            // count of 1; the queues are emptied and true is returned. A second failure before
            // InitDraderex gives a count of 2. If the network is unchanged, the queues are emptied
            // and false is returned; if another, unlisted network is current, CurrentNetwork
            // switches to it and the queues are kept.
            try
            {
                NetworkInfo NetInfo;
                int NoCommand = 0;
                string temp;


                /// STEP 1 → TENGO IN MEMORIA TUTTE LE RETI NON RAGGIUNGIBILI → DA URILIZZARE PER LE ALLERT > MESSAGGIO FINALE SULLE RETI NON RAGGIUNGIBILI
                ListNetworkError = ListNetworkError + "\n" + CurrentNetwork.NetworkName;

                /// STEP 2 → NELLE RETI NON CORRETTE RIMANE SEMPRE ATTIVO IL NETWORK NAME
                temp = CurrentNetwork.IDNetwork;


                foreach (string Values in ListNetworkError.Split(new Char[] { '\n' }))
                {
                    if (Values != "")
                    {
                        NoCommand++;
                    }
                }

                /// SE SONO SOLO IN UNA RETE ALLORA MOSTRO IMMEDIATAMENTE L'ERRORE ALL'USER
                if (NoCommand == 1)
                {
                    ListTopics = "";
                    ListCommands = "";
                    return true;
                }


                /// STEP 3 → CONFRONTO LA RETE ATTUALE (CurrentConfiguration) CON LA VARIABILE GLOBALE (CurrentNetwork)
                /// SE NON SONO UGUALI VUOL DIRE QUE L'ERRORE È EMERSO DOPO UN SENDCOMMAND
                NetInfo = App.CurrentConfiguration;

                if (CurrentNetwork.IDNetwork != NetInfo.IDNetwork && !ListNetworkError.Contains(NetInfo.NetworkName))
                {
                    CurrentNetwork = NetInfo;
                }
                else
                {
                    if (temp == NetInfo.IDNetwork)
                    {
                        ListTopics = "";
                        ListCommands = "";
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                // An exception counts as the last error, so the caller shows the error view.
                return true;
            }

        }






        /// <summary>
        /// BOTTONE UTILE PER APRIRE IL MENU 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnDaySelected_Clicked(object sender, System.EventArgs e)
        {
            // Opens the day menu after a short tap animation. The chosen name comes back as
            // EventMenuPopup data, where the button text is updated and the list rebuilt.
            try
            {
                await this.btnDaySelected.ScaleTo(1.3f, 50, Easing.Linear);
                await Task.Delay(100);
                await this.btnDaySelected.ScaleTo(1f, 50, Easing.Linear);



                List<string> options = new List<string>();
                options.Add(AppResources.txtMonday);
                options.Add(AppResources.txtTuesday);
                options.Add(AppResources.txtWednesday);
                options.Add(AppResources.txtThursday);
                options.Add(AppResources.txtFriday);
                options.Add(AppResources.txtSaturday);
                options.Add(AppResources.txtSunday);
                options.Add(AppResources.txtDate);

                // The first option whose name appears in the button text gets a " ◄" mark, so the
                // menu shows the current choice; the date option is listed last.
                for (int i = 0; i < options.Count; i++)
                {
                    if (btnDaySelected.Text.Contains(options[i]))
                    {
                        options[i] = options[i] + " ◄";
                        break;
                    }
                }

                OptionsMenu = new OptionsMenuPopup(options, AppResources.txtSelectDay.ToUpper(), AppResources.txtCancel.ToUpper());
                await Navigation.PushPopupAsync(OptionsMenu);

            }
            catch (Exception ex)
            {
            }     
        }






        /// <summary>
        /// BOTTONE PER RIPETERE LA CONNESSIONE MQTT
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnRetry_Clicked(object sender, EventArgs e)
        {
            // Retry reruns the full first load, which also resets ListNetworkError and hides the
            // update-IP button again.
            try
            {
                await this.btnRetry.ScaleTo(1.1f, 50, Easing.Linear);
                await Task.Delay(100);
                await this.btnRetry.ScaleTo(1f, 50, Easing.Linear);



                InitDraderex();
            }
            catch (Exception ex)
            {
            }
        }






        /// <summary>
        /// BOTTONE PER AGGIUNGERE SLOT ALLO SCHEDULER!
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnAddSlot_Tapped(object sender, EventArgs e)
        {
            // This handler makes no rights check of its own; ShowMqttScheduler makes the add
            // button visible only to users with edit rights.
            try       // TRY NUMERO 1
            {
           
                await this.btnAddSlot.ScaleTo(1.3f, 50, Easing.Linear);
                await Task.Delay(100);
                await this.btnAddSlot.ScaleTo(1f, 50, Easing.Linear);





                    await Navigation.PushAsync(new ScheduleSettingsPage(AppResources.txtNewSchedulerRule, false));


            }
            catch (Exception ex)
            {
            }       // TRY NUMERO 1
        }






        /// <summary>
        /// BOTTONE VISIBILE → imgSchedulerStatus → 
        /// ATTIVA/DISATTIVA LO SCHEDULER
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void imgSchedulerStatus_Tapped(object sender, EventArgs e)
        {
            // Ignored while the error view is up, which is when retry is visible. The change
            // itself happens when the choice popup answers Confirm with no other flag set, and
            // that branch reads the label to pick the direction.
            try       // TRY NUMERO 1
            {
                if (btnRetry.IsVisible == false)
                {
                    if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited && App.CurrentUser.UserUnknown != true)
                    {
                        await this.imgSchedulerStatus.ScaleTo(1.3f, 50, Easing.Linear);
                        await Task.Delay(100);
                        await this.imgSchedulerStatus.ScaleTo(1f, 50, Easing.Linear);                       

                        IsChangingSchedulerStatus = true;

                        if (lblSchedulerStatus.Text == AppResources.txtDisableScheduler)
                        {
                            ChoosePopup = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtDisableSchedulerMsg, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                        }
                        else
                        {
                            ChoosePopup = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtEnableSchedulerMsg, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                        }
                        await Navigation.PushPopupAsync(ChoosePopup);                                             
                    }else{
                        if(Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }           // END TRY NUMERO 1
        }






        private async void imgDeleteScheduler_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (btnRetry.IsVisible == false)
                {
                    if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited && App.CurrentUser.UserUnknown != true)
                    {
                        await this.imgDeleteScheduler.ScaleTo(1.3f, 50, Easing.Linear);
                        await Task.Delay(100);
                        await this.imgDeleteScheduler.ScaleTo(1f, 50, Easing.Linear);

                        IsDeletingAllScheduler = true;

                        // This popup opens only when no other choice popup is pending, unlike the
                        // other choice popups on this page.
                        if (ChoosePopup == null)
                        {
                            ChoosePopup = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtDeleteSchedulerMsg, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                            await Navigation.PushPopupAsync(ChoosePopup);
                        }
                    }else{
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }






        /// <summary>
        /// EVENTO PER IL RITORNO DELL' MQTT CON RISPOSTA
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MqttEvent(object sender, EventArgs e)
        {
            // Forwards every non-null incoming MQTT message into App_EndOperation as
            // EventMqttResponse data, so all replies go through the same routing and timer stop.
            try
            {
                var args = (MqttEventArgs)e;

                if (args._message != null)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttResponse);
                    Event.Data = args._message;
                    App.RaiseEvent(this, Event);

                }
            }
            catch (Exception ex)
            {
            }
        }






        /// <summary>
        /// FUNZIONE PER IL TIMEOUT DI CONNESSIONE
        /// </summary>
        /// <returns></returns>
        public bool tick_TimeoutDriverConnect()
        {
            // The check is posted to the main thread because it changes page fields and raises
            // events whose handler updates the UI.
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckTimeoutConnect();
                });
            }
            catch (Exception ex)
            {
            }

            return App.CheckTimerEnd();
        }






        /// <summary>
        /// TIMEOUT DI CHIAMATA CONNESSIONE
        /// </summary>
        private void CheckTimeoutConnect()
        {
            // Runs only while this page is registered with the timer.
            if (App.Timersubscribers.Contains(this.ClassId))
            {
                try
                {
                    // Trace with TIMEOUT_CONNECTION_SEC = 10: the test runs before the increment,
                    // so ticks 1 to 11 raise the count from 0 to 11, and the twelfth tick finds 11
                    // > 10. It fires only while a connection task exists. Clearing the task first
                    // means a late EventMqttConnected from that task is ignored by
                    // App_EndOperation.
                    if (TimeoutMqttConnectionCounter > TIMEOUT_CONNECTION_SEC && MqTTConnectionTask != null)
                    {
                        MqTTConnectionTask = null;

                        if (App.Timersubscribers.Contains(this.ClassId))
                        {
                            App.StopTimerForSubscriber(this.ClassId);
                            TimeoutMqttConnectionCounter = 0;
                        }


                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttFailed);
                        App.RaiseEvent(this, Event);
                    }

                    TimeoutMqttConnectionCounter += 1;
                }
                catch
                { }
            }
        }






        /// <summary>
        /// FUNZIONE DI ASCOLTO DEL COUNTDOWN DELLE COMUNICAZIONI
        /// </summary>
        /// <returns></returns>
        public bool tick_TimeoutDriverCommunication()
        {
            // Same main-thread hand-off as tick_TimeoutDriverConnect, this time for the reply
            // countdown started after each publish.
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckTimeoutCommunication();
                });
            }
            catch (Exception ex)
            {
            }

            return App.CheckTimerEnd();
        }







        /// <summary>
        /// CONTROLLO DI TIMEOUT PER LA COMUNICAZIONE MQTT
        /// </summary>
        private void CheckTimeoutCommunication()
        {
            if (App.Timersubscribers.Contains(this.ClassId))
            {
                try
                {
                    // With TIMEOUT_COMMUNICATION_SEC = 3 and the test before the increment, ticks
                    // 1 to 3 raise the count to 3, and the fourth tick raises
                    // EventMqttCommunicationTimeout. App_EndOperation treats that timeout like a
                    // failed connection.
                    if (TimeoutMqttCommunicationCounter >= TIMEOUT_COMMUNICATION_SEC)
                    {
                        if (App.Timersubscribers.Contains(this.ClassId))
                        {
                            App.StopTimerForSubscriber(this.ClassId);
                            TimeoutMqttCommunicationCounter = 0;
                        }

                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttCommunicationTimeout);
                        App.RaiseEvent(this, Event);
                    }

                    TimeoutMqttCommunicationCounter += 1;
                }
                catch
                { }

            }
        }







        /// <summary>
        /// Runs on the background task. Either outcome stops the connect timer before raising its
        /// event, so the timeout cannot report a second failure for the same attempt.
        /// </summary>
        protected void MqttConnecting()
        {
            try
            {
                /// CONNESSIONE AVVENUTA CON SUCCESSO
                if (App.MqttService.ConnectMQTT(GatewayIpAddress))
                    {

                        if (App.Timersubscribers.Contains(this.ClassId))
                        {
                            App.StopTimerForSubscriber(this.ClassId);
                            TimeoutMqttConnectionCounter = 0;
                        }

                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttConnected);
                        App.RaiseEvent(this, Event);
                    }

                    else
                    {
                        if (App.Timersubscribers.Contains(this.ClassId))
                        {
                            App.StopTimerForSubscriber(this.ClassId);
                            TimeoutMqttConnectionCounter = 0;
                        }

                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttFailed);
                        App.RaiseEvent(this, Event);
                    }
            }
            catch (Exception ex)
            {
            }
        }






        /// <summary>
        /// Returns the first driver's address of the first lamp with that name, or "" when no lamp
        /// matches or the lamp has no drivers.
        /// </summary>
        private string GetBllAddressByLampName(string strLampName)
        {
            try
            {
                if (App.CurrentConfiguration != null)
                {
                    foreach (LampDetails NwkLamps in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        if(NwkLamps.LampName == strLampName)
                        {
                            return NwkLamps.ListLampDrivers[0].BllAddress;
                        }
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }





        /// <summary>
        /// FUNZIONE PER RITORNARE IL SERIALI DEL MINI GATEWAY
        /// </summary>
        /// <returns></returns>
        private string GetMiniGwBllAddress()
        {
            // Returns the first driver whose short name contains "MGW", or "" when there is none.
            // UpdateIpAddress calls this several times and gets the same value each time.
            try
            {
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails LampDriver in Lamp.ListLampDrivers)
                    {
                        if (LampDriver.BllSName.Contains("MGW"))
                        {
                            return LampDriver.BllAddress;
                        }
                    }
                }

                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }





        /// <summary>
        /// FUNZIONE PER AGGIUNGERE UNO ZERO DAVANTI AI NUMERI DI UNA SOLA CIFRA
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private string PutZeroInFrontOfNumber(string number)
        {
            // Pads only the single digits "0" to "9"; any other text, such as "12", comes back
            // unchanged.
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
                }

                return number;
            }
            catch (Exception ex)
            {
                return "";
            }
        }






        /// <summary>
        /// FUNZIONE PER RITORNARE SE IL GTW ESISTE E SE è NEL FILE DELLA RETE CORRENTE
        /// </summary>
        /// <returns></returns>
        private bool CheckGatewayDevice()
        {
            // True as soon as any driver's short name contains "MGW" or "GTW"; a missing
            // configuration throws and returns false.
            try
            {
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails LampDriver in Lamp.ListLampDrivers)
                    {
                        if( LampDriver.BllSName.Contains("MGW") || LampDriver.BllSName.Contains("GTW"))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }





        /// <summary>
        /// BOTTONE PER AGGIORNARE L'INDIRIZZO IP DEL MINI GATEWAY
        /// </summary>
        private async void btnUpdateIpAddress_Clicked(object sender, EventArgs e)
        {
            try
            {
                await this.btnUpdateIpAddress.ScaleTo(1.1f, 50, Easing.Linear);
                await Task.Delay(100);
                await this.btnUpdateIpAddress.ScaleTo(1f, 50, Easing.Linear);


                UpdateIpAddress();
            }
            catch (Exception ex)
            {

            }
        }






        /// <summary>
        /// RITORNA L' INDIRIZZO IP DEL GATEWAY IN BASE AL MODELLO
        /// </summary>
        private void GetGatewayIpAddress()
        {
            // Scans every driver without stopping, so if both markers occur the last one found
            // sets the model. With neither marker, strMyGatewayModel and GatewayIpAddress keep
            // their earlier values.
            try
            {
                /// PRIMO > PRENDERE AL VOLO IL TIPO DI GATEWAY
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails LampDriver in Lamp.ListLampDrivers)
                    {
                        if (LampDriver.BllSName.Contains("MGW"))
                        {
                            strMyGatewayModel = "MGW";
                        }
                        else if (LampDriver.BllSName.Contains("GTW"))
                        {
                            strMyGatewayModel = "GTW";
                        }
                    }
                }



                /// SECONDO → RECUPERARE L' INDIRIZZO IP DEL GATEWAY IN BASE AL MODELLO
                if (strMyGatewayModel == "MGW")
                {
                    GatewayIpAddress = App.Settings.IPAddressNewGateway;
                }
                else if (strMyGatewayModel == "GTW")
                {
                    GatewayIpAddress = App.Settings.IPAddressOldGateway;
                }

            }
            catch (Exception ex)
            {

            }
        }






        /// <summary>
        /// FUNZIONE CHE RITORNA SE SONO PRESENTI DELLE VARIABILI IP ADDRESS > RITORNA BOOL SE IN CONNESSIONE DI LAN > IPADDRESS IPV4 = NON NULLO E NON VUOTO
        /// </summary>
        /// <returns></returns>
        private bool CheckMGWIpAddress()
        {
            // True when some lamp with an MGW driver has a stored address that is not empty, not
            // null and not one of the three fixed literals in the condition. A null address fails
            // only the last test; the earlier != comparisons with a string do not throw on null.
            try
            {
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails LampDriver in Lamp.ListLampDrivers)
                    {
                        if (LampDriver.BllSName.Contains("MGW") &&
                            Lamp.DCHPIpAddress != "" &&
                            Lamp.DCHPIpAddress != "192.168.3.200" &&
                            Lamp.DCHPIpAddress != "0.0.0.0" &&
                            Lamp.DCHPIpAddress != "192.168.5.1" &&
                            Lamp.DCHPIpAddress != null)         
                        {
                            return true;
                        }
                    }
                }

                return false;

            }
            catch (Exception ex)
            {
                return false;
            }
        }



        /// <summary>
        /// Same scan, for a non-empty SSID. Together with CheckMGWIpAddress it decides whether the
        /// update-IP button appears.
        /// </summary>
        private bool CheckMGWSSID()
        {
            try
            {
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails LampDriver in Lamp.ListLampDrivers)
                    {
                        if (LampDriver.BllSName.Contains("MGW") &&
                            Lamp.SSID != "" &&
                            Lamp.SSID != null)
                        {
                            return true;
                        }
                    }
                }

                return false;

            }
            catch (Exception ex)
            {
                return false;
            }
        }





        /// <summary>
        /// CONNESSIONE SSH AL GATEWAY
        /// </summary>
        /// <returns></returns>
        private async Task<bool> TryToConnectToGatewaySSH()
        {
            // Connect and login are separate steps, and ManageCalendarAndHolidaysFileDeleting
            // calls them in that order before any command. An exception counts as failure.
            try
            {

                if (await App.SshManager.Connect1(GatewayIpAddress) == true)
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
        /// FUNZIONE PER LA LOGIN SERVER SSH
        /// </summary>
        /// <returns></returns>
        private async Task<bool> TryToLoginToGatewaySSH()
        {
            // The credentials come from the app settings, and any exception counts as a failed
            // login.
            try
            {
                if (await App.SshManager.Login1(App.Settings.UserGw, App.Settings.PasswordGw) == true)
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






        private async Task RemoveSchedulerFileOnGw(string str_Command)
        {
            // The command's output is ignored; success is checked afterwards with find.
            try
            {
                await App.SshManager.SendCommandAndReturnResponse(str_Command, GatewayIpAddress);
            }
            catch (Exception ex)
            {
            }
        }




        /// <summary>
        /// DISCONNECT DAL GATEWAY SSH
        /// </summary>
        /// <returns></returns>
        private async Task DisconnectFromGatewaySSH()
        {
            // Exceptions are swallowed, so the OK branch of App_EndOperation always goes on to
            // drop the manager and clear the cache.
            try
            {
                await App.SshManager.Disconnect1();
            }
            catch (Exception ex)
            {
            }
        }




        /// <summary>
        /// FUNZIONE DI CANCELLAZIONE DEI FILE DI CALENDARIO E FESTIVITÀ SUL GATEWAY
        /// </summary>
        private async void ManageCalendarAndHolidaysFileDeleting()
        {
            // Erases both schedule files on the gateway over SSH, then checks each with find. Only
            // when both outputs contain "No such file or directory" is the completion alert shown;
            // its OK answer clears the cache and redraws in the EventChoosePopup branch. A new SSH
            // manager is created for each erase.
            try
            {
                await OpenLoadingPopup(true, AppResources.txtPleaseWait, AppResources.txtDeletingFiles, false);
                App.SshManager = new sshManager();
                // Cleared right away so that a later confirm is not routed here again.
                IsDeletingAllScheduler = false;

                /// SSH CONNECTION 
                if (await TryToConnectToGatewaySSH())
                {
                    /// SSH LOGIN
                    if (await TryToLoginToGatewaySSH())
                    {
                        ///SSH COMMAND
                        await RemoveSchedulerFileOnGw("rm /calendar.txt");
                        // Both removals run before either check, so a failure on the first file
                        // does not stop the attempt on the second.
                        await RemoveSchedulerFileOnGw("rm /holidays.txt");

                        /// SSH VERIFY 1 - ALLERT
                         if ((await App.SshManager.SendCommandAndReturnResponse("find /calendar.txt", GatewayIpAddress)).Contains("No such file or directory"))
                        {
                            /// SSH VERIFY 2 - ALLERT
                            if ((await App.SshManager.SendCommandAndReturnResponse("find /holidays.txt", GatewayIpAddress)).Contains("No such file or directory"))
                            {
                                await CloseLoadingPopup();
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtDeletingSchedulerCompleted, false, true, false);
                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                }
                            }else{
                                await CloseLoadingPopup();
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingSchedulerMsg, false, false, false);
                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                }
                            }
                        }else{
                            await CloseLoadingPopup();
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingSchedulerMsg, false, false, false);
                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                            }

                        }
                        return;
                    }
                }
                // The gateway could not be reached or refused the login.
                await CloseLoadingPopup();
                // This path is reached only when connect or login failed, because the login branch
                // always returns above.
                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingSchedulerMsg, false, false, false);
                await Navigation.PushPopupAsync(Alert);
                Alert = null;
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// FUNZIONE PER VISUALIZZARE IL TASTO DI AGGIORNAMENTO INDIRIZZO IP
        /// </summary>
        /// <param name="IsShown"></param>
        private void ShowUpdateIpAddressButton(bool IsShown)
        {
            // Showing requires both an SSID and a usable IP for the mini gateway; hiding always
            // happens.
            try
            {
                if (IsShown)
                {
                    /// SE AI PARAMETRI DI SSID E DI INDIRZZO IP NON SONO VUOTI

                    if (CheckMGWSSID() == true && CheckMGWIpAddress() == true)
                    {
                        lblUpdateIpAddress.IsVisible = true;
                        btnUpdateIpAddress.IsVisible = true;
                        btnUpdateIpAddress.IsEnabled = true;

                        lblUpdateIpAddress.Text = AppResources.txtNeedIpUpdateMsg;
                        btnUpdateIpAddress.Text = AppResources.txtUpdateIpAddress;
                    }
                }
                else
                {
                    lblUpdateIpAddress.IsVisible = false;
                    btnUpdateIpAddress.IsVisible = false;
                    btnUpdateIpAddress.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
            }
        }






        /// <summary>
        /// FUNZIONE PER L' AGGIORNAMENTO DELL' INDIRIZZO IP DEL MINI GATEWAY
        /// </summary>
        private async void UpdateIpAddress()
        {
            // Sends a state command over Bluetooth and reads the network-config status back. Only
            // when the status equals "00002" is the loading popup closed and the waiting popup
            // opened.
            try
            {
                await OpenLoadingPopup(true, AppResources.txtPleaseWait, AppResources.txtSendingParameterInProgress, false);

                /// CHIAMATE IN SEQUENZA!
                await SetStaus(2, GetMiniGwBllAddress());
                await App.Bluetooth.GetStatusConfigGwNetwork(GetMiniGwBllAddress());


                /// VERIFICO SE SONO NELLO STATO 4910000 2
                if (CheckIfStatusCorrectlySet("00002"))
                {
                    await CloseLoadingPopup();

                    if (MiniGwPopup == null)
                    {
                        MiniGwPopup = new MiniGwWaitingStatePopup(AppResources.txtAttention, AppResources.txtWaitingIpAddressMsg, GetMiniGwBllAddress(), false, false);
                        await Navigation.PushPopupAsync(MiniGwPopup);
                        // Set back to null right after the push, like Alert, so the guard covers
                        // only the push itself.
                        MiniGwPopup = null;
                    }
                }             
            }
            catch (Exception ex)
            {

            }
        }






        /// <summary>
        /// FUNZIONE PER IMPOSTARE GLI STATI
        /// </summary>
        /// <param name="Stato"></param>
        /// <param name="strBllAddress"></param>
        /// <returns></returns>
        private async Task SetStaus(int Stato, string strBllAddress)
        {
            // Builds the command from a fixed text, the driver address and the state number, then
            // waits 200 ms before the caller reads the status back.
            try
            {
                await App.Bluetooth.SendCommand("SMS LN" + strBllAddress + "WI4910000" + Stato.ToString(), true);
                await Task.Delay(200);
            }
            catch (Exception ex)
            {
            }
        }






        /// <summary>
        /// FUNZIONE CHECk SE LO STATO È IMPOSTATO CORRETTAMENTE CORRETTAMENTE
        /// </summary>
        /// <param name="strStatus"></param>
        /// <returns></returns>
        private bool CheckIfStatusCorrectlySet(string strStatus)
        {
            // Compares with the status string App.Bluetooth kept from its last read, so
            // GetStatusConfigGwNetwork must run before this check.
            bool CorrectlyProg = false;
            try
            {
                /// SE LO STATO LETTO CORRISPONDE AL VALORE INSERITO → TRUE = READY
                if(strStatus == App.Bluetooth.strStatusConfigGwNetwork)
                {
                    return true;
                }                
                return CorrectlyProg;
            }
            catch (Exception ex)
            {
                return false;
            }
        }






        /// <summary>
        /// FUNZIONE PER PRENDERE IL VALORE E IMPOSTARLO 
        /// </summary>
        private async Task<bool> GetAndSetMiniGwIPAddress()
        {
            // Rebuilds the address from four parts read over Bluetooth, skipping empty or null
            // parts. Convert.ToInt32 drops leading zeros, so a part read as "007" becomes "7". The
            // result goes to settings and to the mini gateway lamp's DCHPIpAddress. With no parts
            // at all, a fixed default is stored and false is returned, which App_EndOperation
            // reports as a Wi-Fi error.
            try
            {
                // Cleared first so that a failed read cannot leave the old address in place.
                App.Settings.IPAddressNewGateway = "";


                /// ESTRAPOLO IL COMANDO DAL VALORE DELL' INDIRIZZO IP  
                await App.Bluetooth.GetMiniGatewayIPV4Address(GetMiniGwBllAddress());


                /// PRIMA PARTE DELL' INDIRIZZO IP
                if (App.Bluetooth.strIpV4AddressPart1 != "" && App.Bluetooth.strIpV4AddressPart1 != null)
                {
                    App.Settings.IPAddressNewGateway += Convert.ToInt32(App.Bluetooth.strIpV4AddressPart1).ToString() + ".";
                }

                /// SECONDA PARTE DELL' INDIRIZZO IP
                if (App.Bluetooth.strIpV4AddressPart2 != "" && App.Bluetooth.strIpV4AddressPart2 != null)
                {
                    App.Settings.IPAddressNewGateway += Convert.ToInt32(App.Bluetooth.strIpV4AddressPart2).ToString() + ".";
                }

                /// TERZA PARTE DELL' INDIRIZZO IP
                if (App.Bluetooth.strIpV4AddressPart3 != "" && App.Bluetooth.strIpV4AddressPart3 != null)
                {
                    App.Settings.IPAddressNewGateway += Convert.ToInt32(App.Bluetooth.strIpV4AddressPart3).ToString() + ".";
                }

                /// QURTA PARTE DELL' INDIRIZZO IP
                if (App.Bluetooth.strIpV4AddressPart4 != "" && App.Bluetooth.strIpV4AddressPart4 != null)
                {
                    App.Settings.IPAddressNewGateway += Convert.ToInt32(App.Bluetooth.strIpV4AddressPart4).ToString();
                }




                /// SE LA STRINGA DTELL'INDIRIZZO IP NON È VUOTA
                if (App.Settings.IPAddressNewGateway != "")
                {
                    /// SET IPADDRESS
                    GetMiniGw().DCHPIpAddress = App.Settings.IPAddressNewGateway;
                    // A part that is not a number makes Convert.ToInt32 throw before this point,
                    // and the catch returns false with the settings value only partly built.
                    return true;
                }

                /// DEFAULT IPADDRESS 
                App.Settings.IPAddressNewGateway = "192.168.3.200";
                GetMiniGw().DCHPIpAddress = App.Settings.IPAddressNewGateway;
                return false;

            }
            catch (Exception ex)
            {
                return false;
            }
        }





        /// <summary>
        /// FUNZIONE DI RITORNO DEL GATEWAY
        /// </summary>
        /// <returns></returns>
        private LampDetails GetMiniGw()
        {
            // Returns the lamp rather than the driver, because the IP is stored on the lamp. It
            // returns null when no MGW driver exists, and the caller's DCHPIpAddress assignment
            // then throws into its catch.
            try
            {
                if (App.CurrentConfiguration != null)
                {
                    foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails LampDriver in Lamp.ListLampDrivers)
                        {
                            if (LampDriver.BllSName.Contains("MGW"))
                            {
                                return Lamp;
                            }
                        }
                    }
                }


                return null;

            }
            catch (Exception ex)
            {
                return null;
            }
        }




        /// <summary>
        /// FUNZIONE PER APRIRE LA POPUP DI LOADING
        /// </summary>
        private async Task OpenLoadingPopup(bool ShowText, string strTitle, string strMessage, bool Cancel)
        {

            try
            {
                // The Loading field stops a second copy from being pushed. It is independent of
                // LoadingWaitIndicatorPage and bLoadingPopupEnabled, which the MQTT operations
                // use.
                if (Loading == null)
                {
                    Loading = new LoadingPopupPage(ShowText, strTitle, strMessage, Cancel);
                    await Navigation.PushPopupAsync(Loading);
                }
            }
            catch (Exception ex)
            { }
        }





        /// <summary>
        /// FUNZIONE PER CHIUDERE LA POPUP DI LOADING
        /// </summary>
        private async Task CloseLoadingPopup()
        {
            try
            {
                // Pops only the top popup, so if another popup was pushed over the loading one,
                // that popup is removed instead.
                if (Loading != null)
                {
                    Loading = null;
                    await Navigation.PopPopupAsync(true);
                }
            }
            catch (Exception ex)
            {
            }
        }


    }
}
