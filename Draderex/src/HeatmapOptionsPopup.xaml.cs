/*
 * Shows a popup with a title, four lamp details and up to three option buttons labelled by the
 * caller, then reports the user's choice. Choosing a button raises an App event of type
 * EventMenuPopup whose Data is that button's text. If the popup disappears without a choice, the
 * same event is raised with "NULL" instead. The closeeventraised flag ensures a button choice is
 * not followed by a second "NULL" report.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Draderex.Animations;

namespace Draderex
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class HeatmapOptionsPopup : PopupPage
  {
    private App.EndOperationEventArgs Event;
    /// <summary>
    /// Reset to false in OnAppearing and set to true by OnItemSelected, so OnDisappearing knows
    /// whether a result was already reported.
    /// </summary>
    private bool closeeventraised;
    public HeatmapOptionsPopup(string strTitle, string str_LampName, string str_CompanyName, string str_Model, string str_Type, string opt1, string opt2 = "", string opt3 = "", string opt4 = "")
    {
      InitializeComponent();

      // Exceptions are swallowed, so the popup still opens with whatever text was set before the
      // failure.
      try
      {

        lblTitle.Text = strTitle;
        lblTitle.FontSize = 20;
        lblTitleLampName.Text = AppResources.txtTitleLampName;
        lblTitleCompanyName.Text = AppResources.txtTitleCompany;
        lblTitleModel.Text = AppResources.txtTitleModel;
        lblTitleType.Text = AppResources.txtTitleType;

        lblLampName.Text = str_LampName;
        lblCompanyName.Text = str_CompanyName;
        lblModel.Text = str_Model;
        lblType.Text = str_Type;

        // A button is shown only when its label is not empty. Since opt2 and opt3 default to "",
        // passing only opt1 shows just btnReplace.
        if (opt1 != "")
        {
          btnReplace.Text = opt1;
          btnReplace.IsVisible = true;
          btnReplace.IsEnabled = true;
        }

        if (opt2 != "")
        {
          btnRemove.Text = opt2;
          btnRemove.IsVisible = true;
          btnRemove.IsEnabled = true;
        }

        if (opt3 != "")
        {
          btnClose.Text = opt3;
          btnClose.IsVisible = true;
          btnClose.IsEnabled = true;
        }
      }
      catch (Exception) { }
    }
    protected override void OnAppearing()
    {
      base.OnAppearing();   
      closeeventraised = false;
    }
    protected override void OnDisappearing()
    {
      try
      {
        // This covers closing without a button, so listeners still get a reply.
        if (!closeeventraised)
        {
          OnItemSelected("NULL");
        }
      }
      catch (Exception) { }
      base.OnDisappearing();   
    }
    public async void OnItemSelected(string sender)
    {
      Event = new App.EndOperationEventArgs(App.EnumEventType.EventMenuPopup);
      Event.Data = sender;
      App.RaiseEvent(this, Event);
      closeeventraised = true;
      // For "NULL" the page is already disappearing, so there is nothing to pop.
      if (sender != "NULL") await Navigation.PopPopupAsync();
    }
    private async void btnReplace_Clicked(object sender, EventArgs e)
    {
      try
      {
        if (btnReplace.IsVisible)
        {
          // This is a press pulse lasting about 200 ms: 50 ms up to 1.3, a 100 ms hold, then 50 ms
          // back to 1.
          await btnReplace.ScaleTo(1.3, 50, Easing.Linear);
          await System.Threading.Tasks.Task.Delay(100);
          await btnReplace.ScaleTo(1, 50, Easing.Linear);
          OnItemSelected(btnReplace.Text);
          await Navigation.PopPopupAsync();
        }
      }
      catch (Exception) { }
    }
    private async void btnRemove_Clicked(object sender, EventArgs e)
    {
      try
      {
        if (btnRemove.IsVisible)
        {
          await btnRemove.ScaleTo(1.3, 50, Easing.Linear);
          await System.Threading.Tasks.Task.Delay(100);
          await btnRemove.ScaleTo(1, 50, Easing.Linear);
          OnItemSelected(btnRemove.Text);
          await Navigation.PopPopupAsync();
        }
      }
      catch (Exception) { }
    }
    private async void btnClose_Clicked(object sender, EventArgs e)
    {
      try
      {
        if (btnClose.IsVisible)
        {
          await btnClose.ScaleTo(1.3, 50, Easing.Linear);
          await System.Threading.Tasks.Task.Delay(100);
          await btnClose.ScaleTo(1, 50, Easing.Linear);
          OnItemSelected(btnClose.Text);
          await Navigation.PopPopupAsync();
        }
      }
      catch (Exception) { }

    }
  }
}
