/*
 * Sets up a page that hides the system navigation bar, sizes its footer row per device, fills a
 * custom navigation bar with a title and the current network name, and labels its button. The
 * constructor runs these steps after InitializeComponent, which creates the controls they touch.
 * Each step and the click handler swallow any exception, so a failure leaves that control as it
 * was. A click passes the current network ID to App.Settings.CheckIfRefreshcloud.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Draderex
{
    public partial class CloudUpdatePage : ContentPage
    {
      
        public CloudUpdatePage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            SetFooterGridRowHeight();
            SetNavBarProperty();
            SetLabelText();
        }

        void SetFooterGridRowHeight()
        {
            try
            {
                if (Device.RuntimePlatform == "Android")
                    FooterGridRow.Height = 0;
                else
                {
                    // Only the Iphone_X model gets a 20-unit footer row; other iOS models and
                    // Android get 0.
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                        FooterGridRow.Height = 20;
                    else
                        FooterGridRow.Height = 0;
                }
            }
            catch (Exception ex)
            { }

        }
        void SetNavBarProperty()
        {
            try
            {
                NavigationBar.Title = AppResources.titleCloudUpdate;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsCancelVisible = false;
                // A null or empty network name shows the txtError_006 resource string as the
                // subtitle. If the lookup itself throws, the title and flags set above are kept.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null && App.CurrentConfiguration.AppBllNetworkDetails.NwkName != "")
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                else
                    NavigationBar.Subtitle = AppResources.txtError_006;
            }
            catch (Exception ex)
            { }
        }
        void SetLabelText()
        {
            try
            {
                btnUpdate.Text = AppResources.titleCloudUpdate.ToUpper();
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Uploads the current network to the cloud.
        /// </summary>
        void btnUpdate_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The call is skipped when there is no configuration or the ID is empty, though a
                // null ID still passes this check.
                if (App.CurrentConfiguration != null && App.CurrentConfiguration.IDNetwork != "")
                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
            }
            catch (Exception ex)
            { }
        }
    }
}
