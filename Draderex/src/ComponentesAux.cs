using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using Xamarin.Forms;
using Draderex;
using System.Diagnostics;
using SkiaSharp;
using Draderex.Animations;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Animations;

namespace Draderex
{
    public static class AssemblyGlobal
    {
        public const string Company = "UXDivers";
        public const string ProductLine = "Grial UIKit";
        public const string Year = "2017";
        public const string Copyright = "UXDivers - " + Year;

        public const string Configuration
#if OS_CUSTOM
        = "Custom";
#elif OS_GRIAL
        = ProductLine;
#else
        = "Unkown";
#endif
    }

    public interface Issh
    {
        Task<bool> Connect1(string ip);
        Task<bool> Connect(string ip);
        Task Disconnect();
        Task Disconnect1();
        Task<bool> Login1(string user, string pwd);
        Task<bool> Login(string user, string pwd);
        Task<bool> SendCommand(string command, string ip);
        Task<string> SendCommandAndReturnResponse(string command, string ip);

        Task<bool> UploadFile(FolderType folder, string RemotePath, string File_Path, string FileName);

        Task DownloadFile(string my_filename, string my_path_gateway, FolderType localFolder);
    }

    public enum tipomedia
    {
        foto,
        video,
        fromfile
    };

    public enum ControlDriver
    {
        /// <summary>
        /// Driver controls RGB colors
        /// </summary>
        RGB,
        /// <summary>
        /// Driver controls RGB and White colors
        /// </summary>
        RGBW,
        /// <summary>
        /// Driver controls White color only
        /// </summary>
        W,
        /// <summary>
        /// Driver controls White color only by adjusting color temperature
        /// </summary>
        TW,
        /// <summary>
        /// Driver controls White color only by adjusting color temperature and power
        /// </summary>
        WW,
        /// <summary>
        /// Driver controls White color only by adjusting color temperature and power
        /// When using direct control, the power is lower bound, where 0 is working/100 is end of life
        /// </summary>
        WWDirect,
        /// <summary>
        /// Driver controls White color only by adjusting color temperature and power
        /// When using indirect control, the power is upper bound, where 0 is end of life/100 is working
        /// </summary>
        WWIndirect,
        /// <summary>
        /// Driver controls RGB brightness as if it is a single white color
        /// There is no color temperature or power otimization.
        /// </summary>
        Switch,
        Unknow
    }

    //Guardar en fichero
    public enum FolderType
    {
        UserDocument,
        ApplicationData
    }

    //Interfaces para guardar ficheros
    public interface IFileManager
    {
        Task SaveTextAsync(String filename, FolderType type, String text, bool append);
        Task<String> LoadTextAsync(String filename, FolderType type);
        String LoadText(string filename, FolderType type);
        bool FileExists(string filename, FolderType type);
        void Deletefile(string filename, FolderType type);
        void WriteLog(string filename, string text);
        string GetCompletePath(string filename, FolderType type);
        string SaveImage(byte[] imgbytes, string filename, FolderType type);
        byte[] LoadImage(string filename, FolderType type);
        byte[] LoadImage2(string filename, string filePath);
    }
    public interface IScreenManager
    {
        void KeepScreenOn();
    }
    public interface ICustomCompression
    {
        string CompressString(string text);
        string CompressString2(byte[] buffer);
        string DecompressString(string compressedText);
        byte[] DecompressString2(string compressedText);
    }

    public interface IQrCodeScanningService
    {
        Task<string> ScanAsync();
    }
    public interface InterfaceMQTT
    {
        Boolean ConnectMQTT(String IpAddress);
        Boolean DisconnectMQTT();
        event EventHandler SomeEvent;
        void OnSomeEvent(EventArgs e);
        Boolean Subscrive(string Topic);
        Boolean SendMessage(string Topic, string Message);
        Boolean SendMessage(string Topic, byte[] Message);
    }
}
