/*
 * Fills drug details into prescription data: either DataTable rows keyed by their SDRUGCODE
 * column, or Repeat objects keyed by DrugCode. Each PopulateDrug overload walks its input and
 * calls a FindDrug variant. Some variants look first in the local External_Drugs SQL Server table
 * and, on a miss, ask a remote drug manager and insert its answer as a cache row; others ask the
 * remote manager directly. Found drugs are copied onto the row or repeat by AddDrugToRow or
 * AddDrugToRepeat. Errors in the local table reads and writes are logged through the shared class
 * logger and swallowed.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;

using Common;
using NewWelteNex.Manager;
using WelteNex.DataAccessApi;
using WelteNex.Models;
using WelteNex.Manager;
using System.Linq;

namespace Dispensing.Helper
{
    public class RalderexHelper
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Looks up each row's drug in the local cache table first, then through the legacy service
        /// client, which also caches what it returns.
        /// </summary>
        public static void PopulateDrug(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, IDbConnection conn, DataTable tb)
        {
            if (tb != null && tb.Rows.Count > 0)
            {
                foreach (DataRow r in tb.Rows)
                {
                    // Convert.ToString accepts a DBNull cell without throwing, and Trim makes a
                    // padded code such as " A123 " look up as "A123".
                    string drugCode = Convert.ToString(r["SDRUGCODE"]).Trim();

                    RalderexDrug drug = FindDrug(ralderexConn, ralderexBusinessCode, conn, drugCode);
                    // Unlike the overload that uses only the service URL, this one does not drop
                    // rows; a row whose drug is not found is left as it is.
                    AddDrugToRow(r, drug);
                }
            }
        }


        public static void PopulateDrug(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, DataTable tb)
        {
            if (tb != null && tb.Rows.Count > 0)
            {
                foreach (DataRow r in tb.Rows)
                {
                    string drugCode = Convert.ToString(r["SDRUGCODE"]).Trim();

                    // There is no local cache on this path, so each row costs one service call,
                    // even when several rows share the same drug code.
                    RalderexDrug drug = RalderexDrugManager.GetDrug(ralderexConn, ralderexBusinessCode, drugCode);
                    AddDrugToRow(r, drug);
                }
            }
        }

        /// <summary>
        /// Cache-first lookup through the newer manager using URL and credentials; as in the client
        /// overload, rows whose drug is not found keep their original values.
        /// </summary>
        internal static void PopulateDrug(string serverURL, string userName, string password, IDbConnection conn, DataTable tb)
        {
            if (tb != null && tb.Rows.Count > 0)
            {
                foreach (DataRow r in tb.Rows)
                {
                    string drugCode = Convert.ToString(r["SDRUGCODE"]).Trim();

                    RalderexDrug drug = FindDrug(serverURL, userName, password, conn, drugCode);
                    AddDrugToRow(r, drug);
                }
            }
        }

        /// <summary>
        /// Cache-first lookup for repeats; a repeat whose drug is not found is logged and left with
        /// its own DrugCode and names.
        /// </summary>
        internal static void PopulateDrug(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, IDbConnection conn, List<Repeat> repeats)
        {
            if (repeats != null && repeats.Count > 0)
            {
                foreach (Repeat r in repeats)
                {
                    RalderexDrug drug = FindDrug(ralderexConn, ralderexBusinessCode, conn, r.DrugCode);
                    if (drug == null)
                    {
                        logger.Warn("Drug not found for DrugCode={0}, skipping", r.DrugCode);
                        continue;
                    }
                    AddDrugToRepeat(r, drug);
                }
            }
        }

        public static void PopulateDrug(string serverURL, string userName, string password, IDbConnection conn, List<Repeat> repeats)
        {
            if (repeats != null && repeats.Count > 0)
            {
                foreach (Repeat r in repeats)
                {
                    RalderexDrug drug;
                    // A null connection switches to the service-only lookup, so no cache read or
                    // cache insert is attempted for that repeat.
                    if (conn != null)
                    {
                        drug = FindDrug(serverURL, userName, password, conn,r.DrugCode);
                    }
                    else
                    {
                        drug = FindDrug(serverURL, userName, password, r.DrugCode);
                    }
                    if (drug == null)
                    {
                        logger.Warn("Drug not found for DrugCode={0}, skipping", r.DrugCode);
                        continue;
                    }
                    AddDrugToRepeat(r, drug);
                }
            }
        }

        /// <summary>
        /// Service-only lookup for table rows that, unlike the other table overloads, removes every
        /// row whose drug cannot be resolved.
        /// </summary>
        public static void PopulateDrug(string serverURL, string userName, string password, DataTable tb)
        {
            if (tb != null && tb.Rows.Count > 0)
            {
                // Rows are collected and deleted after the loop, because deleting while
                // enumerating tb.Rows would change the collection under the foreach.
                List<DataRow> rowsToRemove = new List<DataRow>();
                foreach (DataRow r in tb.Rows)
                {
                    string drugCode = Convert.ToString(r["SDRUGCODE"]).Trim();
                    string pDISPNO = Convert.ToString(r["SRXNO"]).Trim();
                    string patNumb = Convert.ToString(r["SPATNO"]).Trim();                    
                    
                    RalderexDrug drug = FindDrug(serverURL, userName, password, drugCode);
                    if (drug != null)
                    {
                        logger.Info("Drug found: {0}", drug.ToString());
                        AddDrugToRow(r, drug);
                    }
                    else
                    {
                        logger.Error("Remove script because of getting Drug detail failed. ScriptNumber={0} PatNumb={1} DrugCode={2}", pDISPNO, patNumb, drugCode);
                        rowsToRemove.Add(r);
                    }
                }

                foreach (var r in rowsToRemove)
                {
                    // Delete removes a newly added row at once and marks any other row as Deleted
                    // until changes are accepted.
                    r.Delete();
                }

                // AcceptChanges drops the Deleted rows and marks every filled row Unchanged. For
                // example, with three rows where the second lookup fails, the table ends with two
                // rows and no pending changes, so a later adapter update would see none of these
                // edits.
                tb.AcceptChanges();
            }
        }

        /// <summary>
        /// A null drug leaves the row as it is. Every target column must already exist in the row's table.
        /// </summary>
        private static void AddDrugToRow(DataRow r, RalderexDrug drug)
        {
            if (drug == null) return;

            // SDRUGCODE is overwritten with the code the drug source returned, which can differ
            // from the code that was looked up.
            r["SDRUGCODE"] = drug.Code;
            r["SDRUGDESC"] = drug.DrugName;
            r["SALTDESC"] = drug.AltName;
            r["PACKSIZE"] = drug.PackSize;
            r["FORM"] = drug.Form;
            r["SCHEDULE"] = drug.Schedule;
            r["AUSTR"] = drug.AUSTR;
            r["BARCODE"] = drug.Barcode;
            r["STRENGTH"] = drug.Strength;
        }

        private static void AddDrugToRepeat(Repeat repeat, RalderexDrug drug)
        {
            if (drug == null) return;

            // Only code, names and barcode are copied to a repeat; pack size, form, schedule and
            // strength stay as they were.
            repeat.DrugCode = drug.Code;
            repeat.DrugName = drug.DrugName;
            repeat.AltName = drug.AltName;
            repeat.Barcode = drug.Barcode;
        }

        private static RalderexDrug FindDrug(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, IDbConnection conn, string drugCode)
        {
            RalderexDrug drug = null;

            drug = tryToFindInLocalDatabase(conn, drugCode);

            if (drug == null)
            {
                drug = RalderexDrugManager.GetDrug(ralderexConn, ralderexBusinessCode, drugCode);
                // The insert runs whatever the service returned. If that is null, reading its
                // fields throws inside the insert's try block, so nothing is stored and only an
                // error is logged.
                addDrugToLocalDatabase(conn, drug, drugCode);
            }

            return drug;
        }

        private static RalderexDrug FindDrug(string serverURL, string userName, string password, IDbConnection conn, string drugCode)
        {
            RalderexDrug drug = null;

            drug = tryToFindInLocalDatabase(conn, drugCode);

            if (drug == null)
            {
                drug = NewRalderexDrugManager.GetDrug(serverURL, userName, password, drugCode);
                addDrugToLocalDatabase(conn, drug, drugCode);
            }

            return drug;
        }

        private static RalderexDrug FindDrug(string serverURL, string userName, string password, string drugCode)
        {
            return NewRalderexDrugManager.GetDrug(serverURL, userName, password, drugCode);
        }

        /// <summary>
        /// Stores a remotely fetched drug so later lookups of the same code hit the local table; a
        /// failed insert is logged and does not affect the drug returned to the caller.
        /// </summary>
        private static void addDrugToLocalDatabase(IDbConnection conn, RalderexDrug drug, string drugCode)
        {
            try
            {
                // The connection must be a SqlConnection; any other type gives a null command
                // source, and the resulting exception is only logged. ExecuteNonQuery also needs
                // the connection to be open.
                SqlConnection c = conn as SqlConnection;
                SqlCommand cmd = c.CreateCommand();
                cmd.CommandText = "insert into external_drugs (drug_id, drug_code, barcode, drug_name,\r\n" +
                    "generic_code, formulation, austr, pack_size, alt_name, schedule, dispense, strength) values (\r\n" +
                    "@drug_id, @drug_code, @barcode, @drug_name,\r\n" +
                    "@generic_code, @formulation, @austr, @pack_size, \r\n" +
                    "@alt_name, @schedule, @dispense, @strength)";

                // The cache key is the code that was looked up, not drug.Code, because
                // tryToFindInLocalDatabase matches on drug_id.
                cmd.Parameters.AddWithValue("@drug_id", drugCode);
                cmd.Parameters.AddWithValue("@drug_code", drug.Code);
                cmd.Parameters.AddWithValue("@barcode", drug.Barcode);
                cmd.Parameters.AddWithValue("@drug_name", drug.DrugName);
                cmd.Parameters.AddWithValue("@generic_code", drug.GenericCode);
                cmd.Parameters.AddWithValue("@formulation", drug.Form);
                cmd.Parameters.AddWithValue("@austr", drug.AUSTR);
                cmd.Parameters.AddWithValue("@pack_size", drug.PackSize);
                // AddWithValue with a null value leaves the parameter unsent and SQL Server then
                // rejects the command, so a missing alt name is stored as an empty string instead.
                cmd.Parameters.AddWithValue("@alt_name", drug.AltName == null ? string.Empty : drug.AltName);
                cmd.Parameters.AddWithValue("@schedule", drug.Schedule);
                // This tag must match the dispense filter in tryToFindInLocalDatabase, or cached
                // rows would never be read back.
                cmd.Parameters.AddWithValue("@dispense", "ralderex");
                cmd.Parameters.AddWithValue("@strength", drug.Strength);
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Returns null both on a cache miss and on any query error, so callers cannot tell the two
        /// apart and fall back to the remote lookup in either case.
        /// </summary>
        private static RalderexDrug tryToFindInLocalDatabase(IDbConnection conn, string drugCode)
        {
            RalderexDrug drug = null;
            try
            {
                SqlConnection c = conn as SqlConnection;
                // Only rows tagged dispense='ralderex' count as cached; rows from another dispense
                // source with the same drug_id are ignored. If several rows match, the first one
                // returned is used.
                string sql = "select * from External_Drugs where dispense='ralderex' and drug_id = @drug_id";
                SqlCommand cmd = c.CreateCommand();
                cmd.CommandText = sql;
                // A null code is sent as DBNull; under SQL's usual null rules "drug_id = NULL"
                // matches nothing, so a null code always misses the cache.
                cmd.Parameters.AddWithValue("@drug_id", (object)drugCode ?? DBNull.Value);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataSet myDataSet = new DataSet();
                // SqlDataAdapter.Fill opens a closed connection for the query and closes it again,
                // so this read works with either a closed or an open connection.
                da.Fill(myDataSet, "T");
                DataTable myDataTable = myDataSet.Tables["T"];
                if (myDataTable != null && myDataTable.Rows.Count > 0)
                {
                    DataRow r = myDataTable.Rows[0];
                    drug = new RalderexDrug();
                    drug.Code = CommUtils.ToZ(r, "drug_code");
                    drug.Barcode = CommUtils.ToZ(r, "barcode");
                    drug.DrugName = CommUtils.ToZ(r, "drug_name");
                    drug.GenericCode = CommUtils.ToZ(r, "generic_code");
                    drug.Form = CommUtils.ToZ(r, "formulation");
                    drug.AUSTR = CommUtils.ToZ(r, "austr");
                    drug.Strength = CommUtils.ToZ(r, "strength");
                    // Pack size is read as an integer while every other column is read as text,
                    // matching the types the insert writes.
                    drug.PackSize = CommUtils.ToI(r, "pack_size");
                    drug.AltName = CommUtils.ToZ(r, "alt_name");
                    drug.Schedule = CommUtils.ToZ(r, "schedule");
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return drug;
        }
    }
}
