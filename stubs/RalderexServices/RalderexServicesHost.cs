// Stand-in for the new Ralderex WCF services: hosts the five services with basicHttpBinding on
// 127.0.0.1 at a given port (0 picks a free one), under the paths the managers append.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;

namespace Stubs.RalderexServices
{
    public class RalderexServicesHost : IDisposable
    {
        private readonly List<ServiceHost> hosts = new List<ServiceHost>();

        /// <summary>
        /// The server URL the managers take, e.g. http://127.0.0.1:8080 (no trailing slash).
        /// </summary>
        public string BaseUrl { get; private set; }

        /// <summary>
        /// The QueueRepeat calls the script service accepted, in order.
        /// </summary>
        public List<QueuedRepeat> QueuedRepeats { get; } = new List<QueuedRepeat>();

        public RalderexServicesHost(string dataFile, int port)
        {
            var data = RalderexData.Load(dataFile);
            if (port == 0)
            {
                port = FreePort();
            }
            BaseUrl = "http://127.0.0.1:" + port;

            Open(new CustomerServiceStub(data), typeof(NewWelteNex.CustomerService.ICustomerService), "/Customer/CustomerService");
            Open(new ScriptServiceStub(data, QueuedRepeats), typeof(NewWelteNex.ScriptService.IScriptService), "/Script/ScriptService");
            Open(new ProductServiceStub(data), typeof(NewWelteNex.ProductService.IProductService), "/Product/ProductService");
            Open(new PrescriberServiceStub(data), typeof(NewWelteNex.PrescriberService.IPrescriberService), "/Prescriber/PrescriberService");
            Open(new FacilityServiceStub(data), typeof(NewWelteNex.FacilityService.IFacilityService), "/Facility/FacilityService");
        }

        private void Open(object service, Type contract, string path)
        {
            var host = new ServiceHost(service, new Uri(BaseUrl + path));
            host.AddServiceEndpoint(contract, new BasicHttpBinding(), "");
            host.Open();
            hosts.Add(host);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            foreach (var host in hosts)
            {
                try { host.Close(); } catch { host.Abort(); }
            }
            hosts.Clear();
        }
    }
}
