// Stand-in for the SolreniaNXT REST API (the dispensing system's cloud API): console host.
// Usage: SolreniaNXTApi <port> <data.json> <accessKey> <apiKey> <subscriptionKey>
using System;

namespace SolreniaNXTApi
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.Error.WriteLine("usage: SolreniaNXTApi <port> <data.json> <accessKey> <apiKey> <subscriptionKey>");
                return 2;
            }
            using (var server = new SolreniaNXTApiServer(args[1], args[2], args[3], args[4]))
            {
                server.Start(int.Parse(args[0]));
                Console.WriteLine("SolreniaNXT API stand-in at " + server.BaseUrl + " (Enter stops it)");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
