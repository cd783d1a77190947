/*
 * Drives the app through a simulated phone and simulated radio nodes to check dynamic scenes from
 * end to end. Screen scripts run through Phone, and each test then reads the registers and flags
 * of the matching simulated node, or the stored configuration text. Lamps builds the shared
 * starting state: a basic-mode network whose lamp drivers and simulated nodes agree on address,
 * password and network keys. Save writes that configuration to its file. Create, AddStep and
 * SavedScene replay the menu path to a scene's settings page, so a test calls Create, then taps
 * BoxSceneConfig, then calls AddStep once per step before saving with BoxRight.
 */
using System;
using System.IO;
using System.Linq;
using Plugin.BLE.Simulation;
using Rg.Plugins.Popup.Extensions;
using Xunit;

namespace Draderex.Tests
{
    /// <summary>
    /// Dynamic scenes: create, edit, save, play and stop a dynamic scene; the demo scene; the scene picker.
    /// </summary>
    public class DynamicSceneTests
    {
        /// <summary>
        /// A phone in basic mode with network "Home" holding the simulated nodes as lamps (one driver each,
        /// address A00n, the app's password, firmware 112) and the nodes given that identity and the network's keys.
        /// </summary>
        static Phone Lamps(params (string node, string name, string type)[] lamps)
        {
            var phone = Phone.OnRadio();
            // Creates network Home in basic mode. The name popup is filled and both popups are
            // accepted with BoxImgOk, the second without typing a password.
            phone.Run("tap lblBasic", "wait 1", "type txtInputEntry Home", "tap BoxImgOk", "wait 1", "tap BoxImgOk", "wait 2");
            var network = App.CurrentConfiguration;
            // Orders the BllKey_ properties by their number after the 7-character prefix, so
            // BllKey_10 comes after BllKey_9 and not after BllKey_1 as string order would give.
            // int.Parse throws if any property with that prefix has a non-numeric suffix.
            var keys = typeof(BllNetworkDetails).GetProperties().Where(p => p.Name.StartsWith("BllKey_"))
                .OrderBy(p => int.Parse(p.Name.Substring(7))).Select(p => (string)p.GetValue(network.AppBllNetworkDetails)).ToArray();
            // Lamp i gets address "A00" + (i + 1) and unit id "001" + i. For the first lamp that
            // is A001 and 0010, which is the A001 seen in the stored scene record.
            for (int i = 0; i < lamps.Length; i++)
            {
                var node = SimulatedNodes.Find(lamps[i].node);
                var lamp = new LampDetails { IdLamp = Guid.NewGuid().ToString(), LampName = lamps[i].name, Title = lamps[i].name };
                lamp.ListLampDrivers.Add(new LampDriverDetails { BllAddress = "A00" + (i + 1), BllHwPassword = "PASSWORD01", BllSName = node.Name,
                    BllUnitId = "001" + i, BllDeviceType = lamps[i].type, BllFwVersion = "112", BllCmdType = "0" });
                network.AppBllNetworkDetails.ListNwkLamps.Add(lamp);
                // The node is given the driver's address with a trailing space, and the driver's
                // password split over two registers as PASSW and ORD01, so that the stored driver
                // and the simulated node agree.
                node.Registers[11] = "A00" + (i + 1) + " ";
                node.Registers[100] = "PASSW";
                node.Registers[101] = "ORD01";
                // Copies the network's keys into the node from index 0 onward, so node.Keys must
                // have at least as many slots as there are BllKey_ properties.
                keys.CopyTo(node.Keys, 0);
            }
            Save();
            return phone;
        }

        static void Save()
        {
            // Rebuilds the configuration string first, so edits made directly to the object model
            // since the last save reach the compressed file.
            var network = App.CurrentConfiguration;
            network.UpdateConfigurationString();
            // Wait blocks until the asynchronous write finishes before the network list is saved.
            App.Settings.SaveCompressionConfigurationFile(network.IDNetwork, network.ConfigurationString).Wait();
            App.Settings.SaveListNetworks();
        }

        /// <summary>From the menu: a new scene for the destination menu's entry, up to the page that follows the choice.</summary>
        static string Create(Phone phone, string name, int destination) =>
            phone.Run("tap imgHamburger", "tap Dynamic scenes", "tap BoxRight", "type txtInputEntry " + name, "tap BoxImgOk", "pick listViewOptionsMenu " + destination, "wait 1");

