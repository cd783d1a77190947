/*
 * Alexa-related helpers for the device configuration page. Some turn Alexa management off in the
 * in-memory network list. Others rebuild and save the current configuration, and others queue
 * server-side delete requests, each under a fresh Guid recorded in lstIdRequest. The rest check
 * gateway device state, parse values out of server XML replies and adjust the Wi-Fi status and
 * layout controls. Nearly every method swallows its own exceptions, returning false or an empty
 * string where it has a return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// Definizione namespace
namespace Draderex
{
    public partial class DeviceConfigPage : ContentPage
    {
        /// <summary>
        /// Posts a JSON authorization body to a remote member endpoint, appending
        /// strMemberRequestID to the member path. Failures, including non-success status codes, are
        /// ignored.
        /// </summary>
        private async Task AuthorizeMember(string strMemberRequestID)
        {

            try
            {

                string url = "https://my.zerotier.com/";

                using (_client = new HttpClient())
                {

                    _client.BaseAddress = new Uri(url);
                    // Caps buffered response content at 256000 bytes; a larger reply makes the
                    // read fail and falls into the empty catch.
                    _client.MaxResponseContentBufferSize = 256000;
                    _client.DefaultRequestHeaders.Accept.Clear();
                    _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "YOUR_API_TOKEN");

                    // The object initializer is empty, so the body carries only the serialized
                    // type's default values.
                    string strJson = JsonConvert.SerializeObject(new ZeroTierAuthorization
                    {
                    });

                    var request = new ByteArrayContent(Encoding.UTF8.GetBytes(strJson));
                    request.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    HttpResponseMessage res = await _client.PostAsync("api/network/YOUR_NETWORK_ID/member/" + strMemberRequestID, request);

                    if (res.IsSuccessStatusCode)
                    {
                        // The body is read synchronously here and not used further in this method.
                        var result = res.Content.ReadAsStringAsync().Result;
                    }
                }
            }

            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Every network whose name equals strNetworkName and that is flagged IsAlexaConfigured
        /// gets processed, so duplicate names are all cleared. Networks with the flag already false
        /// are skipped entirely, lamps included.
        /// </summary>
        private void DisableAlexa(string strNetworkName)
        {

            try
            {
                foreach (var Network in App.Networks.ListNetwork)
                {

                    if (Network.NetworkName == strNetworkName && Network.IsAlexaConfigured == true)
                    {

                        foreach (var Lamp in Network.AppBllNetworkDetails.ListNwkLamps)
                        {

                            if (Lamp.IsAlexaManagement == true)
                            {
                                Lamp.IsAlexaManagement = false;
                            }

                        }

                        // The network flag is cleared only after all its lamps, so an exception
                        // partway leaves the network still marked configured.
                        Network.IsAlexaConfigured = false;

                    }
                }
            }

            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Order matters: the configuration string is rebuilt before it is written compressed under
        /// IDNetwork, and the network list is saved after the optional cloud refresh check.
        /// </summary>
        private async Task SaveAlexaNetworkConfiguration()
        {
            try
            {

                //Aggiorna la stringa di configurazione in base ai nuovi dati modificati/aggiornati
                UpdateNetworkConfigurationSting();

                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                if (App.CurrentUser.CloudEnabled == true)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }

                App.Settings.SaveListNetworks();

                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Wraps UpdateConfigurationString so a failure there does not stop
        /// SaveAlexaNetworkConfiguration from saving the previous string.
        /// </summary>
        private void UpdateNetworkConfigurationSting()
        {

            try
            {
                App.CurrentConfiguration.UpdateConfigurationString();
            }

            catch (Exception)
            {
            }

        }

        private void DisableAlexaForThisAccount()
        {
            try
            {
                var id = Guid.NewGuid();
                // The same Guid string is stored as the key in lstIdRequest and passed to the
                // call, tagged with the operation name. A duplicate key would throw and be
                // swallowed before the request is sent.
                lstIdRequest.Add(id.ToString(), "SetDisableAlexaForThisAccount");
                App.Settings.SetDisableAlexaForThisAccount(id, App.CurrentUser.IDAccount);
            }

            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Returns the trimmed text following the last start element named AccountAlexa,
        /// IDConfigurazioneAlexa or IDRelazioneUtenteSkillGatewayConfigurazioneAlexa. Null, "" and
        /// " " input return "", as do malformed XML and documents with none of these elements.
        /// </summary>
        private string ReadXmlResults(string strXml)
        {
            try
            {
                string Value = "";

                if (strXml != null && strXml != "" && strXml != " ")
                {
                    // Use XML Reader to read the XML data
                    using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(strXml)))
                    {

                        // Read XML elements one by one
                        while (reader.Read())
                        {
                            // Is the current node an element?
                            if (reader.IsStartElement())
                            {
                                switch (reader.Name)
                                {
                                    case "AccountAlexa":                                       
                                        // Read advances to the node after the start tag; for
                                        // <AccountAlexa> x </AccountAlexa> that is the text node,
                                        // and Value becomes "x". For an empty element, the next
                                        // node's Value is usually empty, so "" results.
                                        if (reader.Read())
                                            Value = reader.Value.Trim();
                                        break;
                                    case "IDConfigurazioneAlexa":

                                        if (reader.Read())
                                            Value = reader.Value.Trim();

                                        break;
                                    case "IDRelazioneUtenteSkillGatewayConfigurazioneAlexa":

                                        if (reader.Read())
                                            Value = reader.Value.Trim();

                                        break;
                                }
                            }
                        }
                    }
                }

                return Value;
            }

            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns true only if the file named IDNetwork + ".txt" is absent after the delete
        /// attempt; a missing file counts as success.
        /// </summary>
        private bool DeleteAlexaConfigurationFileOnLocal()
        {
            var _FileManager = new FileManager();

            try
            {

                if (_FileManager.FileExists(App.CurrentConfiguration.IDNetwork + ".txt", FolderType.ApplicationData))
                {
                    _FileManager.Deletefile(App.CurrentConfiguration.IDNetwork + ".txt", FolderType.ApplicationData);
                }

                // Re-checks existence rather than trusting Deletefile, so a delete that silently
                // did nothing returns false.
                if (_FileManager.FileExists(App.CurrentConfiguration.IDNetwork + ".txt", FolderType.ApplicationData))
                {
                    _FileManager = null;
                    return false;
                }
                else
                {
                    _FileManager = null;
                    return true;
                }
            }

            catch (Exception ex)
            {
                _FileManager = null;
                return false;
            }
        }

        /// <summary>
        /// Queues a server request to remove the current network's Alexa configuration record,
        /// tagged DeleteAlexaConfigurationOnDB in lstIdRequest.
        /// </summary>
        private void DeleteAlexaConfigurationFileOnDatabase()
        {
            try
            {
                Guid id = Guid.NewGuid();
                lstIdRequest.Add(id.ToString(), "DeleteAlexaConfigurationOnDB");
                App.Settings.DeleteAlexaConfigurationOnDB(id, App.CurrentConfiguration.IDNetwork);
            }

            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Queues removal of the relation record for the current IDNetwork, with the request id
        /// tracked under the method's own name.
        /// </summary>
        private void DeleteAlexaConfAssociationWithGwIp()
        {
            try
            {
                Guid id = Guid.NewGuid();
                lstIdRequest.Add(id.ToString(), "DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa");
                App.Settings.DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa(id, App.CurrentConfiguration.IDNetwork);
            }

            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Asks the server to delete the file named IDNetwork + ".txt", the same name the local
        /// delete uses.
        /// </summary>
        private void DeleteAlexaConfigurationFileOnServer()
        {
            try
            {
                Guid id = Guid.NewGuid();
                lstIdRequest.Add(id.ToString(), "DeleteAlexaConfigurationFileOnServer");
                App.Settings.DeleteAlexaConfigurationFileOnServer(id, App.CurrentConfiguration.IDNetwork + ".txt");
            }

            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// True if any lamp flagged IsAlexaManagement has a driver whose BllSName equals
        /// SelectedLamp.SName. A null SelectedLamp or list throws, which is caught and gives false.
        /// </summary>
        private bool CheckIfMiniGwHasAlexa()
        {
            try
            {

                foreach(LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {

                    foreach(var LampDriver in Lamp.ListLampDrivers)
                    {
                        if(LampDriver.BllSName == SelectedLamp.SName && Lamp.IsAlexaManagement == true)
                        {
                            return true;
                        }
                    }

                }
            return false;
            }

            catch(Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// On iOS, every model except Iphone_X gets a 20-unit top margin on the image and 5 on the
        /// name label. Other platforms keep their existing margins.
        /// </summary>
        private void SetImageMarginBasedOnOs()
        {
            try
            {
                if (Device.RuntimePlatform == "iOS" && App.IosModel != App.ModelsIos.Iphone_X)
                {
                    imgLamp.Margin = new Thickness(0, 20, 0, 5);
                    lblLampName.Margin = new Thickness(0, 5, 0, 0);
                }
            }

            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Matches are exact, trailing spaces included: "BLL MGW " is supported but "BLL MGW" is
        /// not. Both the space and asterisk variants of each of the six codes are listed.
        /// </summary>
        private bool CheckIfDeviceSupportProximityReset(string strSname)
        {
            try
            {

                var ListDeviceSpecified = new List<string> { "BLL DA  ", "BLL*DA  ", "BLL LV1 ", "BLL*LV1 ", "BLL VOL ", "BLL*VOL ", "BLL SE4 ", "BLL*SE4 ", "BLL MGW ", "BLL*MGW ", "BLL PB3 ", "BLL*PB3 " };

                if (ListDeviceSpecified.Contains(strSname))
                {
                    return true;
                }

                return false;

            }

            catch (Exception ex)
            {
                return false;
            }
        }

        private bool CheckIfMgwHasWiFiConfigured(string strSname)
        {
            try
            {
                if (strSname.Contains("MGW"))
                {

                    foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {

                        // A lamp with no drivers makes [0] throw, and a null strSname throws at
                        // Contains; both are caught and return false.
                        if (Lamp.ListLampDrivers[0].BllSName == strSname && Lamp.SSID != "" && Lamp.SSID != null && Lamp.DCHPIpAddress != "" && Lamp.DCHPIpAddress != null && Lamp.DCHPIpAddress != "0.0.0.0" && Lamp.DCHPIpAddress != "192.168.3.200" && Lamp.DCHPIpAddress != "192.168.5.1")
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Both branches show the grid with bold italic status text under the same title. The error
        /// branch uses the not-configured text, red and warning.png; the other uses the configured
        /// text, green and check.png.
        /// </summary>
        private void ShowDataGridMiniGw(bool IsConfigurationInError)
        {
            try
            {

                if (IsConfigurationInError)
                {
                    Grid_StatusWifi.IsVisible = true;
                    lblStatusWifi.Text = AppResources.txtStatusWiFiNotConfigured;
                    lblStatusWifi.FontAttributes = FontAttributes.Bold;
                    // The |= adds Italic to the Bold set on the previous line, so the label ends
                    // up both bold and italic.
                    lblStatusWifi.FontAttributes |= FontAttributes.Italic;
                    lblStatusWifi.TextColor = Color.Red;
                    lblTitleStatusWiFi.Text = AppResources.txtStatusWifi;
                    StatusWifiIcon.Source = "warning.png";
                }
                else
                {
                    Grid_StatusWifi.IsVisible = true;
                    lblStatusWifi.Text = AppResources.txtStatusWiFiConfigured;
                    lblStatusWifi.FontAttributes = FontAttributes.Bold;
                    lblStatusWifi.FontAttributes |= FontAttributes.Italic;
                    lblStatusWifi.TextColor = Color.FromHex("#2AB200");
                    lblTitleStatusWiFi.Text = AppResources.txtStatusWifi;
                    StatusWifiIcon.Source = "check.png";
                }

            }

            catch (Exception ex)
            {

            }
        }

    }

}
