using System;
using Xamarin.Forms;

namespace Draderex
{
	//class per la gestione dei power on tx commands
    public class PowerOnTxCommand
	{
        
        public PowerOnTxCommand()
        {
			IDPowerOnTxCommand = 0;
			DelayTime = 0;
			Effect = "";
			Destination = "";
			Master = "";
			BackGroundColor = Color.FromHex("#2AB200");
        }

        /// <summary>
        /// The value holds '#'-separated fields: delay in seconds, effect, destination, master.
        /// Fewer than four fields, or a non-numeric delay, throws. The 0-60 range is not checked
        /// here.
        /// </summary>
        public PowerOnTxCommand(int ID, string value)
        {
			IDPowerOnTxCommand = ID;
			string[] s = value.Split('#');
			DelayTime = Convert.ToInt32(s[0]);
			Effect = s[1];
			Destination = s[2];
			Master = s[3];
			BackGroundColor = Color.FromHex("#2AB200");

		}

        //valore del campo indice
        public int IDPowerOnTxCommand { get; set; }
		
		//delay time = kj
		//valore 0 - 60 secondi
		public int DelayTime { get; set; }

		//valore del comando
		public string Effect { get; set; }

		//destinazione
		public string Destination { get; set; }

		//device di riferimento
		public string Master { get; set; }

		//per il background della view  (non caricata su dato tabella)
		public Color BackGroundColor { get; set; }
	}

    
}
