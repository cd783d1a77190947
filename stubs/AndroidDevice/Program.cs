// Stand-in for the phone's screen and a person's fingers: reads commands from stdin, one a line, and prints the screen after each.
using System;

namespace AndroidDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var device = new Device())
            {
                device.Start();
                Console.WriteLine(device.Report());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                    {
                        continue;
                    }

                    Console.WriteLine(device.Execute(line));
                    if (device.HasQuit)
                    {
                        break;
                    }
                }
            }

            return 0;
        }
    }
}
