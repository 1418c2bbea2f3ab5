// Stand-in for the SolreniaNXT REST API (the dispensing system's cloud API, behind an API gateway).
// It serves, on 127.0.0.1 at the port it is given, the routes the dispenseSolreniaNXTService
// managers call, over the facilities, prescribers, patients and dispense scripts of a JSON data file
// ({"Facilities":[..],"Prescribers":[..],"Patients":[..],"DispenseScripts":[..]}), filtered by what the
// client sends; every GET answers a JSON array. POST /nxtq/queue records what it receives.
// Every call must carry the gateway's Ocp-Apim-Subscription-Key and a SolreniaAccessKey or SolreniaApiKey.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SolreniaNXTApi
{
    /// <summary>
    /// One POST received on /nxtq/queue.
    /// </summary>
    public class QueuedEntry
    {
        public string SourceSystem { get; set; }
        public string Body { get; set; }
    }

    public class SolreniaNXTApiServer : IDisposable
    {
        private readonly JObject data;
        private readonly string accessKey;
        private readonly string apiKey;
        private readonly string subscriptionKey;
        private HttpListener listener;
        private Thread loop;

        public List<QueuedEntry> Queue { get; } = new List<QueuedEntry>();

        /// <summary>
        /// The apiURL the managers take: http://127.0.0.1:port/api (no trailing slash).
        /// </summary>
        public string BaseUrl { get; private set; }

        public SolreniaNXTApiServer(string dataFile, string accessKey, string apiKey, string subscriptionKey)
        {
            using (var reader = new JsonTextReader(new StreamReader(dataFile)) { DateParseHandling = DateParseHandling.None })
            {
                data = JObject.Load(reader);
            }
            this.accessKey = accessKey;
            this.apiKey = apiKey;
            this.subscriptionKey = subscriptionKey;
        }

        public void Start(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/api";
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            loop = new Thread(Serve) { IsBackground = true };
            loop.Start();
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
                try
                {
                    Handle(ctx);
                }
                catch (Exception ex)
                {
                    Reply(ctx, 500, new JObject(new JProperty("message", ex.Message)));
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string[] seg = req.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (seg.Length == 0 || !seg[0].Equals("api", StringComparison.OrdinalIgnoreCase))
            {
                Reply(ctx, 404, new JObject(new JProperty("message", "Resource not found")));
                return;
            }
            seg = seg.Skip(1).ToArray();
            string route = string.Join("/", seg.Select((s, i) => long.TryParse(s, out _) ? "{id}" : s)).ToLowerInvariant();
            long id = seg.Length > 0 && long.TryParse(seg[seg.Length - 1], out long n) ? n : 0;

            bool pii = route == "dispensescripts/pii/patient/{id}";
            string deny = CheckKeys(req, pii);
            if (deny != null)
            {
                Reply(ctx, 401, new JObject(new JProperty("message", deny)));
                return;
            }

            if (req.HttpMethod == "POST" && route == "nxtq/queue")
            {
                EnqueueScript(ctx);
                return;
            }
            if (req.HttpMethod != "GET")
            {
                Reply(ctx, 405, new JObject(new JProperty("message", "Method not allowed")));
                return;
            }

            DateTime? since = ParseDate(req.QueryString["modifiedDateTime"]);
            DateTime? from = ParseDate(req.QueryString["fromDate"]);
            DateTime? to = ParseDate(req.QueryString["toDate"]);
            IEnumerable<JToken> result;
            switch (route)
            {
                case "facilities":
                    result = Modified(Set("Facilities"), since);
                    break;
                case "prescribers":
                    result = Modified(Set("Prescribers"), since);
                    break;
                case "prescribers/{id}":
                    result = Set("Prescribers").Where(x => (long?)x["Id"] == id);
                    break;
                case "patients/facility/{id}":
                    result = Modified(Set("Patients").Where(x => (long?)x["FacililityId"] == id), since);
                    break;
                case "patients/patients/{id}":
                    result = Set("Patients").Where(x => (long?)x["Id"] == id);
                    break;
                case "dispensescripts":
                    result = Dispensed(Set("DispenseScripts"), from, to);
                    break;
                case "dispensescripts/patient/{id}":
                case "dispensescripts/pii/patient/{id}":
                    result = Dispensed(Set("DispenseScripts").Where(x => (long?)x["PatientId"] == id), from, to);
                    break;
                default:
                    Reply(ctx, 404, new JObject(new JProperty("message", "Resource not found")));
                    return;
            }
            Reply(ctx, 200, new JArray(result.ToArray()));
        }

        /// <summary>
        /// Returns why the call is refused, or null. The PII route takes only the SolreniaApiKey.
        /// </summary>
        private string CheckKeys(HttpListenerRequest req, bool apiKeyOnly)
        {
            if (req.Headers["Ocp-Apim-Subscription-Key"] != subscriptionKey)
            {
                return "Access denied due to invalid subscription key.";
            }
            bool byApiKey = req.Headers["SolreniaApiKey"] != null && req.Headers["SolreniaApiKey"] == apiKey;
            bool byAccessKey = !apiKeyOnly && req.Headers["SolreniaAccessKey"] != null && req.Headers["SolreniaAccessKey"] == accessKey;
            return byApiKey || byAccessKey ? null : "Invalid or missing Solrenia key.";
        }

        private void EnqueueScript(HttpListenerContext ctx)
        {
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            JObject script;
            try
            {
                script = JObject.Parse(body);
            }
            catch (JsonException ex)
            {
                Reply(ctx, 400, new JObject(new JProperty("message", "Body is not a JSON object: " + ex.Message)));
                return;
            }
            int position;
            lock (Queue)
            {
                Queue.Add(new QueuedEntry { SourceSystem = ctx.Request.Headers["SourceSystem"], Body = body });
                position = Queue.Count;
            }
            Reply(ctx, 200, new JObject(new JProperty("QueueId", position), new JProperty("ScriptNumber", script["ScriptNumber"])));
        }

        private IEnumerable<JToken> Set(string name)
        {
            return (data[name] as JArray) ?? new JArray();
        }

        private static IEnumerable<JToken> Modified(IEnumerable<JToken> items, DateTime? since)
        {
            return since == null ? items : items.Where(x => ParseDate((string)x["ModifiedDateTime"]) >= since);
        }

        private static IEnumerable<JToken> Dispensed(IEnumerable<JToken> items, DateTime? from, DateTime? to)
        {
            return items.Where(x =>
            {
                DateTime? d = ParseDate((string)x["DispenseDate"]);
                return (from == null || d >= from) && (to == null || d <= to);
            });
        }

        private static DateTime? ParseDate(string s)
        {
            DateTime d;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : (DateTime?)null;
        }

        private static void Reply(HttpListenerContext ctx, int status, JToken body)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = buffer.Length;
            ctx.Response.OutputStream.Write(buffer, 0, buffer.Length);
            ctx.Response.Close();
        }

        public void Dispose()
        {
            if (listener != null && listener.IsListening)
            {
                listener.Stop();
                listener.Close();
            }
        }
    }
}
