/*
 * A Xamarin.Forms page for one lamp, or for a group shown as a lamp. The group constructor wraps
 * the group in a LampDetails, so the rest of the page reads SelectedLamp either way.
 * OnSizeAllocated records the size and orientation, then calls InitApplication. OnAppearing fills
 * the scene button labels and subscribes to Bluetooth connection loss and App.EndOperation;
 * OnDisappearing unsubscribes. Popup results come back through App_EndOperation, which uses the
 * IsUpdateScene and IsRenameScene flags set by OptionMenuSelection to decide what the result
 * means. Two lookups turn scene ids 1–10 into three-digit DALI command strings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Artina.Shared;
using GridLength = Xamarin.Forms.GridLength;
using Plugin.BLE.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Plugin.BLE.Abstractions.EventArgs;


namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleLampControlPage : ContentPage
	{
		/// <summary>
		/// Reused by OptionMenuSelection to raise EventSelectedItem through App, so
		/// App_EndOperation can open the lamp control page.
		/// </summary>
		App.EndOperationEventArgs Event;
		SKCanvas CurrentCanvas = null;
		bool isStrartIntialization = false;
		/// <summary>
		/// The last size accepted by OnSizeAllocated. The constructors and InitGroupOrLamp reset
		/// both to 0, so the first real size always passes the change check.
		/// </summary>
		double ScreenW = 0, ScreenH = 0;
		LampDetails SelectedLamp;
		string IconSelectedLamp;
		float maxsize, maxradius;
		SKPoint Center, Center2;
		float CircleDistance;
		int RadiusDivisor = 5;
		float maxangle = 5;
		bool timerrunning = false;
		bool LandScape = false;
		SKColor arccolor = new SKColor(255, 255, 255, 255);
		int SelectorDivisor = 4;
		int wwangle = 4;
		double spacerow = 2;
		bool bRetryConnection = false;
		int RetryConnectionCount = 0;
		int CONNECTION_ATTEMPTS_MAX = 6;
		public bool isSample;
		ControlDriver currentdrivertype;
		int curcntrlindex;
		int currentdriver, currentdriver2;
		List<ICUstomControl> lstCustomControls = new List<ICUstomControl>();
		List<ICUstomControl> lstControlsPendingData = new List<ICUstomControl>();
		/// <summary>
		/// Starting channel values of 255 for the white, red, green and blue ManageExceptionGroup
		/// settings.
		/// </summary>
		int ManageExceptionGroup_White = 255, ManageExceptionGroup_Red = 255, ManageExceptionGroup_Green = 255, ManageExceptionGroup_Blue = 255;

		/// <summary>
		/// Null when the page shows a single lamp and set only by the group constructor.
		/// OnAppearing branches on it, and the select-lamp menu path dereferences it, so that path
		/// needs a group page.
		/// </summary>
		Group CurrentGroup;

		/// <summary>
		/// Number of named scene buttons that OnAppearing fills; the switch there handles only 1 to
		/// 3.
		/// </summary>
		int MAX_STATIC_SCENE_BUTTON = 3;
		/// <summary>
		/// Set by the save and rename scene menu items. When true, the next scene-popup choice
		/// opens a name input, and the input result saves or renames a scene instead of renaming
		/// the lamp. It is cleared after that input is handled.
		/// </summary>
		bool IsUpdateScene = false;
		/// <summary>
		/// Picks rename (true) or save (false) once IsUpdateScene routes an input result to scene
		/// handling.
		/// </summary>
		bool IsRenameScene = false;

		/// <summary>
		/// Scene name chosen in the scene popup. It is shown as the starting text of the rename
		/// input.
		/// </summary>
		string NameSceneToUpdate = "";

		decimal Rest;

		/// <summary>
		/// Pairs of integers. The first column rises from 0 to 1000 and the second never decreases,
		/// ending at 254.
		/// </summary>
		int[,] DaliLinearTable = new int[,]{ {0,0}, {1,1}, {2,27}, {3,42}, {4,53}, {5,61}, {6,68}, {7,73}, {8,78}, {9,83}, {10,87}, {11,90}, {12,93}, {13,96}, {14,99}, {15,101}, {16,104}, {17,106}, {18,108}, {19,110}, {20,112}, {21,114}, {22,116}, {23,117}, {24,119}, {25,120}, {26,121}, {27,123}, {28,124}, {29,125}, {30,127}, {31,128}, {32,129}, {33,130}, {34,131}, {35,132}, {36,133}, {37,134}, {38,135}, {39,136}, {40,137}, {41,138}, {42,139}, {43,140}, {44,141}, {45,142}, {47,143}, {48,144}, {50,145}, {51,146}, {53,147}, {54,148}, {55,149}, {57,150}, {59,151}, {60,152}, {62,153}, {64,154}, {65,155}, {67,156}, {69,157}, {71,158}, {73,159}, {75,160}, {77,161}, {79,162}, {81,163}, {84,164}, {86,165}, {88,166}, {91,167}, {93,168}, {96,169}, {98,170}, {101,171}, {104,172}, {107,173}, {110,174}, {113,175}, {116,176}, {119,177}, {123,178}, {126,179}, {129,180}, {133,181}, {137,182}, {141,183}, {144,184}, {148,185}, {153,186}, {157,187}, {161,188}, {166,189}, {170,190}, {175,191}, {180,192}, {185,193}, {190,194}, {195,195}, {200,196}, {206,197}, {212,198}, {218,199}, {224,200}, {230,201}, {236,202}, {243,203}, {249,204}, {256,205}, {263,206}, {271,207}, {278,208}, {286,209}, {294,210}, {302,211}, {310,212}, {319,213}, {328,214}, {337,215}, {346,216}, {356,217}, {366,218}, {376,219}, {386,220}, {397,221}, {408,222}, {419,223}, {431,224}, {443,225}, {455,226}, {468,227}, {481,228}, {494,229}, {508,230}, {522,231}, {536,232}, {551,233}, {566,234}, {582,235}, {598,236}, {615,237}, {632,238}, {649,239}, {667,240}, {686,241}, {705,242}, {724,243}, {744,244}, {765,245}, {786,246}, {808,247}, {830,248}, {853,249}, {877,250}, {901,251}, {926,252}, {952,253}, {978,254}, {1000,254} };
        float DaliTemporaryValueDimmer = -1;
		float DaliTemporaryValueTw = 0;

		public ScheduleLampControlPage()
		{
            try
            {
                InitializeComponent();
                ScreenW = 0;
                ScreenH = 0;
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                // Initsample must set SelectedLamp, because the next line reads its name. If it
                // does not, the exception is caught and only logged.
                Initsample();
                Title = SelectedLamp.LampName;
                curcntrlindex = 0;
				isSample = true;
			}
            catch (Exception ex)
            {
                DebugHelperExc.ProcessException("ScheduleLampControlPage.ScheduleLampControlPage", ex);
            }
        }

		public ScheduleLampControlPage(LampDetails LampParameter)
		{
            try
            {
                InitializeComponent();
                SelectedLamp = LampParameter;
                IconSelectedLamp = SelectedLamp.Icon;
                btnConfirmScene.Text = AppResources.txtConfirm;
                // Runs after SelectedLamp and IconSelectedLamp are assigned, because it writes
                // both into labels and the image.
                InitGroupOrLamp();
			}
            catch (Exception ex)
            {
                DebugHelperExc.ProcessException("ScheduleLampControlPage.ScheduleLampControlPage(2)", ex);
            }
        }

		public ScheduleLampControlPage(Group Group)
		{
            try
            {
                InitializeComponent();
                CurrentGroup = Group;
                LampDetails SelectedGroup = new LampDetails();

                SelectedGroup.LampName = Group.Name;
                // The group's displayed controls act as the drivers of the wrapper. Code that
                // reads SelectedLamp.ListLampDrivers then works the same for lamps and groups.
                SelectedGroup.ListLampDrivers = Group.cntrlDisplayed;
                SelectedLamp = SelectedGroup;

                // Groups have no icon of their own, so a fixed image is used.
                IconSelectedLamp = "group.png";
                btnConfirmScene.Text = AppResources.txtConfirm;
                InitGroupOrLamp();
			}
            catch (Exception ex)
            {
                DebugHelperExc.ProcessException("ScheduleLampControlPage.ScheduleLampControlPage(3)", ex);
            }
        }

		//Initialize UI in case of lamp or group
		private void InitGroupOrLamp()
		{
			// A zero size forces the next OnSizeAllocated to pass its check and call
			// InitApplication.
			ScreenW = 0;
			ScreenH = 0;
			NavigationPage.SetHasNavigationBar(this, false);
			NavigationPage.SetHasBackButton(this, false);
			Title = SelectedLamp.LampName;
			lblLampName.Text = lblLampNameLandPhone.Text = SelectedLamp.LampName;
			imgLamp.Source = IconSelectedLamp;

			// Init the driver of the lamp
			currentdriver = 0;
			// Every page starts on the first driver with RGB control, whatever the lamp actually
			// has.
			currentdrivertype = ControlDriver.RGB;

			curcntrlindex = 0;
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			//Workaround due to OnSizeAllocated called twice
			if (width != ScreenW && height != ScreenH)
			{				
				ScreenW = width;
				ScreenH = height;

				// A square size (width equal to height) counts as portrait.
				if (ScreenW > ScreenH)
				{
					LandScape = true;
				}
				else
				{
					LandScape = false;
				}
				// Runs after LandScape is set, so InitApplication sees the new orientation.
				InitApplication();
			}
		}

		/// <summary>
		/// Raises the appearing event.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
            try
            {
                // A null group means a single lamp. Its buttons can show names stored on the lamp,
                // while a group always gets generic numbered names.
                if (CurrentGroup == null)
                {
                    //We set the name of the static button
                    for (int i = 1; i <= MAX_STATIC_SCENE_BUTTON; i++)
                    {
                        switch (i)
                        {
                            case 1:
                                // Default label, overwritten below if the lamp stores a scene with
                                // this id.
                                lblScene_1.Text = AppResources.txtScene_1;
                                break;
                            case 2:
                                lblScene_2.Text = AppResources.txtScene_2;
                                break;
                            case 3:
                                lblScene_3.Text = AppResources.txtScene_3;
                                break;
                            default:
                                break;
                        }

                        //It's a lamp
                        if (SelectedLamp.ListLampDrivers.Count > 0)
                        {
                            foreach (StaticScene Static in SelectedLamp.ListLampDrivers[0].ListDriverScenes)
                            {
                                // A scene matches when its BllIdScene equals the button number.
                                // For example, a scene with id 2 puts its BllNameScene on
                                // lblScene_2. The break keeps the first match and ignores later
                                // duplicates.
                                if (Static.BllIdScene == i)
                                {
                                    switch (i)
                                    {
                                        case 1:
                                            lblScene_1.Text = Static.BllNameScene;
                                            break;
                                        case 2:
                                            lblScene_2.Text = Static.BllNameScene;
                                            break;
                                        case 3:
                                            lblScene_3.Text = Static.BllNameScene;
                                            break;
                                        default:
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
                    //It's a group
                    lblScene_1.Text = AppResources.txtStaticScene + " " + (1).ToString();
                    lblScene_2.Text = AppResources.txtStaticScene + " " + (2).ToString();
                    lblScene_3.Text = AppResources.txtStaticScene + " " + (3).ToString();
                }

                // Button 4 is reset to its OFF text on every appearing.
                lblScene_4.Text = AppResources.txtScene_4_OFF;
                lblScene_5.Text = AppResources.txtOther;

                // These subscriptions are paired with the removals in OnDisappearing. The page
                // stops reacting while hidden, and handlers do not pile up over repeated appear
                // and disappear cycles.
                Draderex.App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                App.EndOperation += App_EndOperation;
			}
            catch (Exception ex)
            {
                DebugHelperExc.ProcessException("ScheduleLampControlPage.OnAppearing", ex);
            }
		}

		/// <summary>
		/// Raises the disappearing event.
		/// </summary>
		protected override void OnDisappearing()
		{
            try
            {
                Draderex.App.Bluetooth.Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
                App.EndOperation -= App_EndOperation;
			}
            catch (Exception ex)
            {
                DebugHelperExc.ProcessException("ScheduleLampControlPage.OnDisappearing", ex);
            }
            base.OnDisappearing();
		}

		private void OnDeviceConnectionLost(object sender, EventArgs e)
		{
			// InitApplication rebuilds the UI, so it is queued on the main thread; the adapter
			// event does not guarantee it is raised there.
			Device.BeginInvokeOnMainThread(() => InitApplication());
		}

		/// <summary>
		/// The shared handler for results from every popup this page opens, told apart by e.Type.
		/// It is async void, so exceptions inside it are not caught by this page's try blocks.
		/// </summary>
		private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
		{
            switch (e.Type)
            {
                case App.EnumEventType.EventInputPopup:
                    // Null data is skipped, so nothing is renamed or saved.
                    if ((string)e.Data != null)
                    {
                        // Without a pending scene action, the text is the new lamp or group name.
                        // The label is refreshed only if RenameLampGroup succeeds.
                        if (IsUpdateScene == false)
                        {
                            bool IsOk = await RenameLampGroup((string)e.Data);
                            if (IsOk == true)
                            {

                                lblLampName.Text = SelectedLamp.LampName;

                            }
                            else
                            {
                                AlertPopup _AlertPopup = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                await Navigation.PushPopupAsync(_AlertPopup);
                            }
                        }
                        else
                        {
                            //Rename a static scene
                            if (IsRenameScene == true)
                            {
                                bool IsOk = await RenameStaticScene((string)e.Data);
                                if (IsOk == false)
                                {
                                    AlertPopup _AlertPopup = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                    await Navigation.PushPopupAsync(_AlertPopup);
                                }
                            }
                            else
                            {
                                if (await SaveStaticScene((string)e.Data) == false)
                                {
                                    AlertPopup _AlertPopup = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                    await Navigation.PushPopupAsync(_AlertPopup);
                                }
                            }
                            // Cleared after both the rename and save paths, so the next input
                            // result goes back to renaming the lamp.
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
                    // Reached when OptionMenuSelection raises EventSelectedItem for a group with
                    // one lamp; that lamp opens in its own modal control page.
                    await Navigation.PushModalAsync(new LampsControl((LampDetails)e.Data));
                    break;
                case App.EnumEventType.EventScenePopup:
                    if ((string)e.Data != null)
                    {
                        // In update mode the chosen scene is not played. Its name is kept, and an
                        // input popup is opened whose result returns as EventInputPopup.
                        if (IsUpdateScene)
                        {
                            NameSceneToUpdate = (string)e.Data;

                            InputPopup _RenameSceneSettingsPopup = new InputPopup(AppResources.txtMenuRenameScene, NameSceneToUpdate, true);
                            await Navigation.PushPopupAsync(_RenameSceneSettingsPopup);
                        }
                        else if ((string)e.Data == AppResources.txtStoredScene)
                        {
                            StaticSceneSettingsPopup _StaticSceneSettingsPopup = new StaticSceneSettingsPopup(SelectedLamp, false, false, true);
                            await Navigation.PushPopupAsync(_StaticSceneSettingsPopup);
                        }
                        else
                        {
                            // Ordinary choices play the scene at once; the false flag separates
                            // this path from the stored-scene popup path below.
                            PlayStasticScene((string)e.Data, false);
                        }

                        // Picking a scene turns button 4 back to its OFF text if it showed ON.
                        if (lblScene_4.Text == AppResources.txtScene_4_ON)
                        {
                            lblScene_4.Text = AppResources.txtScene_4_OFF;
                        }
                    }
                    break;

                case App.EnumEventType.EventSceneStoredPopup:
                    if ((string)e.Data != null)
                    {
                        PlayStasticScene((string)e.Data, true);
                    }
                    break;

                default:
                    break;
            }
		}

		//To call choose in onclick menu item
		private async void OptionMenuSelection(string MenuMode)
		{
			// The menu choice is matched against localized resource strings, so it must equal the
			// text the menu popup sends back.
			if (MenuMode == AppResources.txtMenuSelectLamp)
			{
				// A group with one lamp opens that lamp directly; larger groups get a popup to
				// choose a lamp. GetLampsInGroup is called again on each access below.
				if (CurrentGroup.GetLampsInGroup().Count == 1)
				{
					Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
					for (int i = 0; i < CurrentGroup.GetLampsInGroup()[0].ListLampDrivers.Count; i++)
					{
						// All channel values on each driver are set to -1 before the lamp is
						// handed to the control page.
						CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].WhiteValue = -1;
						CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].RedValue = -1;
						CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].GreenValue = -1;
						CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].BlueValue = -1;
						CurrentGroup.GetLampsInGroup()[0].ListLampDrivers[i].BllWhiteValue = -1;
					}
					Event.Data = CurrentGroup.GetLampsInGroup()[0];
					// Sent through App rather than navigating here; App_EndOperation receives it
					// and pushes LampsControl.
					App.RaiseEvent(this, Event);
				}
				else
				{
					SingleLampSettingsPopup _SingleLampSettingsPopup = new SingleLampSettingsPopup(CurrentGroup.Id);
					await Navigation.PushPopupAsync(_SingleLampSettingsPopup);
				}
			}
            else if (MenuMode == AppResources.txtMenuSaveScene)
            {
                // Save and rename open the same scene popup. Only these flags decide what happens
                // with the picked scene and the name typed next.
                IsUpdateScene = true;
                IsRenameScene = false;

                StaticSceneSettingsPopup _StaticSceneSettingsPopup = new StaticSceneSettingsPopup(SelectedLamp, false, false, false);
                await Navigation.PushPopupAsync(_StaticSceneSettingsPopup);
            }
            else if (MenuMode == AppResources.txtMenuRenameScene)
            {
                IsUpdateScene = true;
                IsRenameScene = true;

                StaticSceneSettingsPopup _StaticSceneSettingsPopup = new StaticSceneSettingsPopup(SelectedLamp, false, false, false);
                await Navigation.PushPopupAsync(_StaticSceneSettingsPopup);
            }
            else if (MenuMode == AppResources.txtMenuRenameLamp)
            {
                InputPopup _RenameLampGroupSettingsPopup = new InputPopup(AppResources.txtMenuRenameLamp, SelectedLamp.LampName, false);
                await Navigation.PushPopupAsync(_RenameLampGroupSettingsPopup);
            }
            else if (MenuMode == AppResources.txtMenuRenameGroup)
            {
                InputPopup _RenameLampGroupSettingsPopup = new InputPopup(AppResources.txtMenuRenameGroup, SelectedLamp.LampName, false);
                await Navigation.PushPopupAsync(_RenameLampGroupSettingsPopup);
            }
            else if (MenuMode == AppResources.txtMenuDelete)
            {
                // The lamp is deleted only after the user confirms.
                if (await DisplayAlert(AppResources.txtAttention, (string.Format(AppResources.txtConfirmDelete)), AppResources.txtConfirm, AppResources.txtCancel.ToUpper()))
                {
                    if (await DeleteLamp() == true)
                    {
                        // On success this page is closed; on failure it stays open and an error
                        // popup is shown.
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        AlertPopup _AlertPopup = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                        await Navigation.PushPopupAsync(_AlertPopup);
                    }
                }
            }
		}



		/// <summary>
		/// Returns the set-scene string for scene ids 1 to 10, which is the id plus 64 in three
		/// digits: id 1 gives "065" and id 10 gives "074". Any other id, including 0 or a negative
		/// number, gives an empty string.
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
					default:
						break;
				}
			}
			catch (Exception ex)
			{
				DebugHelperExc.ProcessException("ScheduleLampControlPage.GetDaliSetStaticSceneValue", ex);
			}
			return "";
		}

		/// <summary>
		/// Returns the recall-scene string for scene ids 1 to 10, which is the id plus 16 in three
		/// digits: id 1 gives "017" and id 10 gives "026". Out-of-range ids give an empty string.
		/// </summary>
		public string GetDaliRecallStaticSceneValue(int SceneId)
		{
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
					default:
						break;
				}
			}
			catch (Exception ex)
			{
				DebugHelperExc.ProcessException("ScheduleLampControlPage.GetDaliRecallStaticSceneValue", ex);
			}
			return "";
		}

	}
}
