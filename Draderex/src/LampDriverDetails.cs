using System.Collections.Generic;
using SkiaSharp;

namespace Draderex
{
    /// <summary>
    /// One BLL node (driver) of a lamp: its identity and settings as stored in the network
    /// configuration, its scenes and commands, and the last known output values. A value of -1
    /// means "not known yet" for the colour channels and for the level before switch-off.
    /// </summary>
    public class LampDriverDetails
    {
        public LampDriverDetails()
        {
            BllCompanyName = "";
            BllDeviceModel = "";
            BllDeviceType = "";
            BllFwVersion = "0";
            BllMeshVersion = "";
            BllUnitId = "";
            BllHwPassword = "";
            BllFirstGroupId = "0";
            BllSecondGroupId = "0";
            BllThirdGroupId = "0";
            BllFourthGroupId = "0";
            BllMac = "";
            BllAddress = "";
            BllSName = "";
            BllCmdType = "";
            DaliDriverNumber = 0;
            ControlPriority = "0";

            WhiteValue = -1;
            RedValue = -1;
            GreenValue = -1;
            BlueValue = -1;
            BllWhiteValue = -1;
            DimmerValueBeforeSwitchOff = -1;
            IsDriverOn = -1;

            ListDriverScenes = new List<StaticScene>();
            ListDriverDynamicScenes = new List<DynamicScene>();
            ListDriverPowerOnTxCommands = new List<PowerOnTxCommand>();
            EnOceansConfiguration = new EnOceanConfiguration();
            LstCommandType = new List<string>();
        }

        // Identity and settings (bll:* fields of the configuration)
        public string BllCompanyName { get; set; }
        public string BllDeviceModel { get; set; }
        public string BllDeviceType { get; set; }
        public string BllFwVersion { get; set; }
        public string BllMeshVersion { get; set; }
        public string BllUnitId { get; set; }
        public string BllHwPassword { get; set; }
        /// <summary>
        /// Group slots: one character each, "0" = no group, "1"-"9" / "A"-"F" = group slot
        /// </summary>
        public string BllFirstGroupId { get; set; }
        public string BllSecondGroupId { get; set; }
        public string BllThirdGroupId { get; set; }
        public string BllFourthGroupId { get; set; }
        public string BllMac { get; set; }
        public string BllAddress { get; set; }
        /// <summary>
        /// Advertised name, e.g. "BLL*LV4 AA:BB:CC:DD:EE:FF"
        /// </summary>
        public string BllSName { get; set; }
        public string BllCmdType { get; set; }
        /// <summary>
        /// Index of a DALI driver in the last DALI discovery
        /// </summary>
        public int DaliDriverNumber { get; set; }

        // Scenes and commands
        public List<StaticScene> ListDriverScenes { get; set; }
        public List<DynamicScene> ListDriverDynamicScenes { get; set; }
        public List<PowerOnTxCommand> ListDriverPowerOnTxCommands { get; set; }
        public EnOceanConfiguration EnOceansConfiguration { get; set; }

        // Last known output values
        public int WhiteValue { get; set; }
        public int RedValue { get; set; }
        public int GreenValue { get; set; }
        public int BlueValue { get; set; }
        public int BllWhiteValue { get; set; }
        public int IsDriverOn { get; set; }
        public int DimmerValueBeforeSwitchOff { get; set; }

        // State of the control pages
        public float lastvaluedimmer { get; set; }
        public float lastvalueTwDimmer { get; set; }
        public float lastvaluewwDirect { get; set; }
        public float lastvalueInDirect { get; set; }
        public SKPoint LastpointTapped1 { get; set; }
        public SKPoint LastpointTapped2 { get; set; }

        // Group control (filled by Group)
        public string ControlPriority { get; set; }
        public List<string> LstCommandType { get; set; }

        /// <summary>
        /// Kind of control, from the device type text.
        /// </summary>
        public ControlDriver ControlType
        {
            get
            {
                string type = BllDeviceType ?? "";
                if (IsType(type, "RGBW", AppResources.txtType_RGBW))
                    return ControlDriver.RGBW;
                if (IsType(type, "RGB", AppResources.txtType_RGB))
                    return ControlDriver.RGB;
                if (IsType(type, "TW", AppResources.txtType_TW))
                    return ControlDriver.TW;
                if (IsType(type, "W", AppResources.txtType_W))
                    return ControlDriver.W;
                if (IsType(type, "SWITCH", AppResources.txtType_Switch))
                    return ControlDriver.Switch;
                // A WW lamp's direct and indirect drivers are types B and C (TryToConnect, group commands).
                if (type.ToUpper() == "B")
                    return ControlDriver.WWDirect;
                if (type.ToUpper() == "C")
                    return ControlDriver.WWIndirect;
                return ControlDriver.Unknow;
            }
        }

        /// <summary>
        /// A lighting driver: its catalog type is neither a gateway, a sensor nor a switch.
        /// </summary>
        public bool IsLamp
        {
            get
            {
                string type = CatalogType;
                return type != "GATEWAY" && type != "SENSOR" && type != AppResources.txtType_Switch;
            }
        }

        /// <summary>
        /// A push-button switch (catalog type Switch, e.g. BLL PB3)
        /// </summary>
        public bool IsButton
        {
            get { return CatalogType == AppResources.txtType_Switch; }
        }

        /// <summary>
        /// A sensor (catalog type SENSOR, e.g. BLL SP1, BLL SN1)
        /// </summary>
        public bool IsSensor
        {
            get { return CatalogType == "SENSOR"; }
        }

        string CatalogType
        {
            get
            {
                if (App.BrandDevices == null)
                    return AppResources.txtType_W;
                return App.BrandDevices.GetTypeFromCatalog(BllSName ?? "");
            }
        }

        static bool IsType(string type, string name, string localized)
        {
            return type.ToUpper() == name || type == localized;
        }
    }
}
