/*
 * Drives the app through the simulated phone to pair EnOcean switches with a master lamp, then
 * checks the result in three places: the screen, the simulated node's registers and key slots, and
 * the network configuration saved in the app's folder. Each test starts from EnOceanList, which
 * builds a one-lamp network, gives the simulated node the same address, password and network keys,
 * saves the configuration and opens the EnOcean list page. A pairing then runs its steps in order:
 * Add for the name and brand, Typed or Camera for the key, then Pressed for the switch press the
 * app waits for.
 */
using System;
using System.IO;
using System.Linq;
using Plugin.BLE.Simulation;
using Xunit;

namespace Draderex.Tests
{
    /// <summary>
    /// EnOcean switches: pair a switch with a master device, configure, edit and delete it.
    /// </summary>
    public class EnOceanTests
    {
        const string W = "BLL 2GO D0:4B:11:00:00:01", PB3 = "BLL PB3 D0:4B:11:00:00:06", MGW = "BLL MGW D0:4B:11:00:00:09";

        // A brand 1 QR text holds its key from index 5, brands 2, 3 and 4 the 32 characters from index 17.
        const string Hex = "00112233445566778899AABBCCDDEEFF", Key1 = "30S01" + Hex, Key2 = "30S0000ABCDEF1234" + Hex;

        /// <summary>
        /// Basic mode, network "Home" with one device "Kitchen" (address A001, firmware 190) on the simulated
        /// node, which is given that identity; EnOcean, if given, is its stored record 1. Opens the EnOcean list.
        /// </summary>
        static Phone EnOceanList(string node, string enOcean = null)
        {
            // Camera sets this process-wide environment variable, so it is cleared here to keep a
            // QR file from an earlier test out of this one.
            Environment.SetEnvironmentVariable("DRADEREX_CAMERA_IMAGE", null);
            var phone = Phone.OnRadio();
            phone.Run("tap lblBasic", "wait 1", "type txtInputEntry Home", "tap BoxImgOk", "wait 1", "tap BoxImgOk", "wait 2");
            var network = App.CurrentConfiguration;
            // The address and password must match what registers 11, 100 and 101 of the simulated
            // node are given below, or the app cannot log in to the node.
            var driver = new LampDriverDetails { BllAddress = "A001", BllHwPassword = "PASSWORD01", BllSName = node, BllUnitId = "0010",
                BllDeviceType = "W", BllFwVersion = "190", BllCmdType = "0" };
            if (enOcean != null)
                driver.EnOceansConfiguration = new EnOceanConfiguration(1, enOcean);
            var lamp = new LampDetails { IdLamp = Guid.NewGuid().ToString(), LampName = "Kitchen", Title = "Kitchen" };
            lamp.ListLampDrivers.Add(driver);
            network.AppBllNetworkDetails.ListNwkLamps.Add(lamp);
            var simulated = SimulatedNodes.Find(node);
            // Register values are five characters long: the address is padded to "A001 ", and the
            // ten-character password "PASSWORD01" is split into "PASSW" and "ORD01".
            simulated.Registers[11] = "A001 ";
            simulated.Registers[100] = "PASSW";
            simulated.Registers[101] = "ORD01";
            // Copies the network's BllKey_ properties into the node's key array, ordered by their
            // numeric suffix; ordering by name would put BllKey_10 before BllKey_2.
            typeof(BllNetworkDetails).GetProperties().Where(p => p.Name.StartsWith("BllKey_")).OrderBy(p => int.Parse(p.Name.Substring(7)))
                .Select(p => (string)p.GetValue(network.AppBllNetworkDetails)).ToArray().CopyTo(simulated.Keys, 0);
            // The configuration string is rebuilt from the objects before it is saved, and the
            // save is awaited, so the stored file holds the lamp and any EnOcean record before the
            // page opens.
            network.UpdateConfigurationString();
            App.Settings.SaveCompressionConfigurationFile(network.IDNetwork, network.ConfigurationString).Wait();
            App.Settings.SaveListNetworks();
            // The menu entry (advanced users) opens the list as the detail page.
            App.MasterDetailPage.Detail = NavigationPageHelper.Create(new EnOceansListPage());
            // Gives the list page time to load before the test's first step.
            phone.Do("wait 2");
            return phone;
        }

