/*
 * Backs a Xamarin.Forms page that shows one lamp or one group of lamps and drives its static
 * scenes, renames and deletes from popups. Each constructor fills SelectedLamp and related fields;
 * the lamp and group constructors then call InitGroupOrLamp, while the parameterless one calls
 * Initsample. Drawing and connection state are built later by InitApplication, which runs from
 * OnSizeAllocated and again after a Bluetooth connection is lost. While the page is visible it
 * listens to App.EndOperation. App_EndOperation routes each popup result by event type and by the
 * IsUpdateScene and IsRenameScene flags that OptionMenuSelection sets before it opens a popup. The
 * two Dali helpers map scene numbers 1 to 10 to fixed three-digit strings.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using UXDivers.Artina.Shared;



namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
         

       
        private int RadiusDivisor = 5;
       
        private float maxangle = 5;
       
        private SKColor arccolor = new SKColor(255, 255, 255, 255);
       
        private int SelectorDivisor = 4;
        
        private int wwangle = 4;
       
        private double spacerow = 2;
       
        private int CONNECTION_ATTEMPTS_MAX = 6;
       
        List<ICUstomControl> lstCustomControls = new List<ICUstomControl>();
       
        /// <summary>
        /// Kept apart from lstCustomControls; both lists start empty and nothing shown here adds to
        /// either.
        /// </summary>
        List<ICUstomControl> lstControlsPendingData = new List<ICUstomControl>();
       
        /// <summary>
        /// Set by OptionMenuSelection when a group holds exactly one lamp, then passed to
        /// App.RaiseEvent. The page handles that event itself in App_EndOperation.
        /// </summary>
        private App.EndOperationEventArgs Event;
       
        private SKCanvas CurrentCanvas;
       
        private bool isStrartIntialization = false;       
        
        /// <summary>
        /// ScreenW and ScreenH hold the last size OnSizeAllocated accepted. Every constructor
        /// resets them to 0 so that the first real allocation counts as a change.
        /// </summary>
        private double ScreenW;
      
        private double ScreenH;
       
        private LampDetails SelectedLamp;
       
        private string IconSelectedLamp;
       
        private float maxsize;
      
        private float maxradius;
      
        private bool timerrunning;
      
        private bool LandScape;

        private int ManageExceptionGroup_White = 255;
       
        private int ManageExceptionGroup_Red = 255;
       
        private int ManageExceptionGroup_Green = 255;
       
        private int ManageExceptionGroup_Blue = 255;

        private SKPoint Center;
       
        private SKPoint Center2;
       
        private float CircleDistance;
       
        private bool bRetryConnection;
       
        private int RetryConnectionCount;
        
        /// <summary>
        /// Only the parameterless constructor sets this to true; the other constructors leave it
        /// false.
        /// </summary>
        public bool isSample;

        private int MAX_STATIC_SCENE_BUTTON = 3;
        
        private ControlDriver currentdrivertype;
       
        private int curcntrlindex;
       
        private int currentdriver;
       
        private int currentdriver2;

      
        /// <summary>
        /// Non-null only when the Group constructor built the page. OnAppearing uses it to choose
        /// generic scene labels and to skip the user-permission checks. OptionMenuSelection expects
        /// it to be set when the select-lamp entry is chosen.
        /// </summary>
        private Group CurrentGroup;
       
        /// <summary>
        /// True from the moment the save or rename scene menu entry is chosen until
        /// App_EndOperation handles the resulting name input. It tells the input-popup branch to
        /// treat the text as a scene name rather than a lamp or group name.
        /// </summary>
        private bool IsUpdateScene;

        /// <summary>
        /// Only meaningful while IsUpdateScene is true: true means rename the chosen scene, false
        /// means save the current state as a scene.
        /// </summary>
        private bool IsRenameScene;
        
        /// <summary>
        /// Scene name picked in the scene popup during an update. It is also the starting text of
        /// the rename input popup.
        /// </summary>
        private string NameSceneToUpdate = "";
        
        private decimal Rest;
       
        /// <summary>
        /// Two-column table of integer pairs. The first column rises from 0 to 1000 with gaps, and
        /// the second never decreases, running from 0 to 254, so the last two rows share 254.
        /// </summary>
        private int[,] DaliLinearTable =
        {
            { 0, 0 },
            { 1, 1 },
            { 2, 27 },
            { 3, 42 },
            { 4, 53 },
            { 5, 61 },
            { 6, 68 },
            { 7, 73 },
            { 8, 78 },
            { 9, 83 },
            { 10, 87 },
            { 11, 90 },
            { 12, 93 },
            { 13, 96 },
            { 14, 99 },
            { 15, 101 },
            { 16, 104 },
            { 17, 106 },
            { 18, 108 },
            { 19, 110 },
            { 20, 112 },
            { 21, 114 },
            { 22, 116 },
            { 23, 117 },
            { 24, 119 },
            { 25, 120 },
            { 26, 121 },
            { 27, 123 },
            { 28, 124 },
            { 29, 125 },
            { 30, 127 },
            { 31, 128 },
            { 32, 129 },
            { 33, 130 },
            { 34, 131 },
            { 35, 132 },
            { 36, 133 },
            { 37, 134 },
            { 38, 135 },
            { 39, 136 },
            { 40, 137 },
            { 41, 138 },
            { 42, 139 },
            { 43, 140 },
            { 44, 141 },
            { 45, 142 },
            { 47, 143 },
            { 48, 144 },
            { 50, 145 },
            { 51, 146 },
            { 53, 147 },
            { 54, 148 },
            { 55, 149 },
            { 57, 150 },
            { 59, 151 },
            { 60, 152 },
            { 62, 153 },
            { 64, 154 },
            { 65, 155 },
            { 67, 156 },
            { 69, 157 },
            { 71, 158 },
            { 73, 159 },
            { 75, 160 },
            { 77, 161 },
            { 79, 162 },
            { 81, 163 },
            { 84, 164 },
            { 86, 165 },
            { 88, 166 },
            { 91, 167 },
            { 93, 168 },
            { 96, 169 },
            { 98, 170 },
            { 101, 171 },
            { 104, 172 },
            { 107, 173 },
            { 110, 174 },
            { 113, 175 },
            { 116, 176 },
            { 119, 177 },
            { 123, 178 },
            { 126, 179 },
            { 129, 180 },
            { 133, 181 },
            { 137, 182 },
            { 141, 183 },
            { 144, 184 },
            { 148, 185 },
            { 153, 186 },
            { 157, 187 },
            { 161, 188 },
            { 166, 189 },
            { 170, 190 },
            { 175, 191 },
            { 180, 192 },
            { 185, 193 },
            { 190, 194 },
            { 195, 195 },
            { 200, 196 },
            { 206, 197 },
            { 212, 198 },
            { 218, 199 },
            { 224, 200 },
            { 230, 201 },
            { 236, 202 },
            { 243, 203 },
            { 249, 204 },
            { 256, 205 },
            { 263, 206 },
            { 271, 207 },
            { 278, 208 },
            { 286, 209 },
            { 294, 210 },
            { 302, 211 },
            { 310, 212 },
            { 319, 213 },
            { 328, 214 },
            { 337, 215 },
            { 346, 216 },
            { 356, 217 },
            { 366, 218 },
            { 376, 219 },
            { 386, 220 },
            { 397, 221 },
            { 408, 222 },
            { 419, 223 },
            { 431, 224 },
            { 443, 225 },
            { 455, 226 },
            { 468, 227 },
            { 481, 228 },
            { 494, 229 },
            { 508, 230 },
            { 522, 231 },
            { 536, 232 },
            { 551, 233 },
            { 566, 234 },
            { 582, 235 },
            { 598, 236 },
            { 615, 237 },
            { 632, 238 },
            { 649, 239 },
            { 667, 240 },
            { 686, 241 },
            { 705, 242 },
            { 724, 243 },
            { 744, 244 },
            { 765, 245 },
            { 786, 246 },
            { 808, 247 },
            { 830, 248 },
            { 853, 249 },
            { 877, 250 },
            { 901, 251 },
            { 926, 252 },
            { 952, 253 },
            { 978, 254 },
            { 1000, 254 }
        };
       
        /// <summary>
        /// Starts at -1, while the paired Tw value starts at 0.
        /// </summary>
        private float DaliTemporaryValueDimmer = -1;
       
        private float DaliTemporaryValueTw = 0;
       
        private int IDSlot = 0;

        private int DimmerValueForEditMode = 0;

        private double TwValueForEditMode = 0;

        /// <summary>
        /// Defaults to false. Only the constructor that takes WhiteValue and TwValue can change it,
        /// and its parameter defaults to true.
        /// </summary>
        private bool IsEditMode = false;
        
        private string strBllAddress = "";

        private LoadingPopupPage Loading;

        private bool isGroup;

        /// <summary>
        /// Parameterless constructor that builds the page from Initsample and marks it as a sample.
        /// Like every constructor here, it swallows any exception, so a failure leaves the page
        /// partly initialised instead of throwing. If SelectedLamp is still null when the title is
        /// read, isSample stays false.
        /// </summary>
        public CircadianIntensityAndTempColorSettingsPage()
        {    
            try
            {
                InitializeComponent();
                
                ScreenW = 0;
                ScreenH = 0;
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                
                Initsample();

                // Reads SelectedLamp, so Initsample must have assigned it first.
                Title = SelectedLamp.LampName;
                curcntrlindex = 0;

                isSample = true;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Builds the page for a lamp, or for a group when _isGroup is set, with no edit-mode
        /// values. The displayed name comes from strLampName, while Title comes from the lamp
        /// object.
        /// </summary>
        public CircadianIntensityAndTempColorSettingsPage(LampDetails LampParameter, int _IDSlot, string strLampName, string _strBllAddress, bool _isGroup = false)
        {
            
            try
            {
                InitializeComponent();

                SelectedLamp = LampParameter;
                // Reads LampParameter.Icon, so a null LampParameter throws here and the catch
                // below swallows it. The name labels and icon are then never set.
                IconSelectedLamp = SelectedLamp.Icon;

                btnConfirmScene.Text = AppResources.txtConfirm;

                IDSlot = _IDSlot;

                strBllAddress = _strBllAddress;

                isGroup = _isGroup;

                InitGroupOrLamp(strLampName);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same as the previous constructor, but it also stores the white and Tw values to edit,
        /// and it turns IsEditMode on unless the caller passes false.
        /// </summary>
        public CircadianIntensityAndTempColorSettingsPage(LampDetails LampParameter, int _IDSlot, int WhiteValue, double TwValue, string strLampName, string _strBllAddress, bool _isGroup = false, bool _IsEditMode = true)
        {
           
            try
            {
                InitializeComponent();

                SelectedLamp = LampParameter;
                IconSelectedLamp = SelectedLamp.Icon;

                btnConfirmScene.Text = AppResources.txtConfirm;

                IDSlot = _IDSlot;

                DimmerValueForEditMode = WhiteValue;

                TwValueForEditMode = TwValue;

                IsEditMode = _IsEditMode;

                strBllAddress = _strBllAddress;

                isGroup = _isGroup;

                InitGroupOrLamp(strLampName);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Builds the page for a group by wrapping the group's name and its cntrlDisplayed driver
        /// list in a new LampDetails. The rest of the page can then treat the group like a single
        /// lamp with the fixed icon "group.png".
        /// </summary>
        public CircadianIntensityAndTempColorSettingsPage(Group Group)
        {   
            try
            {
                InitializeComponent();

                CurrentGroup = Group;

                LampDetails lampdetails = new LampDetails();
                lampdetails.LampName = Group.Name;
                
                // The list is assigned, not copied into a new list, so the LampDetails and the
                // group share the same list object.
                lampdetails.ListLampDrivers = Group.cntrlDisplayed;

                SelectedLamp = lampdetails;
                IconSelectedLamp = "group.png";

                // No name is passed, so both name labels are set to the empty default.
                InitGroupOrLamp();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Shared set-up for the lamp and group constructors. It must run after SelectedLamp and
        /// IconSelectedLamp are assigned, because it reads both. The same strLampName fills the
        /// portrait and landscape name labels.
        /// </summary>
        private void InitGroupOrLamp(string strLampName = "")
        {
            ScreenW = 0;
            ScreenH = 0;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            Title = SelectedLamp.LampName;

            lblLampName.Text = lblLampNameLandPhone.Text = strLampName;

            imgLamp.Source = IconSelectedLamp;

            // Starts with the first driver, treated as RGB, as the current selection.
            currentdriver = 0;
            currentdrivertype = ControlDriver.RGB;

            curcntrlindex = 0;
        }

        /// <summary>
        /// Re-runs InitApplication only when both width and height differ from the stored values,
        /// because the test uses &amp;&amp;. Rotating from 400x800 to 800x400 changes both values
        /// and triggers a rebuild. A resize from 400x800 to 400x900 leaves the width equal, so
        /// nothing is recomputed and LandScape keeps its old value.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width != ScreenW && height != ScreenH)
            {
                ScreenW = width;
                ScreenH = height;

                // A square size, where width equals height, counts as portrait.
                if (ScreenW > ScreenH)
                    LandScape = true;
                else
                    LandScape = false;

                InitApplication();
            }
        }

        /// <summary>
        /// Sets the scene button captions and subscribes to the connection-lost and end-operation
        /// events. OnDisappearing removes the same two handlers, so each appearance adds exactly
        /// one subscription. For a lamp, each of scenes 1 to 3 first gets its default caption; the
        /// scene name stored on the first driver then replaces it if a scene with that BllIdScene
        /// exists.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                if (CurrentGroup == null)
                {
                    for (int i = 1; i <= MAX_STATIC_SCENE_BUTTON; i++)
                    {
                        switch (i)
                        {
                            case 1: lblScene_1.Text = AppResources.txtScene_1; break;
                            case 2: lblScene_2.Text = AppResources.txtScene_2; break;
                            case 3: lblScene_3.Text = AppResources.txtScene_3; break;
                        }

                        // A lamp without drivers keeps all three default captions.
                        if (SelectedLamp.ListLampDrivers.Count > 0)
                        {
                            foreach (StaticScene StScene in SelectedLamp.ListLampDrivers[0].ListDriverScenes)
                            {
                                if (StScene.BllIdScene == i)
                                {
                                    switch (i)
                                    {
                                        case 1: lblScene_1.Text = StScene.BllNameScene; break;
                                        case 2: lblScene_2.Text = StScene.BllNameScene; break;
                                        case 3: lblScene_3.Text = StScene.BllNameScene; break;
                                    }
                                    // Stops at the first scene with a matching id, so if two
                                    // scenes share an id, the earlier one in the list names the
                                    // button.
                                    break;
                                }
                            }
                        }                        
                    }
                }
                else
                {
                    // Groups always show numbered generic captions and never read stored scene
                    // names.
                    lblScene_1.Text = AppResources.txtStaticScene + " " + 1.ToString();
                    lblScene_2.Text = AppResources.txtStaticScene + " " + 2.ToString();
                    lblScene_3.Text = AppResources.txtStaticScene + " " + 3.ToString();
                }
                
                lblScene_4.Text = AppResources.txtScene_4_OFF;
                lblScene_5.Text = AppResources.txtOther;

                App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;

                App.EndOperation += this.App_EndOperation;

                // Sets the footer columns only when the user and the network configuration are
                // both non-limited, or when the page shows a group. Otherwise the widths keep
                // whatever they already had. The iPhone X model gets 100 for each column, and
                // every other model gets 0.
                if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited || CurrentGroup != null)
                {
                    if (App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited || CurrentGroup != null)
                    {
                        if (App.IosModel == App.ModelsIos.Iphone_X)
                        {
                            FooterGridColumn1.Width = 100;
                            FooterGridColumn2.Width = 100;
                        }
                        else
                        {
                            FooterGridColumn1.Width = 0;
                            FooterGridColumn2.Width = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Unsubscribes before calling the base method. Any exception from the adapter access is
        /// swallowed so that base.OnDisappearing still runs.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                App.Bluetooth.Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;

                App.EndOperation -= this.App_EndOperation;
            }
            catch (Exception ex)
            {

            }

            base.OnDisappearing();
        }

        /// <summary>
        /// The adapter can raise this event off the UI thread, so the rebuild is marshalled to the
        /// main thread before it touches views.
        /// </summary>
        private void OnDeviceConnectionLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                InitApplication();
            });
        }

        /// <summary>
        /// Central handler for results from the page's popups, selected by e.Type. Each string
        /// branch casts e.Data to string, so a null payload is skipped while a non-string payload
        /// throws an InvalidCastException. Being async void, any exception from the awaited calls
        /// is not returned to App.RaiseEvent.
        /// </summary>
        async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            switch (e.Type)
            {
                case App.EnumEventType.EventInputPopup:
                    {
                        if ((string)e.Data != null)
                        {
                            // With no scene update pending, the entered text is a new lamp or
                            // group name. The label is refreshed from SelectedLamp.LampName, so it
                            // shows whatever RenameLampGroup stored there.
                            if (!IsUpdateScene)
                            {
                                if (await RenameLampGroup((string)e.Data))
                                    lblLampName.Text = SelectedLamp.LampName;
                                else
                                {
                                    AlertPopup Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                    await Navigation.PushPopupAsync(Alert);
                                }
                            }
                            else
                            {
                                // The scene name chosen earlier is in NameSceneToUpdate, and the
                                // text entered now is the new name or the name to save under.
                                if (IsRenameScene)
                                {
                                    if (! await RenameStaticScene((string)e.Data))
                                    {
                                        AlertPopup Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                        await Navigation.PushPopupAsync(Alert);
                                    }
                                }    
                                else if (!await SaveStaticScene((string)e.Data))
                                {
                                    AlertPopup Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                    await Navigation.PushPopupAsync(Alert);
                                }

                                // Cleared on both success and failure, so the next input popup
                                // goes back to renaming the lamp or group. IsRenameScene is left
                                // as it was and is reset by the next menu choice.
                                IsUpdateScene = false;
                            }
                        }
                        break;
                    }
                case App.EnumEventType.EventMenuPopup:
                    {
                        // Menu results are passed on unchanged to OptionMenuSelection, which
                        // compares them with the localised menu captions.
                        if ((string)e.Data != null)
                            OptionMenuSelection((string)e.Data);
                        break;
                    }
                case App.EnumEventType.EventSelectedItem:
                    {
                        // Opens the full lamp control for the LampDetails carried in the event.
                        // OptionMenuSelection raises this event for a group with exactly one lamp.
                        await Navigation.PushModalAsync(new LampsControl((LampDetails)e.Data));
                        break;
                    }
                case App.EnumEventType.EventScenePopup:
                    {
                        if ((string)e.Data != null)
                        {
                            // In update mode, the scene picked here becomes the target. A name
                            // input popup follows, and its result comes back through the
                            // EventInputPopup branch above.
                            if (IsUpdateScene)
                            {
                                NameSceneToUpdate = (string)e.Data;

                                InputPopup SceneNameInput = new InputPopup(AppResources.txtMenuRenameScene, NameSceneToUpdate,true);
                                await Navigation.PushPopupAsync(SceneNameInput);
                            } else
                            {
                                // The stored-scene caption opens another scene popup instead of
                                // playing a scene. Its choice comes back as EventSceneStoredPopup.
                                if ((string)e.Data == AppResources.txtStoredScene)
                                {
                                    StaticSceneSettingsPopup SceneSettingsPopup = new StaticSceneSettingsPopup(SelectedLamp, false, false, true);
                                    await Navigation.PushPopupAsync(SceneSettingsPopup);
                                } else
                                {
                                    PlayStasticScene((string)e.Data, false);
                                }
                            }

                            // A chosen scene switches the fourth button caption from ON back to
                            // OFF. If it shows anything else, it is left unchanged.
                            if (lblScene_4.Text == AppResources.txtScene_4_ON)
                                lblScene_4.Text = AppResources.txtScene_4_OFF;
                        }

                        break;
                    }
                case App.EnumEventType.EventSceneStoredPopup:
                    {
                        if ((string)e.Data != null)
                        {
                            PlayStasticScene((string)e.Data, true);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Acts on the caption of the chosen menu entry. Scene entries only set the update flags
        /// and open the scene popup; the follow-up work happens when App_EndOperation receives the
        /// results. Captions that match no branch are ignored.
        /// </summary>
        async void OptionMenuSelection(string MenuMode)
        {
            if (MenuMode == AppResources.txtMenuSelectLamp)
            {
                // Calls GetLampsInGroup again for each access, so every line works on the list as
                // it stands at that moment.
                if (CurrentGroup.GetLampsInGroup().Count == 1)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                    
                    for(int i = 0; i < CurrentGroup.GetLampsInGroup()[0].ListLampDrivers.Count; i++)
                    {
                        // Every driver of the lone lamp has its white, red, green, blue and stored
                        // white values set to -1 before the lamp is handed to the control page.
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].WhiteValue = -1;
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].RedValue = -1;
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].GreenValue = -1;
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].BlueValue = -1;
                        CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].BllWhiteValue = -1;
                    }

                    Event.Data = CurrentGroup.GetLampsInGroup()[0];
                    App.RaiseEvent(this, Event);
                }
                else
                {
                    // Groups with zero lamps, or with two or more, open the lamp settings popup
                    // for the group id instead.
                    SingleLampSettingsPopup LampSettingsPopup = new SingleLampSettingsPopup(CurrentGroup.Id);
                    await Navigation.PushPopupAsync(LampSettingsPopup);
                }
            }
            else if (MenuMode == AppResources.txtMenuSaveScene)
            {
                // Flags must be set before the popup opens, because its result is routed on them.
                // Here the flags mean save; the rename branch below sets the same flags with
                // rename turned on.
                IsUpdateScene = true;
                IsRenameScene = false;

                StaticSceneSettingsPopup SceneSettingsPopup = new StaticSceneSettingsPopup(SelectedLamp, false, false, false);
                await Navigation.PushPopupAsync(SceneSettingsPopup);
            } else if (MenuMode == AppResources.txtMenuRenameScene)
            {
                IsUpdateScene = true;
                IsRenameScene = true;

                StaticSceneSettingsPopup SceneSettingsPopup = new StaticSceneSettingsPopup(SelectedLamp, false, false, false);
                await Navigation.PushPopupAsync(SceneSettingsPopup);
            }
            else if (MenuMode == AppResources.txtMenuRenameLamp)
            {
                InputPopup LampNameInput = new InputPopup(AppResources.txtMenuRenameLamp, SelectedLamp.LampName, false);
                await Navigation.PushPopupAsync(LampNameInput);
            }
            else if (MenuMode == AppResources.txtMenuRenameGroup)
            {
                InputPopup LampNameInput = new InputPopup(AppResources.txtMenuRenameGroup, SelectedLamp.LampName, false);
                await Navigation.PushPopupAsync(LampNameInput);
            }
            else if (MenuMode == AppResources.txtMenuDelete)
            {
                // Deletes only after the user confirms. On success the page closes with
                // PopModalAsync, and on failure an internal-error alert is shown instead.
                if (await DisplayAlert(AppResources.txtAttention, string.Format(AppResources.txtConfirmDelete), AppResources.txtConfirm, AppResources.txtCancel.ToUpper()))
                {
                    if (await DeleteLamp())
                        await Navigation.PopModalAsync();
                    else
                    {
                        AlertPopup Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                        await Navigation.PushPopupAsync(Alert);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a fixed three-digit string for scene ids 1 to 10, one step higher for each id;
        /// for example, 1 gives "065" and 3 gives "067". Any other id, including 0, negative
        /// numbers and 11 or more, falls through to the empty string.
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
                }
            }
            catch (Exception ex)
            {

            }

            return "";
        }

        /// <summary>
        /// Same scheme as GetDaliSetStaticSceneValue with a different base: 1 gives "017" and 10
        /// gives "026". Ids outside 1 to 10 return the empty string.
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

            }

            return "";
        }
    }
}
