/*
 * Reads prescription script rows over OLE DB and returns them as DataTables, single DataRows, or a
 * LotsRepeatManager of Repeat objects. Most loaders fill the shared selectStatement with an
 * optional schema prefix, add a WHERE and ORDER BY, and fill a DataSet table named T through an
 * OleDbDataAdapter. The isSQLServer flag chooses between date literals in the SQL text and
 * positional Date parameters. GetRepeatsLeft uses its own column list, keeps the latest dispensing
 * of each original script and maps the rows through LotsRepeatManager.PopRepeat. Errors are logged
 * and swallowed, so callers get an empty table, a null row or an empty manager rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using System.Data.OleDb;
using System.Data;
using Common;

namespace LotsService.Manager
{
    public class LotsScriptManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// {0} is the schema prefix. A drug without a MasterDrugID gets a code of "Z" plus its
        /// DrugID, e.g. DrugID 42 becomes "Z42". SSTATUS is X for deleted, O for phoned or owing, D
        /// for deferred, otherwise A. SDISPNO is the number already dispensed, e.g. 5 total with 2
        /// left gives 3.
        /// </summary>
        private static String selectStatement = @" 
SELECT case when {0}Drug.MasterDrugID is null or {0}Drug.MasterDrugID = 0 
	then 'Z' + convert(varchar, {0}Script.DrugID) 
	else convert(varchar, {0}Drug.MasterDrugID) end SDRUGCODE
, {0}Script.OriginalDrugName as SDRUGDESC
, {0}Drug.GenericName as SALTDESC
, {0}Script.TranslatedInstructions as SSIGS
, {0}Script.ScriptNumber SRXNO
, case when CHARINDEX( '*DELETED', {0}Script.Instructions)  > 0 then 'X' 
    when Phoned = -1 or DrugsOwing > 0 then 'O' when Deferred = -1 then 'D' 
    else 'A' end SSTATUS
, DateDispensed SDISPDATE
, {0}Script.Quantity SQTY
, {0}Script.PersonID SPATNO
, {0}Script.DrugsOwing DRUGSOWING
, {0}Script.ScriptNumber SORIGRXNO
, {0}Script.RepeatsTotal SMAXDISP
, ({0}Script.RepeatsTotal - {0}Script.RepeatsLeft) SDISPNO
, {0}MultiDrug.CPINumber AS AUSTR
, SUBSTRING({0}Barcode.Barcode, PATINDEX('%[^0]%', {0}Barcode.Barcode+'.'), LEN({0}Barcode.Barcode)) as BARCODE
, {0}DrugStrength.Strength as Strength
, 0 PACKSIZE
, '' FORM
, {0}Drug.Schedule SCHEDULE
, {0}Script.DatePrescribed SRXDATE
, {0}Script.ExpiryDate
FROM (({0}Script LEFT JOIN {0}Drug ON {0}Script.DrugID = {0}Drug.DrugID) LEFT JOIN {0}MultiDrug ON 
{0}Script.MultiDrugID = {0}MultiDrug.MultiDrugID) left join {0}Barcode on {0}Drug.DrugID = {0}Barcode.StockID
left join {0}DrugStrength on {0}Drug.MasterDrugID = {0}DrugStrength.MasterDrugID ";

        /// <summary>
        /// select all scripts dispensed in the lastMaxDays for the patient patNum
        /// </summary>
        public static DataTable LoadScripts(OleDbConnection lotsconn, long patNum, int lastMaxDays, bool isSQLServer, bool newLots = false)
        {
            // newLots switches every table reference to a schema-qualified name. The prefix fills
            // each {0} in selectStatement and the {2} or {3} slot of the WHERE clause appended
            // later.
            string pre = "";
            if (newLots) {
                pre = "practicare.";
            }
            // The column list and joins are completed here first. They are then passed whole as
            // argument {0} of the WHERE format, and their contents are not parsed again.
            string stmt = String.Format(selectStatement, pre);
            // Starts as an empty table with no columns, and is what the caller receives if
            // anything below throws.
            DataTable r = new DataTable();
            try
            {
                string query = "";
                OleDbCommand sqlcom = lotsconn.CreateCommand();
                

                // SQL Server gets the cutoff date as a literal; other providers bind it as a Date
                // parameter.
                if (isSQLServer)
                {
                    // Scripts dispensed strictly after today minus lastMaxDays, e.g. 30 days
                    // before 2024-05-31 gives '2024-05-01'. The time of day is dropped.
                    query = string.Format("{0} where {3}script.PersonID = {1} and DateDispensed > '{2}' order by ScriptID", stmt, patNum, DateTime.Now.AddDays(lastMaxDays * -1).ToString("yyyy-MM-dd"), pre);
                    sqlcom.CommandText = query;
                }
                else
                {
                    // Only the patient number goes into the text here. The cutoff is the single ?
                    // that is bound below.
                    query = string.Format("{0} where {2}script.PersonID = {1} and DateDispensed > ? order by ScriptID", stmt, patNum, pre);
                    sqlcom.CommandText = query;

                    // OLE DB matches ? markers by position, so the empty parameter name has no
                    // effect. This value keeps the current time of day, unlike the date-only
                    // literal in the SQL Server branch.
                    sqlcom.Parameters.Add("", OleDbType.Date).Value = DateTime.Now.AddDays(lastMaxDays * -1);
                }

                OleDbDataAdapter da = new OleDbDataAdapter(sqlcom);
                DataSet dataset;
                dataset = new DataSet();
                // Fill creates table T from the result's columns even when no rows match, so r
                // then has a schema but no rows.
                da.Fill(dataset, "T");
                r = dataset.Tables["T"];
            }
            catch (System.Exception e)
            {
                // The exception is only logged. r stays the empty table from above, so a failed
                // query and a query with no matches both look like zero rows to the caller.
                logger.Error(e);
            }

            return r;
        }

        /// <summary>
        /// select all scripts numbered from lastScriptNum onwards
        /// </summary>
        public static DataTable LoadScripts(OleDbConnection lotsconn, long lastScriptNum, bool newLots = false)
        {
            string pre = "";
            if (newLots)
            {
                pre = "practicare.";
            }
            string stmt = String.Format(selectStatement, pre);
            DataTable r = new DataTable();
            try
            {
                // Includes lastScriptNum itself because of >=.
                String query = String.Format(@"{0} where {2}script.ScriptNumber >= {1} order by ScriptID", stmt, lastScriptNum, pre);

                OleDbCommand sqlcom = lotsconn.CreateCommand();
                sqlcom.CommandText = query;
                OleDbDataAdapter da = new OleDbDataAdapter(sqlcom);
                DataSet dataset;
                dataset = new DataSet();
                da.Fill(dataset, "T");
                r = dataset.Tables["T"];
            }
            catch (System.Exception e)
            {
                // As in the other loaders, the error is logged and an empty table is returned in
                // place of an exception.
                logger.Error(e);
            }

            return r;
        }

        /// <summary>
        /// select all scripts dispensed in the date range
        /// </summary>
        public static DataTable LoadScripts(OleDbConnection lotsconn, DateTime fromDate, DateTime toDate, bool isSQLServer, bool newLots = false)
        {
            string pre = "";
            if (newLots)
            {
                pre = "practicare.";
            }
            string stmt = String.Format(selectStatement, pre);
            DataTable r = new DataTable();
            try
            {
                string query = "";
                OleDbCommand sqlcom = lotsconn.CreateCommand();
                // Example: a fromDate on the 1st and a toDate on the 3rd return scripts dispensed
                // on the 1st and the 2nd. To include a whole final day, toDate must be the day
                // after it.
                if (isSQLServer)
                {
                    // fromDate is inclusive and toDate exclusive, and both are compared at
                    // whole-day precision.
                    query = string.Format("{0} where DateDispensed >= '{1}' and DateDispensed < '{2}' order by ScriptID", stmt, fromDate.ToString("yyyy-MM-dd"), toDate.ToString("yyyy-MM-dd"));
                    sqlcom.CommandText = query;
                }
                else
                {
                    // Both bounds are positional ? markers here, with fromDate bound first.
                    query = string.Format("{0} where DateDispensed >= ? and DateDispensed < ? order by ScriptID", stmt);
                    sqlcom.CommandText = query;

                    // These are added in the same order as the ? markers. Swapping the two lines
                    // would reverse the range and match nothing. The DateTime values are bound as
                    // given, so their time of day takes part in the comparison.
                    sqlcom.Parameters.Add("fromDate", OleDbType.Date).Value = fromDate;
                    sqlcom.Parameters.Add("toDate", OleDbType.Date).Value = toDate;
                }

                OleDbDataAdapter da = new OleDbDataAdapter(sqlcom);
                DataSet dataset;
                dataset = new DataSet();
                da.Fill(dataset, "T");
                r = dataset.Tables["T"];
            }
            catch (System.Exception e)
            {
                logger.Error(e);
            }

            return r;
        }

        /// <summary>
        /// select all scripts dispensed in the date range
        /// </summary>
        public static DataTable LoadScripts(OleDbConnection lotsconn, long[] patIds, DateTime fromDate, DateTime toDate, bool isSQLServer, bool newLots = false)
        {
            string pre = "";
            if (newLots)
            {
                pre = "practicare.";
            }
            string stmt = String.Format(selectStatement, pre);
            DataTable r = new DataTable();
            try
            {
                string query = "";
                OleDbCommand sqlcom = lotsconn.CreateCommand();
                // The patient filter is applied in both branches. An empty patIds list would give
                // "in ()", which is not valid SQL.
                string patIdStr = string.Join(",", patIds);
                // The ids are written into the text in both branches, and only the dates differ
                // between literal and parameter. Example: ids 7 and 12 give "in (7,12)".
                if (isSQLServer)
                {
                    query = string.Format("{0} where DateDispensed >= '{1}' and DateDispensed < '{2}' and Script.PersonID in ({3}) order by ScriptID", stmt, fromDate.ToString("yyyy-MM-dd"), toDate.ToString("yyyy-MM-dd"), patIdStr);
                    sqlcom.CommandText = query;
                }
                else
                {
                    query = string.Format("{0} where DateDispensed >= ? and DateDispensed < ? and Script.PersonID in ({1}) order by ScriptID", stmt, patIdStr);
                    sqlcom.CommandText = query;

                    // Positional again: the first ? is fromDate and the second is toDate.
                    sqlcom.Parameters.Add("fromDate", OleDbType.Date).Value = fromDate;
                    sqlcom.Parameters.Add("toDate", OleDbType.Date).Value = toDate;
                }

                OleDbDataAdapter da = new OleDbDataAdapter(sqlcom);
                DataSet dataset;
                dataset = new DataSet();
                da.Fill(dataset, "T");
                r = dataset.Tables["T"];
            }
            catch (System.Exception e)
            {
                logger.Error(e);
            }

            return r;
        }

        /// <summary>
        /// select the script with the number scriptNum
        /// </summary>
        public static DataRow GetScript(OleDbConnection lotsconn, long scriptNum, bool newLots = false)
        {
            string pre = "";
            if (newLots)
            {
                pre = "practicare.";
            }
            string stmt = String.Format(selectStatement, pre);
            // Stays null when no row matches or the query fails, so callers must check for null.
            DataRow r = null;
            try
            {
                // ScriptNumber is not unique after the Barcode join, so only the first matching
                // row is returned.
                String query = string.Format("{0} where {2}script.ScriptNumber = {1} ", stmt, scriptNum, pre);

                OleDbCommand sqlcom = lotsconn.CreateCommand();
                sqlcom.CommandText = query;
                OleDbDataAdapter da = new OleDbDataAdapter(sqlcom);
                DataSet dataset;
                dataset = new DataSet();
                da.Fill(dataset, "T");
                DataTable rows;
                rows = dataset.Tables["T"];
                // Any further rows for the same number are dropped.
                if (rows.Rows.Count > 0)
                {
                    r = rows.Rows[0];
                }
            }
            catch (System.Exception e)
            {
                logger.Error(e);
            }

            return r;
        }


        /// <summary>
        /// Returns one repeat for each original script among scriptNums: the most recently
        /// dispensed one. Deleted scripts (X) are skipped. A null or empty list returns an empty
        /// manager without querying.
        /// </summary>
        public static LotsRepeatManager GetRepeatsLeft(OleDbConnection lotsconn, long patNum, List<long> scriptNums, bool newLots = false)
        {
            logger.Info("Start get repeat left");
            string pre = "";
            if (newLots)
            {
                pre = "practicare.";
            }
            // Created before the early return, so a null or empty list still gives a usable, empty
            // manager.
            LotsRepeatManager repeats = new LotsRepeatManager();
            if (scriptNums == null || scriptNums.Count == 0)
                return repeats;
            DataTable r = new DataTable();
            try
            {
                // This column list differs from selectStatement. Status O comes only from Phoned,
                // not from DrugsOwing. SMAXDISP adds one for a deferred script, e.g. RepeatsTotal
                // 3 gives 4. There is no Barcode join and no DRUGSOWING column.
                String strSQL = @" 
SELECT case when {0}Drug.MasterDrugID is null or {0}Drug.MasterDrugID = 0 
	then 'Z' + convert(varchar, {0}Script.DrugID) 
	else convert(varchar, {0}Drug.MasterDrugID) end SDRUGCODE
, {0}Script.OriginalDrugName as SDRUGDESC
, {0}Drug.GenericName as SALTDESC
, {0}Script.TranslatedInstructions as SSIGS
, {0}Script.ScriptNumber SRXNO
, case when CHARINDEX( '*DELETED', {0}Script.Instructions)  > 0 then 'X' 
    when Phoned = -1 then 'O' when Deferred = -1 then 'D' 
    else 'A' end SSTATUS
, DateDispensed SDISPDATE
, {0}Script.Quantity SQTY
, {0}Script.PersonID SPATNO
, {0}Script.ScriptNumber SORIGRXNO
, case when Deferred = -1 then {0}Script.RepeatsTotal + 1 
    else {0}Script.RepeatsTotal end SMAXDISP
, ({0}Script.RepeatsTotal - {0}Script.RepeatsLeft) SDISPNO
, {0}MultiDrug.CPINumber AS AUSTR
, {0}DrugStrength.Strength as Strength
, 0 PACKSIZE
, '' FORM
, {0}Drug.Schedule SCHEDULE
, {0}Script.DatePrescribed SRXDATE
, {0}Script.ExpiryDate
FROM (({0}Script LEFT JOIN {0}Drug ON {0}Script.DrugID = {0}Drug.DrugID) LEFT JOIN {0}MultiDrug ON 
{0}Script.MultiDrugID = {0}MultiDrug.MultiDrugID) 
left join {0}DrugStrength on {0}Drug.MasterDrugID = {0}DrugStrength.MasterDrugID ";
                // Fills the {0} placeholders with the prefix before the text is embedded as
                // argument {0} of the outer query.
                strSQL = string.Format(strSQL, pre);
                // row_number partitioned by OriginalScriptNo keeps only the latest DateDispensed
                // of each original script (t = 1). Only the scripts in the given list are
                // considered.
                String query = string.Format(@"{0} where {2}script.ScriptNumber in (select ScriptNumber 
FROM (select ScriptNumber,row_number() over(partition by OriginalScriptNo order by DateDispensed desc) t  from {2}Script WHERE ScriptNumber IN({1})) a
WHERE t = 1)", 
                    strSQL, string.Join(",", scriptNums), pre);

                // Example: scripts 100 and 105 share OriginalScriptNo 100, and 105 was dispensed
                // later, so only 105 is returned. Ranking covers only the numbers passed in, so an
                // earlier dispensing left out of the list cannot win.
                OleDbCommand sqlcom = lotsconn.CreateCommand();
                sqlcom.CommandText = query;
                OleDbDataAdapter da = new OleDbDataAdapter(sqlcom);
                DataSet dataset;
                dataset = new DataSet();
                da.Fill(dataset, "T");
                r = dataset.Tables["T"];
            }
            catch (System.Exception e)
            {
                logger.Error(e);
            }
            
            // After an error r is empty, so the manager is returned with no repeats.
            if (r != null && r.Rows.Count > 0)
            {
                // Each row is mapped on its own. The query has no ORDER BY, so the Repeats list
                // follows whatever order the database returns.
                foreach (DataRow row in r.Rows)
                {
                    // Deleted rows are filtered here rather than in SQL, so they still take part
                    // in the row_number ranking. If the latest dispensing of an original is
                    // deleted, that original gives no repeat at all.
                    if (CommUtils.ToZ(row, "SSTATUS") != "X")
                    {
                        Repeat rep = repeats.PopRepeat(row);
                        logger.Info(String.Format("Pop repeat RepeatCode {0}, RepeatsLeft {1}, ScriptNumber {2}", rep.RepeatCode, rep.RepeatsLeft, rep.ScriptNumber));
                        repeats.Repeats.Add(rep);
                    }
                }
            }

            return repeats;
        }







        /// <summary>
        /// {1} is the patient number placed directly into the text; ? is the dispensed cutoff.
        /// Every non-blank, non-"0" barcode for the drug is trimmed of leading zeros and joined
        /// with '-', e.g. "0012" and "34" give "12-34". STUFF removes the leading dash, so each
        /// script stays on a single row.
        /// </summary>
        private static string selectDispenseWorksSyncStatement = @"
            SELECT 
              case when {0}Drug.MasterDrugID is null or {0}Drug.MasterDrugID = 0 
	            then 'Z' + convert(varchar, {0}Script.DrugID) 
	            else convert(varchar, {0}Drug.MasterDrugID) end SDRUGCODE
            , {0}Script.OriginalDrugName as SDRUGDESC
            , {0}Drug.GenericName as SALTDESC
            , {0}Script.TranslatedInstructions as SSIGS
            , {0}Script.ScriptNumber SRXNO
            , case when CHARINDEX( '*DELETED', {0}Script.Instructions)  > 0 then 'X' 
                when Phoned = -1 or DrugsOwing > 0 then 'O' when Deferred = -1 then 'D' 
                else 'A' end SSTATUS
            , DateDispensed SDISPDATE
            , {0}Script.Quantity SQTY
            , {0}Script.PersonID SPATNO
            , {0}Script.DrugsOwing DRUGSOWING
            , {0}Script.OriginalScriptNo SORIGRXNO
            , {0}Script.RepeatsTotal SMAXDISP
            , ({0}Script.RepeatsTotal - {0}Script.RepeatsLeft) SDISPNO
            , {0}MultiDrug.CPINumber AS AUSTR
            , STUFF((
                SELECT DISTINCT '-' + SUBSTRING(b.Barcode, PATINDEX('%[^0]%', b.Barcode + '.'), LEN(b.Barcode))
                FROM {0}Barcode b
                WHERE b.StockID = {0}Drug.DrugID
                  AND b.Barcode IS NOT NULL
                  AND LTRIM(RTRIM(b.Barcode)) <> ''
                  AND LTRIM(RTRIM(b.Barcode)) <> '0'
                FOR XML PATH(''), TYPE
              ).value('.', 'varchar(max)'), 1, 1, '') AS BARCODE
            , {0}DrugStrength.Strength as Strength
            , 0 PACKSIZE
            , '' FORM
            , {0}Drug.Schedule SCHEDULE
            , {0}Script.DatePrescribed SRXDATE
            , {0}Script.ExpiryDate
            FROM (
                SELECT *
                FROM {0}Script
                WHERE PersonID = {1}
                  AND DateDispensed > ?
            ) {0}Script
            LEFT JOIN {0}Drug ON {0}Script.DrugID = {0}Drug.DrugID
            LEFT JOIN {0}MultiDrug ON {0}Script.MultiDrugID = {0}MultiDrug.MultiDrugID
            LEFT JOIN {0}DrugStrength ON {0}Drug.MasterDrugID = {0}DrugStrength.MasterDrugID
            ORDER BY {0}Script.ScriptID ";

        /// <summary>
        /// Uses the same columns as selectStatement, except that SORIGRXNO comes from
        /// OriginalScriptNo and all barcodes are folded into one value, so each script gives at
        /// most one row. The patient and date filter sits in a derived table, so the drug,
        /// multi-drug and strength joins start from that patient's recent scripts only.
        /// </summary>
        public static DataTable LoadDispenseWorksSyncScripts(OleDbConnection dwconn, long patNum, int lastMaxDays)
        {
            // No schema prefix is applied, unlike the other loaders.
            string statement = string.Format(selectDispenseWorksSyncStatement, string.Empty, patNum);

            DataTable r = new DataTable();
            try
            {
                OleDbCommand sqlcom = dwconn.CreateCommand();
                sqlcom.CommandText = statement;

                // Binds the only ? in the statement, inside the derived table, because patNum is
                // already in the text. Example: lastMaxDays 30 gives now minus 30 days with the
                // time of day kept, and only scripts dispensed after that moment are returned.
                sqlcom.Parameters.Add("DateDispensed", OleDbType.Date).Value = DateTime.Now.AddDays(lastMaxDays * -1);

                OleDbDataAdapter da = new OleDbDataAdapter(sqlcom);
                DataSet dataset;
                dataset = new DataSet();
                da.Fill(dataset, "T");
                r = dataset.Tables["T"];
            }
            catch (System.Exception e)
            {
                // Logged and swallowed like the other loaders, so the empty table created above is
                // returned.
                logger.Error(e);
            }

            return r;
        }

    }
}
