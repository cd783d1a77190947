/*
 * Looks up device properties by matching the leading characters of a device SName against the
 * SuffixSName of catalog entries. Each lookup returns a fixed fallback when nothing matches or the
 * lookup throws. The Get methods read App.BrandDevices rather than this instance's ListDevices, so
 * they see whatever catalog the app has filled. AddDevice appends entries in order, and the first
 * match wins.
 */
using System;
using System.Collections.Generic;

namespace Draderex
{
	//CLASSE CONTENENTE LISTA DEVICE (USATA DA McClient PER IDENTIFICARLI
	public class DeviceInfo
	{
		public string DeviceName;			//Nome device
		public string DeviceType;			//Tipo device 1 BLL 2-> JareckSL
		public string Icon;					//icona usata di default x tale tipo di device in salottino
		public string DashboardIcon;		//icona disponibile di default x tale tipo di device nella dashboard
		public bool ChooseIcon;				//Se TRUE consenti all'utente di scegliere un altra icona rispetto a quella di default per tale device (usato x BLL)
		public string SuffixSName;			//Suffix del device
		public int DriverBLL;				//Se PAN 3 dr BLL
		public bool DefaultPir;

	}



	public class CatalogDevices
	{
		public CatalogDevices()
		{
			ListDevices = new List<DeviceInfo>();
		}

		public List<DeviceInfo> ListDevices { get; set; }

		/// <summary>
		/// Duplicates are not checked; since lookups stop at the first match, an earlier entry with
		/// the same or a shorter prefix hides later ones.
		/// </summary>
		public void AddDevice(string DeviceName, string DeviceType, string Icon,string DashboardIcon, bool ChooseIcon, string SuffixSName,int DriverBLL,bool DefaultPir)
		{
			var prodInfo = new DeviceInfo { DeviceName = DeviceName, DeviceType = DeviceType , Icon = Icon,DashboardIcon= DashboardIcon,ChooseIcon=ChooseIcon,SuffixSName=SuffixSName,DriverBLL=DriverBLL,DefaultPir= DefaultPir };
			ListDevices.Add(prodInfo);
		}

		public string GetIconFromCatalog(string SName)
		{
			try
			{

				foreach (DeviceInfo i in App.BrandDevices.ListDevices)
				{
					// The SName prefix of the suffix's length has '*' turned into spaces before
					// comparing, so suffix "BLL LV4" matches SName "BLL*LV4A". An SName shorter
					// than the suffix throws, and the catch returns the fallback.
					if (i.SuffixSName == SName.Substring(0, i.SuffixSName.Length).Replace('*', ' '))
					{
						return i.Icon;
					}
				}

				return "suspension_white.png";
				
			}
			catch (Exception) { return "suspension_white.png"; }
		}
		public int GetDriverBLLFromCatalog(string SName)
		{
			try
			{

				foreach (DeviceInfo i in App.BrandDevices.ListDevices)
				{
					if (i.SuffixSName == SName.Substring(0, i.SuffixSName.Length).Replace('*', ' '))
					{
						return i.DriverBLL;
					}
				}

				return 0;

			}
			catch (Exception) { return 0; }
		}


		public string GetTypeFromCatalog(string SName)
		{
			try
			{
				
				foreach (DeviceInfo i in App.BrandDevices.ListDevices)
				{
					if (i.SuffixSName == SName.Substring(0, i.SuffixSName.Length).Replace('*', ' '))
					{
						return i.DeviceType;
					}
				}

				
				return AppResources.txtType_W;

			}
			catch (Exception) { return AppResources.txtType_W; }
		}

		public string GetNameFromCatalog(string SName)
		{
			try
			{

				foreach (DeviceInfo i in App.BrandDevices.ListDevices)
				{
					if (i.SuffixSName == SName.Substring(0, i.SuffixSName.Length).Replace('*', ' '))
					{
						return i.DeviceName;
					}
				}


				// No match gives "BLL Device" but an exception gives "Error", so the two cases can
				// be told apart.
				return "BLL Device";

			}
			catch (Exception) { return "Error"; }

		}
		

