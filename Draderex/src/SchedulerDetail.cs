using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Draderex
{
	/// <summary>
	/// ListSlot is created here and is non-null after construction.
	/// </summary>
	public class SchedulerDetail
	{
		public SchedulerDetail()
		{
			ListSlot = new List<SlotScheduler>();
		}

		public List<SlotScheduler> ListSlot;
	}

    //Classe per gestire gli slot di schedulazione (contiene la singola riga di schedulazione)
	public class SlotScheduler
    {
        public SlotScheduler ()
        {
            IdNetwork = "";
            // Titles are read from AppResources and upper-cased once, so they follow the culture
            // active when the slot is created, not later changes.
            TitleTimeStart = AppResources.txtTimeStart.ToUpper();
            TitleTimeEnd = AppResources.txtTimeEnd.ToUpper();
            TitleDestination = AppResources.txtWhere.ToUpper();
            TitleLightValue = AppResources.txtEffect.ToUpper();
            DayCode = "";
            TimeStart = "";
            TimeEnd = "";
            Destination = "";
            LightValue = "";
            LightName = "";
			// A new slot gets a grey stripe until a network colour is applied.
			BackgroundSlot = Xamarin.Forms.Color.Gray;
            strDestination = "";
            IsDeletable = true;
            // DateTime.MinValue is the starting value when no specific date has been set.
            SpecificDate = DateTime.MinValue;
			Effect = "";
			EffectValue = "";
			EnableDisable = "";
            EnableExternalCommands = false;
            IDSlot = "";
            IsVisible = true;
			IsTimeEndVisible = false;
            // Default rows: the effect title goes in row 2 and its value in row 3.
            EffectTitleRow = 2;
            EffectValueRow = 3;
            // Both lists start empty, never null.
            DestinationList = new List<SlotSchedulerDestination>();
            WeekDayList = new List<string>();
        }

        //idnetwork di appartenenza (necessario x background della netwrok)
        public string IdNetwork { get; set; }

        //titolo del tempo inizio (visualizzato in interfaccia)
        public string TitleTimeStart { get; set; }

        //titolo del time end (visualizzato in interfaccia)
        public string TitleTimeEnd { get; set; }

        //titolo della destinazione(visualizzato in interfaccia)
        public string TitleDestination { get; set; }

        //titolo di ciò che deve fare (visualizzato in interfaccia)
        public string TitleLightValue { get; set; }

        //codice del giorno di attivita' lun|mar
        public string DayCode { get; set; }

        //Tempo inizio
        public string TimeStart { get; set; }

        //Tempo fine
        public string TimeEnd { get; set; }

        //Destinazione
        public string Destination { get; set; }

        //Valore tx in corso
        public string LightValue { get; set; }

        //Nome configurazione corrente
        public string LightName { get; set; }

		//Colore dello stripe
		public Color BackgroundSlot { get; set; }

		//Salvo la destinazione dal tx command in formato leggibile dall'utente
		public string strDestination { get; set; }

        //Slot cancellabile?
        public bool IsDeletable { get; set; }

        //lista destinazioni
        public List <SlotSchedulerDestination> DestinationList { get; set; }

        //lista giorni settimana
        public List<string> WeekDayList { get; set; }

        //specific date in base ai giorni impostati
        public DateTime SpecificDate { get; set; }

		//non utilizzato in interfaccia
		public string Effect { get; set; }

		//non utilizzato in interfaccia
		public string EffectValue { get; set; }

        //non utilizzato in interfaccia
		public string EnableDisable { get; set; }

        public bool EnableExternalCommands { get; set; }

        public string IDSlot { get; set; }

        public bool IsVisible { get; set; }

		public bool IsTimeEndVisible { get; set; }

        public int EffectTitleRow { get; set; }

        public int EffectValueRow { get; set; }
    }
    /// <summary>
    /// Pairs a network id with a group name for one scheduled destination.
    /// </summary>
    public class SlotSchedulerDestination
    {
        public SlotSchedulerDestination()
        {
            IdNetwork = "";
            GroupName = "";
        }

        public string IdNetwork { get; set; }
        public string GroupName { get; set; }
    }
}
