/*
 * Builds its controls in code: one effect picker and four value sections, of which
 * ShowValueSection keeps only the one for the chosen effect visible. Stored values reach the
 * controls through ShowEffect, called from the constructor for an already filled rule and on each
 * appearance once the shared rule holds a dimmer level. Save checks only the section of the chosen
 * effect, reports a problem in one red label, and otherwise writes the shared App.NewSlotScheduler
 * before popping; with that rule null, the write throws inside the catch and the page stays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The "What" step of a schedule rule: the effect (dimmer, static scene, on/off or dynamic
    /// scene) and its value. Save writes App.NewSlotScheduler.Effect and EffectValue (dimmer "050"
    /// or "MIN", static scene "001", on/off "1"/"0", dynamic scene its name) and returns to
    /// ScheduleSettingsPage. The dimmer level can also be picked live on the rule's lamp or group
    /// with ScheduleLampControlPage, which writes the same two values.
    /// </summary>
    public class ScheduleWhatPage : ContentPage
    {
        /// <summary>
        /// Picker index i stands for scene i + 1, stored as three digits, so the ten entries map to
        /// "001" through "010".
        /// </summary>
        private const int STATIC_SCENES = 10;

        private CustomNavBar NavigationBar;
        private Picker pickEffect;
        private StackLayout DimmerLayout;
        private Entry entDimmer;
        private Button btnLampControl;
        private Picker pickStaticScene;
        private StackLayout OnOffLayout;
        private Switch swOnOff;
        private Picker pickDynamicScene;
        private Label lblMsgError;
        private Button btnSave;

        /// <summary>
        /// The stored Effect is one of these localized texts, matched by exact text in Save and
        /// ShowEffect.
        /// </summary>
        private readonly List<string> Effects = new List<string>
        {
            AppResources.txtTitleDimmer,
            AppResources.txtStaticScene1,
            AppResources.txtOnOff,
            AppResources.txtDynamicScene
        };

        public ScheduleWhatPage() : this(null, false)
        {
        }

        /// <summary>
        /// With a rule whose effect is set, the page starts from that effect and value.
        /// </summary>
        public ScheduleWhatPage(SlotScheduler Schedule, bool IsAlreadyFilled)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            // Both conditions are needed; a rule passed with IsAlreadyFilled false starts blank.
            if (Schedule != null && IsAlreadyFilled)
            {
                ShowEffect(Schedule.Effect, Schedule.EffectValue);
            }
        }

        /// <summary>
        /// Values typed into a hidden section are kept, so switching effects and back restores
        /// them; the last ShowValueSection hides all four sections while no effect is chosen.
        /// Dynamic scene names are read once here.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationBar = new CustomNavBar();
            NavigationBar.Title = AppResources.titleWhat + "?";
            NavigationBar.IsTitleVisible = true;
            NavigationBar.IsSubtitleVisible = false;
            NavigationBar.IsHamburgerVisible = false;
            NavigationBar.IsPreviousVisible = true;
            NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;

            pickEffect = new Picker { Title = AppResources.titleWhat, ItemsSource = Effects };
            pickEffect.SelectedIndexChanged += (s, e) => ShowValueSection();

            entDimmer = new Entry { Placeholder = "0 - 100 %", Keyboard = Keyboard.Numeric };
            btnLampControl = new Button { Text = AppResources.txtSelectDimmer };
            btnLampControl.Clicked += btnLampControl_Clicked;
            DimmerLayout = new StackLayout { Children = { new Label { Text = AppResources.txtSelectDimmer }, entDimmer, btnLampControl } };

            List<string> StaticScenes = new List<string>();
            for (int i = 1; i <= STATIC_SCENES; i++)
            {
                StaticScenes.Add(AppResources.txtStaticScene + " " + i.ToString());
            }
            pickStaticScene = new Picker { Title = AppResources.txtSelectStaticScene, ItemsSource = StaticScenes };

            swOnOff = new Switch();
            OnOffLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { new Label { Text = AppResources.txtOnOff, WidthRequest = 150, VerticalTextAlignment = TextAlignment.Center }, swOnOff }
            };

            pickDynamicScene = new Picker { Title = AppResources.txtSelectDynamicScene, ItemsSource = GetDynamicSceneNames() };

            lblMsgError = new Label { TextColor = Color.Red, IsVisible = false };
            btnSave = new Button { Text = AppResources.txtSave };
            btnSave.Clicked += btnSave_Clicked;

            Content = new StackLayout
            {
                Children =
                {
                    NavigationBar,
                    new StackLayout
                    {
                        Padding = new Thickness(20, 10),
                        Spacing = 10,
                        Children = { pickEffect, DimmerLayout, pickStaticScene, OnOffLayout, pickDynamicScene, lblMsgError, btnSave }
                    }
                }
            };
            ShowValueSection();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Back from ScheduleLampControlPage, which set the dimmer effect and level.
            if (App.NewSlotScheduler != null && App.NewSlotScheduler.Effect == AppResources.txtTitleDimmer && App.NewSlotScheduler.EffectValue != "")
            {
                ShowEffect(App.NewSlotScheduler.Effect, App.NewSlotScheduler.EffectValue);
            }
        }

        private void ShowEffect(string Effect, string EffectValue)
        {
            // A text not in Effects gives -1 and the page stays as it was.
            int index = Effects.IndexOf(Effect);
            if (index < 0)
            {
                return;
            }
            pickEffect.SelectedIndex = index;

            if (Effect == AppResources.txtTitleDimmer)
            {
                // "MIN" is kept as text; "050" parses to 50 and shows without padding; anything
                // unparsable empties the entry.
                entDimmer.Text = EffectValue == "MIN" ? EffectValue : (int.TryParse(EffectValue, out int level) ? level.ToString() : "");
            }
            else if (Effect == AppResources.txtStaticScene1)
            {
                // Stored "003" parses to 3 and selects index 2; a value outside 1 to 10 leaves the
                // previous selection.
                if (int.TryParse(EffectValue, out int scene) && scene >= 1 && scene <= STATIC_SCENES)
                {
                    pickStaticScene.SelectedIndex = scene - 1;
                }
            }
            else if (Effect == AppResources.txtOnOff)
            {
                // Any value other than "1" shows off.
                swOnOff.IsToggled = EffectValue == "1";
            }
            else if (Effect == AppResources.txtDynamicScene)
            {
                // A name no longer among the network's scenes gives -1, which clears the
                // selection.
                pickDynamicScene.SelectedIndex = ((List<string>)pickDynamicScene.ItemsSource).IndexOf(EffectValue);
            }
            // Setting an index equal to the current one raises no change event, so visibility is
            // refreshed here directly.
            ShowValueSection();
        }

        private void ShowValueSection()
        {
            // No selection gives "", which matches no effect and hides every section.
            string Effect = pickEffect.SelectedIndex >= 0 ? Effects[pickEffect.SelectedIndex] : "";
            DimmerLayout.IsVisible = Effect == AppResources.txtTitleDimmer;
            pickStaticScene.IsVisible = Effect == AppResources.txtStaticScene1;
            OnOffLayout.IsVisible = Effect == AppResources.txtOnOff;
            pickDynamicScene.IsVisible = Effect == AppResources.txtDynamicScene;
            lblMsgError.IsVisible = false;
        }

        /// <summary>
        /// The dynamic scenes of the network, by name, as ScheduleSettingsPage looks them up.
        /// </summary>
        private List<string> GetDynamicSceneNames()
        {
            List<string> Names = new List<string>();
            try
            {
                // Only each lamp's first driver is read; names are kept once, by exact text, in
                // first-seen order.
                foreach (LampDetails Lamp in App.CurrentConfiguration.GetLampsInNetwork())
                {
                    foreach (DynamicScene Scene in Lamp.ListLampDrivers[0].ListDriverDynamicScenes)
                    {
                        if (!String.IsNullOrEmpty(Scene.BllNameScene) && !Names.Contains(Scene.BllNameScene))
                        {
                            Names.Add(Scene.BllNameScene);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // After an exception, such as a lamp without drivers, the names gathered before it are
            // still returned.
            return Names;
        }

        private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the live control on the rule's first lamp or group destination.
        /// </summary>
        private async void btnLampControl_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Only the first destination is used, and only when the rule's Destination is the
                // lamp or group text; lamps are matched by LampName and groups by Name against the
                // destination's GroupName.
                SlotSchedulerDestination Destination = App.NewSlotScheduler.DestinationList.FirstOrDefault();
                ScheduleLampControlPage page = null;

                if (Destination != null && App.NewSlotScheduler.Destination == AppResources.txtDynamicSceneLamp)
                {
                    LampDetails Lamp = App.CurrentConfiguration.GetLampsInNetwork().FirstOrDefault(x => x.LampName == Destination.GroupName);
                    if (Lamp != null)
                    {
                        page = new ScheduleLampControlPage(Lamp);
                    }
                }
                else if (Destination != null && App.NewSlotScheduler.Destination == AppResources.txtDynamicSceneGroup)
                {
                    Group group = App.CurrentConfiguration.GetAllGroup().FirstOrDefault(x => x.Name == Destination.GroupName);
                    if (group != null)
                    {
                        page = new ScheduleLampControlPage(group);
                    }
                }

                if (page == null)
                {
                    // Also reached when the lamp or group named there no longer exists.
                    ShowError(AppResources.txtSelectSchedulerDestination);
                    return;
                }
                // ScheduleLampControlPage writes the dimmer effect and level into the shared rule,
                // which OnAppearing shows on return.
                await Navigation.PushModalAsync(page);
            }
            catch (Exception)
            {
            }
        }

        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (pickEffect.SelectedIndex < 0)
                {
                    ShowError(AppResources.titleWhat);
                    return;
                }
                string Effect = Effects[pickEffect.SelectedIndex];
                string EffectValue = "";

                if (Effect == AppResources.txtTitleDimmer)
                {
                    string strDimmer = entDimmer.Text?.Trim() ?? "";
                    // Accepted in any case: "min" becomes "MIN".
                    if (strDimmer.ToUpper() == "MIN")
                    {
                        EffectValue = "MIN";
                    }
                    else if (int.TryParse(strDimmer, out int level) && level >= 0 && level <= 100)
                    {
                        // Padded to three digits: 7 gives "007", 100 gives "100"; 101, -1 or "abc"
                        // go to the error.
                        EffectValue = level.ToString("D3");
                    }
                    else
                    {
                        ShowError(AppResources.txtSelectDimmer);
                        return;
                    }
                }
                else if (Effect == AppResources.txtStaticScene1)
                {
                    if (pickStaticScene.SelectedIndex < 0)
                    {
                        ShowError(AppResources.txtSelectStaticScene);
                        return;
                    }
                    // Index 0 is stored as "001".
                    EffectValue = (pickStaticScene.SelectedIndex + 1).ToString("D3");
                }
                else if (Effect == AppResources.txtOnOff)
                {
                    EffectValue = swOnOff.IsToggled ? "1" : "0";
                }
                else if (Effect == AppResources.txtDynamicScene)
                {
                    if (pickDynamicScene.SelectedIndex < 0)
                    {
                        ShowError(AppResources.txtSelectDynamicScene);
                        return;
                    }
                    EffectValue = (string)pickDynamicScene.SelectedItem;
                }

                // Every error path returns before this point, so a failed check leaves the rule's
                // effect and value as they were.
                App.NewSlotScheduler.Effect = Effect;
                App.NewSlotScheduler.EffectValue = EffectValue;

                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }

        private void ShowError(string strMessage)
        {
            // The one error label; the next effect change hides it again.
            lblMsgError.Text = strMessage;
            lblMsgError.IsVisible = true;
        }
    }
}
