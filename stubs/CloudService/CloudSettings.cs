// Stands in for the cloud web service's configuration: its data folder and the service password the app's calls must carry.
using Microsoft.Extensions.Configuration;

namespace CloudService
{
    /// <summary>
    /// Read from the command line (--data PATH, --ws-password TEXT, --support-address MAIL) or
    /// the environment (CLOUD_DATA, CLOUD_WS_PASSWORD, CLOUD_SUPPORT_ADDRESS). WsPassword
    /// defaults to the app's default (GlobalSettings.WsPassword).
    /// </summary>
    public class CloudSettings
    {
        public string DataFolder { get; set; } = "cloud-data";
        public string WsPassword { get; set; } = "DraderexWsPassword";
        public string SupportAddress { get; set; } = "support@draderex.example";

        public static CloudSettings From(IConfiguration configuration)
        {
            CloudSettings settings = new CloudSettings();
            settings.DataFolder = configuration["data"] ?? configuration["CLOUD_DATA"] ?? settings.DataFolder;
            settings.WsPassword = configuration["ws-password"] ?? configuration["CLOUD_WS_PASSWORD"] ?? settings.WsPassword;
            settings.SupportAddress = configuration["support-address"] ?? configuration["CLOUD_SUPPORT_ADDRESS"] ?? settings.SupportAddress;
            return settings;
        }
    }
}
