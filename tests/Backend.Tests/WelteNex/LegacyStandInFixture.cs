using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using RalderexLegacyService;
using WelteNex.DataAccessApi;

namespace Backend.Tests.WelteNex
{
    /// <summary>
    /// Starts the legacy data-access stand-in on a free 127.0.0.1 port over ralderex-legacy.json and
    /// builds the client the way the caller does (binding + address).
    /// </summary>
    public class LegacyStandInFixture : IDisposable
    {
        private readonly LegacyDataAccessStandIn standIn;

        public LegacyDataAccessServiceClient Client { get; private set; }

        public LegacyStandInFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            standIn = new LegacyDataAccessStandIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WelteNex", "ralderex-legacy.json"));
            standIn.Start(port);
            Client = new LegacyDataAccessServiceClient(new BasicHttpBinding(), new EndpointAddress(standIn.Address));
        }

        public void Dispose()
        {
            Client.Abort();
            standIn.Dispose();
        }
    }
}
