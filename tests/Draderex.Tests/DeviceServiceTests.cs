using System;
using System.IO;
using System.Linq;
using Plugin.BLE.Simulation;
using Xunit;

namespace Draderex.Tests
{
    /// <summary>
    /// Device services: power-on TX commands, DALI bus, forced reset, mini gateway Wi-Fi.
    /// </summary>
    public class DeviceServiceTests
    {
        const string W = "BLL 2GO D0:4B:11:00:00:01", DA = "BLL DA  D0:4B:11:00:00:08", MGW = "BLL MGW D0:4B:11:00:00:09";
        /// <summary>
        /// Basic mode, network "Home" whose one device is the simulated node Name: lamp "L1" at address A001 (hex),
        /// firmware 190, the node given that identity; the dashboard connects, unless not connected (a fresh start: no link).
        /// </summary>
        static Phone Network(string name, bool connected = true)
        {
            var phone = Phone.OnRadio();
            phone.Run("tap lblBasic", "wait 1", "type txtInputEntry Home", "tap BoxImgOk", "wait 1", "tap BoxImgOk", "wait 2");
            var network = App.CurrentConfiguration;
            // A device of a network advertises '*' at index 3.
            var node = SimulatedNodes.Find(name);
            typeof(SimulatedNode).GetProperty("Name").SetValue(node, "BLL*" + node.Name.Substring(4));
            var lamp = new LampDetails { IdLamp = Guid.NewGuid().ToString(), LampName = "L1", Title = "L1" };
            lamp.ListLampDrivers.Add(new LampDriverDetails { BllAddress = "A001", BllHwPassword = "PASSWORD01", BllSName = node.Name, BllMac = node.Mac, BllUnitId = "",
                BllDeviceType = "W", BllFwVersion = "190", BllCmdType = "0" });
            network.AppBllNetworkDetails.ListNwkLamps.Add(lamp);
            node.Registers[11] = "A001 ";
            node.Registers[100] = "PASSW";
            node.Registers[101] = "ORD01";
            typeof(BllNetworkDetails).GetProperties().Where(p => p.Name.StartsWith("BllKey_")).OrderBy(p => int.Parse(p.Name.Substring(7)))
                .Select(p => (string)p.GetValue(network.AppBllNetworkDetails)).ToArray().CopyTo(node.Keys, 0);
            network.UpdateConfigurationString();
            App.Settings.SaveCompressionConfigurationFile(network.IDNetwork, network.ConfigurationString).Wait();
            App.Settings.SaveListNetworks();
            if (!connected)
                return phone;
            // The dashboard connects to a node of the network (refreshed when the first try fails).
            phone.Run("tap imgHamburger", "tap Current network");
            for (int i = 0; i < 20 && App.Bluetooth?.ConnectedDevice == null; i++)
                phone.Do(phone.Screen.Contains("Connection to the device failed") ? "tap BoxRight" : "wait 1");
            return phone;
        }

        static void Open(Phone phone, Xamarin.Forms.Page page) =>
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => App.MasterDetailPage.Detail = NavigationPageHelper.Create(page));

        static string Registers(string node, params int[] numbers) => string.Join("|", numbers.Select(n => SimulatedNodes.Find(node.Substring(8)).Register(n)));

        /// <summary>P1-P3: L1 (address A001, hex) is to switch the whole network on 10 s after power-up.</summary>
        [Fact]
        public void APowerOnCommandIsWrittenToItsMasterStoredListedAndOpened()
        {
            using (var phone = Network(W))
            {
                Open(phone, new PowerOnTxCommandListPage());
                phone.Run("wait 1", "tap BoxRight", "wait 1", "tap GridOn", "tap GridBroadcast", "tap BoxRight", "wait 6");
                Assert.Equal("00010|NFFFF|WF100|1    ", Registers(W, 102, 111, 112, 113));
                Assert.Contains("<bll:bllidpowerontxcommand1>10#ON#WHOLE NETWORK#L1<", phone.Stored());
                Assert.Contains("Label \"10 sec\" | Label titleEffect \"Effect\" | Label \"ON\" | Label titleDestination \"Destination\" | Label \"WHOLE NETWORK\" | "
                    + "Label titleMaster \"Master\" | Label \"Lamp: L1\"", phone.Run("tap BoxOk", "wait 2"));
                var opened = phone.Run("tap 10 sec", "wait 2");
                Assert.Contains("Label lblSS \"10s\"", opened);
                // Only the selected effect and destination show their label.
                Assert.Contains("Label lblOn ", opened);
                Assert.Contains("Label lblBroadcast ", opened);
            }
        }

