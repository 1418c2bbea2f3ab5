// Stand-in for the new Ralderex WCF services: console entry. Usage: RalderexServices.exe <data.json> [port]
using System;

namespace Stubs.RalderexServices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: RalderexServices.exe <data.json> [port]");
                return 1;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;
            using (var host = new RalderexServicesHost(args[0], port))
            {
                Console.WriteLine("Ralderex services at " + host.BaseUrl + "; press Enter to stop.");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
