/*
 * Answers an on-demand script query by calling the server's script and customer web services, and
 * wraps the outcome with ScriptOnDemandHelper's Ok or Fail. The filters are checked first. If a
 * script-number filter is present, those scripts are fetched and their patients are found from the
 * scripts' customer codes. Otherwise customer codes are gathered from the patient-code and
 * facility filters, and both the patients and the scripts for those codes within a recent-days
 * window are fetched. Codes go to the services in batches of up to 500 through Batch, each
 * customer lookup opens its own client, and any exception is logged and turned into a Fail result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Common.Helper;
using NewWelteNex.CustomerService;
using NewWelteNex.ScriptService;
using NLog;

namespace NewWelteNex.Manager
{
    public static class NewRalderexOnDemandScriptService
    {
        /// <summary>
        /// Both paths are appended after trailing slashes are trimmed from the server URL, so a URL
        /// ending in '/' does not produce a double slash.
        /// </summary>
        private const string ScriptServicePath = "/Script/ScriptService";
        private const string CustomerServicePath = "/Customer/CustomerService";
        /// <summary>
        /// This is the largest number of codes sent in one service request, for both customer
        /// lookups and script lookups.
        /// </summary>
        private const int BatchSize = 500;

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public static Dictionary<string, object> QueryScriptsOnDemand(
            string serverURL,
            string userName,
            string password,
            Dictionary<string, string> filters)
        {
            // Null filters are rejected here, before validation, so that the helper never receives
            // a null dictionary.
            if (filters == null)
            {
                return ScriptOnDemandHelper.Fail(null, "Filters are required.");
            }

            string validationErr = ScriptOnDemandHelper.ValidateForNewRalderex(filters);
            if (validationErr != null)
            {
                return ScriptOnDemandHelper.Fail(filters, validationErr);
            }

            if (string.IsNullOrWhiteSpace(serverURL))
            {
                return ScriptOnDemandHelper.Fail(filters, "Ralderex server URL is not configured.");
            }

            try
            {
                // This flag reaches Ok only as 1 or 0.
                bool hasFacilityCode = ScriptOnDemandHelper.HasFilter(filters, ScriptOnDemandHelper.KeyFacilityCode);

                using (var scriptClient = CreateScriptClient(serverURL, userName, password))
                {
                    // A script-number filter takes precedence, so in this branch the patient-code
                    // and facility filters are not used. The count passed on is the number of
                    // distinct customers that came back.
                    if (ScriptOnDemandHelper.HasFilter(filters, ScriptOnDemandHelper.KeyScriptNumber))
                    {
                        var scripts = FetchByScriptNumber(scriptClient, filters);
                        var patients = FetchPatientsForScripts(serverURL, userName, password, scripts);
                        return ScriptOnDemandHelper.Ok(filters, patients, scripts, patients.Count, hasFacilityCode ? 1 : 0);
                    }

                    int patientCount;
                    // patientCount is the size of the merged code set, which can be larger than
                    // the number of customers the service actually returns.
                    var customerCodes = ResolveCustomerCodes(serverURL, userName, password, filters, out patientCount);
                    var patientList = FetchPatientsByCustomerCodes(serverURL, userName, password, customerCodes);
                    // The script client opened above is reused here, while the customer lookups
                    // each open their own customer client.
                    var scriptsList = FetchScriptsForCustomerCodes(serverURL, userName, password, scriptClient, filters, customerCodes);

                    return ScriptOnDemandHelper.Ok(filters, patientList, scriptsList, patientCount, hasFacilityCode ? 1 : 0);
                }
            }
            catch (Exception ex)
            {
                // This catch also covers a non-numeric facility code, because int.Parse in
                // ResolveCustomerCodes throws, as well as any service fault.
                Logger.Error(ex);
                return ScriptOnDemandHelper.Fail(filters, ex.Message);
            }
        }

        private static List<object> FetchByScriptNumber(
            ScriptServiceClient scriptClient,
            Dictionary<string, string> filters)
        {
            var numbers = ScriptOnDemandHelper.ParseScriptNumbers(filters)
                .Select(x => (int)x).ToArray();
            return GetScripts(scriptClient, numbers).Cast<object>().ToList();
        }

        private static List<object> FetchScriptsForCustomerCodes(
            string serverURL,
            string userName,
            string password,
            ScriptServiceClient scriptClient,
            Dictionary<string, string> filters,
            List<int> customerCodes)
        {
            var result = new List<object>();
            int lastMaxDays;
            // Only the out value is used. With 0 days the window runs from today's midnight to
            // tomorrow's midnight.
            ScriptOnDemandHelper.TryGetLastMaxDays(filters, out lastMaxDays);

            var dateTo = DateTime.Now.AddDays(1).Date;
            // Both ends are midnights, so with 7 days on the 10th the range is the 3rd 00:00 to the
            // 11th 00:00, today included.
            var dateFrom = DateTime.Now.AddDays(-lastMaxDays).Date;

            foreach (var batch in Batch(customerCodes, BatchSize))
            {
                // This is a two-stage fetch: the search returns only identifiers, and GetScripts
                // then loads the full scripts. The identifiers are batched again because one batch
                // of 500 customers can match more than 500 scripts.
                var identifiers = SearchScriptsByCustomerCodes(scriptClient, batch.ToArray(), dateFrom, dateTo);
                if (identifiers.Length == 0)
                {
                    continue;
                }

                var scriptCodes = identifiers.Select(x => x.Code).ToList();
                foreach (var codeBatch in Batch(scriptCodes, BatchSize))
                {
                    var scripts = GetScripts(scriptClient, codeBatch.ToArray());
                    result.AddRange(scripts.Cast<object>());
                }
            }

            return result;
        }

        private static List<object> FetchPatientsForScripts(
            string serverURL,
            string userName,
            string password,
            List<object> scripts)
        {
            // Non-Script items are ignored, customer codes of zero or below are dropped, and
            // duplicates are removed before the customer lookup.
            var customerCodes = scripts
                .OfType<Script>()
                .Select(s => s.CustomerCode)
                .Where(c => c > 0)
                .Distinct()
                .ToList();

            return FetchPatientsByCustomerCodes(serverURL, userName, password, customerCodes);
        }

        private static List<object> FetchPatientsByCustomerCodes(
            string serverURL,
            string userName,
            string password,
            List<int> customerCodes)
        {
            var allCustomers = new List<NewWelteNex.CustomerService.Customer>();

            using (var customerClient = CreateCustomerClient(serverURL, userName, password))
            {
                foreach (var batch in Batch(customerCodes, BatchSize))
                {
                    var request = new GetCustomersRequest { CustomerCodes = batch.ToArray() };
                    var customers = customerClient.GetCustomers(request);

                    // A null or empty response for a batch is skipped and does not end the loop.
                    if (customers != null && customers.Length > 0)
                    {
                        allCustomers.AddRange(customers);
                    }
                }
            }

            // Grouping by Code keeps the first customer seen for each code, so a code returned in
            // more than one batch appears only once.
            return allCustomers
                .GroupBy(c => c.Code)
                .Select(g => g.First())
                .Cast<object>()
                .ToList();
        }

        private static List<int> ResolveCustomerCodes(
            string serverURL,
            string userName,
            string password,
            Dictionary<string, string> filters,
            out int patientCount)
        {
            // A HashSet ensures that a patient named in the patient-code filter and also found at
            // the facility is counted once.
            var codes = new HashSet<int>();

            if (ScriptOnDemandHelper.HasFilter(filters, ScriptOnDemandHelper.KeyPatientCode))
            {
                foreach (var code in ScriptOnDemandHelper.ParsePatientCodes(filters))
                {
                    codes.Add(code);
                }
            }

            if (ScriptOnDemandHelper.HasFilter(filters, ScriptOnDemandHelper.KeyFacilityCode))
            {
                var facilityCode = int.Parse(ScriptOnDemandHelper.Get(filters, ScriptOnDemandHelper.KeyFacilityCode).Trim());
                var facilityCustomerCodes = SearchCustomerCodesByFacility(serverURL, userName, password, facilityCode);
                foreach (var code in facilityCustomerCodes)
                {
                    codes.Add(code);
                }
            }

            patientCount = codes.Count;
            return codes.ToList();
        }

        private static List<int> SearchCustomerCodesByFacility(
            string serverURL,
            string userName,
            string password,
            int facilityCode)
        {
            var result = new List<int>();

            using (var customerClient = CreateCustomerClient(serverURL, userName, password))
            {
                // The same facility code is searched under each of the four facility types, and
                // the results are merged.
                foreach (var type in new[] {
                    NewWelteNex.CustomerService.FacilityType.None,
                    NewWelteNex.CustomerService.FacilityType.Hospital,
                    NewWelteNex.CustomerService.FacilityType.NursingHome,
                    NewWelteNex.CustomerService.FacilityType.ThirdParty })
                {
                    var identifiers = customerClient.SearchForCustomersByFacility(
                        new SearchForCustomersByFacilityRequest
                        {
                            FacilityKey = new FacilityKey { Code = facilityCode, Type = type }
                        });

                    if (identifiers != null && identifiers.Length > 0)
                    {
                        result.AddRange(identifiers.Select(x => x.Code));
                    }
                }
            }

            // Distinct removes codes returned by more than one type search.
            return result.Distinct().ToList();
        }

        private static ScriptIdentifier[] SearchScriptsByCustomerCodes(
            ScriptServiceClient client,
            int[] customerCodes,
            DateTime fromDate,
            DateTime toDate)
        {
            var request = new SearchForScriptsByCustomerCodesRequest
            {
                CustomerCodes = customerCodes,
                FromDateTime = fromDate,
                ToDateTime = toDate
            };

            var result = client.SearchForScriptsByCustomerCodes(request);
            // A null reply becomes an empty array, so the caller can test Length safely.
            return result ?? new ScriptIdentifier[0];
        }

        private static Script[] GetScripts(ScriptServiceClient client, int[] scriptCodes)
        {
            // An empty code list returns at once and makes no service call.
            if (scriptCodes == null || scriptCodes.Length == 0)
            {
                return new Script[0];
            }

            var request = new GetScriptsRequest { ScriptCodes = scriptCodes };
            var result = client.GetScripts(request);
            return result ?? new Script[0];
        }

        private static ScriptServiceClient CreateScriptClient(
            string serverURL,
            string userName,
            string password)
        {
            var client = new ScriptServiceClient();
            client.Endpoint.Address = new EndpointAddress(
                serverURL.TrimEnd('/') + ScriptServicePath);
            client.ClientCredentials.UserName.UserName = userName;
            // A null password is sent as an empty string.
            client.ClientCredentials.UserName.Password = password ?? string.Empty;
            return client;
        }

        private static CustomerServiceClient CreateCustomerClient(
            string serverURL,
            string userName,
            string password)
        {
            var client = new CustomerServiceClient();
            client.Endpoint.Address = new EndpointAddress(
                serverURL.TrimEnd('/') + CustomerServicePath);
            client.ClientCredentials.UserName.UserName = userName;
            client.ClientCredentials.UserName.Password = password ?? string.Empty;
            return client;
        }

        /// <summary>
        /// Yields consecutive slices of at most size items. For example, 1,200 items with size 500
        /// give slices of 500, 500 and 200, and an empty list yields nothing, so the callers' loops
        /// make no requests.
        /// </summary>
        private static IEnumerable<List<T>> Batch<T>(List<T> items, int size)
        {
            for (var i = 0; i < items.Count; i += size)
            {
                yield return items.Skip(i).Take(size).ToList();
            }
        }
    }
}
