/*
 * Holds a network's schedule as plain data: an enabled flag plus two configuration strings, one of
 * them for holidays, all defaulting to disabled or empty.
 */
using Xamarin.Forms;

namespace Draderex
{
    //Classe per la gestione dei dati di schedulazione
    public class Scheduler
    {
        public Scheduler()
        {
            IdNetwork = "";
            IsEnabled = false;
            ConfigurationString = "";
            ConfigurationStringHolidays = "";
        }

        public string IdNetwork { get; set; }
        public bool IsEnabled { get; set; }
        public string ConfigurationString { get; set; }
        public string ConfigurationStringHolidays { get; set; }

    }
}
