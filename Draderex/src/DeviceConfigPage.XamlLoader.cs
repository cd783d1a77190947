/*
 * Builds the device configuration page at runtime by loading its XAML markup into this instance
 * and then binding each named element of that markup to a field of the same name. Other code in
 * the partial class can only reach the header, info, WiFi, settings, warning, sensor and footer
 * controls through these fields, so it depends on this method having run first. Loading has to
 * come before any lookup, because FindByName searches the name scope that the load step builds.
 * Each lookup casts the element it finds to the requested type, and a name that the markup lacks
 * leaves its field null.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

using ZXing;
using ZXing.QrCode;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using UXDivers.Artina.Shared;


namespace Draderex
{
    public partial class DeviceConfigPage : ContentPage
    {
        /// <summary>
        /// Loads the markup and fills the element fields in a fixed order. It should run once per
        /// page instance, before any code reads the fields; a second call would load the markup
        /// again over the page.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Parses the markup tied to DeviceConfigPage, builds its element tree as this page's
            // content and registers every named element in the page's name scope. None of the
            // lookups below find anything until this step has run.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(DeviceConfigPage));
            // Each lookup string must match the element name in the markup exactly, including case
            // and underscores. The type argument must match the element's real type, or the cast
            // fails when the page is built.
            GridLayout = this.FindByName<global::Xamarin.Forms.Grid>("GridLayout");
            // Row definitions are not views but still carry names in the markup, so they are found
            // the same way and can be resized from code. The footer row is found the same way
            // further down.
            HeaderGridRow = this.FindByName<global::Xamarin.Forms.RowDefinition>("HeaderGridRow");
            GridHeader = this.FindByName<global::Xamarin.Forms.Grid>("GridHeader");
            btnBack = this.FindByName<global::Xamarin.Forms.Image>("btnBack");
            // Header section: the lamp image and name label give code a place to show which device
            // this page configures.
            imgLamp = this.FindByName<global::Xamarin.Forms.Image>("imgLamp");
            lblLampName = this.FindByName<global::Xamarin.Forms.Label>("lblLampName");
            IconParameters = this.FindByName<global::Xamarin.Forms.Image>("IconParameters");
            lblInfo = this.FindByName<global::Xamarin.Forms.Label>("lblInfo");
            // Info section: brand and model each pair a title label with a value label.
            GridInfo = this.FindByName<global::Xamarin.Forms.Grid>("GridInfo");
            lblTitleBrand = this.FindByName<global::Xamarin.Forms.Label>("lblTitleBrand");
            lblBrand = this.FindByName<global::Xamarin.Forms.Label>("lblBrand");
            lblTitleModel = this.FindByName<global::Xamarin.Forms.Label>("lblTitleModel");
            lblModel = this.FindByName<global::Xamarin.Forms.Label>("lblModel");
            GridIcon = this.FindByName<global::Xamarin.Forms.Grid>("GridIcon");
            lblTitleIcon = this.FindByName<global::Xamarin.Forms.Label>("lblTitleIcon");
            lblIcon = this.FindByName<global::Xamarin.Forms.Label>("lblIcon");
            imgIcon = this.FindByName<global::Xamarin.Forms.Image>("imgIcon");
            // Each editable row pairs a label and an image with a BoxView, which is kept as its
            // own field apart from the label and image. The type, push destination, power-on
            // level, details, warning and both sensor rows follow the same pattern.
            boxIcon = this.FindByName<global::Xamarin.Forms.BoxView>("boxIcon");
            // Network status section: WiFi state, SSID and two IP address rows. Each row has its
            // own Grid, so code can show or hide a whole row through one field.
            Grid_StatusWifi = this.FindByName<global::Xamarin.Forms.Grid>("Grid_StatusWifi");
            lblTitleStatusWiFi = this.FindByName<global::Xamarin.Forms.Label>("lblTitleStatusWiFi");
            lblStatusWifi = this.FindByName<global::Xamarin.Forms.Label>("lblStatusWifi");
            StatusWifiIcon = this.FindByName<global::Xamarin.Forms.Image>("StatusWifiIcon");
            Grid_SSID = this.FindByName<global::Xamarin.Forms.Grid>("Grid_SSID");
            lblTitleSSID = this.FindByName<global::Xamarin.Forms.Label>("lblTitleSSID");
            lblSSID = this.FindByName<global::Xamarin.Forms.Label>("lblSSID");
            Grid_DhcpIpAddress = this.FindByName<global::Xamarin.Forms.Grid>("Grid_DhcpIpAddress");
            lblTitleDhcpIpAddress = this.FindByName<global::Xamarin.Forms.Label>("lblTitleDhcpIpAddress");
            lblDhcpIpAddress = this.FindByName<global::Xamarin.Forms.Label>("lblDhcpIpAddress");
            Grid_ZeroTierIpAddress = this.FindByName<global::Xamarin.Forms.Grid>("Grid_ZeroTierIpAddress");
            lblTitleZeroTierIpAddress = this.FindByName<global::Xamarin.Forms.Label>("lblTitleZeroTierIpAddress");
            lblZeroTierIpAddress = this.FindByName<global::Xamarin.Forms.Label>("lblZeroTierIpAddress");
            // Settings section: type, push destination, power-on level and details rows.
            IconSettings = this.FindByName<global::Xamarin.Forms.Image>("IconSettings");
            lblSettings = this.FindByName<global::Xamarin.Forms.Label>("lblSettings");
            GridSettings = this.FindByName<global::Xamarin.Forms.Grid>("GridSettings");
            GridType = this.FindByName<global::Xamarin.Forms.Grid>("GridType");
            lblTitleType = this.FindByName<global::Xamarin.Forms.Label>("lblTitleType");
            lblType = this.FindByName<global::Xamarin.Forms.Label>("lblType");
            imgType = this.FindByName<global::Xamarin.Forms.Image>("imgType");
            boxType = this.FindByName<global::Xamarin.Forms.BoxView>("boxType");
            GridPushDestination = this.FindByName<global::Xamarin.Forms.Grid>("GridPushDestination");
            lblTitlePushDestination = this.FindByName<global::Xamarin.Forms.Label>("lblTitlePushDestination");
            lblPushDestination = this.FindByName<global::Xamarin.Forms.Label>("lblPushDestination");
            imgEditPushDestination = this.FindByName<global::Xamarin.Forms.Image>("imgEditPushDestination");
            BoxEditPushDestination = this.FindByName<global::Xamarin.Forms.BoxView>("BoxEditPushDestination");
            GridPowerOnLevel = this.FindByName<global::Xamarin.Forms.Grid>("GridPowerOnLevel");
            lblTitlePowerOnLevel = this.FindByName<global::Xamarin.Forms.Label>("lblTitlePowerOnLevel");
            lblPowerOnLevel = this.FindByName<global::Xamarin.Forms.Label>("lblPowerOnLevel");
            imgEditPowerOnLevel = this.FindByName<global::Xamarin.Forms.Image>("imgEditPowerOnLevel");
            BoxEditPowerOnLevel = this.FindByName<global::Xamarin.Forms.BoxView>("BoxEditPowerOnLevel");
            GridDetails = this.FindByName<global::Xamarin.Forms.Grid>("GridDetails");
            lblDetails = this.FindByName<global::Xamarin.Forms.Label>("lblDetails");
            // imgDetails is typed as a Label, not an Image, so the element with this name in the
            // markup must be a Label for the cast to succeed.
            imgDetails = this.FindByName<global::Xamarin.Forms.Label>("imgDetails");
            boxDetails = this.FindByName<global::Xamarin.Forms.BoxView>("boxDetails");
            // The warning block has separate title and body grids, so code can show or hide the
            // title and the message one at a time.
            GridTitleWarning = this.FindByName<global::Xamarin.Forms.Grid>("GridTitleWarning");
            IconWarning = this.FindByName<global::Xamarin.Forms.Image>("IconWarning");
            lblTitleWarning = this.FindByName<global::Xamarin.Forms.Label>("lblTitleWarning");
            Grid_Warning = this.FindByName<global::Xamarin.Forms.Grid>("Grid_Warning");
            lblWarning = this.FindByName<global::Xamarin.Forms.Label>("lblWarning");
            Box_Warning = this.FindByName<global::Xamarin.Forms.BoxView>("Box_Warning");
            // PIR sensor block: a title grid and a body grid holding the mode and time rows, each
            // with its own label, image and box fields.
            GridTitlePirSensor = this.FindByName<global::Xamarin.Forms.Grid>("GridTitlePirSensor");
            IconPirSensor = this.FindByName<global::Xamarin.Forms.Image>("IconPirSensor");
            lblTitlePirSensor = this.FindByName<global::Xamarin.Forms.Label>("lblTitlePirSensor");
            GridBodyPirSensor = this.FindByName<global::Xamarin.Forms.Grid>("GridBodyPirSensor");
            lblTitlePirSensorMode = this.FindByName<global::Xamarin.Forms.Label>("lblTitlePirSensorMode");
            lblPirSensorMode = this.FindByName<global::Xamarin.Forms.Label>("lblPirSensorMode");
            imgPirSensorMode = this.FindByName<global::Xamarin.Forms.Image>("imgPirSensorMode");
            boxPirSensorMode = this.FindByName<global::Xamarin.Forms.BoxView>("boxPirSensorMode");
            lblTitlePirSensorTime = this.FindByName<global::Xamarin.Forms.Label>("lblTitlePirSensorTime");
            lblPirSensorTime = this.FindByName<global::Xamarin.Forms.Label>("lblPirSensorTime");
            imgPirSensorTime = this.FindByName<global::Xamarin.Forms.Image>("imgPirSensorTime");
            boxPirSensorTime = this.FindByName<global::Xamarin.Forms.BoxView>("boxPirSensorTime");
            // Light sensor block, built the same way as the PIR block, with mode and threshold
            // rows.
            GridTitleLightSensor = this.FindByName<global::Xamarin.Forms.Grid>("GridTitleLightSensor");
            IconLightSensor = this.FindByName<global::Xamarin.Forms.Image>("IconLightSensor");
            lblTitleLightSensor = this.FindByName<global::Xamarin.Forms.Label>("lblTitleLightSensor");
            GridBodyLightSensor = this.FindByName<global::Xamarin.Forms.Grid>("GridBodyLightSensor");
            lblTitleLightSensorMode = this.FindByName<global::Xamarin.Forms.Label>("lblTitleLightSensorMode");
            lblLightSensorMode = this.FindByName<global::Xamarin.Forms.Label>("lblLightSensorMode");
            imgLightSensorMode = this.FindByName<global::Xamarin.Forms.Image>("imgLightSensorMode");
            boxLightSensorMode = this.FindByName<global::Xamarin.Forms.BoxView>("boxLightSensorMode");
            lblTitleLightSensorThreshold = this.FindByName<global::Xamarin.Forms.Label>("lblTitleLightSensorThreshold");
            lblLightSensorThreshold = this.FindByName<global::Xamarin.Forms.Label>("lblLightSensorThreshold");
            imgLightSensorThreshold = this.FindByName<global::Xamarin.Forms.Image>("imgLightSensorThreshold");
            boxLightSensorThreshold = this.FindByName<global::Xamarin.Forms.BoxView>("boxLightSensorThreshold");
            // Footer section: the footer grid and its row definition, followed by the action
            // buttons.
            FooterGrid = this.FindByName<global::Xamarin.Forms.Grid>("FooterGrid");
            FooterGridRow = this.FindByName<global::Xamarin.Forms.RowDefinition>("FooterGridRow");
            btnUpdateIPAddress = this.FindByName<global::Xamarin.Forms.Button>("btnUpdateIPAddress");
            btnConfigDali = this.FindByName<global::Xamarin.Forms.Button>("btnConfigDali");
            // lblButton is typed as a Button despite its name, so the markup element with this
            // name must be a Button.
            lblButton = this.FindByName<global::Xamarin.Forms.Button>("lblButton");
            btn_Retry = this.FindByName<global::Xamarin.Forms.Button>("btn_Retry");
            // This is the last lookup. Any element that code needs to reach must have a matching
            // field and a line here.
            btn_StartProxReset = this.FindByName<global::Xamarin.Forms.Button>("btn_StartProxReset");
        }
    }
}
