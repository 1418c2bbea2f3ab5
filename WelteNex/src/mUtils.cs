using System;
using System.Globalization;
using System.Linq;
using WelteNex.DataAccessApi;

namespace WelteNex
{
    /// <summary>
    /// Reads legacy record fields by name and slices the packed fixed-width fields. A missing
    /// field, text that does not parse or a range past the end gives the empty value ("", 0,
    /// null).
    /// </summary>
    public static class mUtils
    {
        // Legacy dates travel as "dd/MM/yyyy", the same form the key fields are sent in.
        private static readonly string[] dateFormats = { "dd/MM/yyyy", "d/M/yyyy", "dd/MM/yyyy HH:mm:ss", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss" };

        public static string ToZ(this Record record, string name)
        {
            if (record == null || record.Fields == null)
                return "";
            var field = record.Fields.FirstOrDefault(x => x != null && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            return field == null || field.Value == null ? "" : field.Value;
        }

        public static int ToInt(this Record record, string name)
        {
            return ToInt(ToZ(record, name));
        }

        public static double ToDouble(this Record record, string name)
        {
            double result;
            return double.TryParse(ToZ(record, name).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static DateTime? ToDateTime(this Record record, string name)
        {
            DateTime result;
            if (DateTime.TryParseExact(ToZ(record, name).Trim(), dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;
            return null;
        }

        /// <summary>
        /// Characters from..toInclusive of a packed field, e.g. ToZ("ABCDEF", 1, 3) gives "BCD"; a
        /// range that runs past the end is cut short.
        /// </summary>
        public static string ToZ(string value, int from, int toInclusive)
        {
            if (value == null || from >= value.Length || toInclusive < from)
                return "";
            return value.Substring(from, Math.Min(toInclusive, value.Length - 1) - from + 1);
        }

        public static int ToInt(string value)
        {
            int result;
            return value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>
        /// Gives "" for a null value or one shorter than minLength, else the value.
        /// </summary>
        public static string SetEmptyIfTooShort(string value, int minLength)
        {
            return value == null || value.Length < minLength ? "" : value;
        }

        /// <summary>
        /// The script number a dispensing was first made under, as text: "" when the record has no
        /// dispense date or no positive scriptno.
        /// </summary>
        public static string CalculateScriptNumber(DateTime? dateDispensed, int scriptNumber)
        {
            if (!dateDispensed.HasValue || scriptNumber <= 0)
                return "";
            return scriptNumber.ToString(CultureInfo.InvariantCulture);
        }
    }
}