        /// <summary>"+", the new switch's name, its brand (0 brand 1, 1 brand 4, 2 brand 2, 3 brand 3), master Kitchen (confirmed when it has a switch), connected.</summary>
        static string Add(Phone phone, string name, int brand) =>
            phone.Run("tap BoxRight", "type txtInputEntry " + name, "tap BoxImgOk", "pick listViewOptionsMenu " + brand, "tap Kitchen", "wait 1", "tap CONFIRM", "wait 3");

        /// <summary>
        /// Enters the key in the manual entry instead of using the camera; the four-second wait
        /// covers sending it to the master.
        /// </summary>
        static string Typed(Phone phone, string key) => phone.Run("tap Manually", "type txtInputEntry " + key, "tap BoxImgOk", "wait 4");

        /// <summary>Once the app asks for it, the switch is pressed: the lamp's output changes, then the check goes on.</summary>
        static string Pressed(Phone phone)
        {
            // Polls the screen for the prompt, up to 15 one-second waits. The press is then
            // simulated on node W whether or not the prompt came, so this helper fits only tests
            // whose master is W.
            for (int i = 0; i < 15 && !phone.Screen.Contains("Checking that the EnOcean key was sent"); i++)
                phone.Do("wait 1");
            // BoxOk closes the prompt, and the wait lets the check finish.
            return phone.Run("enocean " + W, "tap BoxOk", "wait 3");
        }

        /// <summary>Puts a QR code of Text in front of the camera (DRADEREX_CAMERA_IMAGE).</summary>
        static void Camera(Phone phone, string text)
        {
            // Encodes the text as a 300 by 300 QR code in raw pixel data.
            var code = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = { Width = 300, Height = 300 } }.Write(text);
            // The image goes in the phone's home folder, the path the app's camera is pointed at
            // below.
            var file = Path.Combine(phone.Home, "qr.png");
            using (var bitmap = new SkiaSharp.SKBitmap(code.Width, code.Height, SkiaSharp.SKColorType.Bgra8888, SkiaSharp.SKAlphaType.Premul))
            {
                // The bytes are copied straight into the bitmap's memory, so the bitmap's size and
                // four-byte pixel format must match the written pixel buffer.
                System.Runtime.InteropServices.Marshal.Copy(code.Pixels, 0, bitmap.GetPixels(), code.Pixels.Length);
                File.WriteAllBytes(file, bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray());
            }
            // The variable is set last, once the PNG file is complete.
            Environment.SetEnvironmentVariable("DRADEREX_CAMERA_IMAGE", file);
        }

        /// <summary>The EnOcean records of the network configuration stored in the app's folder.</summary>
        static string Stored(Phone phone) =>
            System.Text.RegularExpressions.Regex.Match(phone.Stored(), "<bll:bllenoceansconf>(.*)</bll:bllenoceansconf>").Groups[1].Value;

        /// <summary>
        /// Reads each listed register of the named node and joins the values with spaces; for
        /// example, Registers(W, 640, 641) gives "00001 00001" after a pairing.
        /// </summary>
        static string Registers(string node, params int[] numbers) => string.Join(" ", numbers.Select(n => SimulatedNodes.Find(node).Register(n)));

        [Fact]
        public void TheListShowsEachMasterWithItsSwitch()
        {
            // The stored record's fields appear on the list in order: the name Sw1, the master
            // Kitchen, operating mode 1 and the destination "Local and groups".
            using (var phone = EnOceanList(W, "True#1#Local and groups#Kitchen#" + Key1 + "#Sw1#2"))
                Assert.Contains("Label \"Sw1\" | Label titleMaster \"Master:\" | Label \"Kitchen\" | Label TitleMode \"Operating mode\" | Label \"1\" | "
                    + "Label titleDestination \"Destination of the button:\" | Label \"Local and groups\"", phone.Screen);
        }

