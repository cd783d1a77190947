// Stands in for the BLL mini gateway: one line on standard output for each thing it is asked and does.
using System;

namespace Gateway
{
    public static class Log
    {
        static readonly object sync = new object();

        public static void Write(string part, string text)
        {
            lock (sync)
            {
                Console.Out.WriteLine(part + ": " + text.Replace("\r", "\\r").Replace("\n", "\\n"));
                Console.Out.Flush();
            }
        }
    }
}