        /// <summary>On the settings page: a step for the lamp tile with the lamp's present colour, back on the settings page.</summary>
        static string AddStep(Phone phone, string lamp) =>
            phone.Run("tap BoxAdd", "wait 3", "tap " + lamp, "wait 3", "tap btnConfirmScene", "wait 4", "tap BoxLeft");

        /// <summary>Scene "Party" of lamp Kitchen with one step, saved.</summary>
        static void SavedScene(Phone phone)
        {
            // Destination 0 is the first entry of the destination menu.
            Create(phone, "Party", 0);
            phone.Do("tap BoxSceneConfig");
            AddStep(phone, "Kitchen");
            // BoxRight saves the scene, and the wait lets the save finish before its popup is
            // closed with BoxOk.
            phone.Run("tap BoxRight", "wait 4", "tap BoxOk");
        }

        /// <summary>
        /// Names of the two simulated nodes. W is registered as device type "W" and RGBW as type
        /// "RGBW"; the tests pass them both to Lamps and to SimulatedNodes.Find.
        /// </summary>
        const string W = "BLL 2GO D0:4B:11:00:00:01", RGBW = "BLL LV4 D0:4B:11:00:00:03";

        [Fact]
        public void ANewLampSceneNeedsFirmware110AndStoresNothingBeforeSave()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW"), (W, "Hall", "W")))
            {
                // Lamp 1 is Hall. Its firmware is set to 109, below the 110 the test requires, so
                // choosing it as the scene's lamp must be refused with a message mentioning
                // firmware.
                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[1].ListLampDrivers[0].BllFwVersion = "109";

                Assert.StartsWith("== DestinationDynamicSceneSelectionPopup", Create(phone, "Party", 0));
                Assert.Contains("firmware", phone.Do("tap Hall"), StringComparison.OrdinalIgnoreCase);
                phone.Do("tap BoxOk");
                // After dismissing the refusal, a second Create starts over, and Kitchen, on
                // firmware 112, is accepted.
                Create(phone, "Party", 0);
                Assert.Contains("Label lblTitle \"Kitchen\"", phone.Do("tap Kitchen"));
                var settings = phone.Do("tap BoxSceneConfig");

                Assert.StartsWith("== DynamicSceneSettingsPage", settings);
                Assert.Contains("Label lblTitle \"Party\"", settings);
                // Nothing is stored before the scene is saved, so the name must not appear in the
                // stored configuration yet.
                Assert.DoesNotContain("Party", phone.Stored());
            }
        }

