namespace Draderex
{
    public partial class App
    {
        /// <summary>
        /// Login results: the codes IsAccountEnabled_v2 answers (WsCentral puts them in state).
        /// 1 = enabled, -4 = not enabled (not validated yet), 0 = no such account, -3 = wrong
        /// password.
        /// </summary>
        public enum WSResponse
        {
            ok = 1,
            not_valid = -4,
            ko = 0,
            badPassword = -3
        }
    }
}
