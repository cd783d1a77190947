/*
 * Popup page that lists lamps or groups from a DestinationDynamicSceneViewModel and passes the
 * user's pick on through the app-wide event channel. The constructor chosen sets the mode: lamps
 * or groups, a destination lamp, or a firmware-limit string with a custom title. OnAppearing
 * builds and binds the view model for that mode, shows a message when it is empty, and subscribes
 * to App.EndOperation. A touch on an item is re-raised as a selection event and the popup closes;
 * OnDisappearing unsubscribes.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Draderex
{
    public partial class DestinationDynamicSceneSelectionPopup : PopupPage
    {
        /// <summary>
        /// Rebuilt on every OnAppearing, so it stays null until the page first appears.
        /// </summary>
        public DestinationDynamicSceneViewModel MyDashboard;
        App.EndOperationEventArgs Event;
        bool ShowGroups;
        /// <summary>
        /// Stays empty unless the third constructor sets it; a non-empty value makes OnAppearing
        /// build the firmware-limited view model and choose its error message.
        /// </summary>
        string strFwLimit = "";
        /// <summary>
        /// Only read when strFwLimit is empty; when true, LampMaster is passed to the view model.
        /// </summary>
        bool IsDestinationSelection;
        LampDetails LampMaster;
 
        public DestinationDynamicSceneSelectionPopup(bool IsGroup = false)
        {
            InitializeComponent();
            try
            {
                if (IsGroup)
                {
                    lblTitle.Text = AppResources.txtMenuSelectGroup.ToUpper();
                }
                else
                {
                    lblTitle.Text = AppResources.txtMenuSelectLamp.ToUpper();
                }
                btnClose.Text = AppResources.txtClose;
                ShowGroups = IsGroup;
            }
            catch (Exception ex)
            {

            }
        }

        public DestinationDynamicSceneSelectionPopup(LampDetails _LampMaster, bool _IsDestinationSelection, bool IsGroup = false)
        {
            InitializeComponent();
            try
            {
                IsDestinationSelection = _IsDestinationSelection;
                LampMaster = _LampMaster;
                if (IsGroup)
                {
                    lblTitle.Text = AppResources.txtMenuSelectGroup.ToUpper();
                }
                else
                {
                    lblTitle.Text = AppResources.txtMenuSelectLamp.ToUpper();
                }
                btnClose.Text = AppResources.txtClose;
                ShowGroups = IsGroup;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// strTitle is used only when IsGroup is false; if ToUpper throws, the empty catch skips
        /// the remaining assignments.
        /// </summary>
        public DestinationDynamicSceneSelectionPopup(string _strFwLimit, string strTitle, bool IsGroup = false)
        {
            InitializeComponent();
            try
            {
                strFwLimit = _strFwLimit;

                if (IsGroup)
                {
                    lblTitle.Text = AppResources.txtMenuSelectGroup.ToUpper();
                }
                else
                {
                    lblTitle.Text = strTitle.ToUpper();
                }
                btnClose.Text = AppResources.txtClose;
                ShowGroups = IsGroup;
                lblMsgError.FontSize = 12;
            }
            catch (Exception ex)
            {

            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Clears the shared selection list before a new view model is built.
                App.lstItemsSelected.Clear();
                if (strFwLimit == "")
                {
                    if (IsDestinationSelection)
                        MyDashboard = new DestinationDynamicSceneViewModel(LampMaster, ShowGroups);
                    else
                        MyDashboard = new DestinationDynamicSceneViewModel(ShowGroups);
                }
                else
                {
                    // The firmware limit takes precedence here, so IsDestinationSelection,
                    // LampMaster and ShowGroups are not passed.
                    MyDashboard = new DestinationDynamicSceneViewModel(strFwLimit);
                }

                this.BindingContext = MyDashboard;
                // With nothing to list, the list is hidden and a message for the current mode is
                // shown in its place.
                if (MyDashboard.IsEmpty())
                {
                    Dashboard.IsVisible = false;
                    if (strFwLimit == "")
                    {
                        if (ShowGroups)
                            lblMsgError.Text = AppResources.txtNotAvaiableGroups;
                        else
                            lblMsgError.Text = AppResources.txtNotAvaiableLamps;
                    }
                    else
                    {
                        lblMsgError.Text = AppResources.txtEnOceanNoFwSupportedMsg;
                    }

                    lblMsgError.IsVisible = true;
                }
                // Subscribed on each appearance and removed in OnDisappearing, so the page holds
                // one handler while shown.
                App.EndOperation += App_EndOperationDraderex;
            }
            catch (Exception ex)
            {

            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperationDraderex;
            }
            catch(Exception ex)
            {

            }
            base.OnDisappearing();
        }

        private async void App_EndOperationDraderex(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // Only touch events are handled; if Data is not a LampDetails the cast throws and
                // the catch swallows it.
                if (e.Type == App.EnumEventType.EventTouchItem )
                {
                    if (((LampDetails)e.Data) != null)
                    {
                        // Both branches forward the same lamp data and differ only in the event
                        // type, group or item.
                        if (ShowGroups)
                        {
                            Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedGroup);
                            Event.Data = (LampDetails)e.Data;
                            App.RaiseEvent(this, Event);
                        }
                        else
                        {
                            Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                            Event.Data = (LampDetails)e.Data;
                            App.RaiseEvent(this, Event);
                        }

                        // Closes only after the selection event has been raised, so a null item
                        // leaves the popup open.
                        await Navigation.PopPopupAsync();
                    }
                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Closes without raising any selection event.
        /// </summary>
        async void OnClose(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
