/*
 * Holds the app-wide state and shared declarations used across the App class: static flags,
 * default scene lists and pending configuration objects that any page can read or replace. It also
 * declares platform service contracts for the camera and file copying, and the enums that tag iOS
 * models, root detail pages and the kinds of finished operations. Operation results travel as
 * EndOperationEventArgs through EndOperationHandler. Creating one of these args objects starts the
 * one-second master refresh timer, unless the shared timerRefreshRunning flag is already set.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using System.IO;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Rg.Plugins.Popup;
using UXDivers.Artina.Shared;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Autoclose new popup add alert scene
        /// </summary>
        public static bool AutoClosePage = false;

        /// <summary>
        /// static scene list
        /// </summary>
        public static List<StaticScene> DefaultStaticSceneList = new List<StaticScene>();
        /// <summary>
        /// Each list is a separate static collection that starts empty, so all pages share the same
        /// instances until one is reassigned or cleared.
        /// </summary>
        public static List<StaticScene> DefaultNewWStaticSceneList = new List<StaticScene>();
        public static List<StaticScene> DefaultNewTwStaticSceneList = new List<StaticScene>();
        public static List<StaticScene> DefaultNewRgbStaticSceneList = new List<StaticScene>();
        public static List<StaticScene> DefaultNewDaliStaticSceneList = new List<StaticScene>();
        public static List<StaticScene> DefaultGroupStaticSceneList = new List<StaticScene>();

        /// <summary>
        /// Used when scene are edited while app in background, refresh vector mode configuration 
        /// </summary>
        public static bool bChangeSelectionMode = false;

        /// <summary>
        /// Stays null until a circadian cycle detail is assigned. Readers must check for null
        /// before using it.
        /// </summary>
        public static CircadianCycleDetail CircadianToSave = null;

        /// <summary>
        /// Null until a configuration is assigned. Being static, a single value is shared by the
        /// whole app.
        /// </summary>
        public static EnOceanModeTwoConfiguration ModeTwoConfiguration = null;


        /// <summary>
        /// Camera interface
        /// </summary>
        public interface ICamera
        {
            /// <summary>
            /// The resize flag is passed through to the platform implementation, which decides how
            /// the photo at mediaPath and filename is scaled.
            /// </summary>
            void TakePhoto(string mediaPath, string filename, bool resize);
        }

        /// <summary>
        /// File copy
        /// </summary>
        public interface ICopy
        {
            /// <summary>
            /// Returns a string from the platform implementation, presumably the path of the copy.
            /// Callers should use the returned value rather than assume the destination.
            /// </summary>
            string CopyFile(string filepath, string filename);

            void DeleteMedia(string path);

            /// <summary>
            /// Takes a source path and a destination path and returns a string produced by the
            /// platform code.
            /// </summary>
            string RotateImage(string path, string destinationpath);
        }

        public enum ModelsIos
        {
            Default,
            Iphone_X
        }

        /// <summary>
        /// Tags every EndOperationEventArgs, so handlers switch on this value to tell apart
        /// download, BLE, MQTT, popup and other completions.
        /// </summary>
        public enum EnumEventType
        {
            Generic,
            Error,
            WsDownload,
            WsUpload,
            FileWrite,
            FileRead,
            BleCallback,
            receivenewlistnetwork,
            receivenewconfigurationstring,
            requestRefreshMainMenu,
            receivelistusers,
            EventCameraWorkCompleted,
            EventPlayScene,
            EventStopScene,
            EventTouchItem,
            EventSelectedItem,
            EventDeleteItem,
            EventCancelOperation,
            DisplayAlert,
            EventAlertPopup,
            EventSwitchAlertPopup,
            EventMiniGwStatePopup,
            EventProximityResetAlertPopup,
            EventTypePopup,
            EventTimePickerPopup,
            EventDatePickerPopup,
            EventInputPopup,
            EventCloseInputPopup,
            EventChoosePopup,
            EventPirSensorPopup,
            EventLightSensorPopup,
            EventLightSensorThresholdPopup,
            EventSwitchPopup,
            EventSwitchCommandMenuPopup,
            EventSwitchEditCommandPopup,
            EventIconPopup,
            EventMenuPopup,
            EventCloseMenuPopup,
            EventScenePopup,
            EventSceneClosePopup,
            EventDynamicScenePopup,
            EventSceneStoredPopup,
            EventLoadingPopup,
            receiveDateTimeFromServer,
            EventRemoveUserNetwork,
            EventAddUserNetwork,
            EventUSerModePopup,
            EventPasswordPopup,
            requestRefreshLogin,
            EventSelectedGroup,
            receivenewsdetail,
            receivenews,
            receiveimage,
            receiveChannels,
            channelSubscribed,
            EventMqttConnected,
            EventMqttFailed,
            EventMqttResponse,
            EventMqttCommunicationTimeout,
            EventAddDeviceForAlexa,
            EventRemoveDeviceForAlexa,
            EventAlexaDisabled,
            EventMultiSelectionCalendar,
            EventGetAllMonthSelectionCalendar
        }

        public enum DetailPageRequestOnRoot
        {
            Default, SimpleLogin, PasswordRecovery, SignUp, SelectionAccessMode
        }

        /// <summary>
        /// Handlers receive the sender and an EndOperationEventArgs whose Type says which operation
        /// ended.
        /// </summary>
        public delegate void EndOperationHandler(object sender, EndOperationEventArgs e);
        /// <summary>
        /// Provides information about an operation that has finished
        /// </summary>
        public class EndOperationEventArgs : EventArgs
        {
            EnumEventType _type;
            /// <summary>
            /// Static, so one flag covers every instance. The constructor only reads it, so a timer
            /// starts on each construction while it stays false.
            /// </summary>
            public static bool timerRefreshRunning = false;
            /// <summary>
            /// Initializes a new instance of the <see cref="EndOperationEventArgs"/> class.
            /// </summary>
            /// <param name="type">Type of operation.</param>
            public EndOperationEventArgs(EnumEventType type)
            {
                _type = type;

                // Every new args object starts with zero attempts, whatever operation it
                // describes.
                attemps = 0;

                //start timer
                if (!EndOperationEventArgs.timerRefreshRunning)
                {
#pragma warning disable CS0618
                    Device.StartTimer(new TimeSpan(0, 0, 1), tick_MasterTimerRefresh);
#pragma warning restore CS0618
                }

            }

            /// <summary>
            /// Gets or sets the message received.
            /// </summary>
            /// <value>The message.</value>
            public string Message { get; set; }

            /// <summary>
            /// Gets or sets the state of the operation.
            /// </summary>
            /// <value>The state.</value>
            public int state { get; set; }

            /// <summary>
            /// Gets or sets the type of operation.
            /// </summary>
            /// <value>The type of operation.</value>
            public EnumEventType Type { get { return _type; } set { _type = value; } }

            /// <summary>
            /// Gets or sets the response data.
            /// </summary>
            /// <value>The data.</value>
            public object Data { get; set; }

            /// <summary>
            /// Identifies the request this result belongs to. It stays Guid.Empty unless a caller
            /// sets it.
            /// </summary>
            public Guid IDRequest { get; set; }

            /// <summary>
            /// Reset to zero by the constructor and otherwise changed only by callers.
            /// </summary>
            public int attemps { get; set; }
            /// <summary>
            /// Defaults to false because the constructor does not set it.
            /// </summary>
            public bool relaunchable { get; set; }
        }
    }
}
