// Stand-in for the Ralderex legacy data-access service (the remote "LegacyDataAccessService" that
// part 002 calls over WCF). It hosts the repo's own ILegacyDataAccessService with basicHttpBinding
// on 127.0.0.1 at a given port, over tables loaded from a JSON data file:
//   { "TABLE": { "keys": { "1": ["field", ...], ... }, "records": [ { "field": "value", ... } ] } }
// LegacyFindRecords picks the index by table and key number, walks it in key order from the begin
// key (>=) to the end key (<=, when given), stops at MaximumCount and never answers null records.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WelteNex.DataAccessApi;

namespace RalderexLegacyService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class LegacyDataAccessStandIn : ILegacyDataAccessService, IDisposable
    {
        private class Table
        {
            public Dictionary<int, string[]> Keys = new Dictionary<int, string[]>();
            public List<Dictionary<string, string>> Records = new List<Dictionary<string, string>>();
            public List<string> FieldOrder = new List<string>();
        }

        private readonly Dictionary<string, Table> tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        private ServiceHost host;

        public string Address { get; private set; }

        public LegacyDataAccessStandIn(string dataFile)
        {
            foreach (var t in JObject.Parse(File.ReadAllText(dataFile)).Properties())
            {
                var table = new Table();
                foreach (var k in ((JObject)t.Value["keys"]).Properties())
                    table.Keys[int.Parse(k.Name)] = k.Value.Select(x => (string)x).ToArray();
                foreach (JObject rec in (JArray)t.Value["records"])
                {
                    var fields = rec.Properties().ToDictionary(p => p.Name, p => (string)p.Value, StringComparer.OrdinalIgnoreCase);
                    foreach (var p in rec.Properties().Where(p => !table.FieldOrder.Contains(p.Name)))
                        table.FieldOrder.Add(p.Name);
                    table.Records.Add(fields);
                }
                tables[t.Name] = table;
            }
        }

        /// <summary>Starts serving at http://127.0.0.1:{port}/LegacyDataAccessService.</summary>
        public void Start(int port)
        {
            Address = string.Format("http://127.0.0.1:{0}/LegacyDataAccessService", port);
            host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(ILegacyDataAccessService), new BasicHttpBinding(), Address);
            host.Open();
        }

        public void Dispose()
        {
            if (host != null)
                host.Close();
        }

        public FindRecordsResponse LegacyFindRecords(FindRecordsRequest FindRequest)
        {
            Table table;
            if (FindRequest.Table == null || !tables.TryGetValue(FindRequest.Table, out table))
                throw new FaultException<UnknownTableFault>(new UnknownTableFault(), "Unknown Table");
            string[] key;
            if (!table.Keys.TryGetValue(FindRequest.KeyNumber, out key))
                throw new FaultException<InvalidKeyNumberFault>(new InvalidKeyNumberFault(), "Invalid Key Number");

            var begin = FindRequest.BeginKeyFields ?? new Field[0];
            var end = FindRequest.EndKeyFields;
            IEnumerable<Dictionary<string, string>> rows = table.Records
                .OrderBy(r => r, Comparer<Dictionary<string, string>>.Create((a, b) => CompareKey(a, b, key)))
                .Where(r => CompareTo(r, begin) >= 0 && (end == null || CompareTo(r, end) <= 0));
            if (FindRequest.MaximumCount > 0)
                rows = rows.Take(FindRequest.MaximumCount);

            return new FindRecordsResponse
            {
                Table = FindRequest.Table,
                Records = rows.Select(r => new Record
                {
                    Fields = table.FieldOrder.Where(r.ContainsKey).Select(f => new Field { Name = f, Value = r[f] }).ToArray()
                }).ToArray()
            };
        }

        public FindRecordResponse LegacyFindRecord(FindRecordRequest FindRequest)
        {
            // This stub serves no single-record lookup: every call faults with a plain
            // FaultException instead of returning the FindRecordResponse the contract declares.
            throw new FaultException("LegacyFindRecord is not served by this stand-in");
        }

        public Task<FindRecordResponse> LegacyFindRecordAsync(FindRecordRequest FindRequest)
        {
            return Task.FromResult(LegacyFindRecord(FindRequest));
        }

        public Task<FindRecordsResponse> LegacyFindRecordsAsync(FindRecordsRequest FindRequest)
        {
            return Task.FromResult(LegacyFindRecords(FindRequest));
        }

        private static int CompareKey(Dictionary<string, string> a, Dictionary<string, string> b, string[] key)
        {
            foreach (var f in key)
            {
                var c = CompareValues(Get(a, f), Get(b, f));
                if (c != 0)
                    return c;
            }
            return 0;
        }

        // Compares the record with a key prefix, field by field.
        private static int CompareTo(Dictionary<string, string> record, Field[] prefix)
        {
            foreach (var f in prefix)
            {
                var c = CompareValues(Get(record, f.Name), f.Value ?? "");
                if (c != 0)
                    return c;
            }
            return 0;
        }

        private static string Get(Dictionary<string, string> record, string field)
        {
            string value;
            return record.TryGetValue(field, out value) && value != null ? value : "";
        }

        // Numbers compare as numbers and "dd/MM/yyyy" dates as dates; anything else ordinally.
        private static int CompareValues(string a, string b)
        {
            decimal da, db;
            if (decimal.TryParse(a.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out da) &&
                decimal.TryParse(b.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out db))
                return da.CompareTo(db);
            DateTime ta, tb;
            if (DateTime.TryParseExact(a.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out ta) &&
                DateTime.TryParseExact(b.Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out tb))
                return ta.CompareTo(tb);
            return string.CompareOrdinal(a, b);
        }
    }
}
