/*
 * Builds a code-only form whose entries and labels are filled from one CircadianCycleSlot. The
 * constructor either takes the given slot for editing or makes a new one with the next ID. A new
 * slot enters App.CircadianToSave.SlotList before the intensity page opens, and DiscardNewSlot
 * takes it out again if the user leaves without saving. Save checks the times, checks that
 * intensity and colour temperature are set, writes the times into the slot and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Creates or edits one slot of the circadian cycle being set up (App.CircadianToSave): its
    /// start time, its end time (only when the cycle repeats) and, through
    /// CircadianIntensityAndTempColorSettingsPage on the cycle's destination, its intensity and
    /// colour temperature. Save writes the slot into App.CircadianToSave.SlotList and returns to
    /// CircadianSettingsPage, which reloads the list when it appears.
    /// </summary>
    public class CircadianSlotSettingsPage : ContentPage
    {
        private CustomNavBar NavigationBar;
        private Entry entTimeStart;
        private Entry entTimeEnd;
        private Label lblTitleTimeEnd;
        private Label lblIntensity;
        private Button btnIntensityAndTC;
        private Button btnSave;
        private Label lblMsgError;

        private CircadianCycleSlot Slot;
        private bool IsEditMode;
        private bool IsNewSlotInList;
        private bool IsSaved;
        private bool Repeat;
        private string strBllAddress;

        /// <summary>
        /// New slot: it gets the next free ID and joins the slot list once its values are set.
        /// </summary>
        public CircadianSlotSettingsPage(bool _Repeat, string _strBllAddress) : this(null, false, _Repeat, _strBllAddress)
        {
        }

        /// <summary>
        /// Edit mode needs both the flag and a slot; with a null slot the page falls back to a new
        /// slot even when the flag is true.
        /// </summary>
        public CircadianSlotSettingsPage(CircadianCycleSlot _Slot, bool _IsEditMode, bool _Repeat, string _strBllAddress)
        {
            IsEditMode = _IsEditMode && _Slot != null;
            Repeat = _Repeat;
            strBllAddress = _strBllAddress;

            if (IsEditMode)
            {
                Slot = _Slot;
            }
            else
            {
                Slot = new CircadianCycleSlot();
                // IDs 1 and 3 in the list give 4; an empty list gives 1.
                Slot.ID = App.CircadianToSave.SlotList.Count == 0 ? 1 : App.CircadianToSave.SlotList.Max(x => x.ID) + 1;
            }

            // CustomNavBar takes the place of the system bar, so the system bar is hidden.
            NavigationPage.SetHasNavigationBar(this, false);
            // Repeat must already be set because the end-time controls read it for IsVisible, and
            // ShowSlot must come after this because it writes into the entries created here.
            InitializeComponent();
            ShowSlot();
        }

        private void InitializeComponent()
        {
            NavigationBar = new CustomNavBar();
            NavigationBar.Title = AppResources.titleCircadianSlotConfiguration;
            NavigationBar.IsTitleVisible = true;
            NavigationBar.IsSubtitleVisible = false;
            NavigationBar.IsHamburgerVisible = false;
            NavigationBar.IsPreviousVisible = true;
            NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;

            entTimeStart = new Entry { Placeholder = "HH:MM", Keyboard = Keyboard.Numeric };
            lblTitleTimeEnd = new Label { Text = AppResources.txtTimeEnd, IsVisible = Repeat };
            entTimeEnd = new Entry { Placeholder = "HH:MM", Keyboard = Keyboard.Numeric, IsVisible = Repeat };
            lblIntensity = new Label();
            btnIntensityAndTC = new Button { Text = AppResources.txtIntensityAndTemperatureColor };
            btnIntensityAndTC.Clicked += btnIntensityAndTC_Clicked;
            btnSave = new Button { Text = AppResources.txtSave };
            btnSave.Clicked += btnSave_Clicked;
            lblMsgError = new Label { TextColor = Color.Red, IsVisible = false };

            Content = new StackLayout
            {
                Spacing = 10,
                Children =
                {
                    NavigationBar,
                    new StackLayout
                    {
                        Padding = new Thickness(20, 10),
                        Spacing = 10,
                        Children =
                        {
                            new Label { Text = AppResources.txtTimeStart },
                            entTimeStart,
                            lblTitleTimeEnd,
                            entTimeEnd,
                            new Label { Text = AppResources.txtIntensityAndTemperatureColor },
                            lblIntensity,
                            btnIntensityAndTC,
                            lblMsgError,
                            btnSave
                        }
                    }
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Back from CircadianIntensityAndTempColorSettingsPage, which wrote the values into
            // the slot with this ID.
            ShowSlot();
        }

        /// <summary>
        /// The hardware back button removes an unsaved new slot first and then keeps the default
        /// behaviour.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            DiscardNewSlot();
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Any failure, including one from PopAsync, is swallowed, so the page may stay open
        /// without a message.
        /// </summary>
        private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                DiscardNewSlot();
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }

        private void ShowSlot()
        {
            // Only empty entries are filled, so times typed before visiting the intensity page
            // survive the ShowSlot call in OnAppearing.
            if (String.IsNullOrEmpty(entTimeStart.Text))
            {
                entTimeStart.Text = Slot.TimeStart;
            }
            if (String.IsNullOrEmpty(entTimeEnd.Text))
            {
                entTimeEnd.Text = Slot.TimeEnd;
            }
            // An intensity of "75 %" with an empty colour temperature shows "75 %" followed by two
            // spaces; the label is blank only when both are empty.
            lblIntensity.Text = (Slot.LightIntensity != "" || Slot.TemperatureColor != "") ? Slot.LightIntensity + "  " + Slot.TemperatureColor : "";
        }

        /// <summary>
        /// A new slot that was put in the list only for the intensity page leaves it again when
        /// the page is left without saving.
        /// </summary>
        private void DiscardNewSlot()
        {
            // Only a slot this page added and did not save is removed; slots opened in edit mode
            // are never taken out.
            if (IsNewSlotInList && !IsSaved)
            {
                App.CircadianToSave.SlotList.Remove(Slot);
                IsNewSlotInList = false;
            }
        }

        private void AddNewSlotToList()
        {
            // Edit-mode slots are already in the list; the flag stops a second add when the
            // intensity page is opened again or when Save runs afterwards.
            if (!IsEditMode && !IsNewSlotInList)
            {
                App.CircadianToSave.SlotList.Add(Slot);
                IsNewSlotInList = true;
            }
        }

        private async void btnIntensityAndTC_Clicked(object sender, EventArgs e)
        {
            try
            {
                string strDestination = App.CircadianToSave.Destination;
                LampDetails Lamp = null;
                string strName = "";
                string strAddress = strBllAddress;
                bool isGroup = false;

                // The destination is matched by substring against localised texts, and a lamp is
                // found by the BllAddress of its first driver.
                if (strDestination.Contains(AppResources.txtDynamicSceneLamp))
                {
                    Lamp = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.FirstOrDefault(x => x.ListLampDrivers.Count > 0 && x.ListLampDrivers[0].BllAddress == strBllAddress);
                    strName = Lamp != null ? Lamp.LampName : "";
                }
                else if (strDestination.Contains(AppResources.txtDynamicSceneGroup))
                {
                    // A group matches when its Id, as text, equals strBllAddress; its own Address
                    // then replaces strAddress and isGroup becomes true.
                    Group group = App.CurrentConfiguration.GetAllGroup().FirstOrDefault(x => x.Id.ToString() == strBllAddress);
                    if (group != null)
                    {
                        Lamp = new LampDetails();
                        Lamp.LampName = group.Name;
                        Lamp.ListLampDrivers = group.cntrlDisplayed;
                        strName = group.Name;
                        strAddress = group.Address;
                        isGroup = true;
                    }
                }
                else
                {
                    // Whole network: the lamps of the network as one group, addressed as FFFF.
                    Group network = new Group();
                    // In this branch strAddress stays the passed address and isGroup stays false.
                    network.DevicesInGroup = App.CurrentConfiguration.GetLampsInNetwork();
                    Lamp = new LampDetails();
                    Lamp.LampName = AppResources.txtDynamicSceneNwk;
                    Lamp.ListLampDrivers = network.cntrlDisplayed;
                    strName = AppResources.txtDynamicSceneNwk;
                }

                // With no lamp or no drivers, an error shows, no page opens and a new slot is not
                // added to the list.
                if (Lamp == null || Lamp.ListLampDrivers == null || Lamp.ListLampDrivers.Count == 0)
                {
                    ShowError(AppResources.txtError_006);
                    return;
                }

                CircadianIntensityAndTempColorSettingsPage page;
                // When both values are set, the page opens on the stored percent and blue channel;
                // otherwise the shorter constructor leaves the choice of starting values to that
                // page.
                if (Slot.LightIntensity != "" && Slot.TemperatureColor != "")
                {
                    page = new CircadianIntensityAndTempColorSettingsPage(Lamp, Slot.ID, GetIntensityPercent(), GetBlueChannelValue(), strName, strAddress, isGroup, true);
                }
                else
                {
                    page = new CircadianIntensityAndTempColorSettingsPage(Lamp, Slot.ID, strName, strAddress, isGroup);
                }
                // The intensity page writes into the slot of App.CircadianToSave.SlotList with
                // this ID, so the slot has to be there.
                AddNewSlotToList();
                lblMsgError.IsVisible = false;
                await Navigation.PushModalAsync(page);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks run in order: start time, unique start, end time, then intensity. The first
        /// failure shows its message and leaves the slot unchanged.
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // TimeSpan reads a bare number as days, so "7" parses as seven days and is
                // rejected by the Days test, while "7:30" passes.
                if (!TimeSpan.TryParse(entTimeStart.Text, out TimeSpan TimeStart) || TimeStart.Days > 0)
                {
                    ShowError(AppResources.txtScheduleTimeStartSelectionError);
                    return;
                }
                // "7:30" becomes "07:30", which keeps the format the same for the uniqueness check
                // against other slots.
                string strTimeStart = TimeStart.ToString(@"hh\:mm");

                // Two slots of one cycle cannot start at the same time.
                if (App.CircadianToSave.SlotList.Any(x => x != Slot && x.TimeStart == strTimeStart))
                {
                    ShowError(AppResources.txtCircadianSlotTimeStartNotAvailable);
                    return;
                }

                string strTimeEnd = "";
                // A cycle that does not repeat, or a blank end entry, saves an empty TimeEnd.
                if (Repeat && !String.IsNullOrWhiteSpace(entTimeEnd.Text))
                {
                    if (!TimeSpan.TryParse(entTimeEnd.Text, out TimeSpan TimeEnd) || TimeEnd.Days > 0)
                    {
                        ShowError(AppResources.txtIntervalTimeError);
                        return;
                    }
                    // The end must fall strictly after the start on the same day, so 22:00 to
                    // 02:00 is rejected.
                    if (TimeEnd <= TimeStart)
                    {
                        ShowError(AppResources.txtTimeEndGreaterThanTimeStart);
                        return;
                    }
                    strTimeEnd = TimeEnd.ToString(@"hh\:mm");
                }

                // The button caption doubles as the error text asking for intensity and colour
                // temperature.
                if (Slot.LightIntensity == "" || Slot.TemperatureColor == "")
                {
                    ShowError(AppResources.txtIntensityAndTemperatureColor);
                    return;
                }

                Slot.TimeStart = strTimeStart;
                Slot.TimeEnd = strTimeEnd;
                // This adds the slot only if it is not already in the list; IsSaved then stops
                // DiscardNewSlot from taking it out.
                AddNewSlotToList();
                IsSaved = true;

                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }

        private void ShowError(string strMessage)
        {
            lblMsgError.Text = strMessage;
            lblMsgError.IsVisible = true;
        }

        /// <summary>
        /// "75 %" gives 75.
        /// </summary>
        private int GetIntensityPercent()
        {
            // Anything that is not a whole number once "%" is removed, such as "high", yields 0.
            int.TryParse(Slot.LightIntensity.Replace("%", "").Trim(), out int value);
            return value;
        }

        /// <summary>
        /// The stored blue channel value (0-1000); for a slot that has none yet, the colour
        /// temperature placed in the cycle's TC range, as CircadianSettingsPage computes it.
        /// </summary>
        private double GetBlueChannelValue()
        {
            if (double.TryParse(Slot.BlueChannelValue, out double value))
            {
                return value;
            }
            if (double.TryParse(Slot.TemperatureColor.Replace("K", "").Trim(), out double tc)
                && double.TryParse(App.CircadianToSave.TCRange[0], out double min)
                && double.TryParse(App.CircadianToSave.TCRange[1], out double max)
                && max > min)
            {
                // With a colour temperature of 4000 and a range of 2700 to 6500, this gives 1300 /
                // 3800 * 1000 ≈ 342.1. The result is not clamped, so a temperature outside the
                // range lands below 0 or above 1000.
                return (tc - min) / (max - min) * 1000;
            }
            // This is the middle of the 0 to 1000 scale, used when the temperature or either range
            // bound fails to parse, or when the range is empty or inverted.
            return 500;
        }
    }
}
