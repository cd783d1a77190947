/*
 * Shows two choices for a newly created dynamic scene: its own settings page, or a demo settings
 * page. The constructor stores the scene, sets the footer height for the platform and device
 * model, and fills in the navigation bar. The previous-button handler is attached in OnAppearing
 * and detached in OnDisappearing, so it is active only while the page is shown. Tapping either
 * label pushes the matching page, passing either the stored scene or its id, names and destination
 * flags.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DynamicSceneConfigPage : ContentPage
    {
        /// <summary>
        /// The new scene (destination chosen), for its settings page or the demo page.
        /// </summary>
        DynamicScene DynamicSceneCreated;

        /// <summary>
        /// Every setup error is swallowed. When there is no current configuration, the catch sets
        /// the error subtitle and nothing else, so controls that were not reached keep their XAML
        /// defaults.
        /// </summary>
        public DynamicSceneConfigPage(DynamicScene NewDynamicScene)
        {
            InitializeComponent();
            try
            {
                DynamicSceneCreated = NewDynamicScene;

                NavigationPage.SetHasNavigationBar(this, false);
                // The footer gets 20 units only on iOS with the iPhone X model; Android and other
                // iOS models get 0.
                if (Device.RuntimePlatform == "Android")
                {
                    FooterGridRow.Height = 0;
                }
                else
                {
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        FooterGridRow.Height = 20;
                    }
                    else
                    {
                        FooterGridRow.Height = 0;
                    }
                }

                NavigationBar.Title = NewDynamicScene.BllMasterName;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsPreviousVisible = true;
                NavigationBar.IsCancelVisible = false;
                // When there is no network name, the subtitle shows the error text instead of a
                // blank.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }

                lblSceneConfig.Text = AppResources.txtDynamicSceneSettings.ToUpper();
                lblDemoConfig.Text = AppResources.txtDynamicSceneDemo.ToUpper();
            }
            catch (Exception) 
            {
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Each appearance adds the handler once, and OnDisappearing removes it. This pairing
            // keeps repeated show and hide cycles from stacking handlers that would pop more than
            // once.
            NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
        }

        protected override void OnDisappearing()
        {
            try
            {
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
            }
            catch (Exception) { }

            base.OnDisappearing();
        }

        private void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                Closethis();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Because this method is async void, the caller cannot await it or observe its exceptions,
        /// so a failing PopAsync is caught here.
        /// </summary>
        private async void Closethis()
        {
            try
            {
          
                    await Navigation.PopAsync();
    
            }
            catch (Exception) { }
        }

        private async void lblSceneConfig_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The new scene's own settings: steps, loop, timer, save (nothing stored before).
                await Navigation.PushAsync(new DynamicSceneSettingsPage(DynamicSceneCreated, true));
            }
            catch (Exception) { }

        }

        /// <summary>
        /// The last two arguments are true when the destination is a group or the whole network
        /// respectively; for any other destination both are false.
        /// </summary>
        private async void lblDemoConfig_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A short tap pulse runs before navigation: the label scales to 1.3 over 50 ms,
                // holds for 100 ms, then returns to normal size over 50 ms.
                await lblDemoConfig.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await lblDemoConfig.ScaleTo(1, 50, Easing.Linear);

                // The demo: ten steps taken from the default static scenes, for the same destination.
                await Navigation.PushAsync(new DynamicSceneDemoSettingsPage(DynamicSceneCreated.BllIdScene, DynamicSceneCreated.BllNameScene, DynamicSceneCreated.BllMasterName,
                    DynamicSceneCreated.BllSceneDestionation == (int)DynamicScene.EnumSceneDestionation.Group, DynamicSceneCreated.BllSceneDestionation == (int)DynamicScene.EnumSceneDestionation.Network));
            }
            catch (Exception) { }
        }
    }
}
