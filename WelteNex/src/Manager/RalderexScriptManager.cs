/*
 * Reads prescription records from the RXDATA table through the legacy data-access client and
 * returns them as a DataTable, a single DataRow or a RalderexScript. Each public lookup builds a
 * FindRecordsRequest with a key number and a key range, calls LegacyFindRecords, and passes each
 * record to populateScript. The DataTable variants then pass each script to addToDataRow, which
 * fills a table whose columns were first created by populateColumns; that order matters because
 * rows are written by column name. GetRepeatsLeft sits on top of GetRalderexScript and wraps the
 * script it finds in a repeat manager.
 */
using System;
using System.Data;
using Common;
using WelteNex.DataAccessApi;
using WelteNex.Models;
using NLog;

namespace WelteNex.Manager
{
    /// <summary>
    /// Static helpers that read RXDATA records through the data-access service and turn them into
    /// DataTables, single rows or RalderexScript objects. Every lookup logs and swallows
    /// exceptions, so a failed call looks the same as finding nothing.
    /// </summary>
    public class RalderexScriptManager
    {
        /// <summary>
        /// One static logger is shared by every method and every call, for error and debug output.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Looks up one patient's scripts over a date window using key 3, whose fields are
        /// cust_code, sale_date and seqnumb. The window starts lastMaxDays before now with seqnumb
        /// 0 and ends at today's date for the same cust_code; for example, lastMaxDays of 30 starts
        /// the range 30 days back, and 0 makes both ends today. Dates go out as day/month/year
        /// text, and the "/" in the format is the current culture's date separator.
        /// </summary>
        public static DataTable LoadScripts(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, long patNum, int lastMaxDays, int max)
        {
            var resultDt = new DataTable();
            populateColumns(resultDt);

            try
            {
                // get script
                var findRecordsRequest = new FindRecordsRequest
                {
                    Table = "RXDATA",
                    KeyNumber = 3,
                    MaximumCount = max,
                    BeginKeyFields = new[]
                                         {
                                             new Field { Name = "cust_code", Value = patNum.ToString() },
                                             new Field { Name = "sale_date", Value = DateTime.Now.AddDays(lastMaxDays*-1).ToString("dd/MM/yyyy") },
                                             new Field { Name = "seqnumb", Value = "0" }
                                         },
                    EndKeyFields = new[]
                                       {
                                           new Field { Name = "cust_code", Value = patNum.ToString() },
                                           new Field { Name = "sale_date", Value = DateTime.Now.ToString("dd/MM/yyyy") }
                                       }
                };

                var result = ralderexConn.LegacyFindRecords(findRecordsRequest);
                if (result.Records != null)
                {
                    foreach (var record in result.Records)
                    {
                        // Drops any returned record whose cust_code is not patNum, so only that
                        // patient's scripts reach the table even if the key range yields others.
                        if (record.ToInt("cust_code") != patNum)
                            continue;
                        var script = populateScript(ralderexConn, ralderexBusinessCode, record);
                        addToDataRow(resultDt, script);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return resultDt;
        }

        /// <summary>
        /// Reads forward on key 1 (seqnumb), starting at lastScriptNum with no end key, so up to
        /// max records are returned. It can be used to page through scripts by sequence number.
        /// </summary>
        public static DataTable LoadScripts(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, long lastScriptNum, int max)
        {
            var resultDt = new DataTable();
            populateColumns(resultDt);

            try
            {
                // get script
                var findRecordsRequest = new FindRecordsRequest
                {
                    Table = "RXDATA",
                    KeyNumber = 1,
                    MaximumCount = max,
                    BeginKeyFields = new[]
                                         {
                                             new Field { Name = "seqnumb", Value = lastScriptNum.ToString() }
                                         }
                };

                var result = ralderexConn.LegacyFindRecords(findRecordsRequest);
                if (result.Records != null)
                {
                    foreach (var record in result.Records)
                    {
                        var script = populateScript(ralderexConn, ralderexBusinessCode, record);
                        addToDataRow(resultDt, script);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return resultDt;
        }

        /// <summary>
        /// Lists scripts by sale date on key 2, up to max records.
        /// </summary>
        public static DataTable LoadScripts(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, DateTime fromDate, DateTime toDate, int max)
        {
            var resultDt = new DataTable();
            populateColumns(resultDt);

            try
            {
                // get script
                var findRecordsRequest = new FindRecordsRequest
                {
                    Table = "RXDATA",
                    KeyNumber = 2,
                    MaximumCount = max,
                    BeginKeyFields = new[]
                                         {
                                             new Field { Name = "sale_date", Value = fromDate.ToString("dd/MM/yyyy") }
                                         },
                    EndKeyFields = new[]
                                         {
                                             new Field { Name = "sale_date", Value = toDate.AddSeconds(-1).ToString("dd/MM/yyyy") }
                                         }
                };

                var result = ralderexConn.LegacyFindRecords(findRecordsRequest);
                if (result.Records != null)
                {
                    foreach (var record in result.Records)
                    {
                        var script = populateScript(ralderexConn, ralderexBusinessCode, record);
                        addToDataRow(resultDt, script);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return resultDt;
        }

        /// <summary>
        /// Returns the row for one seqnumb, or null. Null is returned when no record is found, when
        /// populateScript rejects the record, or when an error was logged. The returned row still
        /// belongs to the local table built here.
        /// </summary>
        public static DataRow GetScript(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, long scriptNum)
        {
            var resultDt = new DataTable();
            populateColumns(resultDt);

            try
            {
                // get script
                var findRecordsRequest = new FindRecordsRequest
                                             {
                                                 Table = "RXDATA",
                                                 KeyNumber = 1,
                                                 MaximumCount = 1,
                                                 BeginKeyFields = new[]
                                                                      {
                                                                          new Field
                                                                              {
                                                                                  Name = "seqnumb",
                                                                                  Value = scriptNum.ToString()
                                                                              }
                                                                      }
                                             };

                // Using the same key array for both ends limits the range to the single seqnumb
                // value, and MaximumCount caps the result at one record.
                findRecordsRequest.EndKeyFields = findRecordsRequest.BeginKeyFields;
                var result = ralderexConn.LegacyFindRecords(findRecordsRequest);
                if (result.Records != null)
                {
                    foreach (var record in result.Records)
                    {
                        var script = populateScript(ralderexConn, ralderexBusinessCode, record);
                        addToDataRow(resultDt, script);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return resultDt.Rows.Count > 0 ? resultDt.Rows[0] : null;
        }

        /// <summary>
        /// Works like GetScript but returns the RalderexScript itself rather than a table row. As
        /// populateScript describes, the result may be only partly filled.
        /// </summary>
        public static RalderexScript GetRalderexScript(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, long scriptNum)
        {
            RalderexScript script = null;

            try
            {
                // get script
                var findRecordsRequest = new FindRecordsRequest
                {
                    Table = "RXDATA",
                    KeyNumber = 1,
                    MaximumCount = 1,
                    BeginKeyFields = new[]
                                         {
                                             new Field
                                                 {
                                                     Name = "seqnumb",
                                                     Value = scriptNum.ToString()
                                                 }
                                         }
                };

                findRecordsRequest.EndKeyFields = findRecordsRequest.BeginKeyFields;
                var result = ralderexConn.LegacyFindRecords(findRecordsRequest);
                if (result.Records != null)
                {
                    foreach (var record in result.Records)
                    {
                        script = populateScript(ralderexConn, ralderexBusinessCode, record);
                        // Only the first record is converted; the break ends the loop after it.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return script;
        }

        /// <summary>
        /// A null script, from a rejected record, adds no row. Only ten columns are written.
        /// SDRUGDESC, SALTDESC, AUSTR, BARCODE, STRENGTH, PACKSIZE, FORM and SCHEDULE stay DBNull,
        /// and of the three direction lines only Direction1 reaches SSIGS.
        /// </summary>
        private static void addToDataRow(DataTable tb, RalderexScript script)
        {
            if (script == null)
                return;
            var row = tb.NewRow();
            // SDRUGCODE takes the trimmed prod_no value, not namekey2, which populateScript only
            // uses for the deferred check.
            row["SDRUGCODE"] = script.DrugCode;
            row["SSIGS"] = script.Direction1;
            // SRXNO holds seqnumb, the same value the key-1 lookups search on, so it can be passed
            // back to GetScript or GetRalderexScript.
            row["SRXNO"] = script.ScriptNumber;
            row["SSTATUS"] = script.Status;
            row["SDISPDATE"] = script.DateDispensed;
            row["SQTY"] = script.Qty;
            row["SPATNO"] = script.PatientId;
            row["SORIGRXNO"] = script.OriginalScriptNumber;
            row["SMAXDISP"] = script.NumOfRepeats;
            row["SDISPNO"] = script.DispenseNo;

            tb.Rows.Add(row);
        }

        /// <summary>
        /// A record with an empty status or namekey2 returns null and gives no row. If a conversion
        /// throws, the script is returned with only the fields set before the failure.
        /// </summary>
        private static RalderexScript populateScript(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, Record record)
        {
            // The object is created before the try block, so a conversion that throws still
            // returns what had been filled in up to that point.
            var script = new RalderexScript();

            logger.Debug("enter populateScript");

            try
            {
                var status = record.ToZ("status");
                if (status.Length == 0)
                    return null;
                
                var drugCode = record.ToZ("namekey2");
                if (drugCode.Length == 0)
                    return null;

                var notes_01 = record.ToZ("notes_01");
                var notes_02 = record.ToZ("notes_02");
                var notes_03 = record.ToZ("notes_03");
                var notes_05 = record.ToZ("notes_05");
                // scriptno is used only to derive OriginalScriptNumber together with the sale
                // date, and in the debug log.
                var scriptNumber = record.ToInt("scriptno");
                
                script.ScriptNumber = record.ToInt("seqnumb"); 
                script.DateDispensed = record.ToDateTime("sale_date");
                script.DateScripted = record.ToDateTime("tdate");
                script.PatientId = record.ToInt("cust_code");
                // OriginalScriptNumber reads DateDispensed, so it must be computed after sale_date
                // has been assigned.
                script.OriginalScriptNumber = mUtils.CalculateScriptNumber(script.DateDispensed, scriptNumber);
                script.DrugCode = record.ToZ("prod_no").Trim();
                script.GenericCode = mUtils.SetEmptyIfTooShort(record.ToZ("r_genr").Trim(), 1);
                script.Qty = record.ToDouble("qty1");
                script.DispenseNo = record.ToInt("qty2");
                script.NumOfRepeats = record.ToInt("qty3");
                // r_loct is read as a number and stored as its decimal text.
                script.FacilityCode = record.ToInt("r_loct").ToString();
                script.Direction1 = notes_01;
                script.Direction2 = notes_02;
                script.Direction3 = notes_03;

                // Status is known to be non-empty here, so taking its first character cannot
                // throw; any status starting with "X", such as "X" or "XA", marks the script
                // cancelled.
                if (status.Substring(0, 1) == "X")
                {
                    script.IsCancelled = true;
                }

                // A namekey2 starting with "D", for example "D123", marks the script deferred.
                if (drugCode.Substring(0, 1) == "D")
                {
                    script.IsDeferred = true;
                }

                // The length test guards the Substring call. A notes_05 of "abcY" (length 4,
                // fourth character "Y") sets IsOwing; "abc" is too short and is skipped.
                if (notes_05.Length > 3 && notes_05.Substring(3, 1) == "Y")
                {
                    script.IsOwing = true;
                }


                // The script is logged before notes_05, so the debug output shows the result ahead
                // of its raw flag source.
                logger.Debug(script.ToString());
                logger.Debug("notes_05=[{0}], scriptNo={1}", notes_05, scriptNumber);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return script;
        }

        /// <summary>
        /// Adds eighteen columns made with only a name, so each is a string column and every value
        /// written to it is held as text, dates and quantities included.
        /// </summary>
        private static void populateColumns(DataTable tb)
        {
            foreach (
                var col in
                    new[]
                        {
                            "SDRUGCODE", "SDRUGDESC", "SALTDESC", "SSIGS", "SRXNO", "SSTATUS", "SDISPDATE", "SQTY", 
                            "SPATNO", "SORIGRXNO", "SMAXDISP", "SDISPNO", "AUSTR", "BARCODE", "STRENGTH", "PACKSIZE", "FORM", "SCHEDULE"
                    })
            {
                tb.Columns.Add(new DataColumn(col));
            }
        }

        /// <summary>
        /// Always returns a manager. Its Repeats list stays empty when the script is not found or
        /// has status "X". patNum and ralderexBusinessCode take no part in the lookup.
        /// </summary>
        public static RalderexRepeatManager GetRepeatsLeft(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, long patNum, long scriptNum)
        {
            // The manager is created before the lookup, so it is returned even when nothing is
            // found.
            var mgr = new RalderexRepeatManager();

            var script = GetRalderexScript(ralderexConn, ralderexBusinessCode, scriptNum);
            if (script != null && script.Status != "X")
            {
                // At most one repeat, produced by PopRepeat from the fetched script, is added to
                // Repeats.
                var repeat = mgr.PopRepeat(script);
                mgr.Repeats.Add(repeat);
            }

            return mgr;
        }
    }
}
