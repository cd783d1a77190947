/*
 * Tests the gateway's circadian cycle and scheduler pages end to end. The simulated phone taps
 * through the app while a shared GatewayFixture stands in for the gateway, whose files the tests
 * seed with gw.Write and check with gw.Read. Each test resets the fixture, calls Boot to build a
 * network with the mini gateway and the lamp Kitchen pointed at the fixture's SSH port and MQTT
 * topics, opens a page through Open, and drives it with Do and Until, which poll the screen until
 * an expected text appears. Some tests also bind a lamp to a simulated BLE node with Simulated,
 * and read private page fields to touch the drawing canvas at computed points.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Draderex.Tests
{
    /// <summary>
    /// Circadian cycles and schedules on the gateway: the circadian and scheduler pages
    /// against the gateway stand-in over MQTT and SSH.
    /// </summary>
    public class GatewayTests : IClassFixture<GatewayFixture>, IDisposable
    {
        /// <summary>
        /// A one-day cycle file as the gateway holds it, with fields separated by "|": template
        /// 001, day 03-05, cycle id G and range 2500-6500, followed by its slots; tests write it
        /// under circadian/001/03-05.txt.
        /// </summary>
        const string Cycle = "!#circadia|001|03-05|G|2500-6500|#d08:00a08:01z000d100b0125#d09:00a09:01z000d100b0375#!";
        /// <summary>
        /// Every test of the class shares this fixture, so the constructor resets it.
        /// </summary>
        readonly GatewayFixture gw;
        /// <summary>
        /// Boot sets this field, and Dispose uses it.
        /// </summary>
        Phone phone;

        public GatewayTests(GatewayFixture fixture)
        {
            gw = fixture;
            // xUnit builds a new instance for each test but shares the fixture, so the reset drops
            // files and state left by an earlier test.
            gw.Reset();
        }

        /// <summary>
        /// Leaves the page first, so that it lets go of the MQTT service and the app's events
        /// (OnDisappearing), as on a phone, before the next test boots the app again.
        /// </summary>
        public void Dispose()
        {
            // Page changes must run on the main thread; the one-second wait lets the swap and
            // OnDisappearing happen before the phone is disposed.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => App.MasterDetailPage.Detail = new Xamarin.Forms.ContentPage());
            phone.Do("wait 1");
            phone.Dispose();
        }

        /// <summary>
        /// A local user with network "Home" holding the mini gateway (at 127.0.0.2) and one lamp
        /// (001A), made a standard user known to the cloud, whose menu has the gateway pages; the
        /// gateway settings point at the fixture's gateway.
        /// </summary>
        void Boot()
        {
            phone = Phone.OnRadio();
            // Onboarding: basic mode, the network name Home, then two confirmations.
            phone.Do("tap lblBasic");
            phone.Do("wait 1");
            phone.Do("type txtInputEntry Home");
            phone.Do("tap BoxImgOk");
            phone.Do("wait 1");
            phone.Do("tap BoxImgOk");
            phone.Do("wait 1");
            // The app reaches the fixture's gateway at this address on the fixture's SSH port;
            // each receive topic is the matching send topic with "rx/" appended.
            App.Settings.IPAddressNewGateway = "127.0.0.2";
            App.Settings.SshPortGw = gw.SshPort;
            App.Settings.strTopicMqttCircadianTx = gw.CircadianTx;
            App.Settings.strTopicMqttCircadianRx = gw.CircadianTx + "rx/";
            App.Settings.strTopicMqttSchedulerTx = gw.SchedulerTx;
            App.Settings.strTopicMqttSchedulerRx = gw.SchedulerTx + "rx/";
            // MGW is added first and Kitchen second, and tests rely on this order when they index
            // ListNwkLamps[0] for the gateway and [1] for Kitchen.
            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Add(Lamp("MGW", "BLL MGW D0:4B:11:00:00:09", "0000", "127.0.0.2"));
            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Add(Lamp("Kitchen", "BLL*LV4 D0:4B:11:00:00:01", "001A", ""));
            // A standard user known to the cloud gets the gateway pages in the menu.
            App.CurrentUser.Usertype = AppUser.Typeusr.Standard;
            App.CurrentUser.RemoteExists = true;
            App.Settings.isUserChanged = true;
        }

        /// <summary>
        /// Opens the page of the menu entry, as tapping it does; returns once the gateway's state
        /// is shown.
        /// </summary>
        string Open(Type page)
        {
            // Finds the one menu sample whose page type matches; Single throws when none or
            // several match.
            Sample sample = SamplesDefinition.SamplesGroupedByCategory.SelectMany(g => g).Single(s => s.PageType == page);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => App.MasterDetailPage.Detail = NavigationPageHelper.Create((Xamarin.Forms.Page)Activator.CreateInstance(sample.PageType)));
            // The status label of either page ends in " circadian" or " scheduler", so its text
            // shows that the gateway's state has been loaded.
            return Until(s => s.Contains(" circadian\"") || s.Contains(" scheduler\""));
        }

        /// <summary>Runs a command, then lets time pass until the screen shows what it expects.</summary>
        string Do(string command, string expect)
        {
            phone.Do(command);
            return Until(s => s.Contains(expect));
        }

        /// <summary>
        /// Lets time pass until the screen is done, with no loading popup on top; the screen.
        /// Fails after 20 s, so that a step that never comes stops the test there.
        /// </summary>
        string Until(Func<string, bool> done)
        {
            string screen = phone.Screen;
            // Waits half a second at a time, up to 40 times (20 s), while a loading popup is on
            // top or the condition is not met.
            for (int i = 0; i < 40 && (screen.StartsWith("== LoadingPopupPage") || !done(screen)); i++)
                screen = phone.Do("wait 0.5");
            // The condition is checked again after the loop, so a timeout throws with the last
            // screen in the message instead of returning that screen.
            if (screen.StartsWith("== LoadingPopupPage") || !done(screen))
                throw new Xunit.Sdk.XunitException("never done:\n" + screen);
            return screen;
        }

        /// <summary>
        /// Builds a lamp with one W driver at the given address; the ip is empty for the lamp that
        /// has no network address.
        /// </summary>
        static LampDetails Lamp(string name, string sname, string address, string ip)
        {
            var lamp = new LampDetails { IdLamp = Guid.NewGuid().ToString(), LampName = name, Title = name, DCHPIpAddress = ip };
            lamp.ListLampDrivers.Add(new LampDriverDetails { BllSName = sname, BllAddress = address, BllDeviceType = "W" });
            return lamp;
        }

        static CircadianCycle LocalCycle(string id)
        {
            // Only the name, id and network are set; the template id and days come from the
            // gateway when the list page loads, as A1 checks.
            var cycle = new CircadianCycle { CircadianName = "Office", IDCircardian = id, IDNetwork = App.CurrentConfiguration.IDNetwork };
            App.CurrentConfiguration.ListCircadianCycles.Add(cycle);
            return cycle;
        }

        [Fact]
        public void A1_ViewShowsTheGatewayCyclesAndState()
        {
            // The file's cycle id G matches the local cycle made below, so the page links the two.
            gw.Write("circadian/001/03-05.txt", Cycle);
            Boot();
            var cycle = LocalCycle("G");
            var screen = Open(typeof(CircadianConfigurationListPage));

            Assert.Contains("Label \"Office\"", screen);
            Assert.Contains("Label lblCircadianStatus \"Disable circadian\"", screen);
            // IDTemplate and DateList were empty on the local cycle and are filled from the
            // template and day of the gateway file.
            Assert.Equal("001", cycle.IDTemplate);
            Assert.Equal(new[] { "03-05" }, cycle.DateList);
        }

        [Fact]
        public void A7_StatusTapStopsCircadianOnTheGateway()
        {
            Boot();
            LocalCycle("G");
            Open(typeof(CircadianConfigurationListPage));
            Do("tap boxSchedulerStatus", "CONFIRM");
            var screen = Do("tap CONFIRM", "\"Enable circadian\"");

            // Stopping circadian writes "0" to the gateway's state file.
            Assert.Equal("0", gw.Read("circadian/state.txt"));
            Assert.Contains("Label lblCircadianStatus \"Enable circadian\"", screen);
        }

        [Fact]
        public void A7_AGatewayThatDoesNotAnswerIsAConnectionError()
        {
            Boot();
            // Sends on a topic the fixture does not answer.
            App.Settings.strTopicMqttCircadianTx = gw.CircadianTx + "unanswered/";
            LocalCycle("G");
            // Opens the page directly instead of through Open, whose wait for the status label
            // would never end here.
            var sample = SamplesDefinition.SamplesGroupedByCategory.SelectMany(g => g).Single(s => s.PageType == typeof(CircadianConfigurationListPage));
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => App.MasterDetailPage.Detail = NavigationPageHelper.Create((Xamarin.Forms.Page)Activator.CreateInstance(sample.PageType)));

            Assert.Contains("Label lblMsgError \"Cannot connect to the gateway.\"", Until(s => s.Contains("lblMsgError")));
        }

        /// <summary>After a status change, a delete deletes (the status flag is cleared).</summary>
        [Fact]
        public void A5_DeleteAfterStatusChangeRemovesTheCycleFromGatewayAndList()
        {
            gw.Write("circadian/001/03-05.txt", Cycle);
            Boot();
            LocalCycle("G");
            Open(typeof(CircadianConfigurationListPage));
            // The status change comes first, so the delete that follows must still remove the
            // cycle.
            Do("tap boxSchedulerStatus", "CONFIRM");
            Do("tap CONFIRM", "\"Enable circadian\"");
            Do("tap BoxDelete", "CONFIRM");
            var screen = Do("tap CONFIRM", "Circadian cycle deleted.");

            Assert.Contains("Circadian cycle deleted.", screen);
            Assert.Null(gw.Read("circadian/001/03-05.txt"));
            // The stop made before the delete still holds.
            Assert.Equal("0", gw.Read("circadian/state.txt"));
            Assert.Empty(App.CurrentConfiguration.ListCircadianCycles);
        }

        [Fact]
        public void A2_NewCycleGoesToTheGatewayDayByDay()
        {
            Boot();
            Open(typeof(CircadianConfigurationListPage));
            // Creating a cycle: its name, the whole network, a range ending at 6600, then its
            // days.
            Do("tap BoxRight", "txtInputEntry");
            phone.Do("type txtInputEntry Office");
            Do("tap BoxImgOk", "== CircadianSettingsPage");
            Do("tap BoxView_GridWhere", "Whole network");
            Do("tap Whole network", "lblWhere");
            Do("tap BoxView_GridTCRange", "txtInputEntry2");
            phone.Do("type txtInputEntry2 6600");
            Do("tap BoxImgOk", "lblTCRange");
            Do("tap BoxView_SelectDays", "btnConfirm");
            // Picks 5 March of this year, then days 6 and 7 of the same month; the screen shows
            // the three picked days in brackets and day 8 without.
            phone.Do("pick calendar " + DateTime.Today.Year + "-03-05");
            phone.Do("pick calendar 6");
            Assert.Contains("[5] [6] [7] 8", phone.Do("pick calendar 7"));
            Do("tap btnConfirm", "== CircadianSettingsPage");
            Do("tap BoxRight", "Save circadian cycle");
            Assert.Contains("Data sent to the gateway.", Do("tap Save circadian cycle", "== AlertPopup"));
            // Saved again after the alert is closed with Back: still one cycle.
            Do("back", "== CircadianSettingsPage");
            Do("tap BoxRight", "Save circadian cycle");
            Assert.Contains("Data sent to the gateway.", Do("tap Save circadian cycle", "== AlertPopup"));
            var screen = Do("tap BoxOk", "== CircadianConfigurationListPage");

            // Single throws if either of the two saves added a second Office cycle.
            var cycle = App.CurrentConfiguration.ListCircadianCycles.Single(c => c.CircadianName == "Office");
            // Each day gets its own file in the template's folder, and the files differ only in
            // the day field.
            foreach (string day in new[] { "03-05", "03-06", "03-07" })
                Assert.Equal("!#circadia|001|" + day + "|" + cycle.IDCircardian + "|2500-6600|" + DefaultSlots, gw.Read("circadian/001/" + day + ".txt"));
            Assert.Equal("001", cycle.IDTemplate);
            Assert.Equal(new[] { "03-05", "03-06", "03-07" }, cycle.DateList);
            Assert.Contains("Label \"Office\"", screen);
        }

        /// <summary>
        /// The default 12 slots on the whole network in 2500-6600 K, whose blue values do not
        /// divide evenly (3000 K gives 121.95..., sent as 0122).
        /// </summary>
        const string DefaultSlots = "#d08:00a08:01z000d100b0122#d09:00a09:01z000d100b0366#d10:00a10:01z000d100b0488#d11:00a11:01z000d100b0610#d12:00a12:01z000d100b0732#d13:00a13:01z000d100b0976#d14:00a14:01z000d100b0854#d15:00a15:01z000d100b0732#d16:00a16:01z000d100b0610#d17:00a17:01z000d100b0366#d18:00a18:01z000d100b0122#d19:00a19:01z000d100b0000#!";

        /// <summary>The gateway has 54 template ids (001-054): a 55th cycle is refused.</summary>
        [Fact]
        public void A2_NoCycleBeyondTheGatewayTemplateIds()
        {
            Boot();
            // Uses up every template id: i from 0 to 53 gives "001" to "054" through the D3
            // format.
            for (int i = 0; i < 54; i++)
                LocalCycle("C" + i).IDTemplate = (i + 1).ToString("D3");
            Open(typeof(CircadianConfigurationListPage));

            // The add button answers with an alert and never opens the name input.
            Assert.Contains("Label lblMessage \"", Do("tap BoxRight", "== AlertPopup"));
            Assert.DoesNotContain("InputPopup", phone.Screen);
        }

        /// <summary>Editing resends the kept days and removes the unselected ones.</summary>
        [Fact]
        public void A3_EditResendsKeptDaysAndRemovesTheOthers()
        {
            gw.Write("circadian/001/03-05.txt", Cycle);
            gw.Write("circadian/001/03-06.txt", Cycle.Replace("03-05", "03-06"));
            gw.Write("circadian/001/03-07.txt", Cycle.Replace("03-05", "03-07"));
            Boot();
            LocalCycle("G");
            Open(typeof(CircadianConfigurationListPage));
            Do("tap Office", "== CircadianSettingsPage");
            Do("tap BoxView_SelectDays", "btnConfirm");
            // 03-06 was already selected, so picking it again removes it, leaving 03-05 and 03-07.
            phone.Do("pick calendar " + DateTime.Today.Year + "-03-06");
            Do("tap btnConfirm", "== CircadianSettingsPage");
            Do("tap BoxRight", "Save circadian cycle");
            Assert.Contains("Data sent to the gateway.", Do("tap Save circadian cycle", "== AlertPopup"));

            // The removed day's file is deleted, and the kept days are rewritten unchanged.
            Assert.Null(gw.Read("circadian/001/03-06.txt"));
            Assert.Equal(Cycle, gw.Read("circadian/001/03-05.txt"));
            Assert.Equal(Cycle.Replace("03-05", "03-07"), gw.Read("circadian/001/03-07.txt"));
        }

        /// <summary>
        /// A cycle on a lamp since removed from the network: its save closes the loading popup
        /// and says so, and the gateway keeps the cycle until another destination is saved.
        /// </summary>
        [Fact]
        public void A3_SaveOfACycleOnARemovedLampSaysSo()
        {
            // The gateway's copy differs from Cycle in its z field, so the later asserts show
            // whether a save rewrote it.
            gw.Write("circadian/001/03-05.txt", Cycle.Replace("z000", "z126"));
            Boot();
            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.RemoveAll(l => l.LampName == "Kitchen");
            LocalCycle("G");
            Open(typeof(CircadianConfigurationListPage));
            Do("tap Office", "== CircadianSettingsPage");
            Do("tap BoxRight", "Save circadian cycle");
            Assert.Contains("Error saving the data. Check the fields.", Do("tap Save circadian cycle", "== AlertPopup"));
            Do("tap BoxOk", "== CircadianSettingsPage");
            // The failed save left the gateway's file as it was.
            Assert.Equal(Cycle.Replace("z000", "z126"), gw.Read("circadian/001/03-05.txt"));
            // Another destination then saves.
            Do("tap BoxView_GridWhere", "Whole network");
            Do("tap Whole network", "lblWhere");
            Do("tap BoxRight", "Save circadian cycle");
            Assert.Contains("Data sent to the gateway.", Do("tap Save circadian cycle", "== AlertPopup"));
            // With the whole network as destination, the saved file equals Cycle, whose z field is
            // z000.
            Assert.Equal(Cycle, gw.Read("circadian/001/03-05.txt"));
        }

        [Fact]
        public void A6_RenameKeepsTheCycleUnderItsNewName()
        {
            Boot();
            LocalCycle("G");
            Open(typeof(CircadianConfigurationListPage));
            Do("tap BoxOptions", "Rename circadian cycle");
            Do("tap Rename circadian cycle", "txtInputEntry");
            phone.Do("type txtInputEntry Lab");
            var screen = Do("tap BoxImgOk", "Label \"Lab\"");

            Assert.Contains("Label \"Lab\"", screen);
            Assert.Equal("Lab", App.CurrentConfiguration.ListCircadianCycles.Single().CircadianName);
        }

        /// <summary>
        /// Two Monday rules (calendar 1), each ending with its id in brackets; B1 shows them as an
        /// 18:30 rule on the whole network at 50% and a Kitchen rule at 20%.
        /// </summary>
        const string Calendar = "!#calendar:1#d18:30a18:31z000d050[11111111-1111-1111-1111-111111111111]#d20:00a20:01z126D020[22222222-2222-2222-2222-222222222222]#!|";

        /// <summary>The scheduler page on Monday's rules.</summary>
        string OpenMonday()
        {
            Open(typeof(SchedulesListPage));
            return ShowDay(0, "Monday");
        }

        /// <summary>Picks the day in the day menu (by place: today's reads "name ◄") and waits for its rules.</summary>
        string ShowDay(int index, string name)
        {
            Do("tap btnDaySelected", "SELECT DAY");
            phone.Do("pick listViewOptionsMenu " + index);
            // Matches only the start of the day button's text, so a name followed by the today
            // marker still counts.
            return Until(s => s.StartsWith("== SchedulesListPage") && s.Contains("btnDaySelected \"" + name));
        }

        [Fact]
        public void B1_ViewShowsTheDayRulesAndSchedulerState()
        {
            gw.Write("calendar.txt", Calendar);
            Boot();
            var screen = OpenMonday();

            Assert.Contains("Label lblSchedulerStatus \"Disable scheduler\"", screen);
            // Both rules of the seeded Monday calendar are listed.
            Assert.Contains("ListView ListSchedulerSlots (2 items)", screen);
            Assert.Contains("Label \"18:30\" | Label \"WHERE\" | Label \"Whole network\" | Label \"EFFECT\" | Label \"50%\"", screen);
            Assert.Contains("Label \"Single lamp: Kitchen\" | Label \"EFFECT\" | Label \"20%\" | Image btnDelete (delete.png) | BoxView BoxDelete * | Image btnEnableDisable (scheduler_enable.png)", screen);
        }

        /// <summary>B2's first steps: a new rule at 18:30 on the days' switches, for the lamp Kitchen, up to its effect picker.</summary>
        void NewRuleOnKitchenAt1830(params string[] days)
        {
            Open(typeof(SchedulesListPage));
            Do("tap btnAddSlot", "== ScheduleSettingsPage");
            Do("tap BoxView_GridWhen", "entTimeStart");
            phone.Do("type entTimeStart 18:30");
            // Each name is a day switch on the time page, toggled on.
            foreach (string day in days)
                phone.Do("toggle " + day);
            Do("tap btnSave", "lblWhen");
            Do("tap BoxView_GridWhere", "Single lamp");
            Do("tap Single lamp", "== SlotSchedulerDestinationPage");
            Do("tap btnAdd", "== SelectionSingleDeviceListPage");
            Do("tap Kitchen", "imgChecked");
            Do("tap BoxLeft", "== SlotSchedulerDestinationPage");
            Do("tap BoxLeft", "imgEditWhat");
            Do("tap BoxView_GridWhat", "pickEffect");
        }

        /// <summary>B2 with B4: the dimmer level is picked live on the lamp (over BLE).</summary>
        [Fact]
        public void B2_B4_NewRuleWithALevelSetOnTheLampGoesToTheGatewayCalendar()
        {
            Boot();
            // Binds Kitchen to a simulated node so that the lamp control page can reach it over
            // BLE.
            var node = Simulated("Kitchen", "BLL 2GO D0:4B:11:00:00:01", "001A", "0011");
            NewRuleOnKitchenAt1830("swMonday", "swWednesday");
            Do("pick pickEffect 0", "btnLampControl");
            Do("tap btnLampControl", "== ScheduleLampControlPage");
            // The ring can be used only after the page has connected to the node.
            Until(s => node.IsConnected);
            RingBottom();
            Assert.Contains("Entry entDimmer [0 - 100 %] = 51", Do("tap btnConfirmScene", "== ScheduleWhatPage"));
            Do("tap btnSave", "lblWhat");
            Assert.Contains("Data sent to the gateway.", Do("tap BoxRight", "== AlertPopup"));
            // Closing the alert returns to the list, which is then switched to Wednesday to show
            // the new rule.
            Do("tap BoxOk", "== SchedulesListPage");
            var screen = ShowDay(2, "Wednesday");

            // The 51% level was sent live to the node while the ring was touched.
            Assert.Equal("00510", node.Register(106));
            // The rule is written once for each picked day, calendar 1 for Monday and calendar 3
            // for Wednesday, each with a new id.
            Assert.Matches(@"^!#calendar:1#d18:30a18:31z126d051\[[-0-9a-f]{36}\]#!\|!#calendar:3#d18:30a18:31z126d051\[[-0-9a-f]{36}\]#!\|$", gw.Read("calendar.txt"));
            Assert.Contains("Label \"18:30\" | Label \"WHERE\" | Label \"Single lamp: Kitchen\" | Label \"EFFECT\" | Label \"51%\"", screen);
        }

        /// <summary>
        /// B2 with a dynamic scene: back from What, the new rule asks for its end time, and the
        /// scene's closing slot follows the end picked.
        /// </summary>
        [Fact]
        public void B2_NewDynamicSceneRuleAsksForItsEndTime()
        {
            Boot();
            // Kitchen is lamp index 1 from Boot; its driver gets one dynamic scene for the effect
            // picker to offer.
            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[1].ListLampDrivers[0].ListDriverDynamicScenes.Add(new DynamicScene(1, "Party#11#15#0#50#0#1#001A#Kitchen"));
            NewRuleOnKitchenAt1830("swMonday");
            Do("pick pickEffect 3", "pickDynamicScene");
            phone.Do("pick pickDynamicScene 0");
            Do("tap btnSave", "Do you want to set an end time?");
            Do("tap CONFIRM", "== TimePickerPopup");
            // The time picker has no text command, so it is taken by name from the top popup and
            // set on the main thread.
            var picker = (Xamarin.Forms.TimePicker)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Last().FindByName("Timer");
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => picker.Time = new TimeSpan(19, 30, 0));
            Do("tap BoxOk", "End time 19:30");
            Assert.Contains("Data sent to the gateway.", Do("tap BoxRight", "== AlertPopup"));

            // The rule runs from 18:30 to the picked 19:30, and its closing slot follows one
            // minute after the end, at 19:31.
            Assert.Matches(@"^!#calendar:1#d18:30a19:30z126a000\[[-0-9a-f]{36}\]#d19:31a19:32z126a002\[[-0-9a-f]{36}\]#!\|$", gw.Read("calendar.txt"));
        }

        /// <summary>
        /// A finger pressed and released at the bottom of the lamp page's ring (half way round:
        /// 51 %), then the page's command timer runs.
        /// </summary>
        void RingBottom()
        {
            // The lamp control page is the last modal page; its custom control and canvas are
            // private fields, read by reflection.
            var page = App.Current.MainPage.Navigation.ModalStack.Last();
            var control = ((System.Collections.IList)Field(page, "lstCustomControls"))[0];
            var outer = ((EllipseDrawingFigure)Field(control, "ElipseExtBorder")).Rectangle;
            var inner = ((EllipseDrawingFigure)Field(control, "ElipseIntControl")).Rectangle;
            var canvas = (SkiaSharp.Views.Forms.SKCanvasView)Field(page, "canvasView");
            // scale converts canvas pixels to view units. The radius is the mean of the outer and
            // inner radii, so the touch lands midway across the ring: widths of 200 and 100 give
            // 75.
            double scale = canvas.Width / canvas.CanvasSize.Width, radius = (outer.Width + inner.Width) / 4;
            // A point that far below the centre is the bottom of the ring, since y grows downward.
            string at = $" {outer.MidX * scale:0.##} {(outer.MidY + radius) * scale:0.##}";
            // The same point is pressed, moved twice and released, like a finger held still.
            foreach (string touch in new[] { "pressed", "moved", "moved", "released" })
                phone.Do("touch canvasView " + touch + at);
            // Gives the page's command timer time to run.
            phone.Do("wait 2");
        }

        [Fact]
        public void B3_EditMovesTheRuleOnTheGateway()
        {
            gw.Write("calendar.txt", Calendar);
            Boot();
            OpenMonday();
            Do("tap 18:30", "== ScheduleSettingsPage");
            Do("tap BoxView_GridWhen", "entTimeStart");
            phone.Do("type entTimeStart 19:45");
            Do("tap btnSave", "Time 19:45");
            Assert.Contains("Data sent to the gateway.", Do("tap BoxRight", "== AlertPopup"));

            // The edited rule is removed from its old place and appended after the other rule,
            // with a new id.
            Assert.Matches(@"^!#calendar:1#d20:00a20:01z126D020\[22222222-2222-2222-2222-222222222222\]#d19:45a19:46z000d050\[[-0-9a-f]{36}\]#!\|$", gw.Read("calendar.txt"));
        }

        [Fact]
        public void B5_DeleteRuleRewritesTheGatewayCalendar()
        {
            gw.Write("calendar.txt", Calendar);
            Boot();
            OpenMonday();
            Do("tap BoxDelete", "CONFIRM");
            var screen = Do("tap CONFIRM", "(1 items)");

            // Deleting the first Monday rule leaves only the Kitchen rule.
            Assert.Equal("!#calendar:1#d20:00a20:01z126D020[22222222-2222-2222-2222-222222222222]#!|", gw.Read("calendar.txt"));
            Assert.DoesNotContain("18:30", screen);
        }

        [Fact]
        public void B6_RuleTapDisablesItOnTheGateway()
        {
            gw.Write("calendar.txt", Calendar);
            Boot();
            OpenMonday();
            Do("tap BoxEnableDisable", "CONFIRM");
            phone.Do("tap CONFIRM");
            // Polls the gateway file instead of the screen; the condition ignores the screen it is
            // passed.
            Until(s => gw.Read("calendar.txt").Contains("z000D050"));

            // The only change is the letter before 050 turning from d to D.
            Assert.Equal(Calendar.Replace("z000d050", "z000D050"), gw.Read("calendar.txt"));
        }

        [Fact]
        public void B7_StatusTapStopsTheScheduler()
        {
            Boot();
            Open(typeof(SchedulesListPage));
            Do("tap boxSchedulerStatus", "CONFIRM");
            var screen = Do("tap CONFIRM", "\"Enable scheduler\"");

            // Stopping the scheduler writes "0" to its state file.
            Assert.Equal("0", gw.Read("scheduler_state.txt"));
            Assert.Contains("Label lblSchedulerStatus \"Enable scheduler\"", screen);
        }

        [Fact]
        public void B8_DeleteAllErasesTheScheduleFilesOverSsh()
        {
            gw.Write("calendar.txt", Calendar);
            // A holidays file is seeded as well, so the test shows that delete all removes both
            // files over SSH.
            gw.Write("holidays.txt", "!#holidays:20240501#d08:00a08:01z000o001[33333333-3333-3333-3333-333333333333]#!|");
            Boot();
            Open(typeof(SchedulesListPage));
            Do("tap boxDeleteScheduler", "CONFIRM");
            Assert.Contains("Scheduler deleted.", Do("tap CONFIRM", "== AlertPopup"));
            Do("tap BoxOk", "== SchedulesListPage");

            Assert.Null(gw.Read("calendar.txt"));
            Assert.Null(gw.Read("holidays.txt"));
            // The local copy of the schedule is emptied as well.
            Assert.Equal("", App.CurrentConfiguration.NetworkScheduler.ConfigurationString);
        }

        /// <summary>A refused login closes the loading popup, says so, and keeps the cached schedule.</summary>
        [Fact]
        public void B8_FailedLoginKeepsTheScheduleAndSaysSo()
        {
            gw.Write("calendar.txt", Calendar);
            Boot();
            Open(typeof(SchedulesListPage));
            // A wrong gateway password, set after the page has loaded, makes the SSH login of
            // delete all fail.
            App.Settings.PasswordGw = "wrong";
            Do("tap boxDeleteScheduler", "CONFIRM");
            Assert.Contains("Label lblTitle \"Attention\"", Do("tap CONFIRM", "== AlertPopup"));
            Do("tap BoxOk", "== SchedulesListPage");

            // Both the gateway file and the cached schedule keep the seeded calendar.
            Assert.Equal(Calendar, gw.Read("calendar.txt"));
            Assert.Equal(Calendar, App.CurrentConfiguration.NetworkScheduler.ConfigurationString);
        }

        /// <summary>
        /// B9 as a user meets it: the dashboard links the phone to the nearest node of the network,
        /// the mini gateway, whose stored address (127.0.0.3) no longer answers; the scheduler page
        /// then offers the update, which reads the gateway's address over that link and stores it.
        /// </summary>
        [Fact]
        public void B9_UpdateIpStoresTheAddressTheMiniGatewayReports()
        {
            Boot();
            var network = App.CurrentConfiguration;
            // Binds MGW to a simulated node; register 900 is given "HomeW", the first five
            // characters of the SSID stored on the gateway lamp below.
            Simulated("MGW", "BLL MGW D0:4B:11:00:00:09", "0009", "").Registers[900] = "HomeW";
            network.AppBllNetworkDetails.ListNwkLamps[0].SSID = "HomeWiFi";
            network.AppBllNetworkDetails.ListNwkLamps[0].DCHPIpAddress = App.Settings.IPAddressNewGateway = "127.0.0.3";
            network.UpdateConfigurationString();
            App.Settings.SaveCompressionConfigurationFile(network.IDNetwork, network.ConfigurationString).Wait();
            App.Settings.SaveListNetworks();
            phone.Do("tap imgHamburger");
            // Opens the current network's dashboard, which links the phone to a node; the loop
            // below allows up to 20 steps for a connection with the scan ended.
            phone.Do("tap Current network");
            // Refreshed when the first try comes before the boot's scan has ended.
            for (int i = 0; i < 20 && (App.Bluetooth.ConnectedDevice == null || App.Bluetooth.DashboardScanning); i++)
                phone.Do(phone.Screen.Contains("Connection to the device failed") ? "tap BoxRight" : "wait 1");
            Open(typeof(SchedulesListPage));
            // Waits for the update button, which the page offers once the stored address does not
            // answer.
            Do("screen", "btnUpdateIpAddress");
            phone.Do("tap btnUpdateIpAddress");
            // Waits up to 50 s for the update to end with its confirmation.
            for (int i = 0; i < 50 && !phone.Screen.Contains("Configuration saved."); i++)
                phone.Do("wait 1");

            Assert.Equal("127.0.0.2", App.Settings.IPAddressNewGateway);
            Assert.Equal("127.0.0.2", App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].DCHPIpAddress);
            Assert.Contains("<bll:blldhcpipaddress>127.0.0.2<", App.Settings.LoadCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork));
        }
    
        /// <summary>
        /// The lamp is the simulated node of the sample nodes with that name (at that address and
        /// unit, with the app's password and the network's keys).
        /// </summary>
        static Plugin.BLE.Simulation.SimulatedNode Simulated(string lamp, string name, string address, string unit)
        {
            var driver = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Single(l => l.LampName == lamp).ListLampDrivers[0];
            var node = Plugin.BLE.Simulation.SimulatedNodes.Find(name);
            driver.BllSName = node.Name;
            driver.BllAddress = address;
            driver.BllHwPassword = "PASSWORD01";
            driver.BllUnitId = unit;
            driver.BllFwVersion = "112";
            driver.BllCmdType = "0";
            // Uses the same five-character register layout: "001A " and a unit padded with
            // PadRight, so "0011" becomes "0011 ".
            node.Registers[11] = address + " ";
            node.Registers[12] = unit.PadRight(5);
            node.Registers[100] = "PASSW";
            node.Registers[101] = "ORD01";
            typeof(BllNetworkDetails).GetProperties().Where(p => p.Name.StartsWith("BllKey_")).OrderBy(p => int.Parse(p.Name.Substring(7)))
                .Select(p => (string)p.GetValue(App.CurrentConfiguration.AppBllNetworkDetails)).ToArray().CopyTo(node.Keys, 0);
            return node;
        }

        [Fact]
        public void A4_SlotIntensitySetOnTheLampJoinsTheCycle()
        {
            Boot();
            var node = Simulated("Kitchen", "BLL 2GO D0:4B:11:00:00:01", "001A", "0011");
            App.Bluetooth = new Ble(); // as the dashboard left it
            Open(typeof(CircadianConfigurationListPage));
            Do("tap BoxRight", "txtInputEntry");
            phone.Do("type txtInputEntry Office");
            Do("tap BoxImgOk", "== CircadianSettingsPage");
            Do("tap BoxView_GridWhere", "Single lamp");
            Do("tap Single lamp", "Kitchen");
            Do("tap Kitchen", "lblWhere");
            Do("tap BoxView_GridTCRange", "txtInputEntry2");
            // Accepts the offered range unchanged.
            Do("tap BoxImgOk", "lblTCRange");
            Do("tap BoxView_SelectDays", "btnConfirm");
            phone.Do("pick calendar " + DateTime.Today.Year + "-03-05");
            Do("tap btnConfirm", "== CircadianSettingsPage");
            Do("tap BoxRight", "Create new slot");
            Do("tap Create new slot", "entTimeStart");
            phone.Do("type entTimeStart 20:00");
            Do("tap btnIntensityAndTC", "== CircadianIntensityAndTempColorSettingsPage");
            // The page must be connected to the node before the ring touch is sent.
            Until(s => node.IsConnected);
            RingBottom();
            Assert.Contains("Label lblIntensity \"51 %", Do("tap btnConfirmScene", "== CircadianSlotSettingsPage"));
            var screen = Do("tap btnSave", "== CircadianSettingsPage");

            Assert.Equal("00510", node.Register(106));
            // The slot keeps the level as text, with a space before the percent sign.
            Assert.Equal("51 %", App.CircadianToSave.SlotList.Single(x => x.TimeStart == "20:00").LightIntensity);
            // The 12 default slots plus the new one make 13 items.
            Assert.Contains("(13 items)", screen);
        }

        /// <summary>
        /// A4 with a tap (no drag) a quarter along the colour temperature bar: the slot takes the
        /// tapped temperature, not the one the bar showed before.
        /// </summary>
        [Fact]
        public void A4_TappedTemperatureJoinsTheSlot()
        {
            Boot();
            var node = Simulated("Kitchen", "BLL 2GO D0:4B:11:00:00:01", "001A", "0011");
            App.Bluetooth = new Ble();
            Open(typeof(CircadianConfigurationListPage));
            Do("tap BoxRight", "txtInputEntry");
            phone.Do("type txtInputEntry Office");
            Do("tap BoxImgOk", "== CircadianSettingsPage");
            Do("tap BoxView_GridWhere", "Single lamp");
            Do("tap Single lamp", "Kitchen");
            Do("tap Kitchen", "lblWhere");
            Do("tap BoxView_GridTCRange", "txtInputEntry2");
            Do("tap BoxImgOk", "lblTCRange");
            Do("tap BoxView_SelectDays", "btnConfirm");
            phone.Do("pick calendar " + DateTime.Today.Year + "-03-05");
            Do("tap btnConfirm", "== CircadianSettingsPage");
            Do("tap BoxRight", "Create new slot");
            Do("tap Create new slot", "entTimeStart");
            phone.Do("type entTimeStart 20:00");
            Do("tap btnIntensityAndTC", "== CircadianIntensityAndTempColorSettingsPage");
            Until(s => node.IsConnected);
            RingBottom();
            var page = App.Current.MainPage.Navigation.ModalStack.Last();
            // rectTWBorder is the colour temperature bar; the tap lands a quarter of its width
            // from the left edge, at its vertical middle.
            var bar = (SkiaSharp.SKRect)Field(((System.Collections.IList)Field(page, "lstCustomControls"))[0], "rectTWBorder");
            var canvas = (SkiaSharp.Views.Forms.SKCanvasView)Field(page, "canvasView");
            double scale = canvas.Width / canvas.CanvasSize.Width;
            string at = $" {(bar.Left + bar.Width / 4) * scale:0.##} {bar.MidY * scale:0.##}";
            // Only pressed and released are sent, with no move, so the touch is a plain tap.
            phone.Do("touch canvasView pressed" + at);
            phone.Do("touch canvasView released" + at);
            phone.Do("wait 2");
            Do("tap btnConfirmScene", "== CircadianSlotSettingsPage");
            Do("tap btnSave", "== CircadianSettingsPage");

            Assert.Equal("750", App.CircadianToSave.SlotList.Single(x => x.TimeStart == "20:00").BlueChannelValue);
        }

        /// <summary>
        /// Reads an instance field by name, public or not; GetField searches only the runtime type,
        /// so a private field declared in a base class is not found.
        /// </summary>
        static object Field(object owner, string name) =>
            owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
    }
}
