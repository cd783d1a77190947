/*
 * Runs a Bluetooth LE scan and shows the found devices in a list, then sends a tap on a device to
 * a config page depending on the user's type and the network permission. The constructor sets the
 * layout, the navigation bar and the first binding. OnAppearing subscribes to adapter, app and
 * navigation-bar events and starts a scan through InitBluetooth; OnDisappearing undoes those
 * subscriptions and stops this page's timer. A shared app timer keyed by ClassId drives
 * tick_TimeoutScanDevice, while the adapter's ScanTimeoutElapsed stops that timer and rebuilds the
 * bound view model.
 */
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceScanListPage : ContentPage
    {
        /// <summary>
        /// Bound as BindingContext and rebuilt from a new ScanDeviceViewModel(false) on
        /// construction and on every scan timeout, so the list always reflects the latest rebuild.
        /// </summary>
        ScanDeviceViewModel MyScanListDevice;
        /// <summary>
        /// Non-null only while its popup push is being awaited, so a second event in that window
        /// does not push another alert.
        /// </summary>
        AlertPopup Alert;
        /// <summary>
        /// Same guard as Alert, for the yes/no popup shown for a device of another network.
        /// </summary>
        AlertChoosePopup AlertChoose;
        /// <summary>
        /// Reset to 0 before each scan and whenever the timer is stopped, and incremented once per
        /// timer tick.
        /// </summary>
        int TimeoutScanDeviceCounter;
        /// <summary>
        /// The check runs before the increment, so a tick sees the count of earlier ticks: starting
        /// from 0, the error fires on the 22nd tick, when the counter reads 21.
        /// </summary>
        int TIMEOUT_SCAN_DEVICE_SEC = 20;
        /// <summary>
        /// Set when a Priority 3 device is tapped and read later when the user answers the choose
        /// popup.
        /// </summary>
        SampleCategory LampSelected;

        // -------------------------------------------------------------------
        // Costructor 
        // -------------------------------------------------------------------
        public DeviceScanListPage()
        {
            InitializeComponent();

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                // Footer row is 0 on Android and on iOS models other than Iphone_X, which gets 20.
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


                NavigationBar.Title = AppResources.titleScanList;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsPreviousVisible = false;
                NavigationBar.IsRefreshVisible = true;
                NavigationBar.IsCancelVisible = false;

                // When Bluetooth does not exist yet, no view model is bound here; the first
                // binding then happens at the first scan timeout.
                if (App.Bluetooth != null)
                {
                    MyScanListDevice = new ScanDeviceViewModel(false);
                    if (Device.RuntimePlatform == "Android")
                    {
                        // List height is row height times device count, with one extra row on iOS:
                        // for 3 devices and a row height of 50, Android gets 150 and iOS 200.
                        lstScanDevices.HeightRequest = ListViewRowHeight * MyScanListDevice.CountDevice();
                    }
                    else
                    {
                        lstScanDevices.HeightRequest = ListViewRowHeight * (MyScanListDevice.CountDevice() + 1);
                    }
                    BindingContext = MyScanListDevice;
                }

                // If CurrentConfiguration itself is null this line throws, and the catch below
                // sets the same error subtitle.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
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
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }



        // -------------------------------------------------------------------
        // OnAppearing/OnDisappearing 
        // -------------------------------------------------------------------

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Subscribes only to an existing adapter; when Bluetooth is missing, InitBluetooth
                // creates it and subscribes there, so handlers are not added twice.
                if (App.Bluetooth != null)
                {
                    App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
                    App.Bluetooth.Adapter.DeviceDiscovered += Adapter_DeviceDiscovered;
                }
                App.EndOperation += App_EndOperation;
                // The refresh button starts a new scan through OnRefreshingList.
                NavigationBar.btnRefresh_EventClick += NavigationBar_btnConfig_EventClick;


                // Async void call, so OnAppearing returns without waiting for the scan; its
                // exceptions are swallowed inside InitBluetooth.
                InitBluetooth();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                if (App.Bluetooth != null)
                {
                    App.Bluetooth.Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
                    App.Bluetooth.Adapter.DeviceDiscovered -= Adapter_DeviceDiscovered;
                }
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnRefresh_EventClick -= NavigationBar_btnConfig_EventClick;

                // Stops the timeout ticks for this page so they do not keep running while it is
                // hidden.
                if (App.Timersubscribers != null)
                {
                    if (App.Timersubscribers.Contains(ClassId))
                    {
                        App.StopTimerForSubscriber(ClassId);
                    }
                }

            }
            catch (Exception)
            {
            }

            base.OnDisappearing();
        }



        // -------------------------------------------------------------------
        // Init Bluetooth 
        // -------------------------------------------------------------------
        async void InitBluetooth()
        {
            try
            {
                if (App.Bluetooth == null)
                {
                    App.Bluetooth = new Ble();
                    App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
                    App.Bluetooth.Adapter.DeviceDiscovered += Adapter_DeviceDiscovered;
                }

                // Enters the scanning state: spinner on, old error cleared, refresh button hidden
                // so no second scan starts until a timeout or an error shows it again.
                lstScanDevices.IsRefreshing = true;
                lblMsgError.Text = "";
                lblMsgError.IsVisible = false;
                NavigationBar.IsRefreshVisible = false;

                if (App.Bluetooth.IsBleStateOn || App.Bluetooth.IsBleAvaiable) // se il bluetooth non è su, non è nemmeno disponibile
                {
                    // Counter is reset and the timer started before the scan is awaited, so the
                    // timeout watch runs during the scan.
                    TimeoutScanDeviceCounter = 0;
                    App.StartTimer(tick_TimeoutScanDevice, ClassId);
                    await App.Bluetooth.StartScanForDevices(false);
                }
                else
                {
                    // Without Bluetooth the list is hidden, the refresh button comes back for a
                    // retry and txtError_002 is shown.
                    lstScanDevices.IsRefreshing = false;
                    lstScanDevices.IsVisible = false;

                    NavigationBar.IsRefreshVisible = true;
                    lblMsgError.Text = AppResources.txtError_002;
                    lblMsgError.IsVisible = true;
                }
            }
            catch (Exception)
            {
            }
        }







        // -------------------------------------------------------------------
        // GESTIONE EVENTI
        // -------------------------------------------------------------------
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                if (e.Type == App.EnumEventType.EventTouchItem) // l'utente ha selezionato un lampione
                {
                    // Single or Premium users pass here unless the network permission is Limited;
                    // Local users get the same handling in the else branch.
                    if ((App.CurrentUser.Usertype == AppUser.Typeusr.Single || App.CurrentUser.Usertype == AppUser.Typeusr.Premium) && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                    {
                        // utente Single, Premium proprietario
                        if ((SampleCategory)e.Data != null)
                        {
                            // Any priority other than 3 opens the config page directly; priority 3
                            // first stores the device and asks for confirmation.
                            if (((SampleCategory)e.Data).Priority != 3)
                            {
                                await Navigation.PushAsync(new DeviceConfigPage((SampleCategory)e.Data, false));
                            }
                            else
                            {
                                // lampione di un altra network
                                LampSelected = (SampleCategory)e.Data;
                                if (AlertChoose == null)
                                {
                                    AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtLampFromOtherNwk, AppResources.txtYes, AppResources.txtNo);
                                    await Navigation.PushPopupAsync(AlertChoose);
                                    AlertChoose = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        // utente Local
                        if (App.CurrentUser.Usertype == AppUser.Typeusr.Local && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                        {
                            if ((SampleCategory)e.Data != null)
                            {
                                if (((SampleCategory)e.Data).Priority != 3)
                                {
                                    await Navigation.PushAsync(new DeviceConfigPage((SampleCategory)e.Data, false));
                                }
                                else
                                {
                                    // lampione di un altra network
                                    LampSelected = (SampleCategory)e.Data;
                                    if (AlertChoose == null)
                                    {
                                        AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtLampFromOtherNwk, AppResources.txtYes, AppResources.txtNo);
                                        await Navigation.PushPopupAsync(AlertChoose);
                                        AlertChoose = null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // visualizza alert
                            if (Alert == null)
                            {
                                // Users who are neither Single, Premium nor Local, or whose
                                // permission is Limited, only get the permissions-denied alert.
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                            }
                        }
                    }
                }
                else
                {
                    // The popup answer arrives as a string; only a match with txtYes opens the
                    // config page for the stored device with the second argument true, and any
                    // other answer does nothing.
                    if (e.Type == App.EnumEventType.EventChoosePopup) // confronto popup
                    {
                        if ((string)e.Data == AppResources.txtYes)
                        {
                            await Navigation.PushAsync(new DeviceConfigPage(LampSelected, true));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }











        //--------------------------------------
        // Eventi Plugin Bluetooth
        //--------------------------------------
        private void Adapter_DeviceDiscovered(object sender, DeviceEventArgs e)
        {
        }




        /// <summary>
        /// Called when the adapter's own scan timeout ends the scan; it closes the scan state on
        /// this page.
        /// </summary>
        private void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            try
            {
                // Stops the page timer first so tick_TimeoutScanDevice does not also raise the
                // error after results are in.
                if (App.Timersubscribers.Contains(ClassId))
                {
                    App.StopTimerForSubscriber(ClassId);
                    TimeoutScanDeviceCounter = 0;
                }

                MyScanListDevice = new ScanDeviceViewModel(false);
                if (Device.RuntimePlatform == "Android")
                {
                    lstScanDevices.HeightRequest = ListViewRowHeight * MyScanListDevice.CountDevice();
                }
                else
                {
                    lstScanDevices.HeightRequest = ListViewRowHeight * (MyScanListDevice.CountDevice() + 1);
                }
                BindingContext = MyScanListDevice;

                // A null ItemsSource after rebinding is treated as a failed scan and shows the BLE
                // error; otherwise the list is shown and refresh is offered again.
                if (lstScanDevices.ItemsSource != null)
                {
                    lstScanDevices.IsRefreshing = false;
                    lstScanDevices.IsVisible = true;
                    NavigationBar.IsRefreshVisible = true;
                }
                else
                {
                    lstScanDevices.IsRefreshing = false;
                    lstScanDevices.IsVisible = false;
                    AlertErrorBLE();
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Acts only while this page's ClassId is a timer subscriber, but always returns what
        /// App.CheckTimerEnd reports, whatever this page's state.
        /// </summary>
        public bool tick_TimeoutScanDevice()
        {
            if (App.Timersubscribers.Contains(ClassId))
            {
                try
                {
                    if (TimeoutScanDeviceCounter > TIMEOUT_SCAN_DEVICE_SEC)
                    {
                        // The error display is posted to the main thread because it changes UI
                        // controls.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            AlertErrorBLE();
                        });
                        // Stopping the subscription and resetting the counter means the error is
                        // raised once per scan.
                        App.StopTimerForSubscriber(ClassId);
                        TimeoutScanDeviceCounter = 0;
                    }
                    TimeoutScanDeviceCounter++;
                }
                catch { }
            }
            return App.CheckTimerEnd();
        }




        /// <summary>
        /// Refresh-button handler; it only forwards to OnRefreshingList.
        /// </summary>
        void NavigationBar_btnConfig_EventClick(object sender, EventArgs e)
        {
            try
            {
                OnRefreshingList(sender, e);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A new scan starts only when the adapter is not already scanning; if App.Bluetooth is
        /// null the access throws and the catch leaves the page unchanged.
        /// </summary>
        void OnRefreshingList(object sender, EventArgs e)
        {
            try
            {
             
                    // Chiamata solo se non sta già avendo luogo una ricerca BLE
                    if (!App.Bluetooth.Adapter.IsScanning)
                    {
                        InitBluetooth();
                    }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows txtError_003 and brings back the refresh button, but, unlike the Bluetooth-off
        /// path in InitBluetooth, leaves the list visible.
        /// </summary>
        public void AlertErrorBLE()
        {
            try
            {
                lblMsgError.Text = AppResources.txtError_003;
                lblMsgError.IsVisible = true;
                NavigationBar.IsRefreshVisible = true;
                lstScanDevices.IsRefreshing = false;
                lstScanDevices.IsVisible = true;
            }
            catch (Exception)
            {
            }
        }



    }
}
