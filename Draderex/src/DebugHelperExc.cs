using System;

namespace Draderex
{
    /// <summary>
    /// Reports an exception a page caught and swallowed, with the place it was caught.
    /// </summary>
    public static class DebugHelperExc
    {
        public static void ProcessException(string Where, Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(Where + ": " + ex);
        }
    }
}
