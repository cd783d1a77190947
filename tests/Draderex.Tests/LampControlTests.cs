/*
 * Drives the app end to end against simulated Bluetooth nodes. Each test builds the network "Home"
 * with Lamps, which gives every node the identity, password halves and keys of its driver and then
 * saves the configuration. The test then taps, types and touches through a Phone. It asserts on
 * the screen text, on the nodes' registers, flags, group strings and DALI commands, and on the
 * stored configuration. Open reaches a tile through the dashboard. Ring and Finger turn angles or
 * canvas points into touches on the open LampsControl page, reading its private drawing fields
 * through Field. Save writes the in-memory configuration out and must follow any direct change to
 * App.CurrentConfiguration.
 */
using System;
using System.IO;
using System.Linq;
using Plugin.BLE.Simulation;
using Xunit;

namespace Draderex.Tests
{
    /// <summary>
    /// Lamp control: a lamp opened from the dashboard, its colour, scenes, name and groups.
    /// </summary>
    public class LampControlTests
    {
        /// <summary>
        /// A phone in basic mode with network "Home" holding the simulated nodes as lamps (one driver each,
        /// address A00n, unit 001n, the app's password) and the nodes given that identity and the network's keys.
        /// </summary>
        static Phone Lamps(params (string node, string name, string type)[] lamps)
        {
            var phone = Phone.OnRadio();
            // Chooses basic mode, names the network Home and confirms both dialogs; the waits give
            // each page time to appear before the next tap.
            phone.Run("tap lblBasic", "wait 1", "type txtInputEntry Home", "tap BoxImgOk", "wait 1", "tap BoxImgOk", "wait 2");
            var network = App.CurrentConfiguration;
            // Collects the network's keys ordered by the number after the BllKey_ prefix
            // (Substring(7) skips its seven characters), so BllKey_10 follows BllKey_9 rather than
            // BllKey_1 as a string sort would give.
            var keys = typeof(BllNetworkDetails).GetProperties().Where(p => p.Name.StartsWith("BllKey_"))
                .OrderBy(p => int.Parse(p.Name.Substring(7))).Select(p => (string)p.GetValue(network.AppBllNetworkDetails)).ToArray();
            // Entries with the same name share one LampDetails, so passing two nodes as "Track"
            // yields one lamp with two drivers.
            for (int i = 0; i < lamps.Length; i++)
            {
                var node = SimulatedNodes.Find(lamps[i].node);
                // Reuses a lamp already carrying that name; otherwise a new one with a fresh Guid
                // is appended, which makes its index the last in the list.
                var lamp = network.AppBllNetworkDetails.ListNwkLamps.FirstOrDefault(l => l.LampName == lamps[i].name);
                if (lamp == null)
                    network.AppBllNetworkDetails.ListNwkLamps.Add(lamp = new LampDetails { IdLamp = Guid.NewGuid().ToString(), LampName = lamps[i].name, Title = lamps[i].name });
                // The address counts entries across the call (first A001, second A002), while the
                // unit id follows the lamp's list index, so both drivers of one lamp share it,
                // e.g. 0010 for index 0.
                var driver = new LampDriverDetails { BllAddress = "A00" + (i + 1), BllHwPassword = "PASSWORD01", BllSName = node.Name,
                    BllUnitId = "001" + network.AppBllNetworkDetails.ListNwkLamps.IndexOf(lamp), BllDeviceType = lamps[i].type, BllFwVersion = "112", BllCmdType = "0" };
                lamp.ListLampDrivers.Add(driver);
                // The node receives the driver's address and unit id, each followed by a space,
                // and the password split into two five-character halves, so it holds the identity
                // the configuration gives its driver.
                node.Registers[11] = driver.BllAddress + " ";
                node.Registers[12] = driver.BllUnitId + " ";
                node.Registers[100] = "PASSW";
                node.Registers[101] = "ORD01";
                // Copies the keys into the node's array from index 0; CopyTo throws if that array
                // is shorter than the key list.
                keys.CopyTo(node.Keys, 0);
            }
            // Written once after every entry is added, so the stored configuration contains all
            // drivers.
            Save();
            return phone;
        }

        /// <summary>
        /// Rebuilds the configuration string from the objects first, then writes it compressed
        /// under the network id, blocking on Wait, and then saves the list of networks; skipping
        /// the first step would store the string from before the change.
        /// </summary>
        static void Save()
        {
            App.CurrentConfiguration.UpdateConfigurationString();
            App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString).Wait();
            App.Settings.SaveListNetworks();
        }

