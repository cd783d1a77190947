/*
 * Drives the app end to end through a scripted Phone over simulated BLE nodes, and checks both
 * what the screen shows and what lands in the nodes' registers and the saved network
 * configuration. Every test starts from ScanList, which creates the network "Home" in basic mode
 * and waits for the scan list. Open, Add, AddAndOpen, AddSwitch and Dashboard then chain taps and
 * waits from that list. Steps that wait on the radio are followed by Until or a bounded wait loop,
 * because a tap returns before the device has replied. State is shared through the static App and
 * SimulatedNodes, so assertions read App.CurrentConfiguration and the node found by its MAC once
 * the UI steps finish.
 */
using System;
using System.IO;
using System.Linq;
using Plugin.BLE.Simulation;
using Xunit;

namespace Draderex.Tests
{
    /// <summary>
    /// Bluetooth: scanning, adding and configuring BLL devices of the current network and
    /// the dashboard, against the simulated nodes of stubs/Plugin.BLE/sample-nodes.json.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// The factory name of the 2GO lamp. It also names the node for "mute", "away" and "near",
        /// and the tests expect it back on the node after any reset.
        /// </summary>
        const string Lamp = "BLL 2GO D0:4B:11:00:00:01";

        /// <summary>Basic mode, a first network "Home" (the static password, or Password), the scan list filled.</summary>
        static Phone ScanList(string password = null, string nodes = null)
        {
            // Nodes is null for the default sample nodes, or the path to a rewritten copy such as
            // the one OtherNetworkNodes makes.
            var phone = Phone.OnRadio(nodes);
            phone.Do("tap lblBasic");
            phone.Do("wait 1");
            phone.Do("type txtInputEntry Home");
            phone.Do("tap BoxImgOk");
            // With no password the network keeps its default, and the tests then expect added
            // devices to receive STATIC_PAS.
            if (password != null)
            {
                // The static password switch must be on before the password is typed into the
                // entry.
                phone.Do("toggle swStaticPass");
                phone.Do("type txtInputEntry " + password);
            }
            phone.Do("tap BoxImgOk");
            // The list is ready only once it shows nine items; a tap on a device before that could
            // miss it.
            Until(phone, "lstScanDevices (9 items)");
            return phone;
        }

        /// <summary>The sample nodes, the first LV1 driver belonging to another network (address 0005, its own password).</summary>
        static string OtherNetworkNodes()
        {
            // A fresh GUID in the name keeps tests that rewrite the nodes from sharing a file.
            var file = Path.Combine(Path.GetTempPath(), "draderex-nodes-" + Guid.NewGuid().ToString("N") + ".json");
            // The match is exact, down to the LF line break and the six-space indent. If it
            // misses, the copy equals the sample and the later 0005 assertion fails. On a match,
            // the LV1 driver advertises BLL* with address 0005 and a non-factory password.
            File.WriteAllText(file, File.ReadAllText(Phone.NodesFile)
                .Replace("\"BLL LV1 D0:4B:11:00:00:04\",\n      \"Rssi\": -63,\n      \"Address\": \"0000\",\n      \"Password\": \"0000000000\"",
                         "\"BLL*LV1 D0:4B:11:00:00:04\",\n      \"Rssi\": -63,\n      \"Address\": \"0005\",\n      \"Password\": \"OTHERNWK!!\""));
            return file;
        }

        /// <summary>Runs the main loop until the screen shows Text (fails after Seconds).</summary>
        static string Until(Phone phone, string text, int seconds = 40)
        {
            // Polls in quarter-second steps, so the default of 40 s means up to 160 main-loop
            // turns; seconds = 5 gives 20.
            for (var i = 0; i < seconds * 4; i++)
            {
                var screen = phone.Do("wait 0.25");
                // A substring match on the rendered screen text, so Text can be a fragment such as
                // a label name with its opening quote.
                if (screen.Contains(text))
                    return screen;
            }
            // The message carries the last screen, so a timeout shows what was displayed instead
            // of the expected text.
            throw new Xunit.Sdk.XunitException("never shown: " + text + "\n" + phone.Screen);
        }