		public string GetDashboardIconFromCatalog(string SName)
		{
			try
			{

				foreach (DeviceInfo i in App.BrandDevices.ListDevices)
				{
					if (i.SuffixSName == SName.Substring(0, i.SuffixSName.Length).Replace('*', ' '))
					{
						return i.DashboardIcon;
					}
				}

				
				// The fallbacks differ: no match gives the white dashboard icon, an exception
				// gives "suspension_dashboard.png".
				return "suspension_white_dashboard.png";

			}
			catch (Exception) { return "suspension_dashboard.png"; }
		}

		public string GetDashboardIconFromIcon(string strIcon)
		{
			try
			{

				// Matches on the exact icon file name in App.BrandIcons, not on an SName.
				foreach (CatalogIcons.IconInfo i in App.BrandIcons.ListIcons)
				{
					if (i.Icon == strIcon)
					{
						return i.DashboardIcon;
					}
				}


				return "suspension_white_dashboard.png";

			}
			catch (Exception) { return "suspension_dashboard.png"; }
		}


		public bool GetChooseIconFromCatalog(string SName)
		{
			try
			{
				
				foreach (DeviceInfo i in App.BrandDevices.ListDevices)
				{
					if (i.SuffixSName == SName.Substring(0, i.SuffixSName.Length).Replace('*', ' '))
					{
						return i.ChooseIcon;
					}
				}

				
				return false;

			}
			catch (Exception) { return false; }
		}
		public bool GetDefaultPirFromCatalog(string SName)
		{
			try
			{
				
				foreach (DeviceInfo i in App.BrandDevices.ListDevices)
				{
					if (i.SuffixSName == SName.Substring(0, i.SuffixSName.Length).Replace('*', ' '))
					{
						return i.DefaultPir;
					}
				}


				return false;

			}
			catch (Exception) { return false; }
		}

		public string GetCorrectSName(string SName)
		{
			try
			{
				bool isequal;
				string correctSName="";



				foreach (DeviceInfo i in App.BrandDevices.ListDevices)
				{
					isequal = true;
					for (int x = 0; x < i.SuffixSName.Length & isequal; x++)
					{


                        // Character 3 is skipped and '*' is not replaced, so suffix "BLL LV4"
                        // matches both "BLL*LV4" and "BLLXLV4".
                        if (x != 3)
                        {
							if (i.SuffixSName[x] != SName[x])
							{
								isequal = false;
							}
                        }

						
					}
					if(isequal==true)
                    {
						correctSName= i.SuffixSName;
						break;
					}
				}
				// The matched suffix is padded with spaces to at least 8 characters; "BLL LV4"
				// becomes "BLL LV4 ".
				while (correctSName.Length<8)
				{
					correctSName = correctSName + " ";
				}
				// A blank result means no entry matched, so the first 8 SName characters, with '*'
				// made spaces, are returned; an SName under 8 characters throws and yields "BLL
				// LV4 ".
				if (correctSName.Trim().Equals(""))
					return SName.Substring(0, 8).Replace('*', ' ');
				else
					return correctSName;

			}
			catch (Exception) { return "BLL LV4 "; }
		}


		/// <summary>
		/// Uses the same position-3 wildcard match as GetCorrectSName; true only when a non-blank
		/// suffix matched, false if the SName is too short to compare.
		/// </summary>
		public bool IsSnameInCatalog(string SName)
        {
			try
			{
				bool isequal;
				string correctSName = "";



				foreach (DeviceInfo i in App.BrandDevices.ListDevices)
				{
					isequal = true;
					for (int x = 0; x < i.SuffixSName.Length & isequal; x++)
					{


						if (x != 3)
						{
							if (i.SuffixSName[x] != SName[x])
							{
								isequal = false;
							}
						}


					}
					if (isequal == true)
					{
						correctSName = i.SuffixSName;
						break;
					}
				}
				while (correctSName.Length < 8)
				{
					correctSName = correctSName + " ";
				}
				if (correctSName.Trim().Equals(""))
					return false;
				else
					return true;

			}
			catch (Exception) { return false; }
		}
	}
}
