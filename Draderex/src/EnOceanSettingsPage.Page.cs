/*
 * Edits how a lamp master reacts to an EnOcean switch. Each of the three constructors stores what
 * it is given and then calls InitPage, which builds the controls from those fields. OnAppearing
 * and OnDisappearing attach and detach the App.EndOperation and navigation-bar handlers, so popup
 * answers and Save/Previous clicks reach the page only while it is shown. Tapping a mode or
 * destination panel highlights that panel, clears the rest of its set and enables Save. Toggling
 * the switch does the same once IsPageInitialized is set.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The page's state and wiring: how a lamp master reacts to an EnOcean switch (enabled, mode
    /// 1 or 2, destination). Opened for a new switch, to edit a configuration, or to add a switch
    /// to a master that already has one; the choices are the panels of the code layout
    /// (EnOceanSettingsPage.View.cs), the selected one drawn "#88FFFFFF", the others "#33FFFFFF".
    /// </summary>
    public partial class EnOceanSettingsPage : ContentPage
    {
        /// <summary>
        /// The master the switch belongs to; every constructor sets it.
        /// </summary>
        LampDetails LampMaster;
        /// <summary>
        /// Stays 4 unless a constructor replaces it. The third constructor replaces it only when
        /// the configuration's first switch reports a positive count.
        /// </summary>
        int NumberOfButtons = 4;
        /// <summary>
        /// Together with IsEnOceanConfAlreadyExist and EnOceanConf.Mode, decides in InitPage
        /// whether mode 2 is loaded from the configuration shown.
        /// </summary>
        bool IsEditMode = false;
        bool IsEnOceanConfAlreadyExist = false;
        EnOceanConfiguration EnOceanConf;
        /// <summary>
        /// Stays empty for the edit constructor, which receives no key or name.
        /// </summary>
        string strConfigurationKey = "";
        string strEnOceanName = "";
        EnOceanConfiguration EnOceanConfigurationToSave_tmp;
        EnOcean EnOceanToSave_tmp;
        AlertPopup Alert;
        AlertChoosePopup AlertChoose;
        LoadingPopupPage LoadingPopup;
        /// <summary>
        /// Checked by swEnableDisable_PropertyChanged, so toggles made while InitPage sets the
        /// controls do not enable Save.
        /// </summary>
        bool IsPageInitialized = false;

        /// <summary>
        /// A new switch with key Key and name Name, with NButtons buttons, paired with Master.
        /// </summary>
        public EnOceanSettingsPage(LampDetails Master, string Key, string Name, int NButtons)
        {
            LampMaster = Master;
            strConfigurationKey = Key;
            strEnOceanName = Name;
            NumberOfButtons = NButtons;
            InitPage();
        }

        /// <summary>
        /// The configuration Conf of Master, opened for editing.
        /// </summary>
        public EnOceanSettingsPage(LampDetails Master, EnOceanConfiguration Conf, int NButtons, bool IsEdit)
        {
            LampMaster = Master;
            EnOceanConf = Conf;
            NumberOfButtons = NButtons;
            IsEditMode = IsEdit;
            InitPage();
        }

        /// <summary>
        /// A new switch (Key, Name) for a master that already has the configuration Conf: the
        /// configuration is shown and the switch is added to it.
        /// </summary>
        public EnOceanSettingsPage(LampDetails Master, EnOceanConfiguration Conf, string Key, string Name, bool IsConfAlreadyExist)
        {
            LampMaster = Master;
            EnOceanConf = Conf;
            strConfigurationKey = Key;
            strEnOceanName = Name;
            IsEnOceanConfAlreadyExist = IsConfAlreadyExist;
            // Null and count are checked before index 0 is read. An empty EnOceanList keeps the
            // default 4 buttons, and a first switch reporting 0 buttons also keeps 4.
            if (Conf != null && Conf.EnOceanList.Count > 0 && Conf.EnOceanList[0].NumberOfButtonsOnEnOcean > 0)
                NumberOfButtons = Conf.EnOceanList[0].NumberOfButtonsOnEnOcean;
            InitPage();
        }

        void InitPage()
        {
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);

                // The buttons of mode 2 come from the configuration shown, or start empty.
                App.ModeTwoConfiguration = null;
                // Example: edit mode with a Mode 2 configuration calls SetModeTwo. A new switch,
                // or any configuration in Mode 1, leaves App.ModeTwoConfiguration null.
                if ((IsEditMode || IsEnOceanConfAlreadyExist) && EnOceanConf != null && EnOceanConf.Mode == 2)
                {
                    SetModeTwo();
                }

                SetNavBarProperty();
                SetFooterGridRowHeight();
                SetLabelText();
                SetGridOpacity();
                imgEditMode2.IsVisible = false;
                lblGroups.IsVisible = false;
                imgEditGroups.IsVisible = false;
                SetDefaultControlValue();
                SetControlsBasedOnSwitch();
            }
            catch (Exception) { }
            // Set outside the try, so the switch handler works even if a step above threw.
            IsPageInitialized = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Each subscription here is matched by a removal in OnDisappearing, so a hidden
                // page ignores events raised for other pages.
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
                if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    // Records whether this page asked a question before the reference is cleared.
                    // Example: with AlertChoose null, a txtConfirm answer does not pop the page,
                    // but txtOK still does.
                    bool IsMyQuestion = (AlertChoose != null);
                    AlertChoose = null;
                    // A popup closed with no answer only clears AlertChoose.
                    if (e.Data == null)
                        return;
                    // Confirm of "leave without saving", or OK of the "saved" alert
                    if ((IsMyQuestion && e.Data.ToString() == AppResources.txtConfirm) || e.Data.ToString() == AppResources.txtOK)
                    {
                        await Navigation.PopAsync();
                    }
                }
                else if (e.Type == App.EnumEventType.EventSelectedGroup)
                {
                    if (e.Data != null)
                    {
                        // Data is cast to LampDetails, and its name becomes the visible group
                        // label.
                        lblGroups.Text = ((LampDetails)e.Data).LampName;
                        lblGroups.IsVisible = true;
                        NavigationBar.IsSaveEnabled = true;
                    }
                }
            }
            catch (Exception) { }
        }

        void swEnableDisable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Other property changes of the switch, such as layout, are ignored.
                if (e.PropertyName == Switch.IsToggledProperty.PropertyName && IsPageInitialized)
                {
                    SetControlsBasedOnSwitch();
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Mode 2 shows its edit icon; Mode 1 hides it.
        /// </summary>
        void GridMode1_Tapped(object sender, EventArgs e)
        {
            SelectMode(GridMode1, imgMode1);
            imgEditMode2.IsVisible = false;
        }

        void GridMode2_Tapped(object sender, EventArgs e)
        {
            SelectMode(GridMode2, imgMode2);
            imgEditMode2.IsVisible = true;
        }

        void SelectMode(Grid SelectedGrid, Image SelectedImage)
        {
            try
            {
                // Both panels are reset before the selected one is marked, so exactly one mode
                // shows the check image.
                GridMode1.BackgroundColor = Color.FromHex("#33FFFFFF");
                imgMode1.Source = "";
                GridMode2.BackgroundColor = Color.FromHex("#33FFFFFF");
                imgMode2.Source = "";
                SelectedGrid.BackgroundColor = Color.FromHex("#88FFFFFF");
                SelectedImage.Source = "check.png";
                NavigationBar.IsSaveEnabled = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Each destination tap passes its own panel and check image to SelectDestination.
        /// </summary>
        void GridLocal_Tapped(object sender, EventArgs e) { SelectDestination(GridLocal, imgLocal); }
        void GridLocalAndGroups_Tapped(object sender, EventArgs e) { SelectDestination(GridLocalAndGroups, imgLocalAndGroups); }
        void GridLocalAndBroadcast_Tapped(object sender, EventArgs e) { SelectDestination(GridLocalAndBroadcast, imgLocalAndBroadcast); }
        void GridGroups_Tapped(object sender, EventArgs e) { SelectDestination(GridGroups, imgGroups); }
        void GridBroadcast_Tapped(object sender, EventArgs e) { SelectDestination(GridBroadcast, imgBroadcast); }

        /// <summary>
        /// Groups also shows the chosen group and its edit icon (imgEditGroups_Tapped picks it).
        /// </summary>
        void SelectDestination(Grid SelectedGrid, Image SelectedImage)
        {
            try
            {
                // All five panels and images are reset first, so only the tapped destination keeps
                // the highlight and check.
                foreach (Grid g in new[] { GridLocal, GridLocalAndGroups, GridLocalAndBroadcast, GridGroups, GridBroadcast })
                    g.BackgroundColor = Color.FromHex("#33FFFFFF");
                foreach (Image i in new[] { imgLocal, imgLocalAndGroups, imgLocalAndBroadcast, imgGroups, imgBroadcast })
                    i.Source = "";
                SelectedGrid.BackgroundColor = Color.FromHex("#88FFFFFF");
                SelectedImage.Source = "check.png";
                bool IsGroups = (SelectedGrid == GridGroups);
                // Example: choosing Groups before any group has been picked shows only
                // imgEditGroups. After App_EndOperation fills lblGroups, the label shows too.
                lblGroups.IsVisible = IsGroups && lblGroups.Text != null && lblGroups.Text != "";
                imgEditGroups.IsVisible = IsGroups;
                NavigationBar.IsSaveEnabled = true;
            }
            catch (Exception) { }
        }
    }
}