        /// <summary>From the scan list: opens SName (not in the network) once it is read.</summary>
        static void Open(Phone phone, string sname)
        {
            phone.Do("tap " + sname);
            // ADD shows only once the device has been read and while it is outside the network, so
            // this wait confirms both.
            Until(phone, "Button lblButton \" ADD");
        }

        /// <summary>From the scan list: opens SName, adds it to the network as Name, back to the list.</summary>
        static void Add(Phone phone, string sname, string name)
        {
            Open(phone, sname);
            phone.Do("tap lblButton");
            // Confirms the step shown after ADD; the name entry comes next.
            phone.Do("tap BoxOk");
            phone.Do("type txtInputEntry " + name);
            phone.Do("tap BoxImgOk");
            // Waits for the success message, then BoxOk closes it so the scan list is back for the
            // next step.
            Until(phone, "added to the network");
            phone.Do("tap BoxOk");
        }

        /// <summary>Adds SName as Name, then opens it again from the scan list (now in the network).</summary>
        static void AddAndOpen(Phone phone, string sname, string name)
        {
            Add(phone, sname, name);
            // A device of the network advertises '*' at index 3 instead of a space, so "BLL 2GO
            // D0:4B:11:00:00:01" becomes "BLL*2GO D0:4B:11:00:00:01".
            var saved = "BLL*" + sname.Substring(4);
            // The list must show the renamed entry before a tap by that name can find it.
            Until(phone, "lblAddress \"" + saved + "\"");
            phone.Do("tap " + saved);
            // For a device of the network, REMOVE takes the place of ADD.
            Until(phone, "Button lblButton \" REMOVE");
        }

        [Fact]
        public void ScanListsTheDevicesInRange()
        {
            using (var phone = ScanList())
            {
                Assert.Contains("Label \"LV RGBW 500\" | Label lblAddress \"BLL LV4 D0:4B:11:00:00:03\"", phone.Screen);
                Assert.Contains("Label \"MINI BLL GATEWAY\" | Label lblAddress \"BLL MGW D0:4B:11:00:00:09\"", phone.Screen);
            }
        }

