// Stand-in for Plugin.BLE: thrown by ConnectToDeviceAsync when the device cannot be reached.
using System;

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException : Exception
    {
        public DeviceConnectionException(Guid deviceId, string deviceName, string message)
            : base(message + " (" + deviceName + ", " + deviceId + ")")
        {
        }
    }
}
