/*
 * Fetches one doctor's details as a DataRow, either from the Clients and Doctors tables or from
 * the Api/Doctor/Query web service. Both paths produce the same thirteen column names (DRCODE,
 * DRSNAME and so on). The service path deserializes a list of ZDoctor, builds an empty table with
 * PopulateColumns, then copies the first doctor into it with AddDoctorToDataTable. Errors from the
 * query or the HTTP call are logged through the shared class logger and turn into a null result.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using ZService.Model;
namespace ZService.Manager
{
    public class ZDoctorManager
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Returns the first result row, or null when patNum matches no client or the query fails.
        /// Because of the left join, a client whose ids match no doctor still gives one row, with
        /// null doctor columns and DefaultDoctorID still holding the client's stored id. DRCODE is
        /// the doctor id as text with hyphens removed. DRSUBURB, DRPOSTCODE and DRPRESCNO are
        /// always empty strings, and DRPRESCTYP carries PrescriberNo.
        /// </summary>
        public static DataRow GetDoctor(SqlConnection zconn, long patNum)
        {
            DataRow row = null;
            try
            {
                // Picks the patient's default doctor, falling back to the last doctor when no
                // default is set. The join matches either id, so a patient with two different
                // doctors yields two rows; the default doctor's row is ordered first and kept below.
                string sql = string.Format("select rtrim(replace(convert(varchar(50),d.DoctorID), '-', '')) DRCODE\r\n, d.Surname DRSNAME\r\n, d.FirstName DRFNAME\r\n, d.Address DRADDRESS\r\n, '' DRSUBURB\r\n, '' DRPOSTCODE\r\n, d.PhoneNo DRPHONENO\r\n, d.FaxNo DRFAXNO\r\n, d.MobileNo DRMOBILE\r\n, d.PrescriberNo DRPRESCTYP\r\n, '' DRPRESCNO\r\n, case when p.DefaultDoctorID is null then p.LastDoctorID else p.DefaultDoctorID end DefaultDoctorID\r\n,d.DoctorID DOCTORID\r\nfrom Clients p left join Doctors d \r\non (p.DefaultDoctorId = d.DoctorID or p.LastDoctorID = d.DoctorID)  where p.No = {0}\r\norder by case when d.DoctorID = p.DefaultDoctorID then 0 else 1 end", patNum.ToString());


                SqlCommand command = zconn.CreateCommand();
                command.CommandText = sql;
                SqlDataAdapter da = new SqlDataAdapter(command);
                DataSet ds = new DataSet();
                da.Fill(ds, "T");
                DataTable dt = ds.Tables["T"];
                // An empty table means no client has this number, and row stays null.
                if (dt.Rows.Count > 0)
                {
                    row = dt.Rows[0];
                }
                command.Dispose();
                da.Dispose();
                ds.Dispose();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return row;
        }

        /// <summary>
        /// Returns null when the service call fails or finds no doctor. Otherwise it keeps only the
        /// first doctor, placed in a new one-row table so that its columns match the database
        /// overload.
        /// </summary>
        public static DataRow GetDoctor(string serviceURL, string token, string doctorId)
        {
            DataRow row = null;
            List<ZDoctor> doctors = GetDoctorByDoctorId(serviceURL, token, doctorId);
            if (doctors != null && doctors.Any())
            {
                DataTable tb = new DataTable();
                PopulateColumns(tb);
                AddDoctorToDataTable(tb, doctors.FirstOrDefault());
                return tb.Rows[0];
            }
            return row;
        }
    
        /// <summary>
        /// Sends a GET with the single query parameter DoctorIds set to doctorId. The Authorization
        /// bearer header is added only when a token is given. The body is deserialized without
        /// checking the status code, and any exception (network, unparseable JSON) is logged by
        /// message only and returns null. The .Result calls block the calling thread until the
        /// request completes.
        /// </summary>
        private static List<ZDoctor> GetDoctorByDoctorId(string serviceURL, string token, string doctorId)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    if (!string.IsNullOrWhiteSpace(token))
                    {
                        client.DefaultRequestHeaders.Clear();
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                    }


                    var builder = new UriBuilder(string.Format("{0}/{1}", serviceURL, "Api/Doctor/Query"));


                    var query = new StringBuilder();
                    query.Append("DoctorIds=" + doctorId);
                    builder.Query = query.ToString();


                    var response =
                        client.GetAsync(builder.Uri)
                            .Result;
                    string result = response.Content.ReadAsStringAsync().Result;
                    return JsonConvert.DeserializeObject<List<ZDoctor>>(result, new JsonSerializerSettings
                    {
                        Formatting = Formatting.Indented,

                    });


                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Columns are added by name only, so each one gets the default string type.
        /// </summary>
        private static void PopulateColumns(DataTable tb)
        {
            var columns = new string[] { "DRCODE", "DRSNAME", "DRFNAME", "DRADDRESS", "DRSUBURB",
                                         "DRPOSTCODE", "DRPHONENO", "DRFAXNO", "DRMOBILE",
                                         "DRPRESCTYP", "DRPRESCNO", "DefaultDoctorID" , "DOCTORID"};
            foreach (var i in columns)
            {
                tb.Columns.Add(new DataColumn(i));
            }
        }

        /// <summary>
        /// The doctor's Id fills DRCODE, DefaultDoctorID and DOCTORID, so all three always match on
        /// this path. A null doctor throws at the first assignment; that error is logged and no row
        /// is added.
        /// </summary>
        private static void AddDoctorToDataTable(DataTable tb, ZDoctor doctor)
        {
            try
            {
                DataRow dr = tb.NewRow();
              
                dr["DRCODE"] = doctor.Id;
                dr["DRSNAME"] = doctor.Surname;
                dr["DRFNAME"] = doctor.FirstName;
                dr["DRADDRESS"] = doctor.Address;
                dr["DRSUBURB"] = doctor.Suburb;
                dr["DRPOSTCODE"] = doctor.PostCode;
                dr["DRPHONENO"] = doctor.PhoneNumber;
                dr["DRFAXNO"] = doctor.FaxNumber;
                dr["DRMOBILE"] = doctor.MobileNumber;
                dr["DRPRESCTYP"] = doctor.PrescriberType;
                dr["DRPRESCNO"] = doctor.PrescriberNo;
                dr["DefaultDoctorID"] = doctor.Id;
                dr["DOCTORID"] = doctor.Id;
            
             
                tb.Rows.Add(dr);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

            }
        }

    }
}
