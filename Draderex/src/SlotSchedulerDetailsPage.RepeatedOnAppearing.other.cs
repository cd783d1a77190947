/*
 * Shows one scheduler slot read-only: days, start and end time, and four dimmer levels. The
 * constructor stores the schedule and gets the progress indicator. On each appearance
 * InitializeScreenSettings resets the error state, shows progress, awaits LoadDetails, fills
 * labels and time pickers from the scheduler, and hides progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SlotSchedulerDetailsPage : ContentPage
	{
        /// <summary>
        /// Schedulers
        /// </summary>
        Scheduler scheduler;

        /// <summary>
        /// List of days for scene
        /// </summary>
        List<Day> sceneDays;

        /// <summary>
        ///  List of days for dynamic scene
        /// </summary>
        List<Day> dynamicSceneDays;

        /// <summary>
        /// Current scene days
        /// </summary>
        List<Day> currentDays;
        View currentGrid;
        bool startIsValid = true;


        public SlotSchedulerDetailsPage(Scheduler schedule)
        {
            InitializeComponent();
            scheduler = schedule;
            // Fetched here because InitializeScreenSettings uses it on every appearance.
            ProgressIndicator = DependencyService.Get<IProgressIndicator>();
            HandleIosPadding.HandlePadding(this);
            NavBar.HeaderNavigationBar = this;
        }

        /// <summary>
        /// Runs on every appearance, so returning from another page reloads and refills the screen.
        /// </summary>
        protected async override void OnAppearing()
        {
            await InitializeScreenSettings();
        }


        #region screen functions

        async Task InitializeScreenSettings()
        {
            // Clears any error or retry state left over from an earlier appearance and re-enables
            // the grid's children.
            lblMsgError.IsVisible = false;
            btnRetry.IsVisible = false;
            this.SetChildIsEnabledinGrid(GridDetails, true);

            ProgressIndicator.Show();
            // Labels and times are filled only after LoadDetails completes.
            await LoadDetails();
            lblTitleEffect.Text = "TXT_SLOT_DIM".Translate();
            lblTitleDimmer.Text = "TXT_SLOT_DIM_LEVEL".Translate();
            lblMon.Text = "TXT_C0076".Translate();
            lblTue.Text = "TXT_C0077".Translate();
            lblWed.Text = "TXT_C0078".Translate();
            lblThu.Text = "TXT_C0079".Translate();
            lblFri.Text = "TXT_C0080".Translate();
            lblSat.Text = "TXT_C0081".Translate();
            lblSun.Text = "TXT_C0082".Translate();
            // Joins the four dimmer outputs with "|", e.g. 100, 50, 0 and 0 give "100|50|0|0".
            lblDimmer.Text = string.Format("{0}|{1}|{2}|{3}",scheduler.DimmerOut1.ToString(),scheduler.DimmerOut2.ToString(),
            scheduler.DimmerOut3.ToString(),scheduler.DimmerOut4.ToString());
            TimeSpan start = scheduler.StartTime;
            TimeSpan end = scheduler.EndTime;
            // The pickers take the scheduler's TimeSpan values directly, without reformatting.
            TimeStart.Time = start;
            TimeEnd.Time = end;
            lblTitleEnd.Text = "TXT_SLOT_END".Translate();
            lblTitleStart.Text = "TXT_SLOT_START".Translate();
            lblWhere.Text = "TXT_OWNER_SCHEDULERS".Translate();
            lblTitleScene.Text = "TXT_SLOT_SCENE".Translate();
            lblTitleDynamicScene.Text = "TXT_SLOT_SCENE_DYNAMIC".Translate();
            ProgressIndicator.Hide();
        }
        #endregion
    }
}
