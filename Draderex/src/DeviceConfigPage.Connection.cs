using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The Bluetooth link to the device: connect with its password and check it answers,
    /// disconnect, the connect and message watchdogs, and the end of the identify blink.
    /// </summary>
    public partial class DeviceConfigPage : ContentPage
    {
        /// <summary>
        /// Connects to the driver named Driver and checks that it answers (CheckConnection fills
        /// strAddressMaster). A device of the network is opened with its stored password, a new
        /// one, or one just reset (bCheckOperation), with the factory password. On failure the
        /// error is shown only while bManageUI is set.
        /// </summary>
        private async Task<bool> TryToConnect(string Driver)
        {
            try
            {
                bConnectOperation = true;
                RetryConnectionCount = 0;

                do
                {
                    bRetryConnection = false;
                    TimeoutConnectCounter = 0;
                    App.StartTimer(tick_TimeoutConnectRequest, ClassId);

                    if (await App.Bluetooth.ConnectToKnownDeviceAsync(Driver))
                    {
                        if (bCheckOperation)
                        {
                            await App.Bluetooth.SendPasswordToConnectedDevice("0000000000");
                        }
                        else
                        {
                            await App.Bluetooth.SendPasswordToConnectedDevice(FindPwdDevice(Driver));
                        }

                        App.StopTimerForSubscriber(ClassId);

                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            await Task.Delay(500);
                        }

                        if (!await CheckConnection())
                        {
                            bRetryConnection = true;
                            RetryConnectionCount++;
                        }
                    }
                    else
                    {
                        App.StopTimerForSubscriber(ClassId);
                        bRetryConnection = true;
                        RetryConnectionCount++;
                        await Task.Delay(500);
                    }
                } while (bRetryConnection && RetryConnectionCount < CONNECTION_ATTEMPTS_MAX && biOSCmdEnable);

                bConnectOperation = false;

                if (bRetryConnection)
                {
                    if (bManageUI)
                    {
                        await AlertErrorBLE();
                    }
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                bConnectOperation = false;
                App.StopTimerForSubscriber(ClassId);
                if (bManageUI)
                {
                    await AlertErrorBLE();
                }
                return false;
            }
        }

        private async Task TryToDisconnect()
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    for (int i = App.Bluetooth.Adapter.ConnectedDevices.Count - 1; i >= 0; i--)
                    {
                        if (await App.Bluetooth.DisconnectToKnownDeviceAsync(App.Bluetooth.Adapter.ConnectedDevices[i]))
                        {
                            await Task.Delay(250);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Watchdog of a connection attempt, one tick a second. After TIMEOUT_TRY_CONNECT_SEC
        /// ticks it stops; on iOS, where a connect can hang, it also cancels the attempt and
        /// blocks further commands (biOSCmdEnable), which the operations turn into an error.
        /// </summary>
        public bool tick_TimeoutConnectRequest()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                CheckTimeout(ref TimeoutConnectCounter, TIMEOUT_TRY_CONNECT_SEC);
            });
            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Watchdog of the configuration messages of a new device (SendNewDeviceConfiguration),
        /// which resets the counter before each key exchange.
        /// </summary>
        public bool tick_TimeoutMsgRequest()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                CheckTimeout(ref TimeoutMsgCounter, TIMEOUT_MSG_SEC);
            });
            return App.CheckTimerEnd();
        }

        private void CheckTimeout(ref int Counter, int Limit)
        {
            try
            {
                if (App.Timersubscribers.Contains(ClassId))
                {
                    if (Counter > Limit)
                    {
                        App.StopTimerForSubscriber(ClassId);
                        Counter = 0;

                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            biOSCmdEnable = false;
                            App.Bluetooth.CancellationTokenCancel();
                        }
                        return;
                    }
                    Counter++;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Stops the identify blink the device started when it was read.
        /// </summary>
        private async Task FindStopOperation()
        {
            try
            {
                if (SelectedLamp != null && SelectedLamp.Priority != 4 && App.Bluetooth != null && App.Bluetooth.ConnectedDevice != null)
                {
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + "FOF", true);
                    await Task.Delay(WAIT_NEXT_COMMAND);
                }
            }
            catch (Exception) { }
        }
    }
}
