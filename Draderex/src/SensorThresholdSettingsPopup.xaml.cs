/*
 * Shows a light-sensor threshold picker as a popup: a slider sets a lux value and Confirm
 * publishes that number through App.RaiseEvent, then closes. The label text is where the value is
 * kept, since the slider handler rewrites it and OnConfirm reads it back.
 */
using System;

namespace Draderex
{
public partial class SensorThresholdSettingsPopup : global::Rg.Plugins.Popup.Pages.PopupPage {
    
    App.EndOperationEventArgs Event;

    public SensorThresholdSettingsPopup(string Title, int DefaultFadeTime) {
        InitializeComponent();

        try
        {
            
            lblTitle.Text = Title;       

            btnConfirm.Text = AppResources.txtConfirm;
            btnClose.Text = AppResources.txtClose;

            SliderThresholdValue.Value = DefaultFadeTime;
            lblSensorThresholdValue.Text = ((int)SliderThresholdValue.Value).ToString() + "lux";
           
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// Returning true swallows the hardware back button, so only the two buttons close the popup.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        return true;
    }

    async void OnConfirm(object sender, EventArgs e)
    {
        Event = new App.EndOperationEventArgs(App.EnumEventType.EventLightSensorThresholdPopup);
        // Drops the three-letter "lux" suffix, so "250lux" is sent as the string "250".
        Event.Data = lblSensorThresholdValue.Text.Substring(0, lblSensorThresholdValue.Text.Length - 3);
        App.RaiseEvent(this, Event);

        await Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(this.Navigation, true);
    }

    async void OnClose(object sender, EventArgs e)
    {
        await Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(this.Navigation, true);
    }

    void OnThresholdChoose(object sender, EventArgs e)
    {
        try
        {
            // The int cast truncates, so a slider value of 250.7 shows as "250lux".
            lblSensorThresholdValue.Text = ((int)SliderThresholdValue.Value).ToString() + "lux";
        }
        catch (System.Exception)
        {
        }
    }
}
}
