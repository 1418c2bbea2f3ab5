/*
 * Reads, counts and updates rows of the patient table over OleDb connections, and adds a
 * registration flag read from a separate ctgPatient table. Lookups put the SQL text together, then
 * either fill a DataSet or read with a data reader, and return a DataTable, a DataRow, a typed
 * dbSOLRENIA row or an hdPatientHeader. The overloads that take solreniaCtgConn first call their
 * one-connection counterpart and then attach the ctgPatient flag, by a left join in memory or by
 * adding a column to the returned row. Every method taking a parameter named conn opens it when it
 * is not already open. Deleting a patient changes its status to 'I' and keeps the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.Data;
using HealthDataModel;
using NLog;
using SyriVia.Manager;

namespace SyriVia
{
    public class PatientManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #region Table and Property Names

        //Patient
        private const string TABLE_NAME = "patient";
        private const int FIRST_PATIENT_NUMBER = 1;
        #endregion


        #region Load lists


        /// <summary>
        /// Loads Patients for the specified NursingHome
        /// </summary>
        public static DataTable LoadPatients(OleDbConnection fredconn, string  nhcode, string patname, int max)
        {
            string sqlPatient;
            // The nursing home filter is appended only when a code is given, and it sits after the
            // name condition in the SQL, so its placeholder comes after the two name placeholders.
            string whereNhCode = "";
            if(!string.IsNullOrEmpty(nhcode))
            {
                whereNhCode = " and PNURSECODE=? ";
            }

            // A non-empty name searches first names and surnames by prefix, comparing upper-cased
            // columns with the upper-cased input; an empty name lists all patients with status A
            // or P. Both queries return at most max rows, ordered by first name then surname; for
            // example max 50 gives "select top 50".
            if (patname.Length > 0)
            {
                sqlPatient = string.Format("select top {0}   PNUMBER, PSURNAME, PFIRSTNAME, PADDRESS, PSUBURB, PSEX, \r\n                PNURSECODE, PALLERGY, PTITLE, PPOSTCODE, PPHONENO, PBIRTHDATE, PROOMNO, PMEDICARE, 0 as alreadyImported, PCONCTYPE, PCONCNO, PSAFENTNO, PWARDNO, PTYPE, PREPATNO, PNOTES, PURNUMBER, pemail email, s.state pstate\r\n                    from patient p\r\n                    left join suburbs s on s.suburb = p.psuburb and s.postcode = p.ppostcode\r\n                    where pstatus  in ('A', 'P') and (upper(pfirstname) like ? or upper(psurname) like ?) {1} order by pfirstname, psurname", max, whereNhCode);
            }
            else
            {
                sqlPatient = string.Format("select top {0}   PNUMBER, PSURNAME, PFIRSTNAME, PADDRESS, PSUBURB, PSEX, \r\n                PNURSECODE, PALLERGY, PTITLE, PPOSTCODE, PPHONENO, PBIRTHDATE, PROOMNO, PMEDICARE, 0 as alreadyImported, PCONCTYPE, PCONCNO, PSAFENTNO, PWARDNO, PTYPE, PREPATNO, PNOTES, PURNUMBER, pemail email, s.state pstate\r\n                    from patient p\r\n                    left join suburbs s on s.suburb = p.psuburb and s.postcode = p.ppostcode\r\n                    where pstatus  in ('A', 'P') {1} order by pfirstname, psurname", max, whereNhCode);
            }


            OleDbCommand cmdPatient = fredconn.CreateCommand();
            cmdPatient.CommandText = sqlPatient;
            if (patname.Length > 0)
            {
                // OleDb binds ? placeholders by position, not by name, so the two name values must
                // be added before the nursing home code. For example, patname "smi" becomes
                // "SMI%", which matches Smith as either a first name or a surname.
                cmdPatient.Parameters.Add("pfirstname", OleDbType.VarChar).Value = patname.ToUpper() + "%";
                cmdPatient.Parameters.Add("psurname", OleDbType.VarChar).Value = patname.ToUpper() + "%";
            }
            if (!string.IsNullOrEmpty(nhcode))
            {
                cmdPatient.Parameters.Add("pnursecode", OleDbType.VarChar).Value = nhcode;
            }
            // The adapter's Fill opens fredconn if it is closed and closes it again afterwards,
            // and it builds table T from the query result in the new DataSet.
            OleDbDataAdapter adapterPatient = new OleDbDataAdapter(cmdPatient);

            DataSet datasetPatient = new DataSet();
            adapterPatient.Fill(datasetPatient, "T");
            DataTable patienttable = datasetPatient.Tables["T"];



            cmdPatient.Dispose();
            adapterPatient.Dispose();
            return patienttable;
        }


        /// <summary>
        /// Runs the same search as the four-argument overload, then adds a bool ctgpat column that
        /// shows, row by row, whether ctgPatient marks that patient number.
        /// </summary>
        public static DataTable LoadPatients(OleDbConnection fredconn, string nhcode, string patname, int max, OleDbConnection solreniaCtgConn)
        {

            DataTable patienttable = LoadPatients(fredconn, nhcode, patname, max);
            // GetCtgPatients returns null when ctgPatient has no rows. In that case the merge is
            // skipped and the plain table comes back without a ctgpat column.
            DataTable ctgpatients = GetCtgPatients(solreniaCtgConn);

            if (patienttable != null && patienttable.Rows.Count > 0 && ctgpatients != null)
            {
                // Left join on patient number. A patient with no ctgPatient row gets t as null and
                // ctgpat false. A patient number listed twice in ctgPatient yields two output
                // rows.
                var intersect = from p in patienttable.AsEnumerable()
                                join lj in ctgpatients.AsEnumerable() on p.Field<decimal>("PNUMBER") equals lj.Field<decimal>("CTGPATNO") into j
                                from t in j.DefaultIfEmpty()
                                select new
                                {
                                    // Field<T> casts each column to the stated type, so these
                                    // types have to match what the provider returns, for example
                                    // decimal for PNUMBER, PPOSTCODE, PURNUMBER and the literal 0
                                    // in alreadyImported.
                                    PNUMBER = p.Field<decimal>("PNUMBER"),
                                    PSURNAME = p.Field<string>("PSURNAME"),
                                    PFIRSTNAME = p.Field<string>("PFIRSTNAME"),
                                    PADDRESS = p.Field<string>("PADDRESS"),
                                    PSUBURB = p.Field<string>("PSUBURB"),
                                    PSEX = p.Field<string>("PSEX"),
                                    PNURSECODE = p.Field<string>("PNURSECODE"),
                                    PALLERGY = p.Field<string>("PALLERGY"),
                                    PTITLE = p.Field<string>("PTITLE"),
                                    PPOSTCODE = p.Field<decimal>("PPOSTCODE"),
                                    PBIRTHDATE = p.Field<DateTime>("PBIRTHDATE"),
                                    PROOMNO = p.Field<string>("PROOMNO"),
                                    PMEDICARE = p.Field<string>("PMEDICARE"),
                                    alreadyImported = p.Field<decimal>("alreadyImported"),
                                    PCONCTYPE = p.Field<string>("PCONCTYPE"),
                                    PCONCNO = p.Field<string>("PCONCNO"),
                                    PSAFENTNO = p.Field<string>("PSAFENTNO"),
                                    PWARDNO = p.Field<string>("PWARDNO"),
                                    PTYPE = p.Field<string>("PTYPE"),
                                    PREPATNO = p.Field<string>("PREPATNO"),
                                    PNOTES = p.Field<string>("PNOTES"),
                                    PURNUMBER = p.Field<decimal>("PURNUMBER"),
                                    email = p.Field<string>("email"),
                                    pstate = p.Field<string>("pstate"),
                                    ctgpat = t != null ? t.Field<bool>("ctgpat") : false
                                };
                // The anonymous type's property names and types become the new table's column
                // names and types.
                patienttable = LINQResultToDataTable(intersect.ToList());
            }

            return patienttable;
        }
        #endregion




        /// <summary>
        /// Returns the first row for the exact patient number, or null when none exists. The row
        /// stays attached to its DataTable, and the three-argument overload relies on that to add a
        /// column.
        /// </summary>
        public static DataRow GetPatient(OleDbConnection fredconn, int patnum)
        {
            string sqlPatient = string.Format("select  PNUMBER, PSURNAME, PFIRSTNAME, PADDRESS, PSUBURB, PSEX, \r\n                PNURSECODE, PALLERGY, PTITLE, PPOSTCODE, PPHONENO, PBIRTHDATE, PROOMNO, PMEDICARE, 0 as alreadyImported, PCONCTYPE, PCONCNO, PSAFENTNO, PWARDNO, PTYPE, PREPATNO, PNOTES, PURNUMBER, pemail email, s.state pstate\r\n                    from patient p\r\n                    left join suburbs s on s.suburb = p.psuburb\r\n                    where PNUMBER = {0}", patnum);


            OleDbCommand cmdPatient = fredconn.CreateCommand();
            cmdPatient.CommandText = sqlPatient;
            OleDbDataAdapter adapterPatient = new OleDbDataAdapter(cmdPatient);

            DataSet datasetPatient = new DataSet();
            adapterPatient.Fill(datasetPatient, "T");
            DataTable patienttable = datasetPatient.Tables["T"];



            cmdPatient.Dispose();
            adapterPatient.Dispose();

            // The table is read without a null check because Fill has already added table T.
            if (patienttable.Rows.Count > 0)
            {
                return patienttable.Rows[0];
            }else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when no patient has that number. Otherwise the row carries an extra
        /// IsCTGRegistered value taken from GetCtgPatient.
        /// </summary>
        public static DataRow GetPatient(OleDbConnection fredconn, int patnum, OleDbConnection solreniaCtgConn)
        {
            DataRow patRow;
            patRow = GetPatient(fredconn, patnum);
            if (patRow != null)
            {
                // Each GetPatient call builds a new table, so adding this column cannot clash with
                // an earlier call. Columns.Add with only a name creates a string column, so the
                // bool is stored as its text, "True" or "False".
                patRow.Table.Columns.Add("IsCTGRegistered");
                patRow["IsCTGRegistered"] = GetCtgPatient(solreniaCtgConn,  patnum);
                return patRow;
            }
            return null;
        }

        #region Patient

        /// <summary>
        /// Fills a typed dbSOLRENIA set with one patient's selected columns and returns that row
        /// after TrimDataRow, or null if no patient has that number.
        /// </summary>
        public static dbSOLRENIA.patientRow GetPatientRow(OleDbConnection conn, int id)
        {
            if (conn.State != ConnectionState.Open) conn.Open();
            // The select lists only ten columns, so the other columns of the returned typed row
            // are not filled from the database.
            OleDbDataAdapter adapter = new OleDbDataAdapter(SolreniaServiceUtils.GetCommand(conn, string.Format("select pnumber, psurname, pfirstname, ptitle, psex, pstatus, pbirthdate, pnursecode, paddress, proomno from patient where pnumber = {0} order by psurname, pfirstname", id)));
            //Fill DataSet from Table
            dbSOLRENIA ds = new dbSOLRENIA();
            adapter.Fill(ds, TABLE_NAME);
            if (ds.patient.Count > 0)
            {
                SolreniaServiceUtils.TrimDataRow(ds.patient[0]);
                return ds.patient[0];
            }
            return null;
        }


        /// <summary>
        /// When no row matches, the method returns the newly built header with its default values
        /// rather than null.
        /// </summary>
        public static hdPatientHeader GetPatientHeader(OleDbConnection conn, int id)
        {

            if (conn.State != ConnectionState.Open)
                conn.Open();

            hdPatientHeader result = new hdPatientHeader();

            OleDbCommand cmdPatient = SolreniaServiceUtils.GetCommand(conn, string.Format("select pnumber, psurname, pfirstname, ptitle, psex, pstatus, pbirthdate, pnursecode, paddress, proomno from patient where pnumber = {0} order by psurname, pfirstname", id));

            OleDbDataReader readerPatients = cmdPatient.ExecuteReader();

            if (readerPatients.Read())
            {
                // The reader returns pnumber as a decimal, which Convert turns into the int Id.
                result.Id = Convert.ToInt32(readerPatients.GetDecimal(0));
                result.LastName = SolreniaServiceUtils.ToZ(readerPatients, 1);
                result.FirstName = SolreniaServiceUtils.ToZ(readerPatients, 2);
                result.Title = SolreniaServiceUtils.ToZ(readerPatients, 3);
                result.Gender = SolreniaServiceUtils.ToZ(readerPatients, 4);
                result.Status = SolreniaServiceUtils.ToZ(readerPatients, 5);
                result.Dob = SolreniaServiceUtils.ToDT(readerPatients, 6);
                // Reader indexes follow the select list: 7 is pnursecode and 8 is paddress. So the
                // address column fills PhotoFileName, and the facility code is read out of order
                // just below.
                result.PhotoFileName = SolreniaServiceUtils.ToZ(readerPatients, 8);
                result.Room = SolreniaServiceUtils.ToZ(readerPatients, 9);
                result.FacilityCode = SolreniaServiceUtils.ToZ(readerPatients, 7);
                // The facility's code and name are copied into result.Facility, so hdPatientHeader
                // must create that object when it is constructed.
                hdFacility facility = FacilityManager.GetSolreniaFacility(conn, result.FacilityCode);
                result.Facility.Code = facility.Code;
                result.Facility.Name = facility.Name;
            }

            readerPatients.Close();
            readerPatients.Dispose();

            cmdPatient.Dispose();
            return result;
        }

        /// <summary>
        /// Loads the patient table's columns into ds through a select on pnumber -1.
        /// OleDbCommandBuilder then derives the INSERT from that select, and Update writes the
        /// added row.
        /// </summary>
        public static void AddPatient(OleDbConnection conn, dbSOLRENIA ds, dbSOLRENIA.patientRow patient)
        {

            if (conn.State != ConnectionState.Open) conn.Open();
            OleDbDataAdapter adapter = new OleDbDataAdapter(SolreniaServiceUtils.GetCommand(conn, string.Format("select * from patient where pnumber = {0} order by psurname, pfirstname", -1)));
            // The builder attaches itself to the adapter and generates its insert, update and
            // delete commands from the select text when Update runs.
            OleDbCommandBuilder builder = new OleDbCommandBuilder(adapter);

            adapter.Fill(ds, TABLE_NAME);

            ds.patient.AddpatientRow(patient);
            // Update sends every pending change in ds.patient to the database, not only the row
            // added here.
            adapter.Update(ds.patient);
        }

        /// <summary>
        /// Overwrites nine columns of the row whose pnumber matches. Parameters are added in the
        /// same order as the ? placeholders, because OleDb binds them by position.
        /// </summary>
        public static void UpdatePatient(OleDbConnection conn, dbSOLRENIA.patientRow patient)
        {
            if (conn.State != ConnectionState.Open) conn.Open();
            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, string.Format("update patient set psurname=?, pfirstname=?, ptitle=?, psex=?, pstatus=?, pbirthdate=?, pnursecode=?, paddress=?, proomno=? where pnumber = {0} ", patient.pnumber));
            cmd.Parameters.Add("psurname", OleDbType.VarChar).Value = patient.psurname;
            cmd.Parameters.Add("pfirstname", OleDbType.VarChar).Value = patient.pfirstname;
            cmd.Parameters.Add("ptitle", OleDbType.VarChar).Value = patient.ptitle;
            cmd.Parameters.Add("psex", OleDbType.VarChar).Value = patient.psex;
            cmd.Parameters.Add("pstatus", OleDbType.VarChar).Value = patient.pstatus;
            cmd.Parameters.Add("pbirthdate", OleDbType.Date).Value = patient.pbirthdate;
            cmd.Parameters.Add("pnursecode", OleDbType.VarChar).Value = patient.pnursecode;
            cmd.Parameters.Add("paddress", OleDbType.VarChar).Value = patient.paddress;
            cmd.Parameters.Add("proomno", OleDbType.VarChar).Value = patient.proomno;
            cmd.ExecuteNonQuery();
        }



        /// <summary>
        /// Header variant of the update. It sets Message to "OK" on success and catches any failure
        /// into the returned response instead of throwing.
        /// </summary>
        public static hdResponse UpdatePatient(OleDbConnection conn, hdPatientHeader patient)
        {
            hdResponse response = new hdResponse();
            try
            {
                if (conn.State != ConnectionState.Open) conn.Open();
                OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, string.Format("update patient set psurname=?, pfirstname=?, ptitle=?, psex=?, pstatus=?, pbirthdate=?, pnursecode=?, paddress=?, proomno=? where pnumber = {0} ", patient.Id));
                // The header fields map to columns as LastName to psurname, Gender to psex and
                // FacilityCode to pnursecode, in placeholder order.
                cmd.Parameters.Add("psurname", OleDbType.VarChar).Value = patient.LastName;
                cmd.Parameters.Add("pfirstname", OleDbType.VarChar).Value = patient.FirstName;
                cmd.Parameters.Add("ptitle", OleDbType.VarChar).Value = patient.Title;
                cmd.Parameters.Add("psex", OleDbType.VarChar).Value = patient.Gender;
                cmd.Parameters.Add("pstatus", OleDbType.VarChar).Value = patient.Status;
                cmd.Parameters.Add("pbirthdate", OleDbType.Date).Value = patient.Dob;
                cmd.Parameters.Add("pnursecode", OleDbType.VarChar).Value = patient.FacilityCode;
                // paddress holds the photo file name, so the header's photo file name is written back.
                cmd.Parameters.Add("paddress", OleDbType.VarChar).Value = patient.PhotoFileName ?? "";
                cmd.Parameters.Add("proomno", OleDbType.VarChar).Value = patient.Room;
                cmd.ExecuteNonQuery();
                response.Message = "OK";
            }
            catch (Exception ex)
            {
                response.SetException(ex);
            }
            return response;
        }


        /// <summary>
        /// Writes only paddress, the column that GetPatientHeader reads back as the photo file
        /// name.
        /// </summary>
        public static void UpdatePatientPhoto(OleDbConnection conn, dbSOLRENIA.patientRow patient)
        {
            if (conn.State != ConnectionState.Open) conn.Open();
            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, string.Format("update patient set  paddress=? where pnumber = {0} ", patient.pnumber));
            cmd.Parameters.Add("paddress", OleDbType.VarChar).Value = patient.paddress;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Marks the patient inactive by setting pstatus to 'I'. LoadPatients lists only statuses A
        /// and P, so the patient drops out of name searches, but GetPatient and GetPatientRow still
        /// find it by number. Success leaves Message unset, and any exception is stored in the
        /// response.
        /// </summary>
        public static hdResponse DeletePatient(OleDbConnection conn, int id)
        {
            hdResponse response = new hdResponse();
            try
            {
                if (conn.State != ConnectionState.Open) conn.Open();
                OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, string.Format("update patient set pstatus = 'I' where pnumber = {0} ", id));
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                response.SetException(ex);
            }
            return response;
        }


        #endregion


        /// <summary>
        /// Counts every patient row with the facility code, whatever its status, so inactive
        /// patients are included. The count stays 0 if the reader returns no row.
        /// </summary>
        public static int GetPatientCount(OleDbConnection conn, string ncode)
        {
            if (conn.State != ConnectionState.Open) conn.Open();
            int count = 0;
            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, "select count(*) from patient where pnursecode = ?");
            cmd.Parameters.Add("pnursecode", OleDbType.VarChar).Value = ncode;
            OleDbDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*).
                count = Convert.ToInt32(reader[0]);
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();
            return count;

        }

        /// <summary>
        /// Returns one hdSelectItem per facility code with its patient count, counting all
        /// statuses.
        /// </summary>
        public static List<hdSelectItem> GetPatientCountByFacility(OleDbConnection conn)
        {
            if (conn.State != ConnectionState.Open) conn.Open();
            List<hdSelectItem> list = new List<hdSelectItem>();

            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, "select pnursecode, count(*) from patient group by pnursecode ");

            OleDbDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                // Groups whose code or count is null are skipped, and so are codes that are blank
                // after trimming.
                if (!reader.IsDBNull(0) && !reader.IsDBNull(1))
                {
                    string code = reader.GetString(0).Trim();
                    if (code.Length > 0)
                    {
                        // GetDecimal requires the provider to return count(*) as a decimal, and
                        // GetString requires pnursecode to come back as text.
                        int count = Convert.ToInt32(reader.GetDecimal(1));
                        hdSelectItem item = new hdSelectItem(code, count);
                        list.Add(item);
                    }
                }
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();
            return list;

        }



        /// <summary>
        /// Returns DoctorManager's row for the doctor code found in the patient's notes, or null
        /// when there is no such patient, the notes are null, or no code is found.
        /// </summary>
        public static DataRow GetDoctor(OleDbConnection fredconn, long patNum)
        {

            string nhDoctorCode = "";
            string sqlPatient = string.Format("SELECT PNOTES FROM PATIENT WHERE PNUMBER = {0}", patNum);
            OleDbCommand cmdPatient = fredconn.CreateCommand();
            cmdPatient.CommandText = sqlPatient;
            // ExecuteReader needs fredconn to be open already. Unlike the lookups that use Fill,
            // nothing here opens it.
            OleDbDataReader reader = cmdPatient.ExecuteReader();
            if (reader.Read() && !reader.IsDBNull(0))
            {
                nhDoctorCode = parseDoctorCode(reader.GetString(0));
            }
            // The reader is closed before the DoctorManager call, which uses the same connection
            // for its own lookup.
            reader.Close();
            reader.Dispose();

            if (string.IsNullOrEmpty(nhDoctorCode))
            {
                return null;
            }

            return SyriVia.Manager.DoctorManager.GetDoctor(fredconn, nhDoctorCode);
        }

        /// <summary>
        /// Returns true only when a ctgPatient row exists for the number and its CTGPAT converts to
        /// true. A missing row or a value that cannot be converted gives false.
        /// </summary>
        public static bool GetCtgPatient(OleDbConnection solreniaCtgConn, long patNum)
        {

            string sqlPatient = string.Format(@"select CTGPATNO, CTGPAT
                    from ctgPatient
                    where CTGPATNO = {0}", patNum);
            OleDbCommand cmdPatient = solreniaCtgConn.CreateCommand();
            cmdPatient.CommandText = sqlPatient;
            OleDbDataAdapter adapterPatient = new OleDbDataAdapter(cmdPatient);

            DataSet datasetPatient = new DataSet();
            adapterPatient.Fill(datasetPatient, "T");
            DataTable patienttable = datasetPatient.Tables["T"];

            cmdPatient.Dispose();
            adapterPatient.Dispose();
            bool isReg = false;
            if (patienttable.Rows.Count > 0 && patienttable.Columns.Contains("CTGPAT"))
            {
                try
                {
                    // Convert.ToBoolean accepts bool and numeric values (non-zero is true) and the
                    // strings "True" and "False". It throws on DBNull and on other text, and the
                    // empty catch turns those cases into false.
                    isReg = Convert.ToBoolean(  patienttable.Rows[0]["CTGPAT"]);
                }
                catch (Exception)
                {

                }
            }
            return isReg;
        }

        /// <summary>
        /// Returns every ctgPatient row with its number and flag, or null when the table is empty.
        /// The LoadPatients overload uses that null to skip the merge.
        /// </summary>
        public static DataTable GetCtgPatients(OleDbConnection solreniaCtgConn)
        {

            string sqlPatient = string.Format(@"select CTGPATNO, CTGPAT
                    from ctgPatient");
            OleDbCommand cmdPatient = solreniaCtgConn.CreateCommand();
            cmdPatient.CommandText = sqlPatient;
            OleDbDataAdapter adapterPatient = new OleDbDataAdapter(cmdPatient);

            DataSet datasetPatient = new DataSet();
            adapterPatient.Fill(datasetPatient, "T");
            DataTable patienttable = datasetPatient.Tables["T"];

            cmdPatient.Dispose();
            adapterPatient.Dispose();

            if (patienttable.Rows.Count > 0)
            {
                return patienttable;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Returns the trimmed text inside DC[ and ] in the notes, or an empty string when there is
        /// none.
        /// </summary>
        private static string parseDoctorCode(string pnotes)
        {
            string result = "";
            System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex("^*DC\\[(.*)\\]([\\s\\S]*)$");
            System.Text.RegularExpressions.Match match = rx.Match(pnotes);
            if (match != null && match.Groups.Count > 1)
            {
                // The pattern has two capture groups, so Groups.Count exceeds 1 even when the
                // match fails. Group 1's value is then empty, and an empty code makes GetDoctor
                // return null.
                result = match.Groups[1].Value.Trim();
            }
            return result;
        }
        /// <summary>
        /// Converts a sequence of objects into a DataTable with one column per public property. A
        /// null or empty sequence yields a table with no columns and no rows.
        /// </summary>
        public static DataTable LINQResultToDataTable<T>(IEnumerable<T> Linqlist)
        {
            DataTable dt = new DataTable();
            System.Reflection.PropertyInfo[] columns = null;

            if (Linqlist == null) return dt;

            foreach (T record in Linqlist)
            {

                if (columns == null)
                {
                    // Columns are built from the first record's runtime type, so every later
                    // record has to expose properties with the same names.
                    columns = record.GetType().GetProperties();
                    foreach (System.Reflection.PropertyInfo property in columns)
                    {
                        Type colType = property.PropertyType;

                        if ((colType.IsGenericType) && (colType.GetGenericTypeDefinition()
                        == typeof(Nullable<>)))
                        {
                            // DataColumn cannot take a Nullable<T> type, so for example int?
                            // becomes an int column, and a null value is stored as DBNull below.
                            colType = colType.GetGenericArguments()[0];
                        }

                        dt.Columns.Add(new DataColumn(property.Name, colType));
                    }
                }


                DataRow dr = dt.NewRow();

                foreach (System.Reflection.PropertyInfo pinfo in columns)
                {
                    // Null property values become DBNull.Value, the value a DataRow uses for a
                    // missing field.
                    dr[pinfo.Name] = pinfo.GetValue(record, null) == null ? DBNull.Value : pinfo.GetValue
                    (record, null);
                }

                dt.Rows.Add(dr);
            }
            return dt;
        }

    }
}
