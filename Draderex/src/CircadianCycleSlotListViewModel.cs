/*
 * Holds a list of circadian slots sorted by start time for display, and decides for each slot
 * whether its end time is shown. Each constructor calls the matching LoadData overload: with no
 * arguments it builds twelve hourly default slots, otherwise it takes the given slots. In every
 * case an end time is visible only when Repeat is true and TimeEnd is not "". The first two
 * overloads read Repeat from App.CircadianToSave and the third from the passed cycle's
 * CircadianDetails. Given slots are the caller's objects, so the IsTimeEndVisible set here also
 * changes them for the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Draderex
{
    public class CircadianCycleSlotListViewModel
    {
        /// <summary>
        /// The circadian slot list.
        /// </summary>
        public List<CircadianCycleSlot> CircadianCycleSlotList { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Draderex.CircadianCycleSlotListViewModel"/> class.
        /// </summary>
        public CircadianCycleSlotListViewModel()
        {
			try
			{
                // LoadData catches its own exceptions and assigns the list first, so
                // CircadianCycleSlotList ends up non-null.
                LoadData();
			}
			catch (Exception ex)
			{
                string strEx = ex.Message;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Draderex.CircadianCycleSlotListViewModel"/> class.
		/// </summary>
		/// <param name="SlotsList">Slots list.</param>
		public CircadianCycleSlotListViewModel(List<CircadianCycleSlot> SlotsList)
		{
			try
			{
                LoadData(SlotsList);
			}
			catch (Exception ex)
			{
				string strEx = ex.Message;
			}
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="Draderex.CircadianCycleSlotListViewModel"/> class.
        /// </summary>
        /// <param name="CircadianCyle">Circadian cyle.</param>
        /// <param name="SlotsList">Slots list.</param>
        public CircadianCycleSlotListViewModel(CircadianCycle CircadianCyle, List<CircadianCycleSlot> SlotsList)
        {
			try
			{
                LoadData(CircadianCyle, SlotsList);
			}
			catch (Exception ex)
			{
                string strEx = ex.Message;
			}
		}

		/// <summary>
		/// Loads the data with default circadian cycle.
		/// </summary>
		private void LoadData()
		{
            try
            {
                // A new list on each call. If an exception stops the build, the slots added so far
                // stay, unsorted; a null App.CircadianToSave already fails at the first check and
                // leaves the list empty.
                CircadianCycleSlotList = new List<CircadianCycleSlot>(); 

                var Slot1 = new CircadianCycleSlot();
                var Slot2 = new CircadianCycleSlot();
                var Slot3 = new CircadianCycleSlot();
                var Slot4 = new CircadianCycleSlot();
                var Slot5 = new CircadianCycleSlot();
                var Slot6 = new CircadianCycleSlot();
                var Slot7 = new CircadianCycleSlot();
                var Slot8 = new CircadianCycleSlot();
                var Slot9 = new CircadianCycleSlot();
                var Slot10 = new CircadianCycleSlot();
                var Slot11 = new CircadianCycleSlot();
                var Slot12 = new CircadianCycleSlot();

                // Default profile: every slot is at 100 %, with temperature rising from 3000 K at
                // 08:00 to a peak of 6500 K at 13:00.
                Slot1.ID = 1;
                Slot1.TimeStart = "08:00";
                Slot1.LightIntensity = "100 %";
                Slot1.TemperatureColor = "3000 K";
                // TimeEnd is not assigned in this method, so visibility depends on the value a new
                // CircadianCycleSlot starts with, as well as on App.CircadianToSave.Repeat.
                if (App.CircadianToSave.Repeat && Slot1.TimeEnd != "")
                {
                    Slot1.IsTimeEndVisible = true;
                }
                else
                {
                    Slot1.IsTimeEndVisible = false;
                }
                CircadianCycleSlotList.Add(Slot1);

                Slot2.ID = 2;
                Slot2.TimeStart = "09:00";
                Slot2.LightIntensity = "100 %";
                Slot2.TemperatureColor = "4000 K";
                if (App.CircadianToSave.Repeat && Slot2.TimeEnd != "")
                {
                    Slot2.IsTimeEndVisible = true;
                }
                else
                {
                    Slot2.IsTimeEndVisible = false;
                }

                CircadianCycleSlotList.Add(Slot2);

                Slot3.ID = 3;
                Slot3.TimeStart = "10:00";
                Slot3.LightIntensity = "100 %";
                Slot3.TemperatureColor = "4500 K";
                if (App.CircadianToSave.Repeat && Slot3.TimeEnd != "")
                {
                    Slot3.IsTimeEndVisible = true;
                }
                else
                {
                    Slot3.IsTimeEndVisible = false;
                }
                CircadianCycleSlotList.Add(Slot3);

                Slot4.ID = 4;
                Slot4.TimeStart = "11:00";
                Slot4.LightIntensity = "100 %";
                Slot4.TemperatureColor = "5000 K";
                if (App.CircadianToSave.Repeat && Slot4.TimeEnd != "")
                {
                    Slot4.IsTimeEndVisible = true;
                }
                else
                {
                    Slot4.IsTimeEndVisible = false;
                }
                CircadianCycleSlotList.Add(Slot4);

                Slot5.ID = 5;
                Slot5.TimeStart = "12:00";
                Slot5.LightIntensity = "100 %";
                Slot5.TemperatureColor = "5500 K";
                if (App.CircadianToSave.Repeat && Slot5.TimeEnd != "")
                {
                    Slot5.IsTimeEndVisible = true;
                }
                else
                {
                    Slot5.IsTimeEndVisible = false;
                }
                CircadianCycleSlotList.Add(Slot5);

                Slot6.ID = 6;
                Slot6.TimeStart = "13:00";
                Slot6.LightIntensity = "100 %";
                Slot6.TemperatureColor = "6500 K";
                if (App.CircadianToSave.Repeat && Slot6.TimeEnd != "")
                {
                    Slot6.IsTimeEndVisible = true;
                }
                else
                {
                    Slot6.IsTimeEndVisible = false;
                }
                CircadianCycleSlotList.Add(Slot6);

                // After the 13:00 peak, temperatures step down hourly: 6000, 5500, 5000, 4000 and
                // 3000 K, ending at 2500 K at 19:00.
                Slot7.ID = 7;
                Slot7.TimeStart = "14:00";
                Slot7.LightIntensity = "100 %";
                Slot7.TemperatureColor = "6000 K";
                if (App.CircadianToSave.Repeat && Slot7.TimeEnd != "")
                {
                    Slot7.IsTimeEndVisible = true;
                }
                else
                {
                    Slot7.IsTimeEndVisible = false;
                }
                CircadianCycleSlotList.Add(Slot7);

                Slot8.ID = 8;
                Slot8.TimeStart = "15:00";
                Slot8.LightIntensity = "100 %";
                Slot8.TemperatureColor = "5500 K";
                if (App.CircadianToSave.Repeat && Slot8.TimeEnd != "")
                {
                    Slot8.IsTimeEndVisible = true;
                }
                else
                {
                    Slot8.IsTimeEndVisible = false;
                }
                CircadianCycleSlotList.Add(Slot8);

                Slot9.ID = 9;
                Slot9.TimeStart = "16:00";
                Slot9.LightIntensity = "100 %";
                Slot9.TemperatureColor = "5000 K";
                if (App.CircadianToSave.Repeat && Slot9.TimeEnd != "")
                {
                    Slot9.IsTimeEndVisible = true;
                }
                else
                {
                    Slot9.IsTimeEndVisible = false;
                }
                CircadianCycleSlotList.Add(Slot9);

                Slot10.ID = 10;
                Slot10.TimeStart = "17:00";
                Slot10.LightIntensity = "100 %";
                Slot10.TemperatureColor = "4000 K";
                if (App.CircadianToSave.Repeat && Slot10.TimeEnd != "")
                {
                    Slot10.IsTimeEndVisible = true;
                }
                else
                {
                    Slot10.IsTimeEndVisible = false;
                }
                CircadianCycleSlotList.Add(Slot10);

                Slot11.ID = 11;
                Slot11.TimeStart = "18:00";
                Slot11.LightIntensity = "100 %";
                Slot11.TemperatureColor = "3000 K";
                if (App.CircadianToSave.Repeat && Slot11.TimeEnd != "")
                {
                    Slot11.IsTimeEndVisible = true;
                }
                else
                {
                    Slot11.IsTimeEndVisible = false;
                }
                CircadianCycleSlotList.Add(Slot11);

                Slot12.ID = 12;
                Slot12.TimeStart = "19:00";
                Slot12.LightIntensity = "100 %";
                Slot12.TemperatureColor = "2500 K";
                if (App.CircadianToSave.Repeat && Slot12.TimeEnd != "")
                {
                    Slot12.IsTimeEndVisible = true;
                }
                else
                {
                    Slot12.IsTimeEndVisible = false;
                }
                CircadianCycleSlotList.Add(Slot12);

                // TimeStart is sorted as a string, which matches clock order only for zero-padded
                // "HH:mm": "09:00" sorts before "10:00", but "9:00" would sort after "10:00". Here
                // IDs 1–12 already follow start time, so the order is unchanged.
                CircadianCycleSlotList = CircadianCycleSlotList.OrderBy(x => x.TimeStart).ToList();
            }
			catch (Exception ex)
			{
				string strEx = ex.Message;
			}
		}

        /// <summary>
        /// Loads the data.
        /// </summary>
        /// <param name="SlotsList">Slots list.</param>
		private void LoadData(List<CircadianCycleSlot> SlotsList)
		{
			try
			{
				// A null SlotsList throws at the foreach and leaves this new list empty.
				CircadianCycleSlotList = new List<CircadianCycleSlot>();
				foreach (var slot in SlotsList)
				{
					// The end time is shown only when the cycle being saved repeats and the slot
					// has a TimeEnd other than ""; a null TimeEnd counts as non-empty.
					if (App.CircadianToSave.Repeat && slot.TimeEnd != "")
					{
						slot.IsTimeEndVisible = true;
					}
					else
					{
						slot.IsTimeEndVisible = false;
					}

					CircadianCycleSlotList.Add(slot);
				}

                // Same string ordering by TimeStart; OrderBy keeps slots with equal start times in
                // their incoming order.
                CircadianCycleSlotList = CircadianCycleSlotList.OrderBy(x => x.TimeStart).ToList();
			}
			catch (Exception ex)
			{
                string strEx = ex.Message;
			}
		}

		/// <summary>
		/// Loads the data with circadian cycle and obtain if it's scheduled.
		/// </summary>
		/// <param name="CircadianCyle">Circadian cyle.</param>
		/// <param name="SlotsList">Slots list.</param>
		private void LoadData(CircadianCycle CircadianCyle, List<CircadianCycleSlot> SlotsList)
		{
			try
			{
				// Repeat comes from the given cycle here, so this overload works without
				// App.CircadianToSave. A null CircadianCyle throws at the first slot and leaves
				// the list empty.
				CircadianCycleSlotList = new List<CircadianCycleSlot>();
				foreach (var slot in SlotsList)
				{
                    if (CircadianCyle.CircadianDetails.Repeat && slot.TimeEnd != "")
					{
						slot.IsTimeEndVisible = true;
					}
					else
					{
						slot.IsTimeEndVisible = false;
					}

					CircadianCycleSlotList.Add(slot);
				}

                // Reordered by TimeStart as in the other overloads, so callers get the slots in
                // start-time order whatever order they were passed in.
                CircadianCycleSlotList = CircadianCycleSlotList.OrderBy(x => x.TimeStart).ToList();
			}
			catch (Exception ex)
			{
                string strEx = ex.Message;
			}
		}

    }
}