        /// <summary>Every lamp of the network in group 1, "Living" (all four slots of each driver and node).</summary>
        static void Living()
        {
            // Names group 1 and fills all four slots of every driver with it; each node's register
            // 105 mirrors the slots as four digits plus a space, which the node's Groups later
            // reports as "1111".
            App.CurrentConfiguration.AppBllNetworkDetails.GroupName_1 = "Living";
            foreach (var driver in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.SelectMany(l => l.ListLampDrivers))
            {
                driver.BllFirstGroupId = driver.BllSecondGroupId = driver.BllThirdGroupId = driver.BllFourthGroupId = "1";
                // Single throws unless exactly one simulated node carries the driver's name.
                SimulatedNodes.All.Single(n => n.Name == driver.BllSName).Registers[105] = "1111 ";
            }
            Save();
        }

        /// <summary>Opens the lamp (or group) tile from the dashboard of the current network.</summary>
        static string Open(Phone phone, string tile)
        {
            // Goes through the menu to the current network's dashboard before looking for the
            // tile.
            phone.Do("tap imgHamburger");
            phone.Do("tap Current network");
            // Up to 20 rounds: stops once the tile's modal control page is on screen, dismisses a
            // connection failure with BoxRight, taps the tile when its name shows and otherwise
            // waits a second; it does not fail if the page never opens, leaving that to the
            // caller's assertions.
            for (int i = 0; i < 20 && !phone.Screen.Contains("Control \"" + tile + "\" (modal)"); i++)
                phone.Do(phone.Screen.Contains("Connection to the device failed") ? "tap BoxRight"
                    : phone.Screen.Contains("\"" + tile + "\"") ? "tap " + tile : "wait 1");
            // The extra 3 s lets values read from the node appear on the screen text returned to
            // the caller.
            return phone.Do("wait 3");
        }

        /// <summary>Lets time pass until the screen shows Text (at most 15 s).</summary>
        static void Until(Phone phone, string text)
        {
            // Gives up silently after 15 waits, so a caller that needs the text must still assert
            // on it.
            for (int i = 0; i < 15 && !phone.Screen.Contains(text); i++)
                phone.Do("wait 1");
        }

        /// <summary>
        /// The last modal page cast to LampsControl; the cast throws if another kind of page is on
        /// top.
        /// </summary>
        static LampsControl Page => (LampsControl)App.Current.MainPage.Navigation.ModalStack.Last();

        /// <summary>
        /// Reads an instance field by name, public or private; with a wrong name GetField returns
        /// null and the call throws.
        /// </summary>
        static object Field(object owner, string name) =>
            owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(owner);

        /// <summary>A finger pressed and released on the lamp's ring at Angle degrees clockwise from 12 o'clock.</summary>
        static void Ring(Phone phone, double angle)
        {
            // Takes the page's first custom control and from it the outer border and inner ellipse
            // that bound the ring.
            var control = ((System.Collections.IList)Field(Page, "lstCustomControls"))[0];
            var outer = ((EllipseDrawingFigure)Field(control, "ElipseExtBorder")).Rectangle;
            var inner = ((EllipseDrawingFigure)Field(control, "ElipseIntControl")).Rectangle;
            // The radius is the mean of the two half-widths, the middle of the band between them:
            // with outer 400 and inner 200 wide, (400 + 200) / 4 = 150.
            double radius = (outer.Width + inner.Width) / 4, rad = angle * Math.PI / 180;
            // Sine gives x and minus cosine gives y because canvas y grows downward: 90° lands
            // right of the centre, 180° straight below, 270° to the left.
            Finger(phone, outer.MidX + radius * Math.Sin(rad), outer.MidY - radius * Math.Cos(rad));
        }

        /// <summary>Pressed, dragged on the spot and released at a canvas pixel, then the page's 1 s command timer runs.</summary>
        static void Finger(Phone phone, double x, double y)
        {
            var canvas = (SkiaSharp.Views.Forms.SKCanvasView)Field(Page, "canvasView");
            // Converts canvas pixels to view units: a 1080-pixel canvas shown 360 units wide gives
            // scale 1/3, so pixel 540 becomes 180.
            double scale = canvas.Width / canvas.CanvasSize.Width;
            string at = $" {x * scale:0.##} {y * scale:0.##}";
            // All four touch events use the same point, so the press never drifts to a
            // neighbouring value.
            phone.Do("touch canvasView pressed" + at);
            phone.Do("touch canvasView moved" + at);
            phone.Do("touch canvasView moved" + at);
            phone.Do("touch canvasView released" + at);
            // The 2 s wait outlasts the page's 1 s command timer, so the node holds the new value
            // when the method returns.
            phone.Do("wait 2");
        }

