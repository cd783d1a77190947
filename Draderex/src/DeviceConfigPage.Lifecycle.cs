using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Opening the page: the device chosen in the scan list is connected and read (TryToReadInfo
    /// fills the page); a device of the network that is not in range is shown from the stored
    /// configuration only.
    /// </summary>
    public partial class DeviceConfigPage : ContentPage
    {
        private bool IsPageInitialized = false;

        /// <summary>
        /// Lamp is the scanned entry; IsConnectionForced is true for a device of another network
        /// that the user chose to take over (its password is unknown, so a failed connection
        /// offers a proximity reset).
        /// </summary>
        public DeviceConfigPage(SampleCategory Lamp, bool IsConnectionForced)
        {
            InitializeComponent();

            try
            {
                if (Device.RuntimePlatform == "iOS" && App.IosModel == App.ModelsIos.Iphone_X)
                {
                    HeaderGridRow.Height = 50;
                    FooterGridRow.Height = 50 - 30;
                }
                else
                {
                    HeaderGridRow.Height = 0.0;
                    FooterGridRow.Height = 0.0;
                }

                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);
                SetImageMarginBasedOnOs();

                lblInfo.Text = AppResources.txtTitleInfo;
                lblTitleBrand.Text = AppResources.txtTitleCompany;
                lblTitleModel.Text = AppResources.txtTitleModel;
                lblTitleIcon.Text = AppResources.txtIcon;
                lblSettings.Text = AppResources.txtTitleSettings;
                lblTitleType.Text = AppResources.txtTitleType;
                lblTitlePirSensor.Text = AppResources.txtTitlePirSensor;
                lblTitlePirSensorMode.Text = AppResources.txtTitleSensorMode;
                lblTitlePirSensorTime.Text = AppResources.txtSensorTime;
                lblTitleLightSensor.Text = AppResources.txtTitleLightSensor;
                lblTitleLightSensorMode.Text = AppResources.txtTitleSensorMode;
                lblTitleLightSensorThreshold.Text = AppResources.txtTitleSensorThreshold;

                SelectedLamp = Lamp;
                ConnectionForced = IsConnectionForced;
                // Every scanned entry carries its own driver, named like the entry.
                PrioritySName = SelectedLamp.SName;

                if (SelectedLamp.Priority == 1 || SelectedLamp.Priority == 3)
                {
                    lblLampName.Text = SelectedLamp.Name;
                    IconSelectedLamp = SelectedLamp.Icon;
                }
                else
                {
                    lblLampName.Text = FindNameDevice(SelectedLamp.SName, true);
                    IconSelectedLamp = FindIconDevice(SelectedLamp.SName);
                    if (IconSelectedLamp == "")
                        IconSelectedLamp = SelectedLamp.Icon;
                }
                IconDashboardSelectedLamp = App.BrandIcons.GetDashboardIconFromCatalog(App.BrandIcons.GetIconIdFromCatalog(IconSelectedLamp));
                imgLamp.Source = IconSelectedLamp;
                SelectedLamp.Icon = IconSelectedLamp;
            }
            catch (Exception) { }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                Alert = null;
                AlertChoose = null;
                AlertForced = null;

                if (App.Bluetooth == null)
                {
                    App.Bluetooth = new Ble();
                }
                // Removed again in OnDisappearing.
                App.Bluetooth.Adapter.DeviceConnectionLost += Adapter_DeviceConnectionLost;
                App.EndOperation += App_EndOperation;

                // Coming back from a page opened from here (the DALI bus) does not read the
                // device again.
                if (!IsPageInitialized)
                {
                    IsPageInitialized = true;
                    InitApplication();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Connects to the device and reads it. A device not in range (priority 4) is shown from
        /// the configuration, with the warning and the button that removes it.
        /// </summary>
        private async void InitApplication()
        {
            try
            {
                if (SelectedLamp.Priority == 4)
                {
                    ShowNotReachableDevice();
                    return;
                }

                if (!bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingBll, false);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
                }

                bool bConnected = IsAlreadyConnected(PrioritySName);
                if (!bConnected)
                {
                    if (App.Bluetooth.ConnectedDevice != null)
                    {
                        await TryToDisconnect();
                        await Task.Delay(200);
                    }
                    // On failure TryToConnect has already shown the error.
                    bConnected = await TryToConnect(PrioritySName);
                }
                else
                {
                    bConnected = await CheckConnection();
                    if (!bConnected)
                        await AlertErrorBLE();
                }

                if (bConnected)
                {
                    if (!await TryToReadInfo())
                    {
                        await AlertErrorBLE();
                    }
                }
            }
            catch (Exception)
            {
                await AlertErrorBLE();
            }
        }

        private void ShowNotReachableDevice()
        {
            try
            {
                LampDetails lamp = FindLampFromConfig(PrioritySName);
                if (lamp != null)
                {
                    foreach (LampDriverDetails driver in lamp.ListLampDrivers)
                    {
                        if (driver.BllSName.Substring(8) == PrioritySName.Substring(8))
                        {
                            lblBrand.Text = driver.BllCompanyName;
                            lblModel.Text = driver.BllDeviceModel;
                            lblType.Text = driver.BllDeviceType;
                            strFwVer = driver.BllFwVersion;
                            strAddressMaster = driver.BllAddress;
                        }
                    }
                    lblBrand.IsVisible = true;
                    lblModel.IsVisible = true;
                    lblType.IsVisible = true;
                }
                lblIcon.IsVisible = true;
                lblIcon.Text = App.BrandIcons.GetIconNameFromCatalog(IconSelectedLamp);

                GridTitleWarning.IsVisible = true;
                lblTitleWarning.Text = AppResources.txtWarning;
                Grid_Warning.IsVisible = true;
                lblWarning.IsVisible = true;
                lblWarning.Text = AppResources.txtWarningNotReachableDevice;
                Box_Warning.IsVisible = true;

                lblButton.Text = " " + AppResources.txtMessageLessLamp.ToUpper() + " " + App.CurrentConfiguration.AppBllNetworkDetails.NwkName + "  ";
                lblButton.BackgroundColor = Color.Red;
                lblButton.IsVisible = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Retry after an error: the operation that failed (add, delete, reset) runs again,
        /// otherwise the device is connected and read again.
        /// </summary>
        private async void RefreshOperation()
        {
            try
            {
                if (bAddOperation)
                {
                    await AddNewLamp();
                }
                else if (bDeleteOperation)
                {
                    await TryToDeleteDevice();
                }
                else if (bResetOperation)
                {
                    await TryToResetDevice(false);
                }
                else
                {
                    InitApplication();
                }
            }
            catch (Exception) { }
        }

        private void Adapter_DeviceConnectionLost(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceErrorEventArgs e)
        {
            // A running operation reconnects by itself (a reset drops the link on purpose).
            if (bAddOperation || bDeleteOperation || bResetOperation || bCheckOperation || bConnectOperation)
                return;

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await AlertErrorBLE();
                }
                catch (Exception) { }
            });
        }

        /// <summary>
        /// A device of the network is renamed by tapping its name; the answer of the input popup
        /// goes through App_EndOperation (EventInputPopup with the red button).
        /// </summary>
        private async void lblLampName_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (SelectedLamp.Priority == 2 && lblButton.IsVisible && lblButton.BackgroundColor == Color.Red && !IsWiFiSetting)
                {
                    InputPopup p = new InputPopup(AppResources.txtMenuRenameDevice, AppResources.txtNewLampName, false);
                    await Navigation.PushPopupAsync(p, true);
                }
            }
            catch (Exception) { }
        }
    }
}
