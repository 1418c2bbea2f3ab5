/*
 * Looks up prescribers in the local database through PppModel or in the remote Solrenia NXT REST
 * API reached through HttpHelper.GetHttpClient. Results come back either as typed
 * SolreniaNXTPrescriber objects or as a single DataRow in the DR* column layout. The two DataRow
 * lookups share populateColumns, so their rows carry the same columns, and both log errors and
 * return null. The async API methods instead pass exceptions to the caller and return an empty
 * list or null when the server answers with a non-success status.
 */
using dispenseSolreniaNXTService.Models;
using NorviDor.Data.DomainModels;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace dispenseSolreniaNXTService
{
    public class SolreniaNXTDoctorManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
         
        /// <summary>
        /// Reads one doctor from the local FREDNXT_DOCTORs table by numeric id. drcode is parsed
        /// with Convert.ToInt64, so "123" looks up Id 123 and a null string becomes 0. Text such as
        /// "12a" throws a FormatException, which the catch below logs, and the method returns null.
        /// </summary>
        public static DataRow GetDoctor(string connectString, string drcode)
        {
            DataTable tb = new DataTable();
            populateColumns(tb);
            try
            {
                using (var ppm = new PppModel(connectString))
                {
                    long id = Convert.ToInt64(drcode);
                    var doctor = ppm.FREDNXT_DOCTORs.Where(x => x.Id == id).FirstOrDefault();
                    if (doctor != null)
                    {
                        DataRow r = tb.NewRow();
                        r["DRCODE"] = doctor.Id;
                        r["DRSNAME"] = doctor.LastName;
                        r["DRFNAME"] = doctor.FirstName;
                        r["DRADDRESS"] = doctor.StreetAddress;
                        r["DRSUBURB"] = doctor.Suburb;
                        r["DRPOSTCODE"] = doctor.Postcode;
                        r["DRPHONENO"] = doctor.Phone;
                        r["DRFAXNO"] = doctor.Fax;
                        r["DRMOBILE"] = doctor.Mobile;
                        r["DRPRESCTYP"] = doctor.PrescriberType;
                        r["DRPRESCNO"] = doctor.PrescriberNumber;
                        tb.Rows.Add(r);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            // A missing doctor and a failed query both end here with no rows, so callers get null
            // in either case and cannot tell the two apart.
            if (tb.Rows.Count > 0)
            {
                return tb.Rows[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the twelve DR* columns by name only, so each takes the default string type and
        /// values assigned later are stored as strings. Both DataRow lookups use this method, which
        /// keeps their column layouts identical.
        /// </summary>
        private static void populateColumns(DataTable tb)
        {
            string[] cols = { "DRCODE", "DRSNAME", "DRFNAME", "DRADDRESS", "DRSUBURB", "DRSTATE", "DRPOSTCODE", "DRPHONENO", "DRFAXNO", "DRMOBILE", "DRPRESCTYP", "DRPRESCNO" };
            foreach (string col in cols)
            {
                tb.Columns.Add(new DataColumn(col));
            }
        }

        /// <summary>
        /// Fetches the prescriber list from the API, optionally limited to records changed since
        /// lastUpdatedTime. A non-success status returns the empty list created here, and transport
        /// or parse errors are rethrown to the caller.
        /// </summary>
        public async static Task<List<SolreniaNXTPrescriber>> GetAllDoctors(string apiURL, string solreniaAccessKey, string subscriptionKey, DateTime? lastUpdatedTime, bool isSolreniaDispensePlus)
        {
            List<SolreniaNXTPrescriber> prescriberList = new List<SolreniaNXTPrescriber>();
            try
            {
                // ParseQueryString on an empty string gives an empty collection whose ToString
                // emits URL-encoded pairs, so with no date the URL ends in a bare "?".
                NameValueCollection newUrl = HttpUtility.ParseQueryString(string.Empty);

                if (lastUpdatedTime != null)
                {
                    // The "s" format gives the sortable yyyy-MM-ddTHH:mm:ss form with no offset,
                    // so the value is sent as it is, whatever its DateTimeKind.
                    newUrl["modifiedDateTime"] = ((DateTime)lastUpdatedTime).ToString("s");
                }

                string URL = apiURL + "/Prescribers" + "?" + newUrl;

                using (var client = HttpHelper.GetHttpClient(solreniaAccessKey, subscriptionKey, isSolreniaDispensePlus))
                {

                    HttpResponseMessage response = await client.GetAsync(URL);
                    if (response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        prescriberList = JsonConvert.DeserializeObject<List<SolreniaNXTPrescriber>>(result); 
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return prescriberList;
        }

        /// <summary>
        /// Fetches one prescriber by id. The response body is parsed as a JSON array and only its
        /// first element is returned; an empty array or a non-success status gives null.
        /// </summary>
        public async static Task<SolreniaNXTPrescriber> GetDoctor(string apiURL, string solreniaAccessKey, string subscriptionKey, Int64 doctorId ,bool isSolreniaDispensePlus)
        {
            SolreniaNXTPrescriber prescriber = null;
            try
            {

                string URL = apiURL + "/Prescribers" + "/" + doctorId;

                using (var client = HttpHelper.GetHttpClient(solreniaAccessKey, subscriptionKey, isSolreniaDispensePlus))
                {
                    HttpResponseMessage response = await client.GetAsync(URL);
                    if (response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        var prescriberList = JsonConvert.DeserializeObject<List<SolreniaNXTPrescriber>>(result);
                        if (prescriberList.Any())
                        {
                            prescriber = prescriberList[0];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return prescriber;
        }

        /// <summary>
        /// Synchronous API counterpart of the database GetDoctor. It waits on each task with
        /// .Result, blocking the calling thread, and maps the first prescriber returned into the
        /// same DR* row layout. A failed request, a non-numeric drCode or an empty answer yields
        /// null.
        /// </summary>
        public static DataRow GetDoctorBydrCode(string apiURL, string solreniaAccessKey, string subscriptionKey, string drCode, bool isSolreniaDispensePlus)
        {
            List<Models.SolreniaNXTPrescriber> FRContacts;

            DataTable tb = new DataTable();
            populateColumns(tb);
            try
            {

                string URL = apiURL + "/Prescribers" + "/" + Convert.ToInt64(drCode);

                using (var client = HttpHelper.GetHttpClient(solreniaAccessKey, subscriptionKey, isSolreniaDispensePlus))
                {
                    var response = client.GetAsync(URL).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        string result = response.Content.ReadAsStringAsync().Result;
                        FRContacts = JsonConvert.DeserializeObject<List<Models.SolreniaNXTPrescriber>>(result);

                        // The null check covers a body of JSON null, and FirstOrDefault then takes
                        // the first of possibly several prescribers.
                        if (FRContacts != null && FRContacts.Any())
                        {
                            var doctor = FRContacts.FirstOrDefault();

                            DataRow r = tb.NewRow();
                            r["DRCODE"] = doctor.Id;
                            r["DRSNAME"] = doctor.LastName;
                            r["DRFNAME"] = doctor.FirstName;
                            r["DRADDRESS"] = doctor.StreetAddress;
                            r["DRSUBURB"] = doctor.Suburb;
                            r["DRPOSTCODE"] = doctor.Postcode;
                            r["DRPHONENO"] = doctor.Phone;
                            r["DRFAXNO"] = doctor.Fax;
                            r["DRMOBILE"] = doctor.Mobile;
                            r["DRPRESCTYP"] = doctor.PrescriberType;
                            r["DRPRESCNO"] = doctor.PrescriberNumber;
                            tb.Rows.Add(r);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            if (tb.Rows.Count > 0)
            {
                return tb.Rows[0];
            }
            else
            {
                return null;
            }
        }
    }
}
