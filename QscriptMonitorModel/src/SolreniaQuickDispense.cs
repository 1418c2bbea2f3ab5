/*
 * Clears dispensing-report rows from a FoxPro DORPTS table in the DoRptsPath folder. The
 * constructor stores the patient, the drug, the paths and an enhanced flag. Reset then either
 * deletes selected rows by report number and dispense code, or empties the whole table. Each
 * delete opens its own OLE DB connection, and any exception is logged rather than thrown, so
 * callers get no sign of failure.
 */
using System.Data.OleDb;
using NLog;
using System.Collections.Generic;

namespace QscriptMonitor.Model
{
    public class SolreniaQuickDispense
    {
        #region Property

        public int PatientNumber { get; set; }

        public string DrugCode { get; set; }
        public string DrugName { get; set; }

        public string SolreniaDataPath { get; set; }

        public string DoRptsPath { get; set; }

        #endregion

        private const string DORPTS_DBF = "DORPTS.DBF";

        private const string NORPTPRN_DAT = "norptprn.dat";

        /// <summary>
        /// When true, Reset deletes only the listed report rows; when false, it deletes every row
        /// in DORPTS.
        /// </summary>
        private bool enhanced;
        private static NLog.Logger logger = NLog.LogManager.GetLogger("MypakSync");

        #region Constructor

        /// <summary>
        /// To assign values to the object.
        /// </summary>
        /// <param name="patientNumber"></param>
        /// <param name="drugCode"></param>
        public SolreniaQuickDispense(int patientNumber, string drugCode, string solreniaDataPath, string doRptsPath, string drugName, bool enhancedDORPTS)
        {
            this.PatientNumber = patientNumber;
            this.DrugCode = drugCode;
            this.DrugName = drugName;
            this.SolreniaDataPath = solreniaDataPath;
            this.DoRptsPath = doRptsPath;
            this.enhanced = enhancedDORPTS;
        }
        #endregion

        #region private Function(s)
        /// <summary>
        /// Create connection towards FoxPro database.
        /// </summary>
        /// <returns></returns>
        private OleDbConnection GetConnection(string path)
        {
            // Uses the Visual FoxPro OLE DB provider; Data Source is the folder path passed in, so
            // table names in SQL such as DORPTS are resolved against it.
            string connectionString = string.Format("Provider=vfpoledb;Data Source={0};Collating Sequence=machine;", path);
            return new OleDbConnection(connectionString);
        }

        private void DeleteItemWithValues(string sqlCommand, params object[] values)
        {
            try
            {
                OleDbConnection connVFP = GetConnection(DoRptsPath);
                connVFP.Open();
                OleDbCommand command = connVFP.CreateCommand();
                command.CommandText = sqlCommand;
                foreach (var value in values)
                {
                    // OLE DB binds ? placeholders by position, so values must come in the same
                    // order as the placeholders; a null value is sent as an empty string.
                    command.Parameters.AddWithValue("?", value ?? string.Empty);
                }
                command.ExecuteNonQuery();
                command.Dispose();
                connVFP.Close();

            }
            catch (System.Exception Err)
            {
                logger.Error(Err.Message);
            }
        }
        #endregion

        public void Reset(List<string> unDispensed, string dispenseCode)
        {
            string sqlString;

            if (enhanced)
            {
                if (unDispensed != null && unDispensed.Count > 0)
                {
                    // One DELETE per report number, each on a fresh connection: a list of two
                    // numbers runs two statements; a null or empty list deletes nothing.
                    foreach (var drptno in unDispensed)
                    {
                        sqlString = "DELETE FROM DORPTS WHERE DRPTNO = ? AND DNURSECODE = ?";
                        DeleteItemWithValues(sqlString, drptno, dispenseCode);

                    }

                }
            }
            else
            {
                sqlString = "DELETE FROM DORPTS";
                DeleteItem(sqlString);
            }
        }

        /// <summary>
        /// Runs the given SQL text as-is with no parameters against the DoRptsPath folder; errors
        /// are logged only.
        /// </summary>
        public void DeleteItem(string sqlCommand)
        {
            try
            {
                OleDbConnection connVFP = GetConnection(DoRptsPath);
                connVFP.Open();
                OleDbCommand command = connVFP.CreateCommand();
                command.CommandText = sqlCommand;
                command.ExecuteNonQuery();
                command.Dispose();
                connVFP.Close();

            }
            catch (System.Exception Err)
            {
                logger.Error(Err.Message);
            }
        }
    }
}
