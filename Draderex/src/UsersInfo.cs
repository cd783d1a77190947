using System.Collections.Generic;

namespace Draderex
{
    /// <summary>
    /// The users a network is shared with (NetworkInfo.Users).
    /// </summary>
    public class UsersInfo
    {
        public UsersInfo()
        {
            ListUsers = new List<AppUser>();
        }

        public List<AppUser> ListUsers { get; set; }
    }
}
