using System;
using System.Data;
using System.Data.OleDb;

namespace SyriVia
{
    /// <summary>
    /// Writes the drug table. A drug is addressed by its code (dcode).
    /// </summary>
    public class DrugManager
    {
        public const String TABLE_NAME = "drug";

        public static void DeleteDrug(OleDbConnection conn, HealthDataModel.hdDrug drug)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, "delete from drug where dcode = ?");
            cmd.Parameters.Add("dcode", OleDbType.VarChar).Value = drug.Code;
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }

        /// <summary>
        /// Inserts the row through a command builder. The row must belong to ds.drug.
        /// </summary>
        public static void AddDrug(OleDbConnection conn, dbSOLRENIA ds, dbSOLRENIA.drugRow drug)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            // This select only supplies the schema for the command builder's insert.
            OleDbDataAdapter da = new OleDbDataAdapter(SolreniaServiceUtils.GetCommand(conn, "select * from drug where dcode = '' "));
            OleDbCommandBuilder cmdBuilder = new OleDbCommandBuilder(da);

            da.Fill(ds, TABLE_NAME);
            ds.drug.AdddrugRow(drug);
            da.Update(ds.drug);
        }
    }
}