        [Fact]
        public void PairingByCameraWritesTheKeyAndEnablesTheLamp()
        {
            using (var phone = EnOceanList(W))
            {
                // The QR file must exist before the Camera option is tapped, so it is written
                // before Add.
                Camera(phone, Key2);
                Add(phone, "Sw1", 2);
                Assert.Contains("was sent to the device", phone.Run("tap Camera", "wait 4"));
                Pressed(phone);

                Assert.StartsWith("== EnOceanSettingsPage", phone.Run("pick listViewOptionsMenu 0", "wait 1"));
                // Key2 is a brand 2 key, so the master receives the 32 characters from index 17,
                // which are Hex.
                Assert.Equal(Hex, SimulatedNodes.Find(W).EnOceanKeys[0]);
                Assert.Equal("00001 00001", Registers(W, 640, 641));
            }
        }

        [Fact]
        public void ATypedKeyPairsTheSwitchAndTheLampTakesItsModeAndDestination()
        {
            using (var phone = EnOceanList(W))
            {
                // Brand index 0 is brand 1, whose key starts at index 5 of Key1, so the master
                // again receives Hex.
                Add(phone, "Sw1", 0);
                Typed(phone, Key1);
                Pressed(phone);
                // After pairing, the settings page is set to mode 1 with the "Local and groups"
                // destination; BoxRight saves, which writes register 124 and the record below.
                var screen = phone.Run("pick listViewOptionsMenu 0", "wait 1", "tap GridMode1", "tap GridLocalAndGroups", "tap BoxRight", "wait 5");

                Assert.Contains("EnOcean configuration saved.", screen);
                Assert.Equal(Hex, SimulatedNodes.Find(W).EnOceanKeys[0]);
                Assert.Equal("00001 00001 00002", Registers(W, 640, 641, 124));
                Assert.Equal("<bll:bllidenocean1>True#1#Local and groups#Kitchen#" + Key1 + "#Sw1#2</bll:bllidenocean1>", Stored(phone));
            }
        }

        [Fact]
        public void ModeTwoGivesEachButtonItsAction()
        {
            using (var phone = EnOceanList(W, "True#1#Local only#Kitchen#" + Key1 + "#Sw1#4"))
            {
                // In mode 2, each of the four buttons gets its own action: button 1 on/off, button
                // 2 recalls a scene, button 3 timed on and button 4 on/off, as the stored record
                // shows.
                phone.Run("tap Sw1", "wait 3", "tap GridMode2", "tap imgEditMode2", "wait 1",
                    "tap GridOpt1Button1", "tap GridOpt2Button2", "tap imgEditOpt2Button2", "pick listViewStaticScene 2",
                    "tap GridOpt3Button3", "tap imgEditOpt3Button3", "pick listViewOptionsMenu 0", "tap boxMMPlus", "tap boxMMPlus", "tap btnConfirm",
                    "tap GridOpt1Button4", "tap BoxRight", "wait 2");
                Assert.Contains("EnOcean configuration saved.", phone.Run("tap BoxRight", "wait 6"));

                // The 130 in register 551 is the same fixed duration that the record stores as
                // text, "130 seconds".
                Assert.Equal("00001 00002 00255 00003 00253 00255 00130", Registers(W, 640, 641, 642, 643, 644, 645, 551));
                Assert.Equal("<bll:bllidenocean1>True#2#On / off#Recall scene|Scene 3#Timed on|Fixed duration: 130 seconds#On / off#Local only#Kitchen#"
                    + Key1 + "#Sw1#4</bll:bllidenocean1>", Stored(phone));
            }
        }

