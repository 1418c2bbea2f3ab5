// Console host of the stand-in for the Z dispensing system's REST API (see ZApiServer.cs).
// Usage: ZApi.exe <data.json> [port]   (port 0 or none: a free port is chosen)
using System;

namespace ZApi
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ZApi <data.json> [port]");
                return 2;
            }
            using (var server = new ZApiServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                server.Start();
                Console.WriteLine("Z API stand-in listening on " + server.Url + " (Enter to stop)");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