        [Fact]
        public void StepsLoopTimeAndFadeAreWrittenToTheLampAndStoredThenAStepAndTheSceneAreDeleted()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW")))
            {
                var node = SimulatedNodes.Find(RGBW);
                node.Registers[114] = "00255";
                Create(phone, "Party", 0);
                phone.Do("tap BoxSceneConfig");
                // A unique file in the temp folder, so parallel or repeated runs do not read each
                // other's screenshot.
                var shot = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
                phone.Run("tap BoxAdd", "wait 3", "tap Kitchen", "wait 3", "shot canvasView " + shot);
                // The step's colour page shows the palette disc: its pure red, green and blue.
                using (var bitmap = SkiaSharp.SKBitmap.Decode(shot))
                    Assert.All(new Func<SkiaSharp.SKColor, bool>[] { p => p.Green < 40 && p.Blue < 40, p => p.Red < 40 && p.Blue < 40, p => p.Red < 40 && p.Green < 40 },
                        hue => Assert.Contains(bitmap.Pixels, p => p.Alpha == 255 && p.Red + p.Green + p.Blue > 230 && hue(p)));
                // The file is deleted only after the pixel checks pass; if they fail, it stays in
                // the temp folder.
                File.Delete(shot);
                phone.Run("tap btnConfirmScene", "wait 4", "tap BoxLeft");
                // Deleting the only step leaves the list empty, so the two AddStep calls below
                // produce exactly steps 1 and 2.
                Assert.Contains("ListView listItemsScene (0 items)", phone.Run("tap BoxDelete", "tap BoxAccept", "wait 1"));
                AddStep(phone, "Kitchen");
                AddStep(phone, "Kitchen");
                // Picks option 2 of both the loop and the timer menus. These show up as 2 and 150
                // in the stored record and in registers 150 and 160, alongside the fade of 7.
                phone.Run("tap BoxLoop", "pick listViewOptionsMenu 2", "tap BoxTimer", "pick listViewOptionsMenu 2", "tap btnConfirm", "wait 2");
                phone.Run("tap BoxRight", "wait 4", "tap BoxOk");

                // Steps 1 and 2 are scenes 11 and 12 (red registers 230, 231); fade 15 s x 5/10 = 7 s, sent doubled.
                Assert.Equal(new[] { "01000", "01000", "00011", "00012", "00002", "00150", "00001", "00014", "00014" },
                    new[] { 230, 231, 130, 140, 150, 160, 170, 370, 371 }.Select(node.Register));
                // The stored record holds, in order, the first and last scene (11, 12), the loop
                // 2, the timer 150, the fade 7, then 1, the lamp's address A001 and its name.
                Assert.Contains(">Party#11#12#2#150#7#1#A001#Kitchen<", phone.Stored());

                // Option 0 of BoxOther deletes the scene. Register 170, written as 00001 by the
                // save, must drop to 00000, and the record must leave the stored configuration.
                phone.Run("tap BoxOther", "pick listViewOptionsMenu 0", "tap BoxAccept", "wait 2");
                Assert.Equal("00000", node.Register(170));
                Assert.DoesNotContain("Party", phone.Stored());
            }
        }

        [Fact]
        public void ThePreviewAndTheListPlayTheSceneAndTheListStopsIt()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW")))
            {
                var node = SimulatedNodes.Find(RGBW);
                node.Registers[114] = "00255";
                SavedScene(phone);
                // Cleared after saving, so that reading 00255 again after BoxPlay shows the
                // preview wrote it.
                node.Registers[114] = "00000";
                phone.Run("tap BoxPlay", "wait 6");
                Assert.Equal("00255", node.Register(114));
                // Two BoxLeft taps leave the preview and the settings page for the scene list,
                // whose row shows the scene and its lamp.
                Assert.Contains("Label \"Party\" | Label \"Kitchen\"", phone.Run("tap BoxLeft", "tap BoxLeft"));
                node.Registers[114] = "00000";
                // The flag is reset before each action, so each assertion sees only what that tap
                // raised: play must raise it and write 00255, and stop must raise it again.
                node.Flags[100] = 0;

                phone.Do("tap BoxPlayScene");
                Assert.Equal(("00255", 1), (node.Register(114), node.Flag(100)));
                node.Flags[100] = 0;
                phone.Do("tap BoxStopScene");
                Assert.Equal(1, node.Flag(100));
            }
        }

        [Fact]
        public void TheDemoLoadsTheDefaultScenesAsTenStepsAndSavesTheScene()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW")))
            {
                var node = SimulatedNodes.Find(RGBW);
                Create(phone, "Demo", 0);
                // The step page connects to the lamp; the settings are left unsaved for the demo.
                phone.Do("tap BoxSceneConfig");
                AddStep(phone, "Kitchen");
                phone.Run("tap BoxLeft", "tap BoxCancel");
                // The long wait covers loading ten steps into the lamp.
                var demo = phone.Run("tap BoxDemoConfig", "wait 30");

                Assert.Contains("ListView listItemsScene (10 items)", demo);
                // Step 1 takes default scene 1 (100, 1000, 0, 0), step 10 default scene 10 (1000 each).
                Assert.Equal(new[] { "00100", "01000", "01000", "01000" }, new[] { 210, 230, 219, 279 }.Select(node.Register));
                phone.Run("tap BoxMenu_2", "wait 4");
                // BoxMenu_2 saves the demo. Registers 130 and 140 then hold the first and last
                // scene 11 and 20, which are ten scenes, one per step.
                Assert.Equal(new[] { "00011", "00020", "00000", "00500", "00001" }, new[] { 130, 140, 150, 160, 170 }.Select(node.Register));
                Assert.Contains(">Demo#11#20#0#500#0#1#", phone.Stored());
            }
        }

        [Fact]
        public void ThePickerAskedForAnIdAnswersNameAndSceneAsTheSchedulerReadsIt()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW")))
            {
                // The picker reads the scene directly from the driver in memory. Its id is 2, but
                // the answer must be "Party|12": the name and the record's second number.
                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].ListLampDrivers[0].ListDriverDynamicScenes.Add(new DynamicScene(2, "Party#11#12#0#50#0#1"));
                object answer = null;
                // The handler is attached only around the pick and removed afterwards, so it
                // records just this popup's answer.
                App.EndOperationHandler picked = (s, e) => answer = e.Data;
                App.EndOperation += picked;
                // The push is not awaited; the "wait 1" in the next script lets the popup appear
                // before the pick.
                App.Current.MainPage.Navigation.PushPopupAsync(new DynamicSceneSettingsPopup(true));

                phone.Run("wait 1", "pick listViewDynamicScene 0", "wait 1");
                App.EndOperation -= picked;
                Assert.Equal("Party|12", answer);
            }
        }

        [Fact]
        public void ThePickerOpensWhenALampHasNoDriver()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW")))
            {
                // Added in memory only: a lamp with an empty driver list, which the popup must
                // tolerate and still open.
                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Add(new LampDetails { IdLamp = Guid.NewGuid().ToString(), LampName = "Porch", Title = "Porch" });
                App.Current.MainPage.Navigation.PushPopupAsync(new DynamicSceneSettingsPopup(true));

                Assert.StartsWith("== DynamicSceneSettingsPopup", phone.Do("wait 1"));
            }
        }

        [Fact]
        public void WithDaliLampsAtMostFiveStepsAndTheFadeIsRoundedToADaliTime()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW"), (W, "Hall", "W")))
            {
                var network = App.CurrentConfiguration.AppBllNetworkDetails;
                // Hall's firmware becomes 103, and the scene record 11 to 15 on Kitchen gives five
                // steps. The test expects five to be the limit here, so the add button must be
                // disabled.
                network.ListNwkLamps[1].ListLampDrivers[0].BllFwVersion = "103";
                network.ListNwkLamps[0].ListLampDrivers[0].ListDriverDynamicScenes.Add(new DynamicScene(1, "Party#11#15#0#50#0#1"));
                // Saved so that the Dynamic scenes menu opened next lists Party.
                Save();
                phone.Run("tap imgHamburger", "tap Dynamic scenes");
                var settings = phone.Run("tap Party", "wait 1");
                Assert.Contains("ListView listItemsScene (5 items)", settings);
                Assert.Contains("Image btnAdd (plus_black.png) (disabled)", settings);

                // The step page connects to the lamp.
                phone.Run("tap Step 1", "wait 3", "tap BoxLeft");
                // Timer option 2 with this network must announce an 8 s fade. It is written
                // doubled as 00016 to registers 370 and 374, like 7 s became 00014 in the earlier
                // test.
                var alert = phone.Run("tap BoxTimer", "pick listViewOptionsMenu 2", "tap btnConfirm", "wait 4");
                Assert.Contains("8s.", alert);
                Assert.Equal(new[] { "00016", "00016" }, new[] { 370, 374 }.Select(SimulatedNodes.Find(RGBW).Register));
            }
        }

        [Fact]
        public void AFadeChangeWithALampOfUnknownFirmwareLeavesNoWaitingPopup()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW")))
            {
                SavedScene(phone);
                // An empty firmware string after the scene is saved; the fade change must still
                // end back on the settings page.
                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].ListLampDrivers[0].BllFwVersion = "";

                Assert.StartsWith("== DynamicSceneSettingsPage", phone.Run("tap BoxTimer", "pick listViewOptionsMenu 2", "tap btnConfirm", "wait 4"));
            }
        }

        [Fact]
        public void AGroupTakesNoSceneWhenOneOfItsLampsHasOneNorTheNetworkWhenAnyLampHasOne()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW"), (W, "Hall", "W")))
            {
                var network = App.CurrentConfiguration.AppBllNetworkDetails;
                // Only Kitchen joins group 1, named Office, while Hall, outside it, holds a scene.
                network.GroupName_1 = "Office";
                network.ListNwkLamps[0].ListLampDrivers[0].BllFirstGroupId = "1";
                network.ListNwkLamps[1].ListLampDrivers[0].ListDriverDynamicScenes.Add(new DynamicScene(1, "Party#11#11#0#50#0#1"));

                // Destination 1 (the group) is accepted because none of its lamps has a scene.
                // Destination 2 (the network) is refused because Hall has one.
                Assert.Contains("Label lblTitle \"Office\"", Create(phone, "Glow", 1));
                phone.Do("tap BoxLeft");
                Assert.Contains("destination is not valid", Create(phone, "Glow", 2));
                phone.Do("tap BoxOk");
                // Once Hall joins group 1, the group is refused as well.
                network.ListNwkLamps[1].ListLampDrivers[0].BllFirstGroupId = "1";
                Assert.Contains("destination is not valid", Create(phone, "Glow", 1));
            }
        }
    }
}