        [Fact]
        public void AMiniGatewaySwitchGetsMultiClickCommandsPerButton()
        {
            using (var phone = EnOceanList(MGW))
            {
                var node = SimulatedNodes.Find(MGW);
                // Seeds the five button blocks of the gateway's switch table, 20 registers apart
                // (800, 820, 840, 860, 880), before pairing so that the table has rows to read.
                for (int b = 0; b < 5; b++)
                {
                    node.Registers[800 + 20 * b] = "00001";
                    node.Registers[801 + 20 * b] = "00000";
                    node.Registers[802 + 20 * b] = "NFFFF";
                }
                Add(phone, "Sw1", 0);
                // For the mini gateway, the typed key is reported as sent at once, with no switch
                // press awaited.
                Assert.Contains("EnOcean key sent to the device.", Typed(phone, Key1));
                phone.Run("tap BoxOk", "pick listViewOptionsMenu 1", "wait 6",
                    "tap boxEditButton_A", "pick listViewOptionsMenu 0", "pick listViewOptionsMenu 2", "wait 3", "tap boxButtonCommand_A", "wait 3",
                    "pick listViewSwitchTable 1", "tap btnEdit", "tap boxEditCommandType", "pick listViewOptionsMenu 2", "tap boxEditCommandValue", "pick listViewOptionsMenu 4");
                Assert.Contains("\"Click 2 - 50% (Dimmer)\"", phone.Run("tap btnSave", "wait 4"));
                // Click 3 while the gateway is out of reach: the Bluetooth error, not the table as if stored; refresh reads the table again.
                phone.Run("pick listViewSwitchTable 2", "tap btnEdit", "tap boxEditCommandType", "pick listViewOptionsMenu 1", "away " + MGW, "tap btnSave");
                // Polls for up to 15 s until the failed save shows its error label.
                for (int i = 0; i < 15 && !phone.Screen.Contains("lblMsgError"); i++)
                    phone.Do("wait 1");
                Assert.Contains("Label lblMsgError \"Connection to the device failed.\"", phone.Screen);
                phone.Run("near " + MGW, "tap BoxRight", "wait 6", "tap boxButtonCommand_A", "wait 3");
                Assert.Contains("EnOcean configuration saved.", phone.Run("tap btnClose", "tap BoxRight", "wait 4"));

                Assert.Equal("00001 00000 00002 WI106 00500", Registers(MGW, 640, 641, 800, 806, 807));
                Assert.Equal(Hex, node.EnOceanKeys[0]);
                // The mini gateway's record keeps mode 0 and an empty destination field.
                Assert.Equal("<bll:bllidenocean1>True#0##Kitchen#" + Key1 + "#Sw1#4</bll:bllidenocean1>", Stored(phone));
            }
        }

        [Fact]
        public void APushButtonDeviceTakesTheSwitchOnceAButtonIsPressed()
        {
            using (var phone = EnOceanList(PB3))
            {
                Add(phone, "Sw1", 0);
                // For the push-button device, the typed key opens an alert that waits for a button
                // on the device, and "press" below simulates that button.
                Assert.StartsWith("== SwitchAlertPopup", Typed(phone, Key1));
                phone.Run("press " + PB3 + " 1", "wait 3", "tap BoxOk");
                Assert.Contains("EnOcean configuration saved.", phone.Run("pick listViewOptionsMenu 1", "wait 4"));

                // Registers 640 and 641 hold 00001 and 00000 here, where the W master gets 00001
                // in both.
                Assert.Equal("00001 00000", Registers(PB3, 640, 641));
                Assert.Equal(Hex, SimulatedNodes.Find(PB3).EnOceanKeys[0]);
                Assert.Equal("<bll:bllidenocean1>True#0##Kitchen#" + Key1 + "#Sw1#4</bll:bllidenocean1>", Stored(phone));
            }
        }

