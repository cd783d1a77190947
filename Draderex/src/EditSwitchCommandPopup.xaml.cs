/*
 * Shows a switch command's type and value in a popup, lets the user change either one through
 * child popups, and publishes the edited command. The constructor splits the incoming command
 * string by looking for a type marker in it. While the page is visible it listens on
 * App.EndOperation. The tap handlers set IsTypeChanged or IsValueChanged before opening the shared
 * options menu, so a returned menu selection lands in the right label. Save checks that a value is
 * present for the types that need one, raises EventSwitchEditCommandPopup with "title;type;value",
 * and closes.
 */
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using Syncfusion.SfCalendar.XForms;
using System.Threading.Tasks;

namespace Draderex
{
    public partial class EditSwitchCommandPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Built fresh on each successful save and passed to App.RaiseEvent.
        /// </summary>
        App.EndOperationEventArgs Event;
        /// <summary>
        /// Both option menus report back with the same event type, so these flags record which tap
        /// opened the menu. Each tap handler sets one flag and clears the other.
        /// </summary>
        bool IsValueChanged = false;
        bool IsTypeChanged = false;

        public EditSwitchCommandPopup(string Title, string strCommand)
        {
            try
            {
				InitializeComponent();

                lblTitle.Text = Title.ToUpper();
                btnSave.Text = AppResources.txtSave.ToUpper();
                btnClose.Text = AppResources.txtClose;
                lblTitleCommandType.Text = AppResources.txtTitleCommandType;
                lblTitleCommandValue.Text = AppResources.txtTitleCommandValue;

                // Markers are tested in order: Dimmer, StaticScene, DynamicScene. The shown type
                // drops the marker's first and last characters. The value is the command minus the
                // marker and one more trailing character. For example, a 12-character command with
                // an 8-character marker leaves the first 3 characters as the value.
                if (strCommand.Contains(AppResources.txtCommandType_Dimmer))
                {
                    lblCommandType.Text = AppResources.txtCommandType_Dimmer.Substring(1, AppResources.txtCommandType_Dimmer.Length - 2).ToUpper();
                    lblCommandValue.Text = strCommand.Substring(0, strCommand.Length - (AppResources.txtCommandType_Dimmer.Length + 1));
                }
                else if (strCommand.Contains(AppResources.txtCommandType_StaticScene))
                {
                    lblCommandType.Text = AppResources.txtCommandType_StaticScene.Substring(1, AppResources.txtCommandType_StaticScene.Length - 2).ToUpper();
                    lblCommandValue.Text = strCommand.Substring(0, strCommand.Length - (AppResources.txtCommandType_StaticScene.Length + 1));
                }
                else if (strCommand.Contains(AppResources.txtCommandType_DynamicScene))
                {
                    lblCommandType.Text = AppResources.txtCommandType_DynamicScene.Substring(1, AppResources.txtCommandType_DynamicScene.Length - 2).ToUpper();
                    lblCommandValue.Text = strCommand.Substring(0, strCommand.Length - (AppResources.txtCommandType_DynamicScene.Length + 1));
                }
				else if (strCommand.Contains(AppResources.txtScene_4_OFF))
				{
					// Scene 4 OFF carries no value, so the value label and its edit icon are
					// hidden.
					lblCommandType.Text = AppResources.txtScene_4_OFF;
                    lblCommandValue.Text = "";
                    imgEditCommandValue.IsVisible = false;
                    lblCommandValue.IsVisible = false;
				}
				else
                {
                    // Any command that matches none of the markers, including an empty one, is
                    // shown as disabled mode.
                    lblCommandType.Text = AppResources.txtSwitchDisabledMode;
                    lblCommandValue.Text = "";
                    imgEditCommandValue.IsVisible = false;
                    lblCommandValue.IsVisible = false;
                }
               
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
                // Subscribing here and unsubscribing in OnDisappearing limits label updates to the
                // time the page is on screen. It also keeps repeated appearances from adding
                // duplicate handlers.
                App.EndOperation += App_EndOperation;
            }
            catch (Exception ex)
            {
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
            }
            catch (Exception ex)
            {
            }
            base.OnDisappearing();
        }

