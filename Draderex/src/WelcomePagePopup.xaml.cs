/*
 * Shows a popup whose title and five text rows come from the basic-mode or advanced-mode resource
 * strings, chosen by a static flag on SelectionAccessModePage when the popup is built. The
 * constructor also starts three one-shot timers that later change padding values on the binding
 * context and on the page itself. Two handlers close the popup.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Draderex;
using Rg.Plugins.Popup.Extensions;
using FFImageLoading.Forms;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePagePopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public WelcomePagePopup()
        {
            // The binding context is assigned before InitializeComponent, so XAML bindings already
            // see bc while the page is being built.
            VM bc = new VM();
            this.BindingContext = bc;
            InitializeComponent();

            // These sizes are set after InitializeComponent, so they override any font sizes given
            // in the XAML.
            lblTitle.FontSize = 25;
            lblRow1.FontSize = 20;
            lblRow2.FontSize = 20;
            lblRow3.FontSize = 20;
            lblRow4.FontSize = 20;
            lblRow5.FontSize = 20;

            // The flag is read only here, so changing it later does not update a popup that is
            // already built.
            if (SelectionAccessModePage.isBasicPopup)
            {
                lblTitle.Text = AppResources.txtPopupBasicModeTitle;
                lblRow1.Text = AppResources.txtPopupBasicModeRow1;
                lblRow2.Text = AppResources.txtPopupBasicModeRow2;
                lblRow3.Text = AppResources.txtPopupBasicModeRow3;
                lblRow4.Text = AppResources.txtPopupBasicModeRow4;
                lblRow5.Text = AppResources.txtPopupBasicModeRow5;

            }
            else
            {
                lblTitle.Text = AppResources.txtPopupAdvancedModeTitle;
                lblRow1.Text = AppResources.txtPopupAdvancedModeRow1;
                lblRow2.Text = AppResources.txtPopupAdvancedModeRow2;
                lblRow3.Text = AppResources.txtPopupAdvancedModeRow3;
                lblRow4.Text = AppResources.txtPopupAdvancedModeRow4;
                lblRow5.Text = AppResources.txtPopupAdvancedModeRow5;
            }

            // Each callback returns false, so it runs once, at 2, 4 and 6 seconds counted from
            // construction rather than from when the popup appears.
            Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                { 
                    bc.Padding = new Thickness(10, 10, 10, 10);
                    return false;
                }
             );

            Device.StartTimer(TimeSpan.FromSeconds(4), () =>
                {
                    bc.IsSystemPadding = false;
                    return false;
                }
            );

            Device.StartTimer(TimeSpan.FromSeconds(6), () =>
            {
                // This changes the page's own padding, not a property on bc.
                this.Padding = new Thickness(0, 0, 0, 0);
                return false;
            }
);

        }
          
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
               
        async void OnClose(object sender, System.EventArgs e)
        {
            await Navigation.PopPopupAsync(true);
        }

        /// <summary>
        /// The icon grows to 1.3 over 50 ms, holds for 100 ms and shrinks back over 50 ms, about
        /// 200 ms before closing. Any exception from the animation or the pop is caught and
        /// ignored.
        /// </summary>
        async void imgClose_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgClose.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgClose.ScaleTo(1, 50, Easing.Linear);
                await Navigation.PopPopupAsync();
            }
            catch (Exception)
            {
                  
            }

        }
    }
}
