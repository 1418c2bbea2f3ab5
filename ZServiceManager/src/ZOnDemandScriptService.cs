/*
 * Answers an on-demand script query against the Z API by turning a filter dictionary into patient
 * and script lists. QueryScriptsOnDemand validates the filters and logs in through
 * ZAPIManager.GetToken, then takes one of two paths. With a script number filter, it fetches those
 * scripts and then the patients they reference. Otherwise it resolves patient GUIDs from the
 * patient id, patient code and facility code filters, then fetches those patients and their recent
 * scripts. The HTTP helpers each create a client with the bearer token and read a JSON list,
 * throwing InvalidOperationException on a failed status or bad JSON, which ends as a failure
 * result carrying the message.
 */
using Common.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using ZService.Model;

namespace ZService.Manager
{
    public static class ZOnDemandScriptService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The largest number of client identifiers sent in one DispenseInfo request; longer lists
        /// are split by Batch.
        /// </summary>
        private const int ClientBatchSize = 50;

        /// <summary>
        /// Checks run in order: null filters, then ValidateForZ, then the service URL, and each
        /// returns a failure before any network call. A token is requested only after all three
        /// pass.
        /// </summary>
        public static Dictionary<string, object> QueryScriptsOnDemand(
            string serviceURL,
            string userName,
            string vendorKey,
            string storeKey,
            Dictionary<string, string> filters)
        {
            if (filters == null)
            {
                return ScriptOnDemandHelper.Fail(null, "Filters are required.");
            }

            var validationMessage = ScriptOnDemandHelper.ValidateForZ(filters);
            if (validationMessage != null)
            {
                return ScriptOnDemandHelper.Fail(filters, validationMessage);
            }

            if (string.IsNullOrWhiteSpace(serviceURL))
            {
                return ScriptOnDemandHelper.Fail(filters, "Z API service URL is not configured.");
            }

            try
            {
                var token = ZAPIManager.GetToken(serviceURL, userName, vendorKey, storeKey);
                if (string.IsNullOrWhiteSpace(token))
                {
                    return ScriptOnDemandHelper.Fail(filters, "Can't login to Z API.");
                }

                // A facility code filter sets the final result flag to 1 on either path. On the
                // patient-id path, it also marks DispenseInfo requests as nursing home patients.
                var includePatientsWithoutScripts = ScriptOnDemandHelper.HasFilter(filters, ScriptOnDemandHelper.KeyFacilityCode);
                var hasScriptNumberFilter = ScriptOnDemandHelper.HasFilter(filters, ScriptOnDemandHelper.KeyScriptNumber);

                // The script number filter takes priority: when it is present, the patient id,
                // patient code and facility code filters do not select any data.
                if (hasScriptNumberFilter)
                {
                    var scripts = FetchByScriptNumber(serviceURL, token, filters);
                    var batchPatients = FetchPatientsForScripts(serviceURL, token, scripts);
                    // On this path, the reported patient count is the number of distinct patients
                    // returned after deduplication.
                    return ScriptOnDemandHelper.Ok(filters, batchPatients, scripts, batchPatients.Count, includePatientsWithoutScripts ? 1 : 0);
                }

                int patientCount;
                // patientCount is the number of distinct GUIDs resolved, which can exceed the
                // patients actually returned if DispenseInfo omits some.
                var clientIds = ResolvePatientGuids(serviceURL, token, filters, out patientCount);
                var patients = FetchPatientsByClientIds(serviceURL, token, clientIds, filters);
                var queryScripts = FetchScriptsForPatientGuids(serviceURL, token, clientIds, filters);

                return ScriptOnDemandHelper.Ok(filters, patients, queryScripts, patientCount, includePatientsWithoutScripts ? 1 : 0);
            }
            catch (Exception ex)
            {
                // Exceptions from login, the HTTP helpers or JSON reading all end here. For HTTP
                // failures the message includes the operation, status, URI and a truncated body,
                // and it becomes the failure text.
                Logger.Error(ex);
                return ScriptOnDemandHelper.Fail(filters, ex.Message);
            }
        }

        private static List<object> FetchByScriptNumber(string serviceURL, string token, Dictionary<string, string> filters)
        {
            // Parsing of script numbers is left to ScriptOnDemandHelper; an empty list yields no
            // scripts and sends no request.
            var numbers = ScriptOnDemandHelper.ParseScriptNumbers(filters).ToList();
            return GetScriptsByNumbers(serviceURL, token, numbers).Cast<object>().ToList();
        }

