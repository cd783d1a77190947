/*
 * On leaving the screen, the page detaches its Bluetooth and end-operation handlers, releases its
 * timer subscription, awaits FindStopOperation and closes all popups.
 */
using Plugin.BLE.Abstractions.Contracts;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class DeviceConfigPage : ContentPage
    {
        protected override async void OnDisappearing()
        {
            try
            {
                if (App.Bluetooth != null) { App.Bluetooth.Adapter.DeviceConnectionLost -= Adapter_DeviceConnectionLost; App.EndOperation -= App_EndOperation; }
                // The shared timer is keyed by ClassId, so only a subscribed page stops it and
                // zeroes its timeout counters.
                if (App.Timersubscribers.Contains(this.ClassId))
                {
                    App.StopTimerForSubscriber(this.ClassId);
                    TimeoutMsgCounter = 0;
                    TimeoutConnectCounter = 0;
                }
                await FindStopOperation();
                await Navigation.PopAllPopupAsync(true);
            }
            catch (Exception)
            {
            }

            // Reached even when a cleanup step throws, because the catch discards the exception.
            base.OnDisappearing();
        }
    }
}
