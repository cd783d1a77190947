/*
 * Holds the state and wiring of a modal page where each button of a switch is given one of three
 * mode-2 actions. The two constructors share InitPage, which labels the rows, applies opacity and
 * the button count, then marks the choice already made. Answers from the scene, menu, duration and
 * choose popups arrive through App.EndOperation, which is subscribed only while the page is
 * visible. Each accepted answer updates a row label and enables Save. The per-button flags record
 * which row an open popup belongs to.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The page's state and wiring: opened modally from EnOceanSettingsPage to choose, for each
    /// button of the switch, the action of mode 2. Save leaves the choice in
    /// App.ModeTwoConfiguration (SaveButtonsConfiguration); nothing is sent from here.
    /// </summary>
    public partial class EnOceanModeTwoConfigurationPage : ContentPage
    {
        LampDetails LampMaster;
        int NumberOfButtons = 4;
        EnOceanConfiguration EnOceanConf;
        bool IsEditMode = false;

        // Which button's scene or timed-on value the open popup answers for
        bool IsStaticSceneEditButton1, IsStaticSceneEditButton2, IsStaticSceneEditButton3, IsStaticSceneEditButton4;
        bool IsTimedOnEditButton1, IsTimedOnEditButton2, IsTimedOnEditButton3, IsTimedOnEditButton4;
        // The timed-on duration is being asked (SensorTimePopup)
        bool IsTimedOnTimeSetting = false;

        AlertPopup Alert;
        AlertChoosePopup AlertChoose;
        LoadingPopupPage LoadingPopup;
        OptionsMenuPopup OptionsPopup;
        /// <summary>
        /// Cleared when any scene answer arrives.
        /// </summary>
        StaticSceneSettingsPopup ScenePopup;

        /// <summary>
        /// The buttons of a new mode-2 configuration of Master's switch with NButtons buttons.
        /// </summary>
        public EnOceanModeTwoConfigurationPage(LampDetails Master, int NButtons)
        {
            // EnOceanConf stays null and IsEditMode stays false, so only App.ModeTwoConfiguration
            // can preselect an action.
            LampMaster = Master;
            NumberOfButtons = NButtons;
            InitPage();
        }

        /// <summary>
        /// The buttons of the configuration Conf, opened for editing.
        /// </summary>
        public EnOceanModeTwoConfigurationPage(LampDetails Master, EnOceanConfiguration Conf, int NButtons, bool IsEdit)
        {
            LampMaster = Master;
            EnOceanConf = Conf;
            NumberOfButtons = NButtons;
            IsEditMode = IsEdit;
            InitPage();
        }

        void InitPage()
        {
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                NavigationBar.Title = AppResources.titleConfigureMode2;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                NavigationBar.IsSaveVisible = true;
                // Save starts disabled in both modes; only an accepted popup answer enables it.
                NavigationBar.IsSaveEnabled = false;
                NavigationBar.Subtitle = (App.CurrentConfiguration != null) ? App.CurrentConfiguration.NetworkName : AppResources.txtError_006;

                // Rows are titled with the index plus one, from txtButton 1 to txtButton 4.
                Label[] ButtonTitles = { lblTitleButton1, lblTitleButton2, lblTitleButton3, lblTitleButton4 };
                for (int i = 0; i < ButtonTitles.Length; i++)
                    ButtonTitles[i].Text = AppResources.txtButton + " " + (i + 1).ToString();
                foreach (Label l in new[] { lblTitleOpt1Button1, lblTitleOpt1Button2, lblTitleOpt1Button3, lblTitleOpt1Button4 })
                    l.Text = AppResources.txtEnOceanMode2ConfigOption1;
                foreach (Label l in new[] { lblTitleOpt2Button1, lblTitleOpt2Button2, lblTitleOpt2Button3, lblTitleOpt2Button4 })
                    l.Text = AppResources.txtEnOceanMode2ConfigOption2;
                foreach (Label l in new[] { lblTitleOpt3Button1, lblTitleOpt3Button2, lblTitleOpt3Button3, lblTitleOpt3Button4 })
                    l.Text = AppResources.txtEnOceanMode2ConfigOption3;

                SetGridOpacity();
                CheckNumberOfButtons();

                // The choice made earlier on this screen, else the one of the configuration
                // edited. A two-button switch uses buttons 1 and 2 (button 4 and 3 repeat them).
                EnOceanModeTwoConfiguration Buttons = App.ModeTwoConfiguration;
                if (Buttons == null && EnOceanConf != null)
                    Buttons = EnOceanConf.ButtonsConfig;
                if (Buttons != null)
                {
                    ShowButtonConfiguration(Buttons.Button1, GridOpt1Button1, imgOpt1Button1, lblOpt1Button1, GridOpt2Button1, imgOpt2Button1, lblOpt2Button1, imgEditOpt2Button1, GridOpt3Button1, imgOpt3Button1, lblOpt3Button1, imgEditOpt3Button1);
                    ShowButtonConfiguration(Buttons.Button2, GridOpt1Button2, imgOpt1Button2, lblOpt1Button2, GridOpt2Button2, imgOpt2Button2, lblOpt2Button2, imgEditOpt2Button2, GridOpt3Button2, imgOpt3Button2, lblOpt3Button2, imgEditOpt3Button2);
                    // Buttons 3 and 4 are marked only when the switch does not have exactly two
                    // buttons.
                    if (NumberOfButtons != 2)
                    {
                        ShowButtonConfiguration(Buttons.Button3, GridOpt1Button3, imgOpt1Button3, lblOpt1Button3, GridOpt2Button3, imgOpt2Button3, lblOpt2Button3, imgEditOpt2Button3, GridOpt3Button3, imgOpt3Button3, lblOpt3Button3, imgEditOpt3Button3);
                        ShowButtonConfiguration(Buttons.Button4, GridOpt1Button4, imgOpt1Button4, lblOpt1Button4, GridOpt2Button4, imgOpt2Button4, lblOpt2Button4, imgEditOpt2Button4, GridOpt3Button4, imgOpt3Button4, lblOpt3Button4, imgEditOpt3Button4);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Selects the action stored as Value: "Option1", "Option2|scene" or "Option3|timed on"
        /// (the form SaveButtonsConfiguration writes).
        /// </summary>
        void ShowButtonConfiguration(string Value,
            Grid Grid1, Image img1, Label lbl1,
            Grid Grid2, Image img2, Label lbl2, Image imgEdit2,
            Grid Grid3, Image img3, Label lbl3, Image imgEdit3)
        {
            // A null or empty value leaves all three options unmarked.
            if (Value == null || Value == "")
                return;

            string[] Parts = Value.Split('|');
            // Only the text between the first and second '|' is kept; with no '|', the value is
            // empty.
            string strValue = (Parts.Length > 1) ? Parts[1] : "";
            // The options are tested with Contains in the order 1, 2, 3, so the first option whose
            // text appears anywhere in Value is marked, even if it appears only in the scene or
            // time part.
            if (Value.Contains(AppResources.txtEnOceanMode2ConfigOption1))
            {
                // A translucent white background and the check icon mark the chosen option;
                // options 2 and 3 also show their value and their edit icon.
                Grid1.BackgroundColor = Color.FromHex("#88FFFFFF");
                img1.Source = "check.png";
                img1.IsVisible = true;
                lbl1.IsVisible = true;
            }
            else if (Value.Contains(AppResources.txtEnOceanMode2ConfigOption2))
            {
                Grid2.BackgroundColor = Color.FromHex("#88FFFFFF");
                img2.Source = "check.png";
                img2.IsVisible = true;
                lbl2.Text = strValue;
                lbl2.IsVisible = true;
                imgEdit2.IsVisible = true;
            }
            else if (Value.Contains(AppResources.txtEnOceanMode2ConfigOption3))
            {
                Grid3.BackgroundColor = Color.FromHex("#88FFFFFF");
                img3.Source = "check.png";
                img3.IsVisible = true;
                lbl3.Text = strValue;
                lbl3.IsVisible = true;
                imgEdit3.IsVisible = true;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Subscribed here and removed in OnDisappearing, so answers are handled once, and
                // only while this page is visible.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnSave_EventClick += NavigationBar_btnSave_EventClick;
            }
            catch (Exception) { }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnSave_EventClick -= NavigationBar_btnSave_EventClick;
            }
            catch (Exception) { }
            base.OnDisappearing();
        }

        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                if (e.Type == App.EnumEventType.EventScenePopup)
                {
                    // Cleared for every answer, including empty or txtStoredScene answers that
                    // change nothing.
                    ScenePopup = null;
                    if (e.Data != null && e.Data.ToString() != "" && e.Data.ToString() != AppResources.txtStoredScene)
                    {
                        SetStaticSceneLabelText(e.Data.ToString());
                        NavigationBar.IsSaveEnabled = true;
                    }
                }
                else if (e.Type == App.EnumEventType.EventMenuPopup)
                {
                    // Timed on: until the next press, or for a duration asked next
                    if (e.Data == null)
                        return;
                    // Opt2 is stored as its text alone. Opt1 needs a duration, so SensorTimePopup
                    // opens with "10", and IsTimedOnTimeSetting routes its answer to the branch
                    // below.
                    if (e.Data.ToString() == AppResources.txtEnOceanTimedONOpt2)
                    {
                        SetTimedOnLabelText(AppResources.txtEnOceanTimedONOpt2);
                        NavigationBar.IsSaveEnabled = true;
                    }
                    else if (e.Data.ToString() == AppResources.txtEnOceanTimedONOpt1)
                    {
                        IsTimedOnTimeSetting = true;
                        SensorTimePopup popup = new SensorTimePopup("10");
                        await Navigation.PushPopupAsync(popup, true);
                    }
                }
                else if (e.Type == App.EnumEventType.EventPirSensorPopup)
                {
                    // The duration, "<seconds> <txtSeconds>"; the device holds at most 65535 s.
                    if (IsTimedOnTimeSetting && e.Data != null)
                    {
                        // The flag is cleared before parsing, so a failing conversion cannot leave
                        // later sensor answers routed here.
                        IsTimedOnTimeSetting = false;
                        // Example: "120 <txtSeconds>" becomes 120. A value of 65535 is accepted;
                        // 65536 shows the alert and leaves both the row and Save unchanged.
                        int Seconds = Convert.ToInt32(e.Data.ToString().Replace(AppResources.txtSeconds, "").Trim());
                        if (Seconds > 65535)
                        {
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtEnOceanMaxValueTimedOnMsg, false, false, false);
                                await Navigation.PushPopupAsync(Alert, true);
                                Alert = null;
                            }
                        }
                        else
                        {
                            // The label reads "<Opt1 text>: 120 <txtSeconds>" for the example
                            // above.
                            SetTimedOnLabelText(AppResources.txtEnOceanTimedONOpt1 + ": " + Seconds.ToString() + " " + AppResources.txtSeconds);
                            NavigationBar.IsSaveEnabled = true;
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    // Confirm of "leave without saving"
                    bool IsMyQuestion = (AlertChoose != null);
                    // Cleared even when the answer is not this page's own.
                    AlertChoose = null;
                    if (IsMyQuestion && e.Data != null && e.Data.ToString() == AppResources.txtConfirm)
                    {
                        // PopModalAsync is used because this page is shown modally.
                        await Navigation.PopModalAsync();
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
