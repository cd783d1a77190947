namespace Draderex
{
    public partial class App
    {
        /// <summary>
        /// Login results: the codes IsAccountEnabled_v2 answers (WsCentral puts them in state).
        /// 1 = enabled, 0 = no such account, -1 = server error, -3 = wrong password.
        /// </summary>
        public enum WSResponse
        {
            ok = 1,
            not_valid = 0,
            ko = -1,
            badPassword = -3
        }
    }
}
