// Stand-in for the Z dispensing system's REST API (login, batch dispensing, clients, doctors,
// scripts, stock), as called by ZServiceManager. It serves over HttpListener on 127.0.0.1 the
// records of a JSON data file it is given, filtering them by the query each call sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZApi
{
    /// <summary>
    /// Data file: { "accounts": [{userName, storeKey, vendorKey}], "nursingHomes": [{id, code, ...}],
    /// "clients": [{id, clientNo, ..., nursingHomeID}], "doctors": [...], "scripts": [...], "stock": [...] }.
    /// Records are served as written; a client's nursingHomeInfo is filled from nursingHomes.
    /// </summary>
    public class ZApiServer : IDisposable
    {
        private readonly JObject data;
        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> tokens = new HashSet<string>();
        private Thread thread;

        /// <summary>Every batch posted to Api/BatchDispensing/Post, in order.</summary>
        public List<JObject> Batches { get; } = new List<JObject>();

        public string Url { get; private set; }

        public ZApiServer(string dataFile, int port = 0)
        {
            data = JObject.Parse(File.ReadAllText(dataFile));
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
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
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            string body;
            try
            {
                string path = "/" + string.Join("/", ctx.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToLowerInvariant();
                string requestBody = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                if (path == "/api/login/user")
                {
                    body = Login(ParseQuery(requestBody), ref status);
                }
                else if (!Authorised(ctx.Request.Headers["Authorization"]))
                {
                    status = 401;
                    body = "{\"message\":\"Authorization has been denied for this request.\"}";
                }
                else
                {
                    var q = ParseQuery(ctx.Request.Url.Query.TrimStart('?'));
                    switch (path)
                    {
                        case "/api/batchdispensing/post": body = PostBatch(JObject.Parse(requestBody)); break;
                        case "/api/client/nursinghome": body = new JArray(NursingHomeClients(q).Select(c => c["id"])).ToString(); break;
                        case "/api/client/dispenseinfo":
                        case "/api/client/query": body = Page(QueryClients(q), q).ToString(); break;
                        case "/api/doctor/query": body = new JArray(Where("doctors", "id", Values(q, "DoctorIds"), Id)).ToString(); break;
                        case "/api/script/query": body = new JArray(QueryScripts(q)).ToString(); break;
                        case "/api/stock/query": body = new JArray(Where("stock", "id", Values(q, "StockID"), Id)).ToString(); break;
                        default: status = 404; body = "{\"message\":\"No resource " + path + "\"}"; break;
                    }
                }
            }
            catch (Exception ex)
            {
                status = 400;
                body = JsonConvert.SerializeObject(new { message = ex.Message });
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        /// <summary>
        /// The password of the day: upper-case hex SHA-256 of the UTC date (ddMMyyyy) followed by
        /// the store key, then the vendor key in plain text.
        /// </summary>
        private string Login(Dictionary<string, List<string>> form, ref int status)
        {
            string user = Values(form, "username").FirstOrDefault();
            string password = Values(form, "password").FirstOrDefault();
            foreach (JToken account in Items("accounts"))
            {
                if (!string.Equals((string)account["userName"], user, StringComparison.OrdinalIgnoreCase))
                    continue;
                using (var sha = SHA256.Create())
                {
                    byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(DateTime.UtcNow.ToString("ddMMyyyy") + (string)account["storeKey"]));
                    string expected = BitConverter.ToString(hash).Replace("-", "") + (string)account["vendorKey"];
                    if (expected == password)
                    {
                        string token = Guid.NewGuid().ToString("N");
                        lock (tokens) tokens.Add(token);
                        return JsonConvert.SerializeObject(new { token });
                    }
                }
            }
            status = 400;
            return "{\"error\":\"invalid_grant\",\"error_description\":\"The user name or password is incorrect.\"}";
        }

        private bool Authorised(string header)
        {
            if (header == null || !header.StartsWith("Bearer "))
                return false;
            lock (tokens) return tokens.Contains(header.Substring(7).Trim());
        }

        /// <summary>Records the batch; replies with the script ids it knows and those it does not.</summary>
        private string PostBatch(JObject batch)
        {
            lock (Batches) Batches.Add(batch);
            var ids = ((JArray)batch["scripts"] ?? new JArray()).Select(s => (string)s["scriptId"]).ToList();
            var known = new HashSet<string>(Items("scripts").Select(s => Id((string)s["id"])));
            return JsonConvert.SerializeObject(new
            {
                batchId = (string)batch["batchId"],
                accepted = ids.Where(i => known.Contains(Id(i))),
                rejected = ids.Where(i => !known.Contains(Id(i)))
            });
        }

        private IEnumerable<JObject> NursingHomeClients(Dictionary<string, List<string>> q)
        {
            var codes = Values(q, "nursingHomeCodes").Select(c => c.ToUpperInvariant()).ToList();
            return AllClients().Where(c => c["nursingHomeInfo"] != null && codes.Contains(((string)c["nursingHomeInfo"]["code"] ?? "").ToUpperInvariant()));
        }

        /// <summary>ClientNos, ClientIDs, Keyword (prefix of first name or surname), IsNursingHomePatient.</summary>
        private IEnumerable<JObject> QueryClients(Dictionary<string, List<string>> q)
        {
            var nos = Values(q, "ClientNos");
            var ids = Values(q, "ClientIDs").Select(Id).ToList();
            string keyword = Values(q, "Keyword").FirstOrDefault();
            bool homeOnly = string.Equals(Values(q, "IsNursingHomePatient").FirstOrDefault(), "true", StringComparison.OrdinalIgnoreCase);
            return AllClients().Where(c =>
                (nos.Count == 0 || nos.Contains((string)c["clientNo"])) &&
                (ids.Count == 0 || ids.Contains(Id((string)c["id"]))) &&
                (string.IsNullOrEmpty(keyword) || StartsWith(c["firstName"], keyword) || StartsWith(c["surname"], keyword)) &&
                (!homeOnly || c["nursingHomeInfo"] != null));
        }

        /// <summary>PatientID, DispensedDateFrom, ScriptNos, DispensedDrugIds (compared without dashes).</summary>
        private IEnumerable<JToken> QueryScripts(Dictionary<string, List<string>> q)
        {
            var patients = Values(q, "PatientID").Select(Id).ToList();
            var clientNos = AllClients().Where(c => patients.Contains(Id((string)c["id"]))).Select(c => (string)c["clientNo"]).ToList();
            string from = Values(q, "DispensedDateFrom").FirstOrDefault();
            var nos = Values(q, "ScriptNos");
            var drugs = Values(q, "DispensedDrugIds").Select(Id).ToList();
            return Items("scripts").Where(s =>
                (patients.Count == 0 || clientNos.Contains((string)s["patientNo"])) &&
                (from == null || (s["dispensedDate"] != null && (DateTime)s["dispensedDate"] >= DateTime.Parse(from))) &&
                (nos.Count == 0 || nos.Contains((string)s["scriptNo"])) &&
                (drugs.Count == 0 || drugs.Contains(Id((string)s["drugDispensedID"]))));
        }

        private static JArray Page(IEnumerable<JObject> items, Dictionary<string, List<string>> q)
        {
            int page = int.TryParse(Values(q, "Page").FirstOrDefault(), out int p) ? p : 1;
            int size = int.TryParse(Values(q, "PageSize").FirstOrDefault(), out int s) ? s : int.MaxValue;
            return new JArray(items.Skip((Math.Max(page, 1) - 1) * size).Take(size));
        }

        /// <summary>Clients with nursingHomeInfo filled from the nursing home their nursingHomeID names.</summary>
        private IEnumerable<JObject> AllClients()
        {
            foreach (JObject client in Items("clients"))
            {
                var copy = (JObject)client.DeepClone();
                var home = Items("nursingHomes").FirstOrDefault(h => Id((string)h["id"]) == Id((string)client["nursingHomeID"]));
                if (home != null)
                    copy["nursingHomeInfo"] = home.DeepClone();
                yield return copy;
            }
        }

        private IEnumerable<JToken> Items(string name)
        {
            return (JArray)data[name] ?? new JArray();
        }

        private IEnumerable<JToken> Where(string name, string field, List<string> wanted, Func<string, string> norm)
        {
            var keys = wanted.Select(norm).ToList();
            return Items(name).Where(x => keys.Contains(norm((string)x[field])));
        }

        private static bool StartsWith(JToken value, string prefix)
        {
            return ((string)value ?? "").StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>GUIDs and codes compared without dashes and case.</summary>
        private static string Id(string value)
        {
            return (value ?? "").Replace("-", "").Trim().ToUpperInvariant();
        }

        private static List<string> Values(Dictionary<string, List<string>> q, string key)
        {
            return q.TryGetValue(key, out var list) ? list : new List<string>();
        }

        /// <summary>Case-insensitive keys; a repeated key and a comma list both add values.</summary>
        private static Dictionary<string, List<string>> ParseQuery(string text)
        {
            var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in (text ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                string key = Uri.UnescapeDataString(kv[0].Replace('+', ' '));
                string value = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
                if (!result.ContainsKey(key))
                    result[key] = new List<string>();
                result[key].AddRange(value.Split(',').Select(v => v.Trim()).Where(v => v.Length > 0));
            }
            return result;
        }
    }
}