        /// <summary>
        /// Names of the simulated nodes, used both to look them up with SimulatedNodes.Find and as
        /// each driver's BllSName in Lamps.
        /// </summary>
        const string W = "BLL 2GO D0:4B:11:00:00:01", TW = "BLL LV2 D0:4B:11:00:00:02", RGBW = "BLL LV4 D0:4B:11:00:00:03",
            Track1 = "BLL LV1 D0:4B:11:00:00:04", Track2 = "BLL LV1 D0:4B:11:00:00:05";

        [Fact]
        public void OpeningALampReadsItsLevelsAndOutput()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW")))
            {
                var node = SimulatedNodes.Find(RGBW);
                // Preset before Open so the values shown must come from the node: white 300, red
                // 255, green 128, and flag 100 at 0.
                node.Registers[106] = "00300";
                node.Registers[114] = "00255";
                node.Registers[115] = "00128";
                node.Flags[100] = 0;

                // With flag 100 at 0 the fourth button reads "ON", and the driver holds the values
                // read back, with blue left at 0.
                Assert.Contains("Label lblScene_4 \"ON\"", Open(phone, "Kitchen"));
                var driver = ((LampDetails)Field(Page, "SelectedLamp")).ListLampDrivers[0];
                Assert.Equal((0, 300, 255, 128, 0), (driver.IsDriverOn, driver.BllWhiteValue, driver.RedValue, driver.GreenValue, driver.BlueValue));
            }
        }

        [Fact]
        public void TheFourthButtonSwitchesTheLampOffAndOn()
        {
            using (var phone = Lamps((W, "Kitchen", "W")))
            {
                var node = SimulatedNodes.Find(W);
                Open(phone, "Kitchen");

                // Each tap flips the label and flag 100 together: "ON" goes with flag 0 and "OFF"
                // with flag 1, as in the test above.
                Assert.Contains("Label lblScene_4 \"ON\"", phone.Do("tap BoxScene_4"));
                Assert.Equal(0, node.Flag(100));
                Assert.Contains("Label lblScene_4 \"OFF\"", phone.Do("tap BoxScene_4"));
                Assert.Equal(1, node.Flag(100));
            }
        }

        [Fact]
        public void TheRingSetsAWhiteLampsLevel()
        {
            using (var phone = Lamps((W, "Kitchen", "W")))
            {
                Open(phone, "Kitchen");
                // 180 of 355 degrees is 0.507.
                Ring(phone, 180);

                // Half way round the ring's 355 degrees: 51 %, the node's scale is 0-1000.
                Assert.Equal("00510", SimulatedNodes.Find(W).Register(106));
            }
        }

        [Fact]
        public void TheWheelSetsAnRgbwLampsColourAndTheRingItsIntensity()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW")))
            {
                var node = SimulatedNodes.Find(RGBW);
                Open(phone, "Kitchen");
                // The wheel's rectangle comes from the control, so the touch lands inside it on
                // any canvas size.
                var control = ((System.Collections.IList)Field(Page, "lstCustomControls"))[0];
                var wheel = ((EllipseDrawingFigure)Field(control, "ElipseRGB")).Rectangle;

                // The wheel's right rim is red, its centre white: the white channel falls to 10 % near the rim.
                Finger(phone, wheel.MidX + wheel.Width * 0.45, wheel.MidY);
                // 0.45 of the width right of the centre is just inside the rim at 0.5: red at full
                // 255, green and blue near zero, white 80 to 120 of 1000.
                Assert.Equal("00255", node.Register(114));
                Assert.InRange(int.Parse(node.Register(115)), 0, 40);
                Assert.InRange(int.Parse(node.Register(116)), 0, 40);
                Assert.InRange(int.Parse(node.Register(106)), 80, 120);

                // 90° is a quarter turn; a quarter of 255 is 63.75, and the red register holds 63.
                Ring(phone, 90);
                Assert.Equal("00063", node.Register(114));
            }
        }

        [Fact]
        public void TheRingAndSliderSetATunableWhiteLampsIntensityAndTemperature()
        {
            using (var phone = Lamps((TW, "Hall", "TW")))
            {
                var node = SimulatedNodes.Find(TW);
                Open(phone, "Hall");
                // The ring at 90° sets intensity 250; the touch a quarter of the way across the
                // slider from its left edge sets temperature 750, which is 1000 less 250.
                Ring(phone, 90);
                var control = ((System.Collections.IList)Field(Page, "lstCustomControls"))[0];
                var slider = (SkiaSharp.SKRect)Field(control, "rectTWBorder");
                Finger(phone, slider.Left + slider.Width * 0.25, slider.MidY);

                Assert.Equal("00250", node.Register(106));
                Assert.Equal("00750", node.Register(116));
            }
        }

        [Fact]
        public void ASceneButtonRecallsTheScene()
        {
            using (var phone = Lamps((W, "Kitchen", "W")))
            {
                var node = SimulatedNodes.Find(W);
                // Scene 1's white level is preset in register 200 with the lamp off (flag 0);
                // recalling it must both set 300 and switch on (flag 1).
                node.Registers[200] = "00300";
                node.Flags[100] = 0;
                Open(phone, "Kitchen");

                phone.Do("tap BoxScene_1");
                phone.Do("wait 1");
                Assert.Equal(("00300", 1), (node.Register(106), node.Flag(100)));
            }
        }

        /// <summary>A lamp from its page's options (LampsControl), a switch from the switch page's (DeviceControl).</summary>
        [Theory]
        [InlineData(W, "W", 2)]
        [InlineData("BLL PB3 D0:4B:11:00:00:06", "SWITCH", 0)]
        public void RenamingADeviceStoresTheNewName(string node, string type, int option)
        {
            // The options menu differs per page: renaming is entry 2 on the lamp page and entry 0
            // on the switch page, as the inline data gives.
            using (var phone = Lamps((node, "Kitchen", type)))
            {
                Open(phone, "Kitchen");
                phone.Do("tap BoxOptions");
                phone.Do("pick listViewOptionsMenu " + option);
                phone.Do("type txtInputEntry Desk");

                Assert.Contains("Label lblLampName \"Desk\"", phone.Do("tap BoxImgOk"));
                // The new name must reach the saved configuration as well as the label.
                Assert.Contains("<cloud:lampname>Desk</cloud:lampname>", phone.Stored());
            }
        }

        [Fact]
        public void RenamingALampAfterACancelledSceneSaveRenamesTheLamp()
        {
            using (var phone = Lamps((W, "Kitchen", "W")))
            {
                Open(phone, "Kitchen");
                phone.Do("tap BoxOptions");
                // Entry 0 opens scene saving, which btnClose dismisses unsaved before entry 2
                // renames.
                phone.Do("pick listViewOptionsMenu 0");
                phone.Do("tap btnClose");
                phone.Do("tap BoxOptions");
                phone.Do("pick listViewOptionsMenu 2");
                phone.Do("type txtInputEntry Desk");

                Assert.Contains("Label lblLampName \"Desk\"", phone.Do("tap BoxImgOk"));
            }
        }

        [Fact]
        public void TheSwitchButtonMovesToTheLampsNextDriver()
        {
            using (var phone = Lamps((Track1, "Track", "W"), (Track2, "Track", "W")))
            {
                // Both Track entries are one lamp with two drivers; btnSwitch moves control to the
                // second, so the ring at 180° sets Track2 to 510 while Track1 keeps 1000.
                Open(phone, "Track");
                phone.Do("tap btnSwitch");
                phone.Do("wait 1");
                Ring(phone, 180);

                Assert.Equal(("01000", "00510"), (SimulatedNodes.Find(Track1).Register(106), SimulatedNodes.Find(Track2).Register(106)));
            }
        }

        [Fact]
        public void TheOptionsDeleteALamp()
        {
            using (var phone = Lamps((W, "Kitchen", "W"), (TW, "Hall", "TW")))
            {
                Open(phone, "Kitchen");
                phone.Do("tap BoxOptions");
                // Entry 3 asks for confirmation; after CONFIRM the control page closes and only
                // Kitchen leaves the stored configuration.
                Assert.Contains("Do you want to delete it?", phone.Do("pick listViewOptionsMenu 3"));
                phone.Do("tap CONFIRM");
                var screen = phone.Do("wait 1");

                Assert.DoesNotContain("LampsControl", screen);
                Assert.DoesNotContain("Kitchen", phone.Stored());
                Assert.Contains("Hall", phone.Stored());
            }
        }

        [Fact]
        public void AnyTenSceneIsPlayedFromTheList()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW")))
            {
                var node = SimulatedNodes.Find(RGBW);
                // Register 206 presets the level behind list index 6 of the scene list; playing
                // that entry copies 200 into register 106.
                node.Registers[206] = "00200";
                Open(phone, "Kitchen");
                phone.Do("tap BoxScene_5");
                phone.Do("pick listViewStaticScene 6");
                phone.Do("wait 1");

                Assert.Equal("00200", node.Register(106));
            }
        }

        [Fact]
        public void ASceneStoredOnAnotherLampIsPlayed()
        {
            using (var phone = Lamps((W, "Kitchen", "W"), (Track1, "Hall", "W")))
            {
                // A scene held by Hall's driver, written as name then levels joined by #, the same
                // shape as the stored scene tags in the test further down.
                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[1].ListLampDrivers[0].ListDriverScenes.Add(new StaticScene(4, "Morning#300#0#0#0"));
                Save();
                Open(phone, "Kitchen");
                phone.Do("tap BoxScene_5");
                phone.Do("tap btnStoredScenes");
                // The stored-scenes list names the owning lamp in brackets; playing the entry on
                // Kitchen sets W to 300 and switches it on.
                Assert.Contains("0. \"Morning [Hall]\"", phone.Screen);
                phone.Do("pick listViewStaticScene 0");
                phone.Do("wait 1");

                Assert.Equal(("00300", 1), (SimulatedNodes.Find(W).Register(106), SimulatedNodes.Find(W).Flag(100)));
            }
        }

        [Fact]
        public void TheCurrentColourIsSavedAsAScene()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW")))
            {
                var node = SimulatedNodes.Find(RGBW);
                Open(phone, "Kitchen");
                phone.Do("tap BoxOptions");
                // Entry 0 then list index 1 saves into scene 2, as the lblScene_2 label and the
                // bllidscene2 tag show.
                phone.Do("pick listViewOptionsMenu 0");
                phone.Do("pick listViewStaticScene 1");
                phone.Do("type txtInputEntry Dinner");
                phone.Do("tap BoxImgOk");
                Until(phone, "Label lblScene_2 \"Dinner\"");

                // Scene 2's white, red, green and blue (0-1000) are registers 201, 221, 241, 261.
                var levels = string.Join("#", new[] { 201, 221, 241, 261 }.Select(r => int.Parse(node.Register(r))));
                // int.Parse drops the zero padding, so "00300" appears as 300 in the stored text.
                Assert.Contains("<bll:bllidscene2>Dinner#" + levels + "</bll:bllidscene2>", phone.Stored());
            }
        }

        [Fact]
        public void ASceneIsRenamed()
        {
            using (var phone = Lamps((RGBW, "Kitchen", "RGBW")))
            {
                Open(phone, "Kitchen");
                phone.Do("tap BoxOptions");
                // Entry 1 renames; list index 2 is scene 3.
                phone.Do("pick listViewOptionsMenu 1");
                phone.Do("pick listViewStaticScene 2");
                phone.Do("type txtInputEntry Relax");
                Assert.Contains("Label lblScene_3 \"Relax\"", phone.Do("tap BoxImgOk"));
                Assert.Contains("<bll:bllidscene3>Relax#", phone.Stored());
            }
        }

        [Fact]
        public void TheSwitchPageReadsAndSetsAButtonsFunction()
        {
            using (var phone = Lamps(("BLL PB3 D0:4B:11:00:00:06", "Wall", "SWITCH")))
            {
                // Button A (registers 800-819) as the sample PB3 leaves the factory: multi-click, whole network.
                var node = SimulatedNodes.Find("BLL PB3 D0:4B:11:00:00:06");
                // The page reads button A's settings from the node as it opens, so the labels show
                // the node's values.
                var screen = Open(phone, "Wall");
                Assert.Contains("Label lblButtonFunction_A \"Multi-click\"", screen);
                Assert.Contains("Label lblButtonDestination_A \"Whole network\"", screen);

                phone.Do("tap boxEditButton_A");
                // Entry 0 edits the function and entry 1 picks the new one, which register 800
                // then holds as 00003.
                phone.Do("pick listViewOptionsMenu 0");
                Assert.Contains("Label lblButtonFunction_A \"On/off and dimmer\"", phone.Do("pick listViewOptionsMenu 1"));
                Assert.Equal("00003", node.Register(800));
            }
        }

        [Fact]
        public void TheSwitchPageSetsAButtonsGroupAndAClickCommand()
        {
            using (var phone = Lamps(("BLL PB3 D0:4B:11:00:00:06", "Wall", "SWITCH"), (W, "Kitchen", "W")))
            {
                Living();
                var node = SimulatedNodes.Find("BLL PB3 D0:4B:11:00:00:06");
                Open(phone, "Wall");
                phone.Do("tap boxEditButton_A");
                // Entry 1 edits the destination and entry 1 again picks Living; register 801 and
                // the switch's group string change with it.
                phone.Do("pick listViewOptionsMenu 1");
                Assert.Contains("Label lblButtonDestination_A \"Living\"", phone.Do("pick listViewOptionsMenu 1"));
                Assert.Equal(("00002", "1111"), (node.Register(801), node.Groups));

                // Click 1 of button A switches off: registers 804 and 805.
                phone.Do("tap lblButtonCommand_A");
                // Table entry 0 is click 1; command type 1 shows as "OFF" and is written as WF100
                // and "0    " to registers 804 and 805.
                phone.Do("pick listViewSwitchTable 0");
                phone.Do("tap btnEdit");
                phone.Do("tap boxEditCommandType");
                phone.Do("pick listViewOptionsMenu 1");
                Assert.Contains("0. \"Click 1 - OFF\"", phone.Do("tap btnSave"));
                Assert.Equal(("WF100", "0    "), (node.Register(804), node.Register(805)));

                // Click 2 while the switch answers nothing: the Bluetooth error, not the table as if stored.
                phone.Run("pick listViewSwitchTable 1", "tap btnEdit", "tap boxEditCommandType", "pick listViewOptionsMenu 1", "mute D0:4B:11:00:00:06", "tap btnSave", "wait 10");
                Until(phone, "Label lblMsgError");
                Assert.Contains("Label lblMsgError \"Connection to the device failed.\"", phone.Screen);
                Assert.DoesNotContain("== SwitchTablePopup", phone.Screen);
            }
        }

        /// <summary>Button D, which an EnOcean switch paired with the switch brings, takes a group as button A does.</summary>
        [Fact]
        public void TheSwitchPageSetsTheFourthButtonsGroup()
        {
            using (var phone = Lamps(("BLL PB3 D0:4B:11:00:00:06", "Wall", "SWITCH")))
            {
                // Group 1 is named without Living(), so only the switch is in the network; the
                // EnOcean configuration on its driver brings button D.
                App.CurrentConfiguration.AppBllNetworkDetails.GroupName_1 = "Living";
                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].ListLampDrivers[0].EnOceansConfiguration =
                    new EnOceanConfiguration(1, "True#0##Wall#30S0100112233445566778899AABBCCDDEEFF#Sw1#4");
                Save();
                var node = SimulatedNodes.Find("BLL PB3 D0:4B:11:00:00:06");
                // Button D's registers are preset so the page has a setting to read when it opens.
                node.Registers[860] = "00001";
                node.Registers[861] = "00000";
                node.Registers[862] = "NFFFF";
                Open(phone, "Wall");
                phone.Do("tap boxEditButton_D");
                phone.Do("pick listViewOptionsMenu 1");
                Assert.Contains("Label lblButtonDestination_D \"Living\"", phone.Run("pick listViewOptionsMenu 1", "wait 2"));
                // Only the fourth slot takes group 1, so register 105 reads 0001 and the fourth
                // group id is stored as 1.
                Assert.Equal("0001 ", node.Register(105));
                Assert.Contains("<bll:bllfourthgroupid>1</bll:bllfourthgroupid>", phone.Stored());
            }
        }

        [Fact]
        public void AGroupTileDrivesEveryLampOfTheGroup()
        {
            using (var phone = Lamps((W, "Kitchen", "W"), (TW, "Hall", "TW")))
            {
                Living();
                // Living() put both lamps in group 1, so the dashboard shows a tile by that name.
                Open(phone, "Living");
                // One ring touch sets 510 on both nodes, and the fourth button then switches both
                // off (flag 0).
                Ring(phone, 180);
                Assert.Equal(("00510", "00510"), (SimulatedNodes.Find(W).Register(106), SimulatedNodes.Find(TW).Register(106)));

                phone.Do("tap BoxScene_4");
                Assert.Equal((0, 0), (SimulatedNodes.Find(W).Flag(100), SimulatedNodes.Find(TW).Flag(100)));
            }
        }

        [Fact]
        public void GroupsAreCreatedAndGetLamps()
        {
            using (var phone = Lamps((W, "Kitchen", "W"), (TW, "Hall", "TW")))
            {
                phone.Do("tap imgHamburger");
                phone.Do("tap Groups");
                // BoxRight on the Groups page starts a new group; it is stored as group name 1.
                phone.Do("tap BoxRight");
                phone.Do("type txtInputEntry Living");
                Assert.Contains("Label lblTitle \"Living\"", phone.Do("tap BoxImgOk"));
                Assert.Contains("<cloud:groupname1>Living</cloud:groupname1>", phone.Stored());

                // The first btnAddLamps opens the lamp list, tapping Kitchen selects it and the
                // second applies; only W gets group 1, in all four slots.
                phone.Do("tap btnAddLamps");
                phone.Do("wait 1");
                phone.Do("tap Kitchen");
                phone.Do("tap btnAddLamps");
                phone.Do("wait 3");

                Assert.Equal(("1111", "0000"), (SimulatedNodes.Find(W).Groups, SimulatedNodes.Find(TW).Groups));
                Assert.Contains("<bll:bllfirstgroupid>1</bll:bllfirstgroupid>", phone.Stored());
            }
        }

        [Fact]
        public void LampsAreRemovedFromAGroup()
        {
            using (var phone = Lamps((W, "Kitchen", "W"), (TW, "Hall", "TW")))
            {
                Living();
                // Hall also in group 2 (slots 1, 2, 1, 1): its group 1 slots take the other group.
                App.CurrentConfiguration.AppBllNetworkDetails.GroupName_2 = "Upstairs";
                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[1].ListLampDrivers[0].BllSecondGroupId = "2";
                SimulatedNodes.Find(TW).Registers[105] = "1211 ";
                Save();
                phone.Do("tap imgHamburger");
                phone.Do("tap Groups");
                phone.Do("tap Living");
                // Waits for the group page, recognised by its Delete group entry, before selecting
                // lamps.
                Until(phone, "\"Delete group\"\n");
                phone.Do("tap Kitchen");
                phone.Do("tap Hall");
                phone.Do("tap btnRemoveLamps");
                phone.Do("wait 2");

                // Kitchen had only group 1, so its slots empty to 0000; Hall's group 1 slots take
                // group 2.
                Assert.Equal(("0000", "2222"), (SimulatedNodes.Find(W).Groups, SimulatedNodes.Find(TW).Groups));
            }
        }

        [Fact]
        public void DeletingAGroupEmptiesItsLampsSlots()
        {
            using (var phone = Lamps((W, "Kitchen", "W"), (TW, "Hall", "TW")))
            {
                Living();
                phone.Do("tap imgHamburger");
                phone.Do("tap Groups");
                phone.Do("tap Living");
                Until(phone, "\"Delete group\"\n");
                // Deletion asks for acceptance; afterwards every slot that held group 1 is 0 and
                // group name 1 is stored empty.
                phone.Do("tap btnDeleteGroup");
                phone.Do("tap lblAccept");
                phone.Do("wait 3");

                Assert.Equal(("0000", "0000"), (SimulatedNodes.Find(W).Groups, SimulatedNodes.Find(TW).Groups));
                Assert.Contains("<cloud:groupname1></cloud:groupname1>", phone.Stored());
            }
        }

        [Fact]
        public void DeletingAGroupTakesADaliLampOutOfThatGroup()
        {
            const string DA = "BLL DA  D0:4B:11:00:00:08";
            using (var phone = Lamps((W, "Kitchen", "W"), (DA, "Bus", "BUS DALI")))
            {
                Living();
                // Driver 01 of the interface's bus is the lamp "Desk", in group 2 (first slot) and group 1.
                var bus = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[1];
                bus.ListLampDrivers[0].BllMac = "D04B11000008";
                var desk = new LampDetails { IdLamp = bus.IdLamp, LampName = "Desk", Title = "Desk" };
                desk.ListLampDrivers.Add(new LampDriverDetails { BllSName = "BLL DALI", BllAddress = "01", BllDeviceType = "TW", BllFwVersion = "112", BllCmdType = "0",
                    BllFirstGroupId = "2", BllSecondGroupId = "1", BllThirdGroupId = "1", BllFourthGroupId = "1" });
                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Add(desk);
                Save();
                phone.Do("tap imgHamburger");
                phone.Do("tap Groups");
                phone.Do("tap Living");
                Until(phone, "\"Delete group\"\n");
                // The interface node receives the removal as a DALI command for driver 01 rather
                // than as a change to its own group register.
                phone.Do("tap btnDeleteGroup");
                phone.Do("tap lblAccept");
                phone.Do("wait 3");

                // DALI command 113 removes the driver from group 1.
                Assert.Contains("DCa01c113", SimulatedNodes.Find(DA).DaliCommands);
            }
        }
    
        [Fact]
        public void AWarmWhiteLampsRingSetsItsDirectAndIndirectDrivers()
        {
            // A WW lamp: driver types B (direct, left half of the ring) and C (indirect, right half); 9 and 3 o'clock are half way.
            using (var phone = Lamps((Track1, "Track", "B"), (Track2, "Track", "C")))
            {
                Open(phone, "Track");
                Ring(phone, 270);
                // Both touches are kept: after the second, each driver holds 500.
                Ring(phone, 90);

                Assert.Equal(("00500", "00500"), (SimulatedNodes.Find(Track1).Register(106), SimulatedNodes.Find(Track2).Register(106)));
            }
        }

        [Fact]
        public void ALampWhoseFourDriversDoNotAnswerShowsTheConnectionError()
        {
            using (var phone = Lamps((Track1, "Track", "B"), (Track2, "Track", "C"), (W, "Track", "W"), (TW, "Track", "TW")))
            {
                // All four drivers are muted before opening, so every connection attempt fails.
                foreach (var node in new[] { Track1, Track2, W, TW })
                    phone.Do("mute " + node);
                Open(phone, "Track");
                // Waits up to 60 s rather than Until's 15, then requires the refresh button to be
                // on screen.
                for (int i = 0; i < 60 && !phone.Screen.Contains("Label lblMsgError \"Connection to the device failed.\""); i++)
                    phone.Do("wait 1");

                Assert.Contains("Image btnRefresh", phone.Screen);
            }
        }

        [Fact]
        public void ADaliLampIsDrivenThroughItsInterface()
        {
            const string DA = "BLL DA  D0:4B:11:00:00:08";
            using (var phone = Lamps((DA, "Bus", "BUS DALI")))
            {
                // Driver 01 (TW) of the interface's bus is the lamp "Desk": same IdLamp, the interface has the MAC.
                var bus = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0];
                bus.ListLampDrivers[0].BllMac = "D04B11000008";
                var desk = new LampDetails { IdLamp = bus.IdLamp, LampName = "Desk", Title = "Desk" };
                desk.ListLampDrivers.Add(new LampDriverDetails { BllSName = "BLL DALI", BllAddress = "01", BllDeviceType = "TW", BllFwVersion = "112", BllCmdType = "0" });
                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Add(desk);
                Save();
                var node = SimulatedNodes.Find(DA);
                // Desk has its own tile; the ring and slider on its page act on DALI driver 01 of
                // the interface node.
                Open(phone, "Desk");
                Ring(phone, 90);
                var control = ((System.Collections.IList)Field(Page, "lstCustomControls"))[0];
                var slider = (SkiaSharp.SKRect)Field(control, "rectTWBorder");
                Finger(phone, slider.Left + slider.Width * 0.25, slider.MidY);
                // Scene 1 is recalled after level and colour are set, so it is the last DALI
                // command the interface receives.
                phone.Do("tap BoxScene_1");
                phone.Do("wait 1");

                // 25 %: the DALI linear table takes 250 to arc level 204; colour temperature 1000 - 250; scene 1 is DALI command 17.
                var driver = node.DaliDrivers.Single(d => d.ShortAddress == 1);
                Assert.Equal((204, 750, "DCa01c017"), (driver.Level, driver.ColourTemperature, node.DaliCommands.Last()));
            }
        }
    }
}
