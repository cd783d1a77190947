/*
 * Backs the lamp colour-control page with four jobs: name checks for lamps and scenes, lookups of
 * lamps and drivers in App.CurrentConfiguration, parsing of stored scene labels that end in a
 * bracketed lamp name, and a timer-driven queue that sends control changes one at a time.
 * InitDraderex connects over Bluetooth to the selected lamp's drivers. Initgraphics then sizes the
 * grid rows and rebuilds lstCustomControls through InitDisplayedControl. Controls flag isChanged.
 * StartTimer registers tick_MasterTimerRefresh, which drains the changes through
 * ManageCommandsBuffer until canstoptimer finds nothing queued and every control released.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Rg.Plugins.Popup.Extensions;

namespace Draderex
{
	public partial class DynamicSceneSettingsColorPage : ContentPage
	{

        /// <sumary> 
        /// Controllo se il nuovo nome dell'impianto nn è stato gia
        /// utilizzato per un altro impianto
        /// </sumary>
		private bool CheckDeviceNameInserted (string NewName)
		{
			// Accepts a lamp name only when it is non-empty and no lamp in the network has exactly
			// that name, compared case-sensitively. Any exception, such as a missing
			// configuration, counts as a rejection.
			try {
				if (NewName == "") {
					return false;
				}

				// Check Scene name alreay inserted
				foreach (LampDetails lp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps) {
					if (lp.LampName == NewName)
					{
						return false;
					}
				}

				return true;
			} catch (Exception) {
				return false;
			}
		}

        /// <sumary> 
        /// Controllo se il nuovo nome della scena mel nuovo impianto nn è stato gia
        /// utilizzato per un altro impianto
        /// </sumary>
		private bool CheckSceneNameInserted (string NewName)
		{
			try {
				// Scene names must be 1 to 20 characters. A null name throws on Length and the
				// catch returns false.
				if ((NewName == "") || (NewName.Length > 20))  {
					return false;
				}
				// Keeping the name of the scene being edited is always accepted, so saving without
				// renaming does not clash with itself.
				if (NewName != NameSceneToUpdate)
				{
					// Check Scene name alreay inserted
					foreach (LampDetails lp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps) {
						// Only lamps named like SelectedLamp are searched, and the name must be
						// unique across the scenes of all their drivers.
						if (lp.LampName == SelectedLamp.LampName) {
							foreach (LampDriverDetails c in lp.ListLampDrivers) {
								foreach (StaticScene st in c.ListDriverScenes) {
									if (st.BllNameScene == NewName) {
										return false;
									}
								}
							}
						}
					}
				}
				return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <sumary> 
		/// To select a driver of Bll DALI
		/// </sumary>
		private List<LampDriverDetails> GetDriverBllDaliInterface(string IdLamp) {
			try {
				// With an IdLamp, returns the driver list of that network lamp, provided its first
				// driver has a non-empty BllMac. A match with an empty MAC is passed over and the
				// search continues.
				if (IdLamp != null)
				{
					foreach (LampDetails lp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
					{
						if (lp.IdLamp == IdLamp)
						{
							if (lp.ListLampDrivers [0].BllMac != "") {
								return lp.ListLampDrivers;
							} 
						}
					}
					return null;
				} else if (CurrentGroup != null) {
					foreach (LampDetails lp in CurrentGroup.DevicesInGroup)
					{
						if (lp.ListLampDrivers[0].BllSName.ToUpper() != "BLL DALI")
						{
							return lp.ListLampDrivers;
						} 
					}
				}

				// Falls back to resolving the group's first member by id through the IdLamp
				// branch. If IdLamp and CurrentGroup are both null, this dereference throws and
				// the catch returns null.
				if (CurrentGroup.DevicesInGroup.Count > 0) {
					return GetDriverBllDaliInterface(CurrentGroup.DevicesInGroup[0].IdLamp);
				}
				return null;
			} catch (Exception) {
				return null;
			}
		}

		/// <sumary> 
		/// To select Address of Bll DALI driver
		/// </sumary>
		private string GetAddressBllDaliInterface(string IdLamp) {
			try {
				// Returns the BllAddress of the first driver of the lamp with this id, when that
				// driver has a MAC. Otherwise it returns "", and it does the same on any
				// exception.
				foreach (LampDetails lp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
				{
					if (lp.IdLamp == IdLamp)
					{
						if (lp.ListLampDrivers [0].BllMac != "") {
							return lp.ListLampDrivers [0].BllAddress;
						} 
					}
				}
					
				return "";
			} catch (Exception) {
				return "";
			}
		}

		/// <sumary> 
		/// To select the Bll DALI interface lamp of a group
		/// </sumary>
		private LampDetails GetBllDaliInterface(Group CurrentGroup) {
			try {
				// The parameter shadows any field of the same name. Group members are matched by
				// id against the network list, so the returned object is the network's own
				// LampDetails, not the group's.
				foreach (LampDetails lp in CurrentGroup.DevicesInGroup) {
					if (lp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI") {
						foreach (LampDetails l in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps) {
							if (l.IdLamp == lp.IdLamp) {
								if (l.ListLampDrivers[0].BllMac != "") {
									return l;
								}
							}
						}
					}
				}
			} catch (Exception) {
			}
			// Never returns null. When no DALI interface is found, or an exception occurs, the
			// caller gets a new empty LampDetails.
			return (new LampDetails ());
		}

		/// <sumary> 
		/// Return Last Storedd Scene Name
		/// </sumary>
		private string GetSceneNameByStoredScene (string StoredSceneName) {
			try {
				// Each char is narrowed to one byte, so only the low byte of non-ASCII characters
				// survives.
				byte[] buffer = new byte[StoredSceneName.Length];

				if (StoredSceneName != "") {
					// Scans backwards to the last '['. If there is none, the index goes negative,
					// the indexer throws, and the catch returns "".
					int tmpcnt = StoredSceneName.Length-1;
					for (; StoredSceneName[tmpcnt] != '['; tmpcnt-- );

					int e = 0;
					// Copies only the characters before index tmpcnt-1, which drops the character
					// just before '['. For "Scene [Lamp]", '[' is at 6, indexes 0 to 4 are copied,
					// and the result is "Scene" without the space.
					for (; e < (tmpcnt-1); e++) {
						buffer[e] = (byte)StoredSceneName[e];
					}
					return App.Bluetooth.BytesToString (buffer, e);
				} else {
					return "";
				}
			} catch (Exception) {
				return "";
			}
		}

		/// <sumary> 
		/// Return Last Storedd Lamp Name
		/// </sumary>
		private string GetLampNameByStoredScene (string StoredSceneName) {
			try {
				byte[] buffer = new byte[StoredSceneName.Length];
				byte[] buffer2 = new byte[StoredSceneName.Length];
				int tmpcnt = 0;
				bool skip = false;

				if (StoredSceneName != "") {
					// Walks backwards from the end. Once ']' has been seen, each earlier character
					// is collected until '[' stops the walk. The ']' itself is not collected
					// because skip is set only after the copy test. Characters after the last ']'
					// are ignored.
					for (int b = StoredSceneName.Length-1; b >= 0; b--) {
						if (StoredSceneName[b] == '[') {
							break;
						} else if (skip) {
							buffer[tmpcnt++] = (byte)StoredSceneName[b];
						}

						// With no '[' at all, the walk runs to index 0 and collects everything
						// before the last ']'.
						if (StoredSceneName[b] == ']') {
							skip = true;
						}
					}
					int tmpcnt2 = 0;
					// The collected bytes are in reverse order, so they are flipped into buffer2.
					// For "Scene [Lamp]" the collected bytes are "pmaL", which gives "Lamp".
					for (int e = tmpcnt-1; e >= 0; e--) {
						buffer2[tmpcnt2] = buffer[e];
						tmpcnt2++;
					}

					return App.Bluetooth.BytesToString (buffer2, tmpcnt);
				} else {
					return "";
				}
			} catch (Exception) {
				return "";
			}
		}


		/// <summary>
		/// Timer callback registered by StartTimer under this page's ClassId. It does nothing while
		/// the page is not in App.Timersubscribers.
		/// </summary>
		public bool tick_MasterTimerRefresh()
		{
			if (App.Timersubscribers.Contains(ClassId)){
				try
				{
					// Command handling touches controls and the UI, so it is queued to the main
					// thread. The timer thread carries on without waiting for it.
					Device.BeginInvokeOnMainThread(() =>
					{
						ManageCommandsBuffer();
					});

					// canstoptimer is read on the timer thread right after the queue call, before
					// the queued ManageCommandsBuffer necessarily runs. Clearing timerrunning lets
					// StartTimer register the callback again later.
					if (canstoptimer)
					{
						timerrunning = false;
						App.StopTimerForSubscriber(ClassId);
					}
				}
				catch
				{
					timerrunning = false;
				}
			}

			// Whatever the subscriber check finds, the callback's result comes from
			// App.CheckTimerEnd.
			return App.CheckTimerEnd();
		}

		/// <summary>
		/// Sends at most one queued command per call, then enqueues the newly changed controls.
		/// When the queue was empty at the start, a second send lets the first new change go out in
		/// the same tick instead of waiting a tick.
		/// </summary>
		public void ManageCommandsBuffer()
		{
			ICUstomControl fobject = null;
			bool forcesend = false;
			if (lstControlsPendingData.Count == 0)
			{
				forcesend = true;
			}
			CheckListAndSend(ref fobject);
			AddPendingCommands();
			if (forcesend)
			{
				CheckListAndSend(ref fobject);
			}
		}

		void CheckListAndSend(ref ICUstomControl cntrl)
		{
			// The queue is first-in first-out: index 0 is sent and then removed. The removed
			// control is also handed back through cntrl.
			if (lstControlsPendingData.Count > 0)
			{
				cntrl = lstControlsPendingData[0];
				SendCommand(cntrl);
				lstControlsPendingData.Remove(cntrl);
			}
		}

		void AddPendingCommands()
		{
			// Resetting isChanged makes each change enqueue only once. A control that changes
			// again while still queued is added a second time.
			foreach (ICUstomControl cntrl in lstCustomControls)
			{
				if (cntrl.isChanged)
				{
					lstControlsPendingData.Add(cntrl);
					cntrl.isChanged = false;
				}
			}
		}

		/// <summary>
		/// The timer may stop only when nothing is queued and every control reports Isreleased. A
		/// null or empty control list counts as released, so it does not block stopping.
		/// </summary>
		public bool canstoptimer
		{
			get
			{
				if (lstControlsPendingData.Count > 0)
				{
					return false;
				}

				if (lstCustomControls != null && lstCustomControls.Count > 0)
				{
					foreach (ICUstomControl cntrl in lstCustomControls)
					{
						if (!cntrl.Isreleased)
						{
							return false;
						}
					}
				}

				return true;
			}
		}

		public void StartTimer()
		{
			// timerrunning keeps the callback from being registered twice. It is cleared by the
			// tick when canstoptimer allows it, or when the tick throws.
			if (!timerrunning)
			{
				App.StartTimer(tick_MasterTimerRefresh, ClassId);
				timerrunning = true;
			}
		}

		void Initsample()
		{
			// Builds an offline demo lamp with five drivers of mixed types, none of them
			// connected. currentdriver 0 makes the first driver the one shown.
			SelectedLamp = new LampDetails (true);
			SelectedLamp.LampName = "DEMO Lamp";

			LampDriverDetails d1 = new LampDriverDetails ();
			d1.BllSName = "A01_TesB";
			d1.BllDeviceModel = "W+W";
			LampDriverDetails d2 = new LampDriverDetails ();
			d2.BllSName = "A04_TesC";
			d2.BllDeviceModel = "W+W";
			LampDriverDetails d3 = new LampDriverDetails ();
			d3.BllSName = "A04_TesG";
			d3.BllDeviceModel = AppResources.txtType_TW;
			LampDriverDetails d4 = new LampDriverDetails ();
			d4.BllSName = "A05_TesD";
			d4.BllDeviceModel = AppResources.txtType_RGB;
			LampDriverDetails d5 = new LampDriverDetails ();
			d5.BllSName = "A05_TesW";
			d5.BllDeviceModel = AppResources.txtType_W;

			SelectedLamp.ListLampDrivers.Add (d1);
			SelectedLamp.ListLampDrivers.Add (d2);
			SelectedLamp.ListLampDrivers.Add (d3);
			SelectedLamp.ListLampDrivers.Add (d4);
			SelectedLamp.ListLampDrivers.Add (d5);

			currentdriver = 0;
			btnSwitch.IsVisible = true;

			WaitIndicator.IsRunning = false;
			canvasView.IsVisible = true;

			lblLampName.Text = lblLampNameLandPhone.Text = SelectedLamp.LampName;
			btnRefresh.IsVisible = false;
			btnBack.IsVisible = true;
			imgLamp.Source = "suspension.png";

			lblMsgError.Text = "";
			lblMsgError.IsVisible = false;
		}

     
        // ********************** Draderex Function ******************************
        // **********************

        /// <sumary> 
        /// Funzione principale: inizializza il Bluetooth e si connette ai driver della lampada selezionata.
        /// </sumary>
        public async void InitDraderex ()
		{
			try {
				// isStrartIntialization stops a second call from running while a first one is
				// still awaiting a connection. It is cleared on completion and in the catch, and
				// the catch also covers exceptions thrown after an await because this is async
				// void.
				if (!isStrartIntialization) {
					isStrartIntialization = true;
					InitBluetooth ();
					if (!isSample) {
						// Graphics are built before connecting so the page shows controls, then
						// rebuilt at 381 once the connection succeeds.
						Initgraphics ();
						if (App.Bluetooth.IsBleStateOn) {
							bool trovato = false;

							// For a DALI interface lamp, the driver list comes from
							// GetDriverBllDaliInterface. The second TryToConnect argument is true
							// when no existing connection can be reused: the DALI interface is not
							// already connected, or App.Bluetooth.ConnectedDevice is null for
							// other lamps.
							if (SelectedLamp.ListLampDrivers [0].BllSName.ToUpper () == "BLL DALI") {
								if (!IsDaliInterfaceAlreadyConnected()) {
									trovato = await TryToConnect (GetDriverBllDaliInterface (SelectedLamp.IdLamp), true);
								} else {
									trovato = await TryToConnect (GetDriverBllDaliInterface (SelectedLamp.IdLamp), false);
								}
							} else if (App.Bluetooth.ConnectedDevice == null) {
								trovato = await TryToConnect (SelectedLamp.ListLampDrivers, true);
							} else {
								trovato = await TryToConnect (SelectedLamp.ListLampDrivers, false);
							}
							if (trovato)
							{
								Initgraphics();
								ManageSwitchButton();
								// When the first driver reports off, the level it had before
								// switching off is derived so the controls can show it.
								if(SelectedLamp.ListLampDrivers[0].IsDriverOn == 0)
									GetDimmerLampOff();
							}
							else
							{
								AlertErrorBLE();
							}
						} else {
							// Bluetooth is off: the canvas is hidden and the refresh button and
							// error text are shown, so the user can retry.
							canvasView.IsVisible = false;
							WaitIndicator.IsRunning = false;
							btnRefresh.IsVisible = true;
							btnBack.IsVisible = true;
							lblMsgError.Text = AppResources.txtError_002;
							lblMsgError.IsVisible = true;
						}
					} else {
						Initgraphics ();
						ManageSwitchButton ();
					}

					isStrartIntialization = false;
				}
			} catch (Exception) {
				isStrartIntialization = false;
			}
		}

        // ********************** Draderex Function ******************************
        // **********************

        /// <sumary> 
        /// Calcolo il valore in PWN a cui era l'armatura prima dello spegnimento. 
        /// </sumary>
        public void GetDimmerLampOff()
		{
			try
			{
				// Turns the first driver's channel values into a 0 to 100 level stored in
				// DimmerValueBeforeSwitchOff. It does nothing when the driver is on.
				if (SelectedLamp.ListLampDrivers[0].IsDriverOn == 0)
				{
					if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_W)
					{
                        // White drivers take BllWhiteValue divided by 10.
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].BllWhiteValue / 10;
					}
					else if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)
					{
						if (SelectedLamp.ListLampDrivers[0].RedValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].RedValue;
						}
						if (SelectedLamp.ListLampDrivers[0].GreenValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].GreenValue;
						}
                        // Tunable-white uses the sum of red and green scaled from 255 to 100,
                        // which replaces the maximum found just above. For example, red 0 and
                        // green 255 give 25500/255 = 100 with no remainder. Red 255 and green 255
                        // give 200, which is capped to 100.
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = (SelectedLamp.ListLampDrivers[0].RedValue + SelectedLamp.ListLampDrivers[0].GreenValue) * 100 / 255;
						if (((SelectedLamp.ListLampDrivers[0].RedValue + SelectedLamp.ListLampDrivers[0].GreenValue) * 100) % 255 > 0)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff++;
						}
						if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff > 100)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 100;
						}
					}
					else if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGB)
					{
						// The largest of the previously stored level, red, green and blue is
						// taken, so the earlier value acts as a floor.
						if (SelectedLamp.ListLampDrivers[0].RedValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].RedValue;
						}
						if (SelectedLamp.ListLampDrivers[0].GreenValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].GreenValue;
						}
						if (SelectedLamp.ListLampDrivers[0].BlueValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].BlueValue;
						}
						// The remainder is taken before the value is rescaled, and one is added
						// when 100 times the maximum is not a multiple of 255. A maximum of 255
						// gives exactly 100. A maximum of 0 gives 0 and falls through to the white
						// channel.
						decimal prod = SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100 % (decimal)255;
						 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100 / 255;
						if (prod > 0)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff++;
						}
						if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff > 100)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 100;
						}
						// When all colour channels are 0, the white channel scaled to 0 to 100 is
						// used instead.
						if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff == 0)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].WhiteValue * 100 / 255;
						}
					}
					else if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGBW)
					{
						if (SelectedLamp.ListLampDrivers[0].RedValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].RedValue;
						}
						if (SelectedLamp.ListLampDrivers[0].GreenValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].GreenValue;
						}
						if (SelectedLamp.ListLampDrivers[0].BlueValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].BlueValue;
						}
						decimal prod = SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100 % (decimal)255;
						 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100 / 255;
						if (prod > 0)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff++;
						}
						if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff > 100)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 100;
						}
						if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff == 0)
						{
							 SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].WhiteValue * 100 / 255;
						}
					}
					// The controls are redrawn with the derived level, and the scene-4 label
					// switches to its ON text.
					RefreshControlDisplayed(true, true);
					lblScene_4.Text = AppResources.txtScene_4_ON;
				}
			}
			catch (Exception)
			{
                
			}
		}


		/// <sumary> 
		/// Initialization swithc driver control button
		/// </sumary>
		public void ManageSwitchButton()
		{
			try
			{
				// Landscape shows two drivers side by side, so the switch button advances by two.
				int second = 1;
				if (LandScape)
				 {
					 second = 2;
				 }
				if ((SelectedLamp.ListLampDrivers != null) && (SelectedLamp.ListLampDrivers.Count > 1))
				{
					// The button is hidden when there is at most one driver, when landscape has
					// exactly two drivers (both already shown), or when there are two drivers and
					// the current one is a WW type.
					if ((!LandScape) || (SelectedLamp.ListLampDrivers.Count > 2))
					{
						if (!((SelectedLamp.ListLampDrivers.Count == 2) && ((SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWDirect) || 
																			(SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWIndirect))))
						{
							ControlDriver tocontrol = ControlDriver.Unknow;
							int toswitch = 0;
							if ((SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWDirect) || 
								(SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWIndirect))
							{
								// A WW driver occupies two slots, so the next driver is one
								// further on. For example, in portrait with the current WW driver
								// at 0, the next driver is 2.
								toswitch = currentdriver + second + 1;
							}
							else
							{
								toswitch = currentdriver + second;
							}

							// Past the end, the icon shows driver 0, the driver the switch wraps
							// back to. For example, in landscape with 5 drivers and current non-WW
							// driver 3, toswitch is 5, so driver 0's type picks the icon.
							if (toswitch < SelectedLamp.ListLampDrivers.Count)
							{
								tocontrol = SelectedLamp.ListLampDrivers[toswitch].ControlType;
							}
							else
							{
								tocontrol = SelectedLamp.ListLampDrivers[0].ControlType;
							}

							btnSwitch.IsEnabled = true;
							btnSwitch.IsVisible = true;
							// Types not listed here leave the previous icon in place while the
							// button stays visible.
							switch (tocontrol)
							{
								case ControlDriver.RGB:
									btnSwitch.Source = "RGB_C.png";
									break;
								case ControlDriver.RGBW:
									btnSwitch.Source = "RGB_C.png";
									break;
								case ControlDriver.TW:
									btnSwitch.Source = "TW_C.png";
									break;
								case ControlDriver.W:
									btnSwitch.Source = "W_C.png";
									break;
								case ControlDriver.WWDirect:
									btnSwitch.Source = "WW_C.png";
									break;
								case ControlDriver.WWIndirect:
									btnSwitch.Source = "WW_C.png";
									break;
							}
							return;
						}
					}
				}
				btnSwitch.IsVisible = false;
			}
			catch (Exception)
			{
                 
			}
		}

		/// <sumary> 
		/// Mappa temporanea creata per vedere a schermo le armature visualizzate
		/// </sumary>
		void Initgraphics()
		{
			try
			{
				double StackSize = 1;
				double SpaceFilling = spacerow;
				double PinchSpace = 0;
				double ButtonSize = 0;
				double s3 = 0;
				float ccmovecenter = 0;
				float ccmovecentertemp = 0;
				currentdriver2 = -1;
				int toadd = 1;
				int firstdivisor = 3;
				int secondivisor = 5;

				if (Device.Idiom == TargetIdiom.Tablet)
				{
					// PinchSpace sets the share of the stack rows that moves into the canvas row:
					// a quarter on tablets and half on phones.
					PinchSpace = 4;
				}
				else
				{
					PinchSpace = 2;
				}
				// Landscape: a second control at currentdriver2 is shown beside the first when one
				// is available.
				if (ScreenW > ScreenH)
				{
					if (SelectedLamp.ListLampDrivers.Count > 0)
					{
						currentdrivertype = SelectedLamp.ListLampDrivers[currentdriver].ControlType;
					}

					int toselect = currentdriver + toadd;
					if ((currentdrivertype == ControlDriver.WWDirect) || (currentdrivertype == ControlDriver.WWIndirect))
					{
						// When the current driver is WW, finding any later WW driver skips one
						// extra slot, because the WW pair counts as one control.
						for (int t = toselect; t < SelectedLamp.ListLampDrivers.Count; t++)
						{
							if ((SelectedLamp.ListLampDrivers[t].ControlType == ControlDriver.WWDirect) || (SelectedLamp.ListLampDrivers[t].ControlType == ControlDriver.WWIndirect))
							{
								toselect++;
								break;
							}
						}
					}

					if (toselect < SelectedLamp.ListLampDrivers.Count)
					{
						currentdriver2 = toselect;
					}
					else if ((SelectedLamp.ListLampDrivers.Count == 2) && (currentdrivertype != ControlDriver.WWDirect) && (currentdrivertype != ControlDriver.WWIndirect))
					{
						currentdriver2 = 0;
					}

					// The canvas row takes 60% of the height in landscape, or 90% of the width in
					// portrait (773). maxsize converts it to pixels with App.ScreenDensity.
					s3 = (float)(ScreenH * 0.6);
					maxsize = (float)(s3 * App.ScreenDensity);
					if (Device.Idiom == TargetIdiom.Tablet)
					{
						imgLamp.IsVisible = false;
						lblLampName.IsVisible = false;
						lblLampNameLandPhone.IsVisible = true;
						SpaceFilling = 0;
						StackSize = (float)((ScreenH - s3) / 2);
						// Vertical centre of the controls in pixels: half the screen height minus
						// the stack above the canvas, with the spacer row added on phones.
						ccmovecentertemp = (float)(ScreenH * App.ScreenDensity / 2 - StackSize * App.ScreenDensity);
					}
					else
					{
						imgLamp.IsVisible = true;
						lblLampName.IsVisible = true;
						lblLampNameLandPhone.IsVisible = false;
						StackSize = (float)((ScreenH - s3 - 2 * SpaceFilling) / 2);
						ccmovecentertemp = (float)(ScreenH * App.ScreenDensity / 2 - (StackSize + spacerow) * App.ScreenDensity);
					}

					if (currentdriver2 > -1)
					{
						// Two controls sit at a quarter and at three quarters of the width. A
						// single control is centred.
						Center = new SKPoint(App.ScreenDensity * (float)ScreenW / 4, ccmovecentertemp);
						Center2 = new SKPoint(App.ScreenDensity * (float)ScreenW * 0.75f, ccmovecentertemp);
					}
					else
					{
						Center = new SKPoint(App.ScreenDensity * (float)ScreenW / 2, ccmovecentertemp);
					}

					if (SelectedLamp.ListLampDrivers.Count > 1)
					{
						if ((currentdrivertype == ControlDriver.WWDirect) || (currentdrivertype == ControlDriver.WWIndirect) ||
						    ((currentdriver2 > -1) && ((SelectedLamp.ListLampDrivers[currentdriver2].ControlType == ControlDriver.WWDirect) || 
						    (SelectedLamp.ListLampDrivers[currentdriver2].ControlType == ControlDriver.WWIndirect))))
						{
							// In every layout the five rows add up to ScreenH. For example, on a
							// phone in portrait with ScreenW 400, ScreenH 800 and spacer S: s3 =
							// 360 and StackSize = 220 - S. rw1 and rw3 each lose StackSize/4 and
							// rw2 gains StackSize/2, so the sum is 2S + 2*StackSize + 360 = 800.
							if (Device.Idiom == TargetIdiom.Tablet)
							{
								rw0.Height = SpaceFilling;
								rw1.Height = StackSize - StackSize / PinchSpace;
								rw2.Height = s3 + (StackSize / PinchSpace);
								rw3.Height = StackSize;
								rw4.Height = SpaceFilling;
							}
							else
							{
								rw0.Height = SpaceFilling;
								rw1.Height = StackSize - (StackSize / PinchSpace) / 2;
								rw2.Height = s3 + (StackSize / PinchSpace);
								rw3.Height = StackSize - (StackSize / PinchSpace) / 2;
								rw4.Height = SpaceFilling;
							}
						}
						else
						{
							if (Device.Idiom == TargetIdiom.Tablet)
							{
								rw0.Height = SpaceFilling;
								rw1.Height = StackSize - StackSize / PinchSpace;
								rw2.Height = s3 + (StackSize / PinchSpace);
								rw3.Height = StackSize;
								rw4.Height = SpaceFilling;
							}
							else
							{
								rw0.Height = SpaceFilling;
								rw1.Height = StackSize - (StackSize / PinchSpace) / 2;
								rw2.Height = s3 + (StackSize / PinchSpace);
								rw3.Height = StackSize - (StackSize / PinchSpace) / 2;
								rw4.Height = SpaceFilling;
							}
						}
					}
					else if (SelectedLamp.ListLampDrivers.Count == 1)
					{
						// WW controls keep the plain stack heights with no pinch toward the
						// canvas.
						if ((currentdrivertype == ControlDriver.WWDirect) || (currentdrivertype == ControlDriver.WWIndirect))
						{
							rw0.Height = SpaceFilling;
							rw1.Height = StackSize;
							rw2.Height = s3;
							rw3.Height = StackSize;
							rw4.Height = SpaceFilling;
						}
						else if (Device.Idiom == TargetIdiom.Tablet)
						{
							rw0.Height = SpaceFilling;
							rw1.Height = StackSize - StackSize / PinchSpace;
							rw2.Height = s3 + (StackSize / PinchSpace);
							rw3.Height = StackSize;
							rw4.Height = SpaceFilling;
						}
						else
						{
							rw0.Height = SpaceFilling;
							rw1.Height = StackSize - (StackSize / PinchSpace) / 2;
							rw2.Height = s3 + (StackSize / PinchSpace);
							rw3.Height = StackSize - (StackSize / PinchSpace) / 2;
							rw4.Height = SpaceFilling;
						}
					}
					else if (SelectedLamp.ListLampDrivers.Count == 0)
					{
						if (Device.Idiom == TargetIdiom.Tablet)
						{
							rw0.Height = SpaceFilling;
							rw1.Height = StackSize - StackSize / PinchSpace;
							rw2.Height = s3 + (StackSize / PinchSpace);
							rw3.Height = StackSize;
							rw4.Height = SpaceFilling;
						}
						else
						{
							rw0.Height = SpaceFilling;
							rw1.Height = StackSize - (StackSize / PinchSpace) / 2;
							rw2.Height = s3 + (StackSize / PinchSpace);
							rw3.Height = StackSize - (StackSize / PinchSpace) / 2;
							rw4.Height = SpaceFilling;
						}
					}
				}
				else
				{
					if (SelectedLamp.ListLampDrivers.Count > 0)
					{
						currentdrivertype = SelectedLamp.ListLampDrivers[currentdriver].ControlType;
					}

					s3 = (float)(ScreenW * 0.9);
					maxsize = (float)(s3 * App.ScreenDensity);
					StackSize = (float)((ScreenH - s3 - 2 * SpaceFilling) / 2);
					imgLamp.IsVisible = true;
					lblLampName.IsVisible = true;
					lblLampNameLandPhone.IsVisible = false;
					ccmovecentertemp = (float)(ScreenH * App.ScreenDensity / 2 - (StackSize + spacerow) * App.ScreenDensity);
					Center = new SKPoint(App.ScreenDensity * (float)ScreenW / 2, ccmovecentertemp);

					// Narrow portrait screens pass larger text and label divisors (5 and 8 instead
					// of 3 and 5) to the controls.
					if (ScreenW < 1024)
					{
						firstdivisor = 5;
						secondivisor = 8;
					}

					if ((currentdrivertype == ControlDriver.WWDirect) || (currentdrivertype == ControlDriver.WWIndirect))
					{
						rw0.Height = SpaceFilling;
						rw1.Height = StackSize;
						rw2.Height = s3;
						rw3.Height = StackSize;
						rw4.Height = SpaceFilling;
					}
					else
					{
						rw0.Height = SpaceFilling;
						rw1.Height = StackSize - (StackSize / PinchSpace) / 2;
						rw2.Height = s3 + (StackSize / PinchSpace);
						rw3.Height = StackSize - (StackSize / PinchSpace) / 2;
						rw4.Height = SpaceFilling;
					}
				}

				// The radius keeps a 20-pixel margin inside the canvas square. The ring spacing is
				// that radius split by RadiusDivisor.
				maxradius = (maxsize / 2) - 20;
				CircleDistance = maxradius / RadiusDivisor;
				// The controls are rebuilt from scratch, so the command queue and canstoptimer
				// only see controls for the drivers now on screen.
				lstCustomControls.Clear();
				InitDisplayedControl(Center, currentdriver, firstdivisor, secondivisor);
				if (currentdriver2 > -1)
				{
					InitDisplayedControl(Center2, currentdriver2, firstdivisor, secondivisor);
				}
			}
			catch (Exception)
			{
			}
		}
		
		/// <sumary> 
		/// inizializza il display delle armature. Inizializza gli elementi grafici degli indicatori/sensori
		/// </sumary>
		void InitDisplayedControl(SKPoint cntrlcenter, int cntrldriver, int txtdivisor = 4, int lbldivisor = 5)
		{
			try
			{
				// currentdrivertype is overwritten with this driver's type, so after a second call
				// it holds the type of the right-hand driver.
				currentdrivertype = SelectedLamp.ListLampDrivers[cntrldriver].ControlType;
				ICUstomControl tmpcntrl = null;
				// RGB and RGBW share RGBControl, and TW also receives SelectorDivisor. WW types
				// and any other type create no control and return early, so nothing is added or
				// subscribed.
				switch (currentdrivertype)
				{
				    case ControlDriver.RGB:
				    	tmpcntrl = new RGBControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
				    	break;
				    case ControlDriver.RGBW:
				    	tmpcntrl = new RGBControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
				    	break;
				    case ControlDriver.TW:
				    	tmpcntrl = new TWControl(maxradius, cntrlcenter, CircleDistance, canvasView, SelectorDivisor, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
				    	break;
				    case ControlDriver.W:
				    	tmpcntrl = new BaseControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
				    	break;
				}
				if (tmpcntrl == null)
				{
					return;
				}
				lstCustomControls.Add(tmpcntrl);
				// Location changes of each control are routed to Cntrl_LocationChanged.
				tmpcntrl.LocationChanged += Cntrl_LocationChanged;
			}
			catch (Exception)
			{
			}
		}
    }

}
