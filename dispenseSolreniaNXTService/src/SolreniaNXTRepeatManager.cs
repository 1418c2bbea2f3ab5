/*
 * Converts a FREDNXT_SCRIPT record into the Repeat type used through RepeatManager.
 */
using dispenseSolreniaNXTService.Models;
using NorviDor.Data.DomainModels;
using Common;
using NLog;

namespace dispenseSolreniaNXTService
{
    public class SolreniaNXTRepeatManager : RepeatManager
    {
        /// <summary>
        /// Copies script fields into a new Repeat. RepeatScriptNumber always starts at 0,
        /// MaxDispense is the Repeats count converted to double, and DateScripted takes the
        /// script's ModifiedDateTime.
        /// </summary>
        internal Repeat PopRepeat(FREDNXT_SCRIPT script)
        {
            Repeat r = new Repeat();
            r.ScriptNumber = script.ScriptNumber;
            r.DateDispensed = script.DispenseDate;
            r.DrugCode = script.DrugCode;
            r.DrugName = script.Description;
            r.AltName = script.AlternateDescription;
            r.Barcode = script.Barcode;
            r.Qty = script.Quantity;
            r.RepeatScriptNumber = 0;
            r.MaxDispense = (double)script.Repeats;
            r.RepeatCounter = script.RepeatNumber;
            r.ScriptType = script.ScriptType;
            r.OriginalScriptNumber = script.OriginalScriptNumber;
            r.ScriptStatus = script.ScriptStatus;
            r.DateScripted = script.ModifiedDateTime;
            return r;
        }
    }
}
