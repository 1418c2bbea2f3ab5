/*
 * Aggregates a list of Repeat records and answers questions across them: repeats remaining, which
 * record comes next or last, dispense and script dates, expiry, owing state and med-chart status.
 * Most queries share one filter that drops records flagged Skip, records with ScriptStatus "X"
 * and, where a month count is given, expired records. The selection methods return a new, invalid
 * Repeat instead of null when nothing matches, so callers test IsValid. Nothing in this class adds
 * to the list; it is reached through Repeats or from derived classes.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;

namespace Common
{
    public class RepeatManager
    {
        protected OleDbConnection conn;

        protected List<long> processedScriptNumbers = new List<long>();

        protected List<Repeat> repeats = new List<Repeat>();

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Sums RepeatsLeft over the records that pass the common filter; any such record with a
        /// null ScriptStatus throws.
        /// </summary>
        public int RepeatsLeft(int monthsToExpired)
        {
            return (from x in repeats where !x.Skip && !x.HasExpired(monthsToExpired) && !x.ScriptStatus.Equals("X") select x.RepeatsLeft).Sum();
        }

        public List<Repeat> Repeats
        {
            get
            {
                return repeats;
            }
        }

        public bool IsValid
        {
            get
            {
                return (repeats.Count > 0);
            }
        }


        /// <summary>
        /// Latest DateDispensed among records that are not skipped and not "X" or "D";
        /// DateTime.MinValue when none qualify. An exception in the loop is logged and the latest
        /// date found so far is returned.
        /// </summary>
        public DateTime DateDispensed
        {
            get
            {
                DateTime d = DateTime.MinValue;
                try
                {
                    foreach (Repeat m in repeats)
                    {
                        if (!m.Skip && !m.ScriptStatus.Equals("X") && !m.ScriptStatus.Equals("D") && m.DateDispensed > d)
                        {
                            d = m.DateDispensed;
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }
                return d;
            }
        }


        /// <summary>
        /// Starts from now minus two years, so the result is never earlier than that floor, even
        /// with no records; Skip is the only filter.
        /// </summary>
        public DateTime DateScripted
        {
            get
            {
                DateTime d = DateTime.Now.AddYears(-2);
                foreach (Repeat m in repeats)
                {
                    if (!m.Skip && m.DateScripted > d)
                    {
                        d = m.DateScripted;
                    }
                }
                return d;
            }
        }

        /// <summary>
        /// Because of the two-year floor in DateScripted, month 24 or more always gives false: the
        /// cutoff is today's midnight minus 24 months, which the floor never falls below.
        /// </summary>
        public bool HasExpired(int month)
        {
            return DateScripted < DateTime.Now.Date.AddMonths(month * -1);
        }

        /// <summary>
        /// Uses OldestRepeat, so only a record with repeats left is named, as "alt - NAME (CODE)"
        /// with AltName lower-cased and blank when null or empty.
        /// </summary>
        public string cuiDrugName(int monthsToExpired)
        {
            if (repeats.Count == 0)
            {
                return "";
            }
            Repeat m = OldestRepeat(monthsToExpired);
            if (m.IsValid)
            {
                return string.Format("{0} - {1} ({2})",
                    string.IsNullOrEmpty(m.AltName) ? "" : m.AltName.ToLower(), m.DrugName, m.DrugCode);
            }
            else
            {
                return "";
            }
        }


        public Repeat OldestRepeat(int monthsToExpired)
        {
            if (repeats.Count == 0)
            {
                return new Repeat();
            }

            // Two orderby clauses become two OrderBy calls, and the sort is stable. The later key,
            // the converted OriginalScriptNumber, is therefore primary, and DateScripted only
            // breaks ties.
            var x = (from m in repeats where !m.Skip && !m.HasExpired(monthsToExpired) && !m.ScriptStatus.Equals("X")
                     && m.RepeatsLeft > 0
                     orderby m.DateScripted
                     orderby CommUtils.ToI(m.OriginalScriptNumber)
                     select m).FirstOrDefault();
            if (x == null)
            {
                x = new Repeat();
            }
            return x;
        }
        /// <summary>
        /// Same filter as OldestRepeat, but with explicit keys: records with status "D" sort after
        /// the others (false before true), then by converted OriginalScriptNumber, then by
        /// DateScripted.
        /// </summary>
        public Repeat OldestRepeatNewRalderex(int monthsToExpired)
        {
            if (repeats.Count == 0)
            {
                return new Repeat();
            }
            var x = (from m in repeats
                     where !m.Skip && !m.HasExpired(monthsToExpired) && !m.ScriptStatus.Equals("X") 
                     && m.RepeatsLeft > 0
                     orderby m.ScriptStatus.Equals("D"),
                     CommUtils.ToI(m.OriginalScriptNumber),
                     m.DateScripted
                     select m).FirstOrDefault();
            if (x == null)
            {
                x = new Repeat();
            }
            return x;
        }
        /// <summary>
        /// Like cuiDrugName, but without the repeats-left test, so a record with no repeats
        /// remaining can still be named.
        /// </summary>
        public string CuiDrugNameWithoutCheckRepeatLeft(int monthsToExpired)
        {
            if (repeats.Count == 0)
            {
                return "";
            }
            Repeat m = OldestRepeatWithoutCheckRepeat(monthsToExpired);
            if (m.IsValid)
            {
                return string.Format("{0} - {1} ({2})", (m.AltName ?? "").ToLower(), m.DrugName, m.DrugCode);
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Same as OldestRepeat without RepeatsLeft &gt; 0, using the same stable two-pass
        /// ordering.
        /// </summary>
        public Repeat OldestRepeatWithoutCheckRepeat(int monthsToExpired)
        {
            if (repeats.Count == 0)
            {
                return new Repeat();
            }

            var x = (from m in repeats
                     where !m.Skip && !m.HasExpired(monthsToExpired) && !m.ScriptStatus.Equals("X")
                    orderby m.DateScripted
                    orderby CommUtils.ToI(m.OriginalScriptNumber)
                    select m).FirstOrDefault();
            if (x == null)
            {
                x = new Repeat();
            }
            return x;
        }
        /// <summary>
        /// Ignores expiry and repeats left; only Skip and "X" filter. The first record by original
        /// script number is named however old it is, and an empty list gives "".
        /// </summary>
        public string OldestRepeatWithoutWithRepeatZero()
        {
            var m = (from x in repeats
                     where !x.Skip && !x.ScriptStatus.Equals("X")
                     orderby x.DateScripted
                     orderby CommUtils.ToI(x.OriginalScriptNumber)
                     select x).FirstOrDefault();
            if (m == null)
            {
                return "";
            }
            else
            {
                if (m.IsValid)
                {
                    return string.Format("{0} - {1} ({2})", (m.AltName ?? "").ToLower(), m.DrugName, m.DrugCode);
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// Mirror of the oldest search in descending order: highest converted OriginalScriptNumber
        /// first, with the latest DateScripted among ties; no expiry or repeats-left test.
        /// </summary>
        public Repeat LastRepeat()
        {
            if (repeats.Count == 0)
            {
                return new Repeat();
            }

            var x = (from m in repeats
                     where !m.Skip && !m.ScriptStatus.Equals("X")
                     orderby m.DateScripted descending
                     orderby CommUtils.ToI(m.OriginalScriptNumber) descending
                     select m).FirstOrDefault();
            if (x == null)
            {
                x = new Repeat();
            }
            return x;
        }


        /// <summary>
        /// Stops at the first owing record that passes the common filter.
        /// </summary>
        public bool IsAnyScriptOwing(int monthsToExpired)
        {
            bool b = false;
            foreach (Repeat m in repeats)
            {
                if (!m.Skip && !m.HasExpired(monthsToExpired) && !m.ScriptStatus.Equals("X"))
                {
                    if (m.IsOwing)
                    {
                        b = true;
                        break;
                    }
                }
            }
            return b;
        }
        /// <summary>
        /// Collects distinct DateDispensed values of filtered owing records in list order; equality
        /// includes the time, so two times on one day both appear.
        /// </summary>
        public List<DateTime> ScriptOwingDate(int monthsToExpired)
        {
            var dates = new List<DateTime>();
            foreach (Repeat m in repeats)
            {
                if (!m.Skip && !m.HasExpired(monthsToExpired) && !m.ScriptStatus.Equals("X"))
                {
                    if (m.IsOwing)
                    {
                        if (!dates.Contains(m.DateDispensed))
                        {
                            dates.Add(m.DateDispensed);
                        }
                    }
                }
            }
            return dates;
        }
        /// <summary>
        /// True once any filtered record allows more than one dispense.
        /// </summary>
        public bool IsRepeatScript(int monthsToExpired)
        {
            bool b = false;
            foreach (Repeat m in repeats)
            {
                if (!m.Skip && !m.HasExpired(monthsToExpired) && !m.ScriptStatus.Equals("X"))
                {
                    if (m.MaxDispense > 1)
                    {
                        b = true;
                        break;
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// An empty list gives false. Otherwise the result is true unless some unskipped, non-"X"
        /// record is still inside the window, so a list of only skipped or "X" records gives true.
        /// </summary>
        public bool IsAllScriptsExpired(int monthsToExpired)
        {
            if (repeats.Count > 0)
            {
                bool b = true;
                foreach (Repeat m in repeats)
                {
                    if (!m.Skip && !m.ScriptStatus.Equals("X") && !m.HasExpired(monthsToExpired))
                    {
                        b = false;
                        break;
                    }
                }
                return b;
            }
            return false;
        }

        /// <summary>
        /// Logs the requested code and both code lists, then looks for a med-chart record whose
        /// DrugCode or DrugCodeStr equals it exactly (case-sensitive).
        /// </summary>
        public bool IsMedChartByDrugCode(string drugCode)
        {
            logger.Info("IsMedChartByDrugCode with m.DrugCode =" + drugCode + " DrugCode =" + string.Join(",", this.repeats.Select(s => s.DrugCode).ToArray()));
            logger.Info("IsMedChartByDrugCode with m.DrugCode =" + drugCode + " DrugCodeStr  =" + string.Join(",", this.repeats.Select(s => s.DrugCodeStr).ToArray()));
            return this.repeats.Any(s => s.DrugCode == drugCode && s.IsMedChart) ||
                         this.repeats.Any(s => s.DrugCodeStr == drugCode && s.IsMedChart);
        }

        /// <summary>
        /// For med charts, names the first non-skipped, non-"X" record regardless of expiry or
        /// repeats left; otherwise returns "".
        /// </summary>
        public string InitScriptMedication(bool isMedChart)
        {
            if(isMedChart)
                return OldestRepeatWithoutWithRepeatZero();
            else
                return "";
        }
    }
}