        void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // The menu popup returns a plain string, and the flags decide whether it is a type
                // or a value.
                if (e.Type == App.EnumEventType.EventSwitchCommandMenuPopup)
                {
                    if (IsValueChanged)
                    {
                        lblCommandValue.Text = (string)e.Data;
                    }

                    if (IsTypeChanged)
                    {
                        // A new type clears the old value, because that value belonged to the
                        // previous type. The value controls are hidden for the two types that take
                        // no value.
                        lblCommandType.Text = ((string)e.Data).ToUpper();

                        if (lblCommandType.Text.ToUpper() ==  AppResources.txtScene_4_OFF.ToUpper()
                        || lblCommandType.Text.ToUpper() == AppResources.txtSwitchDisabledMode.ToUpper())
                        {
                            lblCommandValue.IsVisible = false;
                            imgEditCommandValue.IsVisible = false;
                        }
                        else
                        {
                            lblCommandValue.IsVisible = true;
                            imgEditCommandValue.IsVisible = true;
                        }

                        lblCommandValue.Text = "";
                    }
                }
                else if (e.Type == App.EnumEventType.EventScenePopup || e.Type == App.EnumEventType.EventDynamicScenePopup)
                {
                    // The scene settings popups have their own event types, so their result is
                    // always taken as the value, whatever the flags say.
                    lblCommandValue.Text = (string)e.Data;
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returning true swallows the hardware back button, so the popup closes only through Close
        /// or Save.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        async void OnClose(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
            }
        }

        async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                bool valid = true; // true: can pop page

                // The stored type label is a marker with its outer characters stripped, so it is
                // found inside the uppercased marker.
                if (AppResources.txtCommandType_Dimmer.ToUpper().Contains(lblCommandType.Text.ToUpper())
                    || AppResources.txtCommandType_StaticScene.ToUpper().Contains(lblCommandType.Text.ToUpper())
                    || AppResources.txtCommandType_DynamicScene.ToUpper().Contains(lblCommandType.Text.ToUpper()))
                {
                    // A typed command with no value shows an alert and keeps this popup open.
                    if (lblCommandValue.Text == "")
                    {
                        var AlertPop = new AlertPopup(AppResources.txtAttention, AppResources.txtSelectionError, false, false, false);
                        await Navigation.PushPopupAsync(AlertPop);
                        valid = false;
                    }
                }

                if (valid)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventSwitchEditCommandPopup);
                    // The title comes from lblTitle, which the constructor upper-cased, so
                    // receivers get the uppercase title as the first field.
                    Event.Data = lblTitle.Text + ";" + lblCommandType.Text + ";" + lblCommandValue.Text;
                    App.RaiseEvent(this, Event);
                    await Navigation.PopPopupAsync();
                }
            }
            catch (Exception ex)
            {
            }
        }

        async void imgEditCommandType_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                // Brief tap feedback: the icon grows to 1.3× in 50 ms, holds for 100 ms, then
                // shrinks back in 50 ms.
                await imgEditCommandType.ScaleTo(1.3, 50, Easing.Linear); //Bigger                
                await Task.Delay(100);
                await imgEditCommandType.ScaleTo(1.0, 50, Easing.Linear);

                // The flags must be set before the menu opens so that App_EndOperation treats the
                // returned selection as a type.
                IsTypeChanged = true;
                IsValueChanged = false;

                // The options use the same outer-character stripping as the constructor. Once
                // upper-cased, a chosen type therefore matches the checks in btnSave_Clicked and
                // imgEditCommandValue_Tapped.
                var listCommandTypes = new List<string>{AppResources.txtSwitchDisabledMode,
                    AppResources.txtScene_4_OFF,
                    AppResources.txtCommandType_Dimmer.Substring(1, AppResources.txtCommandType_Dimmer.Length - 2),
                    AppResources.txtCommandType_StaticScene.Substring(1, AppResources.txtCommandType_StaticScene.Length - 2),
                    AppResources.txtCommandType_DynamicScene.Substring(1, AppResources.txtCommandType_DynamicScene.Length - 2)};

                var optPopup = new OptionsSwitchCommandMenuPopup(
                    listCommandTypes,
                    AppResources.txtSelectTypeCommand.ToUpper(),
                    AppResources.txtCancel);
                
                await NavigationExtension.PushPopupAsync(Navigation,optPopup);
            }
            catch (Exception ex)
            {
            }
        }

        async void imgEditCommandValue_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                // Value editing is offered only for Dimmer and the two scene types. The empty
                // check matters because any string contains "", so an empty label would otherwise
                // enter the Dimmer branch below.
                if (!lblCommandType.Text.Contains(AppResources.txtSwitchDisabledMode.ToUpper())
                    && !lblCommandType.Text.Contains(AppResources.txtScene_4_OFF.ToUpper())
                    && lblCommandType.Text != "")
                {
                    await imgEditCommandValue.ScaleTo(1.3, 50, Easing.Linear); //Bigger                
                    await Task.Delay(100);
                    await imgEditCommandValue.ScaleTo(1.0, 50, Easing.Linear);

                    IsValueChanged = true;
                    IsTypeChanged = false;

                    if (AppResources.txtCommandType_Dimmer.ToUpper().Contains(lblCommandType.Text.ToUpper()))
                    {
                        // Ten steps from 10% to 100%. The pick comes back through the shared menu
                        // event and, with IsValueChanged set, becomes the value.
                        var listCommandTypes = new List<string>{"10%","20%","30%","40%","50%","60%","70%","80%", "90%","100%" };

                        var optPopup = new OptionsSwitchCommandMenuPopup(
                            listCommandTypes,
                            AppResources.txtSelectDimmer.ToUpper(),
                            AppResources.txtCancel);

                        await NavigationExtension.PushPopupAsync(Navigation,optPopup);
                    }
                    else if (AppResources.txtCommandType_StaticScene.ToUpper().Contains(lblCommandType.Text.ToUpper()))
                    {
                        // This popup and the dynamic one below report through EventScenePopup or
                        // EventDynamicScenePopup, which App_EndOperation writes straight into the
                        // value label.
                        var StaticScenePopup = new StaticSceneSettingsPopup();
                        await Navigation.PushPopupAsync(StaticScenePopup);
                    }
                    else if (AppResources.txtCommandType_DynamicScene.ToUpper().Contains(lblCommandType.Text.ToUpper()))
                    {
                        var DynamicScenePopup = new DynamicSceneSettingsPopup();
                        await Navigation.PushPopupAsync(DynamicScenePopup);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
