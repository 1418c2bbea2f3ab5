/*
 * Builds a RepeatManager holding the remaining repeats for a patient's script, using the script
 * web service through ZScriptManager. PopRepeat maps one script row onto a Repeat object, and
 * GetRepeatsLeft chooses which rows to map.
 */
using Common;
using System.Data;

namespace ZService.Manager
{
    public class ZRepeatManager : RepeatManager
    {
        /// <summary>
        /// Copies one script row's columns into a Repeat. RepeatScriptNumber is always set to 0 and
        /// ScriptType to an empty string; neither is read from the row.
        /// </summary>
        internal Repeat PopRepeat(DataRow row)
        {
            Repeat repeat = new Repeat();
            repeat.ScriptNumber = CommUtils.ToI(row, "SRXNO");

            repeat.DateDispensed = CommUtils.ToDT(row, "SDISPDATE");
            repeat.DrugCode = CommUtils.ToZ(row, "SDRUGCODE");
            repeat.DrugName = CommUtils.ToZ(row, "SDRUGDESC");
            repeat.AltName = CommUtils.ToZ(row, "SALTDESC");
            repeat.Qty = CommUtils.ToDouble(row, "SQTY");
            repeat.RepeatScriptNumber = 0;
            repeat.MaxDispense = CommUtils.ToI(row, "SMAXDISP");

            repeat.RepeatCounter = CommUtils.ToI(row, "SDISPNO");
            repeat.ScriptType = "";
            repeat.OriginalScriptNumber = CommUtils.ToZ(row, "SORIGRXNO");
            repeat.ScriptStatus = CommUtils.ToZ(row, "SSTATUS");
            repeat.DateScripted = CommUtils.ToDT(row, "SRXDATE");
            return repeat;
        }
        /// <summary>
        /// A scriptNumber below 0 skips all lookups and returns a manager with no repeats added.
        /// </summary>
        public static RepeatManager GetRepeatsLeft(string serviceURL, string token, long patNum, long scriptNumber)
        {
            ZRepeatManager man = new ZRepeatManager();
            if (scriptNumber > -1)
            {
                // Repeats are matched by drug code, so every live script of that patient and drug
                // is included, not only the one named; as on the database path, repeat-filled and
                // Reg24 scripts are left out.
                var script = ZScriptManager.GetScript(serviceURL, token, scriptNumber);
                string drugCode = CommUtils.ToZ(script, "SDRUGCODE");

                DataTable tb = ZScriptManager.GetScriptByDrugCode(serviceURL, token, patNum, drugCode);
                if (tb != null && tb.Rows.Count > 0)
                {
                    foreach (DataRow row in tb.Rows)
                    {
                        // A row is skipped only when the flag text equals bool.TrueString ("True")
                        // exactly, so any other text keeps the row.
                        if (CommUtils.ToZ(row, "IsRepeatFilled") == bool.TrueString || CommUtils.ToZ(row, "IsReg24") == bool.TrueString) continue;
                        Repeat rpt = man.PopRepeat(row);
                        man.Repeats.Add(rpt);
                    }
                }
            }
            return man;
        }
    }
}
