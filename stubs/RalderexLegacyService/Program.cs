// Console host of the Ralderex legacy data-access service stand-in (see LegacyDataAccessStandIn.cs).
// Usage: mono RalderexLegacyService.exe <port> <data.json>
using System;

namespace RalderexLegacyService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: RalderexLegacyService <port> <data.json>");
                return 2;
            }
            using (var standIn = new LegacyDataAccessStandIn(args[1]))
            {
                standIn.Start(int.Parse(args[0]));
                Console.WriteLine("Serving {0}; press Enter to stop.", standIn.Address);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
