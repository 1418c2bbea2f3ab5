/*
 * Reads and writes rows of the nursing table over OLE DB, either as typed dbSOLRENIA.nursing rows
 * or as hdFacility objects. Apart from IsExistingNursingCode, each method opens the passed
 * connection when it is not open and leaves it open for the caller. Queries use positional ?
 * parameters, so parameters must be added in the order their placeholders appear. Facilities are
 * never deleted here: DeleteFacility stamps nendate, and LoadFacilities with showActiveOnly keeps
 * only rows whose nendate still equals 1899-12-30.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using HealthDataModel;
using Common;


namespace SyriVia
{
    public class FacilityManager
    {
        /// <summary>
        /// Table name passed to Fill so that loaded rows land in the typed ds.nursing table rather
        /// than in a new generic table.
        /// </summary>
        public const String TABLE_NAME = "nursing";
        /// <summary>
        /// Returns true when at least one row has the given code. This method does not open the
        /// connection, so the caller must pass one that is already open. Any exception is logged
        /// and swallowed, so false means either that there is no match or that the query failed.
        /// </summary>
        public static bool IsExistingNursingCode(OleDbConnection fredconn, string nhcode)
        {
            bool isExisting = false;
            try
            {
                String sqlQuery = "SELECT NCODE, NNAME, NADDRESS, NSUBURB, NPHONE, NFAX, NTIMESLOT1, NTIMESLOT2, NTIMESLOT3, NTIMESLOT4 from NURSING WHERE NCODE = ?";
                OleDbCommand cmd = fredconn.CreateCommand();
                cmd.CommandText = sqlQuery;
                // A null code is sent as DBNull, and an SQL equality test against NULL matches no
                // row, so the result is then false.
                cmd.Parameters.Add("ncode", OleDbType.VarChar).Value = (object)nhcode ?? DBNull.Value;
                OleDbDataReader dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    isExisting = true;
                }

                dr.Close();
                dr.Dispose();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return isExisting;
        }

        /// <summary>
        /// Returns every facility ordered by name. With showActiveOnly it returns only rows whose
        /// nendate equals 1899-12-30, the same value the medication save code writes when a date is
        /// absent. A facility given a real end date by DeleteFacility therefore drops out of the
        /// active list.
        /// </summary>
        public static dbSOLRENIA.nursingDataTable LoadFacilities(OleDbConnection conn, bool showActiveOnly)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            string query = "select ncode, nname, naddress, nsuburb, npcode, nphone, nfax, ntimeslot1, ntimeslot2, ntimeslot3, ntimeslot4, ntimeslot5, ntimeslot6, ntimeslot7, ntimeslot8, nendate from nursing order by nname";
            if (showActiveOnly)
            {
                query = "select ncode, nname, naddress, nsuburb, npcode, nphone, nfax, ntimeslot1, ntimeslot2, ntimeslot3, ntimeslot4, ntimeslot5, ntimeslot6, ntimeslot7, ntimeslot8, nendate from nursing where nendate = ? order by nname";
            }
            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, query);
            // The parameter is added only when the filtered query, the only one with a
            // placeholder, is in use.
            if (showActiveOnly)
            {
                OleDbParameter param = new OleDbParameter("nendate", OleDbType.Date);
                param.Value = new DateTime(1899, 12, 30);
                cmd.Parameters.Add(param);
            }
            OleDbDataAdapter da = new OleDbDataAdapter(cmd);

            dbSOLRENIA ds = new dbSOLRENIA();

            da.Fill(ds, TABLE_NAME);
            // Trimming applies to the whole table after the fill, whereas GetFacilityRow trims
            // only the row it returns.
            SolreniaServiceUtils.TrimDataTable(ds.nursing);
            return ds.nursing;
        }

        /// <summary>
        /// Returns the first row whose ncode matches, trimmed, or null when no row matches.
        /// </summary>
        public static dbSOLRENIA.nursingRow GetFacilityRow(OleDbConnection conn, string ncode)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            OleDbCommand cmd = SolreniaServiceUtils.GetCommand( conn, "select ncode, nname, naddress, nsuburb, npcode, nphone, nfax, ntimeslot1, ntimeslot2, ntimeslot3, ntimeslot4, ntimeslot5, ntimeslot6, ntimeslot7, ntimeslot8, nendate from nursing where ncode = ?");
            cmd.Parameters.Add("ncode", OleDbType.VarChar).Value = ncode;

            OleDbDataAdapter da = new OleDbDataAdapter(cmd);

            dbSOLRENIA ds = new dbSOLRENIA();

            da.Fill(ds, TABLE_NAME);

            if (ds.nursing.Count > 0)
            {
                SolreniaServiceUtils.TrimDataRow(ds.nursing[0]);
                return ds.nursing[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Reads the code, name and eight time slots into a new hdFacility. When no row matches,
        /// the object is returned with its defaults rather than null, unlike GetFacilityRow.
        /// </summary>
        public static hdFacility GetSolreniaFacility(OleDbConnection conn, string ncode)
        {
            if (conn.State != ConnectionState.Open) conn.Open();
            hdFacility fac = new hdFacility();
            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, "select ncode, nname, ntimeslot1, ntimeslot2, ntimeslot3, ntimeslot4, ntimeslot5, ntimeslot6, ntimeslot7, ntimeslot8, nendate from nursing where ncode = ?");
            cmd.Parameters.Add("ncode", OleDbType.VarChar).Value = ncode;

            OleDbDataReader dr = cmd.ExecuteReader();
            try
            {
                // Ordinals follow the select list: 0 is ncode, 1 is nname, and 2 to 9 are
                // ntimeslot1 to ntimeslot8. nendate at 10 is selected but not read. Changing the
                // column list means changing these indexes.
                if (dr.Read())
                {
                    fac.Code = dr.GetString(0);
                    fac.Name = dr.GetString(1);
                    fac.TimeSlot1 = dr.GetString(2);
                    fac.TimeSlot2 = dr.GetString(3);
                    fac.TimeSlot3 = dr.GetString(4);
                    fac.TimeSlot4 = dr.GetString(5);
                    fac.TimeSlot5 = dr.GetString(6);
                    fac.TimeSlot6 = dr.GetString(7);
                    fac.TimeSlot7 = dr.GetString(8);
                    fac.TimeSlot8 = dr.GetString(9);
                }
            }
            finally
            {
                // Cleanup sits in finally so that the reader and command are released even when a
                // GetString call throws.
                dr.Close();
                dr.Dispose();
                cmd.Dispose();
            }
            return fac;
        }

        /// <summary>
        /// Inserts the given row through a data adapter. The select gives the adapter the table's
        /// columns, and OleDbCommandBuilder derives the insert command from them. Update then sends
        /// the row added to ds.nursing. The row must not already belong to another table, because
        /// AddnursingRow attaches it to ds.nursing.
        /// </summary>
        public static void AddFacility(OleDbConnection conn, dbSOLRENIA ds, dbSOLRENIA.nursingRow facility)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            // The builder must exist before Update is called, because the adapter is given no
            // insert command of its own.
            OleDbDataAdapter da = new OleDbDataAdapter(SolreniaServiceUtils.GetCommand(conn, "select * from nursing where ncode = '' "));
            OleDbCommandBuilder cmdBuilder = new OleDbCommandBuilder(da);

            da.Fill(ds, TABLE_NAME);
            ds.nursing.AddnursingRow(facility);
            da.Update(ds.nursing);
        }

        /// <summary>
        /// Inserts a facility that takes only ncode and nname from fac. FillDBNull runs on the new
        /// row before it is added, and the insert then follows the same adapter and command-builder
        /// path as the row overload.
        /// </summary>
        public static void AddFacility(OleDbConnection conn, hdFacility fac)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            OleDbDataAdapter da = new OleDbDataAdapter(SolreniaServiceUtils.GetCommand(conn, "select * from nursing where ncode = '' "));
            OleDbCommandBuilder cmdBuilder = new OleDbCommandBuilder(da);

            dbSOLRENIA ds = new dbSOLRENIA();

            dbSOLRENIA.nursingRow nursing = ds.nursing.NewnursingRow();
            nursing.ncode = fac.Code;
            nursing.nname = fac.Name;

            SolreniaServiceUtils.FillDBNull(ref nursing);

            da.Fill(ds, TABLE_NAME);
            ds.nursing.AddnursingRow(nursing);
            da.Update(ds.nursing);
        }

        /// <summary>
        /// Overwrites every column except nendate on the row with the given ncode. Nothing changes
        /// when no row matches.
        /// </summary>
        public static void UpdateFacility(OleDbConnection conn, dbSOLRENIA.nursingRow nursing)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, "update nursing set nname=?, naddress=?, nsuburb=?, npcode=?, nphone=?, nfax=?, ntimeslot1=?, ntimeslot2=?, ntimeslot3=?, ntimeslot4=?, ntimeslot5=?, ntimeslot6=?, ntimeslot7=?, ntimeslot8=? where ncode= ? ");

            cmd.Parameters.Add("nname", OleDbType.VarChar).Value = nursing.nname;
            cmd.Parameters.Add("naddress", OleDbType.VarChar).Value = nursing.naddress;
            cmd.Parameters.Add("nsuburb", OleDbType.VarChar).Value = nursing.nsuburb;
            cmd.Parameters.Add("npcode", OleDbType.Decimal).Value = nursing.npcode;
            cmd.Parameters.Add("nphone", OleDbType.VarChar).Value = nursing.nphone;
            cmd.Parameters.Add("nfax", OleDbType.VarChar).Value = nursing.nfax;
            cmd.Parameters.Add("ntimeslot1", OleDbType.VarChar).Value = nursing.ntimeslot1;
            cmd.Parameters.Add("ntimeslot2", OleDbType.VarChar).Value = nursing.ntimeslot2;
            cmd.Parameters.Add("ntimeslot3", OleDbType.VarChar).Value = nursing.ntimeslot3;
            cmd.Parameters.Add("ntimeslot4", OleDbType.VarChar).Value = nursing.ntimeslot4;
            cmd.Parameters.Add("ntimeslot5", OleDbType.VarChar).Value = nursing.ntimeslot5;
            cmd.Parameters.Add("ntimeslot6", OleDbType.VarChar).Value = nursing.ntimeslot6;
            cmd.Parameters.Add("ntimeslot7", OleDbType.VarChar).Value = nursing.ntimeslot7;
            cmd.Parameters.Add("ntimeslot8", OleDbType.VarChar).Value = nursing.ntimeslot8;
            // ncode is added last because its placeholder is the last one, in the where clause.
            cmd.Parameters.Add("ncode", OleDbType.VarChar).Value = nursing.ncode;

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Soft delete: the row stays, and only nendate is set to the current time. That takes the
        /// facility out of LoadFacilities when showActiveOnly is set.
        /// </summary>
        public static void DeleteFacility(OleDbConnection conn, string ncode)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, "update nursing set nendate = ?  where ncode = ?");
            cmd.Parameters.Add("nendate", OleDbType.Date).Value = DateTime.Now;
            cmd.Parameters.Add("ncode", OleDbType.VarChar).Value = ncode;

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs the same update as the row overload, but only nname comes from fac. Address,
        /// suburb, phone, fax and all eight time slots are written as empty strings and npcode as
        /// 0, replacing whatever was stored.
        /// </summary>
        public static void UpdateFacility(OleDbConnection conn, hdFacility fac)
        {
            if (conn.State != ConnectionState.Open) conn.Open();

            OleDbCommand cmd = SolreniaServiceUtils.GetCommand(conn, "update nursing set nname=?, naddress=?, nsuburb=?, npcode=?, nphone=?, nfax=?, ntimeslot1=?, ntimeslot2=?, ntimeslot3=?, ntimeslot4=?, ntimeslot5=?, ntimeslot6=?, ntimeslot7=?, ntimeslot8=? where ncode= ? ");
            
            cmd.Parameters.Add("nname", OleDbType.VarChar).Value = fac.Name;
            cmd.Parameters.Add("naddress", OleDbType.VarChar).Value = "";
            cmd.Parameters.Add("nsuburb", OleDbType.VarChar).Value = "";
            cmd.Parameters.Add("npcode", OleDbType.Decimal).Value = 0;
            cmd.Parameters.Add("nphone", OleDbType.VarChar).Value = "";
            cmd.Parameters.Add("nfax", OleDbType.VarChar).Value = "";
            cmd.Parameters.Add("ntimeslot1", OleDbType.VarChar).Value = "";
            cmd.Parameters.Add("ntimeslot2", OleDbType.VarChar).Value = "";
            cmd.Parameters.Add("ntimeslot3", OleDbType.VarChar).Value = "";
            cmd.Parameters.Add("ntimeslot4", OleDbType.VarChar).Value = "";
            cmd.Parameters.Add("ntimeslot5", OleDbType.VarChar).Value = "";
            cmd.Parameters.Add("ntimeslot6", OleDbType.VarChar).Value = "";
            cmd.Parameters.Add("ntimeslot7", OleDbType.VarChar).Value = "";
            cmd.Parameters.Add("ntimeslot8", OleDbType.VarChar).Value = "";
            cmd.Parameters.Add("ncode", OleDbType.VarChar).Value = fac.Code;

            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Shared by all the static methods; although it is declared last, it is initialised with
        /// the type before any of them run.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
