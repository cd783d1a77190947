/*
 * Shows a heatmap HTML page served by a gateway, at an address built from the gateway's IP and
 * assigned to Wp.Source. The constructor sets up the page's NavigationBar element for one of two
 * entry routes. While the page is visible, its previous-button event pops this page off the
 * navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#pragma warning disable 4014
namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeatMap : ContentPage
    {
        public HeatMap(string GatewayIpAddress, bool IsOpenedFromHeatmapConfigPage = false)
        {
            this.InitializeComponent();

            try
            {
                // Hides the NavigationPage's built-in bar, so only the NavigationBar element from
                // the XAML is shown.
                NavigationPage.SetHasNavigationBar(this, false);
                // Opened from the config page, the bar shows a subtitle and a previous button with
                // no hamburger; otherwise the hamburger shows and IsPreviousVisible is left as set
                // in the XAML.
                if(IsOpenedFromHeatmapConfigPage)
                {
                    NavigationBar.Title = AppResources.titleHeatMap;
                    NavigationBar.IsTitleVisible = true;
                    NavigationBar.IsSubtitleVisible = true;
                    NavigationBar.IsLogoVisible = false;
                    NavigationBar.IsHamburgerVisible = false;
                    NavigationBar.IsRefreshVisible = false;
                    NavigationBar.IsCancelVisible = false;
                    NavigationBar.IsPreviousVisible = true;
                }
                else
                {
                    NavigationBar.Title = AppResources.titleHeatMap;
                    NavigationBar.IsTitleVisible = true;
                    NavigationBar.IsSubtitleVisible = false;
                    NavigationBar.IsLogoVisible = false;
                    NavigationBar.IsHamburgerVisible = true;
                    NavigationBar.IsRefreshVisible = false;
                    NavigationBar.IsCancelVisible = false;
                }

                string path = "http://" + GatewayIpAddress + "/Heatmap/Heatmap_1-0-0.html";                               
                Wp.Source = path;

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
                // Matched by the removal in OnDisappearing, so a page that reappears has only one
                // handler attached.
                NavigationBar.btnPrevious_EventClick+= NavigationBar_btnPrevious_EventClick;        
            }
            catch(Exception ex)
            {                
            }
        }
    
        protected override void OnDisappearing()
        {
            try
            {
                NavigationBar.btnPrevious_EventClick-= NavigationBar_btnPrevious_EventClick;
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
                // The handler is async void, so a failure here would otherwise go unobserved.
                await Navigation.PopAsync();
            }
            catch(Exception ex)
            {                
            }             
        }
    }
}
