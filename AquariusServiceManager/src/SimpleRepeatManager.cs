/*
 * Maps one dispensed-script row of the Aquarius data into a Repeat, reading every cell through
 * CommUtils, so a missing column or DBNull yields "", 0 or DateTime.MinValue instead of an
 * exception.
 */
using System.Data;
using Common;

namespace AquariusService.Manager
{
    public class SimpleRepeatManager : RepeatManager
    {
        /// <summary>
        /// Numeric text is parsed loosely: SQTY "28.5" gives 28.5, while SDISPNO "2.7" gives 2
        /// through the double fallback of ToI.
        /// </summary>
        internal Repeat PopRepeat(DataRow row)
        {
            return new Repeat
            {
                ScriptNumber = CommUtils.ToI(row, "SRXNO"),
                DateDispensed = CommUtils.ToDT(row, "SDISPDATE"),
                DrugCode = CommUtils.ToZ(row, "SDRUGCODE"),
                DrugName = CommUtils.ToZ(row, "SDRUGDESC"),
                AltName = CommUtils.ToZ(row, "SALTDESC"),
                Qty = CommUtils.ToDouble(row, "SQTY"),
                RepeatScriptNumber = 0,
                MaxDispense = CommUtils.ToI(row, "SMAXDISP"),
                RepeatCounter = CommUtils.ToI(row, "SDISPNO"),
                ScriptType = "",
                OriginalScriptNumber = CommUtils.ToZ(row, "SORIGRXNO"),
                ScriptStatus = CommUtils.ToZ(row, "SSTATUS"),
                // Aquarius rows carry no SRXDATE, so the dispense date stands for the script date
                // when expiry is measured.
                DateScripted = CommUtils.ToDT(row, "SDISPDATE"),
            };
        }
    }
}
