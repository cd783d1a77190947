using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Draderex
{
    /// <summary>
    /// The DALI interface (BLL DA): bus actions (register 700), the drivers found (701), a
    /// driver's info (702 index, 703 "NN TT") and its supported device types (704 index,
    /// 710-719 types).
    /// </summary>
    public partial class Ble
    {
        private const int REG_DALI_ACTION = 700;
        private const int REG_DALI_DRIVERS = 701;
        private const int REG_DALI_DRIVER_INDEX = 702;
        private const int REG_DALI_DRIVER_INFO = 703;
        private const int REG_DALI_TYPES_DRIVER = 704;
        private const int REG_DALI_TYPES = 710;     // to 719
        private const int DALI_DISCOVER = 1;
        private const int DALI_CONFIGURE_NO_ADDRESS = 2;
        private const int DALI_CONFIGURE_ALL = 3;
        private const int DALI_BUSY = 65535;

        /// <summary>Drivers found by the last bus action, decimal; "1000" = DALI bus error.</summary>
        public string strDaliDrivers { get; set; }

        /// <summary>"NN " + the driver's first three device types, 2 digits each (e.g. "03 0608").</summary>
        public string strDaliSupportedDeviceTypeFirstThree { get; set; }

        private void ResetDaliValues()
        {
            strDaliDrivers = strDaliSupportedDeviceTypeFirstThree = "";
        }

        /// <summary>Starts a discovery of the drivers on the bus; true when the interface answers.</summary>
        public Task<bool> StartDiscoverDevices(string Address)
        {
            return StartDaliAction(Address, DALI_DISCOVER);
        }

        /// <summary>Gives a short address to the drivers that have none.</summary>
        public Task<bool> ConfigDaliDevicesNoAddr(string Address)
        {
            return StartDaliAction(Address, DALI_CONFIGURE_NO_ADDRESS);
        }

        /// <summary>Gives every driver on the bus a new short address.</summary>
        public Task<bool> ConfigAllDaliDevices(string Address)
        {
            return StartDaliAction(Address, DALI_CONFIGURE_ALL);
        }

        private async Task<bool> StartDaliAction(string Address, int Action)
        {
            try
            {
                await WriteRegister(Address, REG_DALI_ACTION, Action);
                return await ReadRegister(Address, REG_DALI_DRIVERS) != null;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - StartDaliAction Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The number of drivers the last bus action found (also in strDaliDrivers); 65535 while
        /// it runs or when the interface does not answer.
        /// </summary>
        public async Task<int> GetDaliDriversFromDiscover(string Address)
        {
            try
            {
                string drivers = await ReadRegister(Address, REG_DALI_DRIVERS);
                int count = IntValue(drivers, DALI_BUSY);
                strDaliDrivers = count == DALI_BUSY ? "" : count.ToString();
                return count;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetDaliDriversFromDiscover Exception: " + ex.Message);
                return DALI_BUSY;
            }
        }

        /// <summary>
        /// Info of the Index-th driver found ("00001".."): "NN TT", short address and device type;
        /// "" when there is none.
        /// </summary>
        public async Task<string> GetDaliDriverInfo(string Address, string Index)
        {
            try
            {
                await WriteRegister(Address, REG_DALI_DRIVER_INDEX, IntValue(Index, 0));
                return RawOrEmpty(await ReadRegister(Address, REG_DALI_DRIVER_INFO));
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetDaliDriverInfo Exception: " + ex.Message);
                return "";
            }
        }

        public async Task<bool> GetDaliDriverSupportedDeviceTypeFirstThree(string Address, string DriverNumber)
        {
            string types = await ReadDaliDeviceTypes(Address, DriverNumber, 0, 3);
            if (types == null)
                return false;
            strDaliSupportedDeviceTypeFirstThree = types;
            return true;
        }

        /// <summary>Device types 4-8 of the driver: only whether it answers (the pages use the first three).</summary>
        public async Task<bool> GetDaliDriverSupportedDeviceTypeSecondFive(string Address, string DriverNumber)
        {
            return await ReadDaliDeviceTypes(Address, DriverNumber, 3, 5) != null;
        }

        /// <summary>Device types 9-10 of the driver: only whether it answers.</summary>
        public async Task<bool> GetDaliDriverSupportedDeviceTypeLastTwo(string Address, string DriverNumber)
        {
            return await ReadDaliDeviceTypes(Address, DriverNumber, 8, 2) != null;
        }

        /// <summary>"NN " + device types First..First+Count-1 of the NN-th driver found, 2 digits each; null when unanswered.</summary>
        private async Task<string> ReadDaliDeviceTypes(string Address, string DriverNumber, int First, int Count)
        {
            try
            {
                await WriteRegister(Address, REG_DALI_TYPES_DRIVER, IntValue(DriverNumber, 0));
                string[] values = await ReadRegisters(Address, REG_DALI_TYPES + First, Count);
                if (values == null)
                    return null;

                string types = DriverNumber + " ";
                foreach (string value in values)
                {
                    int type = IntValue(value, DALI_BUSY);
                    if (type != DALI_BUSY)
                        types += type.ToString("D2");
                }
                return types;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - ReadDaliDeviceTypes Exception: " + ex.Message);
                return null;
            }
        }
    }
}