        private static List<object> FetchScriptsForPatientGuids(
            string serviceURL,
            string token,
            List<string> patientGuids,
            Dictionary<string, string> filters)
        {
            var result = new List<object>();
            int lastMaxDays;
            // The Try result is ignored, and whatever value it outputs is used as the day window
            // for every patient.
            ScriptOnDemandHelper.TryGetLastMaxDays(filters, out lastMaxDays);

            // Sends one Script/Query request per patient, one after another. Scripts are
            // concatenated in patient order with no deduplication across patients.
            foreach (var patientGuid in patientGuids)
            {
                result.AddRange(GetScriptsByPatient(serviceURL, token, patientGuid, lastMaxDays).Cast<object>());
            }

            return result;
        }

        private static List<object> FetchPatientsForScripts(string serviceURL, string token, List<object> scripts)
        {
            // Scripts without a positive PatientNo are dropped, and a repeated patient is
            // requested once. For scripts with PatientNo 12, 12, 0 and 7, the lookup sends
            // ClientNos 12 and 7.
            var clientNos = scripts
                .OfType<ZScript>()
                .Select(s => s.PatientNo)
                .Where(n => n > 0)
                .Distinct()
                .ToList();

            return FetchPatientsByClientNos(serviceURL, token, clientNos);
        }

        private static List<object> FetchPatientsByClientNos(string serviceURL, string token, List<int> clientNos)
        {
            var patients = new List<ZPatient>();

            // Each batch of up to 50 numbers becomes one DispenseInfo request.
            foreach (var batch in Batch(clientNos, ClientBatchSize))
            {
                var dispensePatients = GetPatientsByDispenseInfo(serviceURL, token, batch, null);
                if (dispensePatients != null)
                {
                    patients.AddRange(dispensePatients);
                }
            }

            // A patient returned by more than one batch is collapsed to one entry.
            return DeduplicatePatients(patients);
        }

        private static List<object> FetchPatientsByClientIds(
            string serviceURL,
            string token,
            List<string> clientIds,
            Dictionary<string, string> filters)
        {
            var patients = new List<ZPatient>();
            var isNursingHomeFilter = ScriptOnDemandHelper.HasFilter(filters, ScriptOnDemandHelper.KeyFacilityCode);

            foreach (var batch in Batch(clientIds, ClientBatchSize))
            {
                // Client ids go in the ClientIDs parameter; clientNos is passed as null, so only
                // ids are sent.
                var dispensePatients = GetPatientsByDispenseInfo(serviceURL, token, null, batch, isNursingHomeFilter);
                if (dispensePatients != null)
                {
                    patients.AddRange(dispensePatients);
                }
            }

            return DeduplicatePatients(patients);
        }

        /// <summary>
        /// Drops null patients and those with a blank Id. It then keeps the first patient for each
        /// Id, compared case-insensitively, in the order those first occurrences arrived.
        /// </summary>
        private static List<object> DeduplicatePatients(List<ZPatient> patients)
        {
            return patients
                .Where(p => p != null && !string.IsNullOrWhiteSpace(p.Id))
                .GroupBy(p => p.Id, StringComparer.OrdinalIgnoreCase)
                .Select(g => g.First())
                .Cast<object>()
                .ToList();
        }

        private static List<string> ResolvePatientGuids(
            string serviceURL,
            string token,
            Dictionary<string, string> filters,
            out int patientCount)
        {
            // A case-insensitive set, so a GUID reached through several filters, or differing only
            // in letter case, is counted and fetched once.
            var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (ScriptOnDemandHelper.HasFilter(filters, ScriptOnDemandHelper.KeyPatientId))
            {
                // The patient id filter is taken as a GUID as given, after trimming, with no check
                // that it exists.
                result.Add(ScriptOnDemandHelper.Get(filters, ScriptOnDemandHelper.KeyPatientId).Trim());
            }

            if (ScriptOnDemandHelper.HasFilter(filters, ScriptOnDemandHelper.KeyPatientCode))
            {
                foreach (var clientNo in ScriptOnDemandHelper.ParsePatientCodes(filters))
                {
                    // Each patient code costs one Client/Query request. A code that matches no
                    // patient, or a patient without an Id, adds nothing.
                    var patient = GetPatientByClientNo(serviceURL, token, clientNo);
                    if (patient != null && !string.IsNullOrWhiteSpace(patient.Id))
                    {
                        result.Add(patient.Id);
                    }
                }
            }

            if (ScriptOnDemandHelper.HasFilter(filters, ScriptOnDemandHelper.KeyFacilityCode))
            {
                // Every patient id the facility lookup returns is added; the code is trimmed and
                // escaped into the nursingHomeCodes query parameter.
                foreach (var clientId in GetPatientIdsByNursingHome(serviceURL, token, ScriptOnDemandHelper.Get(filters, ScriptOnDemandHelper.KeyFacilityCode).Trim()))
                {
                    result.Add(clientId);
                }
            }

            // When no filter adds anything, the count is 0, and the empty list leads to no patient
            // or script requests.
            patientCount = result.Count;
            return result.ToList();
        }