        [Fact]
        public void DeletingASwitchErasesItsKeyOnTheMaster()
        {
            using (var phone = EnOceanList(W, "True#1#Local only#Kitchen#" + Key1 + "#Sw1#2"))
            {
                // Slot 0 is seeded with the key so that the delete has something to erase.
                SimulatedNodes.Find(W).EnOceanKeys[0] = Hex;
                Assert.Contains("EnOcean configuration deleted.", phone.Run("tap BoxDelete", "tap BoxAccept", "wait 4"));

                // Erasing writes 32 zeros into the slot rather than setting it to null.
                Assert.Equal(new string('0', 32), SimulatedNodes.Find(W).EnOceanKeys[0]);
                // With the only record gone, the regex finds no tag, and a failed match's group
                // value is an empty string.
                Assert.Equal("", Stored(phone));
            }
        }

        [Fact]
        public void ASecondSwitchOnAMasterKeepsItsConfigurationAndTakesTheNextSlot()
        {
            using (var phone = EnOceanList(W, "True#1#Local and broadcast#Kitchen#" + Key1 + "#Sw1#2"))
            {
                // Slot 0 already holds the first switch's key, so the second key must go to slot
                // 1.
                SimulatedNodes.Find(W).EnOceanKeys[0] = Hex;
                Add(phone, "Sw2", 2);
                // A different key, so that the two slots can be told apart.
                Typed(phone, Key2.Replace("00112233", "44556677"));
                Assert.StartsWith("== EnOceanSettingsPage", Pressed(phone));
                Assert.Equal("00001 00001 00003", Registers(W, 640, 641, 124));
                Assert.Contains("EnOcean configuration saved.", phone.Run("tap BoxRight", "wait 5"));

                // The node has three key slots, and the third stays null.
                Assert.Equal(new[] { Hex, Hex.Replace("00112233", "44556677"), null }, SimulatedNodes.Find(W).EnOceanKeys);
                Assert.Equal("<bll:bllidenocean1>True#1#Local and broadcast#Kitchen#" + Key1 + "#Sw1#2</bll:bllidenocean1>"
                    + "<bll:bllidenocean2>True#1#Local and broadcast#Kitchen#" + Key2.Replace("00112233", "44556677") + "#Sw2#2</bll:bllidenocean2>", Stored(phone));
            }
        }

        [Fact]
        public void ABrandTwoKeyTooShortForItsSliceIsRejected()
        {
            using (var phone = EnOceanList(W))
            {
                Add(phone, "Sw1", 2);
                // 30 characters are fewer than the 49 needed to read 32 characters from index 17,
                // so the key is refused and nothing reaches slot 0.
                Assert.Contains("not valid", Typed(phone, Key2.Substring(0, 30)));
                Assert.Null(SimulatedNodes.Find(W).EnOceanKeys[0]);
            }
        }

        [Fact]
        public void ABrandFourKeyIsSentAgainWhenTheUserRetriesAfterALostLink()
        {
            using (var phone = EnOceanList(W))
            {
                Add(phone, "Sw1", 1);
                // Brand 4 also reads 32 characters from index 17, so the Hex appended to Key2 is
                // ignored and the master receives Hex.
                Typed(phone, Key2 + Hex);
                for (int i = 0; i < 15 && !phone.Screen.Contains("Checking that the EnOcean key was sent"); i++)
                    phone.Do("wait 1");
                // Taking the master out of reach during the check makes the app offer a retry.
                Assert.Contains("Do you want to try again?", phone.Run("away " + W, "wait 5"));
                // Clearing the slot means the assert below proves that the retry wrote the key
                // again, rather than the key surviving from the first try.
                SimulatedNodes.Find(W).EnOceanKeys[0] = null;

                Assert.Contains("Checking that the EnOcean key was sent", phone.Run("near " + W, "tap YES", "wait 5"));
                Assert.Equal(Hex, SimulatedNodes.Find(W).EnOceanKeys[0]);
            }
        }
    }
}