        [Fact]
        public void AddALampGivesItTheNetworkIdentity()
        {
            using (var phone = ScanList())
            {
                Add(phone, Lamp, "Kitchen");

                var node = SimulatedNodes.Find("D0:4B:11:00:00:01");
                Assert.Equal("BLL*2GO D0:4B:11:00:00:01", node.Name);
                // The first device added gets address 0001, and the next one gets 0002, as
                // AddASensorAndADaliInterface shows.
                Assert.Equal("0001", node.Address);
                Assert.Equal("STATIC_PAS", node.Password);
                // The node's first key must equal the network's BllKey_1.
                Assert.Equal(App.CurrentConfiguration.AppBllNetworkDetails.BllKey_1, node.Keys[0]);
                // Reads the configuration back from storage rather than memory, so this checks
                // that it was written.
                var xml = App.Settings.LoadCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork);
                Assert.Contains("Kitchen", xml);
                Assert.Contains("BLL*2GO D0:4B:11:00:00:01", xml);
            }
        }

        [Fact]
        public void AddASensorAndADaliInterface()
        {
            using (var phone = ScanList())
            {
                Add(phone, "BLL SP1 D0:4B:11:00:00:07", "Hall");
                Until(phone, "lblAddress \"BLL*SP1 D0:4B:11:00:00:07\"");
                // "DA" is followed by two spaces, so the name keeps the width of the others and
                // the '*' still lands at index 3.
                Add(phone, "BLL DA  D0:4B:11:00:00:08", "Bus");

                Assert.Equal("0001", SimulatedNodes.Find("D0:4B:11:00:00:07").Address);
                Assert.Equal("0002", SimulatedNodes.Find("D0:4B:11:00:00:08").Address);
                Assert.Equal("BLL*DA  D0:4B:11:00:00:08", SimulatedNodes.Find("D0:4B:11:00:00:08").Name);
                var lamps = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps;
                // ListNwkLamps keeps the order in which devices were added.
                Assert.Equal(new[] { "Hall", "Bus" }, lamps.ConvertAll(lamp => lamp.LampName));
            }
        }

        [Fact]
        public void DetailsShowWhatTheDeviceReports()
        {
            using (var phone = ScanList())
            {
                AddAndOpen(phone, Lamp, "Kitchen");
                var details = phone.Do("tap boxDetails");

                // lblSName shows only the name part before the MAC.
                Assert.Contains("Label lblSName \"BLL*2GO\"", details);
                Assert.Contains("Label lblMAC \"D0:4B:11:00:00:01\"", details);
                Assert.Contains("Label lblFwVer \"190\"", details);
                Assert.Contains("Label lblAddressMaster \"0001\"", details);
            }
        }

        [Fact]
        public void RenameADeviceOfTheNetwork()
        {
            using (var phone = ScanList())
            {
                AddAndOpen(phone, Lamp, "Kitchen");
                phone.Do("tap lblLampName");
                phone.Do("type txtInputEntry Pantry");
                phone.Do("tap BoxImgOk");
                Until(phone, "Label lblLampName \"Pantry\"", 5);

                var xml = App.Settings.LoadCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork);
                Assert.Contains("Pantry", xml);
                // The old name must be gone from the stored file, not just from the screen.
                Assert.DoesNotContain("Kitchen", xml);
            }
        }

        [Fact]
        public void RemoveADeviceResetsItToFactory()
        {
            using (var phone = ScanList())
            {
                AddAndOpen(phone, Lamp, "Kitchen");
                phone.Do("tap lblButton");
                phone.Do("tap BoxOk");
                // Removal takes two confirmations, BoxOk and then CONFIRM.
                phone.Do("tap CONFIRM");
                Until(phone, "Lamp deleted.");

                var node = SimulatedNodes.Find("D0:4B:11:00:00:01");
                // Removal resets the node to its factory name, address 0000 and a password of ten
                // zeros.
                Assert.Equal(Lamp, node.Name);
                Assert.Equal("0000", node.Address);
                Assert.Equal("0000000000", node.Password);
                Assert.Empty(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
                Assert.DoesNotContain("D0:4B:11:00:00:01", App.Settings.LoadCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork));
            }
        }

        /// <summary>From the scan list: adds the PB3 switch as Door, pressing a button when asked.</summary>
        static SimulatedNode AddSwitch(Phone phone)
        {
            Open(phone, "BLL PB3 D0:4B:11:00:00:06");
            phone.Do("tap lblButton");
            // After ADD the app waits for a button press on the switch before going on.
            Until(phone, "== SwitchAlertPopup");
            var node = SimulatedNodes.Find("D0:4B:11:00:00:06");
            // Simulates a press of button 1 on the node with that MAC.
            phone.Do("press D0:4B:11:00:00:06 1");
            // The name entry appears only after the press is seen.
            Until(phone, "Entry txtInputEntry", 5);
            phone.Do("type txtInputEntry Door");
            phone.Do("tap BoxImgOk");
            // Unlike Add, this leaves the success alert open; callers close it with BoxOk when
            // they need the list.
            Until(phone, "added to the network");
            return node;
        }

        [Fact]
        public void AddASwitchOnceAButtonIsPressed()
        {
            using (var phone = ScanList())
            {
                var node = AddSwitch(phone);

                Assert.Equal("BLL*PB3 D0:4B:11:00:00:06", node.Name);
                Assert.Equal("NFFFF", node.Register(802));
                Assert.Equal("Door", App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].LampName);
            }
        }

        /// <summary>From the scan list (once it shows Saved): the dashboard of the network, connected.</summary>
        static void Dashboard(Phone phone, string saved, string tile)
        {
            // The scan list must show the saved name first. Then back leads to the network list,
            // where "Home" opens the dashboard.
            Until(phone, "lblAddress \"" + saved + "\"");
            phone.Do("back");
            phone.Do("tap Home");
            Until(phone, "Label \"" + tile + "\"");
            // Up to 40 half-second waits, 20 s in all, until a node is connected and the dashboard
            // scan has ended; the tile can show before either happens.
            for (var i = 0; i < 40 && (App.Bluetooth.ConnectedDevice == null || App.Bluetooth.DashboardScanning); i++)
                phone.Do("wait 0.5");
        }

        [Fact]
        public void DashboardConnectsThroughANodeOfTheNetwork()
        {
            using (var phone = ScanList())
            {
                Add(phone, Lamp, "Kitchen");
                Dashboard(phone, "BLL*2GO D0:4B:11:00:00:01", "Kitchen");

                Assert.False(App.Bluetooth.DashboardScanning);
                Assert.Equal("BLL*2GO D0:4B:11:00:00:01", App.Bluetooth.ConnectedDevice.Name);
                Assert.True(SimulatedNodes.Find("D0:4B:11:00:00:01").IsConnected);
            }
        }

        [Fact]
        public void DashboardTileOpensTheLamp()
        {
            using (var phone = ScanList())
            {
                Add(phone, Lamp, "Kitchen");
                Dashboard(phone, "BLL*2GO D0:4B:11:00:00:01", "Kitchen");

                phone.Do("tap Kitchen");
                // Until returns the screen that matched, so the page title can be checked in it.
                Assert.Contains("== LampsControl \"Kitchen\"", Until(phone, "== LampsControl", 5));
            }
        }

        [Fact]
        public void AddTheMiniGateway()
        {
            using (var phone = ScanList())
            {
                Add(phone, "BLL MGW D0:4B:11:00:00:09", "Gateway");

                Assert.Equal("BLL*MGW D0:4B:11:00:00:09", SimulatedNodes.Find("D0:4B:11:00:00:09").Name);
                Assert.Contains("BLL*MGW D0:4B:11:00:00:09", App.Settings.LoadCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork));
            }
        }

        [Fact]
        public void ChooseTheIconOfADevice()
        {
            using (var phone = ScanList())
            {
                AddAndOpen(phone, Lamp, "Kitchen");
                phone.Do("tap boxIcon");
                // The tap returns the screen rendered after it.
                Assert.Contains("Label lblIcon \"Floor W\"", phone.Do("tap Floor W"));

                // The chosen icon is saved as its index, and Floor W is saved as 6.
                Assert.Contains("<cloud:lampicon>6</cloud:lampicon>", App.Settings.LoadCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork));
            }
        }

        [Fact]
        public void ChooseTheOutputType()
        {
            using (var phone = ScanList())
            {
                // The device is only opened, not added, so the type is written straight to the
                // device.
                Open(phone, "BLL LV4 D0:4B:11:00:00:03");
                phone.Do("tap boxType");
                // Index 2 of the list is shown as RGB and written to register 107 as 00003.
                phone.Do("pick listViewTypeMode 2");
                Until(phone, "Label lblType \"RGB\"", 5);

                Assert.Equal("00003", SimulatedNodes.Find("D0:4B:11:00:00:03").Register(107));
            }
        }

        [Fact]
        public void SetThePowerOnLevel()
        {
            using (var phone = ScanList())
            {
                Open(phone, Lamp);
                phone.Do("tap BoxEditPowerOnLevel");
                // The first pick chooses the mode and the second the level from the next menu,
                // where index 4 is 50 %.
                phone.Do("pick listViewOptionsMenu 0");
                phone.Do("pick listViewOptionsMenu 4");
                Until(phone, "Label lblPowerOnLevel \"Fixed level50%\"", 5);

                // The level is stored per mille: 50 % × 10 = 500, padded to five digits as
                // "00500".
                Assert.Equal("00500", SimulatedNodes.Find("D0:4B:11:00:00:01").Register(109));
            }
        }

        [Fact]
        public void FirmwareWithoutPushInputKeepsThePowerOnLevel()
        {
            var nodes = Path.Combine(Path.GetTempPath(), "draderex-nodes-" + Guid.NewGuid().ToString("N") + ".json");
            // Register 001 holds the firmware version. Changing it from 190 to 185 changes what
            // the device page offers.
            File.WriteAllText(nodes, File.ReadAllText(Phone.NodesFile).Replace("\"001\": 190", "\"001\": 185"));
            using (var phone = ScanList(nodes: nodes))
            {
                Open(phone, Lamp);

                Assert.Contains("Label lblPowerOnLevel", phone.Screen);
                // At firmware 185 the page shows the power-on level but not the push destination.
                Assert.DoesNotContain("Label lblPushDestination", phone.Screen);
            }
        }

        [Fact]
        public void SetThePushButtonModeAndDestination()
        {
            using (var phone = ScanList())
            {
                Open(phone, Lamp);
                phone.Do("tap BoxEditPushDestination");
                phone.Do("pick listViewOptionsMenu 1");
                phone.Do("pick listViewOptionsMenu 2");
                // Lets the first write finish before the menu opens again.
                phone.Do("wait 1");
                phone.Do("tap BoxEditPushDestination");
                phone.Do("pick listViewOptionsMenu 0");
                phone.Do("pick listViewOptionsMenu 1");
                // The label shows the last choice, so only the second edit must stick.
                Until(phone, "Label lblPushDestination \"On/off only - Whole network (broadcast)\"", 5);

                var node = SimulatedNodes.Find("D0:4B:11:00:00:01");
                Assert.Equal("00001", node.Register(120));
                Assert.Equal("00003", node.Register(121));
            }
        }

        [Fact]
        public void ConfigureThePirSensor()
        {
            using (var phone = ScanList())
            {
                Open(phone, "BLL SP1 D0:4B:11:00:00:07");
                phone.Do("tap boxPirSensorMode");
                phone.Do("pick listViewSensorMode 1");
                phone.Do("wait 1");
                phone.Do("tap boxPirSensorTime");
                phone.Do("tap boxMMPlus");
                phone.Do("tap boxSSPlus");
                phone.Do("tap btnConfirm");
                // The label changes only after the device has been written, hence the wait.
                Until(phone, "Label lblPirSensorTime \"121\"", 5);

                var node = SimulatedNodes.Find("D0:4B:11:00:00:07");
                Assert.Equal("00001", node.Register(501));
                // Values are written as zero-padded five-digit decimals, so 121 becomes "00121".
                Assert.Equal("00121", node.Register(503));
            }
        }

        [Fact]
        public void ConfigureTheDaylightSensor()
        {
            using (var phone = ScanList())
            {
                Open(phone, "BLL SP1 D0:4B:11:00:00:07");
                phone.Do("tap boxLightSensorMode");
                phone.Do("pick listViewSensorMode 2");
                phone.Do("wait 1");
                phone.Do("tap boxLightSensorThreshold");
                // Slides straight to 450, which is written to register 561 as "00450".
                phone.Do("slide SliderThresholdValue 450");
                phone.Do("tap btnConfirm");
                Until(phone, "Label lblLightSensorThreshold \"450\"", 5);

                var node = SimulatedNodes.Find("D0:4B:11:00:00:07");
                Assert.Equal("00002", node.Register(560));
                Assert.Equal("00450", node.Register(561));
            }
        }

        [Fact]
        public void RemoveAnUnreachableDeviceFromTheConfiguration()
        {
            using (var phone = ScanList())
            {
                Add(phone, Lamp, "Kitchen");
                Until(phone, "lblAddress \"BLL*2GO D0:4B:11:00:00:01\"");
                // The node stops advertising, so a refresh marks its row with the warning image.
                SimulatedNodes.Find("D0:4B:11:00:00:01").InRange = false;
                phone.Do("tap imgRefresh");
                Until(phone, "Image (warning.png)");
                // The row keeps its BLL* name while the node is out of range.
                phone.Do("tap BLL*2GO D0:4B:11:00:00:01");
                Until(phone, "lblButton", 5);
                phone.Do("tap lblButton");
                phone.Do("tap BoxOk");
                phone.Do("tap CONFIRM");
                Until(phone, "Lamp deleted.", 10);

                Assert.Empty(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
                Assert.DoesNotContain("D0:4B:11:00:00:01", App.Settings.LoadCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork));
                // Deletion happens only in the configuration; the unreachable node never gets a
                // reset and keeps its network name.
                Assert.Equal("BLL*2GO D0:4B:11:00:00:01", SimulatedNodes.Find("D0:4B:11:00:00:01").Name);
            }
        }

        [Fact]
        public void ResetADeviceAfterAFailedAdd()
        {
            using (var phone = ScanList())
            {
                Open(phone, Lamp);
                var node = SimulatedNodes.Find("D0:4B:11:00:00:01");
                // The node is muted before ADD, so the add fails partway and the forced alert is
                // offered.
                phone.Do("mute " + Lamp);
                phone.Do("tap lblButton");
                phone.Do("tap BoxOk");
                phone.Do("type txtInputEntry Kitchen");
                phone.Do("tap BoxImgOk");
                // The failed add can take up to 60 s to give up.
                Until(phone, "== AlertForcedPopup", 60);
                // Back in contact, the node can be reached by Reset and restored to its factory
                // identity.
                phone.Do("near " + Lamp);
                phone.Do("tap Reset");
                Until(phone, "Lamp deleted.", 60);

                Assert.Equal(Lamp, node.Name);
                Assert.Equal("0000", node.Address);
                // The half-added device is not kept in the configuration.
                Assert.Empty(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
            }
        }

        [Fact]
        public void RetryTheConnection()
        {
            using (var phone = ScanList())
            {
                // The lamp is out of range before the tap, so the first connection fails and Retry
                // is offered.
                phone.Do("away " + Lamp);
                phone.Do("tap " + Lamp);
                Until(phone, "Label lblAccept \"Retry\"", 60);
                phone.Do("near " + Lamp);
                phone.Do("tap Retry");

                Assert.Contains("Label lblModel \"2GO W\"", Until(phone, "Button lblButton \" ADD"));
            }
        }

        [Fact]
        public void DashboardAllOffAndSceneOne()
        {
            using (var phone = ScanList())
            {
                Add(phone, Lamp, "Kitchen");
                Dashboard(phone, "BLL*2GO D0:4B:11:00:00:01", "Kitchen");
                var node = SimulatedNodes.Find("D0:4B:11:00:00:01");

                phone.Do("tap BoxScene_4");
                // Up to 20 quarter-second waits, 5 s in all, for flag 100 of the node: scene 4
                // sets it to 0 and scene 1 to 1.
                for (var i = 0; i < 20 && node.Flag(100) != 0; i++)
                    phone.Do("wait 0.25");
                Assert.Equal(0, node.Flag(100));

                phone.Do("tap BoxScene_1");
                for (var i = 0; i < 20 && node.Flag(100) != 1; i++)
                    phone.Do("wait 0.25");
                Assert.Equal(1, node.Flag(100));
            }
        }

        [Fact]
        public void DeviceListFromTheMenuOpensTheLamp()
        {
            using (var phone = ScanList())
            {
                Add(phone, Lamp, "Kitchen");
                Dashboard(phone, "BLL*2GO D0:4B:11:00:00:01", "Kitchen");
                phone.Do("tap imgHamburger");
                phone.Do("tap Devices");
                Until(phone, "== DashboardCurrentDeviceList");
                // The device list connects on its own, so it needs the same 20 s wait as Dashboard
                // before Kitchen is tapped.
                for (var i = 0; i < 40 && (App.Bluetooth.ConnectedDevice == null || App.Bluetooth.DashboardScanning); i++)
                    phone.Do("wait 0.5");
                phone.Do("tap Kitchen");

                Assert.Contains("== LampsControl \"Kitchen\"", Until(phone, "== LampsControl", 5));
            }
        }

        [Fact]
        public void DashboardTileOpensTheSwitch()
        {
            using (var phone = ScanList())
            {
                AddSwitch(phone);
                // AddSwitch leaves the success alert open, and it must be closed before Dashboard
                // can see the list.
                phone.Do("tap BoxOk");
                Dashboard(phone, "BLL*PB3 D0:4B:11:00:00:06", "Door");
                phone.Do("tap Door");

                Assert.Contains("== DeviceControl", Until(phone, "== DeviceControl", 5));
            }
        }

        [Fact]
        public void DevicesTakeTheUserPasswordPaddedToTenCharacters()
        {
            using (var phone = ScanList("abc123"))
            {
                Add(phone, Lamp, "Kitchen");

                // "abc123" has six characters, so four '!' pad it to ten; the node and the saved
                // driver both get the padded form.
                Assert.Equal("abc123!!!!", SimulatedNodes.Find("D0:4B:11:00:00:01").Password);
                Assert.Equal("abc123!!!!", App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].ListLampDrivers[0].BllHwPassword);
            }
        }

        [Fact]
        public void TakeOverADeviceOfAnotherNetworkByProximityReset()
        {
            using (var phone = ScanList(nodes: OtherNetworkNodes()))
            {
                var node = SimulatedNodes.Find("D0:4B:11:00:00:04");
                // Confirms that the rewritten nodes file took effect.
                Assert.Equal("0005", node.Address);
                // The node is listed under its BLL* name because it belongs to a network.
                phone.Do("tap BLL*LV1 D0:4B:11:00:00:04");
                phone.Do("tap YES");
                // The connection under this network fails, and the proximity reset is reached
                // after BoxOk.
                Until(phone, "Connection to the device failed", 60);
                phone.Do("tap BoxOk");
                phone.Do("tap btn_StartProxReset");
                // The topmost popup is the last one on the stack, and its Alert view must be laid
                // out wider than 100 units rather than collapsed.
                var alert = (Xamarin.Forms.View)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Last().FindByName("Alert");
                Assert.True(alert.Width > 100, "the alert is " + alert.Width + " wide");
                phone.Do("tap BoxOk");
                Until(phone, "Lamp deleted.", 60);

                // The proximity reset restores the factory name, address and password.
                Assert.Equal("BLL LV1 D0:4B:11:00:00:04", node.Name);
                Assert.Equal("0000", node.Address);
                Assert.Equal("0000000000", node.Password);

                phone.Do("tap BoxOk");
                Until(phone, "lblAddress \"BLL LV1 D0:4B:11:00:00:04\"");
                // Once back to factory, the device is added like any other and takes address 0001
                // and the network's password.
                Add(phone, "BLL LV1 D0:4B:11:00:00:04", "Track");
                Assert.Equal("0001", node.Address);
                Assert.Equal("STATIC_PAS", node.Password);
            }
        }

        [Fact]
        public void DashboardConnectsToTheNearestNodeAndMovesOnWhenItIsLost()
        {
            using (var phone = ScanList())
            {
                // LV4 is added first, so the dashboard has two nodes to choose from.
                Add(phone, "BLL LV4 D0:4B:11:00:00:03", "Desk");
                Until(phone, "lblAddress \"BLL*LV4 D0:4B:11:00:00:03\"");
                Add(phone, Lamp, "Kitchen");
                Dashboard(phone, "BLL*2GO D0:4B:11:00:00:01", "Kitchen");
                // The dashboard connects to the 2GO node even though LV4 was added first.
                Assert.Equal("BLL*2GO D0:4B:11:00:00:01", App.Bluetooth.ConnectedDevice.Name);

                SimulatedNodes.Find("D0:4B:11:00:00:01").InRange = false;
                // Up to 80 half-second waits, 40 s in all, for the dashboard to notice the loss
                // and connect to LV4.
                for (var i = 0; i < 80 && !SimulatedNodes.Find("D0:4B:11:00:00:03").IsConnected; i++)
                    phone.Do("wait 0.5");
                Assert.Equal("BLL*LV4 D0:4B:11:00:00:03", App.Bluetooth.ConnectedDevice.Name);
            }
        }

    }
}
