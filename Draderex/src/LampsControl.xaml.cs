/*
 * Runs the lamp control page for a single lamp, a group or a sample lamp, and handles the menu and
 * popup flows for scenes, renaming and deleting. A constructor fills SelectedLamp (a group is
 * wrapped in a LampDetails), and the first size allocation calls InitApplication. OnAppearing sets
 * the scene labels and subscribes to Bluetooth connection loss and to App.EndOperation;
 * OnDisappearing unsubscribes. Popups report back through App_EndOperation, and the IsUpdateScene
 * and IsRenameScene flags set in OptionMenuSelection decide what a returned text means.
 * GetDaliSetStaticSceneValue and GetDaliRecallStaticSceneValue map scene IDs 1 to 10 to fixed
 * three-digit code strings.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.BLE.Abstractions.Contracts;
using System.Net.Http;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using ZXing.OneD;
using System.Text.RegularExpressions;


namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LampsControl : ContentPage
    {
        int RadiusDivisor = 5;
        float maxangle = 5f;//Barrel Divider
        
        SKColor arccolor = new SKColor(255, 255, 255, 255);
        int SelectorDivisor = 4;
        
         int wwangle = 4; // white warm radial divider, to avoid a full circle
        double spacerow = 2;

        private int CONNECTION_ATTEMPTS_MAX = 6;
        private App.EndOperationEventArgs Event;       
        private SKCanvas CurrentCanvas;
        private bool isStrartIntialization = false;
        private double ScreenW;
        private double ScreenH;
        private LampDetails SelectedLamp = null;
        private string IconSelectedLamp;
        /// <summary>
        /// Page-level lists of custom controls; lstControlsPendingData is kept apart from
        /// lstCustomControls.
        /// </summary>
        private List<ICUstomControl> lstCustomControls = new List<ICUstomControl>();
        private List<ICUstomControl> lstControlsPendingData = new List<ICUstomControl>();
        private float maxsize;
        private float maxradius;
        private bool timerrunning;
        int ManageExceptionGroup_White = 255;
        int ManageExceptionGroup_Red = 255;
        int ManageExceptionGroup_Green = 255;
        int ManageExceptionGroup_Blue = 255;
        private bool LandScape = false;
        private SKPoint Center;
        private SKPoint Center2;
        private float CircleDistance;
        private bool bRetryConnection = false;
        private int RetryConnectionCount = 0;
        /// <summary>
        /// Upper bound of the scene-label loop in OnAppearing; the loop's switch has one case for
        /// each of the three labels lblScene_1 to lblScene_3.
        /// </summary>
        private int MAX_STATIC_SCENE_BUTTON = 3;
        /// <summary>
        /// Scene name picked in the scene popup while IsUpdateScene is set, kept here until the
        /// rename input comes back through App_EndOperation.
        /// </summary>
        private string NameSceneToUpdate = "";
        public bool isSample = false;
        ControlDriver currentdrivertype;
        int curcntrlindex;
        int currentdriver;
        int currentdriver2;
        /// <summary>
        /// Null for a single lamp or the sample; set only by the Group constructor. OnAppearing and
        /// the options visibility check use this to choose lamp or group behaviour.
        /// </summary>
        Group CurrentGroup = null;
        /// <summary>
        /// Set by the save and rename scene menu entries and cleared after the input popup result
        /// is handled. While true, a scene popup result opens a rename input, and an input result
        /// is taken as a scene name rather than a lamp or group name.
        /// </summary>
        private bool IsUpdateScene;
        /// <summary>
        /// Read only while IsUpdateScene is true: true sends the input text to RenameStaticScene,
        /// false sends it to SaveStaticScene.
        /// </summary>
        private bool IsRenameScene;
       

        #region Retrieve CRI

        /// <summary>
        /// Two-column lookup of integer pairs. The first column rises from 0 to 1000 and the second
        /// from 0 to 254. The last two rows, 978 and 1000, both give 254.
        /// </summary>
        int[,] DaliLinearTable = new int[,] { { 0, 0 }, { 1, 1 }, { 2, 27 }, { 3, 42 }, { 4, 53 }, { 5, 61 }, { 6, 68 }, { 7, 73 }, { 8, 78 }, { 9, 83 }, { 10, 87 }, { 11, 90 }, { 12, 93 }, { 13, 96 }, { 14, 99 }, { 15, 101 }, { 16, 104 }, { 17, 106 }, { 18, 108 }, { 19, 110 }, { 20, 112 }, { 21, 114 }, { 22, 116 }, { 23, 117 }, { 24, 119 }, { 25, 120 }, { 26, 121 }, { 27, 123 }, { 28, 124 }, { 29, 125 }, { 30, 127 }, { 31, 128 }, { 32, 129 }, { 33, 130 }, { 34, 131 }, { 35, 132 }, { 36, 133 }, { 37, 134 }, { 38, 135 }, { 39, 136 }, { 40, 137 }, { 41, 138 }, { 42, 139 }, { 43, 140 }, { 44, 141 }, { 45, 142 }, { 47, 143 }, { 48, 144 }, { 50, 145 }, { 51, 146 }, { 53, 147 }, { 54, 148 }, { 55, 149 }, { 57, 150 }, { 59, 151 }, { 60, 152 }, { 62, 153 }, { 64, 154 }, { 65, 155 }, { 67, 156 }, { 69, 157 }, { 71, 158 }, { 73, 159 }, { 75, 160 }, { 77, 161 }, { 79, 162 }, { 81, 163 }, { 84, 164 }, { 86, 165 }, { 88, 166 }, { 91, 167 }, { 93, 168 }, { 96, 169 }, { 98, 170 }, { 101, 171 }, { 104, 172 }, { 107, 173 }, { 110, 174 }, { 113, 175 }, { 116, 176 }, { 119, 177 }, { 123, 178 }, { 126, 179 }, { 129, 180 }, { 133, 181 }, { 137, 182 }, { 141, 183 }, { 144, 184 }, { 148, 185 }, { 153, 186 }, { 157, 187 }, { 161, 188 }, { 166, 189 }, { 170, 190 }, { 175, 191 }, { 180, 192 }, { 185, 193 }, { 190, 194 }, { 195, 195 }, { 200, 196 }, { 206, 197 }, { 212, 198 }, { 218, 199 }, { 224, 200 }, { 230, 201 }, { 236, 202 }, { 243, 203 }, { 249, 204 }, { 256, 205 }, { 263, 206 }, { 271, 207 }, { 278, 208 }, { 286, 209 }, { 294, 210 }, { 302, 211 }, { 310, 212 }, { 319, 213 }, { 328, 214 }, { 337, 215 }, { 346, 216 }, { 356, 217 }, { 366, 218 }, { 376, 219 }, { 386, 220 }, { 397, 221 }, { 408, 222 }, { 419, 223 }, { 431, 224 }, { 443, 225 }, { 455, 226 }, { 468, 227 }, { 481, 228 }, { 494, 229 }, { 508, 230 }, { 522, 231 }, { 536, 232 }, { 551, 233 }, { 566, 234 }, { 582, 235 }, { 598, 236 }, { 615, 237 }, { 632, 238 }, { 649, 239 }, { 667, 240 }, { 686, 241 }, { 705, 242 }, { 724, 243 }, { 744, 244 }, { 765, 245 }, { 786, 246 }, { 808, 247 }, { 830, 248 }, { 853, 249 }, { 877, 250 }, { 901, 251 }, { 926, 252 }, { 952, 253 }, { 978, 254 }, { 1000, 254 } };
        private float DaliTemporaryValueTw=0;//[0-1]
        private float DaliTemporaryValueDimmer = -1;//[0-1]
        decimal Rest;
        #endregion


        #region  Constructor
        /// <summary>
        /// Parameterless constructor for the sample page. Initsample must set SelectedLamp before
        /// the Title line reads its name. Any exception is swallowed, so the page can still be
        /// built without a title.
        /// </summary>
        public LampsControl()
        {
            try
            {
                InitializeComponent();
                ScreenW = 0;
                ScreenH = 0;
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                // On iOS the options tap is attached here once. On Android it is attached in
                // OnAppearing instead, since OnDisappearing clears the recognizers on non-iOS
                // platforms.
                if (Device.RuntimePlatform == "iOS")
                {
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        BoxXOptions.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(async () => await btnXOption_Clicked())
                        }); ;
                    }
                    else
                    {
                        BoxOptions.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(async () => await btnOption_Clicked())
                        }); ;
                    }
                }


                Initsample();
                this.Title = SelectedLamp.LampName;
                curcntrlindex = 0;
                isSample = true;
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Opens the page for one lamp. SelectedLamp and IconSelectedLamp must be set before
        /// InitGroupOrLamp, which reads both for the title, labels and image.
        /// </summary>
        public LampsControl(LampDetails LampParameter)
        {
            try
            {
                InitializeComponent();
                SelectedLamp = LampParameter;
                IconSelectedLamp = SelectedLamp.Icon;
                InitGroupOrLamp();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens the page for a group by wrapping it in a new LampDetails. The group name becomes
        /// LampName and cntrlDisplayed becomes the driver list, so the rest of the page can treat
        /// it like a lamp. CurrentGroup stays set to mark group mode.
        /// </summary>
        public LampsControl(Group Group)
        {
            try
            {
                InitializeComponent();
                CurrentGroup = Group;
                LampDetails Lamp = new LampDetails();
                Lamp.LampName = Group.Name;
                Lamp.ListLampDrivers = Group.cntrlDisplayed;
                SelectedLamp = Lamp;
                IconSelectedLamp = "group.png";
                InitGroupOrLamp();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Shared setup for the lamp and group constructors. Resetting ScreenW and ScreenH to 0
        /// ensures that the first real OnSizeAllocated call differs in both dimensions and triggers
        /// InitApplication. The selection starts at driver 0, type RGB, control index 0.
        /// </summary>
        private void InitGroupOrLamp()
        {
            ScreenW = 0;
            ScreenH = 0;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            if (Device.RuntimePlatform == "iOS")
            {
                if (App.IosModel == App.ModelsIos.Iphone_X)
                {
                    BoxXOptions.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () => await btnXOption_Clicked())
                    }); ;
                }
                else
                {
                    BoxOptions.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(async () => await btnOption_Clicked())
                    }); ;
                }
            }

            this.Title = SelectedLamp.LampName;
            lblLampName.Text = lblLampNameLandPhone.Text = SelectedLamp.LampName;
            imgLamp.Source = IconSelectedLamp;
            currentdriver = 0;
            currentdrivertype = ControlDriver.RGB;
            curcntrlindex = 0;
        }
        #endregion

        #region Screenrotation
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Reinitialises only when both width and height differ from the stored values. For
            // example, rotating from 360x640 to 640x360 passes and sets LandScape true. A change
            // in only one dimension leaves the layout as it is.
            if (width != ScreenW && height != ScreenH)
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

                // Rebuilds the page for the new size and orientation. It runs on every qualifying
                // rotation, not only the first allocation.
                InitApplication();
            }
        }


        #endregion



        #region OnAppearing-Disappearing
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // For a single lamp, each of the three labels starts with its resource text. It is
                // then replaced by the name of the first scene in the first driver's
                // ListDriverScenes whose BllIdScene equals the label number. Lamps with no drivers
                // keep the resource texts.
                if (CurrentGroup == null)
                {
                    for (int iScene = 1; iScene <= MAX_STATIC_SCENE_BUTTON; iScene++)
                    {
                        switch (iScene)
                        {
                            case 1:
                                lblScene_1.Text = AppResources.txtScene_1;
                                break;
                            case 2:
                                lblScene_2.Text = AppResources.txtScene_2;
                                break;
                            case 3:
                                lblScene_3.Text = AppResources.txtScene_3;
                                break;
                        }
                        if (SelectedLamp.ListLampDrivers.Count > 0)
                        {
                            foreach (StaticScene Scene in SelectedLamp.ListLampDrivers[0].ListDriverScenes)
                            {
                                if (Scene.BllIdScene == iScene)
                                {
                                    switch (iScene)
                                    {
                                        case 1:
                                            lblScene_1.Text = Scene.BllNameScene;
                                            break;
                                        case 2:
                                            lblScene_2.Text = Scene.BllNameScene;
                                            break;
                                        case 3:
                                            lblScene_3.Text = Scene.BllNameScene;
                                            break;
                                    }
                                    // Stops at the first matching scene, so a later scene with the
                                    // same ID does not override the label.
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Groups get generic numbered labels, for example the txtStaticScene text
                    // followed by " 2", instead of stored scene names.
                    lblScene_1.Text = AppResources.txtStaticScene + " " + 1.ToString();
                    lblScene_2.Text = AppResources.txtStaticScene + " " + 2.ToString();
                    lblScene_3.Text = AppResources.txtStaticScene + " " + 3.ToString();
                }

                lblScene_4.Text = AppResources.txtScene_4_OFF;
                lblScene_5.Text = AppResources.txtOther;
                lblOptions.Text = AppResources.txtOptions.ToUpper();

                // These two subscriptions are removed in OnDisappearing. Keeping the pair balanced
                // prevents handlers from piling up when the page appears again.
                App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                App.EndOperation += App_EndOperation;
                //Controllo che utente sia limited e ci sia la configurazione anche 
                if ((App.CurrentUser.Usertype == AppUser.Typeusr.Limited && CurrentGroup == null) || (App.CurrentConfiguration.PermissionType == NetworkInfo.Typeusr.Limited && CurrentGroup == null))
                {
                    // Hides the options only for a single lamp when either the user or the current
                    // configuration is Limited. Group pages always fall through to the branch that
                    // shows the options.
                    lblOptions.IsVisible = false;
                    BoxViewOptions.IsVisible = false;
                }
                else
                {
                    // iPhone X uses the separate X options button in two 100-wide footer columns.
                    // Other devices collapse those columns to width 0 and show the regular options
                    // box.
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        lblXOptions.IsVisible = true;
                        btnXOptions.IsVisible = true;
                        FooterGridColumn1.Width = 100;
                        FooterGridColumn2.Width = 100;
                        lblXOptions.Text = AppResources.txtOptions;
                    }
                    else
                    {
                        FooterGridColumn1.Width = 0;
                        FooterGridColumn2.Width = 0;
                        lblOptions.IsVisible = true;
                        BoxViewOptions.IsVisible = true;
                        if (Device.RuntimePlatform == "Android")
                        {
                            // Android attaches the options tap on every appearance. OnDisappearing
                            // clears it again on non-iOS platforms, so only one recognizer is
                            // active at a time.
                            BoxOptions.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command(async () => await btnOption_Clicked())
                            }); ;
                        }
                    }
                }
            }
            catch (Exception ex)
            { }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.Bluetooth.Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
                App.EndOperation -= App_EndOperation;
                // The clear runs only off iOS, where OnAppearing adds the tap each time. The iOS
                // recognizers added once in the constructor are left in place.
                if (Device.RuntimePlatform != "iOS")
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
            }
            // Called after the try block, so the base handler runs even if unsubscribing or
            // clearing throws.
            base.OnDisappearing();
        }
        #endregion


        /// <summary>
        /// Rebuilds the page after a Bluetooth connection loss. InitApplication is queued through
        /// BeginInvokeOnMainThread because it changes the UI.
        /// </summary>
        private void OnDeviceConnectionLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                InitApplication();


            });
        }


        #region PopupCallbacks
        /// <summary>
        /// Single dispatcher for results raised through App.EndOperation by this page's popups. A
        /// null Data means the popup returned nothing, and that case is ignored.
        /// </summary>
        async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            switch (e.Type)
            {
                case App.EnumEventType.EventInputPopup:
                    if ((string)e.Data != null)
                    {
                        // When IsUpdateScene is false, the text is a new lamp or group name. On
                        // success, only the portrait label is refreshed from SelectedLamp.
                        if (!IsUpdateScene)
                        {
                            if (await RenameLampGroup((string)e.Data))
                            {
                                lblLampName.Text = SelectedLamp.LampName;
                            }
                            else
                            {
                                AlertPopup popup = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                await Navigation.PushPopupAsync(popup, true);
                            }

                        }
                        else
                        {
                            // Scene flow: the save or rename menu sets the flags, the scene popup
                            // picks a scene, and its result opens this input. IsUpdateScene is
                            // cleared here after either outcome, so the next input result is read
                            // as a lamp or group rename.
                            if (IsRenameScene)
                            {
                                if (!await RenameStaticScene((string)e.Data))
                                {
                                    AlertPopup popup = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                    await Navigation.PushPopupAsync(popup, true);

                                }
                            }
                            else
                            {
                                if (!await SaveStaticScene((string)e.Data))
                                {
                                    AlertPopup popup = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                    await Navigation.PushPopupAsync(popup, true);
                                }
                            }
                            IsUpdateScene = false;
                        }
                    }
                    break;
                case App.EnumEventType.EventMenuPopup:
                    {
                        if ((string)e.Data != null)
                            OptionMenuSelection((string)e.Data);
                    }
                    break;
                case App.EnumEventType.EventSelectedItem:
                    {
                        // Also reached from OptionMenuSelection when a group holds exactly one
                        // lamp. That lamp is opened in a new modal LampsControl.
                        await this.Navigation.PushModalAsync(new LampsControl((LampDetails)e.Data));
                    }
                    break;
                case App.EnumEventType.EventScenePopup:
                    {

                        if ((string)e.Data != null)
                        {
                            // While a save or rename is in progress, the picked scene name is
                            // stored and an input popup opens with that name as its starting text.
                            // Otherwise the choice either opens the stored-scene submenu or plays
                            // the scene directly.
                            if (IsUpdateScene)
                            {
                                NameSceneToUpdate = (string)e.Data;
                                InputPopup popup = new InputPopup(AppResources.txtMenuRenameScene,NameSceneToUpdate,true);
                                await Navigation.PushPopupAsync(popup, true);
                            }
                            else
                            {

                                if ((string)e.Data == AppResources.txtStoredScene) //Sottomenu of stored scene
                                {
                                    StaticSceneSettingsPopup popup = new StaticSceneSettingsPopup(SelectedLamp, false, false, true);
                                    await Navigation.PushPopupAsync(popup, true);
                                }
                                else
                                {
                                    PlayStasticScene((string)e.Data, false);
                                }
                            }

                            // Any scene popup result resets the fourth button label from its ON
                            // text back to OFF.
                            if (lblScene_4.Text == AppResources.txtScene_4_ON)
                                lblScene_4.Text = AppResources.txtScene_4_OFF;
                        }
                    }
                    break;
                case App.EnumEventType.EventSceneStoredPopup:
                    {
                        if ((string)e.Data != null)
                        {
                            // A choice from the stored-scene submenu plays the scene with the
                            // second argument true, unlike the direct play above, which passes
                            // false.
                            PlayStasticScene((string)e.Data, true);
                        }
                    }
                    break;

            }
        }



        /// <summary>
        /// Acts on the text of the chosen options menu entry, compared against resource strings.
        /// Most branches open a popup whose result comes back later through App_EndOperation.
        /// </summary>
        private async void OptionMenuSelection(string MenuMode)//Operation type
        {
            if (MenuMode == AppResources.txtMenuSelectLamp)
            {
                // Reads CurrentGroup, so this entry applies only in group mode. With exactly one
                // lamp, each of that lamp's drivers gets its white, red, green, blue and Bll white
                // values set to -1. The lamp is then sent as EventSelectedItem, which
                // App_EndOperation handles by pushing it on a new page. With more lamps, a
                // selection popup opens instead.
                if (CurrentGroup.GetLampsInGroup().Count == 1)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                    for (int k = 0; k < CurrentGroup.GetLampsInGroup()[0].ListLampDrivers.Count; k++)
                    {
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[k].WhiteValue = -1;
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[k].RedValue = -1;
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[k].GreenValue = -1;
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[k].BlueValue = -1;
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[k].BllWhiteValue = -1;
                    }
                    Event.Data = CurrentGroup.GetLampsInGroup()[0];
                    App.RaiseEvent(this, Event);
                }
                else
                {
                    SingleLampSettingsPopup popup = new SingleLampSettingsPopup(CurrentGroup.Id);
                    await Navigation.PushPopupAsync(popup, true);
                }
            }
            else if (MenuMode == AppResources.txtMenuSaveScene)
            {
                // Save and rename differ only in IsRenameScene; both open the same scene popup.
                // The flags must be set before the popup returns, because App_EndOperation reads
                // them.
                IsUpdateScene = true;
                IsRenameScene = false;
                StaticSceneSettingsPopup popup = new StaticSceneSettingsPopup(SelectedLamp, false, false,false);
                await Navigation.PushPopupAsync(popup, true);
            }
            else if (MenuMode == AppResources.txtMenuRenameScene)
            {
                IsUpdateScene = true;
                IsRenameScene = true;
                StaticSceneSettingsPopup popup = new StaticSceneSettingsPopup(SelectedLamp, false, false, false);
                await Navigation.PushPopupAsync(popup, true);
            }
            else if (MenuMode == AppResources.txtMenuRenameLamp)
            {
                // Clearing IsUpdateScene sends the coming input text to RenameLampGroup. The same
                // method handles the group rename branch below.
                IsUpdateScene = false;
                InputPopup popup = new InputPopup(AppResources.txtMenuRenameLamp, SelectedLamp.LampName, false);
                await Navigation.PushPopupAsync(popup, true);
            }
            else if (MenuMode == AppResources.txtMenuRenameGroup)
            {
                IsUpdateScene = false;
                InputPopup popup = new InputPopup(AppResources.txtMenuRenameGroup, SelectedLamp.LampName, false);
                await Navigation.PushPopupAsync(popup, true);
            }

            else if (MenuMode == AppResources.txtMenuDelete)
            {
                // The delete runs only after confirmation. On success the modal page is popped; on
                // failure an alert is shown and the page stays open.
                var resultdelete = await DisplayAlert(AppResources.txtAttention, string.Format(AppResources.txtConfirmDelete), AppResources.txtConfirm, AppResources.txtCancel.ToUpper());

                if (resultdelete == true)
                {
                    if (await DeleteLamp())
                    {
                        await this.Navigation.PopModalAsync();
                    }
                    else
                    {
                        AlertPopup popup = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                        await Navigation.PushPopupAsync(popup, true);
                    }

                }
            }
        }
        #endregion



        /// <summary>
        /// Maps scene IDs 1 to 10 to zero-padded three-digit strings, counting up from "065". For
        /// example, ID 3 returns "067" and ID 10 returns "074". Any other ID gets the empty string
        /// after the switch.
        /// </summary>
        public string GetDaliSetStaticSceneValue(int SceneId)
        {
            try
            {
                switch (SceneId)
                {
                    case 1:
                        return "065";
                    case 2:
                        return "066";
                    case 3:
                        return "067";
                    case 4:
                        return "068";
                    case 5:
                        return "069";
                    case 6:
                        return "070";
                    case 7:
                        return "071";
                    case 8:
                        return "072";
                    case 9:
                        return "073";
                    case 10:
                        return "074";
                }
            }
            catch (Exception ex)
            {

            }
            return "";
        }


        /// <summary>
        /// Same shape as GetDaliSetStaticSceneValue, but it counts up from "017": ID 1 returns
        /// "017" and ID 10 returns "026". IDs outside 1 to 10 return the empty string.
        /// </summary>
        public string GetDaliRecallStaticSceneValue(int SceneId)
        {
            //On dali SceneWithoutFade code range is  (1 ... 16) + 16 = (17 ... 32). 


            try
            {
                switch (SceneId)
                {
                    case 1:
                        return "017";
                    case 2:
                        return "018";
                    case 3:
                        return "019";
                    case 4:
                        return "020";
                    case 5:
                        return "021";
                    case 6:
                        return "022";
                    case 7:
                        return "023";
                    case 8:
                        return "024";
                    case 9:
                        return "025";
                    case 10:
                        return "026";
                }
            }
            catch (Exception ex)
            {

            }
            return "";
        }
    }
}
