/*
 * Reads prescription scripts from the Aquarius service through AquariusHelper and turns each
 * script and its drug into one row of a DataTable whose columns are set by populateColumns. Each
 * public loader builds a fresh table, gets script ids, fetches each script and then its drug, and
 * passes a pair to addToDataRow only when both were found. Errors are logged and not thrown, so
 * callers get whatever rows were added before the failure, possibly none. GetScript reuses this
 * path for one script, and GetRepeatsLeft builds a repeat manager from that row.
 */
using AquariusService.Models;
using Common;
using NLog;
using System;
using System.Data;
using System.Linq;

namespace AquariusService.Manager
{
    public class SimpleScriptManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        

        /// <summary>
        /// Returns scripts listed from fromDate onward for one patient, or for all patients when
        /// patNum is -1. The patient match compares the script's PatientId text with patNum's
        /// decimal string, so 42 matches "42" only.
        /// </summary>
        public static DataTable LoadScripts(long patNum, DateTime fromDate, DateTime? toDate)
        {
            DataTable tb = new DataTable();
            populateColumns(tb);
            try
            {
                Scripts scriptIds = AquariusHelper.LoadScripts(fromDate);
                
                foreach (string scriptId in scriptIds.Scripts)
                {
                    ScriptInfo script = AquariusHelper.GetScript(scriptId);
                    if ((script != null) && 
                        ((patNum == -1) || (script.PatientId.Equals(patNum.ToString()))))
                    {
                        // The upper bound is exclusive: a script dispensed exactly at toDate is
                        // skipped, and a null toDate keeps every script.
                        if (toDate != null && script.DispensedDate >= toDate)
                        {
                            continue;
                        }
                        DrugInfo drug = AquariusHelper.GetDrug(script.DrugId);
                        // A script whose drug lookup returns null is dropped and is not added with
                        // blank drug fields.
                        if (drug != null)
                        {
                            addToDataRow(tb, script, drug);
                        }
                    }
                }          
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
          
            return tb;

        }

        /// <summary>
        /// Returns the scripts that the service lists after the given script number, each built
        /// into a row in the same way as the date-based overload.
        /// </summary>
        public static DataTable LoadScripts(long lastScriptNum)
        {
            DataTable tb = new DataTable();
            populateColumns(tb);
            try
            {
                //We need to convert a Open Dental Script number that has a prefix of a branchID into the native Aquarius format
                string lastScriptNumber = ScriptInfo.ConvertToScriptNumber(lastScriptNum);
                // When the conversion yields an empty string, no lookup is made and the empty
                // table is returned.
                if (lastScriptNumber != string.Empty)
                {
                    Scripts scriptIds = AquariusHelper.GetScriptAfter(lastScriptNumber);

                    foreach (string scriptId in scriptIds.Scripts)
                    {
                        ScriptInfo script = AquariusHelper.GetScript(scriptId);
                        if (script != null)
                        {
                            DrugInfo drug = AquariusHelper.GetDrug(script.DrugId);
                            if (drug != null)
                            {
                                addToDataRow(tb, script, drug);
                            }
                        }
                    }
                }  

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return tb;

        }

        /// <summary>
        /// Appends one row, so the table's columns must already exist from populateColumns or the
        /// name-based assignments below throw.
        /// </summary>
        private static void addToDataRow(DataTable tb,ScriptInfo script, DrugInfo drug)
        {
            // The drug code is "Z" plus the script's drug id when Scode is empty or starts with
            // "you" in any letter case, so DrugId 45 gives "Z45". Otherwise it is Scode with an
            // "AQ" prefix, so "123" gives "AQ123".
            DataRow dr = tb.NewRow();

            //Fix up the drug reference
            if (string.IsNullOrEmpty(drug.Scode))
                dr["SDRUGCODE"] = string.Format("Z{0}", script.DrugId);    // no SCode so add a Z at the front and map later
            else if (drug.Scode.ToLower().StartsWith("you"))
                dr["SDRUGCODE"] = string.Format("Z{0}", script.DrugId);
            else
                dr["SDRUGCODE"] = string.Format("AQ{0}", drug.Scode);
            dr["SDRUGDESC"] = script.DrugName;
            dr["SALTDESC"] = drug.GenericDescription;
            dr["SSIGS"] = script.Instructions;
            dr["SRXNO"] = script.GetScriptNumber();
            // The flags are checked in order, so a deleted script is "X" even if it is also owing
            // or non-supply, and "A" is used only when no flag is set.
            if (script.Deleted)
                dr["SSTATUS"] = "X";
            else if (script.Owing)
                dr["SSTATUS"] = "O";
            else if (script.NonSupply)
                dr["SSTATUS"] = "D";
            else
                dr["SSTATUS"] = "A";

            // Date has to be compatible with SQL date format not client display.
            dr["SDISPDATE"] = script.DispensedDate;
            dr["SQTY"] = script.Quantity;
            dr["SPATNO"] = script.PatientId;

            // SRXNO holds the number from GetScriptNumber, while this column keeps the script's
            // own Id.
            dr["SORIGRXNO"] = script.Id;

            dr["SMAXDISP"] = script.Repeats;
            dr["SDISPNO"] = script.Supplied;

            // not used
            dr["AUSTR"] = string.Empty;

            //Fillup the Barcode information from the Drug
            dr["BARCODE"] = drug.GetBarcodeList();

            dr["STRENGTH"] = drug.Strength;
            dr["PACKSIZE"] = drug.PackSize;
            dr["FORM"] = drug.Form;
            dr["SCHEDULE"] = drug.Schedule;

            tb.Rows.Add(dr);
           
        }

        /// <summary>
        /// Adds 18 columns in a fixed order. A column created from a name alone is string typed, so
        /// every value assigned in addToDataRow is stored as a string.
        /// </summary>
        private static void populateColumns(DataTable tb)
        {
            string[] cols = { "SDRUGCODE", "SDRUGDESC", "SALTDESC", "SSIGS", "SRXNO", "SSTATUS", "SDISPDATE", "SQTY",
                                "SPATNO", "SORIGRXNO", "SMAXDISP", "SDISPNO", "AUSTR", "BARCODE","STRENGTH","PACKSIZE","FORM","SCHEDULE" };
            foreach (string c in cols)
            {
                tb.Columns.Add(new DataColumn(c));
            }
        }

        /// <summary>
        /// Fetches one script through the same conversion and row-building steps. Returns null when
        /// the number does not convert, the script or its drug is missing, or an error was logged.
        /// </summary>
        public static DataRow GetScript(long scriptNum)
        {
            DataTable tb = new DataTable();
            populateColumns(tb);
            try
            {
                string lastScriptNumber = ScriptInfo.ConvertToScriptNumber(scriptNum);

                if (lastScriptNumber != string.Empty)
                {
                    ScriptInfo script = AquariusHelper.GetScript(lastScriptNumber);
                    if (script != null)
                    {
                        DrugInfo drug = AquariusHelper.GetDrug(script.DrugId);
                        if (drug != null)
                        {
                            addToDataRow(tb, script, drug);
                        }
                    }
                }  

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            if (tb.Rows.Count > 0)
                return tb.Rows[0];
            else
                return null;

        }

        /// <summary>
        /// Returns a manager with at most one repeat, taken from the script's row by PopRepeat. A
        /// script that is missing or marked deleted ("X") gives a manager with no repeats.
        /// </summary>
        public static RepeatManager GetRepeatsLeft(long patNum, long scriptNum)
        {
            SimpleRepeatManager rm = new SimpleRepeatManager();
            DataRow dr = GetScript(scriptNum);
            if ((dr != null) && (CommUtils.ToZ(dr, "SSTATUS") != "X"))
            {
                Repeat r = rm.PopRepeat(dr);
                rm.Repeats.Add(r);
            }
            return rm;
        }
    }
}
