/*
 * Holds the app's shared state in static fields, builds it at startup and delivers completion
 * events to listeners. The constructor calls InitApplication, which creates the settings and user
 * objects, fills the device and icon catalogs and the default scene lists, and then loads networks
 * or checks the cloud account only for a logged-in user. The start page is picked afterwards from
 * that loaded user. RaiseEvent passes an EndOperationEventArgs to the EndOperation handlers on the
 * main thread, or parks it and starts a one-second retry timer when no handler is attached. Two
 * helpers map a screen pixel size to an iOS model and a four-character hex string to an integer.
 */
using Plugin.BLE.Abstractions.Contracts;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Draderex
{
    public partial class App : Application
    {
        /// <summary>
        /// Set in the constructor to the same object as MainPage, after a cast, so other code can
        /// reach the master/detail page through it.
        /// </summary>
        public static MasterDetailPage MasterDetailPage;

        //Screen Size
        public static Int32 ScreenHeight { get; set; }
        public static Int32 ScreenWidth { get; set; }
        public static Single ScreenDensity { get; set; }
        /// <summary>
        /// Compares the stored pixel size against six height/width pairs, each accepted in both
        /// orientations, and returns Iphone_X on any match. For example, ScreenWidth 2436 with
        /// ScreenHeight 1125 matches the first pair. Any other size gives Default, including the
        /// zero defaults before the screen size is assigned.
        /// </summary>
        public static ModelsIos IosModel
        {
            get
            {
                if ((ScreenHeight == 2436 && ScreenWidth == 1125) || (ScreenWidth == 2436 && ScreenHeight == 1125))
                {
                    return ModelsIos.Iphone_X;
                }
                if ((ScreenHeight == 1792 && ScreenWidth == 828) || (ScreenWidth == 1792 && ScreenHeight == 828))
                {
                    return ModelsIos.Iphone_X;
                }
                if ((ScreenHeight == 2688 && ScreenWidth == 1242) || (ScreenWidth == 2688 && ScreenHeight == 1242))
                {
                    return ModelsIos.Iphone_X;
                }
                if ((ScreenHeight == 2532 && ScreenWidth == 1170) || (ScreenWidth == 2532 && ScreenHeight == 1170))
                {
                    return ModelsIos.Iphone_X;
                }
                if ((ScreenHeight == 2340 && ScreenWidth == 1080) || (ScreenWidth == 2340 && ScreenHeight == 1080))
                {
                    return ModelsIos.Iphone_X;
                }
                if ((ScreenHeight == 2778 && ScreenWidth == 1284) || (ScreenWidth == 2778 && ScreenHeight == 1284))
                {
                    return ModelsIos.Iphone_X;
                }

                return ModelsIos.Default;
            }
        }

        //Camera Function
        public static Camera MyCamera;
        public static String destinationPath;

        //utiile per il popup dello scansione automatica alla prima apertura
        public static Boolean FirstPageAppearing;
        public static Boolean refreshmenu;
        //end

        //customization on pairing
        public const Int32 MAX_PUSH_BUTTON = 3;
        public const Int32 TABLE_COMMAND_LENGTH = 5;
        /// <summary>
        /// Built in InitApplication with MAX_PUSH_BUTTON as its only argument.
        /// </summary>
        public static SwitchBll BllSwitch;
        //end

        //Variabili specifiche dell'APP
        public static Ble Bluetooth;
        public static NetworkInfo CurrentConfiguration; //configurazione impianto
        public static AppUser CurrentUser; //utente corrente
        public static GlobalSettings Settings; //configurazioni globali (recenti, scenari, impianti salvati)
        public static WsCentral Ws; //
        public static CustomCompression Compression;
        public static lstNetworkinfo Networks; //lista network trovati
        public static CatalogDevices BrandDevices;
        public static CatalogIcons BrandIcons;
        public static List<Object> lstItemsSelected; //lista device selezionati
        public static Group GroupSelected;
        public static DetailPageRequestOnRoot pageOnRoot;
        public static sshManager SshManager;//Se != null canale aperto
        public static ScreenManager _ScreenManager; //gestisce la pagina a video in caso di back o altro;
        public static List<NewsChannel> Channels;
        public static SlotScheduler NewSlotScheduler;
        public static Boolean EnabledLog;


        public static InterfaceMQTT MqttService;
        #region MASTERTIMER
        /// <summary>
        /// Names of the callers that want the one-second timer, created lazily by StartTimer. While
        /// it holds any name, CheckTimerEnd returns true, so every running timer callback that
        /// returns that result keeps repeating.
        /// </summary>
        public static List<String> Timersubscribers;
        #endregion


        #region TENTATIVI
        /// <summary>
        /// Number of ticks a parked event may go without finding an EndOperation handler before
        /// tick_MasterTimerRefresh drops it.
        /// </summary>
        public const Int32 maxattemps = 3;

        #endregion

        #region RELOAD COMMAND
        /// <summary>
        /// Oldest-first queue of relaunchable events raised while no handler was attached. It is
        /// created by InitEvents, which must run before RaiseEvent tries to queue anything.
        /// </summary>
        public static List<EndOperationEventArgs> standbyEvents;
        #endregion




        //costruttore
        public App()
        {

            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            
            InitializeComponent();
            
            // Must run before GetMainPage, which reads CurrentUser to choose the start page.
            InitApplication();

            refreshmenu = true;
            MainPage = GetMainPage();
            MainPage.SetValue(NavigationPage.BarTextColorProperty, Color.White);
            // The cast requires the RootPage returned by GetMainPage to be a MasterDetailPage;
            // otherwise it throws here.
            MasterDetailPage = (MasterDetailPage)MainPage;

            NavigationPage.SetHasNavigationBar(this, false);

        }

        //inizializzazione dati dell'app
        public void InitApplication()
        {
            // Any exception silently ends initialization at the failing step. Later catalogs,
            // scene lists or BllSwitch are then left unset while the constructor carries on to
            // build the main page.
            try
            {
                pageOnRoot = DetailPageRequestOnRoot.SimpleLogin;
                CurrentConfiguration = new NetworkInfo();
                Networks = new lstNetworkinfo();
                CurrentUser = new AppUser();
                Settings = new GlobalSettings();
                Ws = new WsCentral();
                Compression = new CustomCompression(DependencyService.Get<ICustomCompression>());
                lstItemsSelected = new List<object>();

                // Replaces the AppUser created above with the one loaded from stored credentials,
                // so Settings has to exist before this line.
                CurrentUser = Settings.LoadCredentials("");
                Settings.LoadGatewayConfiguration();

                //catalogo dispositivi
                BrandDevices = new CatalogDevices();
                // Each entry gives a display name, a type label, the list and dashboard image
                // files, a flag, a code string, the value 1 and a second flag. Some codes are
                // shared by more than one name.
                BrandDevices.AddDevice("LV RGBW 500", AppResources.txtType_RGBW, "suspension_rgb.png", "suspension_rgb_dashboard.png", true, "BLL LV4", 1, false);
                BrandDevices.AddDevice("MINI INT 4C", AppResources.txtType_RGBW, "suspension_rgb.png", "suspension_rgb_dashboard.png", true, "BLL MI4", 1, false);
                BrandDevices.AddDevice("BLL 2GO", AppResources.txtType_W, "suspension_white.png", "suspension_white_dashboard.png", true, "BLL 2GO", 1, true);
                BrandDevices.AddDevice("SED DCC 2C", AppResources.txtType_TW, "suspension_white.png", "suspension_white_dashboard.png", true, "BLL LV2", 1, true);
                BrandDevices.AddDevice("LV HR TRACK", AppResources.txtType_W, "suspension_white.png", "suspension_white_dashboard.png", true, "BLL LV1", 1, false);
                BrandDevices.AddDevice("MILANOinTRACK 40 PIR", AppResources.txtType_W, "suspension_white.png", "suspension_white_dashboard.png", true, "BLL SF2", 1, true);
                BrandDevices.AddDevice("MILANOinTRACK 40", AppResources.txtType_W, "suspension_white.png", "suspension_white_dashboard.png", true, "BLL SF1", 1, false);
                BrandDevices.AddDevice("MILANOinTRACK 31 PIR", AppResources.txtType_W, "suspension_white.png", "suspension_white_dashboard.png", true, "BLL SF2", 1, true);
                BrandDevices.AddDevice("MILANOinTRACK 31", AppResources.txtType_W, "suspension_white.png", "suspension_white_dashboard.png", true, "BLL SF1", 1, false);
                BrandDevices.AddDevice("VOLARE", AppResources.txtType_W, "suspension_white.png", "suspension_white_dashboard.png", true, "BLL VOL", 1, false);
                BrandDevices.AddDevice("MAXI JOLLY HC", AppResources.txtType_W, "suspension_white.png", "suspension_white_dashboard.png", true, "BLL MJP", 1, true);
                BrandDevices.AddDevice("MAXI JOLLY", AppResources.txtType_W, "suspension_white.png", "suspension_white_dashboard.png", true, "BLL MJU", 1, true);
                BrandDevices.AddDevice("MAXI JOLLY HC", AppResources.txtType_W, "suspension_white.png", "suspension_white_dashboard.png", true, "BLL MJ", 1, false);
                BrandDevices.AddDevice("DALI INTERFACE", "DALI", "suspension_white.png", "suspension_white_dashboard.png", true, "BLL DA", 1, false);
                BrandDevices.AddDevice("USB DONGLE", "GATEWAY", "sensor.png", "sensor_dashboard.png", false, "BLL GWD", 1, false);
                BrandDevices.AddDevice("BLL WIFI GATEWAY", "GATEWAY", "gateway.png", "gateway_dashboard.png", false, "BLL GTW", 1, false);
                BrandDevices.AddDevice("MINI BLL GATEWAY", "GATEWAY", "gateway_mini.png", "gateway_mini_dashboard.png", false, "BLL MGW", 1, false);
                BrandDevices.AddDevice("PIR DAYLIGHT 18", "SENSOR", "sensor.png", "sensor_dashboard.png", false, "BLL SP1", 1, true);
                BrandDevices.AddDevice("1-10V SENSOR", "SENSOR", "suspension_white.png", "suspension_white_dashboard.png", false, "BLL SN1", 1, true);
                BrandDevices.AddDevice("ACTUATOR 2C", AppResources.txtType_TW, "suspension_white.png", "suspension_white_dashboard.png", true, "BLL RL2", 1, false);
                BrandDevices.AddDevice("SED 4C", AppResources.txtType_RGBW, "suspension_rgb.png", "suspension_rgb_dashboard.png", true, "BLL SE4", 1, false);
                BrandDevices.AddDevice("SWITCH 3P", AppResources.txtType_Switch, "button.png", "button_dashboard.png", false, "BLL PB3", 1, false);

                //catalogo icone
                BrandIcons = new CatalogIcons();
                // Icons are keyed by the numbers 1 to 26. Each has an English name, the list and
                // dashboard image files, and an Italian name.
                BrandIcons.AddIcon(1, "Suspension RGB", "suspension_rgb.png", "suspension_rgb_dashboard.png", "Sospensione RGB");
                BrandIcons.AddIcon(2, "Suspension TW", "suspension_tw.png", "suspension_tw_dashboard.png", "Sospensione TW");
                BrandIcons.AddIcon(3, "Suspension W", "suspension_white.png", "suspension_white_dashboard.png", "Sospensione W");
                BrandIcons.AddIcon(4, "Floor RGB", "floor_rgb.png", "floor_rgb_dashboard.png", "Pavimento RGB");
                BrandIcons.AddIcon(5, "Floor TW", "floor_tw.png", "floor_tw_dashboard.png", "Pavimento TW");
                BrandIcons.AddIcon(6, "Floor W", "floor_white.png", "floor_white_dashboard.png", "Pavimento W");
                BrandIcons.AddIcon(7, "Table RGB", "table_rgb.png", "table_rgb_dashboard.png", "Tavolo RGB");
                BrandIcons.AddIcon(8, "Table TW", "table_tw.png", "table_tw_dashboard.png", "Tavolo TW");
                BrandIcons.AddIcon(9, "Table W", "table_white.png", "table_white_dashboard.png", "Tavolo W");
                BrandIcons.AddIcon(10, "Wall RGB", "wall_rgb.png", "wall_rgb_dashboard.png", "Parete RGB");
                BrandIcons.AddIcon(11, "Wall TW", "wall_tw.png", "wall_tw_dashboard.png", "Parete TW");
                BrandIcons.AddIcon(12, "Wall W", "wall_white.png", "wall_white_dashboard.png", "Parete W");
                BrandIcons.AddIcon(13, "Strip Led RGB", "strip_led_rgb.png", "strip_led_rgb_dashboard.png", "Striscia Led RGB");
                BrandIcons.AddIcon(14, "Strip Led TW", "strip_led_tw.png", "strip_led_tw_dashboard.png", "Striscia Led TW");
                BrandIcons.AddIcon(15, "Strip Led W", "strip_led_white.png", "strip_led_white_dashboard.png", "Striscia Led W");
                BrandIcons.AddIcon(16, "DALI", "dali_interface.png", "dali_interface_dashboard.png", "DALI");
                BrandIcons.AddIcon(17, "Gateway", "gateway.png", "gateway_dashboard.png", "Gateway");
                BrandIcons.AddIcon(18, "Sensor", "sensor.png", "sensor_dashboard.png", "Sensore");
                BrandIcons.AddIcon(19, "Switch", "button.png", "button_dashboard.png", "Interruttore");
                BrandIcons.AddIcon(20, "Mini Gateway", "gateway_mini.png", "gateway_mini_dashboard.png", "Mini Gateway");
                BrandIcons.AddIcon(21, "Spotlight RGB", "spotlight_rgb.png", "spotlight_rgb_dashboard.png", "Faretto RGB");
                BrandIcons.AddIcon(22, "Spotlight TW", "spotlight_tw.png", "spotlight_tw_dashboard.png", "Faretto TW");
                BrandIcons.AddIcon(23, "Spotlight W", "spotlight_white.png", "spotlight_white_dashboard.png", "Faretto W");
                BrandIcons.AddIcon(24, "Recessed RGB", "recessed_rgb.png", "recessed_rgb_dashboard.png", "Incasso RGB");
                BrandIcons.AddIcon(25, "Recessed TW", "recessed_tw.png", "recessed_tw_dashboard.png", "Incasso TW");
                BrandIcons.AddIcon(26, "Recessed W", "recessed_white.png", "recessed_white_dashboard.png", "Incasso W");

                //scene statiche di default (dalla 4 alla 10 uguali per tutti i tipi)
                String[] numberedSceneValues = new String[]
                {
                    "#0#1000#0#0",
                    "#0#0#1000#0",
                    "#0#0#0#1000",
                    "#0#1000#1000#0",
                    "#0#0#1000#1000",
                    "#0#1000#0#1000",
                    "#1000#1000#1000#1000"
                };

                // Each scene is stored as one string: the display name followed by four
                // '#'-separated values from 0 to 1000. For example, scene 1 is the localized scene
                // 1 name plus "#100#1000#0#0".
                DefaultStaticSceneList.Add(new StaticScene(1, AppResources.txtScene_1 + "#100#1000#0#0"));
                DefaultStaticSceneList.Add(new StaticScene(2, AppResources.txtScene_2 + "#500#0#1000#0"));
                DefaultStaticSceneList.Add(new StaticScene(3, AppResources.txtScene_3 + "#1000#0#0#1000"));
                // Scenes 4 to 10 take their values from numberedSceneValues at index number - 4.
                // Scene 4 uses index 0 ("#0#1000#0#0") and scene 10 uses index 6; the name is the
                // static scene label, a space and the number.
                for (int number = 4; number <= 10; number++)
                {
                    DefaultStaticSceneList.Add(new StaticScene(number, AppResources.txtStaticScene + " " + number.ToString() + numberedSceneValues[number - 4]));
                }

                // The W, TW and RGB lists below differ from each other only in scenes 1 to 3;
                // their scenes 4 to 10 repeat the shared table above.
                DefaultNewWStaticSceneList.Add(new StaticScene(1, AppResources.txtScene_1 + "#100#0#0#0"));
                DefaultNewWStaticSceneList.Add(new StaticScene(2, AppResources.txtScene_2 + "#500#0#0#0"));
                DefaultNewWStaticSceneList.Add(new StaticScene(3, AppResources.txtScene_3 + "#1000#0#0#0"));
                for (int number = 4; number <= 10; number++)
                {
                    DefaultNewWStaticSceneList.Add(new StaticScene(number, AppResources.txtStaticScene + " " + number.ToString() + numberedSceneValues[number - 4]));
                }

                DefaultNewTwStaticSceneList.Add(new StaticScene(1, AppResources.txtScene_1 + "#1000#1000#0#0"));
                DefaultNewTwStaticSceneList.Add(new StaticScene(2, AppResources.txtScene_2 + "#1000#1000#1000#500"));
                DefaultNewTwStaticSceneList.Add(new StaticScene(3, AppResources.txtScene_3 + "#1000#0#1000#1000"));
                for (int number = 4; number <= 10; number++)
                {
                    DefaultNewTwStaticSceneList.Add(new StaticScene(number, AppResources.txtStaticScene + " " + number.ToString() + numberedSceneValues[number - 4]));
                }

                DefaultNewRgbStaticSceneList.Add(new StaticScene(1, AppResources.txtScene_1 + "#0#1000#0#0"));
                DefaultNewRgbStaticSceneList.Add(new StaticScene(2, AppResources.txtScene_2 + "#0#0#1000#0"));
                DefaultNewRgbStaticSceneList.Add(new StaticScene(3, AppResources.txtScene_3 + "#0#0#0#1000"));
                for (int number = 4; number <= 10; number++)
                {
                    DefaultNewRgbStaticSceneList.Add(new StaticScene(number, AppResources.txtStaticScene + " " + number.ToString() + numberedSceneValues[number - 4]));
                }

                // Group scenes 1 to 10 all carry the same four values of 1000.
                for (int number = 1; number <= 10; number++)
                {
                    DefaultGroupStaticSceneList.Add(new StaticScene(number, AppResources.txtStaticScene + " " + number.ToString() + "#1000#1000#1000#1000"));
                }

                BllSwitch = new SwitchBll(MAX_PUSH_BUTTON);

                // Network and channel lists are read only for a logged-in user.
                if (CurrentUser.IsLogged)
                {
                    Settings.LoadListNetwork();
                    Settings.LoadListChannels();
                }

                // The cloud check also needs cloud access enabled and a non-empty user name; a
                // fresh Guid identifies this one request.
                if (CurrentUser.CloudEnabled && CurrentUser.Name != "" && CurrentUser.IsLogged)
                {
                    Guid requestId = Guid.NewGuid();
                    Settings.CheckUserCloud(requestId, CurrentUser.Name, CurrentUser.pwd, true, true);
                }
            }
            catch (Exception)
            {

            }
        }

        //App event
        #region EVENTS
        public static event EndOperationHandler EndOperation;
        /// <summary>
        /// Replaces the parked-event queue with an empty one, discarding anything still waiting in
        /// it.
        /// </summary>
        public static void InitEvents()
        {
            standbyEvents = new List<EndOperationEventArgs>();
        }

        /// <summary>
        /// Delivers at once when a handler is attached. Otherwise only relaunchable events are kept
        /// for retry, and the rest are lost. If standbyEvents was never created, the Add throws and
        /// the catch discards the event, although the timer has already been started.
        /// </summary>
        public static void RaiseEvent(Object sender, EndOperationEventArgs e)
        {
            try
            {
                if (EndOperation != null)
                {
                    // Handlers run later on the UI thread. The null-conditional call covers
                    // handlers removed between the check and the dispatch.
                    Device.BeginInvokeOnMainThread(() => EndOperation?.Invoke(sender, e));//la invoco nei delegati
                }
                else if (e.relaunchable)
                {
                    // Registering the "AppEvents" name keeps each tick returning true until the
                    // queue empties.
                    StartTimer(tick_MasterTimerRefresh, "AppEvents");

                    standbyEvents.Add(e);

                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        //START-STOP MASTERTIMER
        #region MASTERTIMER

        public static bool tick_MasterTimerRefresh()
        {

            try
            {

                // Handles one parked event per tick, always the oldest one at index 0.
                if (standbyEvents != null && standbyEvents.Count > 0)
                {
                    var e = standbyEvents[0];

                    if (EndOperation != null)
                    {
                        Device.BeginInvokeOnMainThread(() => EndOperation?.Invoke(null, e));//la invoco nei delegati
                        // Removing the entry right after queueing the dispatch does not affect
                        // delivery, because the lambda already captured e.
                        standbyEvents.RemoveAt(0);
                    }
                    else
                    {
                        // With no handler, the event stays at the head and counts a failed tick.
                        // Once attemps passes maxattemps (3) it is dropped; starting from 0, for
                        // example, the fourth empty tick removes it.
                        e.attemps++;

                        if (e.attemps > maxattemps)
                        {
                            standbyEvents.RemoveAt(0);
                        }
                    }
                }
                else
                {
                    // The queue is empty, so this subscriber is withdrawn and the timer can stop
                    // once no other name is registered.
                    StopTimerForSubscriber("AppEvents");
                }
            }
            catch
            {
                // Any failure in the retry step also withdraws "AppEvents", leaving queued events
                // unhandled until RaiseEvent starts the timer again.
                StopTimerForSubscriber("AppEvents");
            }

            // The result tells Device.StartTimer whether to call again. It stays true while any
            // subscriber remains, including names other than "AppEvents".
            return CheckTimerEnd();
        }

        /// <summary>
        /// Every call starts a new one-second repeating timer with the given callback, even when
        /// the subscriber name is already listed. The name itself is added at most once.
        /// </summary>
        public static void StartTimer(Func<Boolean> callback, String subscribername)
        {
            try
            {
                //occhio a non usare questo timer per operazioni in gui che visualizzano molti dati
                //nella pagina usare per superare l'exception e tornare sulla lista
                Device.StartTimer(new TimeSpan(0, 0, 1), callback);//hours, minutes, seconds
                
                if (Timersubscribers == null)
                {
                    Timersubscribers = new List<string>();
                }

                if (!Timersubscribers.Contains(subscribername))
                {
                    Timersubscribers.Add(subscribername);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Only removes the name. A running timer stops at its next tick, once its callback returns
        /// false.
        /// </summary>
        public static void StopTimerForSubscriber(string subscribername)
        {
            if ((Timersubscribers != null) && (Timersubscribers.Contains(subscribername)))
            {
                Timersubscribers.Remove(subscribername);
            }
        }

        public static Boolean CheckTimerEnd()
        {
            try
            {
                // A list that was never created counts the same as one with no subscribers.
                if ((Timersubscribers != null) && (Timersubscribers.Count > 0))
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        //metodi di utilita'
        public static Page GetMainPage()
        {
            // A null user, or one flagged UserUnknown, gets RootPage(true); any known user gets
            // RootPage(false).
            if (CurrentUser == null || CurrentUser.UserUnknown)
            {
                return new RootPage(true);
            }
            return new RootPage(false);
        }

        #region utile
        /// <summary>
        /// Reads strAddress as hex digits weighted from 16^3 downward, so a four-character string
        /// yields its value. For example, "0041" gives 4*16 + 1 = 65 and "00FF" gives 15*16 + 15 =
        /// 255. Only uppercase A to F are mapped as letters; any other character uses its code
        /// minus 48, which equals the digit value for '0' to '9'.
        /// </summary>
        public static Int32 AXatoHex(String strAddress)//Help function for convert char in decimal (Da HEX a ASCII esempio 41 equivale a 'A')
        {
            double decimalNumber = 3;
            double ritorno = 0;
            foreach (var ch in strAddress)
            {
                double valore;
                switch (ch)
                {
                    case 'A':
                        valore = 10;
                        break;
                    case 'B':
                        valore = 11;
                        break;
                    case 'C':
                        valore = 12;
                        break;
                    case 'D':
                        valore = 13;
                        break;
                    case 'E':
                        valore = 14;
                        break;
                    case 'F':
                        valore = 15;
                        break;
                    default:
                        valore = (int)ch - 48;
                        break;
                }
                ritorno += valore * Math.Pow(16, decimalNumber);
                decimalNumber--;
            }

            // The sum is a double, so Convert.ToInt32 rounds it to the nearest integer before
            // returning.
            return Convert.ToInt32(ritorno);
        }
        #endregion

    }
}
