/*
 * Checks how the app creates, lists, switches, persists, deletes, profiles and clones networks.
 * Screens are driven through Phone, and the tests then read App state and the files under the
 * phone's home directory. LocalUser, Create and TwoNetworks script the screens up to a known
 * starting point. Seed and Reload work beneath the screens: Seed writes lamps straight into a
 * network's compressed configuration file, and Reload parses that file into a fresh NetworkInfo,
 * so a test checks what was persisted rather than what is in memory.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Draderex.Tests
{
    /// <summary>
    /// Networks of the current user: the local (basic-mode) user's networks, their store,
    /// the network list, gateway address, profiling and cloning.
    /// </summary>
    public class NetworkTests
    {
        /// <summary>
        /// Seed appends the lamp index, so lamp 0 gets AA:BB:CC:DD:EE:00 and lamp 2 gets
        /// AA:BB:CC:DD:EE:02.
        /// </summary>
        const string Mac = "AA:BB:CC:DD:EE:0";

        /// <summary>Basic mode, then the first network with its password.</summary>
        static Phone LocalUser(string network)
        {
            var phone = new Phone();
            phone.Do("tap lblBasic");
            phone.Do("wait 1");
            Create(phone, network);
            return phone;
        }

        /// <summary>Answers the name popup and the password popup; returns the next screen.</summary>
        static string Create(Phone phone, string network)
        {
            phone.Do("type txtInputEntry " + network);
            phone.Do("tap BoxImgOk");
            phone.Do("wait 1");
            // The switch is toggled before typing, so that the password field takes pw1, which
            // later tests type again to confirm deletion and profiling.
            phone.Do("toggle swStaticPass");
            phone.Do("type txtInputEntry pw1");
            phone.Do("tap BoxImgOk");
            // The screen after the popups is returned so callers can check either the new
            // network's page or a validation alert.
            return phone.Do("wait 2");
        }

        /// <summary>
        /// Single throws if no network or more than one network has the name.
        /// </summary>
        static NetworkInfo Network(string name) => App.Networks.ListNetwork.Single(n => n.NetworkName == name);

        /// <summary>
        /// Read as plain text, so tests search it for network ids and names rather than parsing the
        /// JSON.
        /// </summary>
        static string StoredList(Phone phone) => File.ReadAllText(Path.Combine(phone.Home, "ApplicationData", "networks_localuser.json"));

        /// <summary>Puts lamps (SName model codes) into a network's stored configuration, the
        /// first in group 1 named "Kitchen" when group is set.</summary>
        static NetworkInfo Seed(string name, bool group, params string[] models)
        {
            var net = Network(name);
            for (int i = 0; i < models.Length; i++)
            {
                var lamp = new LampDetails { IdLamp = Guid.NewGuid().ToString(), LampName = "Lamp" + i };
                // For models LV4 and LV1 with group set, lamp 0 gets SName "BLL*LV4
                // AA:BB:CC:DD:EE:00", address 0001 and group 1, and lamp 1 gets address 0002 and
                // group 0. Addresses are four hex digits, so lamp 10 would be 000A.
                lamp.ListLampDrivers.Add(new LampDriverDetails { BllSName = "BLL*" + models[i] + " " + Mac + i, BllMac = Mac + i, BllAddress = (i + 1).ToString("X4"), BllFirstGroupId = group && i == 0 ? "1" : "0" });
                net.AppBllNetworkDetails.ListNwkLamps.Add(lamp);
            }
            if (group)
                net.AppBllNetworkDetails.GroupName_1 = "Kitchen";
            // The configuration string is rebuilt before writing; only the in-memory network and
            // its file change, and the screen is not refreshed.
            net.UpdateConfigurationString();
            App.Settings.SaveCompressionConfigurationFile(net.IDNetwork, net.ConfigurationString).Wait();
            return net;
        }

        static NetworkInfo Reload(string name)
        {
            // Parses the stored file into a new object, so the result reflects only what was
            // saved.
            var net = new NetworkInfo { ConfigurationString = App.Settings.LoadCompressionConfigurationFile(Network(name).IDNetwork) };
            net.SetNetworkFromCurrentConfig();
            return net;
        }

        [Fact]
        public void LocalUserCreatesANetworkThatIsStoredCurrentAndScanned()
        {
            using (var phone = LocalUser("Home"))
            {
                Assert.StartsWith("== DeviceScanListPage", phone.Screen);
                Assert.Contains("Label lblSubtitle \"Home\"", phone.Screen);
                Assert.Equal("Home", App.CurrentConfiguration.NetworkName);
                Assert.Equal("pw1", App.CurrentUser.pwd);
                // The saved list's CurrentNetwork field must name the new network's id.
                Assert.Contains("\"CurrentNetwork\": \"" + App.CurrentConfiguration.IDNetwork, StoredList(phone));
                Assert.Equal("Home", Reload("Home").AppBllNetworkDetails.NwkName);
            }
        }

        [Fact]
        public void AfterACancelledPasswordTheNextNetworkTakesItsTypedName()
        {
            using (var phone = LocalUser("Home"))
            {
                phone.Do("back");
                phone.Do("tap BoxRight");
                phone.Do("wait 1");
                // Office is named, but its password popup is closed with imgClose, so Office must
                // not be created and the next network, Garage, is created normally.
                phone.Do("type txtInputEntry Office");
                phone.Do("tap BoxImgOk");
                phone.Do("wait 1");
                phone.Do("tap imgClose");
                phone.Do("wait 1");
                phone.Do("tap BoxRight");
                phone.Do("wait 1");
                Create(phone, "Garage");

                Assert.Equal(new[] { "Home", "Garage" }, App.Networks.ListNetwork.Select(n => n.NetworkName));
                // The password typed for the first network stays the user's password.
                Assert.Equal("pw1", App.CurrentUser.pwd);
            }
        }

        /// <summary>Home, then Office from the list's "+"; back on the list.</summary>
        static Phone TwoNetworks()
        {
            var phone = LocalUser("Home");
            phone.Do("back");
            phone.Do("tap BoxRight");
            phone.Do("wait 1");
            // Create ends on Office's scan page, and back returns to the network list.
            Assert.Contains("Label lblSubtitle \"Office\"", Create(phone, "Office"));
            phone.Do("back");
            return phone;
        }

        [Fact]
        public void TappingAStoredNetworkMakesItCurrentAndOpensItsDashboard()
        {
            using (var phone = TwoNetworks())
            {
                Assert.Contains("ListView listNetwork (2 items)", phone.Screen);
                phone.Do("tap Home");
                var screen = phone.Do("wait 2");

                Assert.StartsWith("== DashboardMultipleTilesPage", screen);
                Assert.Contains("Label lblSubtitle \"Home\"", screen);
                Assert.Equal("Home", App.CurrentConfiguration.NetworkName);
                Assert.Contains("\"CurrentNetwork\": \"" + Network("Home").IDNetwork, StoredList(phone));
            }
        }

        [Fact]
        public void NetworksAndTheCurrentOneSurviveARestart()
        {
            using (var phone = TwoNetworks())
            {
                phone.Do("tap Home");
                phone.Do("wait 2");
                // After the restart the app starts on the home page. Logging in again in basic
                // mode must open the stored current network, Home.
                phone.Restart();
                phone.Do("wait 1");
                phone.Do("tap imgHomePage");
                phone.Do("tap lblBasic");
                var screen = phone.Do("wait 2");

                Assert.StartsWith("== DashboardMultipleTilesPage", screen);
                Assert.Contains("Label lblSubtitle \"Home\"", screen);
                Assert.Equal(new[] { "Home", "Office" }, App.Networks.ListNetwork.Select(n => n.NetworkName));
                Assert.Equal("Office", Reload("Office").AppBllNetworkDetails.NwkName);
                Assert.Equal("pw1", App.CurrentUser.pwd);
            }
        }

        [Fact]
        public void LampsAddedBeforeARestartAreReachedAfterIt()
        {
            using (var phone = Phone.OnRadio())
            {
                // Pairs node ...00:01 through the scan screens and names the lamp Kitchen before
                // the restart, without using Seed.
                phone.Run("tap lblBasic", "wait 1", "type txtInputEntry Home", "tap BoxImgOk", "wait 1", "tap BoxImgOk", "wait 5",
                    "tap BLL 2GO D0:4B:11:00:00:01", "wait 5", "tap lblButton", "tap BoxOk", "type txtInputEntry Kitchen", "tap BoxImgOk", "wait 8", "tap BoxOk");
                phone.Restart();
                var screen = phone.Run("wait 1", "tap imgHomePage", "tap lblBasic", "wait 2", "tap Home", "wait 6", "tap Kitchen", "wait 3");

                Assert.True(screen.Contains("== LampsControl \"Kitchen\""), screen);
                phone.Run("tap BoxScene_4", "wait 1");
                Assert.Equal(0, Plugin.BLE.Simulation.SimulatedNodes.Find("D0:4B:11:00:00:01").Flag(100));
            }
        }

        [Fact]
        public void AnEmptyNetworkIsDeletedAfterConfirmationAndPassword()
        {
            using (var phone = LocalUser("Home"))
            {
                phone.Do("back");
                // The id is captured before deletion to check afterwards that both the list entry
                // and the network's .cfg file are gone.
                var id = Network("Home").IDNetwork;
                phone.Do("tap BoxDelete");
                phone.Do("wait 1");
                phone.Do("tap BoxAccept");
                phone.Do("wait 1");
                // A wrong password is refused first, and the deletion is then repeated with pw1.
                phone.Do("type txtPasswordEntry wrong");
                phone.Do("tap BoxImgOk");
                Assert.Contains("Wrong user name or password.", phone.Do("wait 1"));
                phone.Do("tap BoxOk");

                phone.Do("tap BoxDelete");
                phone.Do("wait 1");
                phone.Do("tap BoxAccept");
                phone.Do("wait 1");
                phone.Do("type txtPasswordEntry pw1");
                phone.Do("tap BoxImgOk");
                Assert.Contains("Label lblTitle \"Operation complete", phone.Do("wait 1"));

                Assert.Contains("ListView listNetwork (0 items)", phone.Do("tap BoxOk"));
                Assert.DoesNotContain(id, StoredList(phone));
                Assert.False(File.Exists(Path.Combine(phone.Home, "ApplicationData", "network_" + id + ".cfg")));
            }
        }

        [Fact]
        public void ANetworkWithLampsIsNotDeleted()
        {
            using (var phone = LocalUser("Home"))
            {
                phone.Do("back");
                // Seeding writes one lamp into Home's file, so deletion must be refused with an
                // alert pointing to 'Scan devices', and the lamp must remain stored.
                Seed("Home", false, "LV4");
                phone.Do("tap BoxDelete");
                var screen = phone.Do("wait 1");

                Assert.StartsWith("== AlertPopup", screen);
                Assert.Contains("'Scan devices'", screen);
                Assert.Contains("Home", StoredList(phone));
                Assert.Single(Reload("Home").AppBllNetworkDetails.ListNwkLamps);
            }
        }

        [Fact]
        public void TheGatewayAddressTypedByHandIsStoredAndShownAgain()
        {
            using (var phone = LocalUser("Home"))
            {
                Seed("Home", false, "MGW");
                phone.Do("tap imgHamburger");
                phone.Do("tap Gateway configuration");
                phone.Do("tap BoxRight");
                phone.Do("type txtInputEntry 127.0.0.2");
                phone.Do("tap BoxImgOk");
                phone.Do("wait 1");
                phone.Restart();
                phone.Do("wait 1");
                phone.Do("tap imgHomePage");
                phone.Do("tap lblBasic");
                phone.Do("wait 2");
                phone.Do("tap imgHamburger");
                var screen = phone.Do("tap Gateway configuration");

                Assert.StartsWith("== IPConfig", screen);
                Assert.Matches("Label lblCurrentIP \"[^\"]*127\\.0\\.0\\.2\"", screen);
                // The typed address is kept in the app settings and on the first lamp's
                // DCHPIpAddress in the stored configuration, and it survives the restart.
                Assert.Equal("127.0.0.2", App.Settings.IPAddressNewGateway);
                Assert.Equal("127.0.0.2", Reload("Home").AppBllNetworkDetails.ListNwkLamps[0].DCHPIpAddress);
            }
        }

        /// <summary>Home with a group tile and two lamps, cloned as Guest from the network
        /// profile; ends on ProfileLamps of the copy.</summary>
        static Phone CloneOfHome()
        {
            var phone = LocalUser("Home");
            // Three lamps named Lamp0 to Lamp2, with Lamp0 in group 1 named Kitchen.
            Seed("Home", true, "LV4", "LV1", "LV2");
            phone.Do("tap imgHamburger");
            phone.Do("tap Network profile");
            phone.Do("tap btnClone");
            phone.Do("wait 1");
            phone.Do("type txtInputEntry Guest");
            phone.Do("tap BoxImgOk");
            phone.Do("wait 2");
            return phone;
        }

        [Fact]
        public void ANetworkIsClonedUnderANewName()
        {
            using (var phone = CloneOfHome())
            {
                Assert.StartsWith("== ProfileLamps", phone.Screen);
                Assert.Contains("Label lblSubtitle \"Guest\"", phone.Screen);
                var guest = Reload("Guest");
                Assert.Equal("Guest", guest.AppBllNetworkDetails.NwkName);
                Assert.Equal(3, guest.AppBllNetworkDetails.ListNwkLamps.Count);
                // The copy keeps Home's network keys but gets its own network id.
                Assert.Equal(Network("Home").AppBllNetworkDetails.BllKey_1, guest.AppBllNetworkDetails.BllKey_1);
                Assert.NotEqual(Network("Home").IDNetwork, Network("Guest").IDNetwork);
                Assert.Contains("Guest", StoredList(phone));
            }
        }

        [Fact]
        public void ProfilingKeepsOnlyTheCheckedLampsAndGroups()
        {
            using (var phone = CloneOfHome())
            {
                // Taps the Kitchen group tile and Lamp1 before saving with BoxRight and confirming
                // with the password.
                phone.Do("tap Kitchen");
                phone.Do("tap Lamp1");
                phone.Do("tap BoxRight");
                phone.Do("wait 1");
                phone.Do("tap BoxAccept");
                phone.Do("wait 1");
                phone.Do("type txtPasswordEntry pw1");
                phone.Do("tap BoxImgOk");
                phone.Do("wait 2");

                var guest = Reload("Guest").AppBllNetworkDetails;
                // Only Lamp2 is left in Guest and its group name is emptied, while Home still
                // stores all three lamps.
                Assert.Equal(new[] { "Lamp2" }, guest.ListNwkLamps.Select(l => l.LampName));
                Assert.Equal("", guest.GroupName_1);
                Assert.Equal(3, Reload("Home").AppBllNetworkDetails.ListNwkLamps.Count);
            }
        }

        [Fact]
        public void ANetworkNameMustBeNewAndAtMost25Characters()
        {
            using (var phone = LocalUser("Home"))
            {
                phone.Do("back");
                // "Home" repeats an existing name, and 26 characters is one over the limit; both
                // must be refused without creating a network.
                foreach (var name in new[] { "Home", new string('n', 26) })
                {
                    phone.Do("tap BoxRight");
                    phone.Do("wait 1");
                    Assert.Contains("The network name is not valid.", Create(phone, name));
                    phone.Do("tap BoxOk");
                }
                Assert.Single(App.Networks.ListNetwork);
            }
        }

        [Fact]
        public void TheConfigurationXmlReadsBackTheSameNetwork()
        {
            using (var phone = LocalUser("Home"))
            {
                var net = Seed("Home", true, "LV4");
                var driver = net.AppBllNetworkDetails.ListNwkLamps[0].ListLampDrivers[0];
                driver.ListDriverScenes.Add(new StaticScene(4, "Evening#500#10#20#30"));
                driver.ListDriverPowerOnTxCommands.Add(new PowerOnTxCommand(1, "5#ON#FFFF#0001"));

                // Each of the two ways of writing the configuration is checked by parsing its
                // output with XmlParse into a fresh NetworkInfo. The lamp address 0001 and group 1
                // come from Seed.
                foreach (var write in new Action[] { net.UpdateConfigurationString, () => net.SetConfigFormCurrentNetwork() })
                {
                    write();
                    var copy = new NetworkInfo();
                    Assert.True(new XmlParse().ReadXmlResults(net.ConfigurationString, copy));
                    var details = copy.AppBllNetworkDetails;
                    var read = details.ListNwkLamps.Single().ListLampDrivers.Single();
                    Assert.Equal(("Home", "Kitchen", net.AppBllNetworkDetails.BllKey_16), (details.NwkName, details.GroupName_1, details.BllKey_16));
                    Assert.Equal((driver.BllSName, "0001", "1"), (read.BllSName, read.BllAddress, read.BllFirstGroupId));
                    Assert.Contains(read.ListDriverScenes, s => s.BllIdScene == 4 && s.BllNameScene == "Evening" && s.BllBlueSceneValue == 30);
                    var power = read.ListDriverPowerOnTxCommands.Single();
                    Assert.Equal((5, "ON", "FFFF", "0001"), (power.DelayTime, power.Effect, power.Destination, power.Master));
                }
            }
        }

        [Fact]
        public void ACircadianCycleNamedWithAnAmpersandLeavesTheNetworkReadable()
        {
            using (var phone = LocalUser("Home"))
            {
                // Added in memory before Seed writes the file, so the saved configuration includes
                // the cycle. Its "&" must survive writing and parsing without making the lamps
                // unreadable.
                Network("Home").ListCircadianCycles.Add(new CircadianCycle { CircadianName = "Day & night", IDCircardian = "3", IsEnabled = true });
                Seed("Home", false, "LV4");

                var read = Reload("Home");
                Assert.Equal("Day & night", read.ListCircadianCycles.Single().CircadianName);
                Assert.Single(read.AppBllNetworkDetails.ListNwkLamps);
            }
        }
    }
}
