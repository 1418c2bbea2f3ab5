using System;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// One day of a non-daily course: whether the frequency puts a dose on it, counted from the
    /// course start. Label is the day's slot in the dotted week strip ("M.", "Th.", or "_." when
    /// no dose), and switches sort Monday first.
    /// </summary>
    public class WeekdaySwitch : IComparable
    {
        private static readonly string[] DayLabels = { "Su", "M", "T", "W", "Th", "F", "Sa" };

        private readonly DateTime day;
        private readonly DateTime courseStart;
        private readonly AdminFrequency.Frequency frequency;
        private readonly int? freqX;

        public WeekdaySwitch(DateTime day, DateTime courseStart, AdminFrequency.Frequency frequency, int? freqX)
        {
            this.day = day.Date;
            this.courseStart = courseStart.Date;
            this.frequency = frequency;
            this.freqX = freqX;
        }

        public int ONDays { get; set; }
        public int OFFDays { get; set; }

        private int DaysFromStart { get { return (day - courseStart).Days; } }

        private int MonthsFromStart { get { return (day.Year - courseStart.Year) * 12 + day.Month - courseStart.Month; } }

        /// <summary>
        /// Days before the course start are never pack days.
        /// </summary>
        public bool IsPackDay()
        {
            if (day < courseStart)
                return false;
            int d = DaysFromStart;
            int m = MonthsFromStart;
            bool sameDay = day.Day == courseStart.Day;
            switch (frequency)
            {
                case AdminFrequency.Frequency.ALT_DAY: return d % 2 == 0;
                case AdminFrequency.Frequency.EVERY_3RD_DAY: return d % 3 == 0;
                case AdminFrequency.Frequency.ON_AND_OFF_DAYS: return ONDays + OFFDays > 0 && d % (ONDays + OFFDays) < ONDays;
                case AdminFrequency.Frequency.FORTNIGHTLY: return d % 14 == 0;
                case AdminFrequency.Frequency.BI_MONTHLY: return m % 2 == 0 && sameDay;
                case AdminFrequency.Frequency.HALF_YEARLY: return m % 6 == 0 && sameDay;
                case AdminFrequency.Frequency.MONTHLY: return sameDay;
                case AdminFrequency.Frequency.QUARTERLY: return m % 3 == 0 && sameDay;
                case AdminFrequency.Frequency.FOUR_MONTHLY: return m % 4 == 0 && sameDay;
                case AdminFrequency.Frequency.FIVE_MONTHLY: return m % 5 == 0 && sameDay;
                case AdminFrequency.Frequency.YEARLY: return m % 12 == 0 && sameDay;
                case AdminFrequency.Frequency.EVERY_28_DAYS: return d % 28 == 0;
                case AdminFrequency.Frequency.EVERY_21_DAYS: return d % 21 == 0;
                case AdminFrequency.Frequency.EVERY_8_WEEKS: return d % 56 == 0;
                case AdminFrequency.Frequency.EVERY_X_DAYS: return d % Math.Max(freqX ?? 1, 1) == 0;
                case AdminFrequency.Frequency.EVERY_X_WEEKS: return d % (7 * Math.Max(freqX ?? 1, 1)) == 0;
            }
            return true;
        }

        /// <summary>
        /// The first day of a dosing cycle: for on-and-off days the first "on" day, otherwise any
        /// pack day.
        /// </summary>
        public bool IsPackStartDay()
        {
            if (frequency == AdminFrequency.Frequency.ON_AND_OFF_DAYS)
                return day >= courseStart && ONDays + OFFDays > 0 && ONDays > 0 && DaysFromStart % (ONDays + OFFDays) == 0;
            return IsPackDay();
        }

        public string Label
        {
            get { return IsPackDay() ? DayLabels[(int)day.DayOfWeek] + "." : "_."; }
        }

        public int CompareTo(object obj)
        {
            WeekdaySwitch other = (WeekdaySwitch)obj;
            return MondayFirst(day).CompareTo(MondayFirst(other.day));
        }

        private static int MondayFirst(DateTime d)
        {
            return ((int)d.DayOfWeek + 6) % 7;
        }
    }
}
