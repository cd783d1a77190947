using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TouchTracking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeatmapConfigurationPage : InteractivePage
    {
       
        #region Private Attributes   
        /// <summary>
        /// Handle the event of the class that used this page
        /// </summary>
        private App.EndOperationEventArgs Event;

        /// <summary>
        /// The popup's object, this class is a powerup of the popup. It's a new class.
        /// </summary>
        private OptionsMenuPopup OptionsPopup;

        /// <summary>
        /// Alert's object. The popup's page is decorated. It maintain backbutton disabled, prevent tap to show again the alert, the title, description and a key to show a TextEntry.
        /// </summary>
        private LoadingPopupPage LoadingWaitIndicatorPage;


        /// <summary>
        /// variable to avoid more than one loading popup page.
        /// </summary>
        private bool bLoadingPopupEnabled;

        /// <summary>
        /// This is the object that represent a list of rooms. 
        /// </summary>
        private ListLampsInNetworkPopup LLPopup;

        /// <summary>
        /// This is object that represent a pop-up with lamp information, after you do tap long to a lamp, it shows you a Pop-up.
        /// </summary>
        private HeatmapOptionsPopup LampOptionspopup;

        /// <summary>
        ///Alert's object.
        /// </summary>
        private AlertPopup Alert;

        /// <summary>
        /// Alert's object.
        /// </summary>
        private AlertChoosePopup AlertChoose;

        /// <summary>
        /// This variable indicates if the page is appearing after the gallery has been opened.
        /// </summary>
        private bool IsOpenGalleryEvent;

        /// <summary>
        /// This variable contain the GatewayIpAddress assigned to the network gateway.
        /// </summary>
        private string GatewayIpAddress;

        /// <summary>
        /// This variable contain the id of a photo.
        /// </summary>
        private Guid IDfoto;

        /// <summary>
        /// The FileManager's object. It's derived by IFileManager.
        /// </summary>
        private FileManager fManager;

        /// <summary>
        /// This variable it is a dictionary, that contain IdRequest (Guid value) and what need to do (string value).
        /// </summary>
        private Dictionary<string, string> lstIdRequest;

        /// <summary>
        /// This variable contain the propriety of an attachment.
        /// </summary>
        private Attachment att;

        /// <summary>
        /// This variable contain the canvas that shows a .svg.
        /// </summary>
        private SKCanvas CurrentCanvas;

        /// <summary>
        /// This variable contain the coordinate x and y showing on the svg.
        /// </summary>
        private SKPoint pointorigin;

        /// <summary>
        /// This variable indicates when you have to save and send configuration.
        /// </summary>
        private bool needtosave;

        /// <summary>
        /// This variable indicates if the user has only the image base don .svg to visualize.
        /// </summary>
        private bool IsThereAttachment;

        /// <summary>
        /// variable to indicate if we are in the situation of loading a path.
        /// </summary>
        private bool ismodifyingpath;

        /// <summary>
        /// variable to indicate if we have a image loaded locally.
        /// </summary>
        private bool isLocalMap;

        /// <summary>
        /// variable to indicate if we have a image loaded taken from the cloud.
        /// </summary>
        private bool isCloudMap;

        /// <summary>
        /// variable to indicate if we come from the user loaded a picture from gallery.
        /// </summary>
        private bool isUserLoadingMap;

        /// <summary>
        /// variable to indicate if the LampsCoordinatesSaved.
        /// </summary>
        private bool isLampsCoordinatesSavedForGw;

        /// <summary>
        /// variable to indicate if the data has been loaded to Gw.
        /// </summary>
        private bool IsLampsConfigurationLoaded;

        /// <summary>
        /// variable to know if map is loaded from gallery.
        /// </summary>
        private bool isMapLoadedFromGallery;


        /// <summary>
        /// This variable contain the lamp selected by the user.
        /// </summary>
        public LampDetails TemporaryLamp;

        /// <summary>
        /// This variable contain the lamp selected by the user.
        /// </summary>
        public LampDetails LampTapped;

        /// <summary>
        /// This variable contain the byting data.
        /// </summary>
        public byte[] byteArr;

        /// <summary>
        /// This variable contain what do you see into the Options Menu.
        /// </summary>
        private List<string> listOfOptions;

        /// <summary>
        /// An alpha of 150 out of 255 makes this paint semi-transparent; PaintAnchor uses the same
        /// alpha.
        /// </summary>
        protected SKPaint PaintCntrls = new SKPaint()
        {
            Style = SKPaintStyle.StrokeAndFill,
            StrokeWidth = 2,
            Color = SKColor.FromHsv(153, 100, 49, 150),  
        };

        protected SKPaint PaintAnchor = new SKPaint()
        {
            Style = SKPaintStyle.StrokeAndFill,
            StrokeWidth = 2,
            Color = SKColor.FromHsv(0, 100, 100, 150),    
        };

        /// <summary>
        /// Paint used to draw the circle around the lamp being placed.
        /// </summary>
        protected SKPaint GenericRedLinePaint = new SKPaint()
        {
            Style = SKPaintStyle.Stroke,
            StrokeWidth = 2,
            Color = SKColors.Red,
        };

        /// <summary>
        /// This variable is the dictionary of beacon's points.
        /// </summary>
        private Dictionary<string, SKPoint> BeaconPoints = new Dictionary<string, SKPoint>();

        /// <summary>
        /// The orientation of the device.
        /// </summary>
        private enum DeviceOrientation : int { Portrait, Landscape }

        /// <summary>
        /// The distance between rows in the canvas.
        /// </summary>
        double spacerow = 2;

        /// <summary>
        /// This variable is used to select the place of beacon.
        /// </summary>
        private bool PlaceBeacon;

        /// <summary>
        /// boolean to enable the selction of the measure
        /// </summary>
        private bool SetMeasure;

        /// <summary>
        /// The last time the canvas has been refreshed by the timer.
        /// </summary>
        private DateTime lasttimerelapsed;

        /// <summary>
        /// Flag set while the canvas is being painted.
        /// </summary>
        private bool isdrawing;

        /// <summary>
        /// Flag set while the user is zooming the canvas.
        /// </summary>
        private bool iszooming;

        /// <summary>
        /// Flag set while the user is panning the canvas.
        /// </summary>
        private bool ispanning;

        /// <summary>
        /// Counter of the place beacon animation.
        /// </summary>
        private int AnimationPlaceBeaconCounter;

        /// <summary>
        /// The start point of the path.
        /// </summary>
        private SKPoint pntpathstart;

        /// <summary>
        /// The end point of the path.
        /// </summary>
        private SKPoint pntpathend;

        /// <summary>
        /// The svg data of the current path.
        /// </summary>
        private string strsvgCurrent;

        /// <summary>
        /// Flag set while waiting for the destination point of the path.
        /// </summary>
        private bool waitdestinationpath;

        /// <summary>
        /// Flag set while a path is being drawn.
        /// </summary>
        private bool drawingpath;

        /// <summary>
        /// Flag to suspend the touch effect.
        /// </summary>
        private bool suspendtoucheffect;

        /// <summary>
        /// Flag to avoid opening the lamp options popup twice.
        /// </summary>
        private bool showpopuptapped;
        #endregion
        
        #region Private Field
        /// <summary>
        /// This variable is when you want to remove the last Poi in the  list to add the new one in the list.
        /// </summary>
        private double[] mylastpoint;
       
        /// <summary>
        /// This variable is used to continue the pan if you zoomed=1.
        /// </summary>
        private bool forcepanstart;

        /// <summary>
        /// The width of the Screen
        /// </summary>
        private double ScreenW = 0;
        
        /// <summary>
        /// The height of the Screen
        /// </summary>
        private double ScreenH = 0;
        
        /// <summary>
        /// Map width in pixels, set by Initgraphics from the screen size and density.
        /// </summary>
        private float maxsize;

        /// <summary>
        /// This variable if it's true, the picture will be in landscape mode.
        /// </summary>
        private bool LandScape;

        /// <summary>
        /// Flag to properly manage the change of floor.
        /// </summary>
        private bool changefloor;

        #endregion
        
        #region Protected Field
        /// <summary>
        /// Queue with the dupla string messages and its associated delay time
        /// </summary>
        private Queue<PopUpMessageOnUI> MessageToUsers;
        #endregion
       
        #region Private field
        /// <summary>
        /// flag to use auto scale feature
        /// </summary>
        private bool autoscale;

        /// <summary>
        /// The floor map. While it is null the paint handler draws nothing.
        /// </summary>
        SKBitmap _pngPicture;

        /// <summary>
        /// The lamp icon. Its size sets both where icons are drawn and their tap area.
        /// </summary>
        SKBitmap _pngbeacon;

        /// <summary>
        /// Snapshot of the canvas transform taken at the last paint.
        /// </summary>
        SKMatrix _canvasTranslateMatrix;

        /// <summary>
        /// Folder name passed to Getmedia when a picture is picked.
        /// </summary>
        private string mediaPath = "EVDARIAMedia";

        /// <summary>
        /// Map scale. Lamp positions are stored in bitmap coordinates, so they do not depend on it.
        /// </summary>
        float _scale = 1;

        /// <summary>
        /// Translation in canvas pixels, applied before the scale.
        /// </summary>
        float _x;

        float _y;

        /// <summary>
        /// Translation at the start of a pan, because pan totals count from that moment.
        /// </summary>
        float _xGestureStart;

        float _yGestureStart;

        #endregion


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="HeatmapConfigurationPage"/> class.
        /// </summary>
        public HeatmapConfigurationPage()
        {
            try
            {
                // Must run first, because NavigationBar, FooterGridRow and canvasView are null
                // until it has run.
                InitializeComponent();

                Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
                Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);

                //set resource of footer grid
                SetFooterGridRowHeight();

                //set user interface
                SetNavBarProperty(AppResources.titleHeatmapConfiguration); 
               
                //instance the list of option menu
                listOfOptions = new List<string>() 
                {
                    AppResources.txtLoadMap,
                };

                lstIdRequest = new Dictionary<string, string>();
                // Replaces the app-wide camera object each time the page is built. Its completion
                // handler is attached later, in OpenGallery.
                App.MyCamera = new Camera();

                ScreenW = 0;
                ScreenH = 0;

                //Load and update the data
                LoadPictures();

                //initialize a set of anchor point
                InitSample();
                isdrawing = false;

                InitializeGestures();
                changefloor = false;

                MessageToUsers = new Queue<PopUpMessageOnUI>();

                //after all set the object who contains the entire manipulation for the transformation
                baseCanvasView = canvasView;
                suspendtoucheffect = false;
            }
            catch (Exception e)
            {
                // A failure while building the page is only logged, so the page can appear with
                // part of its setup missing.
                Debug.WriteLine("HeatmapConfigurationPage - HeatmapConfigurationPage: " + e);
            }
        }
        #endregion

        #region Public Method 
        /// <summary>
        /// Do the followings actions when this page has began.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                //disable the swiping to open menu option button
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Only on iOS is the master menu's swipe gesture turned off. OnDisappearing
                    // turns it back on for every platform.
                    MasterDetailPage masterDetailPage = Application.Current.MainPage as MasterDetailPage;
                    if (masterDetailPage != null)
                        masterDetailPage.IsGestureEnabled = false;
                }

                //handle the event of the popup in app.xaml.cs
                App.EndOperation += App_EndOperation;
                // These subscriptions, App.EndOperation included, are removed in OnDisappearing,
                // so each appearance subscribes exactly once.
                NavigationBar.btnSetting_EventClick += NavigationBar_btnSetting_EventClick;
                NavigationBar.btnCheck_EventClick += NavigationBar_btnCheck_EventClick;

                //here you check if you have any nwk, lamps or if you have a map or not.
                if (App.CurrentConfiguration != null)
                {
                    // The page works only when an MGW or GTW device is in the network.
                    if (CheckGatewayDevice() == true)
                    {
                        //get the IP address of Gateway to connect to.
                        GetGatewayIpAddress();

                        // An MGW gateway also needs a usable DHCP address before the map is shown.
                        if (strMyGatewayModel == "MGW")
                        {
                            if (CheckMGWWifiSettings() == true)
                            {
                                //the message doesn't show and then show the map.
                                lbl_UserMsg.IsVisible = false;

                                //Find out if page is appearing after select option on Camera or Gallery
                                if (!IsOpenGalleryEvent)
                                {
                                    // Not set when the page reappears after the gallery; in that
                                    // case the gallery flag is only cleared.
                                    App.FirstPageAppearing = true;
                                }
                                else
                                {
                                    IsOpenGalleryEvent = false;
                                }


                                if (App.CurrentUser.IsLogged)
                                {
                                    //Initialize touch gesture...
                                    InitializeGestures();

                                    //Get NwkList Information
                                    //The permission to change the position of lamps is attributed only when user is logged.
                                    if (CheckIfUserIsInNetwork() == false)
                                    {
                                        //the page that show there isn't network selected.
                                        if (Alert == null)
                                        {
                                            // Alert is non-null only while its popup is being
                                            // pushed, which keeps a second alert from starting in
                                            // the meantime.
                                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoNetworkSelected, false, false, false);
                                            await this.Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                        }
                                    }
                                    else
                                    {
                                        // The cloud map is fetched only while DownloadLampsCoord
                                        // allows it, not while the user is loading a picture, and
                                        // only on a first appearance.
                                        if (DownloadLampsCoord == true && isUserLoadingMap == false && App.FirstPageAppearing == true)
                                        {
                                            // Fetched when there is no map yet, or when the canvas
                                            // has no size in either direction.
                                            if (App.CurrentConfiguration.ImageAttachment == null || (canvasView.Height <= 0 && canvasView.Width <= 0))
                                            {
                                                //Try to download the map from Cloud
                                                await OpenLoadingPopUp(AppResources.txtPleaseWait, AppResources.txtDownloadingMapFromCloud);
                                                // Not awaited. The result arrives as a WsDownload
                                                // event, and that handler closes the loading popup
                                                // opened just above.
                                                DownloadMapFromCloud();
                                            }
                                        }
                                    }

                                    //Update graphic interface
                                    Initgraphics();

                                    //Set the last point to (0,0)
                                    mylastpoint = new double[2];

                                    //Set now the destination for canvas scrolling and zooming.
                                    baseCanvasView = canvasView;


                                    //refresh canvas
                                    canvasView.InvalidateSurface();
                                }
                            }
                            else
                            {
                                //put invisible the setting button (it can't do nothing)
                                NavigationBar.IsSettingVisible = false;

                                //set label message
                                lbl_UserMsg.IsVisible = true;
                                lbl_UserMsg.Text = AppResources.txtNoMGWWifiSettingsFound;
                            }
                        }
                        else
                        {
                            //the message doesn't show and then show the map.
                            lbl_UserMsg.IsVisible = false;

                            //Find out if page is appearing after select option on Camera or Gallery
                            if (!IsOpenGalleryEvent)
                            {
                                App.FirstPageAppearing = true;
                            }
                            else
                            {
                                IsOpenGalleryEvent = false;
                            }


                            if (App.CurrentUser.IsLogged == true)
                            {
                                //Initialize touch gesture...
                                InitializeGestures();

                                //Get NwkList Information
                                //The permission to change the position of lamps is attributed only when user is logged.
                                if (CheckIfUserIsInNetwork() == false)
                                {
                                    //the page that show there isn't network selected.
                                    if (Alert == null)
                                    {
                                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoNetworkSelected, false, false, false);
                                        await this.Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                    }
                                }
                                else
                                {
                                    if (DownloadLampsCoord == true && isUserLoadingMap == false && App.FirstPageAppearing == true)
                                    {
                                        if (App.CurrentConfiguration.ImageAttachment == null || (canvasView.Height <= 0 && canvasView.Width <= 0))
                                        {
                                            //Try to download the map from Cloud
                                            await OpenLoadingPopUp(AppResources.txtPleaseWait, AppResources.txtDownloadingMapFromCloud);
                                            DownloadMapFromCloud();
                                        }
                                    }
                                }

                                //Update graphic interface
                                Initgraphics();

                                //Set the last point to (0,0)
                                mylastpoint = new double[2];

                                //Set now the destination for canvas scrolling and zooming.
                                baseCanvasView = canvasView;


                                //refresh canvas
                                canvasView.InvalidateSurface();
                            }
                        }
                    }
                    else
                    {
                        //put invisible the setting button (it can't do nothing)
                        NavigationBar.IsSettingVisible = false;

                        //set label message
                        lbl_UserMsg.IsVisible = true;
                        lbl_UserMsg.Text = AppResources.txtNoGatewayDeviceInNetwork;
                    }
                }
                else
                {
                    //put invisible the setting button (it can't do nothing)
                    NavigationBar.IsSettingVisible = false;

                    //set label message
                    lbl_UserMsg.IsVisible = true;
                    lbl_UserMsg.Text = AppResources.txtNoNetworkSelected;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("HeatmapConfigurationPage - OnAppearing: " + e);
            }
        }


        /// <summary>
        /// Do the followings actions when this page.
        /// Must disable all the events.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                //enable the swiping to open menu option button
                MasterDetailPage masterDetailPage = Application.Current.MainPage as MasterDetailPage;
                if (masterDetailPage != null)
                    masterDetailPage.IsGestureEnabled = true;

                App.StopTimerForSubscriber(this.ClassId);

                App.EndOperation -= App_EndOperation;
                NavigationBar.btnSetting_EventClick -= NavigationBar_btnSetting_EventClick;
                NavigationBar.btnCheck_EventClick -= NavigationBar_btnCheck_EventClick;

                if (App.Timersubscribers.Contains(this.ClassId))
                {
                    App.StopTimerForSubscriber(this.ClassId);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("HeatmapConfigurationPage - OnDisappearing: " + e);
            }

            // The base call runs after the handlers are removed, even when removing them threw.
            base.OnDisappearing();
        }

        /// <summary>
        /// This is the CallBack of the eventHandler.
        /// This section is taking care about the end operation of the application.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event handler.</param>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            // Every event raised through App.RaiseEvent arrives here, including the ones this page
            // raises itself. Web-service results are matched to this page through lstIdRequest,
            // and popup events by the localized text they carry.
            bool removekey = true;

            switch (e.Type)
            {
                #region EventMenuPopup

                case App.EnumEventType.EventMenuPopup:
                    try
                    {
                        // Menu choices are told apart by their displayed text, so no two items may
                        // share the same resource string.
                        if (
                            e.Data.ToString() == AppResources.txtPlaceOnMap)
                        {
                            if (LampTapped != null)
                            {
                                TemporaryLamp = LampTapped;

                                // Placement starts by sending the lamp a Bluetooth command chosen
                                // by its firmware version. BllFwVersion must parse as an integer,
                                // or the whole placement is skipped.
                                if (int.Parse(TemporaryLamp.ListLampDrivers[0].BllFwVersion) > 100)
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + TemporaryLamp.ListLampDrivers[0].BllAddress + "FON", true);
                                }
                                else
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + TemporaryLamp.ListLampDrivers[0].BllAddress + "WF1000", true);
                                }

                                //open the map of the nwk lamp
                                OpenFloor(TemporaryLamp.IdLamp);

                                //Place the beacon.
                                PlaceBeacon = true;

                                // PlaceBeacon was just set, so the bar always switches to the
                                // check button here.
                                if (PlaceBeacon)
                                {
                                    NavigationBar.IsCheckVisible = true;
                                    NavigationBar.IsSettingVisible = false;
                                }
                                else
                                {
                                    NavigationBar.IsCheckVisible = false;
                                    NavigationBar.IsSettingVisible = true;
                                }

                                // Cleared so that a later menu event with no new tap does not act
                                // on the same lamp again.
                                LampTapped = null;
                            }
                        }
                        else if (
                            e.Data.ToString() == AppResources.txtRemoveLampFromMap)
                        {
                            if (LampTapped != null)
                            {
                                // (0,0) is the "not placed" position, the same rule
                                // IsLampAlreadyPlaced applies when positions are loaded.
                                LampTapped.IsPlaced = false;
                                LampTapped.Position = new SKPoint(0, 0);

                                canvasView.InvalidateSurface();
                            }
                        }
                        else if (
                            e.Data.ToString() == AppResources.txtLoadMap)
                        {
                            await OpenGallery();
                        }
                        else if (
                            e.Data.ToString() == AppResources.txtAddDeviceInMap)
                        {
                            await ShowPopupListOfLampsInNetwork();
                        }
                        else if (
                            e.Data.ToString() == AppResources.txtSaveAndSendConfiguration)
                        {
                            await SaveLampsCoordinates();
                        }
                        else if (
                            e.Data.ToString() == AppResources.txtViewHeatmap)
                        {
                            await Navigation.PushAsync(new HeatMap(GatewayIpAddress, true));
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("HeatmapConfigurationPage - App_EndOperation (EventMenuPopup):" + ex);
                    }
                    break;

                #endregion

                #region EventSelectedItem

                case App.EnumEventType.EventSelectedItem: //EventSelectedItem:
                    try
                    {
                        if (e.Data is LampDetails)
                        {
                            TemporaryLamp = (LampDetails)e.Data;

                            if (int.Parse(TemporaryLamp.ListLampDrivers[0].BllFwVersion) > 100)
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + TemporaryLamp.ListLampDrivers[0].BllAddress + "FON", true);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + TemporaryLamp.ListLampDrivers[0].BllAddress + "WF1000", true);
                            }

                            //open the map of the nwk lamp
                            OpenFloor(TemporaryLamp.IdLamp);

                            //Place the beacon.
                            PlaceBeacon = true;

                            if (PlaceBeacon)
                            {
                                NavigationBar.IsCheckVisible = true;
                                NavigationBar.IsSettingVisible = false;
                            }
                            else
                            {
                                NavigationBar.IsCheckVisible = false;
                                NavigationBar.IsSettingVisible = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("HeatmapConfigurationPage - App_EndOperation (EventSelectedItem):" + ex);
                    }
                    break;

                #endregion

                #region EventWsUploadEnd

                case App.EnumEventType.WsUpload:
                    int iresult = 0;

                    try
                    {
                        // Results for ids this page did not register are ignored.
                        if (lstIdRequest.Keys.Contains(e.IDRequest.ToString()))
                        {
                            if (lstIdRequest[e.IDRequest.ToString()] == "UploadMapOnCloud")
                            {
                                // A txtError_007 message marks a failed cloud call. The user is
                                // then told the map was saved only on the device.
                                if (e.Message != AppResources.txtError_007)
                                {
                                    if (e.Data != null)
                                    {
                                        // e.Data must convert to bool. Any other value throws, and
                                        // the exception path below handles it.
                                        if (Convert.ToBoolean(e.Data))
                                        {
                                            if (Alert == null)
                                            {
                                                await CloseLoadingPopUp();

                                                Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtMapLoaded, false, false, false);
                                                await this.Navigation.PushPopupAsync(Alert);
                                                Alert = null;
                                            }
                                        }
                                        else
                                        {
                                            if (Alert == null)
                                            {
                                                await CloseLoadingPopUp();

                                                Alert = new AlertPopup(AppResources.txtOperationFailed, AppResources.txtFailMapLoading, false, false, false);
                                                await this.Navigation.PushPopupAsync(Alert);
                                                Alert = null;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (Alert == null)
                                        {
                                            await CloseLoadingPopUp();

                                            Alert = new AlertPopup(AppResources.txtOperationFailed, AppResources.txtFailMapLoading, false, false, false);
                                            await this.Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                        }
                                    }
                                }
                                else
                                {
                                    if (Alert == null)
                                    {
                                        await CloseLoadingPopUp();

                                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoCloudOnlyLocalSavingMap, false, false, false);
                                        await this.Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("HeatmapConfigurationPage - App_EndOperation (WsUpload):" + ex);
                        iresult = 1;
                    }

                    // If handling the upload result throws, the loading popup is closed and both
                    // gateway sessions are dropped.
                    if (iresult == 1)
                    {
                        Debug.WriteLine("HeatmapConfigurationPage - App_EndOperation - Exception on WsUpload");

                        await CloseLoadingPopUp();

                        //Disconnect SCP Client
                        await DisconnectFromGatewaySCP();

                        //Disconnect SSH Client
                        await DisconnectFromGatewaySSH();
                    }
                    break;

                #endregion

                #region EventWsDownload

                case App.EnumEventType.WsDownload:
                    try
                    {
                        if (lstIdRequest.Keys.Contains(e.IDRequest.ToString()))
                        {
                            // ParseResultInsertInAttachment returns 0 for success.
                            if (lstIdRequest[e.IDRequest.ToString()] == "InsertInAttachment" && e.Data != null)
                            {
                                string NewIdNetworkAttachment = "";

                                if (App.Settings.ParseResultInsertInAttachment(e.Data.ToString(), e.IDRequest.ToString(), out NewIdNetworkAttachment) == 0)
                                {
                                    if (Alert == null)
                                    {
                                        Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtMapLoaded, false, false, false);
                                        await this.Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                    }
                                }
                                else
                                {
                                    if (Alert == null)
                                    {
                                        Alert = new AlertPopup(AppResources.txtOperationFailed, AppResources.txtFailMapLoading, false, false, false);
                                        await this.Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                    }
                                }
                            }
                            // These are separate ifs on the same dictionary value, so at most one
                            // of them matches per event.
                            if (lstIdRequest[e.IDRequest.ToString()] == "DownloadLampPosFromCloud")
                            {
                                if (e.Message != AppResources.txtError_007)
                                {
                                    if (e.Data != null)
                                    {
                                        string NewIdNetworkAttachment = "";
                                        string str_Res = App.Settings.ParseResultLampsPosFromCloud(e.Data.ToString(), e.IDRequest.ToString(), out NewIdNetworkAttachment);

                                        //Check if I have to load the coordinates set locally or the ones set on cloud.
                                        if (await IsCloudLampConfLastModified(str_Res) == true)
                                        {
                                            if (str_Res != "")
                                            {
                                                //Set the lamps on map.
                                                SetLampsOnMapFromCloud(str_Res);

                                                await CloseLoadingPopUp();

                                                if (Alert == null)
                                                {
                                                    Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtLampsConfigDownloadedCorrectly, false, false, false);
                                                    await this.Navigation.PushPopupAsync(Alert);
                                                    Alert = null;
                                                }
                                            }
                                            else
                                            {
                                                //Set the lamps on map.
                                                if (await SetLampsOnMapFromLocal() == true)
                                                {
                                                    await CloseLoadingPopUp();

                                                    if (Alert == null)
                                                    {
                                                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoLampsConfigOnCloud, false, false, false);
                                                        await this.Navigation.PushPopupAsync(Alert);
                                                        Alert = null;
                                                    }
                                                }
                                                else
                                                {
                                                    await CloseLoadingPopUp();

                                                    if (Alert == null)
                                                    {
                                                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoLampsConfig, false, false, false);
                                                        await this.Navigation.PushPopupAsync(Alert);
                                                        Alert = null;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //Set the lamps on map.
                                            if (await SetLampsOnMapFromLocal() == true)
                                            {
                                                await CloseLoadingPopUp();

                                                if (Alert == null)
                                                {
                                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtLocalLampsConfMoreUpdated, false, false, false);
                                                    await this.Navigation.PushPopupAsync(Alert);
                                                    Alert = null;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //Set the lamps on map.
                                    if (await SetLampsOnMapFromLocal() == true)
                                    {
                                        await CloseLoadingPopUp();

                                        if (Alert == null)
                                        {
                                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoCloudDownloadLocalLampsConfig, false, false, false);
                                            await this.Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                        }
                                    }
                                    else
                                    {
                                        await CloseLoadingPopUp();

                                        if (Alert == null)
                                        {
                                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoCloudNoLocalConfig, false, false, false);
                                            await this.Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                        }
                                    }
                                }
                            }
                            if (lstIdRequest[e.IDRequest.ToString()] == "DownloadLampPosToGenerateFile")
                            {
                                string NewIdNetworkAttachment = "";

                                //Check the result.
                                if (e.Message != AppResources.txtError_007 && e.Data != null)
                                {
                                    //Parse the lamps positions.
                                    this.str_Res = App.Settings.ParseResultLampsPosFromCloud(e.Data.ToString(), e.IDRequest.ToString(), out NewIdNetworkAttachment);

                                    //Generate Geomap & AddressPir files
                                    await CreateAndSaveFiles(this.str_Res);

                                    // This flag comes from the SaveLampsPositionsOnCloudForGw
                                    // result. The five-second pause before this download was
                                    // requested is what gives that result time to arrive first.
                                    if (isLampsCoordinatesSavedForGw == true)
                                    {
                                        await CloseLoadingPopUp();

                                        if (strMyGatewayModel == "MGW")
                                        {
                                            if (Alert == null)
                                            {
                                                // For the MGW model, this alert's text
                                                // txtBeforeConnectingToGwNewGw is also the value the
                                                // EventChoosePopup branch matches to start the
                                                // upload to the gateway.
                                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtBeforeConnectingToGwNewGw, false, false, true);
                                                await this.Navigation.PushPopupAsync(Alert);
                                                Alert = null;
                                            }
                                        }
                                        else
                                        {
                                            if (Alert == null)
                                            {
                                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtBeforeConnectingToGwOldGw, false, false, true);
                                                await this.Navigation.PushPopupAsync(Alert);
                                                Alert = null;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        await CloseLoadingPopUp();

                                        if (Alert == null)
                                        {
                                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtFileCreationAndLampsSavingFailed, false, false, false);
                                            await this.Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                        }
                                    }
                                }
                            }
                            if (lstIdRequest[e.IDRequest.ToString()] == "SaveLampsPositionsOnCloud")
                            {
                                if (e.Message != AppResources.txtError_007)
                                {
                                    await CloseLoadingPopUp();

                                    if (e.Data != null)
                                    {
                                        // The cloud replies with the count of lamps it saved, and
                                        // e.Data must be a boxed int. Only a count equal to the
                                        // network's placed lamps (the records sent) goes on to the
                                        // question about the gateway files.
                                        if ((int)e.Data == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count(l => l.IsPlaced))
                                        {
                                            if (Alert == null)
                                            {
                                                await CloseLoadingPopUp();

                                                //Show message to the user for creation of Geomap & AddressPir files.
                                                if (strMyGatewayModel == "MGW")
                                                {
                                                    if (AlertChoose == null)
                                                    {
                                                        // The answers come back as EventChoosePopup events
                                                        // carrying txtYes or txtNo.
                                                        AlertChoose = new AlertChoosePopup(AppResources.txtAttention,
                                                                                           AppResources.txtCreationFileNewGw,
                                                                                           AppResources.txtYes,
                                                                                           AppResources.txtNo);
                                                        await this.Navigation.PushPopupAsync(AlertChoose);
                                                        AlertChoose = null;
                                                    }

                                                }
                                                else
                                                {
                                                    if (AlertChoose == null)
                                                    {
                                                        AlertChoose = new AlertChoosePopup(AppResources.txtAttention,
                                                                                           AppResources.txtCreationFileOldGw,
                                                                                           AppResources.txtYes,
                                                                                           AppResources.txtNo);
                                                        await this.Navigation.PushPopupAsync(AlertChoose);
                                                        AlertChoose = null;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (Alert == null)
                                    {
                                        await CloseLoadingPopUp();

                                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoCloudOnlyLocalSavingConfig, false, false, false);
                                        await this.Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                    }
                                }
                            }
                            if (lstIdRequest[e.IDRequest.ToString()] == "DownloadMapFromCloud")
                            {
                                if (e.Message != AppResources.txtError_007)
                                {
                                    // An empty string counts the same as no map on the cloud.
                                    if (e.Data != null && e.Data.ToString() != "")
                                    {
                                        //Receive the image from the cloud
                                        byteArr = App.Compression.Unzip2(e.Data.ToString());

                                        Attachment MapImageFile = new Attachment();
                                        MapImageFile.Attachemnt = byteArr;
                                        App.CurrentConfiguration.ImageAttachment = MapImageFile;
                                        // FileType is set to "png" whatever the bytes hold,
                                        // because LoadPictures decodes only that type.
                                        App.CurrentConfiguration.ImageAttachment.FileType = "png";

                                        isCloudMap = true;
                                    }
                                    else
                                    {
                                        // An empty cloud answer falls back to the map saved on the
                                        // device.
                                        isLocalMap = await DownloadMapFromLocalFile();
                                    }

                                    //Redraw Image
                                    LoadPictures();

                                    if (Alert == null)
                                    {
                                        //Close Loading Popup Page
                                        if (isCloudMap == true)
                                        {
                                            //Close Loading Popup Page
                                            await CloseLoadingPopUp();

                                            fManager = new FileManager();
                                            // When Net_Image_<IDNetwork>.txt already exists on the
                                            // device, the question about saving on the cloud is
                                            // skipped. Instead a txtOK EventChoosePopup is raised,
                                            // which re-enters this handler and asks the cloud for
                                            // lamp positions.
                                            if (fManager.FileExist("Net_Image_" + App.CurrentConfiguration.IDNetwork + ".txt", FolderType.ApplicationData) == true)
                                            {
                                                Event = new App.EndOperationEventArgs(App.EnumEventType.EventChoosePopup);
                                                Event.Data = AppResources.txtOK;
                                                App.RaiseEvent(this, Event);
                                            }
                                            else
                                            {
                                                await ShowAlertChoosePopup();
                                            }
                                        }
                                        else if (isLocalMap == true)
                                        {
                                            //Close Loading Popup Page
                                            await CloseLoadingPopUp();

                                            Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtLocalMapDownloadCompleted, false, true, false);
                                            await this.Navigation.PushPopupAsync(Alert);
                                            Alert = null;

                                        }
                                        else if (isCloudMap == false && isLocalMap == false)
                                        {
                                            //Close Loading Popup Page
                                            await CloseLoadingPopUp();

                                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoMapAvailable, false, false, false);
                                            await this.Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                        }
                                    }
                                }
                                else
                                {
                                    //Close Loading Popup Page
                                    await CloseLoadingPopUp();

                                    // A failed cloud call also falls back to the local map.
                                    isLocalMap = await DownloadMapFromLocalFile();

                                    //Redraw Image
                                    LoadPictures();

                                    //Close Loading Popup Page
                                    if (isLocalMap)
                                    {
                                        if (Alert == null)
                                        {
                                            //Close Loading Popup Page
                                            await CloseLoadingPopUp();

                                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoCloudDownloadLocalMap, false, true, false);
                                            await this.Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                        }
                                    }
                                    else
                                    {
                                        if (Alert == null)
                                        {
                                            //Close Loading Popup Page
                                            await CloseLoadingPopUp();

                                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoCloudNoLocalMap, false, false, false);
                                            await this.Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                        }
                                    }
                                }
                            }
                            if (lstIdRequest[e.IDRequest.ToString()] == "SaveLampsPositionsOnCloudForGw")
                            {
                                if (e.Message != AppResources.txtError_007)
                                {
                                    if (e.Data != null)
                                    {
                                        if ((int)e.Data == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count(l => l.IsPlaced))
                                        {
                                            // Set only when the cloud saved every placed lamp.
                                            // The DownloadLampPosToGenerateFile result reads it.
                                            isLampsCoordinatesSavedForGw = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("HeatmapConfigurationPage - App_EndOperation (WsDownload):" + ex);
                    }
                    break;

                #endregion

                #region EventChoosePopup

                case App.EnumEventType.EventChoosePopup: //EventChoosePopup:
                    int result = 0;

                    try
                    {
                        // txtConfirm has two meanings. With IsLampsConfigurationLoaded set it
                        // sends the map image to the gateway; otherwise it uploads the map to the
                        // cloud.
                        if (e.Data.ToString() == AppResources.txtConfirm)
                        {
                            if (IsLampsConfigurationLoaded == true)
                            {
                                // Cleared first, so a later txtConfirm goes to the cloud branch.
                                IsLampsConfigurationLoaded = false;

                                //Open popup for upload map on GW
                                await OpenLoadingPopUp(AppResources.txtPleaseWait, AppResources.txtConnectingAndSendingMapToGw);

                                //Save and Create temporary image.png.
                                CreateAndSaveMap();

                                // The upload below reads the file CreateAndSaveMap has just
                                // written, and the two-second pause sits between the two.
                                await Task.Delay(2000);

                                //Next Phase. Upload image.png on gw
                                bool bResult = false;

                                //Initialize the manager
                                App.SshManager = new sshManager();

                                //Remove old files on gw
                                await RemoveFileOnGw("rm /www/Heatmap/images/map.png");

                                //Upload file on gw
                                if (await UploadFileOnGateway(FolderType.UserDocument, App.Settings.Map_Path + "/map.png", App.Settings.Map_Path, App.Settings.Map_FileName) == true)
                                {
                                    bResult = true;
                                }
                                else
                                {
                                    bResult = false;
                                }

                                if (bResult == true)
                                {
                                    await CloseLoadingPopUp();

                                    Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtFileCorrectlyLoadedOnGw, false, false, false);
                                    await this.Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                }
                                else
                                {
                                    await CloseLoadingPopUp();

                                    Alert = new AlertPopup(AppResources.txtOperationFailed, AppResources.txtFileIncorrectlyLoadedOnGw, false, false, false);
                                    await this.Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                }

                                //Disconnect SCP Client
                                await DisconnectFromGatewaySCP();

                                //Disconnect SSH Client
                                await DisconnectFromGatewaySSH();

                            }
                            else
                            {
                                //Create request ID
                                Guid idRequest = Guid.NewGuid();

                                //Save request on list
                                lstIdRequest.Add(idRequest.ToString(), "UploadMapOnCloud");

                                //Zip Map Image.
                                CompressedString = App.Compression.Zip2(byteArr);

                                //Open popup for upload map on cloud
                                await OpenLoadingPopUp(AppResources.txtPleaseWait, AppResources.txtUploadMapOnCloud);

                                //UploadMapOnCloud bynary file (image).
                                App.Settings.UploadMapOnCloud(idRequest, CompressedString);

                                // The loading popup closes as soon as the request is sent. The
                                // CloseLoadingPopUp calls in the WsUpload branch then do nothing,
                                // because the flag is already clear.
                                await CloseLoadingPopUp();
                            }
                        }
                        else if (e.Data.ToString() == AppResources.txtCancel)
                        {
                            // After the gateway question, Cancel only clears the flag; in every
                            // other case it leaves the page.
                            if (IsLampsConfigurationLoaded == true)
                            {
                                IsLampsConfigurationLoaded = false;
                            }
                            else
                            {
                                await Navigation.PopAsync();
                            }
                        }
                        else if (
                            e.Data.ToString() == AppResources.txtOK)
                        {
                            // txtOK is raised by the camera callback and by the cloud map branch.
                            // With the gateway files loaded it asks about sending the map.
                            // Otherwise it asks the cloud for lamp positions, and only when a map
                            // is loaded.
                            if (IsLampsConfigurationLoaded == true)
                            {
                                if (AlertChoose == null)
                                {
                                    AlertChoose = new AlertChoosePopup(AppResources.txtAttention,
                                                                       AppResources.txtSendingMapToGw,
                                                                       AppResources.txtConfirm,
                                                                       AppResources.txtCancel.ToUpper());
                                    await this.Navigation.PushPopupAsync(AlertChoose);
                                    AlertChoose = null;
                                }
                            }
                            else
                            {
                                //Download the lamps configuration from cloud
                                if (IsThereAttachment == true)
                                {
                                    DownloadLampPosFromCloud();
                                }
                            }
                        }
                        else if (
                            e.Data.ToString() == AppResources.txtYes)
                        {
                            // Positions are saved for the gateway first. The result of that save
                            // sets isLampsCoordinatesSavedForGw, which the file-generation result
                            // later reads.
                            await SaveLampsCoordinatesForGw();

                            // The download that follows reads what was just saved, and the
                            // five-second pause sits between the two.
                            await Task.Delay(5000);

                            DownloadLampPosToGenerateFile();
                        }
                        else if (
                            e.Data.ToString() == AppResources.txtNo)
                        {
                            // No leaves the page without generating the gateway files.
                            await Navigation.PopAsync();
                        }
                        else if (e.Data.ToString() == AppResources.txtBeforeConnectingToGwNewGw)
                        {
                            // Uploads the gateway files. Both channels are opened and then logged
                            // in, SCP before SSH each time, and each step runs only if the one
                            // before it succeeded.
                            bool IsGeomapLoaded = false;
                            bool IsAddressPirLoaded = false;
                            bool IsGeneralSummaryLoaded = false;

                            await OpenLoadingPopUp(AppResources.txtPleaseWait,
                                                   AppResources.txtConnectingAndSendingFileToGw);

                            if (IsThereAttachment)
                            {
                                //Initialize the manager
                                App.SshManager = new sshManager();

                                //Connect to Gw via SCP
                                bool bResult = await TryToConnectToGatewaySCP();
                                if (bResult)
                                {
                                    //Connect to Gw via SSH
                                    bResult = await TryToConnectToGatewaySSH();
                                }

                                if (bResult)
                                {
                                    //Login to Gw in SCP
                                    bResult = await TryToLoginToGatewaySCP();
                                    if (bResult)
                                    {
                                        //Login to Gw in SSH
                                        bResult = await TryToLoginToGatewaySSH();
                                    }

                                    if (bResult == true)
                                    {
                                        //Remove old Geomap.txt on gw
                                        await RemoveFileOnGw("rm /www/Geomap.txt");

                                        //Upload new Geomap.txt on gw
                                        if (await UploadFileOnGateway(FolderType.UserDocument, App.Settings.Geomap_Path + "/Geomap.txt", App.Settings.Geomap_Path, App.Settings.Geomap_FileName) == true)
                                        {
                                            IsGeomapLoaded = true;
                                        }
                                        else
                                        {
                                            IsGeomapLoaded = false;
                                        }

                                        //Remove old AddressPir.txt on gw
                                        await RemoveFileOnGw("rm /root/AddressPir.txt");

                                        //Upload new AddressPir.txt on gw
                                        if (await UploadFileOnGateway(FolderType.UserDocument, App.Settings.AddressPir_Path + "/AddressPir.txt", App.Settings.AddressPir_Path, App.Settings.AddressPir_FileName) == true)
                                        {
                                            IsAddressPirLoaded = true;
                                        }
                                        else
                                        {
                                            IsAddressPirLoaded = false;
                                        }

                                        //Kill all service
                                        await KillAllService();

                                        //Generate GeneralSummary.txt file
                                        await CreateAndSaveGeneralSummary();

                                        //Remove old GeneralSummary.txt on gw
                                        await RemoveFileOnGw("rm /tmp/GeneralSummary.txt");

                                        //Upload new GeneralSummary.txt on gw
                                        if (await UploadFileOnGateway(FolderType.UserDocument, App.Settings.GeneralSummary_Path + "GeneralSummary.txt", App.Settings.GeneralSummary_Path, App.Settings.GeneralSummary_FileName) == true)
                                        {
                                            IsGeneralSummaryLoaded = true;
                                        }
                                        else
                                        {
                                            IsGeneralSummaryLoaded = false;
                                        }

                                        //Check if loading was ok on gw
                                        if (IsGeomapLoaded && IsAddressPirLoaded && IsGeneralSummaryLoaded)
                                        {
                                            await ReactivedService();

                                            await CloseLoadingPopUp();

                                            // From now on txtOK leads to the question about
                                            // sending the map image.
                                            IsLampsConfigurationLoaded = true;

                                            Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtFileCorrectlyLoadedOnGw, false, true, false);
                                            await this.Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                        }
                                        else
                                        {
                                            //Disconnect SCP Client
                                            await DisconnectFromGatewaySCP();

                                            //Disconnect SSH Client
                                            await DisconnectFromGatewaySSH();

                                            await CloseLoadingPopUp();

                                            //upload fail
                                            Alert = new AlertPopup(AppResources.txtOperationFailed,
                                                                   AppResources.txtFileIncorrectlyLoadedOnGw,
                                                                   false,
                                                                   false,
                                                                   false);
                                            await this.Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                        }
                                    }
                                    else
                                    {
                                        //Disconnect SCP Client
                                        await DisconnectFromGatewaySCP();

                                        //Disconnect SSH Client
                                        await DisconnectFromGatewaySSH();

                                        await CloseLoadingPopUp();

                                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtLoginFailed, false, false, false);
                                        await this.Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                    }
                                }
                                else
                                {
                                    //Disconnect SCP Client
                                    await DisconnectFromGatewaySCP();

                                    //Disconnect SSH Client
                                    await DisconnectFromGatewaySSH();

                                    await CloseLoadingPopUp();

                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionTimeout, false, false, false);
                                    await this.Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                }
                            }
                            else
                            {
                                //Disconnect SCP Client
                                await DisconnectFromGatewaySCP();

                                //Disconnect SSH Client
                                await DisconnectFromGatewaySSH();

                                await CloseLoadingPopUp();

                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoAttachments, false, false, false);
                                await this.Navigation.PushPopupAsync(Alert);
                                Alert = null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("HeatmapConfigurationPage - App_EndOperation (EventChoosePopup): " + ex);
                        result = 1;
                    }

                    // If the choice handling throws, the loading popup is closed and both gateway
                    // sessions are dropped.
                    if (result == 1)
                    {
                        Debug.WriteLine("HeatmapConfigurationPage - App_EndOperation (EventChoosePopup) - Exception on EventChoosePopup");

                        await CloseLoadingPopUp();

                        //Disconnect SCP Client
                        await DisconnectFromGatewaySCP();

                        //Disconnect SSH Client
                        await DisconnectFromGatewaySSH();
                    }
                    break;

                #endregion

                #region EventCameraWorkCompleted

                case App.EnumEventType.EventCameraWorkCompleted:
                    try
                    {
                        // The popup is closed before Data is read, so it goes away even for the
                        // failure event, which is raised without setting Data.
                        await CloseLoadingPopUp();

                        if (e.Data.ToString() == AppResources.txtOK)
                        {
                            await ShowAlertChoosePopup();
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("HeatmapConfigurationPage - App_EndOperation (EventCameraWorkCompleted): " + ex);
                    }
                    break;

                    #endregion
            }

            //Remove IdRequest from global list after use
            if (removekey == true)
            {
                if (lstIdRequest.ContainsKey(e.IDRequest.ToString()))
                {
                    lstIdRequest.Remove(e.IDRequest.ToString());
                }
            }
        }

        /// <summary>
        /// Methods that confirm the placement of beacon.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event handler.</param>
        private async void NavigationBar_btnCheck_EventClick(object sender, EventArgs e)
        {
            try
            {
                // BllFwVersion must parse as an integer. Otherwise int.Parse throws, and the lamp
                // is neither marked placed nor the bar restored. The command sent is the
                // counterpart of the one sent when placement started, chosen by the same firmware
                // threshold of 100.
                if (int.Parse(TemporaryLamp.ListLampDrivers[0].BllFwVersion) > 100)
                {
                    await App.Bluetooth.SendCommand("SMS LN" + TemporaryLamp.ListLampDrivers[0].BllAddress + "FOF", true);
                }
                else
                {
                    await App.Bluetooth.SendCommand("SMS LN" + TemporaryLamp.ListLampDrivers[0].BllAddress + "WF1001", true);
                }

                //Indicate that now you can save.
                needtosave = true;

                // needtosave was just set, so this block always runs and needtosave always ends
                // false.
                if (PlaceBeacon || needtosave)
                {
                    if (needtosave)
                    {
                        needtosave = false;
                    }
                    // Gestures are re-added only when path handling had cleared them. With false,
                    // InitializeGestures leaves EnableTouchEvents as it is.
                    if (canvasView.GestureRecognizers.Count == 0)
                    {
                        InitializeGestures(false); //add requested only gestures
                    }
                }
                PlaceBeacon = false;

                if (!PlaceBeacon)
                {
                    NavigationBar.IsSettingVisible = true;
                    NavigationBar.IsCheckVisible = false;
                }
                else
                {
                    NavigationBar.IsSettingVisible = false;
                    NavigationBar.IsCheckVisible = true;
                }

                // From here the lamp can be hit by CheckIfUserTappedOnBeacons. Its position is the
                // one DrawLampsPositions last wrote from a touch.
                TemporaryLamp.IsPlaced = true;

                canvasView.InvalidateSurface();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - CancelPlaceBeacon_EventClick: " + ex);
            }
        }

        /// <summary>
        /// This method is when anyone user tapped on a scrolled text this will happen.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event handler.</param>
        private async void NavigationBar_btnSetting_EventClick(object sender, EventArgs e)
        {
            try
            {
                if (IsThereAttachment == false)
                {
                    NavigationBar.IsSettingVisible = true;
                    // The list holds either the load entry alone or all four entries, so a count
                    // of 4 tells which. Adding only below 4 keeps entries from being doubled.
                    if (listOfOptions.Count == 4)
                    {
                        listOfOptions.Remove(AppResources.txtAddDeviceInMap);
                        listOfOptions.Remove(AppResources.txtSaveAndSendConfiguration);
                        listOfOptions.Remove(AppResources.txtViewHeatmap);
                    }
                }
                else
                {
                    if (listOfOptions.Count < 4)
                    {
                        listOfOptions.Add(AppResources.txtAddDeviceInMap);
                        listOfOptions.Add(AppResources.txtSaveAndSendConfiguration);
                        listOfOptions.Add(AppResources.txtViewHeatmap);
                    }
                }
                OptionsPopup = new OptionsMenuPopup(listOfOptions, AppResources.txtOptions, AppResources.txtClose);
                await this.Navigation.PushPopupAsync(OptionsPopup);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - settingTagButton_EventClick: " + ex);
            }
        }

        /// <summary>
        /// this method add to the homepage the object camera.
        /// </summary>
        private void AddCameraHandler()
        {
            if (App.MyCamera != null)
            {
                App.MyCamera.CameraWorkCompleted += MyCamera_CameraWorkCompleted;
            }
        }

        /// <summary>
        /// This method after request to camera with the specific url, this occurred and this is when MediaFile form Plugin is available when user has done its request and decides to close the Camera.
        /// When the callback is triggered you can access MediaFIle and the tag you previously specified.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event handler.</param>
        private async void MyCamera_CameraWorkCompleted(object sender, EventArgs e)
        {
            try
            {
                // The handler is removed at once so it runs only once per gallery opening.
                // OpenGallery adds it again each time.
                App.MyCamera.CameraWorkCompleted -= MyCamera_CameraWorkCompleted;

                // An error flag or an empty LastFileLoaded counts as a cancelled or failed pick.
                if (!App.MyCamera.iserror && App.MyCamera.LastFileLoaded != "")
                {
                    //after the setting of map, packaging data and update the event handler.
                    isUserLoadingMap = false;

                    Media ml = new Draderex.Media(App.MyCamera.tag);

                    // Check Media Type
                    ml.MediaType = Draderex.Media.mediaTypes.foto;


                    ml.path = App.MyCamera.LastFileLoaded;
                    // The thumbnail path is derived by name, so "photo.jpg" becomes "photo_T.jpg".
                    ml.pathThumb = App.MyCamera.LastFileLoaded.Replace(".jpg", "_T.jpg");

                    //account storage
                    FileManager fileMgr = new FileManager();
                    // The file is read back as IDfoto + ".jpg", the name given to Getmedia in
                    // OpenGallery.
                    byteArr = fileMgr.LoadImage2(IDfoto.ToString() + ".jpg",App.destinationPath);

                    // SKBitmap.Decode returns null for data it cannot decode. In that case nothing
                    // is saved and no event is raised.
                    _pngPicture = SKBitmap.Decode(byteArr);
                    if (_pngPicture != null)
                    {
                        IsThereAttachment = true;
                        canvasView.InvalidateSurface();

                        //save the image in local
                        att = new Attachment();
                        Guid idNetworkAttachment = Guid.NewGuid();
                        att.IDAttachment = idNetworkAttachment.ToString();
                        att.IDRelatedTo = App.CurrentConfiguration.IDNetwork;
                        att.FileType = "png";
                        att.FileName = "map.png";
                        // Attachemnt holds the image bytes, which are also saved separately
                        // under att.IDAttachment.
                        att.Attachemnt = byteArr;

                        //Update the property of the attachment, it will save on local.
                        App.CurrentConfiguration.ImageAttachment = att;
                        App.Settings.SaveImage(att.IDAttachment, byteArr);

                        await App.Settings.SaveNetworkAttachment(att);

                        isMapLoadedFromGallery = true;

                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventCameraWorkCompleted);
                        Event.Data = AppResources.txtOK;
                        // An EventCameraWorkCompleted carrying txtOK leads to the question about
                        // saving the map on the cloud.
                        App.RaiseEvent(this, Event);
                    }
                }
                else
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventCameraWorkCompleted);
                    App.RaiseEvent(this, Event);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - MyCamera_CameraWorkCompleted: " + ex);

                await CloseLoadingPopUp();
            }
        }

        /// <summary>
        /// This method is useful to know if the user has tapped.
        /// Work both on mobile and inside simulator.
        /// Do what he requested.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event handler.</param>
        private async void OnCanvasView_Touch(object sender, SKTouchEventArgs e)
        {
            try
            {
                //when a tap has happened I have to find out if it is over an active beacon.
                pointorigin = getAbsolutePoint(e.Location);

                // During a pinch a touch only updates pointorigin, and the lamp hit test is
                // skipped.
                if (!iszooming)
                {
                    if (!PlaceBeacon) //add requested with place beacon
                    {
                        LampDetails ld = CheckIfUserTappedOnBeacons();

                        //identify if the user has an active beacon icon
                        if (ld != null)
                        {
                            ismodifyingpath = false;

                            // On the second tap of a path, a tap on the start lamp cancels the
                            // path and any other lamp becomes its end point.
                            if (waitdestinationpath)
                            {
                                waitdestinationpath = false;

                                //in this case we have to get the path between pntpathstart adn the current point
                                if (isSamePoint(ld.Position, pntpathstart) == true)
                                {
                                    needtosave = false;
                                    ismodifyingpath = false;
                                }
                                else
                                {
                                    pntpathend = ld.Position;

                                    double[] p1 = { pntpathstart.X, pntpathstart.Y };
                                    double[] p2 = { pntpathend.X, pntpathend.Y };

                                    //find a pair of intermedias points, ip[0] is relate to p1
                                    double[] ip = App.Settings.CenterPoint(p1, p2);
                                    SKPoint ipoint = new SKPoint((float)ip[0], (float)ip[1]);

                                    SKPath p = new SKPath();
                                    p.MoveTo(pntpathstart);
                                    p.QuadTo(ipoint, pntpathend);

                                    //the strsvgCurrent contains the data of the current path, it will save the path also if the program has crashed
                                    strsvgCurrent = p.ToSvgPathData();
                                    ismodifyingpath = true;
                                    //the use has changed the path and it is need to save it before to exit from the setup page.
                                    needtosave = true;

                                    TouchPoint tpoint = new TouchPoint(ipoint.X, ipoint.Y);
                                    touchPoints = new TouchPoint[] { tpoint };
                                }

                                //once arrived on the destination point, the touch effect must be deactivated
                                canvasView.GestureRecognizers.Clear();
                                canvasView.InvalidateSurface();
                                return;
                            }
                            // Outside path mode, a tap on a lamp makes it the working lamp and
                            // opens its options popup.
                            TemporaryLamp = ld;
                            await ShowHeatmapOptionsPopUp(ld);
                        }
                        else
                        {
                            // When a path is being modified and the touch effect is suspended,
                            // touching the control point turns the touch effect back on.
                            if (ismodifyingpath && suspendtoucheffect)
                            {
                                foreach (TouchPoint tp in touchPoints)
                                {
                                    if (tp.PointInCircle(pointorigin))
                                    {
                                        //enable the touch effect, it is been pressed on the anchor point
                                        suspendtoucheffect = false;

                                        //remove the gesture and allow at the touch effect to work again
                                        canvasView.GestureRecognizers.Clear();
                                        return;
                                    }
                                }
                            }

                        }

                    }
                }

                // In placement mode every touch requests a repaint, and the repaint is where the
                // lamp moves to the touched point.
                if (PlaceBeacon)
                {
                    canvasView.InvalidateSurface();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - On Toggle: " + ex);
            }
        }

        /// <summary>
        /// This is called each time that the class created is painted on the screen.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="args">The arguments' object.</param>
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            try
            {
                isdrawing = true;

                SKPoint center = new SKPoint(0, 0);

                // With no map bitmap the method returns before anything is cleared or drawn, so
                // lamps are never shown without a map.
                if (_pngPicture == null)
                {
                    return;
                }

                //use the SKCanvas that represents the canvas.
                CurrentCanvas = args.Surface.Canvas;

                // The surface still holds the previous frame, so it is cleared before the moved or
                // zoomed bitmap is drawn again.
                CurrentCanvas.Clear();

                //need to adjust the scalingfactors to fit the bitmap on the screen at its first painting
                if (autoscale)
                {
                    // Runs once each time autoscale is set. It fits the whole bitmap by the
                    // smaller of the two axis ratios and keeps 5% of that ratio as margin.
                    // Example: a 1080×1920 canvas and a 2000×1000 bitmap give sx 0.54 and sy 1.92,
                    // so _scale = 0.54 - 0.027 = 0.513.
                    autoscale = false;

                    //find the screen scales (could be different on x,y)
                    float sx = (float)CurrentCanvas.DeviceClipBounds.Width / _pngPicture.Width;
                    float sy = (float)CurrentCanvas.DeviceClipBounds.Height / _pngPicture.Height;

                    if (sx <= sy)  //select the lower factor: we could have a vertical bitmap on an horizontal screen
                    {
                        float extraspace = (float)sx * 0.05f;
                        _scale = sx - extraspace;
                    }
                    else
                    {
                        float extraspace = (float)sy * 0.05f;
                        _scale = sy - extraspace;
                    }
                }

                //position and zoom the bitmap
                CurrentCanvas.Translate(_x, _y);
                CurrentCanvas.Scale(_scale);

                //draw the bitmap in the canvas.
                CurrentCanvas.DrawBitmap(_pngPicture, center, null);

                //draw all users in nwk with Flag ShowOnMap = True
                DrawLampsPositions(CurrentCanvas);

                SKPaint pnt = new SKPaint();
                pnt.Style = SKPaintStyle.Stroke;
                pnt.StrokeWidth = 1;

                //remind the inverse transform Matrix
                _canvasTranslateMatrix = CurrentCanvas.TotalMatrix;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - OnCanvasViewPaintSurface: " + ex);
            }
            isdrawing = false;
        }

        /// <summary>
        /// This is the method for move the position of picture.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event handler.</param>
        void MovePicture(object sender, PanUpdatedEventArgs e)
        {
            try
            {
                if (!changefloor)
                {
                    if (forcepanstart)
                    {
                        forcepanstart = false;
                        _xGestureStart = _x;
                        _yGestureStart = _y;
                    }
                    switch (e.StatusType)
                    {
                        case GestureStatus.Started:
                            _xGestureStart = _x;
                            _yGestureStart = _y;
                            ispanning = true;
                            break;
                        case GestureStatus.Running:
                            ispanning = true;
                            // TotalX and TotalY count from the start of the pan, so they are added
                            // to the position saved at Started, not to the current _x and _y.
                            UpdateImageProperties(
                                (float)e.TotalX + _xGestureStart,
                                (float)e.TotalY + _yGestureStart);
                            break;
                        case GestureStatus.Completed:
                            ispanning = false;
                            break;
                        case GestureStatus.Canceled:
                            ispanning = false;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - MovePicture: " + ex);
            }
        }

        /// <summary>
        /// This is the method for zoom the picture.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event handler.</param>
        void ZoomPicture(object sender, PinchGestureUpdatedEventArgs e)
        {
            try
            {
                if (!changefloor)
                {
                    //to avoid erratic overlaps we have to manage this data 
                    float rx = (float)(e.ScaleOrigin.X * canvasView.Width);
                    float ry = (float)(e.ScaleOrigin.Y * canvasView.Height);


                    switch (e.Status)
                    {
                        case GestureStatus.Started:

                            //this is the incremental of the scale operation from the start to the end
                            iszooming = true;
                            break;
                        case GestureStatus.Running:
                            iszooming = true;
                            //calculate the new zoom factor
                            float newscale = _scale * (float)e.Scale;
                            //calculate the deltax and deltay before the zooming, to fix the image position during the zoom
                            float dx = rx - _canvasTranslateMatrix.TransX;
                            float dy = ry - _canvasTranslateMatrix.TransY;

                            //because this is a rebasing factor
                            float rs = newscale / _scale;

                            //normalize the dx and dy
                            if (newscale > 1)
                            {
                                dx = dx / newscale;
                                dy = dy / newscale;

                            }
                            else
                            {
                                dx = dx * newscale;
                                dy = dy * newscale;
                            }

                            //calculate the rebased dx and dy
                            float newdx = (dx - rs * (dx - _x));
                            float newdy = (dy - rs * (dy - _y));

                            // The pinch has just changed _x and _y, so the next pan update rebases
                            // its start on them. Otherwise a pan that follows the pinch would jump
                            // back to where the earlier pan started.
                            forcepanstart = true;
                            //update the transitional variables
                            UpdateImageProperties(newdx, newdy, newscale);
                            break;
                        case GestureStatus.Completed:
                            iszooming = false;
                            break;
                        case GestureStatus.Canceled:
                            iszooming = false;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - ZoomPicture: " + ex);
            }
        }

        /// <summary>
        /// This method will set the correct height of the footer grid row, considering the list of the valid i-phone models.
        /// </summary>
        private void SetFooterGridRowHeight()
        {
            try
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    FooterGridRow.Height = new GridLength(0, GridUnitType.Absolute);
                }
                else
                {
                    // Only the Iphone_X model gets a 20-unit bottom row; other iOS models and
                    // Android get none.
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        FooterGridRow.Height = new GridLength(20, GridUnitType.Absolute);
                    }
                    else
                    {
                        FooterGridRow.Height = new GridLength(0, GridUnitType.Absolute);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - SetFooterGridRowHeight: " + ex);
            }
        }

        /// <summary>
        /// This method set the NavigationBar.
        /// </summary>
        /// <param name="strPageName">This is the name of the page.</param>
        private void SetNavBarProperty(string strPageName)
        {
            try
            {
                NavigationBar.Title = strPageName;
                NavigationBar.IsSettingVisible = true;
                NavigationBar.IsCheckVisible = false;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = false;
                NavigationBar.IsSaveVisible = false;
                NavigationBar.IsSaveEnabled = false;

                if (App.CurrentConfiguration != null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.NetworkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("HeatmapConfigurationPage - SetNavBarProperty: " + e);
            }
        }

        /// <summary>
        /// This method get the gateway's IP Address.
        /// </summary>
        private void GetGatewayIpAddress()
        {
            try
            {
                foreach (LampDetails myFormatAddress in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails myDriver in myFormatAddress.ListLampDrivers)
                    {
                        // Every driver is checked, so the last MGW or GTW driver in list order
                        // decides the model. A name containing both gives MGW.
                        if (myDriver.BllSName.Contains("MGW"))
                        {
                            strMyGatewayModel = "MGW";

                        }
                        else
                        {
                            if (myDriver.BllSName.Contains("GTW"))
                                strMyGatewayModel = "GTW";
                        }
                    }
                }

                // With neither model found, GatewayIpAddress keeps its previous value.
                if (strMyGatewayModel == "MGW")
                {
                    GatewayIpAddress = App.Settings.IPAddressNewGateway;
                }
                else if (strMyGatewayModel == "GTW")
                {
                    GatewayIpAddress = App.Settings.IPAddressOldGateway;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - GetGatewayIpAddress: " + ex);
            }
        }

        /// <summary>
        /// This method create an animation for place beacon.
        /// </summary>
        private void AnimateIconPlaceBeacon()
        {
            try
            {
                // Alternates the counter between 0 and 1; any positive value goes back to 0.
                if (AnimationPlaceBeaconCounter > 0)
                {
                    AnimationPlaceBeaconCounter = 0;
                }
                else
                {
                    AnimationPlaceBeaconCounter = 1;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - AnimateIconPlaceBeacon: " + ex);
            }
        }

        /// <summary>
        /// This method timer callback.
        /// </summary>
        /// <returns>The callback timer.</returns>
        public bool Timercallback()
        {
            // The icon blink toggles at most once per second, and only while a lamp is being
            // placed or a path drawn.
            if (PlaceBeacon || drawingpath)
            {

                if (lastanimationTime.AddSeconds(1) < DateTime.Now)
                {
                    lastanimationTime = DateTime.Now;
                    AnimateIconPlaceBeacon();
                }
            }
            // Repaints every timerrefreshposition seconds, except while placing a lamp, setting a
            // measure or in the middle of a paint.
            if (lasttimerelapsed.AddSeconds(timerrefreshposition) < DateTime.Now)
            {
                lasttimerelapsed = DateTime.Now;

                if (!PlaceBeacon && !SetMeasure && !isdrawing)
                {
                    canvasView.InvalidateSurface();
                }
            }
            // Always returns true, so a caller that repeats while the result is true keeps calling
            // it.
            return true;
        }

        /// <summary>
        /// This method allows to load a list of sensors.
        ///</summary>
        private void InitSample()
        {
            try
            {
                // Fixed sample points, in bitmap coordinates.
                SKPoint P1 = new SKPoint(237, 67),
                        P2 = new SKPoint(873, 25),
                        P3 = new SKPoint(318, 657),
                        P4 = new SKPoint(601, 591);

                // Dictionary keys are case-sensitive, so "P3" and "p3" would be distinct. A second
                // call throws on "p1" and adds nothing, and the exception is only logged.
                BeaconPoints.Add("p1", P1);
                BeaconPoints.Add("p2", P2);
                BeaconPoints.Add("P3", P3);
                BeaconPoints.Add("p4", P4);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - InitSample: " + ex);
            }
        }

        /// <summary>
        /// This method allows to load the file.
        /// </summary>
        private void LoadPictures()
        {
            try
            {
                if (App.CurrentConfiguration != null && App.CurrentConfiguration.ImageAttachment != null)
                {
                    //checking the extension and the content of the image of the file to be loaded.
                    Attachment attachmentImage = App.CurrentConfiguration.ImageAttachment;

                    // Only a png attachment with content is decoded. Any other attachment keeps
                    // the previous bitmap.
                    if (attachmentImage.FileType == "png" && attachmentImage.Attachemnt != null)
                    {
                        _pngPicture = SKBitmap.Decode((byte[])attachmentImage.Attachemnt);
                        IsThereAttachment = true;
                    }
                }
                else
                {
                    // With no map attachment, both map-source flags are reset.
                    isLocalMap = false;
                    isCloudMap = false;
                }

                //select the beacon from the resources
                Assembly assembly = GetType().GetTypeInfo().Assembly;
                // Manifest resource names are built from the default namespace, the folder path
                // and the file name, so moving or renaming the icon means changing this string
                // too.
                string strresource = "Draderex.Media.lamp.png";
                using (Stream stream = assembly.GetManifestResourceStream(strresource))
                {
                    //the decoding of the file
                    using (var pngStream = new SKManagedStream(stream))
                    {
                        _pngbeacon = SKBitmap.Decode(pngStream);
                    }

                }

                //refresh the view
                canvasView.InvalidateSurface();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - LoadPictures: " + ex);
            }
        }

        /// <summary>
        /// This method check if you lamp is already placed.
        /// </summary>
        /// <param name="listOfLamps">This is the list of lamps.</param>
        private void IsLampAlreadyPlaced(List<LampDetails> listOfLamps)
        {
            try
            {
                foreach (LampDetails ld in listOfLamps)
                {
                    // A lamp counts as placed only when both coordinates are non-zero, so a lamp
                    // lying exactly on an axis stays unplaced. The flag is only ever set here,
                    // never cleared.
                    if (ld.Position.X != 0)
                    {
                        if (ld.Position.Y != 0)
                        {
                            ld.IsPlaced = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - IsLampAlreadyPlaced: " + ex);
            }
        }

        /// <summary>
        /// This method enables the touch events of the canvas.
        /// </summary>
        private void InitializeGestures(bool alsoTouchEvent = true)
        {
            // EnableTouchEvents is what lets the Touch event reach OnCanvasView_Touch.
            if (alsoTouchEvent)
            {
                //attach the event for touch
                canvasView.EnableTouchEvents = true;
            }
        }

        /// <summary>
        /// This method is useful to understand when you finish on the up first point.
        /// </summary>
        /// <param name="p1">This is the first point one, usually designed by a circle.</param>
        /// <param name="p2">This is the secondary point two, bouncing like circle.</param>
        /// <returns>True or False to know if they points are identical.</returns>
        public bool isSamePoint(SKPoint p1, SKPoint p2)
        {
            try
            {
                // This is an exact float comparison. It holds for the start lamp because both
                // values are copies of the same stored Position.
                if (p1.X == p2.X && p1.Y == p2.Y)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - isSamePoint: " + ex);
            }
            return false;
        }

        /// <summary>
        /// This method manage the touches and do something.
        /// </summary>
        /// <returns>The lamp that you have been searching for.</returns>
        private LampDetails CheckIfUserTappedOnBeacons()
        {
            try
            {
                //checking the list of lamps available in the local database
                foreach (LampDetails ld in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    // Only lamps marked IsPlaced can be hit, and when icons overlap the first one
                    // in list order wins. If _pngbeacon is null, the exception is caught and no
                    // lamp is returned.
                    if (ld.IdLamp != null && ld.IsPlaced == true)
                    {
                        // The tap area is the ellipse inscribed in the icon's rectangle, centred
                        // on the lamp and in bitmap coordinates like pointorigin. Example: a 48×48
                        // icon at (300, 200) gives the rectangle 276..324 by 176..224. Width / 2
                        // is integer division, so with an odd width the area reaches one unit
                        // further right than left.
                        float xstart = (float)(ld.Position.X - _pngbeacon.Width / 2);
                        float ystart = (float)(ld.Position.Y - _pngbeacon.Height / 2);
                        float xend = (float)(xstart + _pngbeacon.Width);
                        float yend = (float)(ystart + _pngbeacon.Height);

                        SKRect rect = new SKRect(xstart, ystart, xend, yend);
                        EllipseDrawingFigure elipsedrawingfigure = new EllipseDrawingFigure() { Rectangle = rect };

                        if (elipsedrawingfigure.IsInEllipse(pointorigin))
                        {
                            return ld;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - CheckIfUserTappedOnBeacons: " + ex);
            }
            return null;
        }

        /// <summary>
        /// This method get the absolute point
        /// </summary>
        /// <param name="location">This is the location.</param>
        /// <returns>The SKPoint that you have been searching for.</returns>
        private SKPoint getAbsolutePoint(SKPoint location)
        {
            try
            {
                // Turns a touch location in canvas pixels into map-bitmap coordinates by undoing
                // the translation of the last paint and then the scale. Example: TransX 40, _scale
                // 0.5 and a touch at X 140 give (140 - 40) / 0.5 = 200. Lamp positions and hit
                // tests all use these bitmap coordinates, so they stay valid at any pan or zoom.
                return new SKPoint((float)((location.X - _canvasTranslateMatrix.TransX) / _scale), (float)((location.Y - _canvasTranslateMatrix.TransY) / _scale));
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - getAbsolutePoint: " + ex);
            }
            return location;
        }

        /// <summary>
        /// This method allows the screen resize.
        /// </summary>
        /// <param name="width">The width was allocated.</param>
        /// <param name="height">The height was allocated.</param>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Only a size that differs from the stored one recomputes the graphics.
            if (width != ScreenW || height != ScreenH)
            {
                //Check ScreenOrientation
                if (width > height) //Landscape
                {
                    ScreenW = App.ScreenHeight;
                    ScreenH = App.ScreenWidth;
                }
                else               //Vertical
                {
                    ScreenW = App.ScreenWidth;
                    ScreenH = App.ScreenHeight;
                }

                //Eventually change flag
                if (ScreenW > ScreenH)
                {
                    LandScape = true;
                }
                else
                {
                    LandScape = false;
                }

                //Update position of main canvas
                Initgraphics();
            }
        }

        /// <summary>
        /// This method checks if the user is in a network with lamp.
        /// </summary>
        /// <returns>True or false, this means if the user is or not in a network with lamps.</returns>
        private bool CheckIfUserIsInNetwork()
        {
            bool IsInNetwork = false;

            try
            {   
                // Besides returning false, a null network name hides the settings button and shows
                // the error subtitle.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName == null)
                {
                    NavigationBar.IsSettingVisible = false;
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
                else
                {
                    IsInNetwork = true;
                }

                return IsInNetwork;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - CheckIfUserIsInNetwork: " + ex);
                return false;
            }
        }

        /// <summary>
        /// Method to open the map of the lamp selected.
        /// </summary>
        /// <param name="key">This is the key, usually is a string.</param>
        protected void OpenFloor(string key)
        {
            try
            {
                //Take Nwk Data from AppBllNetworkDetails
                foreach (LampDetails ld in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    // The matching lamp's position is cleared; while placing, DrawLampsPositions
                    // replaces it with the last touched point. If ids repeat, the last match wins.
                    if (ld.IdLamp == key)
                    {
                        ld.Position = new SKPoint(0, 0);
                        TemporaryLamp = new LampDetails();
                        TemporaryLamp = ld;

                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - OpenFloor(): " + ex);
            }
        }

        /// <summary>
        /// This method shows the popup.
        /// </summary>
        /// <returns>True or false, this means if the popUp has worked well.</returns>
        private async Task ShowPopupListOfLampsInNetwork()
        {
            int iCountLampInNWK = 0;
            try
            {
                //check if there is one lamp only.
                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count == 1)
                {
                    TemporaryLamp = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0];

                    if (int.Parse(TemporaryLamp.ListLampDrivers[0].BllFwVersion) > 100)
                    {
                        await App.Bluetooth.SendCommand("SMS LN" + TemporaryLamp.ListLampDrivers[0].BllAddress + "FON", true);
                    }
                    else
                    {
                        await App.Bluetooth.SendCommand("SMS LN" + TemporaryLamp.ListLampDrivers[0].BllAddress + "WF1000", true);
                    }

                    //open the map of the nwk lamp
                    OpenFloor(TemporaryLamp.IdLamp);

                    //Place the beacon.
                    PlaceBeacon = true;

                    if (PlaceBeacon)
                    {
                        NavigationBar.IsCheckVisible = true;
                        NavigationBar.IsSettingVisible = false;
                    }
                    else
                    {
                        NavigationBar.IsCheckVisible = false;
                        NavigationBar.IsSettingVisible = true;
                    }
                }
                //If there is more than one Lamp, check if there is more than one lamp.
                else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count > 1)
                {
                    //The list of NwkLamps could include other device as Remote Switch, so check if the Lamp is only one.
                    for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                    {
                        //must be a lamp.
                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].IsLamp == true)
                        {
                            //increments.
                            iCountLampInNWK++;
                            TemporaryLamp = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i];
                        }
                    }

                    if (iCountLampInNWK == 1) //Found only one Lamp.
                    {
                        if (int.Parse(TemporaryLamp.ListLampDrivers[0].BllFwVersion) > 100)
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + TemporaryLamp.ListLampDrivers[0].BllAddress + "FON", true);
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + TemporaryLamp.ListLampDrivers[0].BllAddress + "WF1000", true);
                        }

                        //open the map of the nwk lamp
                        OpenFloor(TemporaryLamp.IdLamp);

                        //Place the beacon.
                        PlaceBeacon = true;

                        if (PlaceBeacon)
                        {
                            NavigationBar.IsCheckVisible = true;
                            NavigationBar.IsSettingVisible = false;
                        }
                        else
                        {
                            NavigationBar.IsCheckVisible = false;
                            NavigationBar.IsSettingVisible = true;
                        }
                    }
                    else if (iCountLampInNWK > 1) //Found more than one Lamp.
                    {
                        //Show Popup for the lists of rooms.
                        LLPopup = new ListLampsInNetworkPopup();
                        await this.Navigation.PushPopupAsync(LLPopup);
                    }
                }
                else
                {
                    //Show Popup for the lists of rooms.
                    LLPopup = new ListLampsInNetworkPopup();
                    await this.Navigation.PushPopupAsync(LLPopup);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - ShowPopupListOfLampsInNetwork: " + ex);
            }
        }

        /// <summary>
        /// This is method that update the properties.
        /// </summary>
        /// <param name="x">X position on screen</param>
        /// <param name="y">Y position on screen</param>
        /// <param name="newScale">The zoom scale factor</param>
        private void UpdateImageProperties(float? x, float? y, float? newScale = null)
        {
            try
            {
                // A null argument keeps the current value, which is why a pan passes no scale.
                _x = x ?? _x;
                _y = y ?? _y;

                _scale = newScale ?? _scale;

                //refresh the view
                canvasView.InvalidateSurface();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - UpdateImageProperties: " + ex);
            }
        }

        /// <summary>
        /// This method create and save the GeneralSummary.txt file locally.
        /// </summary>
        private async Task CreateAndSaveGeneralSummary()
        {
            string str_OldGeneralSummary = "";
            string str_NewGeneralSummary = "";

            Dictionary<string, string> list_Addressspir = null;
            Dictionary<string, string> list_Generalsummary = null;

            try
            {
                //Download file
                await DownloadFile(App.Settings.GeneralSummary_FileName, App.Settings.GeneralSummary_Path, FolderType.UserDocument);

                //Check if downaload was success
                str_OldGeneralSummary = await fManager.LoadTextAsync(App.Settings.GeneralSummary_FileName, FolderType.UserDocument);
                // fManager must already be set when this runs; CreateAndSaveFiles assigns it when
                // it writes AddressPir.txt.
                string str_AddressPir = await fManager.LoadTextAsync(App.Settings.AddressPir_FileName, FolderType.UserDocument);

                list_Addressspir = new Dictionary<string, string>();
                list_Generalsummary = new Dictionary<string, string>();

                // With no AddressPir.txt content no new summary is written, and the downloaded
                // file is the one that gets uploaded.
                if (str_AddressPir != null && str_AddressPir != "")
                {
                    //AddressPir -> MAC_Address; Node_Addr
                    //GeneralSummary -> GeneralSummary_MAC_address; Node_Addr; GeneralSummary_RX_total; GeneralSummary_TX_total; GeneralSummary_MissRatio; GeneralSummary_Mid; GeneralSummary_Mlast; GeneralSummary_Alliances;

                    //Split GeneralSummary file
                    using (System.IO.StringReader geReader = new System.IO.StringReader(str_OldGeneralSummary))
                    {
                        string line_GeneralSummary = string.Empty;
                        do
                        {
                            line_GeneralSummary = geReader.ReadLine();
                            if (line_GeneralSummary != null)
                            {
                                var pieces_GeneralSummary = line_GeneralSummary.Split(new[] { ';' });
                                // Keyed by the second field. Each line needs at least nine fields,
                                // and a repeated key throws; either case ends the whole merge
                                // without saving.
                                list_Generalsummary.Add(pieces_GeneralSummary[1], pieces_GeneralSummary[2] + ";" +
                                                                                  pieces_GeneralSummary[3] + ";" +
                                                                                  pieces_GeneralSummary[4] + ";" +
                                                                                  pieces_GeneralSummary[5] + ";" +
                                                                                  pieces_GeneralSummary[6] + ";" +
                                                                                  pieces_GeneralSummary[7] + ";" +
                                                                                  pieces_GeneralSummary[8]);
                            }
                        } while (line_GeneralSummary != null);
                    }

                    //Split AddressPir file
                    using (System.IO.StringReader geReader = new System.IO.StringReader(str_AddressPir))
                    {
                        string line_Address = string.Empty;
                        do
                        {
                            line_Address = geReader.ReadLine();
                            if (line_Address != null)
                            {
                                var pieces_Address = line_Address.Split(new[] { ';' });
                                // Keyed by the second field, with the first field as the value. A
                                // repeated key throws here too.
                                list_Addressspir.Add(pieces_Address[1], pieces_Address[0]);
                            }
                        } while (line_Address != null);
                    }

                    // One output line per AddressPir entry: known keys keep their seven counters
                    // and new ones get seven zeros. Example: "A;N1" with summary
                    // "X;N1;5;6;7;8;9;10;11" gives "A;N1;5;6;7;8;9;10;11", and "B;N2" with no
                    // summary gives "B;N2;0;0;0;0;0;0;0". Summary keys missing from AddressPir are
                    // dropped.
                    foreach (KeyValuePair<string, string> ad in list_Addressspir)
                    {
                        if (list_Generalsummary.ContainsKey(ad.Key))
                        {
                            string value = "";

                            if (list_Generalsummary.TryGetValue(ad.Key, out value))
                            {
                                str_NewGeneralSummary = str_NewGeneralSummary + ad.Value + ";" +
                                                                                ad.Key + ";" +
                                                                                value + "\r\n";
                            }
                        }
                        else
                        {
                            str_NewGeneralSummary = str_NewGeneralSummary + ad.Value + ";" +
                                                                            ad.Key + ";" +
                                                                            "0;0;0;0;0;0;0" + "\r\n";
                        }
                    }

                   
                    // Saved under the same name as the downloaded file, which is the one uploaded
                    // next.
                    await fManager.SaveTextAsync(str_NewGeneralSummary, FolderType.UserDocument, App.Settings.GeneralSummary_FileName, false);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - CreateAndSaveGeneralSummary: " + ex);
            }
        }

        /// <summary>
        /// This method create the request for get the existing heatmap file.
        /// </summary>
        private async Task CreateAndSaveFiles(string str_Res)
        {
            try
            {
                if (str_Res != null && str_Res != "")
                {
                    //Geomap Data.
                    string[] Lamps = str_Res.Split(new[] { '|' });
                    int i = 1;
                    string str_Line = "";
                    string str_GemapData = "";
                    string str_AddressPirData = "";

                    foreach (string l in Lamps)
                    {
                        if (l != "")
                        {
                            string[] Lamp = l.Split(new[] { ';' });

                            //Check X,Y
                            if (Lamp[1] != "0" && Lamp[2] != "0")
                            {
                                foreach (LampDetails ld in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                                {
                                    // Only records whose short name matches the first driver of a
                                    // network lamp are written. A name shared by two network lamps
                                    // writes the record twice.
                                    if (ld.ListLampDrivers[0].BllSName == Lamp[3])
                                    {
                                        // IDs are padded to three digits: 7 gives ID007, 42 gives
                                        // ID042 and 123 gives ID123. i grows only for written
                                        // records, so the IDs have no gaps.
                                        switch (i.ToString().Length)
                                        {
                                            case 1:
                                                str_Line = "ID00" + i.ToString();
                                                break;
                                            case 2:
                                                str_Line = "ID0" + i.ToString();
                                                break;
                                            case 3:
                                                str_Line = "ID" + i.ToString();
                                                break;
                                        }
                                        // One Geomap record per lamp, always ending with '|':
                                        // ID;name;prefix plus field 5;X;Y;0;0.
                                        str_GemapData = str_GemapData + str_Line + ";" +
                                                                        Lamp[3] + ";" +
                                                                        "00158D00011B" + Lamp[5] + ";" +
                                                                        Lamp[1] + ";" +
                                                                        Lamp[2] + ";" +
                                                                        "0;0" + "|";

                                        // Substring keeps the last 17 characters of the short
                                        // name, so the name must be at least that long. A shorter
                                        // name throws, and then neither file is saved.
                                        str_AddressPirData = str_AddressPirData + Lamp[5] + ";" + Lamp[3].Substring(Lamp[3].Length - 17) + "\r\n";

                                        i++;
                                    }
                                }
                            }
                        }
                    }

                    //Save file to be sent on GW
                    fManager = new FileManager();
                    // Both files are written only after every record is built, so a failure leaves
                    // the previous files on the device.
                    await fManager.SaveTextAsync(str_GemapData, FolderType.UserDocument, "Geomap.txt", false);
                    await fManager.SaveTextAsync(str_AddressPirData, FolderType.UserDocument, "AddressPir.txt", false);
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - CreateAndSaveFiles: " + ex);
            }
        }

        /// <summary>
        /// This method save the map locally.
        /// </summary>
        private void CreateAndSaveMap()
        {
            try
            {
                //Save file to be sent on GW
                fManager = new FileManager();

                fManager.SaveImage(byteArr, "map.png", FolderType.UserDocument);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - CreateAndSaveMap: " + ex);
            }
        }

        /// <summary>
        /// This method is useful to know if you are modifying the cloud lamps configurations.
        /// </summary>
        /// <param name="CloudConf">The cloud configuration</param>
        /// <returns>True if the cloud configuration is the most recent one.</returns>
        private async Task<bool> IsCloudLampConfLastModified(string CloudConf)
        {
            bool ret = false;
            try
            {
                // Local records keep their timestamp in field 3 and cloud records in field 4, and
                // the newest timestamp on each side is compared.
                string LocalConf = await App.Settings.GetLocalLampsConfiguration(App.CurrentConfiguration.IDNetwork);
                var pieces_lc = LocalConf.Split(new[] { '|' });
                var pieces_conf = CloudConf.Split(new[] { '|' });

                DateTime dt_Local = DateTime.MinValue;
                DateTime dt_Cloud = DateTime.MinValue;

                if (LocalConf != "")
                {
                    foreach (string l in pieces_lc)
                    {
                        var pieces = l.Split(new[] { ';' });
                        // Records with an empty timestamp are skipped. A record with too few
                        // fields, or a date that does not parse, throws; the method then returns
                        // false and the local positions are used.
                        if (pieces.Length > 0 && l != "" && pieces[3] != "")
                        {
                            // Convert.ToDateTime parses with the current culture.
                            if (Convert.ToDateTime(pieces[3]) > dt_Local)
                            {
                                dt_Local = Convert.ToDateTime(pieces[3]);
                            }
                        }
                    }
                }

                if (CloudConf != "")
                {
                    foreach (string c in pieces_conf)
                    {
                        var pieces = c.Split(new[] { ';' });
                        if (pieces.Length > 0 && c != "" && pieces[4] != "")
                        {
                            if (Convert.ToDateTime(pieces[4]) > dt_Cloud)
                            {
                                dt_Cloud = Convert.ToDateTime(pieces[4]);
                            }
                        }
                    }
                }

                // Ties go to the cloud. When both sides are empty both dates stay MinValue, so the
                // cloud is chosen too. Example: newest local 10:00 and newest cloud 10:00 give
                // true.
                if (dt_Cloud >= dt_Local)
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - IsCloudLampConfLastModified: " + ex);
            }
            return ret;
        }

        /// <summary>
        /// This method initialize all data before drawing.
        /// </summary>
        private void Initgraphics()
        {
            try
            {
                double origini = 1;
                double deltay = spacerow;
                float desiredwidth = 0;

                //Here we set up the proportion of the map for each device
                if (ScreenW > ScreenH)
                {
                    desiredwidth = (float)(ScreenH * 0.6);
                    maxsize = (float)(desiredwidth * App.ScreenDensity);
                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        deltay = 0;
                        origini = (float)((ScreenH - desiredwidth) / 2);
                    }
                    else
                    {
                        origini = (float)((ScreenH - desiredwidth - 2 * deltay) / 2);
                    }
                }
                else
                {
                    desiredwidth = (float)(ScreenW * 0.9);
                    maxsize = (float)(desiredwidth * App.ScreenDensity);
                    origini = (float)((ScreenH - desiredwidth - 2 * deltay) / 2);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfiguration - Initgraphics: " + ex);
            }
        }

        /// <summary>
        /// This method open the gallery.
        /// </summary>
        private async Task OpenGallery()
        {
            try
            {
                //Create a id
                IDfoto = Guid.NewGuid();
                // The same id serves as the file name given to Getmedia and as the tag read back
                // in MyCamera_CameraWorkCompleted.
                App.MyCamera.tag = IDfoto.ToString();

                //Handle event
                AddCameraHandler();

                //Open LoadingPopupPage.
                await OpenLoadingPopUp(AppResources.txtPleaseWait, AppResources.txtOpenGallery);

                //Define here the way you want the camera to be opened, and if it is possible to customize it.
                IsOpenGalleryEvent = true;
                await App.MyCamera.Getmedia(mediaPath, IDfoto.ToString(), tipomedia.fromfile, true);

                // isUserLoadingMap ends true whenever Getmedia returns without throwing. While it
                // is true, OnAppearing does not download the map from the cloud; the camera
                // callback clears it.
                if (IDfoto.ToString() != "" && mediaPath != "")
                {
                    isUserLoadingMap = true;
                }
                else
                {
                    isUserLoadingMap = false;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - OpenGallery: " + ex);

                await CloseLoadingPopUp();
            }
        }

        /// <summary>
        /// This method shows the alert choose popup.
        /// </summary>
        private async Task ShowAlertChoosePopup()
        {
            try
            {
                //This popup alert ask to you if you want to save map locally.
                if (AlertChoose == null)
                {
                    AlertChoose = new AlertChoosePopup(AppResources.txtOperationComplete,
                                                       AppResources.txtSaveMapOnCloudRequest,
                                                       AppResources.txtConfirm,
                                                       AppResources.txtCancel.ToUpper());
                    await this.Navigation.PushPopupAsync(AlertChoose);
                    AlertChoose = null;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - ShowAlertChoosePopup: " + ex);
            }
        }

        /// <summary>
        /// This method draw the canvas view with all the beacon's, showing each id.
        /// </summary>
        /// <param name="Currentcanvas">This is current canvas.</param>
        private void DrawLampsPositions(SKCanvas Currentcanvas)
        {
            try
            {
                //Check user permission and if you are a premium user.
                if ((App.CurrentUser.Usertype == AppUser.Typeusr.Free ||
                    App.CurrentUser.Usertype == AppUser.Typeusr.Premium))
                {
                    //Checking if the current configuration is no null and if there lamps.
                    if (App.CurrentConfiguration != null &&
                        App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count > 0)
                    {
                        //Each lamps in the network.
                        foreach (LampDetails ld in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                        {
                            //To show a lamp in the heat map you have to check if the ID is not null and you're in the lamp list.
                            if (ld.IdLamp != "" && ld.ShowOnMap == true && ld.ListLampDrivers[0].IsLamp == true)
                            {
                                //set the position of the drawn point
                                SKPoint point = new SKPoint(0, 0);

                                //the user is placing a beacon
                                if (PlaceBeacon && TemporaryLamp != null && ld.IdLamp == TemporaryLamp.IdLamp)
                                {
                                    //the point is defined where the tap has been interpreted
                                    ld.Position = pointorigin;

                                    //draw a circle indicating that it is in selecting mode
                                    CurrentCanvas.DrawCircle(ld.Position.X, ld.Position.Y, _pngbeacon.Width,
                                                             GenericRedLinePaint);
                                }
                                point = ld.Position;
                                // The icon is drawn centred on the position.
                                // CheckIfUserTappedOnBeacons builds its tap area with the same
                                // half-size offset.
                                SKPoint coord = new SKPoint(ld.Position.X - (_pngbeacon.Width / 2),
                                                            ld.Position.Y - (_pngbeacon.Height / 2));
                                CurrentCanvas.DrawBitmap(_pngbeacon, coord, null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - DrawLampsPositions: " + ex);
            }
        }

        /// <summary>
        /// This method shows the heat map options' popup.
        /// </summary>
        /// <param name="lamp">This is the lamp tapped by the user.</param>
        private async Task ShowHeatmapOptionsPopUp(LampDetails lamp)
        {
            try
            {
                //this section avoids to open twice the popup
                if (!showpopuptapped)
                {
                    // LampTapped is the lamp the Place and Remove menu choices act on.
                    LampTapped = lamp;
                    // Set during the push, so a second tap in the meantime does not open another
                    // popup.
                    showpopuptapped = true;
                    var myPlace = AppResources.txtPlaceOnMap;
                    var myRemove = AppResources.txtRemoveLampFromMap;
                    var myNo = AppResources.txtCancel;
                    string lampstringheatmap = lamp.Title;
                    var AppResourcesLampSelected = AppResources.txtLampSelected;
                    // The lamp needs at least one driver.
                    var myTitle = lamp.ListLampDrivers[0].BllCompanyName;
                    var myDescription = lamp.ListLampDrivers[0].BllDeviceModel;
                    var myInfo1 = lamp.ListLampDrivers[0].BllDeviceType;

                    LampOptionspopup = new HeatmapOptionsPopup(AppResourcesLampSelected, lampstringheatmap, myTitle,
                                                               myDescription, myInfo1, myPlace, myRemove, myNo, "");

                    await this.Navigation.PushPopupAsync(LampOptionspopup);
                    showpopuptapped = false;
                    
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - ShowHeatmapOptionsPopUp: " + ex);
            }
        }

        /// <summary>
        /// This method close the page.
        /// </summary>
        private void Closethis()
        {
            try
            {
                Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - Closethis: " + ex);
            }
        }

        /// <summary>
        /// This method open the popup loader.
        /// </summary>
        /// <param name="str_Title">This is the title of the page.</param>
        /// <param name="str_Message">This is the tip that you can read as message.</param>
        private async Task OpenLoadingPopUp(string str_Title, string str_Message)
        {
            try
            {
                // Only one loading popup can exist at a time; a call made while one is open does
                // nothing.
                if (!bLoadingPopupEnabled)
                {
                    //set the variable for avoiding more than one page.
                    bLoadingPopupEnabled = true;

                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, str_Title, str_Message, false);
                    await this.Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - OpenLoadingPopUp: " + ex);
            }
        }

        /// <summary>
        /// This method close the popup loader.
        /// </summary>
        private async Task CloseLoadingPopUp()
        {
            try
            {
                if (bLoadingPopupEnabled)
                {
                    //set the variable for avoiding more than one popup.
                    bLoadingPopupEnabled = false;

                    // PopAllPopupAsync removes every popup on the stack, not only the loading one,
                    // so calling this after an alert is pushed would remove the alert as well.
                    await Navigation.PopAllPopupAsync();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - CloseLoadingPopUp: " + ex);
            }
        }

        /// <summary>
        /// This method download the map from the local file.
        /// </summary>
        /// <returns>The map from local file.</returns>
        private async Task<bool> DownloadMapFromLocalFile()
        {
            try
            {
                return await App.Settings.LoadNetworkAttachment(App.CurrentConfiguration);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - DownloadMapFromLocalFile: " + ex);
                return false;
            }
        }

        /// <summary>
        /// This method download the map from the cloud.
        /// </summary>
        private void DownloadMapFromCloud()
        {
            try
            {
                Guid idRequest = Guid.NewGuid();
                // The id is registered before the request is sent, so a quick result still finds
                // it.
                lstIdRequest.Add(idRequest.ToString(), "DownloadMapFromCloud");

                App.Settings.DownloadMapFromCloud(idRequest);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - DownloadMapFromCloud: " + ex);
            }
        }

        /// <summary>
        /// This method download the lamps position from the cloud.
        /// </summary>
        private void DownloadLampPosFromCloud()
        {
            try
            {
                Guid idRequest = Guid.NewGuid();
                // Same order here: the id first, then the request.
                lstIdRequest.Add(idRequest.ToString(), "DownloadLampPosFromCloud");

                App.Settings.DownloadLampPosFromCloud(idRequest);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - DownloadLampPosFromCloud: " + ex);
            }
        }

        /// <summary>
        /// This method download the lamps position to generate file.
        /// </summary>
        private void DownloadLampPosToGenerateFile()
        {
            try
            {
                Guid idRequest = Guid.NewGuid();
                // Same order here: the id first, then the request.
                lstIdRequest.Add(idRequest.ToString(), "DownloadLampPosToGenerateFile");

                App.Settings.DownloadLampPosToGenerateFile(idRequest);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - DownloadLampPosFileFromCloud: " + ex);
            }
        }

        /// <summary>
        /// This method set the lamp in the map from local files.
        /// </summary>
        /// <returns>The lap in the map.</returns>
        private async Task<bool> SetLampsOnMapFromLocal()
        {
            try
            {
                // The repaint does not depend on IsPlaced, which only affects hit tests, so
                // marking the lamps after it is enough.
                bool bres = await App.Settings.LoadLampsPositionsFromLocal(App.CurrentConfiguration.IDNetwork);
                canvasView.InvalidateSurface();

                IsLampAlreadyPlaced(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);

                return bres;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - SetLampsOnMapFromLocal: " + ex);
                return false;
            }
        }

        /// <summary>
        /// This method set the lamp in the map from cloud files.
        /// </summary>
        private void SetLampsOnMapFromCloud(string res)
        {
            try
            {
                App.Settings.LoadLampsPositionsFromCloud(res);

                canvasView.InvalidateSurface();

                IsLampAlreadyPlaced(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - SetLampsOnMapFromCloud: " + ex);
            }
        }

        /// <summary>
        /// This method save the lamp's coordinate.
        /// </summary>
        private async Task SaveLampsCoordinates()
        {
            try
            {
                //Open popup
                await OpenLoadingPopUp(AppResources.txtPleaseWait, AppResources.txtSavingData);

                // The local save and the cloud save get the same timestamp, so
                // IsCloudLampConfLastModified finds them equal and prefers the cloud copy.
                DateTime dateLastModify = DateTime.Now;

                //Save coordinate locally
                await App.Settings.SaveLampsPositionsOnLocal(App.CurrentConfiguration.IDNetwork, dateLastModify);

                //Save coordinate on cloud
                Guid idRequest = Guid.NewGuid();
                lstIdRequest.Add(idRequest.ToString(), "SaveLampsPositionsOnCloud");

                // Not awaited. The result arrives as a WsDownload event for
                // SaveLampsPositionsOnCloud, and that branch closes the loading popup.
                App.Settings.SaveLampsPositionsOnCloud(idRequest, dateLastModify);

            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - SaveLampsCoordinates: " + ex);
            }
        }

        /// <summary>
        /// This method save the lamp's coordinates on cloud for gw.
        /// </summary>
        private async Task SaveLampsCoordinatesForGw()
        {
            try
            {
                //Open popup
                await OpenLoadingPopUp(AppResources.txtPleaseWait, AppResources.txtSavingData);

                DateTime dateLastModify = DateTime.Now;

                //Save coordinate locally
                await App.Settings.SaveLampsPositionsOnLocal(App.CurrentConfiguration.IDNetwork, dateLastModify);

                //Save coordinate on cloud
                Guid idRequest = Guid.NewGuid();
                lstIdRequest.Add(idRequest.ToString(), "SaveLampsPositionsOnCloudForGw");

                // The result of this request is what sets isLampsCoordinatesSavedForGw.
                App.Settings.SaveLampsPositionsOnCloudForGw(idRequest, dateLastModify);

            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - SaveLampsCoordinatesForGw: " + ex);
            }
        }

        /// <summary>
        /// This method check the device you're using if it is a gateway device 
        /// </summary>
        /// <returns>True or false, represent if it is a gateway or not.</returns>
        private bool CheckGatewayDevice()
        {
            try
            {
                foreach (LampDetails ld in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails lampDr in ld.ListLampDrivers)
                    {
                        // A substring match on the driver's short name, over every driver of every
                        // entry.
                        if (lampDr.BllSName.Contains("MGW") || lampDr.BllSName.Contains("GTW"))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - CheckGatewayDevice: " + ex);
            }
            return false;
        }

        /// <summary>
        /// This method check the wireless settings.
        /// </summary>
        /// <returns>True or false, this means if the wireless settings are correct.</returns>
        private bool CheckMGWWifiSettings()
        {
            try
            {
                foreach (LampDetails emp_portal in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails myDriver in emp_portal.ListLampDrivers)
                    {
                        if (myDriver.BllSName.Contains("MGW"))
                        {
                            // Returns true as soon as one MGW entry has a DHCP address that is set
                            // and is none of the excluded values.
                            if (emp_portal.DCHPIpAddress != "" &&
                                emp_portal.DCHPIpAddress != "192.168.3.200" &&
                                emp_portal.DCHPIpAddress != "0.0.0.0" &&
                                emp_portal.DCHPIpAddress != "192.168.5.1" &&
                                emp_portal.DCHPIpAddress != null)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - CheckMGWWifiSettings: " + ex);
                return false;
            }
        }

        /// <summary>
        /// This method try to connect to gateway SCP.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> TryToConnectToGatewaySCP()
        {
            try
            {   //Connect to Gw
                // An exception becomes false, so the caller's chain of connection steps stops
                // there.
                return await App.SshManager.Connect(GatewayIpAddress);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - TryToConnectToGatewaySCP: " + ex);
                return false;
            }
        }

        /// <summary>
        /// This method try to connect to gateway SSH.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> TryToConnectToGatewaySSH()
        {
            try
            {
                return await App.SshManager.Connect1(GatewayIpAddress);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - TryToConnectToGatewaySCP: " + ex);
                return false;
            }
        }

        /// <summary>
        /// This method try to login to gateway SCP.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> TryToLoginToGatewaySCP()
        {
            try
            {   //Login to Gw
                return await App.SshManager.Login(App.Settings.UserGw, App.Settings.PasswordGw);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - TryToConnectToGatewaySCP: " + ex);
                return false;
            }
        }

        /// <summary>
        /// This method try to login to gateway SSH.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> TryToLoginToGatewaySSH()
        {
            try
            {   //Login to Gw
                return await App.SshManager.Login1(App.Settings.UserGw, App.Settings.PasswordGw);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - TryToConnectToGatewaySCP: " + ex);
                return false;
            }
        }

        /// <summary>
        /// This method Disconectto gateway SCP.
        /// </summary>
        /// <returns></returns>
        private async Task DisconnectFromGatewaySCP()
        {
            try
            {   //Disconnect from Gw
                // Errors are only logged, so this can be called on a session that never connected.
                await App.SshManager.Disconnect();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - DisconnectFromGateway: " + ex);
            }
        }

        /// <summary>
        /// This method disconnect to gateway SSH.
        /// </summary>
        /// <returns></returns>
        private async Task DisconnectFromGatewaySSH()
        {
            try
            {   //Disconnect from Gw
                await App.SshManager.Disconnect1();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - DisconnectFromGateway: " + ex);
            }
        }

        /// <summary>
        /// This method download file.
        /// </summary>
        /// <returns></returns>
        private async Task DownloadFile(string my_filename, string my_path_gateway, FolderType localFolder)
        {
            try
            {
                await App.SshManager.DownloadFile(my_filename, my_path_gateway, localFolder);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - DownloadFile: " + ex);
            }
        }

        /// <summary>
        /// This method upload a file on the gateway.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> UploadFileOnGateway(FolderType folder, string str_RemotePath, string File_Path, string FileName)
        {
            try
            {
                return await App.SshManager.UploadFile(folder, str_RemotePath, File_Path, FileName);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - UploadFileOnGateway: " + ex);
                return false;
            }
        }

        /// <summary>
        /// This method stops the gateway services.
        /// </summary>
        /// <returns></returns>
        private async Task KillAllService()
        {
            try
            {
                // Each kill is followed by a three-second pause before the next command.
                await App.SshManager.SendCommand("killall -9 mh", GatewayIpAddress);
                await Task.Delay(3000);
                await App.SshManager.SendCommand("killall -9 axpirsensors", GatewayIpAddress);
                await Task.Delay(3000);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - KillAllService: " + ex);
            }
        }

        /// <summary>
        /// This method remove the file on gateway.
        /// </summary>
        /// <param name="str_Command">This is the command that will be sent.</param>
        private async Task RemoveFileOnGw(string str_Command)
        {
            try
            {
                // Errors are only logged, so the caller goes on to the upload either way.
                await App.SshManager.SendCommand(str_Command, GatewayIpAddress);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - RemoveFileOnGw: " + ex);
            }
        }

        /// <summary>
        /// This method re-activates a gateway service.
        /// </summary>
        /// <returns></returns>
        private async Task ReactivedService()
        {
            try
            {
                await App.SshManager.SendCommand("/bin/PROC_CHECK_LOG", GatewayIpAddress);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("HeatmapConfigurationPage - ReactivedService: " + ex);
            }
        }
        
        #endregion
        #region Protected Field

        /// <summary>
        /// Seconds interval for refresh graphic interface.
        /// </summary>
        private int timerrefreshposition = 1;

        //handle the animation of the alarm icon
        /// <summary>
        /// This is the time used to calculate the last animation.
        /// </summary>
        private DateTime lastanimationTime = DateTime.MinValue;

        #endregion

        #region Variable

        /// <summary>
        /// The lamps positions parsed from the cloud.
        /// </summary>
        private string str_Res = "";

        /// <summary>
        /// Rapresent the string compression of the canvas.
        /// </summary>
        public string CompressedString = "";

        #endregion
        #region private field

        /// <summary>
        /// This variable contains the gateway model found in the network.
        /// </summary>
        private string strMyGatewayModel = "";
        /// <summary>
        /// This variable determine if you can download again the file, in the queue message we have a list of messages.
        /// </summary>
        private bool DownloadLampsCoord = true;
        #endregion
    }
}
