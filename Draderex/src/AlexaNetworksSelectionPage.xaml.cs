/*
 * Lists the user's networks and, when one is tapped, checks that it holds a mini gateway with
 * usable addresses before opening AlexaDevicesSelectionPage. Control arrives through
 * App.EndOperation: on first entry OnAppearing opens an alert popup, and a choose-popup reply
 * equal to txtOK builds and binds the network list. A touch-item event runs
 * CheckMiniGwPresenceInNetwork, whose three flags pick the error message and whose stored address
 * is passed to the next page. Handlers are attached in OnAppearing and detached in OnDisappearing,
 * so they only run while the page is shown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using ZXing.Mobile;
using ZXing.Common;
using Rg.Plugins.Popup.Extensions;
using System.Runtime;
using Newtonsoft.Json;

namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AlexaNetworksSelectionPage : ContentPage
	{
		#region [Field]

		//Control
		AlertPopup Alert;
		/// <summary>
		/// Stays non-null from opening until CloseAlertChoosePopup, so a second open request is
		/// ignored while a choose popup is up.
		/// </summary>
		AlertChoosePopup AlertChoose;
		/// <summary>
		/// Non-null while a loading popup is shown; OpenLoadingPopup and CloseLoadingPopup use it
		/// to avoid stacking or double-popping.
		/// </summary>
		LoadingPopupPage Loading;

		//Variabili
		NetworkInfo SelectedNetwork;
		NetworkListViewModel MyNetworkList;
		/// <summary>
		/// Set only when the check succeeds, so after a failed check it keeps the value from the
		/// previous success.
		/// </summary>
		string strMiniGwIpZeroTier;

		/// <summary>
		/// Reset at the start of each check and read in the same order they are set to choose which
		/// alert explains the failure.
		/// </summary>
		bool MiniGwFind;
		bool DhcpIPFind;
		bool ZeroTierIPFind;
		#endregion

		#region [Constructor]
		public AlexaNetworksSelectionPage()
		{
			InitializeComponent();
			try
			{
                NavigationPage.SetHasNavigationBar(this, false);

                SetFooterGridRowHeight();

                SetNavBarProperty();
            }
            catch (Exception /*ex*/)
			{
				if (App.CurrentConfiguration == null)
                    NavigationBar.Subtitle = AppResources.txtError_006;
            }
		}
        #endregion 

        #region [Event]
        protected override void OnAppearing()
		{
			base.OnAppearing();
			try
			{
                // Paired with the removal in OnDisappearing; without it each appearance would add
                // another handler and events would be handled twice.
                App.EndOperation += App_EndOperation;

                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;

                // A null list means the page has not been through the first-entry flow, so the
                // popup is opened with ReturnValue true and the list is only built when its reply
                // comes back as an EventChoosePopup.
                if (BindingContext == null || MyNetworkList == null) //Prima entrata in questa pagina
				{
                    OpenAlertPopup(AppResources.titleAlexa, AppResources.txtAlexaConfigurationStep1, false, true);
				}
			}
            catch (Exception /*ex*/)
            {
            }
        }

        protected override void OnDisappearing()
		{
			try
			{
                App.EndOperation -= App_EndOperation;

                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
            }
            catch (Exception /*ex*/)
            {
            }

			base.OnDisappearing();
		}

		async void App_EndOperation(object sender, App.EndOperationEventArgs e)
		{
            try
			{
                if (e.Type == App.EnumEventType.EventChoosePopup)
				{
					// Only the txtOK reply loads networks; any other reply leaves the list
					// unbound.
					if (e.Data.ToString() == AppResources.txtOK)
					{
                        MyNetworkList = new NetworkListViewModel(true);

                        // Altezza della lista = altezza riga x N reti
                        listNetwork.HeightRequest = (int)ListViewRowHeight * MyNetworkList.NetworksAvaiable.Count();
                        BindingContext = MyNetworkList;

                        //Check On Avaiability of networks create with Mini Gw
						if (((App.CurrentUser.Usertype == AppUser.Typeusr.Free) || (App.CurrentUser.Usertype == AppUser.Typeusr.Premium)) && App.CurrentUser.CloudEnabled)
						{
							if (MyNetworkList.IsEmpty())
							{
								lbl_UserMsg.IsVisible = true;
                                lbl_UserMsg.Text = AppResources.txtNoNetworkAvailable;
                            }
							else
							{
								lbl_UserMsg.IsVisible = false;
							}
						}
                    }
				}

				if (e.Type == App.EnumEventType.EventTouchItem) //Selected Network
				{
					// A non-NetworkInfo payload throws on the cast and is swallowed by the catch,
					// so no alert opens.
					if ((NetworkInfo)e.Data != null)
					{
                        if (CheckMiniGwPresenceInNetwork((NetworkInfo)e.Data))
                        {
                            //il Mini Gw è stato trovato in questa rete
                            await Navigation.PushAsync(new AlexaDevicesSelectionPage((NetworkInfo)e.Data,strMiniGwIpZeroTier,false));
						}
						else
						{
							//Check why the Mini Gateway does not available in this network
							if(!MiniGwFind)
							{
                                OpenAlertPopup(AppResources.txtAttention, AppResources.txtNoMiniGwInNetwork, false, false);
							}
							else
							{
								if(!DhcpIPFind)
								{
                                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtNoDhcpIpAddressConfigured, false, false);
                                }
                                else
                                {
                                    if(!ZeroTierIPFind)
    								{
                                        OpenAlertPopup(AppResources.txtAttention, AppResources.txtNoZeroTierIpAddressConfigured, false, false);
                                    }
                                }
							}
                        }
					}
					else
					{
                        OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorSelectedBllNetwork, false, false);
                    }
				}
			}
            catch (Exception /*ex*/)
            {
            }
        }
        
        async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopAsync();
            }
            catch (Exception /*ex*/)
            {
            }
        }
        #endregion 

        #region [Methods]
		private void SetFooterGridRowHeight()
        {
            try
            {
                // Android needs no extra footer; only the iPhone X model gets a 20-unit row.
                if (Device.RuntimePlatform == "Android")
                {
                    FooterGridRow.Height = 0;
                }
                else
                {
                    //iOS specific for iPhone X
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        FooterGridRow.Height = 20; //Prima altezza di Altezza barra di navigazione
                    }
                    else
                    {
                        FooterGridRow.Height = 0;
                    }
                }
            }
            catch (Exception /*ex*/)
			{
			}
        }

        private void SetNavBarProperty()
        {
            try
            {
                // Set NavBar Custom
                NavigationBar.Title = AppResources.titleAlexa;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;

                // A null or empty network name shows the error text instead; a null
                // CurrentConfiguration throws here and the catch leaves the subtitle unset.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null && App.CurrentConfiguration.AppBllNetworkDetails.NwkName != "")
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                else
                    NavigationBar.Subtitle = AppResources.txtError_006;
            }
            catch (Exception /*ex*/)
            {
            }
        }

		//Questo metodo lo utilizzo per disabilitare alexa se in una rete diversa da quella con cui sto configurando era già stato configurato
        private void DisableAlexa()
        {
            try
            {
                // Every network marked as configured is cleared along with its lamps' management
                // flags; when several are found, SelectedNetwork ends as the last one in list
                // order, and when none are, it stays unchanged.
                foreach (var s in MyNetworkList.NetworksAvaiable)
				{
					if (s.IsAlexaConfigured)
                    {
						foreach (var lamp in s.AppBllNetworkDetails.ListNwkLamps)
						{
							if (lamp.IsAlexaManagement)
                            {
                                lamp.IsAlexaManagement = false;
                            }
						}
						s.IsAlexaConfigured = false;

                        //Questa rete mi serve per salvare dopo che sarà stata aggiornata nella pagina di busStop.
                        //Come per tutte le altre pagine, se non viene salvata alla fine non vengono save le modifiche fatte
                        //Il salvataggio viene eseguito in SaveAlexaNetworkConfiguration
                        SelectedNetwork = s;
					}
                }
            }
            catch (Exception /*ex*/)
			{
            }
        }
        /// <summary>
        /// Needs SelectedNetwork to be set; a null field throws on the first line and the catch
        /// skips every save.
        /// </summary>
        private async Task SaveAlexaNetworkConfiguration()
        {
            try
            {
                SelectedNetwork.IsAlexaConfigured = true;
                // The configuration string is rebuilt after the flag is set so the saved file
                // includes it, and the file is written before the network list and cloud refresh
                // check.
                UpdateNetworkConfigurationSting();
                await App.Settings.SaveCompressionConfigurationFile(SelectedNetwork.IDNetwork, SelectedNetwork.ConfigurationString);

                //Cloud
                if (App.CurrentUser.CloudEnabled)
                {
                    SelectedNetwork.CheckForCloudRefresh();
                }

                App.Settings.SaveListNetworks();

                //Check If The Refresh cloud flag is setted after save operations
                App.Settings.CheckIfRefreshcloud(SelectedNetwork.IDNetwork);
            }
            catch (Exception /*ex*/)
            {
            }
        }

        /// <summary>
        /// Failures are swallowed, so the save goes on with the previously built string.
        /// </summary>
        private void UpdateNetworkConfigurationSting()
        {
            try
            {
                SelectedNetwork.UpdateConfigurationString();
            }
            catch (Exception /*ex*/)
			{
            }
        }

        private bool CheckMiniGwPresenceInNetwork(NetworkInfo SelectedNetwork)
        {
            try
            {
                // Clearing the flags keeps results from an earlier selection from choosing the
                // wrong message.
                MiniGwFind = false;
                DhcpIPFind = false;
                ZeroTierIPFind = false;

                // With no network list loaded the method returns false with all flags false, which
                // leads to the no-mini-gateway alert.
                if (App.Networks.ListNetwork != null)
                {
					// Loads the lamp list from the current configuration so the scan sees
					// up-to-date details.
					SelectedNetwork.SetNetworkFromCurrentConfig();

					foreach (var s in SelectedNetwork.AppBllNetworkDetails.ListNwkLamps)
					{
						// A lamp counts as a mini gateway only when both its icon and dashboard
						// image match.
						if (s.Icon == "gateway_mini.png" && s.BackgroundImage == "gateway_mini_dashboard.png")
						{
							MiniGwFind = true;
                            //Check On SSID value
                            if(s.SSID != "" && s.SSID != null && s.DCHPIpAddress != "" && s.DCHPIpAddress != null && s.DCHPIpAddress != "0.0.0.0" && s.DCHPIpAddress != "192.168.3.200")
							{
								DhcpIPFind = true;
								//Check On ZeroTier IP Address
								if(s.ZeroTierIpAddress != "" && s.ZeroTierIpAddress != "0.0.0.0" && s.ZeroTierIpAddress != null)
								{
									ZeroTierIPFind = true;
                                    foreach (var driver in s.ListLampDrivers)
                                    {
                                        // The first driver whose BllSName contains "MGW" ends the
                                        // whole search with that lamp's ZeroTierIpAddress stored.
                                        if (driver.BllSName.Contains("MGW"))
                                        {
                                            strMiniGwIpZeroTier = s.ZeroTierIpAddress;
                                            return true;
                                        }
                                    }
                                }
                            }
						}
					}
                }
                return false;
            }
            catch (Exception /*ex*/)
            {
                // Any exception reports the gateway as absent, with the flags left as far as the
                // scan got.
                return false;
            }
        }

        #region [Alert & Loading Popup]
        async void OpenAlertPopup(string strTitle, string strMessage, bool ShowImage = false, bool ReturnValue = false)
        {
            try
            {
                // Alert is non-null only while the push is awaited and is cleared once it
                // completes, so this guard only blocks overlapping calls during that push.
                if (Alert == null)
                {
                    Alert = new AlertPopup(strTitle, strMessage, ShowImage, ReturnValue,false);
                    await Navigation.PushPopupAsync(Alert, true);
                    Alert = null;
                }
            }
            catch (Exception /*ex*/)
            {
            }
        }

        async void CloseAlertPopup()
        {
            try
            {
                // Chiude l'AlertPopup
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception /*ex*/)
            {
            }
        }

        async void OpenAlertChoosePopup(string strTitle, string strMessage, string strAccept, string strCancel)
        {
            try
            {
                if (AlertChoose == null)
                {
                    // show popup
                    AlertChoose = new AlertChoosePopup(strTitle, strMessage, strAccept, strCancel);
                    await Navigation.PushPopupAsync(AlertChoose, true);
                }
            }
            catch (Exception /*ex*/)
            {
            }
        }

        async void CloseAlertChoosePopup()
        {
            try
            {
                if (AlertChoose != null)
                {
                    // Cleared before popping so a later open request is accepted even if the pop
                    // fails.
                    AlertChoose = null;

                    // Chiude l'AlertChoosePopup
                    await Navigation.PopPopupAsync(true);
                }
            }
            catch (Exception /*ex*/)
            {
            }
        }

        async Task OpenLoadingPopup(bool ShowText, string strTitle, string strMessage, bool Cancel)
        {
            try
            {
                if (Loading == null)
                {
                    // show popup
                    Loading = new LoadingPopupPage(ShowText, strTitle, strMessage, Cancel);
                    await Navigation.PushPopupAsync(Loading, true);
                }
            }
            catch (Exception /*ex*/)
            {
            }
        }

        async Task CloseLoadingPopup()
        {
            try
            {
                if (Loading != null)
                {
                    Loading = null;

                    // Chiude il LoadingPopup
                    await Navigation.PopPopupAsync(true);
                }
            }
            catch (Exception /*ex*/)
            {
            }
        }
        #endregion
        #endregion
    }
}
