/*
 * Builds display rows for the power-on commands stored in the current network. For each lamp it
 * reads the commands on the lamp's first driver, wraps each one in a new PowerOnTxCommand, and
 * then sets the row's color and labels. The constructor fills PowerOnTxCommandList once, and any
 * exception leaves it null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Draderex
{
  public class PowerOnTxCommandListViewModel
    {
        public List<PowerOnTxCommand> PowerOnTxCommandList { get; set; }



        public PowerOnTxCommandListViewModel()
        {
            //Initializing the model
            PowerOnTxCommandList = GetPowerOnTxCommandFromConfigFile();


        }

        /// <summary>
        /// Only ListLampDrivers[0] of each lamp is read. A lamp with an empty driver list throws,
        /// which makes the whole result null.
        /// </summary>
        private List<PowerOnTxCommand> GetPowerOnTxCommandFromConfigFile()
        {
            try
            {
                List<PowerOnTxCommand> ListPowerOnTxCommandQueue;

                PowerOnTxCommand Command;

               
                ListPowerOnTxCommandQueue = new List<PowerOnTxCommand>();

                //Get all Master Switch in Network
                foreach (var lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps )
                {
                    //Por ahora leo solo GW (Debe estar en la posicion 0)
                    foreach (var lampInfo in lamp.ListLampDrivers[0].ListDriverPowerOnTxCommands)
                    {
                        // A copy: the display texts below must not reach the stored command.
                        Command = new PowerOnTxCommand(lampInfo.IDPowerOnTxCommand, lampInfo.DelayTime + "#" + lampInfo.Effect + "#" + lampInfo.Destination + "#" + lampInfo.Master);
                        // A DelayTime of zero marks the row as disabled. It gets a red background,
                        // and both Effect and Destination are replaced with the disabled text. The
                        // string passed to the constructor still carries the stored values, for
                        // example "0#Effect#Destination#Master".
                        if(lampInfo.DelayTime == 0)
                        {
                            Command.BackGroundColor = Xamarin.Forms.Color.Red;
                            Command.Effect = AppResources.txtSwitchDisabledMode;
                            Command.Destination = AppResources.txtSwitchDisabledMode;
                        }
                        else
                        {
                            Command.BackGroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                        }

                        //Concat Lamp.. in Master name - added
                        if (!lampInfo.Master.Contains(AppResources.txtLamp + ": "))
                        {
                            // The prefix is added only when it is missing, so a Master that
                            // already contains it is never prefixed twice. The prefixed text is
                            // set on the row, not on lampInfo.
                            Command.Master = AppResources.txtLamp + ": "+ lampInfo.Master;
                        }
                        ListPowerOnTxCommandQueue.Add(Command);

                    }
                }
                return ListPowerOnTxCommandQueue;

            }
            catch (Exception)
            {
                return null;
            }

        }
    }
}
