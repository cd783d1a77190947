/*
 * Drives the app's Alexa, remote access and heat map screens end to end against a cloud fixture
 * and a gateway fixture, then checks both what the screens show and what lands in the cloud's data
 * folder and the gateway's files. Each test first calls Boot, which logs a premium user in through
 * the login screen and then puts a network holding a gateway and two lamps straight into the app's
 * static state. A test then opens a page with Open, taps through it with Steps and waits on a
 * message with Until, all through the one Phone held in the phone field. Dispose swaps the open
 * page out before the phone and its folder are disposed.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Draderex.Tests
{
    /// <summary>
    /// Alexa, remote access and the heat map: the Alexa, remote access and heat map jobs
    /// against the cloud service and the gateway stand-in.
    /// </summary>
    public class RemoteTests : IClassFixture<CloudFixture>, IClassFixture<GatewayFixture>, IDisposable
    {
        /// <summary>
        /// The fixtures are shared by every test of the class; the tests keep their accounts apart
        /// by each using a different mail.
        /// </summary>
        readonly CloudFixture cloud;
        readonly GatewayFixture gw;
        /// <summary>
        /// Set only by Boot, so every test must call Boot before any helper or Dispose touches it,
        /// or they hit a null reference.
        /// </summary>
        Phone phone;

        public RemoteTests(CloudFixture cloud, GatewayFixture gw)
        {
            this.cloud = cloud;
            this.gw = gw;
        }

        public void Dispose()
        {
            // Puts an empty page in place of the open one on the main thread; the wait lets that
            // swap run before the phone and its folder are disposed.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => App.MasterDetailPage.Detail = new Xamarin.Forms.ContentPage());
            phone.Do("wait 1");
            phone.Dispose();
        }

        /// <summary>
        /// A premium cloud user logged in with the current cloud network "Home" holding the mini
        /// gateway (LAN 127.0.0.2, ZeroTier 127.0.0.3 unless given) and the lamps 001A (W) and 001B (RGB).
        /// </summary>
        NetworkInfo Boot(string mail, string zeroTierIp = "127.0.0.3")
        {
            // The account has to exist in the cloud before the login screen below uses it.
            cloud.Account(mail, "pw1");
            // The settings file is written before the app starts, so its first web service calls
            // already go to the fixture's URL.
            phone = new Phone(home =>
            {
                Directory.CreateDirectory(Path.Combine(home, "ApplicationData"));
                File.WriteAllText(Path.Combine(home, "ApplicationData", GlobalSettings.SettingsFileName), "{\"WsAddress\":\"" + cloud.Url + CloudFixture.ServicePath + "\"}");
            });
            // Logs in through the advanced entry; the first wait lets the login fields appear and
            // the last lets the login finish.
            phone.Do("tap lblAdvanced");
            phone.Do("wait 1");
            phone.Do("type txtUserName " + mail);
            phone.Do("type txtPwd pw1");
            phone.Do("tap BoxLogin");
            phone.Do("wait 2");
            // The network is built in code rather than through the screens: gateway at index 0,
            // Kitchen at 1 and Desk at 2, an order that J24 and D1 index into.
            var network = new NetworkInfo { IDNetwork = Guid.NewGuid().ToString(), NetworkName = "Home", CloudEnabled = true, PermissionType = NetworkInfo.Typeusr.Owner };
            network.AppBllNetworkDetails.ListNwkLamps.Add(Lamp("MGW", "BLL MGW D0:4B:11:00:00:09", "0000", "W", "127.0.0.2", zeroTierIp));
            network.AppBllNetworkDetails.ListNwkLamps.Add(Lamp("Kitchen", "BLL*LV4 D0:4B:11:00:00:01", "001A", "W", "", ""));
            network.AppBllNetworkDetails.ListNwkLamps.Add(Lamp("Desk", "BLL*LV4 D0:4B:11:00:00:02", "001B", "RGB", "", ""));
            App.Networks.Add(network);
            // The configuration string is rebuilt from the lamps before it is saved, compressed,
            // to the app folder.
            network.UpdateConfigurationString();
            App.Settings.SaveCompressionConfigurationFile(network.IDNetwork, network.ConfigurationString).Wait();
            // The wait after this call lets the refresh it starts settle before the test sets the
            // current configuration itself.
            App.Settings.CheckIfRefreshcloud(network.IDNetwork);
            phone.Do("wait 2");
            // These are set after the waits so nothing during login or refresh replaces them; the
            // gateway address and SSH port point the gateway jobs at the fixture.
            App.CurrentConfiguration = network;
            App.CurrentUser.Usertype = AppUser.Typeusr.Premium;
            App.Settings.IPAddressNewGateway = "127.0.0.2";
            App.Settings.SshPortGw = gw.SshPort;
            App.Bluetooth = App.Bluetooth ?? new Ble();   // as the dashboard of the network does on the way
            return network;
        }

        /// <summary>
        /// Each lamp gets one driver; only the lamp named MGW gets the gateway icon, SSID and
        /// background image.
        /// </summary>
        static LampDetails Lamp(string name, string sname, string address, string type, string ip, string zeroTierIp)
        {
            var lamp = new LampDetails { LampName = name, Title = name, DCHPIpAddress = ip, ZeroTierIpAddress = zeroTierIp, IdLamp = Guid.NewGuid().ToString() };
            if (name == "MGW") { lamp.Icon = "gateway_mini.png"; lamp.SSID = "HomeWiFi"; lamp.BackgroundImage = "gateway_mini_dashboard.png"; }
            lamp.ListLampDrivers.Add(new LampDriverDetails { BllSName = sname, BllAddress = address, BllDeviceType = type, BllFwVersion = "120" });
            return lamp;
        }

        /// <summary>Opens the page of the menu entry, as tapping it does.</summary>
        string Open(Type page)
        {
            // Finds the menu entry by page type; Single throws if none or more than one entry has
            // that type.
            Sample sample = SamplesDefinition.SamplesGroupedByCategory.SelectMany(g => g).Single(s => s.PageType == page);
            // The page is built and set on the main thread; the one-second wait lets it appear and
            // returns its screen.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => App.MasterDetailPage.Detail = NavigationPageHelper.Create((Xamarin.Forms.Page)Activator.CreateInstance(sample.PageType)));
            return phone.Do("wait 1");
        }

        /// <summary>Runs the commands, each followed by a second of time; the last screen.</summary>
        string Steps(params string[] commands)
        {
            // With no commands the result is the empty string, not the current screen.
            string screen = "";
            foreach (string c in commands)
            {
                phone.Do(c);
                screen = phone.Do("wait 1");
            }
            return screen;
        }

        /// <summary>Lets time pass until the screen shows the text (at most 80 s); the last screen.</summary>
        string Until(string expect)
        {
            // Checks the screen before each wait, so a text already shown returns at once; after
            // 80 waits it returns the screen anyway and the caller's assertion fails.
            for (int i = 0; i < 80 && !phone.Screen.Contains(expect); i++)
                phone.Do("wait 1");
            return phone.Screen;
        }

        /// <summary>D2's path: Alexa for "Home" with the given lamps, from the "+" of the Alexa page.</summary>
        string ConfigureAlexa(params string[] lamps)
        {
            // The OK taps and the Home tap answer the wizard's dialogs in turn; the lamps are then
            // tapped by name, and the last two OK taps close the closing dialogs and return the
            // list page's screen.
            Open(typeof(AlexaConfigurationListPage));
            Steps("tap imgAdd", "tap BoxOk", "tap BoxOk", "tap BoxOk", "tap Home", "tap BoxOk");
            Steps(lamps.Select(l => "tap " + l).ToArray());
            phone.Do("tap BoxConfirm");
            Until("Alexa initial configuration completed.");
            return Steps("tap BoxOk", "tap BoxOk");
        }

        /// <summary>The network's records of a list of the cloud store.</summary>
        System.Text.Json.JsonElement[] Store(string list, NetworkInfo network) =>
            System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(cloud.Data, "cloud.json"))).RootElement.GetProperty(list)
                .EnumerateArray().Where(r => r.GetProperty("IDNetwork").GetString() == network.IDNetwork).ToArray();

        /// <summary>
        /// The Alexa text the cloud keeps for a network, one file per network ID under the data
        /// folder.
        /// </summary>
        string AlexaFile(NetworkInfo network) => File.ReadAllText(Path.Combine(cloud.Data, "alexa", network.IDNetwork + ".txt"));

        [Fact]
        public void D2_ConfigureAlexaDevicesForANetwork()
        {
            var network = Boot("d2@example.com");
            var list = ConfigureAlexa("Kitchen", "Desk");

            // The list row shows the network name and a count of two lamps.
            Assert.Contains("Label \"Home\" | Label \"2\"", list);
            Assert.True(network.IsAlexaConfigured);
            var file = AlexaFile(network);
            // A W lamp gets power and brightness and an RGB lamp adds color; an FFFF endpoint is
            // expected in the file as well, though neither lamp has that address.
            Assert.Contains("{\"endpoint_id\":\"001A\",\"friendly_name\":\"Kitchen\",\"capabilities\":[\"power\",\"brightness\"]", file);
            Assert.Contains("{\"endpoint_id\":\"001B\",\"friendly_name\":\"Desk\",\"capabilities\":[\"power\",\"brightness\",\"color\"]", file);
            Assert.Contains("\"endpoint_id\":\"FFFF\"", file);
            // The cloud store must hold exactly the text of the file, and the relation must carry
            // the gateway's ZeroTier address given to Boot.
            Assert.Equal(file, Store("AlexaConfigurations", network).Single().GetProperty("Configuration").GetString());
            Assert.Equal("127.0.0.3", Store("AlexaRelations", network).Single().GetProperty("GatewayIpAddress").GetString());
        }

        [Fact]
        public void D4_DisableAlexaForANetwork()
        {
            var network = Boot("d4@example.com");
            ConfigureAlexa("Kitchen");
            // Once the delete is confirmed the list empties, and the cloud must then hold no file,
            // configuration or relation for the network.
            phone.Do("tap BoxDelete");
            phone.Do("tap CONFIRM");
            var list = Until("listAlexaConfiguration (0 items)");

            Assert.Contains("ListView listAlexaConfiguration (0 items)", list);
            Assert.False(network.IsAlexaConfigured);
            Assert.False(File.Exists(Path.Combine(cloud.Data, "alexa", network.IDNetwork + ".txt")));
            Assert.Empty(Store("AlexaConfigurations", network).Concat(Store("AlexaRelations", network)));
        }

        [Fact]
        public void D4_DisablingAlexaWithoutTheCloudTellsItAndFreesThePage()
        {
            Boot("d4off@example.com");
            ConfigureAlexa("Kitchen");
            // The address is changed and a new WsCentral made after it, so the delete below
            // reaches no cloud.
            App.Settings.WsAddress = "http://127.0.0.1:9" + CloudFixture.ServicePath;   // the phone offline
            App.Ws = new WsCentral();
            phone.Do("tap BoxDelete");
            phone.Do("tap CONFIRM");
            Until("Error deleting the data on the server.");

            // After the error, one OK must return to the list page rather than leave the page
            // waiting.
            Assert.StartsWith("== AlexaConfigurationListPage", Steps("tap BoxOk"));
        }

        [Fact]
        public void D3_ChangeWhichDevicesAlexaControls()
        {
            var network = Boot("d3@example.com");
            // Starts from a file holding only Kitchen, then adds Desk from the network's details
            // page.
            ConfigureAlexa("Kitchen");
            Assert.DoesNotContain("\"Desk\"", AlexaFile(network));
            Steps("tap Home", "tap BoxAddLamps", "tap Desk", "tap BoxConfirm");
            Assert.Contains("Alexa configuration updated.", Until("Alexa configuration updated."));
            var details = Steps("tap BoxOk");

            Assert.Contains("Label \"Kitchen\"", details);
            Assert.Contains("Label \"Desk\"", details);
            Assert.Contains("{\"endpoint_id\":\"001B\",\"friendly_name\":\"Desk\"", AlexaFile(network));
            Assert.Equal(AlexaFile(network), Store("AlexaConfigurations", network).Single().GetProperty("Configuration").GetString());
        }

        [Fact]
        public void J24_LoadAMapPlaceALampSaveAndSendItViewTheHeatMap()
        {
            // A blank 40 by 30 PNG is written to the temp folder and named in the variable before
            // Boot, so the app starts with it set.
            string image = Path.Combine(Path.GetTempPath(), "draderex-map-" + Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new SkiaSharp.SKBitmap(40, 30))
                File.WriteAllBytes(image, bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray());
            Environment.SetEnvironmentVariable("DRADEREX_CAMERA_IMAGE", image);
            var network = Boot("j24@example.com");
            // Drops Desk, leaving only the gateway and Kitchen on the network.
            network.AppBllNetworkDetails.ListNwkLamps.RemoveAt(2);
            phone.Do("tap imgHamburger");
            phone.Do("tap Heat map configuration");
            Steps("tap BoxOk", "tap imgSetting", "tap Load map", "tap BoxAccept");
            Assert.Contains("Map loaded.", Until("Map loaded."));
            // The press and release at 100,100 on the canvas place Kitchen; the assertions below
            // expect its stored position as 300;300.
            Steps("tap BoxOk", "tap imgSetting", "tap Add device to map", "tap Kitchen", "touch canvasView pressed 100 100", "touch canvasView released 100 100", "tap imgCheck");
            // Sending ends twice in the same message, so after the first OK and accept the second
            // Until waits for it again.
            Steps("tap imgSetting", "tap Save and send configuration", "tap BoxAccept");
            Until("Before connecting");
            phone.Do("tap BoxOk");
            Assert.Contains("Files loaded on the gateway.", Until("Files loaded on the gateway."));
            Steps("tap BoxOk", "tap BoxAccept");
            Until("Files loaded on the gateway.");
            // The heat map page must load from the gateway's LAN address.
            Assert.Contains("WebView Wp (http://127.0.0.2/Heatmap/Heatmap_1-0-0.html)", Steps("tap BoxOk", "tap imgSetting", "tap View heat map"));

            // Index 1 is Kitchen once Desk has been removed.
            var kitchen = network.AppBllNetworkDetails.ListNwkLamps[1];
            Assert.StartsWith(kitchen.IdLamp + ";300;300;", App.Settings.GetLocalLampsConfiguration(network.IDNetwork).Result);
            Assert.StartsWith(kitchen.IdLamp + ";300;300;BLL*LV4 D0:4B:11:00:00:01;", Store("LampPositions", network).Single().GetProperty("Positions")[0].GetString());
            // The gateway's map line carries Kitchen's MAC and address, and the PIR file pairs the
            // address with the MAC, ending in CRLF.
            Assert.Equal("ID001;BLL*LV4 D0:4B:11:00:00:01;00158D00011B001A;300;300;0;0|", gw.Read("www/Geomap.txt"));
            Assert.Equal("001A;D0:4B:11:00:00:01\r\n", gw.Read("root/AddressPir.txt"));
            Assert.True(File.Exists(gw.File("www/Heatmap/images/map.png")));
            Assert.True(File.Exists(Path.Combine(cloud.Data, "maps", network.IDNetwork + ".txt")));
        }

        [Fact]
        public void D1_MakeTheMiniGatewayReachableOverZeroTier()
        {
            // An empty ZeroTier address on the gateway makes the "+" of the Alexa page set up
            // ZeroTier on the gateway first, ending in "Configuration saved."
            var network = Boot("d1@example.com", "");
            App.Settings.ZeroTierApiAddress = "http://127.0.0.2:" + gw.ZeroTierPort + "/";
            Open(typeof(AlexaConfigurationListPage));
            phone.Do("tap imgAdd");

            Assert.Contains("Configuration saved.", Until("Configuration saved."));
            Assert.Equal("127.0.0.3", network.AppBllNetworkDetails.ListNwkLamps[0].ZeroTierIpAddress);
            // Reads the ten-character secret now in the gateway's ZeroTier config and requires the
            // fixture's central file to list it as an authorized node.
            string member = System.Text.RegularExpressions.Regex.Match(gw.Read("etc/config/zerotier"), "option secret '(\\w{10})").Groups[1].Value;
            Assert.Matches("\"nodeId\": ?\"" + member + "\",\\s*\"authorized\": ?true", File.ReadAllText(gw.Root + ".zerotier-central.json"));
        }

        [Fact]
        public void G3_SwitchRemoteAccessOnRewritesTheGatewayZeroTierFile()
        {
            Boot("g3@example.com");
            Open(typeof(RemoteControlPage));
            // Switching on must rewrite the gateway's ZeroTier file with the generate secret and
            // report completion.
            phone.Do("toggle swEnableDisable");
            Assert.Contains("Connection configuration completed.", Until("Connection configuration completed."));
            Assert.Contains("option secret 'generate'", gw.Read("etc/config/zerotier"));

            // The phone turned with the switch on lays the page out anew: that alone leaves the gateway alone.
            Steps("tap BoxOk");
            // Changing the secret marks the file, so a second write by the page would show as the
            // kept value being gone.
            gw.Write("etc/config/zerotier", gw.Read("etc/config/zerotier").Replace("'generate'", "'kept'"));
            // A layout pass at 640 by 360 on the main thread plays the phone turning; over the
            // next three seconds no new completion may appear.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => ((Xamarin.Forms.NavigationPage)App.MasterDetailPage.Detail).CurrentPage.Layout(new Xamarin.Forms.Rectangle(0, 0, 640, 360)));
            Assert.DoesNotContain("Connection configuration completed.", Steps("wait 3"));
            Assert.Contains("option secret 'kept'", gw.Read("etc/config/zerotier"));

            // The page tells the outcome again when switched on again.
            Steps("toggle swEnableDisable");
            // Switching off and on again must bring the completion message once more.
            phone.Do("toggle swEnableDisable");
            Assert.Contains("Connection configuration completed.", Until("Connection configuration completed."));
        }

        [Fact]
        public void G3_SwitchingRemoteAccessOnWithTheGatewayOutOfReachTellsItAndFreesThePage()
        {
            Boot("g3off@example.com");
            // The gateway fixture is not at this address, so the connection the switch starts
            // fails.
            App.Settings.IPAddressNewGateway = "127.0.0.9";   // the phone off the gateway's LAN
            Open(typeof(RemoteControlPage));
            phone.Do("toggle swEnableDisable");
            Assert.Contains("Error connecting to the gateway.", Until("Error connecting to the gateway."));

            // The OK of the error must leave no wait message on the screen.
            Assert.DoesNotContain("Please wait", Steps("tap BoxOk"));
        }
    }
}
