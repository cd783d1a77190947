/*
 * Holds a circadian cycle's settings as plain data. A cycle has its network, template, name,
 * enabled flag, date list and one detail object; the detail has a destination, a two-element range
 * and a list of time slots. Every constructor sets strings to empty and lists to new empty lists,
 * so consumers need no null checks on those members. BackgroundColor defaults to red for a cycle
 * and to green for a slot.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Draderex
{
	/// <summary>
	/// classe per la gestione del circadian cycle
	/// </summary>
	public class CircadianCycle 
	{
		public CircadianCycle()
		{
			IDNetwork = "";
			IDCircardian = "";
			IDTemplate = "";
			CircadianName = "";
			IsEnabled = false;
			ConfigurationString = "";
			DateList = new List<string>();
			CircadianDetails = new CircadianCycleDetail();
			BackgroundColor = Color.Red;
		}

		public string IDNetwork { get; set; }
		public string IDCircardian { get; set; }
		public string IDTemplate { get; set; }
		public string CircadianName { get; set; }
		public bool IsEnabled { get; set; }
		public Color BackgroundColor { get; set; }
		public string ConfigurationString { get; set; }
		public List<string> DateList { get; set; }
		public CircadianCycleDetail CircadianDetails { get; set; }

	}

	public class CircadianCycleDetail
	{
		public CircadianCycleDetail()
		{
			try
			{
				Destination = "";
				// Both elements of the two-element array start as null, not as empty strings.
				TCRange = new string[2];
				Repeat = false;
				SlotList = new List<CircadianCycleSlot>();
			}
			catch (Exception) { }
		}

		public string Destination { get; set; }
		public string[] TCRange { get; set; }
		public bool Repeat { get; set; }
		public List<CircadianCycleSlot> SlotList { get; set; }
	}

	public class CircadianCycleSlot
	{
		public CircadianCycleSlot()
		{
			try
			{
				ID = 0;
				TimeStart = "";
				TimeEnd = "";
				LightIntensity = "";
				TemperatureColor = "";
				BlueChannelValue = "";
				// New slots start enabled, with the end time hidden.
				IsEnabled = true;
				BackgroundColor = Color.FromHex("#2AB200");
				IsTimeEndVisible = false;
			}
			catch (Exception) { }
		}

		public int ID { get; set; }
		public string TimeStart { get; set; }
		public string TimeEnd { get; set; }
		public string LightIntensity { get; set; }
		public string TemperatureColor { get; set; }
		public string BlueChannelValue { get; set; }
		public bool IsEnabled { get; set; }
		public Color BackgroundColor { get; set; }
		public bool IsTimeEndVisible { get; set; }
	}
	
}
