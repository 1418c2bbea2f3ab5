using System;
using NorviDor.Tools;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Administration frequencies of a prescription. Prescription.Freq stores the frequency's
    /// name; an empty, numeric or unknown value is NOT_SET, which like NA and DAILY means every day.
    /// </summary>
    public static class AdminFrequency
    {
        /// <summary>
        /// Dates with a year at or below this one are unset.
        /// </summary>
        public const int NULL_YEAR = Consts.NULL_YEAR;

        public enum Frequency
        {
            NOT_SET,
            NA,
            DAILY,
            ALT_DAY,
            EVERY_3RD_DAY,
            ON_AND_OFF_DAYS,
            FORTNIGHTLY,
            BI_MONTHLY,
            HALF_YEARLY,
            MONTHLY,
            QUARTERLY,
            FOUR_MONTHLY,
            FIVE_MONTHLY,
            YEARLY,
            SET_DAYS,
            EVERY_28_DAYS,
            EVERY_21_DAYS,
            EVERY_8_WEEKS,
            EVERY_X_DAYS,
            EVERY_X_WEEKS,
        }

        public static Frequency GetFrequency(string freq)
        {
            Frequency f;
            if (string.IsNullOrWhiteSpace(freq) || !char.IsLetter(freq.Trim()[0]) || !Enum.TryParse(freq.Trim(), true, out f) || !Enum.IsDefined(typeof(Frequency), f))
                return Frequency.NOT_SET;
            return f;
        }

        public static string GetFrequencyStr(Frequency freq)
        {
            return freq.ToString();
        }

        /// <summary>
        /// The frequency in words, for example "Every 3 days" or "2 days on, 5 days off"; the
        /// short form is the stored code.
        /// </summary>
        public static string GetFrequencyDescription(Prescription p, bool shortForm)
        {
            Frequency f = GetFrequency(p.Freq);
            if (shortForm)
                return GetFrequencyStr(f);
            switch (f)
            {
                case Frequency.NOT_SET:
                case Frequency.NA:
                case Frequency.DAILY: return "Daily";
                case Frequency.ALT_DAY: return "Alternate days";
                case Frequency.EVERY_3RD_DAY: return "Every 3rd day";
                case Frequency.ON_AND_OFF_DAYS: return string.Format("{0} days on, {1} days off", p.ONDays ?? 0, p.OFFDays ?? 0);
                case Frequency.FORTNIGHTLY: return "Fortnightly";
                case Frequency.BI_MONTHLY: return "Every 2 months";
                case Frequency.HALF_YEARLY: return "Every 6 months";
                case Frequency.MONTHLY: return "Monthly";
                case Frequency.QUARTERLY: return "Quarterly";
                case Frequency.FOUR_MONTHLY: return "Every 4 months";
                case Frequency.FIVE_MONTHLY: return "Every 5 months";
                case Frequency.YEARLY: return "Yearly";
                case Frequency.SET_DAYS: return "Set days";
                case Frequency.EVERY_28_DAYS: return "Every 28 days";
                case Frequency.EVERY_21_DAYS: return "Every 21 days";
                case Frequency.EVERY_8_WEEKS: return "Every 8 weeks";
                case Frequency.EVERY_X_DAYS: return string.Format("Every {0} days", p.FreqXDate ?? 1);
                case Frequency.EVERY_X_WEEKS: return string.Format("Every {0} weeks", p.FreqXWeek ?? 1);
            }
            return "";
        }
    }
}
