/*
 * Looks up the default doctor of one person over an open OleDb connection and returns that doctor
 * as a single DataRow. The columns are aliased to fixed DR* names, and blank string literals fill
 * the columns the doctor table does not supply. Errors are logged and give null rather than
 * propagating to the caller.
 */
using System;
using System.Linq;
using NLog;
using System.Data.OleDb;
using System.Data;

namespace LotsService.Manager
{
    public class LotsDoctorManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private String prefix = "practicare.";

        /// <summary>
        /// When newLots is true, every table name is qualified with the prefix string; otherwise
        /// the unqualified names are used. The method returns null when the person has no matching
        /// row or the query fails.
        /// </summary>
        public static DataRow GetDoctor(OleDbConnection lotsconn, long patNum, bool newLots = false)
        {
            string pre = "";
            if (newLots) {	
                pre = "practicare.";
            }

            DataRow r = null;
            try
            {
                // patNum is formatted into the text as {0} and the prefix as {1}. Because of the
                // inner join, a person whose DefaultDoctor matches no DoctorID yields no row.
                String selectStmt = String.Format(@"select d.DoctorID DRCODE, d.LastName DRSNAME, d.FirstName DRFNAME,
d.Address DRADDRESS, '' DRSUBURB, '' DRPOSTCODE, d.PhoneNumber DRPHONENO, d.FaxNumber DRFAXNO,
'' DRMOBILE, d.PrescriberID DRPRESCTYP, '' DRPRESCNO
from {1}Person p inner join {1}Doctor d on p.DefaultDoctor = d.DoctorID where p.PersonID = {0}", patNum, pre);

                OleDbCommand sqlcom = lotsconn.CreateCommand();
                sqlcom.CommandText = selectStmt;
                OleDbDataAdapter da = new OleDbDataAdapter(sqlcom);
                DataSet patients;
                patients = new DataSet();
                da.Fill(patients, "T");
                DataTable rows;
                rows = patients.Tables["T"];
                // Only the first row is kept, so any further matching rows are ignored.
                if (rows.Rows.Count > 0)
                {
                    r = rows.Rows[0];
                }
                sqlcom.Dispose();
                da.Dispose();
                patients.Dispose();
            }
            catch (System.Exception e)
            {
                logger.Error(e);
            }
            return r;
        }
    }
}
