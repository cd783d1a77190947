/*
 * A popup page lets the user pick one lamp or one group. The constructors set the title and close
 * text and record flags. OnAppearing clears the app-wide selection list, builds a view model from
 * those flags, shows an error label when the list is empty, and subscribes to App.EndOperation. A
 * touched-item event with LampDetails data is re-raised as a selected-group or selected-item
 * event, and the popup then closes. OnDisappearing unsubscribes, so the handler is attached only
 * while the popup is showing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

using Draderex.Animations;

namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DestinationSelectionPopup : Rg.Plugins.Popup.Pages.PopupPage
	{
        /// <summary>
        /// Rebuilt on every appearance and used as the binding context.
        /// </summary>
        public DestinationSelectionViewModel MyDashboard;
        /// <summary>
        /// Replaced with a new instance for each touch before it is raised.
        /// </summary>
        App.EndOperationEventArgs Event;
        /// <summary>
        /// Fixed at construction, this flag picks groups or lamps for the title, the view model,
        /// the empty message and the outgoing event type.
        /// </summary>
        bool ShowGroups;
        bool IsCircadian;
        bool IsPowerOnTxCommand;
        bool IsDestinationSelection;
        LampDetails LampMaster;

        /// <summary>
        /// If this is not empty when the list is empty, the firmware-support message is shown
        /// instead of the not-available text.
        /// </summary>
        string strFwLimit = "";
        /// <summary>
        /// This constructor leaves IsCircadian and IsPowerOnTxCommand false.
        /// </summary>
        public DestinationSelectionPopup(bool IsGroup = false)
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

        public DestinationSelectionPopup(bool _IsCircadian, bool _IsPowerOnTxCommand, bool IsGroup = false, String strTitle ="")
        {
            InitializeComponent();

            try
            {
                // An empty strTitle falls back to the uppercased default for groups or lamps. Any
                // other title is used as given, without uppercasing.
                if (strTitle=="")
                {
                    if (IsGroup)
                    {
                        lblTitle.Text = AppResources.txtMenuSelectGroup.ToUpper();
                    }
                    else
                    {
                        lblTitle.Text = AppResources.txtMenuSelectLamp.ToUpper();
                    }
                }
                else
                {
                    lblTitle.Text = strTitle;
                }
                
                btnClose.Text = AppResources.txtClose;
                IsCircadian = _IsCircadian;
                IsPowerOnTxCommand = _IsPowerOnTxCommand;
                ShowGroups = IsGroup;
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
                // Clearing the shared selection list first keeps earlier selections from carrying
                // into this popup.
                App.lstItemsSelected.Clear();
                if (ShowGroups)
                {
                    MyDashboard = new DestinationSelectionViewModel(IsCircadian, IsPowerOnTxCommand, true);
                }
                else
                {
                    MyDashboard = new DestinationSelectionViewModel(IsCircadian, IsPowerOnTxCommand, false);
                }
                this.BindingContext = MyDashboard;
                // The dashboard is hidden and the error label shown only when the view model has
                // no entries.
                if (MyDashboard.IsEmpty())
                {
                    Dashboard.IsVisible = false;
                    if (strFwLimit=="")
                    {
                        if (ShowGroups)
                        {
                            lblMsgError.Text = AppResources.txtNotAvaiableGroups;
                        }
                        else
                        {
                            lblMsgError.Text = AppResources.txtNotAvaiableLamps;
                        }
                    }
                    else
                    {
                        lblMsgError.Text = AppResources.txtEnOceanNoFwSupportedMsg;
                    }
                    lblMsgError.IsVisible = true;
                }
                // Each subscribe here pairs with the unsubscribe in OnDisappearing, so the handler
                // is attached once per visible period.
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
                // Detaching before the base call stops touches from raising selections after the
                // popup is gone.
                App.EndOperation -= App_EndOperationDraderex;
            }
            catch (Exception ex)
            {

            }
            base.OnDisappearing();
        }

        async void App_EndOperationDraderex(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // Only touch events with a non-null LampDetails payload are acted on. A payload of
                // another type throws on the cast, and the catch below swallows it.
                if (e.Type == App.EnumEventType.EventTouchItem && ((LampDetails)e.Data)!=null)
                {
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
                    // The popup is popped after raising, so a single touch both reports the choice
                    // and dismisses the popup.
                    await Navigation.PopPopupAsync();
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        async void OnClose(object sender, EventArgs e)
        {
            // Closing here raises no selection event.
            await Navigation.PopPopupAsync();
        }
    }
}
