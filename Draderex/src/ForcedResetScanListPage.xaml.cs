/*
 * Shows the Bluetooth LE devices found by a scan so that a master user can pick one to
 * force-reset. OnAppearing subscribes to the adapter's scan-timeout event, to App.EndOperation and
 * to the bar's refresh button, then starts a scan; OnDisappearing removes the same handlers and
 * stops this page's timer. Each scan runs alongside a shared App timer keyed by ClassId that
 * drives tick_TimeoutScanDevice. Whichever ends first, the adapter's ScanTimeoutElapsed or the
 * tick counter passing its limit, stops the timer and either rebinds the device list or shows an
 * error. Touching an item opens ForcedResetPage for master users only; other users get a
 * permissions popup.
 */
using System;

using Xamarin.Forms;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace Draderex
{
    public partial class ForcedResetScanListPage : ContentPage
    {
        /// <summary>
        /// The counter must exceed this value before the error fires. Starting from 0, the 22nd
        /// tick is the first where the counter (21) is greater than 20.
        /// </summary>
        int TIMEOUT_SCAN_DEVICE_SEC = 20; // TEMPO IN SECONDI ENTRO IL QUALE LO SCAN DEVE AVERE RISPOSTA

        /// <summary>
        /// Rebuilt after every scan and set as the page's BindingContext, so the list shows what
        /// the view model holds at that moment.
        /// </summary>
        ScanDeviceViewModel MyScanListDevice;

        /// <summary>
        /// Non-null only while the permissions popup is being pushed, so repeated touches during
        /// that await do not stack popups.
        /// </summary>
        AlertPopup Alert;

        /// <summary>
        /// Set to 0 when a scan starts and whenever the timer is stopped, so each scan counts from
        /// zero.
        /// </summary>
        int TimeoutScanDeviceCounter;

        

        public ForcedResetScanListPage()
        {
            InitializeComponent();

            try
            {
                //Disable default navigation BAR
                NavigationPage.SetHasNavigationBar(this, false);

                //RUN-TIME PLATFORM DETECT 
                if (Device.RuntimePlatform == Device.Android)
                {
                    //DEFAULT FOOTER
                    FooterGridRow.Height = 0;
                }
                else
                {
                    // Only the iPhone X model gets a 20-unit footer row; other iOS models and
                    // Android get a zero-height footer.
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        //iPhone X
                        FooterGridRow.Height = 20;
                    }
                    else
                    {
                        //DEFAULT FOOTER
                        FooterGridRow.Height = 0;
                    }
                }

                //LAYOUT DELLA BAR
                NavigationBar.Title = AppResources.titleForceReset;
                NavigationBar.IsTitleVisible = true;

                NavigationBar.IsSubtitleVisible = true;


                NavigationBar.IsHamburgerVisible = true;

                NavigationBar.IsPreviousVisible = false;

                NavigationBar.IsRefreshVisible = true;

                NavigationBar.IsCancelVisible = false;

                NavigationBar.SetMasterMode = true;

                //SELECT SCAN DEVICE

                if (App.Bluetooth != null)
                {
                    //CREA LA LISTA VUOTA
                    MyScanListDevice = new ScanDeviceViewModel(true);

                    // The list height is the row height times the device count on Android, with
                    // one extra row on other platforms. For example, 3 devices give 3 rows on
                    // Android and 4 rows on iOS.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        this.lstScanDevices.HeightRequest = ((int)ListViewRowHeight * MyScanListDevice.CountDevice());
                    }
                    else
                    {
                        this.lstScanDevices.HeightRequest = ((int)ListViewRowHeight * (MyScanListDevice.CountDevice() + 1));
                    }

                    // When App.Bluetooth is still null, no view model is bound here; the first
                    // binding then happens in Adapter_ScanTimeoutElapsed after InitBluetooth
                    // creates the adapter.
                    this.BindingContext = MyScanListDevice;
                }

               
                // A null CurrentConfiguration or AppBllNetworkDetails throws here and lands in the
                // catch, which skips the remaining subtitle logic.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                {
                    NavigationBar.Subtitle = AppResources.txtForcedResetSelection.ToUpper();
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
            catch (Exception) //FILE CONFIGURAZIONE
            {
                // The error subtitle is set only when the configuration itself is missing; other
                // exceptions leave the subtitle unset.
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }

                
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {

                // On the first appearance App.Bluetooth may be null; InitBluetooth then creates it
                // and subscribes this handler itself, so it is not subscribed twice.
                if (App.Bluetooth != null)
                {
                    //REGISTRAZIONE MESSAGGIO DI TIMEOUT
                    App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed; 
                }

                //REGISTRAZIONE MESSAGGI DI CONFERMA
                //----------------------LISTVIEW COMMAND - BINDING (MVVM)---------------------------
                App.EndOperation += App_EndOperationDraderex;

                //Intercetto il pulsante sulla barra  
                NavigationBar.btnRefresh_EventClick += NavigationBar_btnConfig_EventClick;

                // Called after all handlers are registered, so the timeout and touch events of
                // this scan reach the page.
                InitBluetooth(); //SCAN DEI DISPOSITIVI
               
            }
            catch (Exception)
            {
            }



        }

        protected override void OnDisappearing()
        {


            try
            {
                // Each -= mirrors a += in OnAppearing. Without these, every return to the page
                // would add another copy of each handler.
                if (App.Bluetooth != null)
                {
                    //DE REGISTRAZIONE MESSAGGIO DI TIMEOUT
                    App.Bluetooth.Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed; 
                }

                //DE REGISTRAZIONE MESSAGGI DI CONFERMA
                //----------------------LISTVIEW COMMAND - BINDING (MVVM)---------------------------
                App.EndOperation -= App_EndOperationDraderex;

                //Intercetto il pulsante sulla barra  
                NavigationBar.btnRefresh_EventClick -= NavigationBar_btnConfig_EventClick;

                //STOP TIMER VERIFICA BLE STATE
                if (App.Timersubscribers != null && App.Timersubscribers.Contains(this.ClassId))
                {
                    // Stops the timer only if this page's ClassId is still subscribed, since a
                    // timeout or tick may already have stopped it.
                    App.StopTimerForSubscriber(this.ClassId);
                }
            }
            catch (Exception)
            {
            }
           

            base.OnDisappearing();
        }


        /// <summary>
        /// CHECK BLUETOOTH E RICERCA DEI DEVICES VISIBILI
        /// </summary>
        async void InitBluetooth()
        {
            try
            {
               
                // Creates the shared Ble instance on first use and registers the timeout handler,
                // because OnAppearing skipped that step while it was null.
                if (App.Bluetooth == null)
                {
                    App.Bluetooth = new Ble();
                    //REGISTRAZIONE MESSAGGIO DI TIMEOUT
                    App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed; 
                }


                // The spinner is shown and the refresh button hidden, so the user cannot start
                // another scan from the bar while this one runs.
                this.lstScanDevices.IsRefreshing = true;

                this.lblMsgError.Text = "";
                this.lblMsgError.IsVisible = false;

                NavigationBar.IsRefreshVisible = false;

                // Either flag being true is enough to start scanning.
                if (App.Bluetooth.IsBleStateOn || App.Bluetooth.IsBleAvaiable) //BLE ATTIVO  
                {
                    //RESET TIME-OUT COUNTER
                    TimeoutScanDeviceCounter = 0;
                    //START TIMER VERIFICA BLE STATE  
                    App.StartTimer(tick_TimeoutScanDevice, this.ClassId);
                    //SCAN DEI DISPOSITIVI
                    await App.Bluetooth.StartScanForDevices(false);
                }
                else  //BLE DISABILITATO
                {
                    //REFRESH DELLA LISTA
                    this.lstScanDevices.IsRefreshing = false;
                    // With BLE off, the list is hidden, the refresh button returns and the
                    // txtError_002 message explains the state.
                    this.lstScanDevices.IsVisible = false;

                    NavigationBar.IsRefreshVisible = true;

                    //ALERT BLE DISATTIVO
                    this.lblMsgError.Text = AppResources.txtError_002;
                    this.lblMsgError.IsVisible = true;
                }


            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// EVENTI SU LISTVIEW ITEM
        /// </summary>
        async void App_EndOperationDraderex(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                //SE PREMO SULL ICONA
                if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    //CHECK SE UTENTE E' MASTER
                    if (App.CurrentUser.Usertype == AppUser.Typeusr.Master)
                    {
                        // e.Data is cast to SampleCategory and passed to ForcedResetPage; a
                        // non-null value of any other type throws and is swallowed by the catch.
                        if (e.Data != null)
                        {
                            //NAVIGO CON LE INFO DEL DEVICE SELEZIONATO

                            await this.Navigation.PushAsync(new
                            ForcedResetPage((SampleCategory)e.Data));
                        }
                    }
                    else
                    {
                        // Alert is reset to null once PushPopupAsync completes, so a later touch
                        // can show the popup again.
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


        #region GESTIONE TIME-OUT PER LO SCAN DEI DEVICE

        /// <summary>
        /// GESTIONE TIME-OUT TERMINE CICLO DI SCAN
        /// </summary>
        void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            // Runs when the adapter reports the end of its scan, and rebinds the list from a fresh
            // ScanDeviceViewModel.
            try
            {
                //STOP TIMER VERIFICA BLE STATE
                if (App.Timersubscribers.Contains(this.ClassId))
                {
                    // Stopping the timer here keeps tick_TimeoutScanDevice from also raising the
                    // timeout error for a scan that already finished.
                    App.StopTimerForSubscriber(this.ClassId);
                    TimeoutScanDeviceCounter = 0;
                }

                //AGGIORNO LISTA DEVICE BLE TROVATI

                MyScanListDevice = new ScanDeviceViewModel(true);

                if (Device.RuntimePlatform == Device.Android)
                {
                    this.lstScanDevices.HeightRequest = ((int)ListViewRowHeight * MyScanListDevice.CountDevice());
                }
                else
                {
                    this.lstScanDevices.HeightRequest = ((int)ListViewRowHeight * (MyScanListDevice.CountDevice() + 1));
                }

                this.BindingContext = MyScanListDevice;


                // A null ItemsSource after rebinding is treated as no devices found.
                if (lstScanDevices.ItemsSource != null)
                {


                    //NESSUN ERRORE
                    //REFRESH DELLA LISTA
                    this.lstScanDevices.IsRefreshing = false;
                    this.lstScanDevices.IsVisible = true;

                    NavigationBar.IsRefreshVisible = true;

                    //DISPLAY LISTA DEI DEVICES
                }
                else
                {
                    //REFRESH DELLA LISTA
                    this.lstScanDevices.IsRefreshing = false;
                    this.lstScanDevices.IsVisible = false;

                    //ERRORE NESSUN DEVICE TROVATO
                    AlertErrorBLE();
                }
               
               
               

               
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// CONTROLLO SCADENZA TIME-OUT SCAN DEVICE
        /// </summary>
        public bool tick_TimeoutScanDevice()
        {

            //VERIFICA SE IL TIMER E' ATTIVO
            if (App.Timersubscribers.Contains(this.ClassId))
            {
                try
                {
                    // Worked trace: the counter goes 0→1 on tick 1 and reaches 21 after tick 21.
                    // On tick 22, 21 > 20 triggers the error and the timer stop, then the reset to
                    // 0 and the increment below leave it at 1.
                    if (TimeoutScanDeviceCounter > TIMEOUT_SCAN_DEVICE_SEC)
                    {
                        // The error label and list are updated through BeginInvokeOnMainThread, so
                        // AlertErrorBLE runs on the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            //ERRORE SCADENZA SCAN DEVICE
                            AlertErrorBLE();
                        });

                        //STOP TIMER VERIFICA BLE STATE
                        App.StopTimerForSubscriber(this.ClassId);

                        TimeoutScanDeviceCounter = 0;
                    }

                    TimeoutScanDeviceCounter++;
                }
                catch
                {

                }
            }

            // Whether the shared timer keeps ticking is decided by App.CheckTimerEnd, not by this
            // page's counter.
            return App.CheckTimerEnd();
        }

        #endregion

        #region AZIONE DELL'UTENTE SULLA BARRA DI SELEZIONE

        // Ricarica la lista dei devices visibili
        void NavigationBar_btnConfig_EventClick(object sender, EventArgs e)
        {
            try
            {
                // The bar's refresh button reuses the pull-to-refresh path, so both share the
                // IsScanning guard.
                OnRefreshingList(sender, e);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// PULL TO REFRESH
        /// </summary>
        void OnRefreshingList(object sender, EventArgs e)
        {
            try
            {
                // Refresh requests are ignored while the adapter is still scanning, so overlapping
                // scans and timers are not started.
                if (App.Bluetooth.Adapter.IsScanning == false)
                {
                    InitBluetooth(); //SCAN DEI DISPOSITIVI
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion

        /// <summary>
        /// DISABILITA LISTA E RESTITUISCE L'ERRORE
        /// </summary>
        public void AlertErrorBLE()
        {
            try
            {
                // Stops the spinner, shows txtError_003 and brings back the refresh button, so the
                // user can retry after a timeout or an empty result.
                this.lblMsgError.Text = AppResources.txtError_003;
                this.lblMsgError.IsVisible = true;

                NavigationBar.IsRefreshVisible = true;

                this.lstScanDevices.IsRefreshing = false;
                this.lstScanDevices.IsVisible = true;
            }
            catch (Exception)
            {

            }
        }
    }
}
