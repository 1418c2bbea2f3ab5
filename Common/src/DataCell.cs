namespace Common
{
    /// <summary>
    /// One column of a generated CREATE TABLE: its name and the SQL Server type it was given.
    /// </summary>
    public class DataCell
    {
        public string ColumnName { get; set; }
        public string ColumnDataType { get; set; }
    }
}
