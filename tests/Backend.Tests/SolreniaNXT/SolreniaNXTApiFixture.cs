/*
 * Picks a free loopback port by binding a TcpListener to port 0, reading the port it was given and
 * releasing it. It then starts the server on that port over the data file with the three keys.
 * Tests reach the server through Url, and Dispose stops it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SolreniaNXTApi;

namespace Backend.Tests.SolreniaNXT
{
    /// <summary>
    /// Starts the SolreniaNXT API stand-in in-process on a free 127.0.0.1 port over the test data file.
    /// </summary>
    public class SolreniaNXTApiFixture : IDisposable
    {
        /// <summary>
        /// These three values are handed to the server, and clients in the tests must send the same
        /// ones.
        /// </summary>
        public const string AccessKey = "access-key-1";
        public const string ApiKey = "api-key-1";
        public const string SubscriptionKey = "sub-key-1";

        public SolreniaNXTApiServer Server { get; }

        public string Url => Server.BaseUrl;

        public SolreniaNXTApiFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            // Stopping the probe releases the port so that Server.Start can bind to it.
            probe.Stop();
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolreniaNXT", "solrenia_nxt_data.json");
            Server = new SolreniaNXTApiServer(data, AccessKey, ApiKey, SubscriptionKey);
            Server.Start(port);
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