        private static List<string> GetPatientIdsByNursingHome(string serviceURL, string token, string nhcode)
        {
            using (var client = CreateClient(token))
            {
                var builder = new UriBuilder(string.Format("{0}/{1}", serviceURL.TrimEnd('/'), "Api/Client/NursingHome"));
                builder.Query = "nursingHomeCodes=" + Uri.EscapeDataString(nhcode);

                var response = client.GetAsync(builder.Uri).Result;
                // A JSON null body becomes an empty list here, as in the other helpers.
                return ReadJsonList<string>(response, "Z Api/Client/NursingHome") ?? new List<string>();
            }
        }

        /// <summary>
        /// Builds one GET with repeated ClientNos and ClientIDs parameters, for example
        /// ClientNos=3&amp;ClientNos=8&amp;Page=1&amp;PageSize=2. With neither list populated, it
        /// returns an empty list without a request.
        /// </summary>
        private static List<ZPatient> GetPatientsByDispenseInfo(
            string serviceURL,
            string token,
            List<int> clientNos,
            List<string> clientIds,
            bool isNursingHomePatient = false)
        {
            var hasClientNos = clientNos != null && clientNos.Count > 0;
            var hasClientIds = clientIds != null && clientIds.Count > 0;

            if (!hasClientNos && !hasClientIds)
            {
                return new List<ZPatient>();
            }

            using (var client = CreateClient(token))
            {
                var builder = new UriBuilder(string.Format("{0}/{1}", serviceURL.TrimEnd('/'), "Api/Client/DispenseInfo"));
                var queryBuilder = new StringBuilder();

                if (hasClientNos)
                {
                    foreach (var clientNo in clientNos)
                    {
                        if (queryBuilder.Length > 0) queryBuilder.Append('&');
                        queryBuilder.Append("ClientNos=").Append(clientNo);
                    }
                }

                if (hasClientIds)
                {
                    foreach (var clientId in clientIds)
                    {
                        if (queryBuilder.Length > 0) queryBuilder.Append('&');
                        queryBuilder.Append("ClientIDs=").Append(Uri.EscapeDataString(clientId));
                    }
                }

                if (isNursingHomePatient)
                {
                    if (queryBuilder.Length > 0) queryBuilder.Append('&');
                    queryBuilder.Append("IsNursingHomePatient=true");
                }

                // PageSize equals the total number of identifiers sent, with a minimum of 1, so
                // the single requested page can hold one record per identifier. A batch of 50 ids
                // asks for PageSize=50.
                var pageSize = Math.Max(1, (hasClientNos ? clientNos.Count : 0) + (hasClientIds ? clientIds.Count : 0));
                if (queryBuilder.Length > 0) queryBuilder.Append('&');
                queryBuilder.Append("Page=1&PageSize=").Append(pageSize);

                builder.Query = queryBuilder.ToString();

                var response = client.GetAsync(builder.Uri).Result;
                return ReadJsonList<ZPatient>(response, "Z Api/Client/DispenseInfo") ?? new List<ZPatient>();
            }
        }

        private static ZPatient GetPatientByClientNo(string serviceURL, string token, int clientNo)
        {
            using (var client = CreateClient(token))
            {
                var builder = new UriBuilder(string.Format("{0}/{1}", serviceURL.TrimEnd('/'), "Api/Client/Query"));
                // Only the first patient returned for the number is used.
                builder.Query = "ClientNos=" + clientNo;

                var response = client.GetAsync(builder.Uri).Result;
                var patients = ReadJsonList<ZPatient>(response, "Z Api/Client/Query") ?? new List<ZPatient>();
                return patients.FirstOrDefault();
            }
        }

