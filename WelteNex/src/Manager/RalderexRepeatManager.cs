/*
 * RalderexRepeatManager, a RepeatManager, turns a RalderexScript into a new Repeat by copying the
 * script's identifiers, quantities, counters, status and drug details, then logs the drug code and
 * med-chart flag.
 */
using Common;
using WelteNex.Models;
using NLog;

namespace WelteNex.Manager
{
    public class RalderexRepeatManager : RepeatManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public Repeat PopRepeat(RalderexScript script)
        {
            var rpt = new Repeat();
            rpt.ScriptNumber = script.ScriptNumber;
            rpt.ScriptCode = script.ScriptCode;
            // Both dates are copied only when present; otherwise the Repeat keeps its default
            // value.
            if (script.DateDispensed.HasValue)
            {
                rpt.DateDispensed = script.DateDispensed.Value;
            }
            rpt.DrugCode = script.DrugCode;
            // When the script has no Drug, the name, alternate name and barcode stay at their
            // defaults.
            if (script.Drug != null)
            {
                rpt.DrugName = script.Drug.DrugName;
                rpt.AltName = script.Drug.AltName;
                rpt.Barcode = script.Drug.Barcode;
            }

            rpt.Qty = script.Qty;
            // RepeatScriptNumber is always 0. MaxDispense takes NumOfRepeats and RepeatCounter
            // takes DispenseNo.
            rpt.RepeatScriptNumber = 0;
            rpt.MaxDispense = script.NumOfRepeats;
            rpt.RepeatCounter = script.DispenseNo;
            rpt.ScriptType = script.Type;
            rpt.OriginalScriptNumber = script.OriginalScriptNumber;
            rpt.ScriptStatus = script.Status;
            rpt.IsMedChart = script.IsMedChart;
            if (script.DateScripted.HasValue)
            {
                rpt.DateScripted = script.DateScripted.Value;
            }
            logger.Info("PopRepeat DrugCode = " + rpt.DrugCode + " IsMedChart " + rpt.IsMedChart.ToString());
            return rpt;
        }
    }
}
