using System;
using System.Data;
using System.Data.OleDb;
using NLog;

namespace SyriVia
{
    /// <summary>
    /// Writes the med table of the pack database. A medication is addressed by the patient number
    /// (mpnumber) and its reference number within the patient (mrefno). Callers pass their own
    /// connection, which is opened when needed.
    /// </summary>
    public class MedManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public const String TABLE_NAME = "med";

        /// <summary>
        /// Inserts the row through a command builder. The row must belong to ds.med.
        /// </summary>
        public static void AddMed(OleDbConnection conn, dbSOLRENIA ds, dbSOLRENIA.medRow med)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            // This select only supplies the schema for the command builder's insert.
            OleDbDataAdapter da = new OleDbDataAdapter(SolreniaServiceUtils.GetCommand(conn, "select * from med where mpnumber = -1"));
            OleDbCommandBuilder cmdBuilder = new OleDbCommandBuilder(da);

            da.Fill(ds, TABLE_NAME);
            ds.med.AddmedRow(med);
            da.Update(ds.med);
        }

        /// <summary>
        /// Removes every medication of the patient.
        /// </summary>
        public static void DeletePatientMed(OleDbConnection conn, int patientId)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, "delete from med where mpnumber = ?");
            cmd.Parameters.Add("mpnumber", OleDbType.Decimal).Value = patientId;
            int count = cmd.ExecuteNonQuery();
            cmd.Dispose();
            logger.Trace("{0} med rows of patient {1} deleted", count, patientId);
        }

        /// <summary>
        /// The patient's highest reference number, or 0 when the patient has no medication.
        /// </summary>
        public static int GetLastRefNo(OleDbConnection conn, int patientId)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            int refNo = 0;
            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, "select max(mrefno) from med where mpnumber = ?");
            cmd.Parameters.Add("mpnumber", OleDbType.Decimal).Value = patientId;
            OleDbDataReader reader = cmd.ExecuteReader();
            if (reader.Read() && !reader.IsDBNull(0))
            {
                refNo = Convert.ToInt32(reader.GetValue(0));
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();
            return refNo;
        }

        /// <summary>
        /// Overwrites the medication with the row's values, found by mpnumber and mrefno.
        /// </summary>
        public static void UpdateMed(OleDbConnection conn, dbSOLRENIA.medRow med)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            // OLE DB parameters bind by position: the Add calls follow the placeholders, with the
            // two keys last.
            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, "update med set mpaktray=?, msdrugcode=?, msdrugname=?, msaltname=?, mssigs=?, mstatus=?, mdescrptn=?, mstartdate=?, menddate=?, mfrequency=?, mdosedays=?, mbeforeb=?, mafterb=?, mbeforel=?, mafterl=?, mbefored=?, mafterd=?, mbedtime=?, matnight=? where mpnumber = ? and mrefno = ?");
            cmd.Parameters.Add("mpaktray", OleDbType.Decimal).Value = med.mpaktray;
            cmd.Parameters.Add("msdrugcode", OleDbType.VarChar).Value = med.msdrugcode;
            cmd.Parameters.Add("msdrugname", OleDbType.VarChar).Value = med.msdrugname;
            cmd.Parameters.Add("msaltname", OleDbType.VarChar).Value = med.msaltname;
            cmd.Parameters.Add("mssigs", OleDbType.VarChar).Value = med.mssigs;
            cmd.Parameters.Add("mstatus", OleDbType.VarChar).Value = med.mstatus;
            cmd.Parameters.Add("mdescrptn", OleDbType.VarChar).Value = med.mdescrptn;
            cmd.Parameters.Add("mstartdate", OleDbType.Date).Value = med.mstartdate;
            cmd.Parameters.Add("menddate", OleDbType.Date).Value = med.menddate;
            cmd.Parameters.Add("mfrequency", OleDbType.Decimal).Value = med.mfrequency;
            cmd.Parameters.Add("mdosedays", OleDbType.Decimal).Value = med.mdosedays;
            cmd.Parameters.Add("mbeforeb", OleDbType.Decimal).Value = med.mbeforeb;
            cmd.Parameters.Add("mafterb", OleDbType.Decimal).Value = med.mafterb;
            cmd.Parameters.Add("mbeforel", OleDbType.Decimal).Value = med.mbeforel;
            cmd.Parameters.Add("mafterl", OleDbType.Decimal).Value = med.mafterl;
            cmd.Parameters.Add("mbefored", OleDbType.Decimal).Value = med.mbefored;
            cmd.Parameters.Add("mafterd", OleDbType.Decimal).Value = med.mafterd;
            cmd.Parameters.Add("mbedtime", OleDbType.Decimal).Value = med.mbedtime;
            cmd.Parameters.Add("matnight", OleDbType.Decimal).Value = med.matnight;
            cmd.Parameters.Add("mpnumber", OleDbType.Decimal).Value = med.mpnumber;
            cmd.Parameters.Add("mrefno", OleDbType.Decimal).Value = med.mrefno;
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        /// <summary>
        /// Removes one medication of the patient: the row with this reference number and drug code.
        /// </summary>
        public static void DeleteMed(OleDbConnection conn, int patientId, int refNo, string drugCode)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, "delete from med where mpnumber = ? and mrefno = ? and msdrugcode = ?");
            cmd.Parameters.Add("mpnumber", OleDbType.Decimal).Value = patientId;
            cmd.Parameters.Add("mrefno", OleDbType.Decimal).Value = refNo;
            cmd.Parameters.Add("msdrugcode", OleDbType.VarChar).Value = drugCode;
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
    }
}
