/*
 * Produces patient records in a DataTable of P* columns, drawing on either the local
 * FREDNXT_PATIENT table or the Solrenia NXT API, and also downloads typed SolreniaNXTPatient
 * lists. populateColumns defines the layout once, and two mappers fill it: addPatientToDataTable
 * for database entities and addPatientToSolreniaNXTPatientDataTable for API models, the latter
 * filling more columns. The database lookups and GetPatientBypatNum log errors and return what
 * they have, while GetAllPatientsByFacility and GetAllPatientsBynhCode rethrow. Both locally and
 * over the API, a facility is resolved from its FastCode before its patients are fetched by
 * facility id.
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
    public class SolreniaNXTPatientManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Lists the patients of the facility whose FastCode equals nhcode, optionally filtered by
        /// name. An unknown facility or an early error gives a table with columns but no rows, and
        /// an error partway through keeps the rows already added.
        /// </summary>
        public static DataTable LoadPatients(string connectString, string nhcode, string patname)
        {
            DataTable tb = new DataTable();
            populateColumns(tb);
            try
            {
                using (var ppm = new PppModel(connectString))
                {
                    var facility = ppm.FREDNXT_FACILITYs.Where(x => x.FastCode == nhcode).FirstOrDefault();
                    if (facility != null)
                    {
                        // All patients of the facility are loaded first, so the name filter below
                        // runs in memory rather than in the database query.
                        var plist = ppm.FREDNXT_PATIENTs.Where(x => x.FacililityId == facility.Id).ToList();
                        if (!String.IsNullOrEmpty(patname))
                        {
                            // Case-insensitive substring match on first or last name, e.g. "smi"
                            // matches "Smith". A null FirstName or LastName is treated as empty.
                            patname = patname.ToUpper();
                            plist = plist.Where(x => (x.FirstName ?? "").ToUpper().Contains(patname) || (x.LastName ?? "").ToUpper().Contains(patname)).ToList();
                        }
                        if(plist!=null && plist.Count>0)
                        {
                            foreach (var p in plist)
                            {                                
                                addPatientToDataTable(tb, p);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return tb;
        }

        /// <summary>
        /// Reads one patient by id from the local table and returns its row, or null when the
        /// patient is absent or the query fails.
        /// </summary>
        public static DataRow GetPatient(string connectString, long patNum)
        {
            DataTable tb = new DataTable();
            populateColumns(tb);
            try
            {
                using (var ppm = new PppModel(connectString))
                {
                    NorviDor.Data.DomainModels.FREDNXT_PATIENT p = ppm.FREDNXT_PATIENTs.Where(x => x.Id == patNum).FirstOrDefault();
                    if (p != null)
                    {
                        addPatientToDataTable(tb, p);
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

        /// <summary>
        /// Defines 27 columns by name only, so all are string-typed. Both mappers write to these
        /// names, so renaming one here makes the matching assignment throw an ArgumentException
        /// when the row is filled.
        /// </summary>
        private static void populateColumns(DataTable tb)
        {
            string[] cols = { "PNUMBER", "PSURNAME", "PFIRSTNAME", "PADDRESS", "PSUBURB", "PSTATE", "PSEX", "PNURSECODE", "PALLERGY", "PTITLE", "PPOSTCODE", "PPHONENO", "PBIRTHDATE", "PROOMNO", "PMEDICARE", "ALREADYIMPORTED", "PCONCTYPE", "PCONCNO", "PSAFENTNO", "PWARDNO", "PTYPE", "PREPATNO", "PNOTES", "PURNUMBER", "EMAIL", "MedicareExpiryDate", "IsCTGRegistered" };
            foreach (string col in cols)
            {
                tb.Columns.Add(new DataColumn(col));
            }
        }

        /// <summary>
        /// Maps a database patient into one new row. Allergy, room and concession type are blanked,
        /// ALREADYIMPORTED starts at 0, and PNOTES carries the preferred prescriber id. PSTATE,
        /// EMAIL, MedicareExpiryDate and IsCTGRegistered are not assigned and stay DBNull.
        /// </summary>
        private static void addPatientToDataTable(DataTable tb, NorviDor.Data.DomainModels.FREDNXT_PATIENT patient)
        {
            DataRow r = tb.NewRow();

            r["PNUMBER"] = patient.Id;
            r["PSURNAME"] = patient.LastName;
            r["PFIRSTNAME"] = patient.FirstName;
            r["PADDRESS"] = patient.StreetAddress;
            r["PSUBURB"] = patient.Suburb;
            r["PSEX"] = patient.Gender;
            r["PNURSECODE"] = patient.FacilityNumber;
            r["PALLERGY"] = "";
            r["PTITLE"] = patient.Title;
            r["PPOSTCODE"] = patient.Postcode;
            r["PPHONENO"] = patient.Phone;
            // The column is string-typed, so the birth date is stored in string form.
            r["PBIRTHDATE"] = patient.DateOfBirth;
            r["PROOMNO"] = "";
            r["PMEDICARE"] = patient.MedicareNumber;
            r["ALREADYIMPORTED"] = 0;
            r["PCONCTYPE"] = "";
            r["PCONCNO"] = patient.ConcessionNumber;
            r["PSAFENTNO"] = patient.SafetyNetNumber;
            r["PWARDNO"] = patient.WardNumber;
            r["PTYPE"] = patient.RepatType;
            r["PREPATNO"] = patient.RepatNumber;
            r["PNOTES"] = patient.PreferredPrescriberId;
            r["PURNUMBER"] = patient.URNumber;
            tb.Rows.Add(r);
        }


        /// <summary>
        /// Downloads the patients of one facility by its API id, optionally only those changed
        /// since lastUpdatedTime. A non-success status returns an empty list, and exceptions go to
        /// the caller.
        /// </summary>
        public async static Task<List<SolreniaNXTPatient>> GetAllPatientsByFacility(string apiURL, string solreniaAccessKey, string subscriptionKey, Int64 facilityId, DateTime? lastUpdatedTime, bool isSolreniaDispensePlus)
        {
            List<SolreniaNXTPatient> patientList = new List<SolreniaNXTPatient>();
            try
            {
                NameValueCollection newUrl = HttpUtility.ParseQueryString(string.Empty);

                if (lastUpdatedTime != null)
                {
                    newUrl["modifiedDateTime"] = ((DateTime)lastUpdatedTime).ToString("s");
                }

                string URL = apiURL + "/Patients" + "/Facility/" + facilityId + "?" + newUrl;

                using (var client = HttpHelper.GetHttpClient(solreniaAccessKey, subscriptionKey, isSolreniaDispensePlus))
                {
                    
                    HttpResponseMessage response = await client.GetAsync(URL);
                    if (response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        patientList = JsonConvert.DeserializeObject<List<SolreniaNXTPatient>>(result); 
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return patientList;
        }

        /// <summary>
        /// Blocking API lookup of one patient. The URL repeats the Patients segment, so patNum 7
        /// requests apiURL + "/Patients/Patients/7". Every patient in the answer is mapped but only
        /// the first row is returned, and failures are logged and give null.
        /// </summary>
        public static DataRow GetPatientBypatNum(string apiURL, string solreniaAccessKey, string subscriptionKey, long patNum, bool isSolreniaDispensePlus)
        {
            List<Models.SolreniaNXTPatient> patient;

            DataTable tb = new DataTable();
            populateColumns(tb);
            try
            {

                string URL = apiURL + "/Patients" + "/Patients/" + patNum ;

                using (var client = HttpHelper.GetHttpClient(solreniaAccessKey, subscriptionKey, isSolreniaDispensePlus))
                {
                    var response = client.GetAsync(URL).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        string result = response.Content.ReadAsStringAsync().Result;
                        patient = JsonConvert.DeserializeObject<List<Models.SolreniaNXTPatient>>(result);

                        if (patient != null && patient.Count > 0)
                        {
                            foreach (var p in patient)
                            {
                                addPatientToSolreniaNXTPatientDataTable(tb, p);
                            }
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

        /// <summary>
        /// Resolves nhCode to a facility id with one request, then fetches that facility's patients
        /// with a second; both block on .Result. When no facility matches, facilityId stays 0, the
        /// second request is skipped and the table comes back empty.
        /// </summary>
        public static DataTable GetAllPatientsBynhCode(string apiURL, string solreniaAccessKey, string subscriptionKey, string nhCode, bool isSolreniaDispensePlus)
        {
            List<Models.SolreniaNXTPatient> patientList;

            DataTable tb = new DataTable();
            populateColumns(tb);
            Int64 facilityId = 0;
            try
            {
                string URL = apiURL + "/Facilities";
                using (var client = HttpHelper.GetHttpClient(solreniaAccessKey, subscriptionKey, isSolreniaDispensePlus))
                {
                    var response = client.GetAsync(URL).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        string result = response.Content.ReadAsStringAsync().Result;
                        var facilityList = JsonConvert.DeserializeObject<List<Models.SolreniaNXTFacility>>(result);
                        // Keeps the first exact, case-sensitive FastCode match; later facilities
                        // with the same code are ignored.
                        foreach (var f in facilityList)
                        {
                            if (f.FastCode.Equals(nhCode))
                            {
                                facilityId = f.Id;
                                break;
                            }
                        }
                    }
                }
                // The initial 0 doubles as the not-found marker, so only an id above zero triggers
                // the patient request.
                if (facilityId > 0)
                {
                    URL = apiURL + "/Patients" + "/Facility/" + facilityId;
                    using (var client = HttpHelper.GetHttpClient(solreniaAccessKey, subscriptionKey, isSolreniaDispensePlus))
                    {
                        var response = client.GetAsync(URL).Result;
                        if (response.IsSuccessStatusCode)
                        {
                            string result = response.Content.ReadAsStringAsync().Result;
                            patientList = JsonConvert.DeserializeObject<List<Models.SolreniaNXTPatient>>(result);

                            if (patientList != null && patientList.Count > 0)
                            {
                                foreach (var p in patientList)
                                {
                                    addPatientToSolreniaNXTPatientDataTable(tb, p);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, at Info level, before the exception is rethrown to
                // the caller.
                logger.Info("Exception :" + ex.Message.ToString());
                throw ex;
            }
            return tb;
        }
        /// <summary>
        /// Maps an API patient into one new row, filling every column including state, email,
        /// Medicare expiry and the CTG flag.
        /// </summary>
        private static void addPatientToSolreniaNXTPatientDataTable(DataTable tb, Models.SolreniaNXTPatient patient)
        {
            DataRow r = tb.NewRow();

            r["PNUMBER"] = patient.Id;
            r["PSURNAME"] = patient.LastName;
            r["PFIRSTNAME"] = patient.FirstName;
            r["PADDRESS"] = patient.StreetAddress;
            r["PSUBURB"] = patient.Suburb;
            r["PSEX"] = patient.Gender;
            r["PNURSECODE"] = patient.FacilityNumber;
            r["PALLERGY"] = "";
            // Dots are stripped from the title, so "Mrs." becomes "Mrs" and "Dr." becomes "Dr". A
            // null or empty title becomes "".
            r["PTITLE"] = !string.IsNullOrEmpty(patient.Title) ? patient.Title.Replace(".", "") : "";
            r["PPOSTCODE"] = patient.Postcode;
            r["PPHONENO"] = patient.Phone;
            r["PBIRTHDATE"] = patient.DateOfBirth;
            r["PROOMNO"] = patient.RoomNumber;
            r["PMEDICARE"] = patient.MedicareNumber;
            r["ALREADYIMPORTED"] = 0;
            r["PCONCTYPE"] = "";
            r["PCONCNO"] = patient.ConcessionNumber;
            r["PSAFENTNO"] = patient.SafetyNetNumber;
            r["PWARDNO"] = patient.WardNumber;
            r["PTYPE"] = patient.RepatType;
            // A preferred prescriber id of 0 is written as an empty string and any other id as its
            // digits; for example, 42 becomes "42".
            var preferredPrescriberVar = "";
            if (patient.PreferredPrescriberId != 0)
            {
                preferredPrescriberVar = patient.PreferredPrescriberId.ToString();
            }
            r["PREPATNO"] = patient.RepatNumber;
            r["PNOTES"] = preferredPrescriberVar;
            r["PURNUMBER"] = patient.URNumber;
            r["PSTATE"] = patient.State;
            r["EMAIL"] = patient.Email;
            r["MedicareExpiryDate"] = patient.MedicareExpiryDate;
            r["IsCTGRegistered"] = patient.IsCTG;
            tb.Rows.Add(r);
        }

    }
}
