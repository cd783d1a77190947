/*
 * Shows the destinations chosen for a slot scheduler and lets the user add more or delete selected
 * ones. The page keeps its list in a static field and rebuilds a view model from it each time it
 * appears and after each delete. Selection counts arrive through App.EndOperation, which enables
 * the delete button, and the handlers are attached in OnAppearing and detached in OnDisappearing.
 * Going back copies the local list into App.NewSlotScheduler when it holds any items, and add
 * opens a group or single-device picker depending on the mode passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class SlotSchedulerDestinationPage : ContentPage
  {
    public const int MAX_ITEMS_PAGE = 50;
    private SlotSchedulerDestinationViewModel ListDestinationDashboard;
    private OptionsMenuPopup OptionsMenu;
    private LoadingPopupPage Loading;
    private AlertPopup Alert;

    private int DashboardPage = 1;
    private bool bLoadingPopupEnabled;

    /// <summary>
    /// Static, so it is shared by every instance of this page; the constructor replaces it and
    /// InitDraderex reads it to build the view model.
    /// </summary>
    public static List<SlotSchedulerDestination> SlotDestinationList;
    private bool IsSingleDeviceSelection;
    private bool IsEditMode;

    public SlotSchedulerDestinationPage(List<SlotSchedulerDestination> DestinationList, bool _IsSingleDeviceSelection = false, bool _IsEditMode=false)
    {
      InitializeComponent();
      try
      {
        NavigationPage.SetHasNavigationBar(this, false);
        IsEditMode = _IsEditMode;

        // Footer spacing is 20 only on the iPhone X model and 0 on Android and other iOS models.
        if (Device.RuntimePlatform == "Android") FooterGridRow.Height = 0;
        else
        {
          if (App.IosModel == App.ModelsIos.Iphone_X) FooterGridRow.Height = 20;
          else FooterGridRow.Height = 0;
        }

        NavigationBar.Title = AppResources.titleWhere + "?";
        NavigationBar.IsTitleVisible = true;
        NavigationBar.IsSubtitleVisible = true;
        NavigationBar.IsLogoVisible = false;
        NavigationBar.IsHamburgerVisible = false;
        NavigationBar.IsCancelVisible = false;
        NavigationBar.IsPreviousVisible = true;
        NavigationBar.IsDeleteVisible = true;
        // Delete stays disabled until App_EndOperation reports at least one selected item.
        NavigationBar.IsDeleteEnabled = false;

        SlotDestinationList = DestinationList;
        lblMsgError.Text = AppResources.txtSlotDestinationEmpty;
        

        IsSingleDeviceSelection = _IsSingleDeviceSelection;
        if (App.CurrentConfiguration != null) NavigationBar.Subtitle = App.CurrentConfiguration.NetworkName;
        else NavigationBar.Subtitle = AppResources.txtError_006;

        // Outside edit mode the shared scheduler starts with no destinations, so back only fills
        // it from this page's list.
        if (!IsEditMode) App.NewSlotScheduler.DestinationList.Clear();
      }
      catch (Exception ex)
      {
        // Any exception leaves the page open; only the subtitle is corrected when no configuration
        // exists.
        if (App.CurrentConfiguration == null) NavigationBar.Subtitle = AppResources.txtError_006;
      }
    }

    #region EVENTS
    async void App_EndOperation(object sender, App.EndOperationEventArgs e)
    {
      try
      {
        if (e.Type == App.EnumEventType.EventTouchItem)
        {
          if (e.Data != null)
          {
            // e.Data is unboxed as an int count, so 3 enables delete and 0 disables it; a non-int
            // value throws and falls into the catch below.
            if ((int)e.Data > 0) NavigationBar.IsDeleteEnabled = true;
            else NavigationBar.IsDeleteEnabled = false;
          }
        }
      }
      catch (Exception ex)
      {
        if (bLoadingPopupEnabled == true)
        {
          bLoadingPopupEnabled = false;
          await Navigation.PopAllPopupAsync(true);
        }
      }
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      try
      {
        // Subscribed here and removed in OnDisappearing, so returning to the page does not attach
        // the same handlers twice.
        App.EndOperation += App_EndOperation;
        NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
        NavigationBar.btnDelete_EventClick += NavigationBar_btnDelete_EventClick;

        // Selection starts empty on each appearance, which matches the delete button being
        // disabled by InitDraderex.
        App.lstItemsSelected.Clear();
        InitDraderex();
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
        NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
        NavigationBar.btnDelete_EventClick -= NavigationBar_btnDelete_EventClick;
      }
      catch (Exception ex)
      {

      }
      base.OnDisappearing();
    }

    private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
    {
      try
      {
        // A null or empty local list leaves App.NewSlotScheduler.DestinationList as it already
        // was.
        if((SlotDestinationList!=null) && (SlotDestinationList.Count > 0))
        {
          App.NewSlotScheduler.DestinationList = SlotDestinationList;
        }
        await Navigation.PopAsync();
      }
      catch (Exception ex)
      {
        
      }
    }

    private async void NavigationBar_btnDelete_EventClick(object sender, EventArgs e)
    {
      try
      {
        if (App.lstItemsSelected.Count > 0)
        {
          await OpenLoadingPopup(true, AppResources.txtPleaseWait, "", false);

          // Each selected item matches a destination when its Title equals IdNetwork and its
          // LampName equals GroupName; only the first match is removed per item.
          foreach (LampDetails Item in App.lstItemsSelected) 
          {
            // When the shared list has entries the match is taken from it and the same object is
            // removed from the local list too; otherwise only the local list is searched.
            if (App.NewSlotScheduler.DestinationList.Count > 0)
            {
              foreach (SlotSchedulerDestination elem in App.NewSlotScheduler.DestinationList)
              {
                if ((Item.Title == elem.IdNetwork) && (Item.LampName == elem.GroupName))
                {
                  App.NewSlotScheduler.DestinationList.Remove(elem);
                  SlotDestinationList.Remove(elem);
                  // Leaving the loop right after Remove keeps the foreach from advancing over a
                  // list it has just changed, which would throw.
                  break;
                }
              }
            }
            else
            {
              foreach (SlotSchedulerDestination elem in SlotDestinationList)
              {
                if ((Item.Title == elem.IdNetwork) && (Item.LampName == elem.GroupName))
                {
                  SlotDestinationList.Remove(elem);
                  break;
                }
              }
            }
          }

          App.lstItemsSelected.Clear();
          NavigationBar.IsDeleteEnabled = false;
          // Rebuilding the view model refreshes the list and also closes the loading popup opened
          // above.
          InitDraderex();
        }
      }
      catch (Exception ex)
      {
        
      }
    }

    #endregion

    #region DASHBOARD
    /// <summary>
    /// Both branches bind a new view model over SlotDestinationList and toggle the grid against the
    /// empty message; they differ only in how the view model is built, paged by DashboardPage or
    /// flagged for single-device selection.
    /// </summary>
    public async void InitDraderex() //Inicializa las variables del Dashboard
    {
      try
      {
        if (IsSingleDeviceSelection == false)
        {
          DashboardDestinationGrid.IsVisible = true;
          ListDestinationDashboard = new SlotSchedulerDestinationViewModel(SlotDestinationList, DashboardPage);
          BindingContext = ListDestinationDashboard;

          if (!ListDestinationDashboard.IsEmpty())
          {
            lblMsgError.IsVisible = false;
            DashboardDestinationGrid.IsVisible = true;
            // Delete is disabled in every outcome because OnAppearing and the delete handler both
            // clear the selection before calling this.
            NavigationBar.IsDeleteEnabled = false;

            btnAdd.IsVisible = true;
          }
          else
          {
            DashboardDestinationGrid.IsVisible = false;
            lblMsgError.IsVisible = true;
            NavigationBar.IsDeleteEnabled = false;

            btnAdd.IsVisible = true;
          }
        }
        else
        {
          DashboardDestinationGrid.IsVisible = true;
          ListDestinationDashboard = new SlotSchedulerDestinationViewModel(SlotDestinationList, true);
          BindingContext = ListDestinationDashboard;

          if (!ListDestinationDashboard.IsEmpty())
          {
            lblMsgError.IsVisible = false;
            DashboardDestinationGrid.IsVisible = true;
            NavigationBar.IsDeleteEnabled = false;

            btnAdd.IsVisible = true;
          }
          else
          {
            DashboardDestinationGrid.IsVisible = false;
            lblMsgError.IsVisible = true;
            NavigationBar.IsDeleteEnabled = false;

            btnAdd.IsVisible = true;
          }
        }
        // On a plain appearance Loading is null, so this pops nothing; after a delete it closes
        // that popup.
        await CloseLoadingPopup();
      }
      catch (Exception ex)
      {
        
      }
    }
    #endregion

    #region BUTTONS

    async void btnAdd_Tapped(object sender, EventArgs e)
    {
      try
      {
        // Grows to 1.3 and back with a pause between, about 200 ms of feedback before navigating.
        await btnAdd.ScaleTo(1.3, 50, Easing.Linear);
        await Task.Delay(100);
        await btnAdd.ScaleTo(1, 50, Easing.Linear);

        if (IsSingleDeviceSelection == false)
        {
          // A null or empty IDNetwork shows an alert instead of the picker, since the picker needs
          // a network id.
          if (App.CurrentConfiguration != null && App.CurrentConfiguration.IDNetwork != "" && App.CurrentConfiguration.IDNetwork != null)
          {
            await Navigation.PushAsync(new SelectionGroupListPage(SlotDestinationList, App.CurrentConfiguration.IDNetwork));
          }
          else
          {
            if (Alert == null)
            {
              Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoNetworkSelected, false, false, false);
              await Navigation.PushPopupAsync(Alert, true);
              // Alert is cleared once the push completes, so the null check only blocks a second
              // alert while that push is still awaited.
              Alert = null;
            }
          }
        }
        else
        {
          if (App.CurrentConfiguration != null && App.CurrentConfiguration.IDNetwork != "" && App.CurrentConfiguration.IDNetwork != null)
          {
            await Navigation.PushAsync(new SelectionSingleDeviceListPage(App.CurrentConfiguration.IDNetwork));
          }
          else
          {
            if (Alert == null)
            {
              Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoNetworkSelected, false, false, false);
              await Navigation.PushPopupAsync(Alert, true);
              Alert = null;
            }
          }
        }
      }
      catch (Exception ex)
      {
        
      }
    }

    private async Task OpenLoadingPopup(bool ShowText, string strTitle, string strMessage, bool Cancel)
    {
      try
      {
        // The Loading field allows at most one loading popup at a time; a second call while it is
        // set does nothing.
        if (Loading == null)
        {
          Loading = new LoadingPopupPage(ShowText, strTitle, strMessage, Cancel);
          await Navigation.PushPopupAsync(Loading);
        }
      }
      catch (Exception ex)
      {

      }
    }

    private async Task CloseLoadingPopup()
    {
      try
      {
        // transaction completed, remove loading
        if (Loading != null)
        {
          // The field is cleared before popping, so a failed pop still lets the next
          // OpenLoadingPopup create a new popup.
          Loading = null;
          await Navigation.PopPopupAsync();
        }
      }
      catch (Exception ex)
      {

      }
    }

    #endregion
  }
}
