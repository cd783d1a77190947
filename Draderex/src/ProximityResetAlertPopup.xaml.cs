/*
 * Shows a modal alert popup for a proximity reset and, when the user confirms, reconnects over
 * Bluetooth to the switch's driver and reports the outcome. The OK tap calls TryToConnect, which
 * connects, sends a 10-character password built by CheckDeviceStringFormat and then verifies the
 * link with CheckConnection. A per-popup timer, keyed by ClassId, counts ticks through
 * tick_TimeoutConnectRequest and CheckConnectTimer while each connect attempt is pending. The
 * result goes out as an App event whose Data is true or false; the popup itself is closed only
 * through the close image.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Contracts;
using Newtonsoft.Json.Linq;
using Draderex.Animations;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProximityResetAlertPopup : PopupPage
    {
        /// <summary>
        /// Event sent to App subscribers when the OK flow ends; Data holds whether the connection
        /// succeeded.
        /// </summary>
        App.EndOperationEventArgs Event;
        String SwitchAddress;
        bool IsClose;

        bool bConnectOperation;
        int RetryConnectionCount;
        bool bRetryConnection;

        /// <summary>
        /// Upper bound on connect attempts in TryToConnect's loop.
        /// </summary>
        int CONNECTION_ATTEMPTS_MAX = 4;
        int TimeoutConnectCounter;
        /// <summary>
        /// Tick count a pending connect may reach before CheckConnectTimer stops the timer.
        /// </summary>
        int TIMEOUT_TRY_CONNECT_SEC = 10;

        int RetryCheckResetCount;
        /// <summary>
        /// CheckConnection gives up once its failure count exceeds this, so it makes at most 4
        /// checks.
        /// </summary>
        int CHECKRESET_ATTEMPTS_MAX = 3;
        bool bRetryCheckReset;

        String strDriver = "";
        String strAddressMaster = "";

        /// <summary>
        /// Driver is the device identifier later passed to ConnectToKnownDeviceAsync, and Address
        /// is kept in SwitchAddress.
        /// </summary>
        public ProximityResetAlertPopup(String Title, String Message, String Address, String driver, Boolean ShowImage = false)
        {
            InitializeComponent();

            // Tablets get wider side margins, so the alert box is narrower relative to the screen.
            if (Device.Idiom == TargetIdiom.Tablet)
                Alert.Margin = new Thickness(150, 0, 150, 0);
            else
                Alert.Margin = new Thickness(50, 0, 50, 0);

            if (ShowImage)
            {
                imgAlert.Source = "alert_push.png";
                imgAlert.IsVisible = true;
            }

            // Starts with the OK button visible and enabled and the loading indicator hidden;
            // imgOk_Tapped swaps these while connecting.
            LoadingControl.IsVisible = false;
            imgOk.IsVisible = true;
            BoxOk.IsEnabled = true;

            lblTitle.Text = Title;
            lblMessage.Text = Message;

            SwitchAddress = Address;
            strDriver = driver;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            try
            {
                IsClose = true;
            }
            catch (Exception) { }

            base.OnDisappearing();
        }

        /// <summary>
        /// Returning false keeps the popup open when the area outside it is tapped, so it closes
        /// only through the close image.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        private async void imgClose_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgClose.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgClose.ScaleTo(1, 50, Easing.Linear);
                await Navigation.PopPopupAsync(true);

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Repeats connect, password send and check until one round succeeds,
        /// CONNECTION_ATTEMPTS_MAX failures occur or DeviceList becomes empty. Returns true only if
        /// the last round did not set bRetryConnection; any exception returns false.
        /// </summary>
        private async Task<Boolean> TryToConnect(String Driver, Boolean isReset = false)
        {
            try
            {

                bConnectOperation = true;
                RetryConnectionCount = 0;

                do
                {
                    bRetryConnection = false;
                    TimeoutConnectCounter = 0;
                    // Starts the timeout timer for this attempt; each branch below stops it once
                    // the connect call returns.
                    App.StartTimer(tick_TimeoutConnectRequest, this.ClassId);

                    // When isReset is true, the stored proximity reset password is sent; otherwise
                    // a fixed default of ten characters is sent.
                    if (await App.Bluetooth.ConnectToKnownDeviceAsync(Driver))
                    {
                        if (isReset)
                            await App.Bluetooth.SendPasswordToConnectedDevice(CheckDeviceStringFormat(App.Settings.BleProximityResetPassword));
                        else
                            await App.Bluetooth.SendPasswordToConnectedDevice(CheckDeviceStringFormat("0000000000"));
                        
                        App.StopTimerForSubscriber(this.ClassId);

                        // On iOS, waits briefly before the check query.
                        if (Device.RuntimePlatform == "iOS")
                            await Task.Delay(500);

                        if (!await CheckConnection(isReset))
                        {
                            bRetryConnection = true;
                            RetryConnectionCount++;
                        }

                    }
                    else
                    {
                        App.StopTimerForSubscriber(this.ClassId);
                        bRetryConnection = true;
                        RetryConnectionCount++;
                        // Pauses before the next attempt after a failed connect.
                        await Task.Delay(500);
                    }

                } while (RetryConnectionCount != CONNECTION_ATTEMPTS_MAX && App.Bluetooth.DeviceList.Count != 0 && bRetryConnection);

                bConnectOperation = false;

                if (bRetryConnection)
                    return false;

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Timer callback that runs CheckConnectTimer on the UI thread and returns
        /// App.CheckTimerEnd(), which decides whether the timer keeps running.
        /// </summary>
        public Boolean tick_TimeoutConnectRequest()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckConnectTimer();
                });
            }
            catch (Exception) { }

            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Returns false at once if no device is connected. Each round clears the found values and
        /// queries the device. With isReset the first successful query is enough; otherwise
        /// ResultCheckConnection must also succeed. Four failed rounds push the count to 4, which
        /// exceeds 3 and ends the loop with false.
        /// </summary>
        private async Task<Boolean> CheckConnection(Boolean isReset = false)
        {
            try
            {

                if (App.Bluetooth.ConnectedDevice != null)
                {
                    RetryCheckResetCount = 0;

                    do
                    {
                        App.Bluetooth.ResetFindValues();

                        bRetryCheckReset = false;

                        if (await App.Bluetooth.GetDeviceCheckConnection())
                        {
                            if (isReset)
                                return true;

                            if (!ResultCheckConnection())
                            {
                                bRetryCheckReset = true;
                                RetryCheckResetCount++;
                                await Task.Delay(200);
                            }
                        }
                        else
                        {
                            bRetryCheckReset = true;
                            RetryCheckResetCount++;
                            await Task.Delay(200);
                        }

                        if (RetryCheckResetCount > CHECKRESET_ATTEMPTS_MAX)
                        {
                            RetryCheckResetCount = 0;
                            break;
                        }

                    } while (bRetryCheckReset);

                    if (bRetryCheckReset)
                        return false;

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
        /// Builds exactly 10 bytes: the first 10 characters of the input cast to bytes, padded with
        /// 0x21. For example, "1234" becomes those four bytes followed by six 0x21 bytes, and
        /// longer inputs are truncated. Any exception yields an empty string.
        /// </summary>
        private String CheckDeviceStringFormat(String NewString)
        {
            try
            {
                Byte[] bNewString = new Byte[10];

                for (int i = 0; i < 10; i++)
                {
                    if (i < NewString.Length)
                        bNewString[i] = (Byte)NewString[i];
                    else
                        bNewString[i] = 0x21;
                }

                return App.Bluetooth.BytesToString(bNewString);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Runs only while this popup is still a timer subscriber. The counter is compared before
        /// it is incremented, so the check fails on the 12th tick, when the counter is 11. The
        /// timer is then stopped, and on iOS the pending Bluetooth operation's token is cancelled.
        /// </summary>
        private async void CheckConnectTimer()
        {
            if (App.Timersubscribers.Contains(this.ClassId))
            {
                try
                {
                    if (TimeoutConnectCounter > TIMEOUT_TRY_CONNECT_SEC)
                    {
                        App.StopTimerForSubscriber(this.ClassId);
                        // After the reset, the increment below leaves the counter at 1.
                        TimeoutConnectCounter = 0;

                        if (Device.RuntimePlatform == "iOS")
                            App.Bluetooth.CancellationTokenCancel();


                    }

                    TimeoutConnectCounter++;
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Treats the check as valid if either the firmware version or the address string is
        /// non-empty, and records the address in strAddressMaster.
        /// </summary>
        private Boolean ResultCheckConnection()
        {
            try
            {
                if (App.Bluetooth.strFwVer != "" || App.Bluetooth.strAddress != "")
                {
                    strAddressMaster = App.Bluetooth.strAddress;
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
        /// Plays a tap animation, then shows the loading indicator and disables OK so the connect
        /// flow cannot start twice. It connects in reset mode and raises the popup event with the
        /// result.
        /// </summary>
        private async void imgOk_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgOk.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgOk.ScaleTo(1, 50, Easing.Linear);

                imgOk.IsVisible = false;
                BoxOk.IsEnabled = false;
                LoadingControl.IsVisible = true;

                Boolean IsConnected = false;

                IsConnected = await TryToConnect(strDriver, true);

                await Task.Delay(200);

                if (IsConnected)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventProximityResetAlertPopup);
                    Event.Data = true;
                    App.RaiseEvent(this, Event);
                }
                else
                {
                    // On failure, restores the OK button so the user can try again.
                    imgOk.IsVisible = true;
                    BoxOk.IsEnabled = true;
                    LoadingControl.IsVisible = false;

                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventProximityResetAlertPopup);
                    Event.Data = false;
                    App.RaiseEvent(this, Event);
                }

            }
            catch (Exception) { }
        }

    }
}
