/*
 * Loads patient records either straight from SQL (Clients left-joined to NursingHomes and
 * NursingHomeWards) or from the Client web service endpoints. Results come back as DataTables or
 * DataRows, or as a ZPatient object. The service paths copy each deserialized ZPatient into a
 * table built by PopulateColumns via AddPatientToDataTable. The service LoadPatients first
 * resolves a nursing home code to client ids through GetPatientIdsByNHCode, then requests those
 * clients' dispense info. The SQL and service results use different column sets: the SQL queries
 * return PostCode, while the service tables use ppostcode and add pnotes, pstate and others.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using ZService.Model;

namespace ZService.Manager
{
    public class ZPatientManager
    {
        private static Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Returns up to max active clients (Status 'A'), optionally filtered by a name prefix and
        /// a nursing home code. On any error the error is logged and an empty, column-less
        /// DataTable is returned. A null patname throws on its Length check and ends up the same
        /// way. A max of 0 yields no rows.
        /// </summary>
        public static DataTable LoadPatients(SqlConnection zconn, string nhcode, string patname, int max)
        {
            DataTable tb = new DataTable();
            try
            {
                // This lookup runs first because an unknown or empty code removes the facility
                // filter entirely rather than matching nothing. For example, code "X9" with no
                // NursingHomes row lists all active clients.
                bool existingCode = ZFacilityManager.IsExistingNursingCode(zconn, nhcode);


                string sql = string.Format(@"
select top {0} 
no pnumber
, firstname pfirstname
, surname psurname
, birthdate pbirthdate 
, sex psex
, 0 as alreadyImported 
, HomeAddress paddress
, HomeSuburb psuburb
, MedicareNo MedicareNo
, HomePostcode PostCode
, DefaultDoctorID LastDoctorID
, DefaultDoctorID 
, n.Code 
, w.Code  PWARDNO
, c.MedicareNo PMEDICARE
, c.ConcessionNo PCONCNO
,c.RepatNo as PREPATNO
,c.MedicareExpiry as MedicareExpiryDate
From Clients c left join NursingHomes n on c.NursingHomeID = n.NursingHomeID
left join NursingHomeWards w on c.NursingHomeWardID = w.ID
where Status = 'A' ", max);


                // The always-true placeholder keeps the "and" join valid when no name is given.
                string condition = " 1 = 1 ";
                if (patname.Length > 0)
                {
                    // Prefix match on either name: patname "Sm" matches surname "Smith" or first
                    // name "Sam"… only if it starts with "Sm".
                    condition = "(firstname like @patname + '%' or surname like @patname + '%')";
                }

                if (existingCode)
                {
                    sql = string.Format("{0} and {1} and n.Code = @nhcode",sql,condition);
                }
                else
                {
                    sql = string.Format("{0} and {1}", sql, condition);
                }
                SqlCommand command = zconn.CreateCommand();
                command.CommandText = sql;
                // The parameters are added under the same conditions that put their placeholders
                // into the SQL, so each placeholder has a value.
                if (patname.Length > 0)
                {
                    command.Parameters.AddWithValue("@patname", patname);
                }
                if (existingCode)
                {
                    command.Parameters.AddWithValue("@nhcode", nhcode ?? string.Empty);
                }
                SqlDataAdapter da = new SqlDataAdapter(command);
                DataSet ds = new DataSet();
                da.Fill(ds, "T");
                tb = ds.Tables["T"];

            }
            catch (Exception ex)
            {
                logger.Error(ex);

            }
            return tb;
        }



        /// <summary>
        /// Returns the single client with this number, or null when none exists. On a query error,
        /// tb stays the empty table created above, so the row count check still answers null.
        /// </summary>
        public static DataRow GetPatient(SqlConnection zconn, int patNum)
        {
            DataTable tb = new DataTable();
            try
            {
                string sql = string.Format(@"
select no pnumber
, firstname pfirstname
, surname psurname
, birthdate pbirthdate 
, sex psex
, 0 as alreadyImported 
, HomeAddress paddress
, HomeSuburb psuburb
, MedicareNo MedicareNo
, HomePostcode PostCode
, DefaultDoctorID LastDoctorID
, n.Code 
, w.Code  PWARDNO
, c.MedicareNo PMEDICARE
, c.ConcessionNo PCONCNO
From Clients c left join NursingHomes n on c.NursingHomeID = n.NursingHomeID
left join NursingHomeWards w on c.NursingHomeWardID = w.ID
where no = {0} ", patNum);

                SqlCommand command = zconn.CreateCommand();
                command.CommandText = sql;
                SqlDataAdapter da = new SqlDataAdapter(command);
                DataSet ds = new DataSet();
                da.Fill(ds, "T");
                tb = ds.Tables["T"];

            }
            catch (Exception ex)
            {
                logger.Error(ex);

            }
            if (tb.Rows.Count > 0)
            {
                return tb.Rows[0];
            }
            return null;
        
        }


        /// <summary>
        /// Requests Api/Client/DispenseInfo with ClientNos set to patNum and returns the first
        /// patient as a one-row table. The status code is not checked. When the list is empty or
        /// its first entry is null, AddPatientToDataTable adds no row. Rows[0] then throws, and the
        /// catch logs it and returns null, as it does for network or JSON errors.
        /// </summary>
        public static DataRow GetPatient(string serviceURL, string token, int patNum)
        {
            try
            {

                var patientNumbers = new int[] { patNum };
                using (var client = new HttpClient())
                {
                    if (!string.IsNullOrWhiteSpace(token))
                    {
                        client.DefaultRequestHeaders.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    }


                    var builder = new UriBuilder(string.Format("{0}/{1}", serviceURL, "Api/Client/DispenseInfo"));

                    var query = new StringBuilder();
                    // With one number this builds "ClientNos=42" for patNum 42. Further numbers
                    // would be joined with "&".
                    foreach (var id in patientNumbers)
                    {
                        if (query.Length > 0)
                        {
                            query.Append("&");
                        }
                        query.Append("ClientNos=" + id);
                    }
                    builder.Query = query.ToString();


                    var response =
                        client.GetAsync(builder.Uri)
                            .Result;


                    var result = response.Content.ReadAsStringAsync().Result;


                    // Maps ZPatient property names to camelCase JSON names during deserialization.
                    var contractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
                    {
                        NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy()
                    };

                    var patients = JsonConvert.DeserializeObject<List<ZPatient>>(result, new JsonSerializerSettings
                    {
                        ContractResolver = contractResolver,
                        Formatting = Formatting.Indented,

                    });


                    DataTable tb = new DataTable();
                    PopulateColumns(tb);
                    AddPatientToDataTable(tb, patients.FirstOrDefault());
                    return tb.Rows[0];


                }

            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return null;


            }




        }
        /// <summary>
        /// Lists patients of one nursing home from the service. The result always carries the
        /// PopulateColumns columns except when the service answers with a non-OK status, which
        /// returns null. An unknown code, or a failed id lookup, gives an empty list of ids and
        /// therefore an empty table with no request made. Any later exception is logged and returns
        /// whatever rows were added so far.
        /// </summary>
        public static DataTable LoadPatients(string serviceURL, string token,
                                                string nhcode, string patname, int max)
        {
            DataTable tb = new DataTable();
            PopulateColumns(tb);
            try
            {
                var patientIds = GetPatientIdsByNHCode(serviceURL, token, nhcode);
                var isNursingHomePatient = patientIds.Any();
                if (isNursingHomePatient)
                {
                    using (var client = new HttpClient())
                    {
                        if (!string.IsNullOrWhiteSpace(token))
                        {
                            client.DefaultRequestHeaders.Clear();
                            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                        }

                        var builder = new UriBuilder(string.Format("{0}/{1}", serviceURL, "Api/Client/DispenseInfo"));
                        var query = new StringBuilder();

                        // Builds the query in order: optional Keyword, one ClientIDs per id, then
                        // paging. For patname "Sm", ids "a" and "b", and max 20, the query is
                        // Keyword=Sm&ClientIDs=a&ClientIDs=b&Page=1&PageSize=20&IsNursingHomePatient=True.
                        if (!string.IsNullOrWhiteSpace(patname))
                        {
                            query.Append("Keyword=" + patname);
                        }

                        foreach (var id in patientIds)
                        {
                            if (query.Length > 0)
                            {
                                query.Append("&");
                            }
                            query.Append("ClientIDs=" + id);
                        }

                        // query nursing home patients
                        if (query.Length > 0)
                        {
                            query.Append("&");
                        }
                        // Only the first page is requested, so max caps the number of rows
                        // returned.
                        query.Append("Page=1");
                        query.Append("&PageSize=" + max);
                        // isNursingHomePatient is always true inside this branch, and
                        // bool.ToString() renders it as "True".
                        query.Append("&IsNursingHomePatient=" + isNursingHomePatient.ToString());
                        builder.Query = query.ToString();

                        var response =
                              client.GetAsync(builder.Uri)
                                  .Result;
                        if (response.StatusCode != System.Net.HttpStatusCode.OK)
                        {
                            return null;
                        }
                        var result = response.Content.ReadAsStringAsync().Result;

                        var contractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
                        {
                            NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy()
                        };
                        var patients = JsonConvert.DeserializeObject<List<ZPatient>>(result, new JsonSerializerSettings
                        {
                            ContractResolver = contractResolver,
                            Formatting = Formatting.Indented,

                        });


                        // If the body deserializes to null, this loop throws, and the outer catch
                        // returns the table with no rows.
                        foreach (var pat in patients)
                        {
                            AddPatientToDataTable(tb, pat);
                        }
                    }
                }

            }

            catch (Exception ex)
            {
                logger.Error(ex.Message);

            }

            return tb;
        }

        /// <summary>
        /// Fills one patient row. A null patient or a missing column throws;
        /// the error is logged and no row is added.
        /// </summary>
        private static void AddPatientToDataTable(DataTable tb, ZPatient patient)
        {
            try
            {
                DataRow dr = tb.NewRow();
                dr["pnumber"] = patient.ClientNo;
                dr["pfirstname"] = patient.FirstName;
                dr["psurname"] = patient.Surname;
                dr["pbirthdate"] = patient.DateOfBirth;
                dr["psex"] = patient.Sex;
                dr["alreadyImported"] = false;
                dr["paddress"] = patient.HomeAddress;
                dr["psuburb"] = patient.HomeSuburb;
                dr["ppostcode"] = patient.HomePostCode;
                dr["LastDoctorID"] = patient.LastDoctorId;
                // pnotes carries the default doctor id, falling back to LastDoctorId when the
                // default is null or empty. This mirrors the SQL doctor lookup's choice between
                // the two ids.
                dr["pnotes"] = (string.IsNullOrEmpty(patient.DefaultDoctorId) ? patient.LastDoctorId : patient.DefaultDoctorId);
                // Code is left unset (DBNull) when the patient has no nursing home info.
                if (patient.NursingHomeInfo != null)
                {
                    dr["Code"] = patient.NursingHomeInfo.Code;
                }
                dr["PWARDNO"] = patient.WardCode;
                dr["PMEDICARE"] = patient.MedicareNo;
                dr["PCONCNO"] = patient.ConcessionNo;
                dr["pstate"] = patient.HomeState;
                dr["pphoneno"] = patient.PhoneNumber;
                dr["email"] = patient.Email;
                dr["IsCTGRegistered"] = patient.IsCTGRegistered;
                dr["PatientId"] = patient.Id;

                tb.Rows.Add(dr);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

            }
        }
        /// <summary>
        /// Every name written by AddPatientToDataTable must appear here, or that assignment throws
        /// and the whole row is dropped. Columns get the default string type.
        /// </summary>
        private static void PopulateColumns(DataTable tb)
        {
            var columns = new string[] { "pnumber", "pfirstname", "psurname", "pbirthdate", "psex",
                                         "alreadyImported", "paddress", "psuburb", "ppostcode",
                                         "LastDoctorID", "pnotes", "Code","PWARDNO",
                                         "PMEDICARE", "PCONCNO", "pstate",
                                         "pphoneno", "email", "IsCTGRegistered", "PatientId"};
            foreach (var i in columns)
            {
                tb.Columns.Add(new DataColumn(i));
            }
        }
        /// <summary>
        /// Resolves a nursing home code to client id strings via Api/Client/NursingHome. A null or
        /// failed response, or a JSON null body, becomes an empty list, so callers can rely on a
        /// non-null result. A null nhcode is sent as an empty nursingHomeCodes value.
        /// </summary>
        private static List<string> GetPatientIdsByNHCode(string serviceURL, string token, string nhcode)
        {
            try
            {
                var nursingHomeCodes = new string[] { nhcode };
                using (var client = new HttpClient())
                {
                    if (!string.IsNullOrWhiteSpace(token))
                    {
                        client.DefaultRequestHeaders.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    }


                    var builder = new UriBuilder(string.Format("{0}/{1}", serviceURL, "Api/Client/NursingHome"));

                    var query = new StringBuilder();
                    foreach (var id in nursingHomeCodes)
                    {
                        if (query.Length > 0)
                        {
                            query.Append("&");
                        }
                        query.Append("nursingHomeCodes=" + id);
                    }
                    builder.Query = query.ToString();


                    var response =
                        client.GetAsync(builder.Uri)
                            .Result;
                    var result = response.Content.ReadAsStringAsync().Result;
                    var patientIds = JsonConvert.DeserializeObject<List<string>>(result, new JsonSerializerSettings
                    {
                        Formatting = Formatting.Indented,

                    });
                    return patientIds == null ? new List<string>() : patientIds;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return new List<string>();
            }
        }

        /// <summary>
        /// Same DispenseInfo request as the service GetPatient, but returns the deserialized
        /// ZPatient itself. The result is null when the list is empty, the body deserializes to
        /// null (the FirstOrDefault call then throws and is caught), or any request error occurs.
        /// </summary>
        public static ZPatient GetPatientByPatientNumber(string serviceURL, string token, int patNum)
        {
            try
            {

                var patientNumbers = new int[] { patNum };
                using (var client = new HttpClient())
                {
                    if (!string.IsNullOrWhiteSpace(token))
                    {
                        client.DefaultRequestHeaders.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    }


                    var builder = new UriBuilder(string.Format("{0}/{1}", serviceURL, "Api/Client/DispenseInfo"));

                    var query = new StringBuilder();
                    foreach (var id in patientNumbers)
                    {
                        if (query.Length > 0)
                        {
                            query.Append("&");
                        }
                        query.Append("ClientNos=" + id);
                    }
                    builder.Query = query.ToString();


                    var response =
                        client.GetAsync(builder.Uri)
                            .Result;


                    var result = response.Content.ReadAsStringAsync().Result;


                    var contractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
                    {
                        NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy()
                    };

                    var patients = JsonConvert.DeserializeObject<List<ZPatient>>(result, new JsonSerializerSettings
                    {
                        ContractResolver = contractResolver,
                        Formatting = Formatting.Indented,

                    });

                    return patients.FirstOrDefault();

                }

            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return null;


            }
        }
    }
}
