using System;
using System.Data;
using System.Data.OleDb;

namespace SyriVia
{
    /// <summary>
    /// Shared helpers of the Solrenia managers: commands on a caller's connection, trimming of the
    /// space-padded text columns, and defaults for columns left unset before a row is written.
    /// </summary>
    public class SolreniaServiceUtils
    {
        /// <summary>
        /// The value an unset date column is written as; the tables store a missing date this way.
        /// </summary>
        private static readonly DateTime EMPTY_DATE = new DateTime(1899, 12, 30);

        public static OleDbCommand GetCommand(OleDbConnection conn, string sql)
        {
            OleDbCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            return cmd;
        }

        public static void TrimDataTable(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                TrimDataRow(row);
            }
        }

        /// <summary>
        /// Removes the padding of every text column that holds a value.
        /// </summary>
        public static void TrimDataRow(DataRow row)
        {
            foreach (DataColumn column in row.Table.Columns)
            {
                if (column.DataType == typeof(string) && !row.IsNull(column))
                {
                    row[column] = ((string)row[column]).Trim();
                }
            }
        }

        /// <summary>
        /// Gives every column still holding DBNull its empty value: "" for text, 0 for numbers,
        /// false for logicals and EMPTY_DATE for dates. Columns already set keep their values.
        /// </summary>
        public static void FillDBNull<T>(ref T row) where T : DataRow
        {
            foreach (DataColumn column in row.Table.Columns)
            {
                if (!row.IsNull(column) || column.ReadOnly)
                    continue;

                Type type = column.DataType;
                if (type == typeof(string))
                    row[column] = "";
                else if (type == typeof(DateTime))
                    row[column] = EMPTY_DATE;
                else if (type == typeof(bool))
                    row[column] = false;
                else if (type.IsPrimitive || type == typeof(decimal))
                    row[column] = Convert.ChangeType(0, type);
            }
        }

        /// <summary>
        /// The text at ordinal i without its padding, or "" for a null value.
        /// </summary>
        public static string ToZ(OleDbDataReader reader, int i)
        {
            if (reader.IsDBNull(i))
                return "";
            return Convert.ToString(reader.GetValue(i)).Trim();
        }

        /// <summary>
        /// The date at ordinal i, or DateTime.MinValue for a null value.
        /// </summary>
        public static DateTime ToDT(OleDbDataReader reader, int i)
        {
            if (reader.IsDBNull(i))
                return DateTime.MinValue;
            return Convert.ToDateTime(reader.GetValue(i));
        }
    }
}