        private static List<ZScript> GetScriptsByPatient(string serviceURL, string token, string patientId, int lastMaxDays)
        {
            using (var client = CreateClient(token))
            {
                var builder = new UriBuilder(string.Format("{0}/{1}", serviceURL.TrimEnd('/'), "Api/Script/Query"));
                var query = new StringBuilder();
                query.Append("PatientID=").Append(Uri.EscapeDataString(patientId));
                // The lower bound is the local date minus lastMaxDays, as yyyy-MM-dd. With 30 it
                // is 30 days before today; with 0 it is today.
                query.Append("&DispensedDateFrom=").Append(Uri.EscapeDataString(DateTime.Now.AddDays(-lastMaxDays).ToString("yyyy-MM-dd")));
                builder.Query = query.ToString();

                var response = client.GetAsync(builder.Uri).Result;
                return ReadJsonList<ZScript>(response, "Z Api/Script/Query by patient") ?? new List<ZScript>();
            }
        }

        private static List<ZScript> GetScriptsByNumbers(string serviceURL, string token, List<long> scriptNums)
        {
            if (scriptNums == null || scriptNums.Count == 0)
            {
                return new List<ZScript>();
            }

            using (var client = CreateClient(token))
            {
                var builder = new UriBuilder(string.Format("{0}/{1}", serviceURL.TrimEnd('/'), "Api/Script/Query"));
                // ParseQueryString on an empty string gives a collection whose ToString
                // URL-encodes values and repeats the key, producing ScriptNos=101&ScriptNos=102.
                NameValueCollection parameters = HttpUtility.ParseQueryString(string.Empty);

                foreach (var scrNum in scriptNums)
                {
                    parameters.Add("ScriptNos", scrNum.ToString());
                }

                builder.Query = parameters.ToString();
                var response = client.GetAsync(builder.Uri).Result;
                return ReadJsonList<ZScript>(response, "Z Api/Script/Query by script number") ?? new List<ZScript>();
            }
        }

        /// <summary>
        /// Each call gets a new client, which the caller disposes through using; a blank token
        /// leaves out the Authorization header.
        /// </summary>
        private static HttpClient CreateClient(string token)
        {
            var client = new HttpClient();
            if (!string.IsNullOrWhiteSpace(token))
            {
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
            }

            return client;
        }

        private static List<T> ReadJsonList<T>(HttpResponseMessage response, string operation)
        {
            // The body is read before the status check so that a failure message can include it.
            var json = response.Content.ReadAsStringAsync().Result ?? string.Empty;
            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException(BuildHttpError(operation, response, json));
            }

            try
            {
                return DeserializeList<T>(json);
            }
            catch (JsonException ex)
            {
                // Only JsonException is wrapped with the operation name, URI and truncated body;
                // other exceptions pass through unchanged.
                throw new InvalidOperationException(
                    operation + " returned invalid JSON. Uri: " + response.RequestMessage.RequestUri +
                    ". Response: " + Truncate(json),
                    ex);
            }
        }

        /// <summary>
        /// Deserializes a JSON array into List&lt;T&gt; using a camel-case naming strategy for
        /// property names. A JSON null body gives null, which callers replace with an empty list.
        /// </summary>
        private static List<T> DeserializeList<T>(string json)
        {
            var contractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            };

            return JsonConvert.DeserializeObject<List<T>>(json, new JsonSerializerSettings
            {
                ContractResolver = contractResolver
            });
        }

        private static string BuildHttpError(string operation, HttpResponseMessage response, string body)
        {
            return operation + " failed. HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase +
                ". Uri: " + response.RequestMessage.RequestUri +
                ". Response: " + Truncate(body);
        }

        /// <summary>
        /// Caps text at 500 characters: an 800-character body becomes its first 500 characters plus
        /// "...". Null or empty input gives an empty string.
        /// </summary>
        private static string Truncate(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return value.Length <= 500 ? value : value.Substring(0, 500) + "...";
        }

        /// <summary>
        /// Lazily yields consecutive chunks of at most size items, in the original order: 120 items
        /// with size 50 give chunks of 50, 50 and 20. A null or empty list yields nothing.
        /// </summary>
        private static IEnumerable<List<T>> Batch<T>(List<T> items, int size)
        {
            if (items == null || items.Count == 0)
            {
                yield break;
            }

            for (var i = 0; i < items.Count; i += size)
            {
                yield return items.Skip(i).Take(size).ToList();
            }
        }
    }
}
