/*
 * Describes one script record and derives from its fields whether it is valid, how many repeats
 * remain, a display label, whether it has expired and whether it is owing. A record is valid only
 * when ScriptNumber is positive. The constructor sets ScriptNumber to -1, so a fresh instance is
 * invalid and every derived member returns its empty, zero or false result.
 */
using System;

namespace Common
{
    public class Repeat
    {
        public long ScriptNumber { get; set; }
        public int ScriptCode { get; set; }
        public string RepeatCode { get; set; }
        public int RepeatScriptNumber { get; set; }
        public DateTime DateDispensed { get; set; }
        public DateTime DateScripted { get; set; }
        public int PatientNumber { get; set; }
        public string DrugCode { get; set; }
        public string GenericCode { get; set; }
        public string DrugName { get; set; }
        public string AltName { get; set; }
        public string Barcode { get; set; }
        public double Qty { get; set; }
        public double MaxDispense { get; set; }
        public int RepeatCounter { get; set; }
        public string OriginalScriptNumber { get; set; }
        public string ScriptStatus { get; set; }
        public string ScriptType { get; set; }
        public bool Skip { get; set; }
        public bool IsMedChart { get; set; }
        public string DrugCodeStr { get; set; }

        public Repeat()
        {
            ScriptNumber = -1;
            DrugCode = "";
            Barcode = "";
        }
        public bool IsValid
        {
            get
            {
                return (ScriptNumber > 0);
            }
        }
        /// <summary>
        /// Remaining repeats are MaxDispense minus RepeatCounter, truncated to int and floored at
        /// zero; e.g. MaxDispense 5 and counter 2 give 3, while counter 7 gives 0.
        /// </summary>
        public int RepeatsLeft
        {
            get
            {
                int countRep = 0;
                if (IsValid)
                {
                    countRep = (int)(MaxDispense - RepeatCounter);
                    if (countRep < 0)
                    {
                        countRep = 0;
                    }
                }
                return countRep;
            }
        }

        public string cuiDrugName
        {
            get
            {
                if (IsValid)
                {
                    // A label is produced only when RepeatScriptNumber is 0; a null AltName
                    // becomes blank, and all other records give an empty string.
                    if (RepeatScriptNumber == 0)
                    {
                        return string.Format("{0} - {1} ({2})", (AltName ?? "").ToLower(), this.DrugName, this.DrugCode); 
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// True when DateScripted falls before today's midnight minus the given months; e.g. month
        /// 12 on a record scripted 13 months ago gives true. Invalid records never count as
        /// expired.
        /// </summary>
        public bool HasExpired(int month)
        {
            if (!IsValid)
            {
                return false;
            }
            return DateScripted < DateTime.Now.Date.AddMonths(month * -1);
        }
        public bool IsOwing
        {
            get
            {
                // Exact, case-sensitive comparison with "O"; a null ScriptStatus throws
                // NullReferenceException.
                return ScriptStatus.Equals("O");
            }
        }
    }
}
