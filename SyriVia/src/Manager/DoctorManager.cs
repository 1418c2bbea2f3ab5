using System;
using System.Data;
using System.Data.OleDb;

namespace SyriVia.Manager
{
    /// <summary>
    /// Reads the doctor table of the Solrenia database.
    /// </summary>
    public class DoctorManager
    {
        /// <summary>
        /// The doctor with the given code, with the DR* columns every doctor source returns, or
        /// null when no doctor has that code.
        /// </summary>
        public static DataRow GetDoctor(OleDbConnection fredconn, string drCode)
        {
            OleDbCommand cmd = fredconn.CreateCommand();
            cmd.CommandText = "select DRCODE, DRSNAME, DRFNAME, DRADDRESS, DRSUBURB, DRPOSTCODE, DRPHONENO, DRFAXNO, DRMOBILE, DRPRESCTYP, DRPRESCNO from doctor where DRCODE = ?";
            cmd.Parameters.Add("drcode", OleDbType.VarChar).Value = drCode;
            OleDbDataAdapter da = new OleDbDataAdapter(cmd);

            DataSet ds = new DataSet();
            da.Fill(ds, "T");
            DataTable doctors = ds.Tables["T"];

            cmd.Dispose();
            da.Dispose();

            if (doctors.Rows.Count > 0)
            {
                return doctors.Rows[0];
            }
            return null;
        }
    }
}
