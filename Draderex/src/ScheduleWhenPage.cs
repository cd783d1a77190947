/*
 * Shows the "When" step of a schedule rule: a start time plus either a set of weekdays or one
 * specific date, chosen by a switch. The constructor builds the controls and, for an existing or
 * already filled rule, preloads them through ShowSchedule. The date switch's Toggled handler and
 * ShowSchedule both call ShowDateOrWeekDays, so only the input for the chosen mode is visible. On
 * Save the handler checks the time and then the date or days, and stops at the first failure with
 * a message. Only input that passes is written into App.NewSlotScheduler, and then the page is
 * popped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The "When" step of a schedule rule: the start time and either the weekdays or one specific
    /// date. Save writes them into App.NewSlotScheduler (TimeStart "HH:MM", WeekDayList with the
    /// localized day names, SpecificDate) and returns to ScheduleSettingsPage, which shows them
    /// when it appears.
    /// </summary>
    public class ScheduleWhenPage : ContentPage
    {
        private CustomNavBar NavigationBar;
        private Entry entTimeStart;
        private Switch swSpecificDate;
        private Entry entDate;
        private StackLayout WeekDaysLayout;
        private Label lblMsgError;
        private Button btnSave;

        /// <summary>
        /// Day names in the order they are listed, Monday first.
        /// </summary>
        private readonly List<string> WeekDays = new List<string>
        {
            AppResources.txtMonday,
            AppResources.txtTuesday,
            AppResources.txtWednesday,
            AppResources.txtThursday,
            AppResources.txtFriday,
            AppResources.txtSaturday,
            AppResources.txtSunday
        };

        /// <summary>
        /// Maps each localized day name to its switch and is filled in InitializeComponent.
        /// ShowSchedule looks up stored day names here, so a stored name that matches no key is
        /// skipped.
        /// </summary>
        private readonly Dictionary<string, Switch> swWeekDays = new Dictionary<string, Switch>();

        public ScheduleWhenPage() : this(null, false, false)
        {
        }

        /// <summary>
        /// With a rule (edit mode, or a new rule already filled in) the page starts from its time,
        /// days or date.
        /// </summary>
        public ScheduleWhenPage(SlotScheduler Schedule, bool IsEditMode, bool IsAlreadyFilled)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            // A rule alone is not enough: without one of the two flags the page starts blank even
            // when a rule is passed.
            if (Schedule != null && (IsEditMode || IsAlreadyFilled))
            {
                ShowSchedule(Schedule);
            }
        }

        private void InitializeComponent()
        {
            NavigationBar = new CustomNavBar();
            NavigationBar.Title = AppResources.titleWhen + "?";
            NavigationBar.IsTitleVisible = true;
            NavigationBar.IsSubtitleVisible = false;
            NavigationBar.IsHamburgerVisible = false;
            NavigationBar.IsPreviousVisible = true;
            NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;

            entTimeStart = new Entry { Placeholder = "HH:MM", Keyboard = Keyboard.Numeric };

            WeekDaysLayout = new StackLayout { Spacing = 2 };
            foreach (string Day in WeekDays)
            {
                Switch sw = new Switch { StyleId = "sw" + Day };
                swWeekDays[Day] = sw;
                WeekDaysLayout.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { new Label { Text = Day, WidthRequest = 150, VerticalTextAlignment = TextAlignment.Center }, sw }
                });
            }

            swSpecificDate = new Switch();
            swSpecificDate.Toggled += (s, e) => ShowDateOrWeekDays();
            entDate = new Entry { Placeholder = "dd/MM/yyyy", IsVisible = false };

            lblMsgError = new Label { TextColor = Color.Red, IsVisible = false };
            btnSave = new Button { Text = AppResources.txtSave };
            btnSave.Clicked += btnSave_Clicked;

            Content = new StackLayout
            {
                Children =
                {
                    NavigationBar,
                    new ScrollView
                    {
                        Content = new StackLayout
                        {
                            Padding = new Thickness(20, 10),
                            Spacing = 10,
                            Children =
                            {
                                new Label { Text = AppResources.txtTimeStart },
                                entTimeStart,
                                new StackLayout
                                {
                                    Orientation = StackOrientation.Horizontal,
                                    Children = { new Label { Text = AppResources.txtDate, WidthRequest = 150, VerticalTextAlignment = TextAlignment.Center }, swSpecificDate }
                                },
                                entDate,
                                new Label { Text = AppResources.txtSelectDays },
                                WeekDaysLayout,
                                lblMsgError,
                                btnSave
                            }
                        }
                    }
                }
            };
        }

        private void ShowSchedule(SlotScheduler Schedule)
        {
            // A null start is treated as empty. A value of five characters or fewer, such as
            // "8:30", is shown unchanged.
            string strTimeStart = Schedule.TimeStart ?? "";
            // A start longer than HH:MM carries a prefix; its last five characters are the time.
            entTimeStart.Text = strTimeStart.Length > 5 ? strTimeStart.Substring(strTimeStart.Length - 5) : strTimeStart;

            // DateTime.MinValue means "no specific date". Save writes exactly that value in
            // weekday mode, so this check tells the two modes apart.
            if (Schedule.SpecificDate != DateTime.MinValue)
            {
                swSpecificDate.IsToggled = true;
                // The invariant culture keeps the separators as slashes, so the text matches the
                // placeholder and is accepted again by the "d/M/yyyy" parse on save.
                entDate.Text = Schedule.SpecificDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            }
            else
            {
                foreach (string Day in Schedule.WeekDayList)
                {
                    if (swWeekDays.ContainsKey(Day))
                    {
                        swWeekDays[Day].IsToggled = true;
                    }
                }
            }
            // Toggled fires only when the value changes, so in weekday mode, where the switch
            // stays off, this call is what sets the visibility.
            ShowDateOrWeekDays();
        }

        private void ShowDateOrWeekDays()
        {
            entDate.IsVisible = swSpecificDate.IsToggled;
            WeekDaysLayout.IsVisible = !swSpecificDate.IsToggled;
        }

        private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                // Going back this way writes nothing, so App.NewSlotScheduler keeps its previous
                // values.
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The Days test rejects input that TimeSpan reads as days. A bare "8" parses as
                // eight days and "1.08:30" as one day plus time, and both are refused, while
                // "8:30" passes.
                if (!TimeSpan.TryParse(entTimeStart.Text, out TimeSpan TimeStart) || TimeStart.Days > 0)
                {
                    ShowError(AppResources.txtScheduleTimeStartSelectionError);
                    return;
                }

                List<string> SelectedDays = new List<string>();
                DateTime SpecificDate = DateTime.MinValue;

                if (swSpecificDate.IsToggled)
                {
                    // "d/M/yyyy" accepts one- or two-digit day and month, so both "05/03" and
                    // "5/3" forms pass. Empty text, which becomes null after ?.Trim(), fails the
                    // parse and shows the date error.
                    if (!DateTime.TryParseExact(entDate.Text?.Trim(), "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out SpecificDate))
                    {
                        ShowError(AppResources.txtScheduleDaySelectionError);
                        return;
                    }
                }
                else
                {
                    // Walking WeekDays rather than the dictionary keeps SelectedDays in
                    // Monday-first order, whatever order the switches were turned on in.
                    foreach (string Day in WeekDays)
                    {
                        if (swWeekDays[Day].IsToggled)
                        {
                            SelectedDays.Add(Day);
                        }
                    }
                    if (SelectedDays.Count == 0)
                    {
                        ShowError(AppResources.txtDaySelectionError);
                        return;
                    }
                }

                // The Days check above leaves only hours and minutes, which this format pads to
                // two digits, e.g. 8:5 becomes "08:05".
                App.NewSlotScheduler.TimeStart = TimeStart.ToString(@"hh\:mm");
                App.NewSlotScheduler.WeekDayList = SelectedDays;
                App.NewSlotScheduler.SpecificDate = SpecificDate;

                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The label is never hidden again: a later failure replaces the text, and a successful
        /// save leaves the page.
        /// </summary>
        private void ShowError(string strMessage)
        {
            lblMsgError.Text = strMessage;
            lblMsgError.IsVisible = true;
        }
    }
}
