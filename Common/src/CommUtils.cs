using System;
using System.Data;
using Newtonsoft.Json;

namespace Common
{
    /// <summary>
    /// Null-safe converters of data-row cells and loose values, shared by the dispensing adapters.
    /// A missing column, DBNull or text that does not parse gives the empty value ("", 0,
    /// DateTime.MinValue).
    /// </summary>
    public static class CommUtils
    {
        public static string ToZ(DataRow row, string column)
        {
            if (row == null || !row.Table.Columns.Contains(column))
                return "";
            return ToZ(row[column]);
        }

        public static string ToZ(object value)
        {
            if (value == null || value == DBNull.Value)
                return "";
            return value.ToString();
        }

        /// <summary>
        /// The extension form of ToZ(object). It is generic so that a project's own non-generic
        /// object extension of the same name is preferred where both namespaces are imported.
        /// </summary>
        public static string ToZ<T>(this T value)
        {
            return ToZ((object)value);
        }

        public static int ToI(DataRow row, string column)
        {
            return ToI(ToZ(row, column));
        }

        public static int ToI(object value)
        {
            if (value is bool b)
                return b ? 1 : 0;
            string text = ToZ(value).Trim();
            if (int.TryParse(text, out int result))
                return result;
            if (double.TryParse(text, out double d) && d >= int.MinValue && d <= int.MaxValue)
                return (int)d;
            return 0;
        }

        public static DateTime ToDT(DataRow row, string column)
        {
            if (row == null || !row.Table.Columns.Contains(column))
                return DateTime.MinValue;
            return ToDT(row[column]);
        }

        public static DateTime ToDT(object value)
        {
            if (value is DateTime dt)
                return dt;
            if (DateTime.TryParse(ToZ(value).Trim(), out DateTime result))
                return result;
            return DateTime.MinValue;
        }

        public static double ToDouble(DataRow row, string column)
        {
            return ToDouble(ToZ(row, column));
        }

        public static double ToDouble(object value)
        {
            if (double.TryParse(ToZ(value).Trim(), out double result))
                return result;
            return 0;
        }

        public static string ConvertPPPConfigToJson(PPPConfig config)
        {
            return JsonConvert.SerializeObject(config);
        }

        /// <summary>
        /// Empty text gives null, so that the caller can start from default settings.
        /// </summary>
        public static PPPConfig ConvertJsonToPPPConfig(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            return JsonConvert.DeserializeObject<PPPConfig>(json);
        }

        public static string ConvertDoseAidConfigToJson(DoseAidConfig config)
        {
            return JsonConvert.SerializeObject(config);
        }

        public static DoseAidConfig ConvertJsonToDoseAidConfig(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            return JsonConvert.DeserializeObject<DoseAidConfig>(json);
        }
    }
}
