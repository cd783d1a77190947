using System;
using Newtonsoft.Json;

namespace Draderex
{
    public partial class GlobalSettings
    {
        public const string CredentialsFileName = "credentials.json";

        /// <summary>
        /// The stored user. With a name, only a stored user of that name is returned; otherwise
        /// (or with nothing stored) a new unknown user. Never null. A stored user comes back as
        /// known on this device (LocalExists).
        /// </summary>
        public AppUser LoadCredentials(string username)
        {
            try
            {
                string text = ReadFile(CredentialsFileName);
                if (text != "")
                {
                    AppUser stored = JsonConvert.DeserializeObject<AppUser>(text);
                    if (stored != null && stored.Name != null && stored.Name != "" && (username == "" || stored.Name == username))
                    {
                        stored.LocalExists = true;
                        stored.RememberMe(stored.SaveCredentials);
                        stored.tempUserName = "";
                        stored.tempPwd = "";
                        return stored;
                    }
                }
            }
            catch (Exception)
            {
            }
            return new AppUser();
        }

        /// <summary>
        /// Stores App.CurrentUser; its password only when the user asked to remember it.
        /// </summary>
        public void SaveCredentials()
        {
            try
            {
                AppUser user = App.CurrentUser.Clone();
                if (!user.SaveCredentials)
                    user.pwd = "";
                user.tempPwd = "";
                user.tempUserName = "";
                WriteFile(CredentialsFileName, JsonConvert.SerializeObject(user));
            }
            catch (Exception)
            {
            }
        }
    }
}
