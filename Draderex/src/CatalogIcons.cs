using System;
using System.Collections.Generic;

namespace Draderex
{
	/// <summary>
	/// Lookups work by IconId or by icon file name. Each scans in insertion order and returns the
	/// first match, so a duplicate id or name only ever resolves to the earliest entry.
	/// </summary>
	public class CatalogIcons
	{
		//CLASSE CONTENENTE LISTA ICONE
		//aggiungo una nuova riga per ogni icona 
		//questo valore e' molto importante: e' quello che viene regitrato nel campo ICONID nel dato tere adel network[1-24]
		public CatalogIcons()
		{
			ListIcons = new List<IconInfo>();
		}

		public List<IconInfo> ListIcons { get; set; }

		public class IconInfo
		{
			public int IconId;
			public string Name;
			public string Icon;
			public string DashboardIcon;
			public string Nome_it;
		}

		//aggiunge icona in lista
		public void AddIcon(int IconId, string Name, string Icon,string DashboardIcon,string Nome_it)
		{
			
			var prodInfo = new IconInfo { IconId = IconId, Name = Name, Icon = Icon,DashboardIcon= DashboardIcon,Nome_it= Nome_it };
			ListIcons.Add(prodInfo);
		}

        /// <summary>
        /// Verifica in catalogo nome comune del componente (corrispondente al numero che viene ritornato da GetIconIdFromCatalog)
        /// </summary>
        public string GetIconNameFromCatalog(string icon)
        {
            try
            {

				foreach (IconInfo i in ListIcons)
				{
					if (i.Icon == icon)
					{
						// The Italian name is used only when the localization link is exactly
						// "it"; every other culture gets Name.
						if (AppResources.txtLocalizeLink == "it")
							return i.Nome_it;
						else
							return i.Name;
					}
				}


				return "Suspension RGB";

            }
            catch (Exception) { return "Suspension RGB"; }
		}

		/// <summary>
		/// Ritorna l'icona a partire dall'id
		/// </summary>
		public string GetIconFromCatalog(int IconId)
		{
			try
			{

				foreach (IconInfo i in ListIcons)
				{
					if (i.IconId == IconId)
					{
						return i.Icon;
					}
				}


				// An unknown id falls back to the RGB suspension icon, the same as a failure does.
				return "suspension_rgb.png";

			}
			catch (Exception) { return "suspension_rgb.png"; }
		}

		/// <summary>
		/// Ritorna l'icona a partire dall'id in visualizzazione nella Dashboard
		/// </summary>
		public string GetDashboardIconFromCatalog(int IconId)
		{
            try
            {

				foreach (IconInfo i in ListIcons)
				{
					if (i.IconId == IconId)
					{
						return i.DashboardIcon;
					}
				}


				return "suspension_rgb_dashboard.png";

            }
            catch (Exception) { return "suspension_rgb_dashboard.png"; }
		}


		/// <summary>
		/// Verifica in catalogo id della imagine (corrispondente al numero che viene salvato nell campo ICONID nel dato tere adel network[1-24])/ se non lo trova torna 0.
		/// </summary>
		public int GetIconIdFromCatalog(string strIcon)
        {
			try
			{

				// 0 means not found, so an icon registered with IconId 0 cannot be told apart from
				// a missing one.
				foreach (IconInfo i in ListIcons)
				{
					if (i.Icon == strIcon)
					{
						return i.IconId;
					}
				}


				return 0;

			}
			catch (Exception) { return 0; }
		}


	}
}
