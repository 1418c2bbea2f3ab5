/*
 * Reads dispensed scripts from two sources and returns them in a shared shape. The LoadScripts,
 * GetScript and GetRepeatsLeft methods query FREDNXT_SCRIPTs through a PppModel opened on the
 * given connection string. The GetScripts methods call the dispense API over an HttpClient from
 * HttpHelper and deserialize the JSON body into SolreniaNXTDispenseScript. Methods that return a
 * DataTable first build the fixed column set with populateColumns, then add one row per script,
 * because the row mappers index columns by name. Database methods log any exception and return
 * what they have; API methods rethrow, and a non-success status just gives an empty result.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;

using dispenseSolreniaNXTService.Models;
using Common;
using NLog;
using Newtonsoft.Json;
using NorviDor.Data.DomainModels;

namespace dispenseSolreniaNXTService
{
    public class SolreniaNXTScriptManager
    {
        /// <summary>
        /// Shared by every method. It is the only place database failures are reported, since those
        /// methods return normally after logging.
        /// </summary>
        static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns the patient's database scripts whose DispenseDate lies from midnight lastMaxDays
        /// days ago up to now, both ends included. For lastMaxDays 7 run in the afternoon, the
        /// window runs from the start of the day a week back to that moment; lastMaxDays 0 covers
        /// today so far.
        /// </summary>
        public static DataTable LoadScripts(string connectString, long patNum, int lastMaxDays)
        {
            DataTable tb = new DataTable();
            // Columns must exist before addToDataRow runs, because it assigns by column name and
            // an unknown name throws.
            populateColumns(tb);

            try
            {
                DateTime fromDate = DateTime.Today.AddDays(-lastMaxDays);
                DateTime toDate = DateTime.Now;

                using (var _context = new PppModel(connectString))
                {
                    // ToList runs the query before the context is disposed at the end of the using
                    // block.
                    var scripts = _context.FREDNXT_SCRIPTs.Where(x => x.DispenseDate >= fromDate && x.DispenseDate <= toDate && x.PatientId == patNum).ToList();

                    if (scripts != null && scripts.Count > 0)
                    {
                        foreach (var script in scripts)
                        {
                            addToDataRow(tb, script);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // The error is logged and swallowed. Callers get an empty table, or the rows
                // mapped before the failure, and cannot tell this from a patient with no scripts.
                logger.Error(err);
            }

            return tb;
        }

        /// <summary>
        /// this fuction used to load scripts to SolreniaNXT_scripts datatable
        /// </summary>
        /// <returns></returns>
        public static DataTable LoadScripts(string connectString, DateTime fromDate, DateTime toDate)
        {
            // Here fromDate is exclusive and toDate inclusive, unlike the patient overload.
            // Windows chained end to start, such as (a, b] then (b, c], therefore take a script
            // dated exactly b only once.
            DataTable tb = new DataTable();
            populateColumns(tb);

            try
            {
                using (var _context = new PppModel(connectString))
                {
                    var scripts = _context.FREDNXT_SCRIPTs.Where(x => x.DispenseDate > fromDate && x.DispenseDate <= toDate).ToList();

                    if (scripts != null && scripts.Count > 0)
                    {
                        foreach (var script in scripts)
                        {
                            addToDataRow(tb, script);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                logger.Error(err);
            }

            return tb;
        }

        /// <summary>
        /// Looks up by Id, not by ScriptNumber. Returns the first row of a local table, or null
        /// when nothing matches or the query fails. The returned row keeps that table as its Table,
        /// so it carries the full populateColumns set.
        /// </summary>
        public static DataRow GetScript(string connectString, long scriptNum)
        {
            DataTable tb = new DataTable();
            populateColumns(tb);
            try
            {
                using (var _context = new PppModel(connectString))
                {
                    var script = _context.FREDNXT_SCRIPTs.Where(x => x.Id == scriptNum).FirstOrDefault();
                    if (script != null)
                    {
                        addToDataRow(tb, script);
                    }
                }
            }
            catch (Exception err)
            {
                logger.Error(err);
            }


            if (tb.Rows.Count > 0)
                return tb.Rows[0];
            else
                return null;
        }

        /// <summary>
        /// Builds a repeat manager from the database rows whose Id equals scriptNum, running each
        /// through PopRepeat and appending the result to Repeats. On failure the error is logged
        /// and the manager is returned with whatever was added.
        /// </summary>
        public static SolreniaNXTRepeatManager GetRepeatsLeft(string connectString, long scriptNum)
        {
            SolreniaNXTRepeatManager repeatManager = new SolreniaNXTRepeatManager();
            try
            {
                using (var _context = new PppModel(connectString))
                {
                    // ToList rather than FirstOrDefault, so every matching row becomes a repeat.
                    var scripts = _context.FREDNXT_SCRIPTs.Where(x => x.Id == scriptNum).ToList();
                    if (scripts != null && scripts.Count > 0)
                    {
                        foreach (var script in scripts)
                        {
                            Repeat repeat = repeatManager.PopRepeat(script);
                            repeatManager.Repeats.Add(repeat);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                logger.Error(err);
            }

            return repeatManager;
        }

        /// <summary>
        /// Adds 33 columns created with no type, which leaves DataColumn at string. The first 18
        /// are S-prefixed dispensing fields that both row mappers fill. The last 15 are filled only
        /// by addScriptToSolreniaNXTScriptDataTable, so rows from addToDataRow leave them DBNull. A
        /// name repeated in the list would make Columns.Add throw.
        /// </summary>
        private static void populateColumns(DataTable tb)
        {
            List<string> columns = new List<string>()
            {
                "SDRUGCODE",
                "SDRUGDESC",
                "SALTDESC",
                "SSIGS",
                "SRXNO",
                "SSTATUS",
                "SDISPDATE",
                "SQTY",
                "SPATNO",
                "SORIGRXNO",
                "SMAXDISP",
                "SDISPNO",
                "AUSTR",
                "BARCODE",
                "STRENGTH",
                "PACKSIZE",
                "FORM",
                "SCHEDULE",

                "ErxScriptId",
                "ScriptNumber",
                "DispenseDate",
                "PrescriberName",
                "PrescribedDate",
                "PatientFirstName",
                "PatientLastName",
                "PatientAddress",
                "PatientGender",
                "PatientDateOfBirth",
                "StoreNumber",
                "RepeatNumber",
                "Repeats",
                "Description",
                "SRXDATE"
            };

            foreach (string str in columns)
            {
                tb.Columns.Add(new DataColumn(str));
            }
        }

        private static void addToDataRow(DataTable tb, FREDNXT_SCRIPT script)
        {
            // Maps a database script onto the 18 S-prefixed columns only.
            DataRow dr = tb.NewRow();
            dr["SDRUGCODE"] = script.DrugCode;
            dr["SSIGS"] = script.DirectionsFull;
            dr["SRXNO"] = script.ScriptNumber;
            // Status starts as "A", and the two checks below override it in order, so the last
            // true flag wins: deferred alone gives "D", while owing alone or owing with deferred
            // gives "O".
            dr["SSTATUS"] = "A";
            if (script.IsDeferred)
            {
                dr["SSTATUS"] = "D";
            }
            if (script.IsOwing)
            {
                dr["SSTATUS"] = "O";
            }
            dr["SDISPDATE"] = script.DispenseDate;
            dr["SQTY"] = script.Quantity;
            dr["SPATNO"] = script.PatientId;
            dr["SORIGRXNO"] = script.OriginalScriptNumber;
            // SMAXDISP takes the total Repeats and SDISPNO the current RepeatNumber.
            dr["SMAXDISP"] = script.Repeats;
            dr["SDISPNO"] = script.RepeatNumber;
            dr["SDRUGDESC"] = script.Description;
            dr["SALTDESC"] = script.AlternateDescription;
            dr["PACKSIZE"] = script.PackSize;
            // FORM, AUSTR and STRENGTH get empty strings rather than staying DBNull, so readers
            // find text, not null, in them.
            dr["FORM"] = "";
            dr["SCHEDULE"] = script.DrugSchedule;
            dr["AUSTR"] = "";
            dr["BARCODE"] = script.Barcode;
            dr["STRENGTH"] = "";
            tb.Rows.Add(dr);
        }

        /// <summary>
        /// Async form that returns the deserialized list itself. A non-success status returns the
        /// empty list, and a body of JSON null returns null.
        /// </summary>
        public static async Task<List<SolreniaNXTDispenseScript>> GetScriptsByPatient(string apiURL, string solreniaAccessKey, string subscriptionKey, long patNum, DateTime fromDate, DateTime toDate, bool isSolreniaDispensePlus)
        {
            List<SolreniaNXTDispenseScript> scriptList = new List<SolreniaNXTDispenseScript>();
            try
            {
                // ParseQueryString on an empty string gives a collection whose ToString
                // URL-encodes the pairs. The colons of the "s" format (yyyy-MM-ddTHH:mm:ss, no
                // time zone) therefore go out escaped, and the DateTime Kind is not sent.
                NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);
                queryString["fromDate"] = fromDate.ToString("s"); // Ensures ISO 8601 format
                queryString["toDate"] = toDate.ToString("s"); // Ensures ISO 8601 format
                string url = $"{apiURL}/DispenseScripts/Patient/{patNum}?{queryString}";

                // A new client is created and disposed per call. The access key header name
                // depends on isSolreniaDispensePlus.
                using (var client = HttpHelper.GetHttpClient(solreniaAccessKey, subscriptionKey, isSolreniaDispensePlus))
                {
                    // The response is disposed on leaving this block, after the body has been read
                    // into a string, and the client is disposed right after it.
                    using (HttpResponseMessage response = await client.GetAsync(url))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            string responseString = await response.Content.ReadAsStringAsync();
                            scriptList = JsonConvert.DeserializeObject<List<SolreniaNXTDispenseScript>>(responseString);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Every failure reaches the caller, including a timeout after the ten minutes set
                // in HttpHelper.
                throw err;
            }

            return scriptList;
        }

        ///get all scripts by all patients belong to Pharmacies
        public static async Task<List<SolreniaNXTDispenseScript>> GetScriptsByDate(string apiURL, string solreniaAccessKey, string subscriptionKey, DateTime fromDate, DateTime toDate, bool isSolreniaDispensePlus)
        {
            // Same flow as GetScriptsByPatient but with no patient filter, so the result spans
            // every patient the API returns for the window.
            List<SolreniaNXTDispenseScript> scriptList = new List<SolreniaNXTDispenseScript>();
            try
            {
                NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);
                queryString["fromDate"] = fromDate.ToString("s"); // Ensures ISO 8601 format
                queryString["toDate"] = toDate.ToString("s"); // Ensures ISO 8601 format
                // apiURL is joined with a slash, so it should not end in one; this path also puts
                // a slash before the query mark.
                string url = $"{apiURL}/DispenseScripts/?{queryString}";

                using (var client = HttpHelper.GetHttpClient(solreniaAccessKey, subscriptionKey, isSolreniaDispensePlus))
                {
                    using (HttpResponseMessage response = await client.GetAsync(url))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            string responseString = await response.Content.ReadAsStringAsync();
                            scriptList = JsonConvert.DeserializeObject<List<SolreniaNXTDispenseScript>>(responseString);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }

            return scriptList;
        }

        /// <summary>
        /// Blocking form that maps each returned script into a populateColumns table. Because it
        /// waits on .Result, failures arrive wrapped in an AggregateException.
        /// </summary>
        public static DataTable GetScriptsBypatNum(string apiURL, string solreniaAccessKey, string subscriptionKey, long patNum, DateTime fromDate, DateTime toDate, bool isSolreniaDispensePlus)
        {
            List<SolreniaNXTDispenseScript> scriptList = new List<SolreniaNXTDispenseScript>();

            DataTable dt = new DataTable();
            populateColumns(dt);

            try
            {
                NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);
                queryString["fromDate"] = fromDate.ToString("s"); // Ensures ISO 8601 format

                queryString["toDate"] = toDate.ToString("s"); // Ensures ISO 8601 format
                string url = $"{apiURL}/DispenseScripts/Patient/{patNum}?{queryString}";

                using (var client = HttpHelper.GetHttpClient(solreniaAccessKey, subscriptionKey, isSolreniaDispensePlus))
                {
                    HttpResponseMessage response = client.GetAsync(url).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        string responseString = response.Content.ReadAsStringAsync().Result;
                        scriptList = JsonConvert.DeserializeObject<List<SolreniaNXTDispenseScript>>(responseString);
                        // The null check covers a JSON null body, which leaves the table empty
                        // instead of throwing.
                        if (scriptList != null && scriptList.Count > 0)
                        {
                            foreach (var script in scriptList)
                            {
                                addScriptToSolreniaNXTScriptDataTable(dt, script);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }

            return dt;
        }

        /// <summary>
        /// Queries the PII endpoint and always uses the SolreniaApiKey header, unlike the other calls
        /// where a flag chooses the header.
        /// </summary>
        public static DataTable GetScriptsBypatNumPlus(string apiURL, string solreniaApiKey, string subscriptionKey, long patNum, DateTime fromDate, DateTime toDate)
        {
            List<SolreniaNXTDispenseScript> scriptList = new List<SolreniaNXTDispenseScript>();

            DataTable dt = new DataTable();
            populateColumns(dt);

            try
            {
                NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);
                queryString["fromDate"] = fromDate.ToString("s"); // Ensures ISO 8601 format

                queryString["toDate"] = toDate.ToString("s"); // Ensures ISO 8601 format
                // Same mapping as GetScriptsBypatNum; only the PII path segment and the fixed
                // header choice differ.
                string url = $"{apiURL}/DispenseScripts/PII/Patient/{patNum}?{queryString}";

                using (var client = HttpHelper.GetHttpClient(solreniaApiKey, subscriptionKey, true))
                {
                    HttpResponseMessage response = client.GetAsync(url).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        string responseString = response.Content.ReadAsStringAsync().Result;
                        scriptList = JsonConvert.DeserializeObject<List<SolreniaNXTDispenseScript>>(responseString);
                        if (scriptList != null && scriptList.Count > 0)
                        {
                            foreach (var script in scriptList)
                            {
                                addScriptToSolreniaNXTScriptDataTable(dt, script);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }

            return dt;
        }

        /// <summary>
        /// Maps an API script onto all 33 columns.
        /// </summary>
        private static void addScriptToSolreniaNXTScriptDataTable(DataTable tb, SolreniaNXTDispenseScript script)
        {
            DataRow dr = tb.NewRow();
            dr["SDRUGCODE"] = script.DrugCode;
            dr["SSIGS"] = script.DirectionsFull;
            dr["SRXNO"] = script.ScriptNumber;
            // The base status comes from GetStatus on the API's ScriptStatus. It is then
            // overridden in the same order as in addToDataRow: deferred gives "D", owing gives
            // "O", and owing wins when both are set.
            dr["SSTATUS"] = Common.Helper.ConvertStatusTracking.GetStatus(script.ScriptStatus);
            if (script.IsDeferred)
            {
                dr["SSTATUS"] = "D";
            }
            if (script.IsOwing)
            {
                dr["SSTATUS"] = "O";
            }
            dr["SDISPDATE"] = script.DispenseDate;
            dr["SQTY"] = script.Quantity;
            dr["SPATNO"] = script.PatientId;
            dr["SORIGRXNO"] = script.OriginalScriptNumber;
            dr["SMAXDISP"] = script.Repeats;
            dr["SDISPNO"] = script.RepeatNumber;
            dr["SDRUGDESC"] = script.Description;
            dr["SALTDESC"] = script.AlternateDescription;
            dr["PACKSIZE"] = script.PackSize;
            dr["FORM"] = "";
            dr["SCHEDULE"] = script.DrugSchedule;
            dr["AUSTR"] = "";
            dr["BARCODE"] = script.Barcode;
            dr["STRENGTH"] = "";

            // ErxScriptId is taken from ERXScriptSCID, not from the ErxScriptId property.
            dr["ErxScriptId"] = script.ERXScriptSCID;
            dr["ScriptNumber"] = script.ScriptNumber;
            dr["DispenseDate"] = script.DispenseDate;
            dr["PrescriberName"] = script.PrescriberName;
            dr["PrescribedDate"] = script.PrescribedDate;
            // The API supplies one PatientName, so it goes whole into PatientFirstName and
            // PatientLastName is left empty.
            dr["PatientFirstName"] = script.PatientName;
            dr["PatientLastName"] = "";
            dr["PatientAddress"] = script.PatientStreetAddress;
            dr["PatientGender"] = script.PatientGender;
            dr["PatientDateOfBirth"] = script.PatientDateOfBirth;
            dr["StoreNumber"] = script.StoreNumber;
            dr["RepeatNumber"] = script.RepeatNumber;
            dr["Repeats"] = script.Repeats;
            dr["Description"] = script.Description;
            // SRXDATE repeats PrescribedDate, and ScriptNumber and Description also appear under
            // their S-prefixed names, so readers of either column set see the same values.
            dr["SRXDATE"] = script.PrescribedDate;

            tb.Rows.Add(dr);
        }
    }
}
