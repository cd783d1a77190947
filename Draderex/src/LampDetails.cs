using System.Collections.Generic;
using SkiaSharp;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// A device ("lamp") of a network, made of one or more BLL drivers (ListLampDrivers[0] is the
    /// master). The same class is the view model of every dashboard tile, so it also carries the
    /// tile fields (Title, Body, Icon, BackgroundImage, BackgroundColor, Badge ...).
    /// </summary>
    public class LampDetails
    {
        public LampDetails()
        {
            IdLamp = null;
            IdLampMasterUser = "";
            LampName = "";
            Title = "";
            Body = "";
            Avatar = "";
            BackgroundColor = "#33FFFFFF";
            ShowBackgroundColor = true;
            IsNotification = false;
            BackgroundImage = "";
            Icon = "";
            Badge = 0;
            SSID = "";
            DCHPIpAddress = "";
            ZeroTierIpAddress = "";
            IsAlexaManagement = false;
            IsChecked = false;
            IsPlaced = false;
            ShowOnMap = true;
            Position = new SKPoint(0, 0);
            isNotReachable = false;
            ExtraBackgroundColor = Color.Transparent;
            ListLampDrivers = new List<LampDriverDetails>();
        }

        /// <summary>
        /// With true, an empty tile that only pads a dashboard grid: no id and no name (tests of
        /// emptiness read LampName and Title, taps ignore a tile with a null IdLamp and an empty
        /// Icon), nothing shown.
        /// </summary>
        public LampDetails(bool isEmptyCell) : this()
        {
            if (isEmptyCell)
            {
                IdLamp = null;
                LampName = null;
                Title = "";
                Icon = "";
                BackgroundImage = "";
                BackgroundColor = "#00FFFFFF";
                ShowBackgroundColor = false;
                ShowOnMap = false;
            }
        }

        /// <summary>
        /// Lamp id (a GUID); for a group tile the group slot character.
        /// </summary>
        public string IdLamp { get; set; }
        /// <summary>
        /// Account that added the lamp to the network
        /// </summary>
        public string IdLampMasterUser { get; set; }
        public string LampName { get; set; }

        // Tile fields
        public string Title { get; set; }
        public string Body { get; set; }
        public string Avatar { get; set; }
        public string BackgroundColor { get; set; }
        public bool ShowBackgroundColor { get; set; }
        public bool IsNotification { get; set; }
        public string BackgroundImage { get; set; }
        public string Icon { get; set; }
        public int Badge { get; set; }
        public Color ExtraBackgroundColor { get; set; }

        // Mini gateway data (bll:bllssid, bll:blldhcpipaddress, bll:bllzerotieripaddress)
        public string SSID { get; set; }
        public string DCHPIpAddress { get; set; }
        public string ZeroTierIpAddress { get; set; }

        public bool IsAlexaManagement { get; set; }
        public bool IsChecked { get; set; }
        /// <summary>
        /// Seen in the network but not reachable now
        /// </summary>
        public bool isNotReachable { get; set; }

        // Heat map placement
        public bool IsPlaced { get; set; }
        public bool ShowOnMap { get; set; }
        public SKPoint Position { get; set; }

        public List<LampDriverDetails> ListLampDrivers { get; set; }

        /// <summary>
        /// A tile without drivers stands for a group (its IdLamp is the group slot).
        /// </summary>
        public bool IsGroup
        {
            get
            {
                return ListLampDrivers == null || ListLampDrivers.Count == 0;
            }
        }

        /// <summary>
        /// True when at least one driver is a lamp.
        /// </summary>
        public bool IsLamp
        {
            get
            {
                if (ListLampDrivers == null)
                    return false;
                foreach (LampDriverDetails driver in ListLampDrivers)
                {
                    if (driver.IsLamp)
                        return true;
                }
                return false;
            }
        }
    }
}
