using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Name and avatar are stored as given, with no checks.
    /// </summary>
    public class User
    {
        public string Name { get; set; }
        public string Avatar { get; set; }
        
        public User(string name, string avatar)
        {
            this.Name = name;
            this.Avatar = avatar;
        }

        /// <summary>
        /// User kinds as the pages name them (values of AppUser.Typeusr).
        /// </summary>
        public static class UserType
        {
            public const AppUser.Typeusr ADMIN = AppUser.Typeusr.Administrator;
        }
    }
}
