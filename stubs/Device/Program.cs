// Stand-in device: the console program. It boots the device with the app, then reads one command a
// line from standard input and prints the screen after each.
using System;

namespace Stubs.Device
{
    public static class Program
    {
        /// <summary>
        /// Options: --data DIR, the device's data folder (default ./device-data). Commands end at
        /// "quit" or at the end of the input.
        /// </summary>
        public static int Main(string[] args)
        {
            var dataDirectory = "device-data";
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataDirectory = args[++i];
                }
            }

            using (var device = new Device(dataDirectory))
            {
                Console.WriteLine(device.Start());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line == "quit")
                    {
                        break;
                    }
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    if (Console.IsInputRedirected)
                    {
                        Console.WriteLine("> " + line);
                    }
                    Console.WriteLine(device.Run(line));
                }
            }
            return 0;
        }
    }
}
