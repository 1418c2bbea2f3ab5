using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Castle.ActiveRecord;
using NHibernate;

namespace NorviDor.Tools
{
    /// <summary>
    /// Null-safe converters of loose values (query cells, data-row cells, text) and access to the
    /// data layer's session and connection. A null, DBNull or text that does not parse gives the
    /// empty value ("", 0, false, Guid.Empty, Consts.EmptyDate).
    /// </summary>
    public static class Utils
    {
        #region Converters

        public static string ToZ(this object value)
        {
            if (value == null || value == DBNull.Value)
                return "";
            return value.ToString();
        }

        public static string ToZ(DataRow row, string column)
        {
            if (row == null || !row.Table.Columns.Contains(column))
                return "";
            return ToZ(row[column]);
        }

        public static string ToZ(IDataReader reader, int index)
        {
            return ToZ(reader.GetValue(index));
        }

        /// <summary>
        /// The text, or the fallback when the text is null or empty.
        /// </summary>
        public static string ToZ(this string value, string fallback)
        {
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        /// <summary>
        /// The text cut to at most maxLength characters.
        /// </summary>
        public static string ToZ(this string value, int maxLength)
        {
            return Left(ToZ(value), maxLength);
        }

        /// <summary>
        /// Whole number; true is 1 and a decimal is truncated.
        /// </summary>
        public static int ToI(this object value)
        {
            if (value is bool b)
                return b ? 1 : 0;
            if (value is IConvertible && !(value is string) && !(value is DateTime) && value != DBNull.Value)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return d >= int.MinValue && d <= int.MaxValue ? (int)d : 0;
            }
            string text = ToZ(value).Trim();
            if (int.TryParse(text, out int i))
                return i;
            if (double.TryParse(text, out double dd) && dd >= int.MinValue && dd <= int.MaxValue)
                return (int)dd;
            return 0;
        }

        public static int ToI(DataRow row, string column)
        {
            return ToI(ToZ(row, column));
        }

        public static short ToSmallInt(this object value)
        {
            int i = ToI(value);
            return i >= short.MinValue && i <= short.MaxValue ? (short)i : (short)0;
        }

        public static double toD(this object value)
        {
            if (value is bool b)
                return b ? 1 : 0;
            if (value is IConvertible && !(value is string) && !(value is DateTime) && value != DBNull.Value)
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return double.TryParse(ToZ(value).Trim(), out double d) ? d : 0;
        }

        public static decimal toDC(this object value)
        {
            if (value is IConvertible && !(value is string) && !(value is DateTime) && !(value is bool) && value != DBNull.Value)
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            return decimal.TryParse(ToZ(value).Trim(), out decimal d) ? d : 0;
        }

        public static DateTime toDT(this object value)
        {
            if (value is DateTime dt)
                return dt;
            return DateTime.TryParse(ToZ(value).Trim(), out DateTime result) ? result : Consts.EmptyDate;
        }

        public static Guid ToGuid(this object value)
        {
            if (value is Guid g)
                return g;
            return Guid.TryParse(ToZ(value).Trim(), out Guid result) ? result : Guid.Empty;
        }

        /// <summary>
        /// True for true, a non-zero number, "true", "Y" and "Yes".
        /// </summary>
        public static bool ToBool(this object value)
        {
            if (value is bool b)
                return b;
            string text = ToZ(value).Trim();
            if (bool.TryParse(text, out bool result))
                return result;
            if (double.TryParse(text, out double d))
                return d != 0;
            return text.Equals("Y", StringComparison.OrdinalIgnoreCase) || text.Equals("Yes", StringComparison.OrdinalIgnoreCase);
        }

        public static bool ToBool(DataRow row, string column)
        {
            return ToBool(ToZ(row, column));
        }

        /// <summary>
        /// The first number in the text, so that room "12A" is 12; 0 when there is none.
        /// </summary>
        public static int ToN(this string value)
        {
            Match m = Regex.Match(value ?? "", @"\d+");
            return m.Success && int.TryParse(m.Value, out int n) ? n : 0;
        }

        /// <summary>
        /// 1 is "A", 2 is "B" and so on up to 26; any other number gives "".
        /// </summary>
        public static string ToLetter(int value)
        {
            return value >= 1 && value <= 26 ? ((char)('A' + value - 1)).ToString() : "";
        }

        public static string Left(string value, int length)
        {
            if (value == null)
                return "";
            return value.Length <= length ? value : value.Substring(0, length);
        }

        #endregion

        #region Dates

        /// <summary>
        /// A date is valid when it is set and later than the NULL_YEAR "no date" values.
        /// </summary>
        public static bool IsValidDate(this DateTime? value)
        {
            return value.HasValue && value.Value.Year > Consts.NULL_YEAR;
        }

        public static DateTime ToStartOfDay(this DateTime value)
        {
            return value.Date;
        }

        public static DateTime ToEndOfDay(this DateTime value)
        {
            return value.Date.AddDays(1).AddTicks(-1);
        }

        #endregion

        #region Data layer

        /// <summary>
        /// The session of the current SessionScope, or a new session outside any scope.
        /// </summary>
        public static ISession GetCurrentSession()
        {
            return ActiveRecordMediator.GetSessionFactoryHolder().CreateSession(typeof(ActiveRecordBase));
        }

        /// <summary>
        /// An open connection to the product database: the current session's connection.
        /// </summary>
        public static IDbConnection GetConnection()
        {
            return GetCurrentSession().Connection;
        }

        #endregion

        #region Environment

        /// <summary>
        /// This machine's first IPv4 address, or the loopback address when it has none.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            IPAddress ip = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return (ip ?? IPAddress.Loopback).ToString();
        }

        /// <summary>
        /// The folder for the product's own files shared by every user of this machine.
        /// </summary>
        public static string GetCompanyWorkingFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "NorviDor");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Directions text without the facility's "RACF ID ..." tag, control characters and repeated
        /// blanks.
        /// </summary>
        public static string RemoveRACFIDAndNoises(string direction)
        {
            if (string.IsNullOrEmpty(direction))
                return "";
            string text = Regex.Replace(direction, @"RACF\s*ID\s*[:#=]?\s*\w+", " ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"[\x00-\x1F\x7F]", " ");
            return Regex.Replace(text, @"\s{2,}", " ").Trim();
        }

        #endregion
    }
}