        /// <summary>Power-on encoding: a delay of 1 min 10 s in seconds, a 50 % dimmer level per mille, read back as sent.</summary>
        [Fact]
        public void ADimmerPowerOnCommandIsEncodedPerMille()
        {
            using (var phone = Network(W))
            {
                Open(phone, new PowerOnTxCommandListPage());
                Assert.Contains("Power-on command saved.", phone.Run("wait 1", "tap BoxRight", "wait 1", "tap boxMMPlus", "tap GridDimmer", "wait 1", "tap imgEditDimmer", "wait 1",
                    "pick listViewOptionsMenu 4", "wait 1", "tap GridBroadcast", "tap BoxRight", "wait 6"));
                Assert.Equal("00070|NFFFF|WI106|00500", Registers(W, 102, 111, 112, 113));
            }
        }

        /// <summary>P4.</summary>
        [Fact]
        public void APowerOnCommandIsDeleted()
        {
            using (var phone = Network(W))
            {
                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].ListLampDrivers[0].ListDriverPowerOnTxCommands.Add(new PowerOnTxCommand(1, "10#ON#WHOLE NETWORK#L1"));
                Open(phone, new PowerOnTxCommandListPage());
                phone.Run("wait 1", "tap BoxDelete", "wait 1", "tap CONFIRM", "wait 2");
                Assert.Contains("Power-on command deleted.", phone.Screen);
                Assert.DoesNotContain("powerontxcommand", phone.Stored());
            }
        }

        /// <summary>A Master user opens the forced reset list from the menu entry that only Master users get, and taps L1.</summary>
        static string ForcedReset(Phone phone)
        {
            App.CurrentUser.Usertype = AppUser.Typeusr.Master;
            App.Settings.isUserChanged = true;
            var sample = SamplesDefinition.SamplesGroupedByCategory.SelectMany(g => g).Single(s => s.PageType == typeof(ForcedResetScanListPage));
            Open(phone, (Xamarin.Forms.Page)Activator.CreateInstance(sample.PageType));
            return phone.Run("wait 8", "tap L1", "wait 8");
        }

        /// <summary>F1: the device of the network goes back to its factory identity and leaves the network
        /// (firmware above 185 by RST, up to 185 by the mesh RESET!).</summary>
        [Theory]
        [InlineData("00190")]
        [InlineData("00185")]
        public void AForcedResetGivesTheDeviceItsFactoryIdentity(string firmware)
        {
            using (var phone = Network(W))
            {
                SimulatedNodes.Find(W.Substring(8)).Registers[1] = firmware;
                ForcedReset(phone);
                Assert.Contains("Lamp restored.", phone.Run("tap lblButton", "wait 1", "tap BoxOk", "wait 20"));
                var node = SimulatedNodes.Find(W.Substring(8));
                Assert.Equal(W + " 0000 0000000000", node.Name + " " + node.Address + " " + node.Password);
                Assert.DoesNotContain("<cloud:lampname>L1<", phone.Stored());
            }
        }

        /// <summary>F2, from a fresh start: a device saved in the network (BLL*) that advertises its factory name is given
        /// its network name back; an empty name sends nothing.</summary>
        [Fact]
        public void ADeviceIsGivenANewNamePrefix()
        {
            using (var phone = Network(W, false))
            {
                var node = SimulatedNodes.Find(W.Substring(8));
                typeof(SimulatedNode).GetProperty("Name").SetValue(node, W);
                ForcedReset(phone);
                // An empty name sends nothing; the button asks again.
                Assert.Contains("== InputPopup", phone.Run("tap btnChangeSName", "wait 1", "tap BoxOk", "wait 1", "tap BoxImgOk", "wait 2", "tap btnChangeSName", "wait 1", "tap BoxOk", "wait 1"));
                Assert.Equal(W, node.Name);
                Assert.Contains("SName updated.", phone.Run("type txtInputEntry BLL*2GO", "tap BoxImgOk", "wait 5"));
                Assert.Equal("BLL*2GO D0:4B:11:00:00:01", node.Name);
                Assert.Contains("Label \"L1\" | Label lblAddress \"BLL*2GO D0:4B:11:00:00:01\" | Image (bluetooth_icon1.png)", phone.Run("tap BoxOk", "wait 1", "back", "wait 8"));
                Assert.DoesNotContain(W, phone.Screen);
            }
        }

        /// <summary>
        /// The DALI page of L1, a DALI interface set to BUS DALI (as its device page opens it), after a discovery
        /// of its bus (drivers 00 W and 01 TW).
        /// </summary>
        static string Discovered(Phone phone)
        {
            var dali = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0];
            dali.ListLampDrivers[0].BllDeviceType = "BUS DALI";
            Open(phone, new ConfigDaliBusInterfacePage(dali, false));
            return phone.Run("wait 2", "tap BoxDiscovery", "wait 14");
        }

        /// <summary>L1.</summary>
        [Fact]
        public void TheDriversOfADaliBusAreDiscovered()
        {
            using (var phone = Network(DA))
            {
                Assert.Contains("DALI drivers found 2", Discovered(phone));
                Assert.Contains("Label \"DALI Driver (Address 00)\" | Label \"W\"", phone.Do("tap BoxOk"));
                Assert.Contains("Label \"DALI Driver (Address 01)\" | Label \"TW\"", phone.Screen);
            }
        }

        /// <summary>L2: a driver added to the bus without a short address gets the first free one; configure all renumbers the bus.</summary>
        [Fact]
        public void ADriverWithoutAddressIsAddressed()
        {
            using (var phone = Network(DA))
            {
                Discovered(phone);
                var added = new SimulatedDaliDriver { DeviceTypes = { 6 } };
                SimulatedNodes.Find(DA.Substring(8)).DaliDrivers.Add(added);
                // A driver page was open in between.
                phone.Run("tap BoxOk", "wait 1", "tap DALI Driver (Address 00)", "wait 5", "back", "wait 3");
                // A discovery cancelled from its loading popup does not stop the configure that follows.
                phone.Run("tap BoxDiscovery", "wait 1", "tap boxCancel", "wait 11");
                Assert.Contains("DALI drivers found 3", phone.Run("tap btnConfigDevicesNoAddr", "wait 14"));
                Assert.Equal(2, added.ShortAddress);
                Assert.Contains("Label \"DALI Driver (Address 02)\"", phone.Do("tap BoxOk"));
                // Configure all: every driver is addressed again, from 00.
                added.ShortAddress = 7;
                Assert.Contains("DALI drivers found 3", phone.Run("tap btnConfigAllDevices", "wait 1", "tap CONFIRM", "wait 14"));
                Assert.Equal(2, added.ShortAddress);
            }
        }

        /// <summary>L3: driver 01 (TW) becomes the lamp "Desk" of the network with its three default scenes.</summary>
        [Fact]
        public void ADaliDriverIsAddedToTheNetwork()
        {
            using (var phone = Network(DA))
            {
                Discovered(phone);
                Assert.Contains("Lamp added to the network.", phone.Run("tap BoxOk", "wait 1", "tap DALI Driver (Address 01)", "wait 5", "tap lblButton", "wait 1",
                    "type txtInputEntry Desk", "tap BoxImgOk", "wait 20"));
                Assert.Equal("DAa01,DAc032,DAaff,DAdtr255,DAc045,DCa01f0003,DCa01d254,DCa01t0000,DCa01s01,DCa01t0500,DCa01s02,DCa01t1000,DCa01s03",
                    string.Join(",", SimulatedNodes.Find(DA.Substring(8)).DaliCommands));
                Assert.Matches("<cloud:lampname>Desk</cloud:lampname>.*<bll:blldevicetype>TW</bll:blldevicetype>.*<bll:blladdress>01</bll:blladdress><bll:bllsname>BLL DALI</bll:bllsname>", phone.Stored());
            }
        }

        /// <summary>L3: driver 00 (DT6) shows W with no choice; driver 01 (DT8, DT6) offers W and TW, is added as W and shows W when opened again.</summary>
        [Fact]
        public void ADaliDriverOffersTheTypesItSupports()
        {
            using (var phone = Network(DA))
            {
                Discovered(phone);
                Assert.Contains("Label lblType \"W\"\nBoxView boxType", phone.Run("tap BoxOk", "wait 1", "tap DALI Driver (Address 00)", "wait 5"));
                Assert.Contains("0. \"W\"\n  1. \"TW\"", phone.Run("back", "wait 3", "tap DALI Driver (Address 01)", "wait 5", "tap imgType", "wait 1"));
                phone.Run("pick listViewTypeMode 0", "wait 1", "tap lblButton", "wait 1", "type txtInputEntry Desk", "tap BoxImgOk", "wait 20");
                Assert.Contains("DCa01f0003,DCa01d170,DCa01c033", string.Join(",", SimulatedNodes.Find(DA.Substring(8)).DaliCommands));
                Assert.Contains("Label lblType \"W\"\nImage imgType", phone.Run("tap BoxOk", "wait 1", "back", "wait 3", "tap Desk", "wait 5"));
            }
        }

        /// <summary>The device page of L1, the mini gateway (it reports 127.0.0.2 once on Wi-Fi), opened from the scan list.</summary>
        static string MiniGateway(Phone phone)
        {
            Open(phone, new DeviceScanListPage());
            return phone.Run("wait 8", "tap L1", "wait 8");
        }

        /// <summary>The gateway's state is polled every 30 s: lets time pass until the outcome is shown (at most 30 s more).</summary>
        static string Alerted(Phone phone)
        {
            for (int i = 0; i < 30 && !phone.Screen.Contains("== AlertPopup"); i++)
                phone.Do("wait 1");
            return phone.Screen;
        }

        /// <summary>G1: the gateway gets the SSID and password (5 characters a register) and joins; its IP is stored.</summary>
        [Fact]
        public void TheMiniGatewayJoinsTheWiFiAndItsAddressIsStored()
        {
            using (var phone = Network(MGW))
            {
                MiniGateway(phone);
                phone.Run("tap btnConfigDali", "wait 1", "type txtInputEntrySSID HomeWiFi", "type txtInputEntryPSW secret123", "tap BoxImgOk", "wait 30");
                Assert.Contains("Configuration saved.", Alerted(phone));
                Assert.Equal("HomeW|iFi  |     |     |secre|t123 |00000", Registers(MGW, 900, 901, 902, 906, 910, 911, 491));
                Assert.Equal("127.0.0.2", App.Settings.IPAddressNewGateway);
                Assert.Contains("<bll:blldhcpipaddress>127.0.0.2<", phone.Stored());
            }
        }

        /// <summary>G2: a gateway on Wi-Fi is asked for its address again.</summary>
        [Fact]
        public void TheMiniGatewayAddressIsRefreshed()
        {
            using (var phone = Network(MGW))
            {
                var gateway = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0];
                gateway.SSID = "HomeWiFi";
                gateway.DCHPIpAddress = "127.0.0.3";
                SimulatedNodes.Find(MGW.Substring(8)).Registers[900] = "HomeW";
                SimulatedNodes.Find(MGW.Substring(8)).Registers[901] = "iFi  ";
                Assert.Contains("Label lblDhcpIpAddress \"127.0.0.3\"", MiniGateway(phone));
                phone.Run("tap btnUpdateIPAddress", "wait 1", "tap CONFIRM", "wait 30");
                Assert.Contains("Configuration saved.", Alerted(phone));
                Assert.Equal("127.0.0.2", gateway.DCHPIpAddress);
                Assert.Contains("<bll:blldhcpipaddress>127.0.0.2<", phone.Stored());
            }
        }
    }
}
