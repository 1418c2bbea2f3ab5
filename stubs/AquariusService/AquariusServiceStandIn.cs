// Stand-in of the Aquarius web service that AquariusService.Models.AquariusHelper calls.
// It listens on 127.0.0.1 at the port it is given (0: a free one) and serves, as JSON, the
// scripts and drugs of the data file it is given:
//   {"scripts":[{"id":"1001","patientId":"501","drugId":"20","dispensedDate":"2024-03-01T09:00:00",...}],
//    "drugs":[{"id":"20","scode":"PAR500","barcodes":["931..."],...}]}
// Routes:
//   GET /scripts?from=<date>    {"scripts":[ids dispensed on or after the date, by date]}
//   GET /scripts?after=<number> {"scripts":[ids with a native number above it, by number]}
//   GET /scripts/{id}           the script, or 404
//   GET /drugs/{id}             the drug, or 404
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AquariusService.StandIn
{
    public class AquariusServiceStandIn : IDisposable
    {
        private readonly JArray scripts;
        private readonly JArray drugs;
        private readonly HttpListener listener = new HttpListener();

        public string Url { get; }

        public AquariusServiceStandIn(string dataFile, int port)
        {
            JObject data = JObject.Parse(File.ReadAllText(dataFile));
            scripts = (JArray)data["scripts"] ?? new JArray();
            drugs = (JArray)data["drugs"] ?? new JArray();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int status = 200;
                string body;
                try
                {
                    body = Answer(ctx.Request, ref status);
                }
                catch (Exception ex)
                {
                    status = 400;
                    body = ex.Message;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.OutputStream.Close();
            }
        }

        private string Answer(HttpListenerRequest request, ref int status)
        {
            string[] parts = request.Url.AbsolutePath.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (request.HttpMethod == "GET" && parts.Length == 1 && parts[0].Equals("scripts", StringComparison.OrdinalIgnoreCase))
            {
                string from = request.QueryString["from"];
                string after = request.QueryString["after"];
                var ids = from != null
                    ? scripts.Where(s => (DateTime)s["dispensedDate"] >= DateTime.Parse(from, CultureInfo.InvariantCulture))
                             .OrderBy(s => (DateTime)s["dispensedDate"])
                    : scripts.Where(s => long.Parse((string)s["id"]) > long.Parse(after))
                             .OrderBy(s => long.Parse((string)s["id"]));
                return new JObject(new JProperty("scripts", new JArray(ids.Select(s => (string)s["id"])))).ToString();
            }
            if (request.HttpMethod == "GET" && parts.Length == 2)
            {
                JArray list = parts[0].Equals("scripts", StringComparison.OrdinalIgnoreCase) ? scripts
                    : parts[0].Equals("drugs", StringComparison.OrdinalIgnoreCase) ? drugs : null;
                JToken item = list?.FirstOrDefault(x => (string)x["id"] == Uri.UnescapeDataString(parts[1]));
                if (item != null)
                    return item.ToString();
            }
            status = 404;
            return "{}";
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
