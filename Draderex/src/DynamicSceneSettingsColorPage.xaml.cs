/*
 * Drives a settings page for either one lamp or a group of lamps. The constructors take a
 * LampDetails, or a Group that is wrapped into a LampDetails, then set the title, name labels and
 * icon. Layout-dependent setup runs through InitDraderex from OnSizeAllocated whenever the
 * allocated size changes, and again after a Bluetooth connection is lost. While the page is
 * visible it listens to App.EndOperation, where popup results arrive and are sent by event type to
 * renaming, scene playback, menu handling or navigation. The footer shows either a Confirm button
 * or an Options tap area, depending on user rights, network permission and scene mode. Two helpers
 * map scene numbers to three-digit strings.
 */
namespace Draderex
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Forms.Internals;

    using Plugin.BLE.Abstractions.EventArgs;

    using Plugin.BLE.Abstractions;
    using Plugin.BLE.Abstractions.Contracts;

    using SkiaSharp;
    using SkiaSharp.Views.Forms;

    using Rg.Plugins.Popup.Extensions;

    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class DynamicSceneSettingsColorPage : ContentPage
    {
        /// <summary>
        /// Reused holder for the event that OptionMenuSelection raises. It is recreated there each
        /// time with type EventSelectedItem, and its Data is set to the group's only lamp before
        /// App.RaiseEvent.
        /// </summary>
        private App.EndOperationEventArgs Event;

        private SKCanvas CurrentCanvas;

        private bool isStrartIntialization;   // flag per raggruppare l'inizializzazione in un solo thread

        private int RadiusDivisor = 5;  // dimensione entro la quale mi posso spostare rispetto al centro del cerchio
        private float maxangle = 5;  // angolo massimo di default che il selettore viene movimentato
        private SKColor arccolor = new SKColor(255, 255, 255, 255);   //  colore  bianco dell'anello del selettore

        /// <summary>
        /// Last allocated page size. OnSizeAllocated compares each new size against these values
        /// and reruns InitDraderex only when the width or height differs. The constructors reset
        /// both to 0 so the first real allocation always counts as a change.
        /// </summary>
        private double ScreenW;
        private double ScreenH;

        /// <summary>
        /// What the page acts on: the lamp that was passed in, or, for a group, a LampDetails built
        /// from the group name and its cntrlDisplayed list. The title, the name labels and the
        /// scene labels filled in OnAppearing all read it.
        /// </summary>
        private LampDetails SelectedLamp;
        /// <summary>
        /// Image source for imgLamp: the lamp's own Icon, or "group.png" when the page was opened
        /// for a group.
        /// </summary>
        private string IconSelectedLamp;

        private int SelectorDivisor = 4;  // diametro del selettore  sarà uguale ad R/4      R=raggio del cerchio grande
        private float maxsize;
        private int wwangle = 4;  // angolo massimo della parzializzazione

        private float maxradius;   //=80     raggio pallina del selettore
        private bool timerrunning;
        /// <summary>
        /// True when the allocated width is greater than the height. A square size, such as
        /// 500x500, counts as portrait.
        /// </summary>
        private bool LandScape;

        private SKPoint Center; // Punto del centro del cerchio usato come targeting
        private SKPoint Center2; // Punto del centro del cerchio usato come targeting AMBRA

        private double spacerow = 2;

        private float CircleDistance;

        // per Connessione
        private bool bRetryConnection = false;
        private int RetryConnectionCount = 0;
        private int CONNECTION_ATTEMPTS_MAX = 6;

        /// <summary>
        /// Set to true only by the parameterless constructor; the other constructors leave it
        /// false.
        /// </summary>
        public bool isSample;


        private ControlDriver currentdrivertype;       //mostro il valore del driver corrente

        private int curcntrlindex; // indice controllo corrente

        private int currentdriver;             // definition of the current driver type==> 0 = RGB  ;1= DALI	
        private int currentdriver2;            // definition of the current driver type==> 0 = RGB  ;1= DALI

        private Group CurrentGroup;  // se CurrentGroup = null ho selezionato una lampada

        private List<ICUstomControl> lstCustomControls = new List<ICUstomControl>();

        private List<ICUstomControl> lstControlsPendingData = new List<ICUstomControl>();

        private int ManageExceptionGroup_White = 255;
        private int ManageExceptionGroup_Red = 255;
        private int ManageExceptionGroup_Green = 255;
        private int ManageExceptionGroup_Blue = 255;

        // STATIC SCENE
        private bool IsUpdateScene = false;
        /// <summary>
        /// Together with IsUpdateScene above, selects how the next scene-popup and input-popup
        /// results are handled. Both save and rename set IsUpdateScene, only rename sets this flag,
        /// and IsUpdateScene is cleared once an input result arrives in update mode.
        /// </summary>
        private bool IsRenameScene = false;
        /// <summary>
        /// Loop bound for the scene labels in OnAppearing. The switches there only handle 1 to 3,
        /// so a larger value would loop without filling any extra label.
        /// </summary>
        private int MAX_STATIC_SCENE_BUTTON = 3;
        /// <summary>
        /// Scene name picked from the scene popup while in update mode. It is also used as the
        /// prefilled text of the rename input popup.
        /// </summary>
        private string NameSceneToUpdate = "";

        private decimal Rest;
        /// <summary>
        /// When true, InitUI shows the Confirm footer instead of Options, for a lamp and for a
        /// group alike.
        /// </summary>
        private bool IsScene = false;
        private int IdScene = 0;

        private float DaliTemporaryValueTw;

        /// <summary>
        /// Two-column table with one pair per row. The first column rises from 0 to 1000, with some
        /// values skipped, and the second column never decreases.
        /// </summary>
        private int[,] DaliLinearTable =
        {
            {0,0},
            {1,1},
            {2,27},
            {3,42},
            {4,53},
            {5,61},
            {6,68},
            {7,73},
            {8,78},
            {9,83},
            {10,87},
            {11,90},
            {12,93},
            {13,96},
            {14,99},
            {15,101},
            {16,104},
            {17,106},
            {18,108},
            {19,110},
            {20,112},
            {21,114},
            {22,116},
            {23,117},
            {24,119},
            {25,120},
            {26,121},
            {27,123},
            {28,124},
            {29,125},
            {30,127},
            {31,128},
            {32,129},
            {33,130},
            {34,131},
            {35,132},
            {36,133},
            {37,134},
            {38,135},
            {39,136},
            {40,137},
            {41,138},
            {42,139},
            {43,140},
            {44,141},
            {45,142},
            {47,143},
            {48,144},
            {50,145},
            {51,146},
            {53,147},
            {54,148},
            {55,149},
            {57,150},
            {59,151},
            {60,152},
            {62,153},
            {64,154},
            {65,155},
            {67,156},
            {69,157},
            {71,158},
            {73,159},
            {75,160},
            {77,161},
            {79,162},
            {81,163},
            {84,164},
            {86,165},
            {88,166},
            {91,167},
            {93,168},
            {96,169},
            {98,170},
            {101,171},
            {104,172},
            {107,173},
            {110,174},
            {113,175},
            {116,176},
            {119,177},
            {123,178},
            {126,179},
            {129,180},
            {133,181},
            {137,182},
            {141,183},
            {144,184},
            {148,185},
            {153,186},
            {157,187},
            {161,188},
            {166,189},
            {170,190},
            {175,191},
            {180,192},
            {185,193},
            {190,194},
            {195,195},
            {200,196},
            {206,197},
            {212,198},
            {218,199},
            {224,200},
            {230,201},
            {236,202},
            {243,203},
            {249,204},
            {256,205},
            {263,206},
            {271,207},
            {278,208},
            {286,209},
            {294,210},
            {302,211},
            {310,212},
            {319,213},
            {328,214},
            {337,215},
            {346,216},
            {356,217},
            {366,218},
            {376,219},
            {386,220},
            {397,221},
            {408,222},
            {419,223},
            {431,224},
            {443,225},
            {455,226},
            {468,227},
            {481,228},
            {494,229},
            {508,230},
            {522,231},
            {536,232},
            {551,233},
            {566,234},
            {582,235},
            {598,236},
            {615,237},
            {632,238},
            {649,239},
            {667,240},
            {686,241},
            {705,242},
            {724,243},
            {744,244},
            {765,245},
            {786,246},
            {808,247},
            {830,248},
            {853,249},
            {877,250},
            {901,251},
            {926,252},
            {952,253},
            {978,254},
            {1000,254}
        };

        private float DaliTemporaryValueDimmer = -1;

        /// <summary>
        /// Sample-mode constructor. Title is read from SelectedLamp right after Initsample, so
        /// Initsample must have set it; if not, the read throws, the catch takes over, and
        /// curcntrlindex and isSample are left at their defaults.
        /// </summary>
        public DynamicSceneSettingsColorPage()
        {
            try
            {
                InitializeComponent();

                ScreenW = 0;
                ScreenH = 0;

                // iOS builds the footer once here. At this point CurrentGroup is still null and
                // IsScene is false, so only the user and permission checks in InitUI decide
                // between Confirm and Options.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    InitUI();
                }

                Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
                Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);

                Initsample();
                Title = SelectedLamp.LampName;

                curcntrlindex = 0;
                isSample = true;
            }
            catch (Exception ex)
            {
                string messag = ex.Message;
            }
        }

        /// <summary>
        /// IsScene is stored before InitGroupOrLamp because, on iOS, InitGroupOrLamp calls InitUI,
        /// which reads it to choose the footer.
        /// </summary>
        public DynamicSceneSettingsColorPage(LampDetails LampParameter, bool Scene = false, int SceneId = 0)
        {
            try
            {
                InitializeComponent();

                IsScene = Scene;
                IdScene = SceneId;
                SelectedLamp = LampParameter;
                IconSelectedLamp = SelectedLamp.Icon;

                InitGroupOrLamp();            
            }
            catch (Exception ex)
            {
                string messag = ex.Message;
            }
        }

        /// <summary>
        /// CurrentGroup is assigned before InitGroupOrLamp so that InitUI sees a group. For a
        /// group, the limited-user and limited-permission checks do not force the Confirm footer;
        /// only IsScene does.
        /// </summary>
        public DynamicSceneSettingsColorPage(Group Group, bool Scene = false, int SceneId = 0)
        {
            try
            {
                InitializeComponent();

                IsScene = Scene;
                IdScene = SceneId;
                CurrentGroup = Group;

                // Wraps the group as a LampDetails so the rest of the page reads the name and the
                // control list through SelectedLamp, the same way for a lamp or a group. The icon
                // is set separately below.
                LampDetails Temp = new LampDetails();

                Temp.LampName = Group.Name;
                Temp.ListLampDrivers = Group.cntrlDisplayed;

                SelectedLamp = Temp;

                IconSelectedLamp = "group.png";

                InitGroupOrLamp();
            }
            catch (Exception ex)
            {
                string messag = ex.Message;
            }
        }

        /// <summary>
        /// Shared setup for the lamp and group constructors. It needs SelectedLamp and
        /// IconSelectedLamp already set, and it starts control selection at the first control with
        /// driver index 0 and type RGB.
        /// </summary>
        private void InitGroupOrLamp()
        {
            // Zeroed so that the first OnSizeAllocated with a real size differs from the stored
            // one and runs InitDraderex.
            ScreenW = 0;
            ScreenH = 0;

            if (Device.RuntimePlatform == Device.iOS)
            {
                InitUI();
            }

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);

            Title = SelectedLamp.LampName;
            // Both the portrait label and the landscape-phone label get the name, so the name
            // shows whichever layout is active.
            lblLampName.Text = lblLampNameLandPhone.Text = SelectedLamp.LampName;
            imgLamp.Source = IconSelectedLamp;

            currentdriver = 0;
            
            currentdrivertype = ControlDriver.RGB;

            curcntrlindex = 0;
        }

        /// <summary>
        /// Can be called several times with the same size. The comparison makes the layout work run
        /// once for each new size. For example, rotating from 400x800 to 800x400 stores the new
        /// size, sets LandScape to true and reruns InitDraderex.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if((width != ScreenW) || (height != ScreenH))
            {
                ScreenW = width;
                ScreenH = height;

                if (ScreenW > ScreenH)
                {
                    LandScape = true;
                }
                else
                {
                    LandScape = false;
                }

                InitDraderex();
            }
        }

        /// <summary>
        /// Builds the footer. Limited users or limited permission on a single lamp, or scene mode
        /// for anything, get a Confirm button. Everyone else gets an Options area that opens the
        /// option handler when tapped.
        /// </summary>
        private void InitUI()
        {

            try
            {
                if (((App.CurrentUser.Usertype == AppUser.Typeusr.Limited) && (CurrentGroup == null)) ||
                    ((App.CurrentConfiguration.PermissionType == NetworkInfo.Typeusr.Limited) && (CurrentGroup == null)) ||
                    (IsScene))
                {
                    // On iPhone X the two footer columns are 100 wide and the X-specific button is
                    // used. Other models collapse both columns to 0 and use btnConfirmScene.
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        FooterGridColumn1.Width = new GridLength(100);
                        FooterGridColumn2.Width = new GridLength(100);

                        btnXConfirmScene.Text = " " + AppResources.txtConfirm + " ";

                        btnXConfirmScene.IsVisible = true;
                    }
                    else
                    {
                        FooterGridColumn1.Width = new GridLength(0);
                        FooterGridColumn2.Width = new GridLength(0);

                        btnConfirmScene.Text = " " + AppResources.txtConfirm + " ";

                        btnConfirmScene.IsVisible = true;
                    }
                }
                else
                {
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        lblXOptions.IsVisible = true;
                        btnXOptions.IsVisible = true;
                        BoxXOptions.IsVisible = true;

                        FooterGridColumn1.Width = new GridLength(100);
                        FooterGridColumn2.Width = new GridLength(100);

                        lblXOptions.Text = AppResources.txtOptions;

                        // Each InitUI call adds one more tap recognizer. Android calls InitUI on
                        // every appearance, and OnDisappearing clears the box recognizers on
                        // Android, so only one is attached at a time.
                        BoxXOptions.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(async () =>
                            {
                                await btnXOption_Clicked();
                            })
                        });
                    }
                    else
                    {
                        FooterGridColumn1.Width = new GridLength(0);
                        FooterGridColumn2.Width = new GridLength(0);

                        lblOptions.IsVisible = true;
                        BoxViewOptions.IsVisible = true;
                        BoxOptions.IsVisible = true;

                        BoxOptions.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(async () =>
                            {
                                await btnOption_Clicked();
                            })
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                string messag = ex.Message;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                if (CurrentGroup == null)
                {
                    // For a single lamp, each of the three labels first gets its default text. The
                    // default is then replaced by the name of the first scene in the first
                    // driver's ListDriverScenes whose BllIdScene equals the label number.
                    for (int k = 1; k <= MAX_STATIC_SCENE_BUTTON; k++)
                    {
                        switch (k)
                        {
                            case 1: lblScene_1.Text = AppResources.txtScene_1;
                                break;
                            case 2: lblScene_2.Text = AppResources.txtScene_2;
                                break;
                            case 3: lblScene_3.Text = AppResources.txtScene_3;
                                break;
                        }

                        // A lamp with no drivers keeps the default texts. Only driver 0 is
                        // searched, and the inner break stops at the first match, so a duplicate
                        // scene id later in the list is ignored.
                        if (SelectedLamp.ListLampDrivers.Count > 0)
                        {
                            foreach (StaticScene Scene in SelectedLamp.ListLampDrivers[0].ListDriverScenes)
                            {
                                if (Scene.BllIdScene == k)
                                {
                                    switch (k)
                                    {
                                        case 1: lblScene_1.Text = Scene.BllNameScene;
                                            break;
                                        case 2: lblScene_2.Text = Scene.BllNameScene;
                                            break;
                                        case 3: lblScene_3.Text = Scene.BllNameScene;
                                            break;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Groups always show generic numbered names; the group's own stored scenes are
                    // not read here.
                    lblScene_1.Text = AppResources.txtStaticScene + " " + 1.ToString();
                    lblScene_2.Text = AppResources.txtStaticScene + " " + 2.ToString();
                    lblScene_3.Text = AppResources.txtStaticScene + " " + 3.ToString();
                }

                lblScene_4.Text = AppResources.txtScene_4_OFF;

                lblScene_5.Text = AppResources.txtOther;

                lblOptions.Text = AppResources.txtOptions.ToUpper();

                // These subscriptions pair with the removals in OnDisappearing, so the page reacts
                // to connection loss and popup results only while it is shown.
                App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;

                App.EndOperation += App_EndOperation;

                if (Device.RuntimePlatform == Device.Android)
                {
                    InitUI();
                }
            }
            catch(Exception ex)
            {
                string messag = ex.Message;
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.Bluetooth.Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;

                App.EndOperation -= App_EndOperation;

                // lblOptions recognizers are cleared on every platform. The box recognizers are
                // cleared only on Android, where InitUI adds them again on the next appearance.
                lblOptions.GestureRecognizers.Clear();

                if (Device.RuntimePlatform == Device.Android)
                {
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        BoxXOptions.GestureRecognizers.Clear();
                    }
                    else
                    {
                        BoxOptions.GestureRecognizers.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                string messag = ex.Message;
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Connection loss reruns the same initialisation that OnSizeAllocated triggers after a
        /// size change.
        /// </summary>
        private void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {  
            // The adapter event may arrive off the UI thread. InitDraderex touches views, so the
            // call is marshalled to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                InitDraderex();
            });
        }

        /// <summary>
        /// Central handler for results coming back from popups. For popup events, Data is cast to
        /// string, and a null means nothing was chosen. For EventSelectedItem, Data is cast to
        /// LampDetails.
        /// </summary>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            switch (e.Type)
            {
                case App.EnumEventType.EventInputPopup:

                    if ((string)e.Data != null)
                    {
                        // Outside scene update mode, an input result is a new lamp or group name.
                        // On success only lblLampName is refreshed from SelectedLamp; on failure
                        // an internal-error alert is shown.
                        if(IsUpdateScene == false)
                        {
                            bool res = await RenameLampGroup((string)e.Data);

                            if (res == true)
                            {
                                lblLampName.Text = SelectedLamp.LampName;                                
                            }
                            else
                            {
                                AlertPopup Popup = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                await NavigationExtension.PushPopupAsync(Navigation, Popup);
                            }
                        }
                        else
                        {
                            // In scene update mode, the input is used as a new scene name only
                            // when the rename option started the flow. Either way update mode ends
                            // after this result.
                            if(IsRenameScene == true)
                            {
                                bool resr = await RenameStaticScene((string)e.Data);

                                if(resr == false)
                                {
                                    AlertPopup Popup = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                    await NavigationExtension.PushPopupAsync(Navigation, Popup);
                                }
                            }
                            IsUpdateScene = false;
                        }
                    }

                    break;

                case App.EnumEventType.EventMenuPopup:

                    if ((string)e.Data != null)
                    {
                        OptionMenuSelection((string)e.Data);
                    }

                    break;

                case App.EnumEventType.EventSelectedItem:
                    // Opens the single-lamp control page modally for the LampDetails carried by
                    // the event.
                    await Navigation.PushModalAsync(new LampsControl((LampDetails)e.Data));
                    break;

                case App.EnumEventType.EventScenePopup:

                    if ((string)e.Data != null)
                    {
                        // In update mode, the chosen scene name is kept and an input popup opens,
                        // prefilled with it. Its answer comes back here as EventInputPopup.
                        if (IsUpdateScene == true)
                        {
                            NameSceneToUpdate = (string)e.Data;
                            InputPopup Popup = new InputPopup(AppResources.txtMenuRenameScene, NameSceneToUpdate, true);
                            await NavigationExtension.PushPopupAsync(Navigation, Popup);
                        }
                        else
                        {
                            // Outside update mode, the stored-scene entry opens the stored-scene
                            // popup, and any other name is played as a scene with the flag false.
                            if ((string)e.Data == AppResources.txtStoredScene)
                            {
                                StaticSceneSettingsPopup Popup = new StaticSceneSettingsPopup(SelectedLamp, false, false, true);
                                await NavigationExtension.PushPopupAsync(Navigation, Popup);
                            }
                            else
                            {
                                PlayStasticScene((string)e.Data, false);
                            }
                        }

                        // Any non-null scene choice sets the fourth scene label back from ON to
                        // OFF.
                        if (lblScene_4.Text == AppResources.txtScene_4_ON)
                        {
                            lblScene_4.Text = AppResources.txtScene_4_OFF;
                        }
                    }

                    break;

                case App.EnumEventType.EventSceneStoredPopup:

                    if ((string)e.Data != null)
                    {
                        // A choice from the stored-scene popup is played with the flag true,
                        // unlike a direct scene-popup choice.
                        PlayStasticScene((string)e.Data, true);
                    }

                    break;
            }
        }

        /// <summary>
        /// Menu entries are matched against localized resource strings, so the menu popup must send
        /// exactly these texts. The select-lamp branch reads CurrentGroup, which is set only when
        /// the page was opened for a group.
        /// </summary>
        private async void OptionMenuSelection(string MenuMode)
        {   
            if(MenuMode == AppResources.txtMenuSelectLamp)
            {
                // A group with exactly one lamp skips the selection popup. Every driver of that
                // lamp has its values set to -1, and then the lamp is sent as an
                // EventSelectedItem.
                if(CurrentGroup.GetLampsInGroup().Count == 1)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);

                    for (int i = 0; i < CurrentGroup.GetLampsInGroup()[0].ListLampDrivers.Count; i++)
                    {
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].WhiteValue = -1;  // imposto a -1 il valore in modo da leggere dal bt
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].RedValue = -1;    // imposto a -1 il valore in modo da leggere dal bt
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].GreenValue = -1;  // imposto a -1 il valore in modo da leggere dal bt
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].BlueValue = -1;   // imposto a -1 il valore in modo da leggere dal bt

                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].BllWhiteValue = -1;  // imposto a -1 il valore in modo da leggere dal bt
                    }
                    Event.Data = CurrentGroup.GetLampsInGroup()[0];
                    App.RaiseEvent(this, Event);
                }
                else
                {
                    // With zero or several lamps, the choice is left to a popup that receives the
                    // group id.
                    SingleLampSettingsPopup Popup = new SingleLampSettingsPopup(CurrentGroup.Id);
                    await NavigationExtension.PushPopupAsync(Navigation, Popup);
                }
            }
            else if(MenuMode == AppResources.txtMenuSaveScene)
            {
                // Saving and renaming open the same scene popup. They differ only in
                // IsRenameScene, which App_EndOperation checks when the name input returns.
                IsUpdateScene = true;
                IsRenameScene = false;
                StaticSceneSettingsPopup Popup = new StaticSceneSettingsPopup(SelectedLamp, false, false, false);
                await NavigationExtension.PushPopupAsync(Navigation, Popup);
            }
            else if(MenuMode == AppResources.txtMenuRenameScene)
            {
                IsUpdateScene = true;
                IsRenameScene = true;
                StaticSceneSettingsPopup Popup = new StaticSceneSettingsPopup(SelectedLamp, false, false, false);
                await NavigationExtension.PushPopupAsync(Navigation, Popup);
            }
            else if (MenuMode == AppResources.txtMenuRenameLamp)
            {
                InputPopup Popup = new InputPopup(AppResources.txtMenuRenameLamp, SelectedLamp.LampName, false);
                await NavigationExtension.PushPopupAsync(Navigation, Popup);
            }
            else if(MenuMode == AppResources.txtMenuRenameGroup)
            {
                InputPopup Popup = new InputPopup(AppResources.txtMenuRenameGroup, SelectedLamp.LampName, false);
                await NavigationExtension.PushPopupAsync(Navigation, Popup);
            }
            else if (MenuMode == AppResources.txtMenuDelete)
            {
                // Deletion asks for confirmation first. If DeleteLamp reports failure, an alert is
                // shown; if it succeeds, the page closes itself with PopModalAsync.
                bool result = await DisplayAlert(AppResources.txtAttention, string.Format(AppResources.txtConfirmDelete), AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                if (result == true)
                {
                    bool res = await DeleteLamp();

                    if (res == false)
                    {
                        AlertPopup Popup = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                        await NavigationExtension.PushPopupAsync(Navigation, Popup);
                    }
                    else
                    {
                        await Navigation.PopModalAsync();
                    }
                }
            }   

        }

        /// <summary>
        /// Maps scene 1 to 15 onto consecutive strings from "065" to "079"; for example, SceneId 3
        /// gives "067". Any other id, including 0 or a negative number, falls through and returns
        /// an empty string.
        /// </summary>
        public string GetDaliSetStaticSceneValue(int SceneId)
        {
            try
            {
                switch (SceneId)
                {
                    case 1: return "065";
                    case 2: return "066";
                    case 3: return "067";
                    case 4: return "068";
                    case 5: return "069";
                    case 6: return "070";
                    case 7: return "071";
                    case 8: return "072";
                    case 9: return "073";
                    case 10: return "074";
                    case 11: return "075";
                    case 12: return "076";
                    case 13: return "077";
                    case 14: return "078";
                    case 15: return "079";
                }
            }
            catch (Exception ex)
            {
                string messag = ex.Message;
            }

            return "";
        }

        /// <summary>
        /// Maps scene 1 to 10 onto consecutive strings from "017" to "026"; for example, SceneId 10
        /// gives "026". Ids 11 to 15, which the set method accepts, return an empty string here, as
        /// does any other value.
        /// </summary>
        public string GetDaliRecallStaticSceneValue(int SceneId)
        {
            try
            {
                switch (SceneId)
                {
                    case 1: return "017";
                    case 2: return "018";
                    case 3: return "019";
                    case 4: return "020";
                    case 5: return "021";
                    case 6: return "022";
                    case 7: return "023";
                    case 8: return "024";
                    case 9: return "025";
                    case 10: return "026";
                }
            }
            catch (Exception ex)
            {
                string messag = ex.Message;
            }

            return "";
        }
    }
}
