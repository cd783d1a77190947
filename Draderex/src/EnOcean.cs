using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Draderex
{
	//Cassse UC per EnOcean
	public class EnOceanConfiguration
	{
		/// <summary>
		/// Defaults: disabled, mode 1, an empty list, and ButtonsConfig already created.
		/// </summary>
		public EnOceanConfiguration()
		{
			EnOceanList = new List<EnOcean>();
			IsEnabled = false;
			Mode = 1;
			Destination = "";
			MasterSname = "";
			BackgroundColor = "";
			ButtonsConfig = new EnOceanModeTwoConfiguration();
			NumberOfEnOcean = 0;
			EnOceanConfigurationName = "";
		}

		//COSTRUTTORE USATO PER INIZIALIZZARE DATI DA UN VALORE DI TABELLA DATI 

		public EnOceanConfiguration(int ID, string value)
		{
			// The value is split on '#', and field 0 equal to "True" enables the configuration.
			// Mode 1 reads destination, master, key, name and button count from fields 2-6. Mode 2
			// reads four button codes from 2-5, then the same five fields from 6-10. Mode 0 skips
			// field 2 and reads master, key, name and count from 3-6. For example,
			// "True#1#D#M#K#N#2" is a mode 1 record. Missing fields or non-numeric numbers throw
			// and are not caught.
			EnOcean ec = new EnOcean();
			EnOceanList = new List<EnOcean>();
			string[] s = value.Split('#');
            if (s[0] == "True")
            {
				// Colours are stored as strings here: a hex green when enabled, "Red" when not.
				IsEnabled = true;
                BackgroundColor = "#2AB200";
            }
            else
            {
				IsEnabled = false;
				BackgroundColor = "Red";
			}
				

			// ButtonsConfig is created only in mode 2. In any other mode it stays null. Modes
			// outside 0-2 also leave Destination and MasterSname null.
			Mode = Convert.ToInt16(s[1]);

			if (Mode == 1)
			{
				Destination = s[2];
				MasterSname = s[3];
				ec.ConfigurationKey = s[4];
				ec.EnOceanName = s[5];
				ec.NumberOfButtonsOnEnOcean = Convert.ToInt32(s[6]);
			}
			else if (Mode == 2)
            {
				ButtonsConfig = new EnOceanModeTwoConfiguration();
				ButtonsConfig.Button1 = s[2];
				ButtonsConfig.Button2 = s[3];
				ButtonsConfig.Button3 = s[4];
				ButtonsConfig.Button4 = s[5];
				Destination = s[6];
				MasterSname = s[7];
				ec.ConfigurationKey = s[8];
				ec.EnOceanName = s[9];
				ec.NumberOfButtonsOnEnOcean = Convert.ToInt32(s[10]);

			}
			else if (Mode == 0)
            {
				Destination = "";
				MasterSname = s[3];
				ec.ConfigurationKey = s[4];
				ec.EnOceanName = s[5];
				ec.NumberOfButtonsOnEnOcean = Convert.ToInt32(s[6]);

			}

			NumberOfEnOcean = 0;
			ec.IDEnOcean = ID;

			// A configuration built from a record always holds exactly one EnOcean, whose
			// IDEnOcean is the given ID.
			EnOceanList.Add(ec);
		}

		//lista enocean (numero max = EnOceanConst.EnOceanList)
		public List<EnOcean> EnOceanList { get; set; }

		//se EnOcean e' abilitata o no
		public bool IsEnabled { get; set; }

		//modalita' gestione -->
		//0 non gestita
		//1 gruppo o stanza
		//2 scenario
		public int Mode { get; set; }

		//solo per modalita 1
		public string Destination { get; set; }

		//solo per modalita 1
		public string MasterSname { get; set; }

		public string BackgroundColor { get; set; }

		//solo per modalita 2
		public EnOceanModeTwoConfiguration ButtonsConfig { get; set; }

		//numero di enocean
		public int NumberOfEnOcean { get; set; }

		//salvo il nome della configurazione da salvare sul cloud
		public string EnOceanConfigurationName { get; set; }
	}

	//classe che rappresenta una enocean
	public class EnOcean
	{
		public EnOcean()
		{
			IDEnOcean = 0;
			ConfigurationKey = "";
			EnOceanName = "";
			NumberOfButtonsOnEnOcean = 0;
		}

		//id (numero della lista) --> corrisponde ad un numero compreso tra 0 e EnOceanConst.EnOceanList - 1
		public int IDEnOcean { get; set; }

		//codice identificativo (campo 2)
		public string ConfigurationKey { get; set; }

		//nome della enocean (campo 3)
		public string EnOceanName { get; set; }

		//numero di button usati su tale enocean 0 - 1 - 2
		public int NumberOfButtonsOnEnOcean { get; set; }
	}

	//classe per la modalita due
	public class EnOceanModeTwoConfiguration
	{
		public EnOceanModeTwoConfiguration()
		{
			Button1 = "";
			Button2 = "";
			Button3 = "";
			Button4 = "";
		}

		//codice bottone 1 o alto
		public string Button1 { get; set; }

		//codice bottone 2 o basso
		public string Button2 { get; set; }

		//codice bottone 3 o sinistro
		public string Button3 { get; set; }

		//codice bottone 4 o destro
		public string Button4 { get; set; }
	}
}
