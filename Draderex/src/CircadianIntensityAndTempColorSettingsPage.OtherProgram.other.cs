/*
 * Drives a circadian settings page. On construction it loads the device's state through
 * DeviceController and reads groups and global options through DraderexRestManager. It turns the
 * device's colour temperature and luminosity into canvas cursor positions and fills the five scene
 * slots from the local CircadianRilevations table. Releasing a touch sends the cursor positions as
 * a CircadianLamp action, then raises the PClass lamp or tube handler (when one is set) followed
 * by invokeConfirmScene, which ends in invokeSaveScene. Device id and address come from
 * DeviceCast.DeviceData, and the canvas's mSlideColorPositionY and mSlideIntensityPositionX carry
 * the values between these steps.
 */
using Draderex.Business.Actions;
using Draderex.Business.Actions.Circadian;
using Draderex.Business.Queries.Circadian;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using TouchTracking;
using Xamarin.Forms;

namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        // Members of another program (a REST/business layer: DraderexRestManager, Business.*, DeviceController,
        // DraderexApp, PClass ...), cut unchanged from CircadianIntensityAndTempColorSettingsPage.View.cs;
        // the page uses the handlers of the same names in .Buttons.cs and .Bluetooth.cs.

        #region variables

        readonly NavigationPage navParent;

        // opzioni di calcolo della mappa e della slide
        private int mSlideColorStep;
        /// <summary>
        /// Written by loadPageInfo (truncated from a double), by invokeConfirmScene from the
        /// options, or from the remote "Value" for guest apps. All three share this field, so the
        /// latest writer wins.
        /// </summary>
        private int mSlideColorPosition;

        #endregion

        /// <summary>
        /// InitializeComponent must run first because canvasView, WaitIndicator and the scene
        /// labels used below are created by it. navParent is kept for the modal pop in
        /// btnBack_Tapped.
        /// </summary>
        public CircadianIntensityAndTempColorSettingsPage(NavigationPage parent)
        {
            InitializeComponent();

            navParent = parent;

            // Posting the load to the main thread lets the constructor return before any network
            // call. loadPageInfo catches its own exceptions, so the indicator is switched off and
            // the canvas redrawn even when loading fails.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                canvasView.IsVisible = true;

                WaitIndicator.IsRunning = true;
                await loadPageInfo(); // carica le info e i colori degli scenes                
                WaitIndicator.IsRunning = false;

                // ridisegna i cursori
                canvasView.InvalidateSurface();
            });
        }

        /// <summary>
        /// carica lo stato del dispositivo, applica il colore corrente ai cursori e gli scenes
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task loadPageInfo()
        {
            try
            {
                // Convert.ToUInt64 throws on an id that is not a decimal number. That sends the
                // whole load to the catch at the end, leaving the page as it was.
                UInt64 devId = System.Convert.ToUInt64(Draderex.DeviceCast.DeviceData.Id);

                // 1] recupera info dispositivo
                JObject deviceJson = (JObject)JObject.FromObject(new
                {
                    DeviceId = devId,
                    AddressLamp = Draderex.DeviceCast.DeviceData.Address
                });

                // devInfo supplies the name shown in both labels, ActiveGroup for the group
                // filter, and ColorTemperature, Luminosity and IntensityMin for the cursor
                // arithmetic below.
                Draderex.DeviceInfo devInfo = await new DeviceController().GetDeviceInfo(deviceJson);

                // visualizza su pagina i valore recuperati ***********
                Console.WriteLine("Info Dispositivo");
                Console.WriteLine("Info Dispositivo DeviceId: " + devInfo.DeviceId);
                Console.WriteLine("Info Dispositivo Nome	: " + devInfo.Name);
                Console.WriteLine("Info Dispositivo Indirizzo: " + devInfo.Address);
                Console.WriteLine("Info Dispositivo Gruppo	: " + devInfo.ActiveGroup);
                Console.WriteLine("Info Dispositivo CIRCADIAN MODE : " + devInfo.ColorSingleMode);
                Console.WriteLine("Info Dispositivo CIRCADIAN TEMPERATURE : " + devInfo.ColorTemperature);
                Console.WriteLine("Info Dispositivo CIRCADIAN LUMINIUM : " + devInfo.Luminosity);

                // apply values to UI *****************
                this.lblLampNameLandPhone.Text = devInfo.Name;
                this.lblLampName.Text = devInfo.Name;

                StringResponse rr;
                // The same manager instance serves both the group query and the options query that
                // follow.
                var manager = new Draderex.Business.Rest.DraderexRestManager();

                // settaggi del gruppo, seleziona il gruppo corrente   
                var level = DraderexApp.getAccountLevel();

                Draderex.Business.Queries.Groups.GroupsFind qGroups = new Draderex.Business.Queries.Groups.GroupsFind();
                qGroups.UserId = new Guid(level.UserId);
                qGroups.ParentId = null;

                // 1) leggi nome
                GroupsResponse gr = null;
                rr = await manager.DoGroupsFind(qGroups);

                Console.WriteLine("StringResponse:" + rr.Success);
                // Building a Guid from devInfo.ActiveGroup throws a FormatException when the
                // active group is not a GUID string. That ends the load before the options and
                // scenes are read.
                if (rr.Success)
                {
                    gr = JsonConvert.DeserializeObject<GroupsResponse>(rr.Data);

                    // filtra su utente e gruppo id           
                    Guid gid = new Guid(devInfo.ActiveGroup.ToString());
                    var lgr = gr.Where(x => x.Id == gid).ToList();
                }

                // carica le option
                rr = await manager.DoOptionsFind();
                if (rr.Success)
                {
                    // leggi i valori del CircadianMode
                    var options = JsonConvert.DeserializeObject<Draderex.Business.Responses.Global.OptionsResponse>(rr.Data);

                    mSlideColorStep = (int)Convert.ToDouble(options.GlobalCurrentSetting.SlideColorStep);
                    mSlideColorPosition = (int)Convert.ToDouble(options.GlobalCurrentSetting.SlideColorPosition);

                    // metti i valori nei cursori
                    canvasView.mSlideColorMaxLimit = options.GlobalCurrentSetting.SlideColorMaxLimit;
                    canvasView.mSlideColorMinLimit = options.GlobalCurrentSetting.SlideColorMinLimit;

                    // ------ LUMINIOSITA E COLORE ------------

                    // CALCOLO TEMPERATURA
                    int mSlidePrecision = (int)(((options.GlobalCurrentSetting.SlideColorMaxLimit - options.GlobalCurrentSetting.SlideColorMinLimit) * 100));
                    var sottr = ((devInfo.ColorTemperature * 100) - (options.GlobalCurrentSetting.SlideColorMinLimit));
                    var sotrD = sottr / 1000;
                    canvasView.mSlideColorPositionY = ((sotrD * (options.GlobalCurrentSetting.Orientamento * options.GlobalCurrentSetting.SlideColorStep))/mSlidePrecision);

                    // The negated Y is mapped back to a temperature, and mapV is logged next to
                    // devInfo.ColorTemperature so the two can be compared.
                    var mapV = new Draderex.BLE.Commands.CommandDeviceMapPosition().CalculateTemperature(-canvasView.mSlideColorPositionY, options.GlobalCurrentSetting.SlideColorMaxLimit, options.GlobalCurrentSetting.SlideColorMinLimit, options.GlobalCurrentSetting.SlideColorStep);
                    Console.WriteLine("temperatura a cui deve essere:" + mapV + " - posizione=" + canvasView.mSlideColorPositionY + " attuale=" + devInfo.ColorTemperature);

                    // CALCOLO LUMINOSITA'
                    // se c'è slideColor
                    if (options.GlobalCurrentSetting.SlideColorCircadianModality == DraderexApp.CalcolaColori)
                    {
                        // calcola la luminosita massima possibile
                        var ColorMax = new Draderex.BLE.Commands.CommandDeviceMapPosition().CalculateLuminosity(1, options.GlobalCurrentSetting.SlideColorStep, options.GlobalCurrentSetting.SlideColorMaxLimit, options.GlobalCurrentSetting.SlideColorMinLimit, (int)System.Convert.ToDouble(options.GlobalCurrentSetting.Orientamento));
                        if (ColorMax <= 0) ColorMax = 1;

                        // trova la posizione col calcolo auto
                        double LED_max = 100;
                        // The int cast applies before the division by ColorMax. For example,
                        // Height 400, Luminosity 50 and ColorMax 2 give 400 / 100 * 50 = 200, then
                        // 200 / 2 = 100.
                        canvasView.mSlideIntensityPositionX = (int)(((canvasView.Height) / LED_max) * devInfo.Luminosity) / ColorMax;

                        // mapLV is the luminosity that the new X position maps back to; it goes
                        // only to the log line below.
                        var mapLV = new Draderex.BLE.Commands.CommandDeviceMapPosition().CalculateLuminosity(canvasView.mSlideIntensityPositionX, options.GlobalCurrentSetting.SlideColorStep, options.GlobalCurrentSetting.SlideColorMaxLimit, options.GlobalCurrentSetting.SlideColorMinLimit, (int)System.Convert.ToDouble(options.GlobalCurrentSetting.Orientamento));

                        Console.WriteLine("luminosita a cui deve essere:" + mapLV + " - posizione=" + canvasView.mSlideIntensityPositionX + " attuale=" + devInfo.Luminosity);

                        // imposta la luminosita minima prendendo i valori default
                        canvasView.mSlideIntensityMinLimit = devInfo.IntensityMin;

                    }
                    // ci fosse slideColorLum sarà 100
                    else
                    {
                        Console.WriteLine("QUI sei sul +" + devInfo.PrototypeCurrent);
         
                        // GESTIONE LUMINIOSITA'
                        canvasView.mSlideIntensityPositionX = (int)(((canvasView.Height) / options.GlobalCurrentSetting.SlideColorMaxLimit) * devInfo.Luminosity);

                        // quando nel canvas seleziono il valore intesity Min, questo valore viene utilizzato per andare a leggere il valore mappato per singolo prodotto
                        var mapLV = new Draderex.BLE.Commands.CommandDeviceMapPosition().CalculateLuminosity(canvasView.mSlideIntensityPositionX, options.GlobalCurrentSetting.SlideColorStep, options.GlobalCurrentSetting.SlideColorMaxLimit, options.GlobalCurrentSetting.SlideColorMinLimit, (int)System.Convert.ToDouble(options.GlobalCurrentSetting.Orientamento));
                        Console.WriteLine("###############################");
                        Console.WriteLine("mSlideIntensityPositionX=" + canvasView.mSlideIntensityPositionX);
                        Console.WriteLine("luminosita a cui deve essere:" + mapLV + " - posizione=" + canvasView.mSlideIntensityPositionX + " attuale=" + devInfo.Luminosity);
                        Console.WriteLine("###############################");

                        // imposta la luminosita minima in modo parametrico secondo il device mappo e caclco tutti i valori luminosita da 0% a 100%
                        Draderex.BLE.Commands.CommandDeviceMaps mm = new Draderex.BLE.Commands.CommandDeviceMaps();
                        // The first entry in enumeration order whose value equals mapLV gives its
                        // key as the minimum intensity. When no entry matches,
                        // mSlideIntensityMinLimit keeps the value it already had.
                        Dictionary<int, int> cMap = mm.MapLUM(PClass.ModelID);

                        foreach (System.Collections.Generic.KeyValuePair<int, int> pair in cMap)
                        {
                            if (pair.Value == mapLV)
                            {
                                Console.WriteLine("del prodotto=" + PClass.ModelID + " il valore intensity minimo=" + pair.Key);
                                canvasView.mSlideIntensityMinLimit = pair.Key;
                                break;
                            }
                        }
                    }

                    Console.WriteLine("canvasView.mSlideIntensityPositionX=" + canvasView.mSlideIntensityPositionX);
                    
                }

                // 3) carica le scene versione offline
                var Scenes = await DatabaseFactory.CircadianRilevations.GetSelectAll();
                Console.WriteLine("GetSelectAll:" + Scenes.Length);
                // Each index scans the whole array for items with a matching IdScene, so slot n
                // shows the last matching item in array order. IdScene values of 5 or more, or at
                // or above Scenes.Length, fill nothing, and an empty table leaves all slots as
                // they are.
                for (int ndx = 0; ndx < Scenes.Length; ndx++)
                {
                    Console.WriteLine("SCENA[" + ndx + "]:" + Scenes[ndx].ToString());
                    foreach (var item in Scenes)
                    {
                        if (item.IdScene == ndx)
                        {
                            switch (ndx)
                            {
                                case 0:
                                    lblScene_1.Text = item.Ora;
                                    btnScene_1.Source = item.Url;
                                    break;
                                case 1:
                                    lblScene_2.Text = item.Ora;
                                    btnScene_2.Source = item.Url;
                                    break;
                                case 2:
                                    lblScene_3.Text = item.Ora;
                                    btnScene_3.Source = item.Url;
                                    break;
                                case 3:
                                    lblScene_4.Text = item.Ora;
                                    btnScene_4.Source = item.Url;
                                    break;
                                case 4:
                                    lblScene_5.Text = item.Ora;
                                    btnScene_5.Source = item.Url;
                                    break;
                            }
                        }
                    }

                    WaitIndicator.IsRunning = false;
                }
            }
            catch (Exception ex)
            {
                // Whatever step failed, every assignment made before it stays on the page; the
                // error is only written to the console.
                Console.WriteLine("[1] GetDeviceInfo - " + ex.ToString());
            }
        }

        /// <summary>
        /// Moves the canvas cursors from touch events and sends the result when the finger lifts.
        /// </summary>
        void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            // When PClass.verifyTouch is false, events are ignored and the canvas is not redrawn.
            if (PClass.verifyTouch)
            {
                switch (args.Type)
                {
                    // The pressing finger's id is remembered so that later moves from other
                    // fingers can be told apart.
                    case TouchActionType.Pressed:
                        canvasView.mSlideColorTouchId = args.Id;
                        canvasView.onTouchDown(args.Location);
                        break;

                    case TouchActionType.Moved:
                        // mSlideColorCurrentPoint is true only while the finger that pressed is
                        // moving; a second finger sets it false.
                        canvasView.mSlideColorCurrentPoint = canvasView.mSlideColorTouchId == args.Id;
                        canvasView.onTouchMove(args.Location);
                        break;

                    case TouchActionType.Released:
                        canvasView.mSlideColorCurrentPoint = false;
                        canvasView.mSlideColorTouchId = -1;

                        // applica il valore su device
                        invokeChangeValue(canvasView.mSlideColorCurrentTab);
                        break;

                    // A cancelled touch resets the tracking state without sending anything to the
                    // device.
                    case TouchActionType.Cancelled:
                        canvasView.mSlideColorTouchId = -1;
                        canvasView.mSlideColorCurrentPoint = false;
                        break;
                }

                // refresh
                canvasView.InvalidateSurface();
            }
        }

        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            // The canvas draws with the pixel width and height of the surface, taken from
            // args.Info.
            canvasView.OnPaintSurface(args.Surface.Canvas, args.Info.Width, args.Info.Height);
        }

        /// <summary>
        /// Pops this page from navParent's modal stack. The returned task is not awaited, so the
        /// handler returns at once.
        /// </summary>
        void btnBack_Tapped(object sender, EventArgs e)
        {
            ((NavigationPage)navParent).Navigation.PopModalAsync();
        }

        void btnSwitch_Tapped(object sender, EventArgs e)
        {
        }

        void btnRefresh_Tapped(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each scene button passes its slot number minus one, matching the IdScene values 0 to 4
        /// that fill the labels.
        /// </summary>
        void btnScene_1_Tapped(object sender, EventArgs e)
        {
            this.invokeRetrieveScene(0);
        }

        void btnScene_2_Tapped(object sender, EventArgs e)
        {
            this.invokeRetrieveScene(1);
        }

        void btnScene_3_Tapped(object sender, EventArgs e)
        {
            this.invokeRetrieveScene(2);
        }

        void btnScene_4_Tapped(object sender, EventArgs e)
        {
            this.invokeRetrieveScene(3);
        }

        void btnScene_5_Tapped(object sender, EventArgs e)
        {
            this.invokeRetrieveScene(4);
        }

        void btnConfirmScene_Clicked(object sender, EventArgs e)
        {
            this.invokeConfirmScene();
        }

        /// <summary>
        /// aggiorna la scena corrente
        /// </summary>
        async private void invokeConfirmScene()
        {
            // The flag records whether the guest path reached the controller; the non-guest paths
            // leave it false.
            bool PControllerGestione = false;

            // gestione app controllore domotico (richiedi mode ad Draderex)
            if (PClass.AppType == DraderexApp.guest)
            {
                try
                {
                    // richiede la modalita corrente ad Draderex
                    StringResponse preg = await new Draderex.Business.Rest.DraderexRestManager().DoPrototypeSelect(AppGest.draderexDeviceDomoticoId); // versione fissa

                    if (preg.Success)
                    {
                        // leggi i valori del PREG
                        var preg_data = JObject.Parse(preg.Data);
                        var ggg = System.Convert.ToDouble(preg_data["Value"]);

                        Console.WriteLine("mode:" + ggg);
                        // The remote value replaces mSlideColorPosition. The save below does not
                        // read it.
                        mSlideColorPosition = (int)ggg;

                        // The flag is set on any successful reply, including a value of 0.
                        PControllerGestione = true;
                    }
                    else
                    {
                        // controllore non raggiungibile da Draderex
                        Console.WriteLine("controllore non raggiungibile da Draderex");
                        PControllerGestione = false;
                    }
                }
                catch (Exception ex)
                {
                    // controllore non raggiungibile da Draderex
                    Console.WriteLine("errore controllore non raggiungibile=" + ex.Message);
                    PControllerGestione = false;
                }
            }
            else
            {
                // device standard bluettoth
                var level = DraderexApp.getAccountLevel();
                // Distributor-level accounts skip the preset lookup entirely.
                if (level.DistributorId == DraderexApp.Level_Distributor)
                {
                    // ridottissimo non creare main presets
                    PControllerGestione = false;
                }
                else
                {
                    // crea un main preset e setta il valore pref con colore corrente
                    Console.WriteLine("COLORE CORRENTE:" + mSlideColorPosition + " platformService :" + DraderexApp.platformService + "  level.AccountRole:" + level.AccountRole + " DraderexApp.Level_Agent:" + DraderexApp.Level_Agent);

                    // On the Pro platform no options are fetched before the save.
                    if (DraderexApp.platformService == DraderexApp.PlatformService_Pro)
                    {
                        // per utenti Pro crea sempre dei preferiti   
                        PControllerGestione = false;
                    }
                    else
                    {
                        // RICHIEDI LE OPZIONI PER DRADEREX
                        // settaggi del gruppo, seleziona il gruppo corrente   

                        // richiede il modello a cui attingere
                        UInt64 devId = System.Convert.ToUInt64(Draderex.DeviceCast.DeviceData.Id);

                        // 1] recupera info dispositivo
                        JObject deviceJson = (JObject)JObject.FromObject(new
                        {
                            DeviceId = devId,
                            AddressLamp = Draderex.DeviceCast.DeviceData.Address
                        });

                        // This repeats loadPageInfo's device and group lookup, so a non-GUID
                        // ActiveGroup throws here as well.
                        Draderex.DeviceInfo devInfo = await new DeviceController().GetDeviceInfo(deviceJson);

                        StringResponse rr;
                        var manager = new Draderex.Business.Rest.DraderexRestManager();

                        var level_q = DraderexApp.getAccountLevel();

                        Draderex.Business.Queries.Groups.GroupsFind qGroups = new Draderex.Business.Queries.Groups.GroupsFind();
                        qGroups.UserId = new Guid(level_q.UserId);
                        qGroups.ParentId = null;

                        // 1) leggi nome
                        GroupsResponse gr = null;
                        rr = await manager.DoGroupsFind(qGroups);

                        Console.WriteLine("DoGroupsFind:" + rr.Success);
                        if (rr.Success)
                        {
                            gr = JsonConvert.DeserializeObject<GroupsResponse>(rr.Data);

                            // filtra su utente e gruppo id           
                            Guid gid = new Guid(devInfo.ActiveGroup.ToString());
                            var lgr = gr.Where(x => x.Id == gid).ToList();

                            // This logs the first group returned, not the one matching the active
                            // group.
                            if (gr.Count > 0)
                                Console.WriteLine("gr.Id:" + gr[0].Id);
                        }

                        // carica le option
                        rr = await manager.DoOptionsFind();
                        if (rr.Success)
                        {
                            // leggi i valori del CircadianMode
                            var options = JsonConvert.DeserializeObject<Draderex.Business.Responses.Global.OptionsResponse>(rr.Data);

                            // The model id chooses the per-product table used by
                            // CalculateTemperaturaColoreCircadian below.
                            var model = options.GlobalCurrentSetting.PrototypeLamId; // ModelId

                            // These are direct casts, which truncate toward zero like the
                            // conversions in loadPageInfo.
                            mSlideColorStep = (int)options.GlobalCurrentSetting.SlideColorStep;
                            mSlideColorPosition = (int)options.GlobalCurrentSetting.SlideColorPosition;

                            // The temperature is computed from the canvas's current Y position,
                            // which the user may have moved since the page loaded.
                            var mapV = new Draderex.BLE.Commands.CommandDeviceMapPosition().CalculateTemperature(canvasView.mSlideColorPositionY, options.GlobalCurrentSetting.SlideColorMaxLimit, options.GlobalCurrentSetting.SlideColorMinLimit, options.GlobalCurrentSetting.SlideColorStep);
                            Console.WriteLine("posizione (" + canvasView.mSlideColorPositionY + ") temperatura:" + mapV);

                            // nella posizione slider corrente vedi se mettere a sfondo la mapCalcolo o la mapDefinita
                            if (options.GlobalCurrentSetting.SlideColorMode == DraderexApp.CalcolaColori)
                            {
                                // applica la temperatura corrente e lascia calcolare ad Draderex
                                Console.WriteLine("scena MAP adattata (calcola draderex)");
                            }
                            else
                            {
                                var mapLV1 = new Draderex.BLE.Commands.CommandDeviceMapPosition().CalculateTemperaturaColoreCircadian(model, 1, mapV);
                                Console.WriteLine("posizione (" + canvasView.mSlideColorPositionY + ") temperatura mappata draderex:" + mapLV1);
                            }

                            Console.WriteLine("Inviato temperaturaLuminosita=" + mapV);
                        }
                    }
                }
            }

            // salva se in range
            if (PControllerGestione == true)
            {
                System.Console.WriteLine("Save Scene:" + PClass.ModelName + " mSlideColorPosition=" + mSlideColorPosition + "  Step=" + mSlideColorStep);
                invokeSaveScene((int)canvasView.mSlideColorPositionY, mSlideColorStep);
            }
            else
            {
                // mostra il tab memoS(1-2-3-4-5)
                Console.WriteLine("salva AFTER parametri mdOfTabSet[" + canvasView.mSlideColorCurrentTab + "].position=" + canvasView.mdOfTabSet[canvasView.mSlideColorCurrentTab].position + " mSlideColorStep=" + mSlideColorStep);

                Console.WriteLine("Save Scene:" + PClass.ModelName + " mSlideColorPosition=" + mSlideColorPosition + "  Step=" + mSlideColorStep);
                invokeSaveScene((int)canvasView.mSlideColorPositionY, mSlideColorStep);
            }
        }

        /// <summary>
        /// The parameter named mSlideColorPosition hides the field of the same name inside this
        /// method.
        /// </summary>
        async private void invokeSaveScene(int mSlideColorPosition, int  Step)
        {
            // 2] set circadian profile
            UInt64 devId = System.Convert.ToUInt64(Draderex.DeviceCast.DeviceData.Id);
            string ip = Draderex.DeviceCast.DeviceData.Address;

            // 1] recupera info dispositivo
            JObject deviceJson = (JObject)JObject.FromObject(new
            {
                DeviceId = devId,
                AddressLamp = ip,
            });

            Draderex.DeviceInfo devInfo = await new DeviceController().GetDeviceInfo(deviceJson);

            // BitConverter.GetBytes(int) gives 4 bytes in the platform's byte order. For example,
            // 258 on a little-endian device becomes 02 01 00 00.
            Business.Queries.Circadian.Query_Profile scene = this.CalculateSimgleScene(BitConverter.GetBytes((int)mSlideColorPosition), BitConverter.GetBytes((int)Step));
            // Appending "" turns the numeric DeviceId into the string that Scene_Save expects.
            Business.Actions.Scene_Save action = new Business.Actions.Scene_Save(devInfo.DeviceId + "", scene);

            Console.WriteLine("scene_Save setting=" + action.recordset.setting);
            Console.WriteLine("scene_Save SlideColorPosition=" + action.recordset.SlideColorPosition);
            Console.WriteLine("scene_Save SlideColorStep=" + action.recordset.SlideColorStep);

            StringResponse response = await new Draderex.Business.Rest.DraderexRestManager().DoScene_Save(action);
            // When the save fails, nothing is reloaded and the user is shown nothing.
            if (response.Success)
            {
                // The loading indicator stays up until the using block ends, which is after the
                // final loadPageInfo.
                using (this.DisplayLoadingIndicator())
                {
                    // carica le scene offline e poi visualizzale  (scene Circadian)
                    await DatabaseFactory.CircadianRilevations.GetClearTable();

                    var Profili = await new Draderex.BLE.Commands.CommandDeviceCurrentSettings().InvokeCircadianGet1Scene(devInfo.DeviceId, ip);
                    await DatabaseFactory.CircadianRilevations.GetUpdate(Profili);

                    var Scenes = await DatabaseFactory.CircadianRilevations.GetSelectAll();
                    // Labels are updated here only when exactly five rows come back, and only from
                    // rows whose RecordId is "Joined_IntensityAndTemp".
                    if (Scenes.Count() == 5)
                    {
                        foreach (var item in Scenes)
                        {
                            if (item.RecordId == "Joined_IntensityAndTemp")
                            {
                                switch (item.IdScene)
                                {
                                    case 0:
                                        lblScene_1.Text = item.Ora;
                                        break;

                                    case 1:
                                        lblScene_2.Text = item.Ora;
                                        break;

                                    case 2:
                                        lblScene_3.Text = item.Ora;
                                        break;

                                    case 3:
                                        lblScene_4.Text = item.Ora;
                                        break;

                                    case 4:
                                        lblScene_5.Text = item.Ora;
                                        break;
                                }
                            }
                        }
                    }

                    // The full reload refreshes scene images and cursor positions as well as the
                    // labels.
                    await loadPageInfo();
                }
            }
        }

        /// <summary>
        /// carica la scenas (client server)
        /// </summary>
        async private void invokeRetrieveScene(int Selected)
        {
            // Device address and id come from DeviceCast.DeviceData, the same source used for the
            // other device calls.
            string AddressLamp = DeviceCast.DeviceData.Address;
            ulong DeviceId = System.Convert.ToUInt64(DeviceCast.DeviceData.Id);

            try
            {
                // The scene is selected on the device first. If that throws, the labels are
                // untouched and the alert below is shown.
                await new Draderex.BLE.Commands.CommandDeviceCurrentSettings().InvokeCircadian(DeviceId, AddressLamp, Selected); //invokeSelect Scene

                // The labels are cleared so that old times are not shown during the wait.
                lblScene_1.Text = string.Empty;
                lblScene_2.Text = string.Empty;
                lblScene_3.Text = string.Empty;
                lblScene_4.Text = string.Empty;
                lblScene_5.Text = string.Empty;

                // loadPageInfo switches the indicator off again once it has at least one scene row
                // to show.
                WaitIndicator.IsRunning = true;
                // ritarda la chiamata di 2 secondi per dare tempo al prodotto di aggiornare lo stato luminoso
                await System.Threading.Tasks.Task.Delay(2000);

                await loadPageInfo();  // carica le info e i colori degli scenes                
            }
            catch (Exception ex)
            {
                // The alert's button text is looked up in the current localization resources.
                await DisplayAlert("Error", ex.Message, LocalizationResourceManager.Current[PClass.Resx.btnOK]);
            }
        }

        async private void invokeChangeValue(int selected)
        {
            // Empty means no domotic channel; the chosen value is used only in the log line after
            // the send.
            string canaleGestione = "";

            // gestione new app controllore domotico
            if (PClass.AppType == DraderexApp.guest)
            {
                // richiede la modalita corrente ad Draderex
                var model = AppGest.draderexDeviceDomoticoId;

                // richiede la modalita corrente ad Draderex
                StringResponse preg = await new Draderex.Business.Rest.DraderexRestManager().DoPrototypeSelect(model);

                try
                {
                    if (preg.Success)
                    {
                        // leggi i valori del PREG
                        var preg_data = JObject.Parse(preg.Data);
                        // A remote value above 0 routes through the domotic device id; 0 or less
                        // keeps the preset path.
                        var ggg = System.Convert.ToDouble(preg_data["Value"]);

                        Console.WriteLine("prototype:" + ggg);
                        if (ggg > 0)
                            canaleGestione = AppGest.draderexDeviceDomoticoId;
                        else
                            canaleGestione = "";
                    }
                    else
                    {
                        canaleGestione = "";
                    }
                }
                catch (Exception)
                {
                    // Any parse failure falls back to the preset path.
                    canaleGestione = "";
                }
            }
            else
            {
                // in caso di errore resta in gestione preset
                canaleGestione = "";
            }

            // settaggi del gruppo, seleziona il gruppo corrente   
            Draderex.Business.Queries.Circadian.CircadianLamp param = new Draderex.Business.Queries.Circadian.CircadianLamp();
            // The canvas positions are truncated to int for both the request and the device
            // objects built below.
            param.SlideColorCircadianModality = PClass.SlideColorCircadianModality;
            param.SlideColorPosition = (int)canvasView.mSlideColorPositionY;
            param.SlideColorIntensity = (int)canvasView.mSlideIntensityPositionX;

            // The action targets AppGest.DeviceId rather than the DeviceCast id used elsewhere on
            // this page.
            Business.Actions.Circadian.CircadianLamp action = new Business.Actions.Circadian.CircadianLamp(AppGest.DeviceId, param);
            StringResponse res = await new Draderex.Business.Rest.DraderexRestManager().DoCircadianLamp(action);

            try
            {
                if (res.Success)
                {
                    // leggi i valori del CircadianMode
                    var options = JsonConvert.DeserializeObject<Draderex.Business.Responses.Global.OptionsResponse>(res.Data);
                    // Convert.ToInt32 rounds to the nearest integer and sends halves to the even
                    // one, so 2.5 gives 2 and 3.5 gives 4.
                    var tacca = System.Convert.ToInt32(options.GlobalCurrentSetting.Value);
                    var model = options.GlobalCurrentSetting.PrototypeLamId;

                    // The notch returned by the server is mapped to a temperature; mapV is only
                    // logged.
                    var mapV = new Draderex.BLE.Commands.CommandDeviceMapPosition().CalculateTemperature(tacca, options.GlobalCurrentSetting.SlideColorMaxLimit, options.GlobalCurrentSetting.SlideColorMinLimit, options.GlobalCurrentSetting.SlideColorStep);
                    Console.WriteLine("temperatura:" + mapV);

                    // nella posizione slider corrente vedi se mettere a sfondo la mapCalcolo o la mapDefinita
                    if (options.GlobalCurrentSetting.SlideColorMode == DraderexApp.CalcolaColori)
                    {
                        // applica la temperatura corrente e lascia calcolare ad Draderex
                        Console.WriteLine("scena MAP adattata (calcola draderex)");
                    }
                    else
                    {
                        var mapLV1 = new Draderex.BLE.Commands.CommandDeviceMapPosition().CalculateTemperaturaColoreCircadian(model, 1, mapV);
                        Console.WriteLine("temperatura mappata draderex:" + mapLV1);
                    }
                }
            }
            catch (Exception ex)
            {
                // A bad reply is only logged, and the handlers below are still raised.
                Console.WriteLine("CircadianLamp - " + ex.Message);
            }

            // richiedi le temperatura/luminosità canalizzare il comando sul device domotico
            Console.WriteLine("invia a:" + canaleGestione + " il temperaturaColore=" + param.SlideColorPosition + "  Luminosità=" + param.SlideColorIntensity + "  SlideColorCircadianModality=" + param.SlideColorCircadianModality);

            // prima puoi dare il via alla gestione circadiana
            AppGest.EnableAutomaticCycle = true;    // abilita la gestione circadiana dell'app

            // se il device è un pitagora abilito la funzione ciclo circadiano
            if (PClass.ProductType.Contains("Pitagora")) DeviceCast.DeviceData.EnableCircadianAutomaticCycle = true;
            else DeviceCast.DeviceData.EnableCircadianAutomaticCycle = false;

            // The Pitagora test just before this switch uses ordinal, case-sensitive Contains.
            // LAMP and any unlisted type build a Device_Lamp, TUBE builds a Device_Tube, and
            // selected (the current tab) becomes the channel. When the matching handler is null,
            // nothing is raised and no scene is confirmed.
            switch (PClass.ProductType)
            {
                case PClass.LAMP:
                    if (PClass.LampGetChanged != null)
                    {
                        // Temperature and luminosity here are the canvas positions sent in param
                        // above.
                        Device_Lamp dev = new Device_Lamp() { DeviceId = AppGest.DeviceId, ModelId = PClass.ProductWS, ProductType = PClass.ProductType, LampGetCanale = selected, LampGetProfile = PClass.LampGetProfile, LampSetTemperatura = param.SlideColorPosition, LampSetLuminosity = param.SlideColorIntensity, LampCircadianModality = PClass.SlideColorCircadianModality, ControlAuthorization = AppGest.ControlAuthorization };

                        // The handler runs synchronously first. invokeConfirmScene then starts its
                        // own async work without being awaited.
                        PClass.LampGetChanged(this, dev);

                        this.invokeConfirmScene();
                    }
                    break;

                case PClass.TUBE:
                    if (PClass.TubeGetChanged != null)
                    {
                        // The tube's profile is read from PClass.LampGetProfile; there is no
                        // tube-specific profile value.
                        Device_Tube dev = new Device_Tube() { DeviceId = AppGest.DeviceId, ModelId = PClass.ProductWS, ProductType = PClass.ProductType, TubeGetCanale = selected, TubeGetProfile = PClass.LampGetProfile, TubeSetTemperatura = param.SlideColorPosition, TubeSetLuminosity = param.SlideColorIntensity, TubeCircadianModality = PClass.SlideColorCircadianModality, ControlAuthorization = AppGest.ControlAuthorization };

                        PClass.TubeGetChanged(this, dev);

                        this.invokeConfirmScene();
                    }
                    break;

                default:
                    // Any product type other than LAMP and TUBE is handled as a lamp, through
                    // LampGetChanged.
                    if (PClass.LampGetChanged != null)
                    {
                        Device_Lamp dev = new Device_Lamp() { DeviceId = AppGest.DeviceId, ModelId = PClass.ProductWS, ProductType = PClass.ProductType, LampGetCanale = selected, LampGetProfile = PClass.LampGetProfile, LampSetTemperatura = param.SlideColorPosition, LampSetLuminosity = param.SlideColorIntensity, LampCircadianModality = PClass.SlideColorCircadianModality, ControlAuthorization = AppGest.ControlAuthorization };

                        PClass.LampGetChanged(this, dev);

                        this.invokeConfirmScene();
                    }
                    break;
            }
        }

    }
}
