/*
 * Loads prescription script records from either a SQL Server database or a REST service and
 * presents both as DataTable rows with the same upper-case column names (SDRUGCODE, SRXNO,
 * SSTATUS, BARCODE and so on). The database overloads append a where clause to the shared
 * selectStatement, fill a table, then run getBarCode once per row to fill BARCODE from the stock
 * APN table. The service overloads send authenticated GET requests to Api/Script/Query and
 * deserialize the JSON into ZScript objects. PopulateColumns builds the table schema first, then
 * AddScriptsToDataTable maps each script to a row, fetching barcodes from Api/Stock/Query when the
 * script has supplies. Exceptions are logged and swallowed, so callers see empty tables, null rows
 * or empty lists rather than throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Text;
using System.Data.SqlClient;
using Common;
using System.Net;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Specialized;
using System.Web;
using NLog;
using ZService.Model;

namespace ZService.Manager
{
    /// <summary>
    /// Holds only static members and no state beyond the logger and the query text, so calls can be
    /// made in any order; the SqlConnection passed in is used but never opened or closed here.
    /// </summary>
    public class ZScriptManager
    {
        /// <summary>
        /// One NLog logger shared by every method; all catch blocks report through it.
        /// </summary>
        static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Fill opens and closes a closed connection by itself, but getBarCode runs ExecuteReader,
        /// which needs an open connection, so callers should open it first or BARCODE stays empty.
        /// The cutoff is today's date minus lastMaxDays, compared strictly: with 30, a script
        /// dispensed at exactly midnight 30 days ago is excluded and anything later that day is
        /// included; a negative value moves the cutoff into the future.
        /// </summary>
        public static DataTable LoadScripts(SqlConnection zconn, long patNum, int lastMaxDays)
        {
            DataTable tblsql1 = new DataTable();

            try
            {
                string sql1 = string.Empty;
                SqlCommand scmd1 = zconn.CreateCommand();
                sql1 = string.Format("{0} where c.no = {1} and Script.DispensedDate > '{2}' order by Script.ScriptNo",
                    selectStatement, patNum, DateTime.Now.AddDays((lastMaxDays * -1)).ToString("yyyy-MM-dd"));
                scmd1.CommandText = sql1;
                SqlDataAdapter adpt1 = new SqlDataAdapter(scmd1);
                DataSet tmp1 = new DataSet();
                // Naming the table "T" lets the next line pick it out; on any failure the method
                // returns the empty table created above, with no columns.
                adpt1.Fill(tmp1, "T");
                tblsql1 = tmp1.Tables["T"];
                // Issues one extra barcode query per returned row, so cost grows with the number
                // of scripts.
                foreach (DataRow row in tblsql1.Rows)
                {
                    row["BARCODE"] = getBarCode(zconn, CommUtils.ToZ(row["STOCKID"]));
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return tblsql1;
        }

        /// <summary>
        /// The range is half-open on whole dates: fromDate is inclusive and toDate is exclusive,
        /// and times of day are dropped by the yyyy-MM-dd format. Passing the 1st and the 2nd of a
        /// month returns only scripts dispensed on the 1st; to include toDate's day, pass the day
        /// after.
        /// </summary>
        public static DataTable LoadScripts(SqlConnection zconn, DateTime fromDate, DateTime toDate)
        {
            DataTable tblsql1 = new DataTable();

            try
            {
                string sql1 = string.Empty;
                SqlCommand scmd1 = zconn.CreateCommand();
                sql1 = string.Format("{0} where Script.DispensedDate >= '{1}' and Script.DispensedDate < '{2}' order by Script.ScriptNo",
                    selectStatement, fromDate.ToString("yyyy-MM-dd"), toDate.ToString("yyyy-MM-dd"));
                scmd1.CommandText = sql1;
                SqlDataAdapter adpt1 = new SqlDataAdapter(scmd1);
                DataSet tmp1 = new DataSet();
                adpt1.Fill(tmp1, "T");
                tblsql1 = tmp1.Tables["T"];
                foreach (DataRow row in tblsql1.Rows)
                {
                    string stockId = CommUtils.ToZ(row["STOCKID"]);
                    string barCode = getBarCode(zconn, stockId);
                    row["BARCODE"] = barCode;
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return tblsql1;
        }

        /// <summary>
        /// Same half-open date range as the overload above, limited to the listed client numbers.
        /// The ids are joined with commas, so ids 5 and 7 give "in (5,7)"; an empty array gives "in
        /// ()", which the server rejects, and the error is logged and an empty table returned.
        /// </summary>
        public static DataTable LoadScripts(SqlConnection zconn, long[] patIds, DateTime fromDate, DateTime toDate)
        {
            DataTable tblsql1 = new DataTable();

            try
            {
                string sql1 = string.Empty;
                SqlCommand scmd1 = zconn.CreateCommand();
                sql1 = string.Format("{0} where c.no in ({1}) and Script.DispensedDate >= '{2}' and Script.DispensedDate < '{3}' order by Script.ScriptNo",
                    selectStatement, string.Join(",", patIds), fromDate.ToString("yyyy-MM-dd"), toDate.ToString("yyyy-MM-dd"));
                scmd1.CommandText = sql1;
                SqlDataAdapter adpt1 = new SqlDataAdapter(scmd1);
                DataSet tmp1 = new DataSet();
                adpt1.Fill(tmp1, "T");
                tblsql1 = tmp1.Tables["T"];
                foreach (DataRow row in tblsql1.Rows)
                {
                    string stockId = CommUtils.ToZ(row["STOCKID"]);
                    string barCode = getBarCode(zconn, stockId);
                    row["BARCODE"] = barCode;
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return tblsql1;
        }

        /// <summary>
        /// Returns the first matching row, or null when nothing matches or the query fails. The
        /// script number is quoted in the where clause, so the server compares it after conversion.
        /// Barcodes are looked up for every row even though only the first is returned.
        /// </summary>
        public static DataRow GetScript(SqlConnection zconn, long scriptNum)
        {
            string sql1 = string.Empty;
            DataTable tblsql1 = new DataTable();
            DataRow row = null;
            try
            {
                sql1 = string.Format("{0} where Script.ScriptNo = '{1}' ",
                    selectStatement, scriptNum);

                SqlCommand scmd1 = zconn.CreateCommand();
                scmd1.CommandText = sql1;
                SqlDataAdapter adpt1 = new SqlDataAdapter(scmd1);
                DataSet tmp1 = new DataSet();
                adpt1.Fill(tmp1, "T");
                tblsql1 = tmp1.Tables["T"];
                foreach (DataRow row1 in tblsql1.Rows)
                {
                    row1["BARCODE"] = getBarCode(zconn, CommUtils.ToZ(row1["STOCKID"]));
                }

                if (tblsql1.Rows.Count > 0)
                {
                    row = tblsql1.Rows[0];
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return row;
        }



        /// <summary>
        /// Finds the script, then fetches the patient's current scripts for the same drug and turns
        /// each row into a Repeat through PopRepeat. If the script is not found the manager comes
        /// back with an empty Repeats list. Unlike the loaders, this method has no catch, so an
        /// exception from PopRepeat reaches the caller.
        /// </summary>
        public static RepeatManager GetRepeatsLeft(SqlConnection zconn, long patNum, long scriptNum)
        {
            ZRepeatManager repMan = new ZRepeatManager();
            DataRow row1 = GetScript(zconn, scriptNum);
            if (row1 != null)
            {
                // The generic category is preferred so that scripts for other brands in the same
                // category count too; only when GENERICID is blank does the lookup fall back to
                // the dash-stripped product code in SDRUGCODE.
                bool isGenericId = true;
                string drugid = CommUtils.ToZ(row1, "GENERICID");
                if (string.IsNullOrWhiteSpace(drugid))
                {
                    isGenericId = false;
                    drugid = CommUtils.ToZ(row1, "SDRUGCODE");
                }

                // GetScriptByDrugCode returns an empty table rather than null on error, so the
                // null check is only a guard; an empty result leaves Repeats empty.
                DataTable tblsql1 = GetScriptByDrugCode(zconn, patNum, isGenericId, drugid);
                if (tblsql1 != null && tblsql1.Rows.Count > 0)
                {

                    foreach (DataRow row2 in tblsql1.Rows)
                    {
                        Repeat rep = repMan.PopRepeat(row2);
                        repMan.Repeats.Add(rep);
                    }
                }
            }

            return repMan;
        }

        /// <summary>
        /// Unlike selectStatement, this query numbers the dispenses of each original script newest
        /// first and keeps only number 1, so an original dispensed three times yields one row, its
        /// latest dispense. Inactive, repeat-filled and IsReg24 scripts are excluded, rows come
        /// back ordered by script number descending, and BARCODE is left as an empty string because
        /// no barcode lookup runs here.
        /// </summary>
        public static DataTable GetScriptByDrugCode(SqlConnection zconn, long patNum, bool isGenericId, string filterValue)
        {
            string sql1 = string.Empty;
            DataTable tblsql1 = new DataTable();
            // Repeats the SDRUGCODE expression from the select list, so a SDRUGCODE value read
            // from GetScript can be passed straight in as filterValue.
            string filterField = "rtrim(replace(convert(varchar(50),Script.ProductDispensedID), '-', ''))";
            if (isGenericId)
            {
                filterField = "s.GenericCategoryID";
            }
            try
            {
                sql1 = string.Format("select * FROM \r\n(\r\nSELECT rtrim(replace(convert(varchar(50),Script.ProductDispensedID), '-', '')) SDRUGCODE\r\n, script.ProductDescription SDRUGDESC\r\n, g.Name SALTDESC\r\n, script.DirectionsOnLabel SSIGS\r\n, Script.ScriptNo SRXNO\r\n, case when script.Active = 0 then 'X' \r\n    when Script.IsDeferred = 1 then 'D' \r\n    when script.IsOwing = 1 then 'O' \r\n    else 'A' end  SSTATUS\r\n, Script.DispensedDate SDISPDATE\r\n, Script.Quantity SQTY\r\n, c.no SPATNO\r\n, Script.OriginalScriptNo SORIGRXNO\r\n, case when Script.IsDeferred = 1 then Script.Repeats + 1 \r\n    else Script.Repeats end SMAXDISP\r\n, Script.TimesDispensed SDISPNO\r\n, '' AUSTR\r\n, '' BARCODE \r\n, g.Strength\r\n, g.Packsize\r\n, '' Form\r\n, s.ScheduleCode SCHEDULE\r\n, script.PrescriptionDate  SRXDATE\r\n, s.ID STOCKID\r\n,row_number() over(partition by OriginalScriptNo order by DispensedDate desc) t\r\nFrom Scripts Script inner join Clients c on script.ClientID = c.ID\r\nleft join NursingHomes n on c.NursingHomeID = n.NursingHomeID\r\ninner join stock s on script.ProductDispensedID = s.ID\r\nleft join GenericCategories g on s.GenericCategoryID = g.GenericCategoryID \r\nwhere c.no = {0} and {1} = @filterValue AND Script.Active <> 0 and Script.IsRepeatFilled = 0 and Script.IsReg24 = 0\r\n) a\r\nWHERE t = 1 order by SRXNO desc",
                    patNum, filterField);

                SqlCommand scmd1 = zconn.CreateCommand();
                scmd1.CommandText = sql1;
                // A null filterValue is sent as DBNull; in SQL "= NULL" is never true, so that
                // case returns no rows.
                scmd1.Parameters.AddWithValue("@filterValue", (object)filterValue ?? DBNull.Value);
                SqlDataAdapter adpt1 = new SqlDataAdapter(scmd1);
                DataSet tmp1 = new DataSet();
                adpt1.Fill(tmp1, "T");
                tblsql1 = tmp1.Tables["T"];
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return tblsql1;
        }

        /// <summary>
        /// Passing no patientId makes the full overload look up the patient by number first.
        /// </summary>
        public static DataTable LoadScripts(string serviceURL, string token, long patNum, int lastMaxDays)
        {
            return LoadScripts(serviceURL, token, patNum, lastMaxDays, null);
        }

        /// <summary>
        /// Cals the z medical api and retrieves scripts for the specific patient for a given number of days in the past
        /// </summary>
        /// <param name="patNum">the z med patient number</param>
        /// <param name="lastMaxDays">Returns scripts dispensed within this range</param>
        public static DataTable LoadScripts(string serviceURL, string token, long patNum, int lastMaxDays, string patientId)
        {
            // Columns are created before any request, so even on failure the caller gets a table
            // with the expected schema and no rows.
            DataTable tblsql1 = new DataTable();
            PopulateColumns(tblsql1);

            try
            {
                // Convert.ToInt32 throws OverflowException for numbers above int.MaxValue; the
                // catch turns that into an empty table. An unknown patient also returns the empty
                // table.
                if (string.IsNullOrEmpty(patientId))
                {
                    var patNumInt = Convert.ToInt32(patNum);
                    var zPatient = ZPatientManager.GetPatientByPatientNumber(serviceURL, token, patNumInt);
                    if (zPatient == null)
                        return tblsql1;

                    patientId = zPatient.Id;
                }

                // Each call creates and disposes its own HttpClient; the token header is sent only
                // when one is given, and Clear drops any default headers first.
                using (HttpClient client = new HttpClient())
                {
                    if (!string.IsNullOrWhiteSpace(token))
                    {
                        client.DefaultRequestHeaders.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    }

                    //Build up REST end point
                    UriBuilder builder = new UriBuilder(String.Format("{0}/{1}", serviceURL, "Api/Script/Query"));
                    StringBuilder query = new StringBuilder();
                    // Values are appended to the query as they are, without URL encoding.
                    query.Append("PatientID=" + patientId);

                    // The lower bound is sent as a date only; how DispensedDateFrom is compared is
                    // up to the service, not the strict check used by the database overload.
                    var calcDateFrom = DateTime.Now.AddDays((lastMaxDays * -1));
                    var startDateString = calcDateFrom.ToString("yyyy-MM-dd"); //format date to service
                    query.Append("&DispensedDateFrom=" + startDateString);

                    builder.Query = query.ToString();

                    // Ping Z-Medical scripts end point and get the data
                    var stringResult = client.GetAsync(builder.Uri).Result.Content.ReadAsStringAsync().Result;

                    // The camel-case naming strategy lets the service's JSON keys match the
                    // ZScript properties; the same resolver is built in every service method.
                    DefaultContractResolver resolver = new DefaultContractResolver
                    {
                        NamingStrategy = new CamelCaseNamingStrategy()
                    };
                    var scripts = JsonConvert.DeserializeObject<List<ZScript>>(stringResult,
                        new JsonSerializerSettings
                        {
                            ContractResolver = resolver,
                            Formatting = Newtonsoft.Json.Formatting.Indented
                        });

                    // There is no status-code check here, so an error body that is not a JSON
                    // array fails to deserialize and is logged; rows already added stay in the
                    // returned table.
                    foreach (var script in scripts)
                    {
                        AddScriptsToDataTable(tblsql1, script, serviceURL, token);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, not the stack trace as in the
                // database methods.
                logger.Error(ex.Message);
            }

            return tblsql1;
        }

        /// <summary>
        /// Queries the service by a single script number and converts the first script returned
        /// into a row of a fresh table, so the row's Table still carries the full schema. A non-OK
        /// status, an empty result or any exception returns null.
        /// </summary>
        public static DataRow GetScript(string serviceURL, string token, long scriptNum)
        {
            DataTable tblsql1 = new DataTable();
            PopulateColumns(tblsql1);

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    if (!string.IsNullOrWhiteSpace(token))
                    {
                        client.DefaultRequestHeaders.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    }

                    UriBuilder builder = new UriBuilder(String.Format("{0}/{1}", serviceURL, "Api/Script/Query"));
                    StringBuilder query = new StringBuilder();
                    query.Append("ScriptNos=" + scriptNum);
                    builder.Query = query.ToString();

                    var response = client.GetAsync(builder.Uri).Result;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var stringResult = response.Content.ReadAsStringAsync().Result;

                        DefaultContractResolver resolver = new DefaultContractResolver
                        {
                            NamingStrategy = new CamelCaseNamingStrategy()
                        };

                        var script = (JsonConvert.DeserializeObject<List<ZScript>>(stringResult,
                            new JsonSerializerSettings
                            {
                                ContractResolver = resolver,
                                Formatting = Newtonsoft.Json.Formatting.Indented
                            })).FirstOrDefault();

                        if (script != null)
                        {
                            AddScriptsToDataTable(tblsql1, script, serviceURL, token);
                            // If AddScriptsToDataTable hit an error it added no row, so Rows[0]
                            // throws; the catch below logs that and returns null.
                            return tblsql1.Rows[0];
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Returns the raw ZScript objects instead of table rows, and no barcode lookup is done.
        /// ParseQueryString starts from the empty query of the base URL and allows repeated keys,
        /// so numbers 5 and 7 are sent as "ScriptNos=5&amp;ScriptNos=7", with values URL-encoded by
        /// the collection's ToString. A non-OK status or an exception yields an empty list.
        /// </summary>
        public static List<ZScript> GetScriptsByScriptNumbers(string serviceURL, string token, List<long> scriptNums)
        {
            var ret = new List<ZScript>();

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    if (!string.IsNullOrWhiteSpace(token))
                    {
                        client.DefaultRequestHeaders.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    }

                    UriBuilder builder = new UriBuilder(String.Format("{0}/{1}", serviceURL, "Api/Script/Query"));

                    NameValueCollection query = HttpUtility.ParseQueryString(builder.Query);
                    foreach (var scriptNum in scriptNums)
                        query.Add("ScriptNos", ((int)(scriptNum)).ToString());

                    builder.Query = query.ToString();

                    var response = client.GetAsync(builder.Uri).Result;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var stringResult = response.Content.ReadAsStringAsync().Result;

                        DefaultContractResolver resolver = new DefaultContractResolver
                        {
                            NamingStrategy = new CamelCaseNamingStrategy()
                        };

                        ret = JsonConvert.DeserializeObject<List<ZScript>>(stringResult,
                            new JsonSerializerSettings
                            {
                                ContractResolver = resolver,
                                Formatting = Newtonsoft.Json.Formatting.Indented
                            });
                    }

                    return ret;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return ret;
            }
        }

        /// <summary>
        /// Return the patient's scripts for the given dispensed drug
        /// </summary>
        /// <param name="patNum">Z Medical patient number</param>
        public static DataTable GetScriptByDrugCode(string serviceURL, string token, long patNum, string dispensedDrugId)
        {
            // Unlike the other service methods, an unknown patient returns null here rather than
            // an empty table, while a non-OK status or an exception returns the empty table. No
            // active, repeat-filled or latest-dispense filtering is applied, unlike the database
            // overload.
            DataTable tblsql1 = new DataTable();
            PopulateColumns(tblsql1);

            try
            {
                var patNumInt = Convert.ToInt32(patNum);
                var zPatient = ZPatientManager.GetPatientByPatientNumber(serviceURL, token, patNumInt);

                if (zPatient == null)
                    return null;

                using (HttpClient client = new HttpClient())
                {
                    if (!string.IsNullOrWhiteSpace(token))
                    {
                        client.DefaultRequestHeaders.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    }

                    //Build up REST end point
                    UriBuilder builder = new UriBuilder(String.Format("{0}/{1}", serviceURL, "Api/Script/Query"));
                    StringBuilder query = new StringBuilder();

                    query.Append("PatientID=" + zPatient.Id);
                    // The drug id is sent as given, so it must already be in the form the service
                    // expects.
                    query.Append("&DispensedDrugIds=" + dispensedDrugId);
                    builder.Query = query.ToString();

                    // Ping Z-Medical scripts end point and get the data
                    var response = client.GetAsync(builder.Uri).Result;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var stringResult = response.Content.ReadAsStringAsync().Result;
               
                        DefaultContractResolver resolver = new DefaultContractResolver
                        {
                            NamingStrategy = new CamelCaseNamingStrategy()
                        };
                        var scripts = JsonConvert.DeserializeObject<List<ZScript>>(stringResult,
                            new JsonSerializerSettings
                            {
                                ContractResolver = resolver,
                                Formatting = Newtonsoft.Json.Formatting.Indented
                            });

                        foreach (var script in scripts)
                        {
                            AddScriptsToDataTable(tblsql1, script, serviceURL, token);
                        }

                        return tblsql1;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }

            return tblsql1;
        }

        /// <summary>
        /// Returns every non-null APN for the stock item, longest first, each followed by a comma:
        /// APNs "12345678" and "1234" give "12345678,1234,". No rows or an error give an empty
        /// string, and ExecuteReader needs the connection to be open already.
        /// </summary>
        private static string getBarCode(SqlConnection zconn, string stockID)
        {
            string barcode = "";
            string sql1 = "select APN from StockAPNS where StockID = @stockID  order by LEN(APN) DESC";
            try
            {
                SqlCommand scmd1 = zconn.CreateCommand();
                scmd1.CommandText = sql1;
                scmd1.Parameters.AddWithValue("@stockID", (object)stockID ?? DBNull.Value);
                SqlDataReader dr = scmd1.ExecuteReader();
                StringBuilder tmp = new StringBuilder();

                while (dr.Read())
                {
                    // Null APNs are skipped so they add neither text nor a comma.
                    if (!dr.IsDBNull(0))
                    {
                        tmp.Append(dr.GetString(0));
                        tmp.Append(",");
                    }
                }
                // The reader is closed before returning because the same connection is reused for
                // the next row's query.
                dr.Close();
                dr.Dispose();
                scmd1.Dispose();
                barcode = tmp.ToString();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return barcode;
        }

        /// <summary>
        /// Sends every stock id as a repeated StockID parameter and builds the barcode from the
        /// APNs of the first stock item returned. No status check and no camel-case resolver are
        /// used here. A null Apns list or a bad response throws, and the catch returns an empty
        /// string.
        /// </summary>
        private static string getBarCode(string serviceURL, string token, string[] stockIds)
        {
            string barcode = "";
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    if (!string.IsNullOrWhiteSpace(token))
                    {
                        client.DefaultRequestHeaders.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    }

                    //Build up REST end point
                    UriBuilder builder = new UriBuilder(String.Format("{0}/{1}", serviceURL, "Api/Stock/Query"));
                    StringBuilder query = new StringBuilder();

                    foreach (var stockId in stockIds)
                    {
                        // Adds "&" only between parameters, so ids A and B give
                        // "StockID=A&StockID=B".
                        if (query.Length > 0)
                            query.Append("&");
                        query.Append("StockID=" + stockId);
                    }


                    builder.Query = query.ToString();

                    var response = client.GetAsync(builder.Uri).Result;
                    var stringResult = response.Content.ReadAsStringAsync().Result;
                    var retScript = JsonConvert.DeserializeObject<List<ZStock>>(stringResult, new JsonSerializerSettings
                    {
                        Formatting = Newtonsoft.Json.Formatting.Indented
                    }).FirstOrDefault();

                    if (retScript == null)
                        return barcode;

                    // Joined with commas like the database path, deduplicated and taken only from
                    // the first stock item returned.
                    var apns = retScript.Apns.Where(x => !string.IsNullOrEmpty(x.Apn)).Select(x => (x.Apn)).Distinct();
                    barcode = string.Join(",", apns);
                }

                return barcode;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return barcode;
            }
        }

        /// <summary>
        /// Shared select list for the database loaders, which append their own where and order by
        /// clauses; the trailing space keeps the appended " where" apart from the last join.
        /// SSTATUS checks in order: inactive gives X before deferred gives D before owing gives O,
        /// else A. SMAXDISP adds one for deferred scripts. BARCODE is an empty placeholder that the
        /// loaders fill, while AUSTR and Form are always empty. ScriptID and IsRepeatFilled, which
        /// the service path adds, are not selected.
        /// </summary>
        private static string selectStatement = @"
SELECT rtrim(replace(convert(varchar(50),Script.ProductDispensedID), '-', '')) SDRUGCODE
, script.ProductDescription SDRUGDESC
, g.Name SALTDESC
, script.DirectionsOnLabel SSIGS
, Script.ScriptNo SRXNO
, case when script.Active = 0 then 'X' 
    when Script.IsDeferred = 1 then 'D' 
    when script.IsOwing = 1 then 'O' 
    else 'A' end  SSTATUS
, Script.DispensedDate SDISPDATE
, Script.Quantity SQTY
, c.no SPATNO
, Script.OriginalScriptNo SORIGRXNO
, case when Script.IsDeferred = 1 then Script.Repeats + 1 
    else Script.Repeats end SMAXDISP
, Script.TimesDispensed SDISPNO
, '' AUSTR
, '' BARCODE 
, g.Strength
, g.Packsize
, '' Form
, s.ScheduleCode SCHEDULE
, script.PrescriptionDate  SRXDATE
, s.ID STOCKID
, g.GenericCategoryID GENERICID
, Script.IsReg24 ISREG24
From Scripts Script inner join Clients c on script.ClientID = c.ID
left join NursingHomes n on c.NursingHomeID = n.NursingHomeID
inner join stock s on script.ProductDispensedID = s.ID
left join GenericCategories g on s.GenericCategoryID = g.GenericCategoryID ";

        /// <summary>
        /// Maps one service script onto a new row using the same rules as the SQL select list, so
        /// both sources give matching values. The columns built by PopulateColumns are strings, so
        /// each value is stored as converted text. Any exception, such as a missing column or a
        /// null DrugDispensedID, means the row is not added; earlier rows are kept.
        /// </summary>
        private static void AddScriptsToDataTable(DataTable tb, ZScript script, string serviceURL, string token)
        {
            try
            {
                DataRow row = tb.NewRow();

                // Dashes are removed and letters upper-cased to match the dash-stripped SQL
                // SDRUGCODE, so "ab-12" becomes "AB12".
                row["SDRUGCODE"] = script.DrugDispensedID.Replace("-", "").ToUpper();
                row["SDRUGDESC"] = script.DrugDispensedName;
                row["SALTDESC"] = "";
                row["SSIGS"] = script.Directions;
                row["SRXNO"] = script.ScriptNo;

                // Same precedence as the SQL SSTATUS case: inactive wins over deferred, and
                // deferred wins over owing.
                if (!script.Active)
                {
                    row["SSTATUS"] = "X";
                }
                else if (script.IsDeferred)
                {
                    row["SSTATUS"] = "D";
                }
                else if (script.IsOwing)
                {
                    row["SSTATUS"] = "O";
                }
                else
                {
                    row["SSTATUS"] = "A";
                }

                row["SDISPDATE"] = script.DispensedDate;
                row["SQTY"] = script.Quantity;
                row["SPATNO"] = script.PatientNo;
                row["SORIGRXNO"] = script.OriginalScriptNo;
                // A deferred script counts one extra dispense: Repeats of 2 with IsDeferred gives
                // 3.
                row["SMAXDISP"] = script.IsDeferred ? script.Repeats + 1 : script.Repeats;
                row["SDISPNO"] = script.TimesDispensed;
                row["AUSTR"] = string.Empty;
                row["Strength"] = string.Empty;
                row["Packsize"] = script.PackSize;
                row["Form"] = string.Empty;
                row["SCHEDULE"] = script.ScheduleCode;

                // DateTime.MinValue is the default for a date the JSON did not supply, so the
                // dispensed date stands in for the prescription date.
                if (script.PrescriptionDate == DateTime.MinValue)
                {
                    row["SRXDATE"] = script.DispensedDate;
                }
                else
                {
                    row["SRXDATE"] = script.PrescriptionDate;
                }

                // The null-filtered copy is used only to decide whether any supplies exist; the
                // loop below walks the original collection and skips nulls itself.
                var scriptSupplies = script.ScriptSupplies == null ? null : script.ScriptSupplies.Where(x => x != null).ToList();

                //BARCODE items are a pain to get, we need two API calls, since supply stockid doesn't map to script stockId
                //Get all stockids from script supplies
                if (scriptSupplies != null && scriptSupplies.Any())
                {
                    var stockIds = new List<string>();

                    foreach (var scriptSupply in script.ScriptSupplies)
                    {
                        if (scriptSupply == null) continue;
                        stockIds.Add(scriptSupply.SupplyStockId);
                    }

                    if (stockIds.Any())
                    {
                        // STOCKID takes the first supply's id, while the barcode covers every
                        // supply id sent. On the other branches STOCKID stays DBNull.
                        row["STOCKID"] = stockIds.First();
                        row["BARCODE"] = getBarCode(serviceURL, token, stockIds.ToArray());
                    }
                }
                //Assume Script supplied by ZMedical and use the Stock Item Default APN
                else if (!string.IsNullOrEmpty(script.DefaultApn))
                {
                    row["BARCODE"] = script.DefaultApn;
                }

                // GENERICID is always blank on this path.
                row["GENERICID"] = "";
                row["ScriptID"] = script.Id;
                row["IsRepeatFilled"] = script.IsRepeatFilled;
                row["IsReg24"] = script.IsReg24;

                // Reg24 scripts overwrite the SQTY set earlier with the total quantity.
                if (script.IsReg24)
                {
                    row["SQTY"] = script.TotalQuantity;
                }

                logger.Info("script.DefaultApn: " + script.DefaultApn);

                tb.Rows.Add(row);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Adds the 24 columns that AddScriptsToDataTable writes, all with the default string type.
        /// It must run on a fresh table before any rows are mapped, because writing to a missing
        /// column throws, and running it twice on one table throws DuplicateNameException.
        /// </summary>
        private static void PopulateColumns(DataTable tb)
        {
            string[] dataColumns = { "SDRUGCODE", "SDRUGDESC", "SALTDESC", "SSIGS", "SRXNO", "SSTATUS", "SDISPDATE", "SQTY", "SPATNO", "SORIGRXNO", "SMAXDISP", "SDISPNO", "AUSTR", "BARCODE", "Strength", "Packsize", "Form", "SCHEDULE", "SRXDATE", "STOCKID", "GENERICID", "ScriptID", "IsRepeatFilled", "IsReg24" };
            foreach (string field in dataColumns)
            {
                tb.Columns.Add(new DataColumn(field));
            }
        }
    }
}
