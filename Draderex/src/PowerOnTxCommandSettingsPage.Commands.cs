/*
 * Writes a lamp's power-on Tx command settings over Bluetooth and checks them, and also loads,
 * stores and deletes those settings in the current configuration. Each Send...ForPowerOnTxCommand
 * method builds an "SMS LN" command for the first driver of LampMaster, sends it, waits
 * WAIT_NEXT_COMMAND, and then asks App.Bluetooth to read the same item back. Each method keeps the
 * text it sent in a page field. CheckReadValue later compares those fields with the read-back
 * strings on App.Bluetooth to set IsPowerOnTxCommandSaved. A grid with background "#88FFFFFF" is
 * the selected option and "#33FFFFFF" marks the others; LoadPowerOnTxCommandConfiguration sets
 * these backgrounds from a stored command.
 */
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class PowerOnTxCommandSettingsPage : ContentPage
	{
        //Send DelayTime and read the value
        private async Task SendDelayTimeForPowerOnTxCommand(PowerOnTxCommand Power)
        {
            // Sends the delay with the WI102 code to the master lamp's first driver. Any exception
            // is swallowed, so the task always completes normally and the caller learns the
            // outcome only through CheckReadValue.
            try
            {
                // The check at the top of the loop lets counts 0 through 3 pass, so the value is
                // sent at most four times before the loop gives up.
                int AttemptsCounter = 0;

                // A do-while, so the value is always sent at least once. The loop repeats only
                // while the read-back string is still empty, so any non-empty reply, matching or
                // not, ends it and leaves the comparison to CheckReadValue.
                do
                {
                    //Exit do-while
                    if (AttemptsCounter > 3) break;

                    // A delay of 0 is sent as the fixed text "65535" rather than "00000".
                    // LoadPowerOnTxCommandConfiguration treats a stored 0 as the switch being off.
                    if (Power.DelayTime == 0)
                    {
                        // strDelayTime holds exactly the text sent, so CheckReadValue can compare
                        // it character by character with what the lamp returns.
                        strDelayTime = "65535";
                        // The target lamp is the first driver of LampMaster, at its 4-hex-digit
                        // address. Without a driver this throws and the catch ends the attempt
                        // without reporting to the caller.
                        await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI102" + "65535", true);
                    }
                    else
                    {
                        // D5 pads to five digits. A delay of 90 seconds becomes "00090", so the
                        // command is "SMS LN" + address + "WI102" + "00090".
                        strDelayTime = Power.DelayTime.ToString("D5");
                        await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI102" + Power.DelayTime.ToString("D5"), true);
                    }

                    //Delay to read after send
                    await Task.Delay(WAIT_NEXT_COMMAND);

                    // Reads the delay back from the same driver. The loop condition then tests
                    // App.Bluetooth.strPowerOnTxCommandTime.
                    await App.Bluetooth.GetDelayTimePowerOnTxCommandFindOperation(LampMaster.ListLampDrivers[0].BllAddress);

                    AttemptsCounter++;

                } while (App.Bluetooth.strPowerOnTxCommandTime == "" && App.Bluetooth.strPowerOnTxCommandTime != strDelayTime);
            }
            catch (System.Exception Ex)
            {
            }
        }

        //Send Effect1 and read the value
        private async Task SendEffect1ForPowerOnTxCommand(PowerOnTxCommand Power)
        {
            // Sends the first effect part with the WS112 code. For on and off, the choice comes
            // from Power.Effect; otherwise it comes from whichever grid is highlighted. This
            // method uses the same send, wait, read and four-attempt pattern as the delay.
            try
            {
                int AttemptsCounter = 0;

                do
                {
                    //Exit do-while
                    if (AttemptsCounter > 3) break;

                    // On and off both send "WF100" here. They are told apart only by the second
                    // effect part, which SendEffect2ForPowerOnTxCommand sends.
                    if (Power.Effect == AppResources.txtScene_4_ON)
                    {
                        strEffect1 = "WF100";
                        await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WS112" + "WF100", true);
                    }
                    else if (Power.Effect == AppResources.txtScene_4_OFF)
                    {
                        strEffect1 = "WF100";
                        await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WS112" + "WF100", true);
                    }
                    else if (GridDimmer.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Check if dimmer background is different from blue
                        if (lblDimmer.IsVisible && lblDimmer.Text != "")
                        {
                            // A dimmer choice sends only "WI106" here. The dimmer level itself
                            // goes in the second effect part.
                            strEffect1 = "WI106";
                            await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WS112" + "WI106", true);
                        }
                    }
                    else if (GridScene.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        if (lblScene.IsVisible && lblScene.Text != "")
                        {
                            // GetSceneIdFromName returns 0 when the label matches no scene, which
                            // gives "000". Scene 4 gives "004", so the value sent is "GS004".
                            string SceneId = GetSceneIdFromName(lblScene.Text).ToString("D3");

                            strEffect1 = "GS" + SceneId;
                            await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WS112" + "GS" + SceneId, true);
                        }
                    }

                    //Delay to read after send
                    await Task.Delay(WAIT_NEXT_COMMAND);

                    // If no branch above sent anything, for example because the dimmer label was
                    // empty, the read still runs and strEffect1 keeps whatever it held before.
                    await App.Bluetooth.GetEffect1PowerOnTxCommandFindOperation(LampMaster.ListLampDrivers[0].BllAddress);

                    AttemptsCounter++;

                } while (App.Bluetooth.strPowerOnTxCommandEffect1 == "" && App.Bluetooth.strPowerOnTxCommandEffect1 != strEffect1);
            }
            catch (Exception)
            {
            }
        }

        //Send Effect2 and read the value
        private async Task SendEffect2ForPowerOnTxCommand(PowerOnTxCommand Power)
        {
            // Sends the second effect part with the WS113 code, using the same send, wait,
            // read-back and retry pattern as the first part.
            try
            {
                int AttemptsCounter = 0;

                do
                {
                    //Exit do-while
                    if (AttemptsCounter > 3) break;

                    // Every value sent here is five characters long: "1" or "0" followed by four
                    // spaces for on and off, a five-digit level for the dimmer, and five spaces
                    // for a scene.
                    if (Power.Effect == AppResources.txtScene_4_ON)
                    {
                        strEffect2 = "1    ";
                        await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WS113" + "1    ", true);
                    }
                    else if (Power.Effect == AppResources.txtScene_4_OFF)
                    {
                        strEffect2 = "0    ";
                        await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WS113" + "0    ", true);
                    }
                    else if (GridDimmer.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Check if dimmer background is different from blue
                        if (lblDimmer.IsVisible && lblDimmer.Text != "")
                        {
                            // The dimmer label ends in a percent sign, which Substring drops.
                            // "87%" gives 87, which becomes 870 and is sent as "00870". If the
                            // remaining text is not a number, Convert.ToInt32 throws and the catch
                            // ends the method.
                            strEffect2 = ConvertDimmerValueForCommand(Convert.ToInt32(lblDimmer.Text.Substring(0, lblDimmer.Text.Length - 1))).ToString("D5");
                            await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WS113" + strEffect2, true);
                        }
                    }
                    else if (GridScene.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        if (lblScene.IsVisible && lblScene.Text != "")
                        {
                            // A scene needs no second part, so five spaces are sent. The scene id
                            // already went out in the first part.
                            strEffect2 = "     ";
                            await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WS113" + "     ", true);
                        }
                    }

                    //Delay to read after send
                    await Task.Delay(WAIT_NEXT_COMMAND);

                    await App.Bluetooth.GetEffect2PowerOnTxCommandFindOperation(LampMaster.ListLampDrivers[0].BllAddress);

                    AttemptsCounter++;

                } while (App.Bluetooth.strPowerOnTxCommandEffect2 == "" && App.Bluetooth.strPowerOnTxCommandEffect2 != strEffect2);
            }
            catch (Exception)
            {
            }
        }

        //Send Destination and read the value
        private async Task SendDestinationForPowerOnTxCommand(PowerOnTxCommand Power)
        {
            // Sends the destination with the WS111 code. The value is "N" plus a lamp address, "G"
            // plus a group code, or "NFFFF" for broadcast.
            try
            {
                int AttemptsCounter = 0;

                do
                {
                    //Exit do-while
                    if (AttemptsCounter > 3) break;

                    // Only the single-lamp, group and broadcast grids are tested. If none is
                    // highlighted, nothing is sent and strDestination keeps its earlier value.
                    if (GridSingleLamp.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        if (lblSingleLamp.IsVisible && lblSingleLamp.Text != "")
                        {
                            // If no lamp in CurrentNetwork has the label's name, Address stays
                            // empty and only "N" is sent.
                            string Address = "";
                            foreach (var Lamp in CurrentNetwork.AppBllNetworkDetails.ListNwkLamps)
                            {
                                if (Lamp.LampName == lblSingleLamp.Text)
                                {
                                    // The first lamp whose name matches wins, and the address of
                                    // its first driver is used.
                                    Address = Lamp.ListLampDrivers[0].BllAddress;
                                    break;
                                }
                            }
                            strDestination = "N" + Address;
                            await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WS111" + "N" + Address, true);
                        }
                    }
                    else if (GridGroups.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        if (lblGroups.IsVisible && lblGroups.Text != "")
                        {
                            // The group id is written four times in a row. Id 3 gives "3333" and
                            // the value "G3333"; a two-digit id gives eight characters.
                            string GroupId = CurrentNetwork.GetGroupId(lblGroups.Text).ToString() + CurrentNetwork.GetGroupId(lblGroups.Text).ToString() + CurrentNetwork.GetGroupId(lblGroups.Text).ToString() + CurrentNetwork.GetGroupId(lblGroups.Text).ToString();
                            strDestination = "G" + GroupId;
                            await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WS111" + "G" + GroupId, true);
                        }
                    }
                    else if (GridBroadcast.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        // Broadcast uses the N prefix with FFFF in place of a lamp address.
                        strDestination = "NFFFF";
                        await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WS111" + "NFFFF", true);
                    }

                    //Delay to read after send
                    await Task.Delay(WAIT_NEXT_COMMAND);

                    await App.Bluetooth.GetDestinationPowerOnTxCommandFindOperation(LampMaster.ListLampDrivers[0].BllAddress);

                    AttemptsCounter++;

                } while (App.Bluetooth.strPowerOnTxCommandDestination == "" && App.Bluetooth.strPowerOnTxCommandDestination != strDestination);
            }
            catch (System.Exception Ex)
            {
            }
        }

        //Send all commands and read the values for Power On Tx Command
        private async Task SendAndReadCommandForPowerOnTxCommand()
        {
            // The command is sent only when a Bluetooth device is connected. With none, the method
            // returns without sending anything or showing a message.
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    //Reset variables to send command and compare values after each time
                    App.Bluetooth.ResetFindValues();

                    // Passes the page's Power field, not a parameter, to the combined send.
                    await SendCommandForPowerOnTxCommand(Power);
                }
            }
            catch (System.Exception Ex)
            {
            }
        }

        //Get id from strings that the user selects
        private int GetSceneIdFromName(string SceneSelected)
        {
            // Finds which scene id from 1 to 10 is displayed under the name SceneSelected. Returns
            // 0 if no id matches or an exception occurs.
            try
            {
                int NumberOfScenes = 10;//maximum number of scenes lamp supports by Smart Service Protocol
                // Ids are tried in ascending order, so the lowest matching id is returned.
                for (int StaticIdSceneIncrement = 1; StaticIdSceneIncrement <= NumberOfScenes; StaticIdSceneIncrement++)
                {
                    string strStaticSceneName;
                    // Every case builds the same default name: txtStaticScene, a space and the id.
                    // For example, id 3 gives txtStaticScene + " 3".
                    switch (StaticIdSceneIncrement)
                    {
                        case 1: strStaticSceneName = AppResources.txtStaticScene + " " + StaticIdSceneIncrement.ToString(); break;
                        case 2: strStaticSceneName = AppResources.txtStaticScene + " " + StaticIdSceneIncrement.ToString(); break;
                        case 3: strStaticSceneName = AppResources.txtStaticScene + " " + StaticIdSceneIncrement.ToString(); break;
                        default: strStaticSceneName = AppResources.txtStaticScene + " " + StaticIdSceneIncrement.ToString(); break;

                    }//end-Switch

                    int Increment;
                    string SceneNameElement = "";
                    // The custom name replaces the default only if every lamp in the network has
                    // this scene id and all of them give it the same name.
                    Boolean SceneNameInAllLampsIsTheSame = true;
                    Boolean LampHasScene = false;

                    foreach (LampDetails Lamp in App.CurrentConfiguration.GetLampsInNetwork())
                    {
                        LampHasScene = false;//reset to false for each Lamp
                        // Only the first driver of each lamp is searched for the scene id.
                        for (Increment = 0; Increment < Lamp.ListLampDrivers[0].ListDriverScenes.Count; Increment++)
                        {
                            if (Lamp.ListLampDrivers[0].ListDriverScenes[Increment].BllIdScene == StaticIdSceneIncrement)
                            {
                                LampHasScene = true;
                                if (SceneNameElement == "")
                                {
                                    //store the name of a Lamp scene with this id
                                    SceneNameElement= Lamp.ListLampDrivers[0].ListDriverScenes[Increment].BllNameScene;
                                }
                                // The break leaves Increment at the index of the matching scene,
                                // which the name comparison below relies on.
                                break;

                            }//end-if: "Lamp has the current scene"
                        }//end-for( Increment )

                        // For the first lamp that has the scene, SceneNameElement was just taken
                        // from that same entry, so the comparison can only fail for later lamps.
                        if (LampHasScene == true)
                        {
                            //if the current scene name is different from the one already stored...
                            if (SceneNameElement != Lamp.ListLampDrivers[0].ListDriverScenes[Increment].BllNameScene)
                            {
                                SceneNameInAllLampsIsTheSame = false;
                                // A name mismatch stops the lamp scan early. A missing scene only
                                // clears the flag and the scan goes on; the result is the same
                                // either way.
                                break;//exit
                            }
                        }
                        else
                        {
                            //This Lamp doesn't have the scene
                            SceneNameInAllLampsIsTheSame = false;
                        }

                    }//end-foreach

                    // If every lamp names scene 2 "Reading", then "Reading" maps to 2. If one lamp
                    // lacks scene 2, only the default name matches 2. With no lamps at all,
                    // SceneNameElement stays empty and the default name is used.
                    if ((SceneNameInAllLampsIsTheSame == true)&&(SceneNameElement!= ""))
                    {
                        strStaticSceneName = SceneNameElement;
                    }//end-if

                    if (strStaticSceneName == SceneSelected)
                    {
                        return StaticIdSceneIncrement;
                    }

                }//end-for(NumberOfScenes)

            }
            catch (Exception)
            {
            }

            // Reached when no id from 1 to 10 matches. SendEffect1ForPowerOnTxCommand formats this
            // as "000".
            return 0;
        }

        //Add in current configuration new PowerOnTxCommand
        private void AddNewPowerOnTxCommandToCurrentNetwork(PowerOnTxCommand Power)
        {
            // Adds the command to the first driver of every lamp whose name equals LampMaster's
            // name, so lamps that share that name each get a copy. Nothing is written to storage
            // here.
            try
            {
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (Lamp.LampName == LampMaster.LampName)
                    {
                        Lamp.ListLampDrivers[0].ListDriverPowerOnTxCommands.Add(Power);
                    }
                }
            }
            catch (System.Exception Ex)
            {
            }
        }

        //Check if Saved Value is the same as the found value
        private void CheckReadValue()
        {
            try
            {
                // The delay must always match. The two effect values and the destination count
                // only when the switch is on.
                if (strDelayTime == App.Bluetooth.strPowerOnTxCommandTime)
                {
                    if (swEnableDisable.IsToggled)
                    {
                        //Other Commands
                        if (strEffect1 == App.Bluetooth.strPowerOnTxCommandEffect1)
                        {
                            if (strEffect2 == App.Bluetooth.strPowerOnTxCommandEffect2)
                            {
                                if(strDestination == App.Bluetooth.strPowerOnTxCommandDestination)
                                {
                                    // The flag is only ever set to true here and never cleared, so
                                    // on a mismatch it keeps the value it had before the call.
                                    IsPowerOnTxCommandSaved = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        IsPowerOnTxCommandSaved = true;
                    }
                }
            }
            catch (System.Exception Ex)
            {
            }
        }

        //Load Power On Tx Command Configuration from Settings
        private void LoadPowerOnTxCommandConfiguration(PowerOnTxCommand power)
        {
            // Fills the page controls from a stored command. A DelayTime of 0 means the command is
            // off; any other value is shown as hours, minutes and seconds. Effect and destination
            // are loaded only when the switch ends up on.
            try
            {
                //Delay Time
                if (power.DelayTime == 0)
                {
                    SetDelayDefaultTime();
                    swEnableDisable.IsToggled = false;
                }
                else
                {
                    swEnableDisable.IsToggled = true;

                    //--------------------
                    //Hours-Minutes-Seconds
                    TimeSpan ts = TimeSpan.FromSeconds(power.DelayTime);
                    // For example, 3725 seconds shows as 1h, 2m and 5s.
                    lblHH.Text = ts.Hours.ToString() + "h";
                    lblMM.Text = ts.Minutes.ToString() + "m";
                    lblSS.Text = ts.Seconds.ToString() + "s";
                }

                //Effect

                //Effect1
                if (swEnableDisable.IsToggled)
                {
                    // "ON"
                    if (power.Effect == AppResources.txtScene_4_ON)
                    {
                        // Exactly one of the four effect grids gets the check image and the
                        // "#88FFFFFF" background that the Send methods test for; the others get
                        // "#33FFFFFF".
                        imgOn.Source = "check.png";
                        lblOn.IsVisible = true;
                        GridOn.BackgroundColor = Color.FromHex("#88FFFFFF");
                        imgOff.Source = "";
                        lblOff.IsVisible = false;
                        GridOff.BackgroundColor = Color.FromHex("#33FFFFFF");
                        imgDimmer.Source = "";
                        lblDimmer.IsVisible = false;
                        imgEditDimmer.IsVisible = false;
                        GridDimmer.BackgroundColor = Color.FromHex("#33FFFFFF");
                        imgScene.Source = "";
                        lblScene.IsVisible = false;
                        imgEditScene.IsVisible = false;
                        GridScene.BackgroundColor = Color.FromHex("#33FFFFFF");
                    }
                    // "OFF"
                    else if (power.Effect == AppResources.txtScene_4_OFF)
                    {
                        imgOff.Source = "check.png";
                        lblOff.IsVisible = true;
                        GridOff.BackgroundColor = Color.FromHex("#88FFFFFF");
                        imgOn.Source = "";
                        lblOn.IsVisible = false;
                        GridOn.BackgroundColor = Color.FromHex("#33FFFFFF");
                        imgDimmer.Source = "";
                        lblDimmer.IsVisible = false;
                        imgEditDimmer.IsVisible = false;
                        GridDimmer.BackgroundColor = Color.FromHex("#33FFFFFF");
                        imgScene.Source = "";
                        lblScene.IsVisible = false;
                        imgEditScene.IsVisible = false;
                        GridScene.BackgroundColor = Color.FromHex("#33FFFFFF");
                    }
                    else if (power.Effect.Contains(AppResources.txtStaticScene1))
                    {
                        // Scenes are matched with Contains on txtStaticScene1, and this test runs
                        // before the dimmer test. If Effect matches none of the four options,
                        // every effect grid keeps its current state.
                        imgScene.Source = "check.png";
                        lblScene.IsVisible = true;
                        imgEditScene.IsVisible = true;
                        // Removing the prefix length plus two drops the prefix, the colon and the
                        // space. If Effect is shorter than that, Remove throws and the catch skips
                        // everything after it, including the destination.
                        GridScene.BackgroundColor = Color.FromHex("#88FFFFFF");

                        //"Scene 1: Scene"
                        //"Scene 1"
                        lblScene.Text = power.Effect.Remove(0, AppResources.txtStaticScene1.Length + 2);
                        imgOn.Source = "";
                        lblOn.IsVisible = false;
                        GridOn.BackgroundColor = Color.FromHex("#33FFFFFF");
                        imgOff.Source = "";
                        lblOff.IsVisible = false;
                        GridOff.BackgroundColor = Color.FromHex("#33FFFFFF");
                        imgDimmer.Source = "";
                        lblDimmer.IsVisible = false;
                        imgEditDimmer.IsVisible = false;
                        GridDimmer.BackgroundColor = Color.FromHex("#33FFFFFF");
                    }
                    // Mix
                    else if (power.Effect.Contains(AppResources.txtTitleDimmer))
                    {
                        imgDimmer.Source = "check.png";
                        lblDimmer.IsVisible = true;
                        imgEditDimmer.IsVisible = true;
                        // The dimmer label keeps its percent sign, which
                        // SendEffect2ForPowerOnTxCommand strips off before converting.
                        GridDimmer.BackgroundColor = Color.FromHex("#88FFFFFF");

                        //"Dimmer: 87%"
                        //"87%"
                        lblDimmer.Text = power.Effect.Remove(0, AppResources.txtTitleDimmer.Length + 2);
                        imgOn.Source = "";
                        lblOn.IsVisible = false;
                        GridOn.BackgroundColor = Color.FromHex("#33FFFFFF");
                        imgOff.Source = "";
                        lblOff.IsVisible = false;
                        GridOff.BackgroundColor = Color.FromHex("#33FFFFFF");
                        imgScene.Source = "";
                        lblScene.IsVisible = false;
                        imgEditScene.IsVisible = false;
                        GridScene.BackgroundColor = Color.FromHex("#33FFFFFF");
                    }

                    //Destination
                    if (power.Destination == AppResources.txtDynamicSceneNwk.ToUpper())
                    {
                        // Broadcast is recognized by an exact match with txtDynamicSceneNwk in
                        // upper case and groups by containing txtGroup. Any other Destination is
                        // treated as a single lamp.
                        imgBroadcast.Source = "check.png";
                        lblBroadcast.IsVisible = true;
                        GridBroadcast.BackgroundColor = Color.FromHex("#88FFFFFF");
                        imgSingleLamp.Source = "";
                        lblSingleLamp.IsVisible = false;
                        imgEditSingleLamp.IsVisible = false;
                        GridSingleLamp.BackgroundColor = Color.FromHex("#33FFFFFF");
                        imgGroups.Source = "";
                        lblGroups.IsVisible = false;
                        imgEditGroups.IsVisible = false;
                        GridGroups.BackgroundColor = Color.FromHex("#33FFFFFF");
                    }
                    else if (power.Destination.Contains(AppResources.txtGroup))
                    {
                        imgGroups.Source = "check.png";
                        lblGroups.IsVisible = true;
                        imgEditGroups.IsVisible = true;
                        GridGroups.BackgroundColor = Color.FromHex("#88FFFFFF");

                        //"Group: Inside Lamps"
                        //Inside Lamps
                        lblGroups.Text = power.Destination.Remove(0, AppResources.txtGroup.Length + 2);
                        imgSingleLamp.Source = "";
                        lblSingleLamp.IsVisible = false;
                        imgEditSingleLamp.IsVisible = false;
                        GridSingleLamp.BackgroundColor = Color.FromHex("#33FFFFFF");
                        imgBroadcast.Source = "";
                        lblBroadcast.IsVisible = false;
                        GridBroadcast.BackgroundColor = Color.FromHex("#33FFFFFF");
                    }
                    else
                    {
                        imgSingleLamp.Source = "check.png";
                        lblSingleLamp.IsVisible = true;
                        imgEditSingleLamp.IsVisible = true;
                        // The single-lamp branch strips the length of txtLamp plus two, so a
                        // Destination without that prefix simply loses that many leading
                        // characters.
                        GridSingleLamp.BackgroundColor = Color.FromHex("#88FFFFFF");

                        //"Lamp: Inside Lamps"
                        //Inside Lamps
                        lblSingleLamp.Text = power.Destination.Remove(0, AppResources.txtLamp.Length + 2);
                        imgGroups.Source = "";
                        lblGroups.IsVisible = false;
                        imgEditGroups.IsVisible = false;
                        GridGroups.BackgroundColor = Color.FromHex("#33FFFFFF");
                        imgBroadcast.Source = "";
                        lblBroadcast.IsVisible = false;
                        GridBroadcast.BackgroundColor = Color.FromHex("#33FFFFFF");
                    }
                }//end-if
            }
            catch (System.Exception Ex)
            {
            }
        }

        //Delete Power on Tx Command
        private async void DeletePowerOnTxCommand()
        {
            // Declared async void, so callers cannot await it and any error ends silently in the
            // catch. Removes the first command anywhere in the network whose IDPowerOnTxCommand
            // matches SelectedPowerOnTxCommand, then saves the configuration.
            try
            {
                int PowerIndex = 0;
                int DriverIndex = 0;
                int i;
                if( App.Bluetooth.ConnectedDevice != null)
                {
                    bool ElementFound=false;
                    // ElementFound ends the lamp and driver loops after the first removal, so any
                    // other command with the same id is left in place.
                    for (i = 0; (i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count)&&(ElementFound==false); i++)
                    {
                        for (DriverIndex = 0; (DriverIndex < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count)&&(ElementFound==false); DriverIndex++)
                        {                            
                            for (PowerIndex = 0; PowerIndex < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[DriverIndex].ListDriverPowerOnTxCommands.Count; PowerIndex++)
                            {
                                //Get element selected
                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[DriverIndex].ListDriverPowerOnTxCommands[PowerIndex].IDPowerOnTxCommand == SelectedPowerOnTxCommand.IDPowerOnTxCommand)
                                {
                                    //Remove power on tx in the selected index
                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[DriverIndex].ListDriverPowerOnTxCommands.RemoveAt(PowerIndex);
                                    ElementFound = true;
                                    break;
                                }
                            }
                        }
                    }

                    //Update configuration string in current configuration
                    App.CurrentConfiguration.UpdateConfigurationString();
                    //Update configuration string in config file list
                    await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                    //Cloud
                    if (App.CurrentUser.CloudEnabled)
                    {
                        // Runs only for users with cloud enabled, after the compressed file is
                        // saved. UpdateConfigurationString runs before that save because the save
                        // takes ConfigurationString as its argument.
                        App.CurrentConfiguration.CheckForCloudRefresh();
                    }

                    //Update list
                    App.Settings.SaveListNetworks();
                    // All of these saving steps run even when no matching command was found.
                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                }
                else if (Alert == null)
                {
                    //Ble disconnected
                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound, false, false, false);
                    // A non-null Alert blocks a second popup while this one is being pushed. It is
                    // cleared as soon as PushPopupAsync completes.
                    await Navigation.PushPopupAsync(Alert);
                    Alert = null;
                }
            }
            catch (System.Exception Ex)
            {
            }
        }

        //Get the LD from address
        private LampDetails GetLampMasterAddress(PowerOnTxCommand Power)
        {
            // The trimmed text after the first colon in Power.Master is the lamp name, so "Master:
            // Kitchen" gives "Kitchen". The last lamp with that name is returned. Null comes back
            // when no lamp matches or when Master has no colon, because indexing the split result
            // then throws.
            try
            {
                LampDetails MasterToReturn = null;

                //Get Master in Network
                foreach (var Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    // LampDriver itself is unused. The inner loop only means a lamp with no
                    // drivers never reaches the name test.
                    foreach (var LampDriver in Lamp.ListLampDrivers)
                    {
                        if (Lamp.LampName == Power.Master.Split(':')[1].Trim())
                        {
                            MasterToReturn = Lamp;
                        }
                    }
                }

                return MasterToReturn;
            }
            catch (Exception)
            {
                return null;
            }
        }

        //Convert Dimmer value entered for the command
        private int ConvertDimmerValueForCommand(int value)
        {
            try
            {
                // Maps a 0 to 100 percentage onto a 0 to 1000 scale. Multiplying first keeps the
                // integer result exact: 87 gives 870 and 100 gives 1000.
                return 1000 * value / 100;
            }
            catch (System.Exception Ex)
            {
                return -1;
            }
        }

        //Enable / Disable Switch
        private void swEnableDisable_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                // Any toggle, on or off, enables Save. This handler never disables it.
                if (NavigationBar.IsSaveEnabled == false) NavigationBar.IsSaveEnabled = true;
            }
            catch (Exception)
            {
            }
        }
    }
}
