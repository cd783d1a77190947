/*
 * Supplies the radio side of Ble's partial hooks over Plugin.BLE: each Radio* hook hands back
 * either the adapter's task or one of the private link methods, and Ble.cs awaits it.
 * OpenLinkAsync connects and keeps the first service that offers both a notifying and a writable
 * characteristic, storing them in the two shared fields. WriteCharacteristicAsync writes through
 * the stored write characteristic, and NotifyCharacteristic_ValueUpdated forwards every
 * notification to OnReply. RadioDropLink undoes the subscription and clears both fields, after
 * which writes return false until a new link opens.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Draderex
{
    /// <summary>
    /// The link over Plugin.BLE: scan with a timeout, connect, find the node's service (the one
    /// with a write and a notify characteristic), write commands, receive the notifications.
    /// </summary>
    public partial class Ble
    {
        /// <summary>
        /// Assigned to Adapter.ScanTimeout in milliseconds, so a scan ends after 5 s and the
        /// adapter's ScanTimeoutElapsed handler refreshes DeviceList.
        /// </summary>
        private const int SCAN_TIMEOUT_MS = 5000;

        /// <summary>
        /// Set together by OpenLinkAsync and cleared together by RadioDropLink; null means no
        /// usable link.
        /// </summary>
        private ICharacteristic WriteCharacteristic;
        private ICharacteristic NotifyCharacteristic;

        partial void RadioStartScan(bool allowDuplicates, ref Task scan)
        {
            Adapter.ScanTimeout = SCAN_TIMEOUT_MS;
            scan = Adapter.StartScanningForDevicesAsync(allowDuplicatesKey: allowDuplicates);
        }

        partial void RadioStopScan(ref Task stop)
        {
            stop = Adapter.StopScanningForDevicesAsync();
        }

        partial void RadioConnect(IDevice device, CancellationToken token, ref Task<bool> connect)
        {
            connect = OpenLinkAsync(device, token);
        }

        partial void RadioDisconnect(IDevice device, ref Task<bool> disconnect)
        {
            disconnect = CloseLinkAsync(device);
        }

        partial void RadioWrite(byte[] data, ref Task<bool> write)
        {
            write = WriteCharacteristicAsync(data);
        }

        partial void RadioDropLink()
        {
            // Unsubscribing before the field is cleared keeps a dropped characteristic from still
            // feeding OnReply once another link is open.
            if (NotifyCharacteristic != null)
                NotifyCharacteristic.ValueUpdated -= NotifyCharacteristic_ValueUpdated;
            NotifyCharacteristic = null;
            WriteCharacteristic = null;
        }

        private async Task<bool> OpenLinkAsync(IDevice device, CancellationToken token)
        {
            try
            {
                await Adapter.ConnectToDeviceAsync(device, cancellationToken: token);

                foreach (IService service in await device.GetServicesAsync())
                {
                    IReadOnlyList<ICharacteristic> characteristics = await service.GetCharacteristicsAsync();
                    ICharacteristic notify = characteristics.FirstOrDefault(c => c.CanUpdate);
                    // Prefers a writable characteristic other than the notifying one; when the
                    // only writable one is the notifier itself, that characteristic serves both
                    // roles.
                    ICharacteristic write = characteristics.FirstOrDefault(c => c.CanWrite && c != notify) ?? characteristics.FirstOrDefault(c => c.CanWrite);
                    if (write == null || notify == null)
                        continue;

                    WriteCharacteristic = write;
                    NotifyCharacteristic = notify;
                    // The handler is attached before updates start, so every notification
                    // delivered after StartUpdatesAsync reaches OnReply.
                    NotifyCharacteristic.ValueUpdated += NotifyCharacteristic_ValueUpdated;
                    await NotifyCharacteristic.StartUpdatesAsync();
                    return true;
                }

                Debug.WriteLine("BLE - no write/notify service on " + device.Name);
                // When no service fits, the device is disconnected again so that the false result
                // leaves no half-open connection behind.
                await Adapter.DisconnectDeviceAsync(device);
                return false;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - OpenLinkAsync Exception: " + ex.Message);
                // Clears any characteristic already stored and its subscription, so a failure in
                // StartUpdatesAsync leaves no stale link fields.
                RadioDropLink();
                return false;
            }
        }

        private async Task<bool> CloseLinkAsync(IDevice device)
        {
            try
            {
                await Adapter.DisconnectDeviceAsync(device);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - CloseLinkAsync Exception: " + ex.Message);
                return false;
            }
        }

        private async Task<bool> WriteCharacteristicAsync(byte[] data)
        {
            try
            {
                // Null after RadioDropLink or before any link opened; WriteAsync in Ble.cs then
                // gets false, and RequestAsync gives up with null.
                if (WriteCharacteristic == null)
                    return false;
                await WriteCharacteristic.WriteAsync(data);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - WriteCharacteristicAsync Exception: " + ex.Message);
                return false;
            }
        }

        private void NotifyCharacteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            OnReply(e.Characteristic.Value);
        }
    }
}
