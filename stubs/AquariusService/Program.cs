// Stand-in of the Aquarius web service: console start.
// Usage: AquariusServiceStandIn.exe <data file> [port]   (port 0 or none: a free port)
using System;

namespace AquariusService.StandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: AquariusServiceStandIn <data file> [port]");
                return 2;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;
            using (var service = new AquariusServiceStandIn(args[0], port))
            {
                Console.WriteLine("Aquarius web service stand-in at {0} (Enter stops it)", service.Url);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
