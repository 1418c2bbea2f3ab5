/*
 * Static SQL Server helpers that run statements on a caller's connection, record applied and
 * failed update files in db_update_log, and build CREATE TABLE text from a column description
 * typed with FBDataType names. Each method casts the IDbConnection or its command to the SqlClient
 * type, so only a SQL Server connection works, and it must already be open, except in
 * CreateDatabase, which opens its own. Exceptions are logged, not thrown, and callers see failure
 * only through the result: false, zero, an empty table, or an exception message.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Common
{
public class SQL_DBUtils
{
    const string MAX_SIZE = "(MAX)";
    // All of the types that don't have column sizes in TSQL
    // See http://msdn.microsoft.com/en-us/library/ms173773.aspx
    static readonly string[] TypeWithoutSize =
        new[] {
           "int", "bigint", "smallint", "bit", "tinyint",
           "float", "timestamp", "image", "datetime", "date", "text"                 
        };

    /// <summary>
    /// Keyed columns of these tables get identity(1,1) in generated DDL; the name match is
    /// case-sensitive.
    /// </summary>
    static readonly string[] TableNameHasIdentity =
        new[] {
           "EVENT_LOG","PATIENT_ORDER_LOG"               
        };

    private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

    /// <summary>
    /// True when a row for the file has tsApplied set; any error is logged and gives false, the
    /// same as "not applied".
    /// </summary>
    public static bool Applied(string fname, IDbConnection conn)
    {
        bool result = false;
        string sql = "select count(*) from db_update_log where filename = @p1 and (tsApplied is not null)";

        try
        {
            SqlCommand cmd = (SqlCommand)conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.Parameters.AddWithValue("@p1", fname);
            SqlDataReader rdr = cmd.ExecuteReader();
            if (rdr.Read()) result = rdr.GetInt32(0) > 0;
            rdr.Close();
            rdr.Dispose();
            cmd.Dispose();
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
        return result;
    }
    /// <summary>
    /// Deletes existing rows for the file, then inserts one stamped with the current time as a
    /// "yyyy-MM-dd HH:mm:ss" string, leaving a single row. If the insert throws after the delete,
    /// no row remains for the file.
    /// </summary>
    public static void AddApplied(string fname, IDbConnection conn )
    {
        string sqlDelete = "delete from db_update_log where filename =  @p1";
        string sql = "insert into db_update_log (filename, tsApplied) values (@p1, @p2)";

        try
        {
            SqlCommand cmdDelete = (SqlCommand)conn.CreateCommand();
            cmdDelete.CommandText = sqlDelete;
            cmdDelete.Parameters.AddWithValue("@p1",  fname);
            cmdDelete.ExecuteNonQuery();
            cmdDelete.Dispose();

                SqlCommand cmd = (SqlCommand)conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.Parameters.AddWithValue("@p1", fname);
            cmd.Parameters.AddWithValue("@p2",  DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    /// <summary>
    /// Returns the affected-row count as a boxed int, or the exception message string on failure,
    /// so callers must check the type.
    /// </summary>
    public static object ExecuteStatement(string sqlstmt, IDbConnection conn)
    {
        object num = null;
        try
        {
            SqlCommand cmd = (SqlCommand)conn.CreateCommand();
            cmd.CommandText = sqlstmt;
            num = cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
        catch (Exception ex)
        {
            num = ex.Message;
            logger.Error(ex);
        }
        return num;
    }

    /// <summary>
    /// A call with two arguments binds to the overload above, which needs no default; this one adds
    /// the parameters only when the list is non-empty.
    /// </summary>
    public static object ExecuteStatement(string sqlstmt, IDbConnection conn, List<DbParameter> parameters = null)
    {
        object num = null;
        try
        {
            SqlCommand cmd = (SqlCommand)conn.CreateCommand();
            cmd.CommandText = sqlstmt;
            if (parameters != null && parameters.Count > 0)
            {
                cmd.Parameters.AddRange(parameters.ToArray());
            }
            num = cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
        catch (Exception ex)
        {
            num = ex.Message;
            logger.Error(ex);
        }
        return num;
    }

    /// <summary>
    /// On error the table comes back empty or partly filled, and the error is logged.
    /// </summary>
    public static DataTable GetData(string sqlstmt, IDbConnection conn)
    {
        DataTable dt = new DataTable();
        try
        {
            SqlDataAdapter adapter = new SqlDataAdapter(sqlstmt, (SqlConnection)conn);
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);
            adapter.Fill(dt);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
        return dt;
    }
    /// <summary>
    /// If the insert throws, UpdateFailed stamps tsFailed and errorMessage on existing rows for the
    /// file; errorMessage is stored only on that path.
    /// </summary>
    public static void AddFailed(string fname, string errorMessage, IDbConnection conn)
    {
        string sql = "insert into db_update_log (filename, tsFailed) values (@p1, @p2)";

        try
        {
            SqlCommand cmd = (SqlCommand)conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.Parameters.AddWithValue("@p1", fname);
            cmd.Parameters.AddWithValue("@p2", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
        catch (Exception ex)
        {
            UpdateFailed(fname, errorMessage, conn);
            logger.Error(ex);
        }
    }
    /// <summary>
    /// Counts user tables (type 'u') with that name; an error gives false.
    /// </summary>
    public static bool ExistTable(string tableName, IDbConnection conn)
    {
        int result = 0;
        string sql = "SELECT COUNT(*) FROM SYS.TABLES WHERE [NAME] = @P1 AND [TYPE] = 'u'";
        try
        {
            SqlCommand cmd = (SqlCommand)conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.Parameters.AddWithValue("@p1", tableName);
            result = (int)cmd.ExecuteScalar();
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
        return result > 0;
    }

    /// <summary>
    /// Each row of tableStruct gives a column as 0 name, 1 type name, 2 size, 3 not-null flag, 4
    /// default. Each column's name and SQL type are also appended to the caller's columns list. A
    /// null or empty structure gives an empty string.
    /// </summary>
    public static string GenCreateTableQuery(List<DataCell> columns, string tableName, DataTable tableStruct, string[] primaryKeys)
    {
        if (tableStruct == null || tableStruct.Rows.Count == 0)
            return string.Empty;
        StringBuilder sb = new StringBuilder();
      
        sb.AppendFormat("CREATE TABLE {0} (", tableName);

        var hasIdentity = TableNameHasIdentity.Contains(tableName);
        for (int i = 0; i < tableStruct.Rows.Count; i++)
        {          
            String columnName = tableStruct.Rows[i][0].ToString().Trim();
            // DRUG.IMAGE, DRUG.PMPIMG and PATIENT.PHOTO become image, and
            // Patient_Document.DOC_CONTENT becomes varbinary. Other type names are upper-cased,
            // trimmed and have spaces turned into underscores, e.g. "double precision" gives
            // DOUBLE_PRECISION; an unknown name makes Enum.Parse throw out of this method.
            string datatype = "";
            //have file-image transform to Image datatype
            if ((tableName.Equals("DRUG", StringComparison.OrdinalIgnoreCase) && (columnName.Equals("IMAGE", StringComparison.OrdinalIgnoreCase)||columnName.Equals("PMPIMG", StringComparison.OrdinalIgnoreCase)))
                || (tableName.Equals("PATIENT", StringComparison.OrdinalIgnoreCase) && columnName.Equals("PHOTO", StringComparison.OrdinalIgnoreCase)))
            {
                datatype = SQLDataType.IMAGE.ToString().ToLower();
            }
            else if (tableName.Equals("Patient_Document", StringComparison.OrdinalIgnoreCase) && columnName.Equals("DOC_CONTENT", StringComparison.OrdinalIgnoreCase))
            {
                datatype = SQLDataType.VARBINARY.ToString().ToLower();
            }
            else
            {
                datatype = MappingDataTypeFromFB((FBDataType)Enum.Parse(typeof(FBDataType), tableStruct.Rows[i][1].ToString().ToUpper().TrimEnd().Replace(" ", "_")));
            }

            columns.Add(new DataCell
            {
                ColumnName = columnName,
                ColumnDataType = datatype
            });

            // Keys are matched against the upper-cased column name, so primaryKeys must be upper
            // case to match.
            bool isPrimaryKey = primaryKeys == null ? false : primaryKeys.Contains(columnName.ToUpper());
            // An empty or non-positive flag means nullable; a non-numeric flag makes
            // Convert.ToInt32 throw.
            var isNull = string.IsNullOrEmpty(tableStruct.Rows[i][3].ToString()) ? true : Convert.ToInt32(tableStruct.Rows[i][3].ToString()) <= 0 ? true : false;
            var defaultValue = tableStruct.Rows[i][4].ToString();

            // varbinary gets (MAX), types in TypeWithoutSize get nothing, and all others take
            // column 2, e.g. varchar with 40 gives varchar(40).
            var size = "";
            if (datatype.Equals(SQLDataType.VARBINARY.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                size = MAX_SIZE;
            } else if (!TypeWithoutSize.Contains(datatype))
            {
                size = "(" + tableStruct.Rows[i][2].ToString() + ")";
            }           

            // Every column but the last ends with a comma. Key columns never get NOT NULL because
            // PRIMARY KEY implies it, and keyed columns of identity tables also get identity(1,1).
            // Defaults are wrapped in single quotes as given.
            if (i < tableStruct.Rows.Count - 1)
            {
                if (isPrimaryKey && hasIdentity)
                {
                    //SAC-302 Use sequence (identity) at reg 
                    sb.AppendFormat("{0} {1}{2} {3} identity(1,1) {4},", columnName, datatype, size, (isNull || isPrimaryKey) ? "" : "NOT NULL", !string.IsNullOrEmpty(defaultValue)? "DEFAULT '"+defaultValue+"'" : "");
                }
                else
                {
                    sb.AppendFormat("{0} {1}{2} {3} {4},", columnName, datatype, size, (isNull || isPrimaryKey) ? "" : "NOT NULL", !string.IsNullOrEmpty(defaultValue) ? "DEFAULT '" + defaultValue + "'" : "");
                }
            }
            else
            {
                if (isPrimaryKey && hasIdentity)
                {
                    //SAC-302 Use sequence (identity) at reg 
                    sb.AppendFormat("{0} {1}{2} {3} identity(1,1) {4}", columnName, datatype, size, (isNull || isPrimaryKey) ? "" : "NOT NULL", !string.IsNullOrEmpty(defaultValue) ? "DEFAULT '" + defaultValue + "'" : "");
                }
                else {
                    sb.AppendFormat("{0} {1}{2} {3} {4}", columnName, datatype, size, (isNull || isPrimaryKey) ? "" : "NOT NULL", !string.IsNullOrEmpty(defaultValue) ? "DEFAULT '" + defaultValue + "'" : "");
                }
            }
        }
        // Keys are joined as given, e.g. ID and CODE give ", PRIMARY KEY(ID,CODE)" before the
        // closing parenthesis.
        if (primaryKeys != null && primaryKeys.Length > 0)
        {
            sb.AppendFormat(", PRIMARY KEY({0})", string.Join(",", primaryKeys));
        }
        sb.Append(")");
        return sb.ToString();
    }

    /// <summary>
    /// Stamps tsFailed and errorMessage on every row for the file; with no such row nothing changes
    /// and no error is raised.
    /// </summary>
    public static void UpdateFailed(string fname, string errorMessage, IDbConnection conn)
    {
        string sql = "update db_update_log set tsFailed= @p2, errorMessage = @p3 where filename=@p1";
        try
        {
            SqlCommand cmd = (SqlCommand)conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.Parameters.AddWithValue("@p1", fname);
            cmd.Parameters.AddWithValue("@p2", DateTime.Now.ToString("yyyy-MM-dd  HH:mm:ss"));
            cmd.Parameters.AddWithValue("@p3", errorMessage);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

    /// <summary>
    /// Empties db_update_log, so every file then counts as unapplied; true only when the delete ran
    /// without error.
    /// </summary>
    public static bool ResetUpdateLog(IDbConnection conn)
    {
        bool result = false;
        string sql = "delete from db_update_log ";

        try
        {
            SqlCommand cmd = (SqlCommand)conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
            cmd.Dispose();
            result = true;
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
        return result;
    }

    /// <summary>
    /// Returns the lower-case SQL Server type name; e.g. TIMESTAMP gives datetime, BLOB gives text,
    /// and any name not listed gives varchar.
    /// </summary>
    public static string MappingDataTypeFromFB(FBDataType fbType, bool timeSpanToDateTime = false)
    {
        SQLDataType sqlType;
        switch (fbType)
        {
            case FBDataType.INTEGER:
            case FBDataType.LONG:
                sqlType = SQLDataType.INT; break;
            case FBDataType.INT64:
                sqlType = SQLDataType.BIGINT; break;
            case FBDataType.SMALLINT:
            case FBDataType.SHORT:
                sqlType = SQLDataType.SMALLINT; break;
            case FBDataType.FLOAT:
            case FBDataType.DOUBLE:
            case FBDataType.DOUBLE_PRECISION:
                sqlType = SQLDataType.FLOAT; break;
            case FBDataType.DECIMAL:
                sqlType = SQLDataType.DECIMAL; break;
            case FBDataType.NUMERIC:
                sqlType = SQLDataType.NUMERIC; break;
            case FBDataType.DATE:
                sqlType = SQLDataType.DATE; break;
            case FBDataType.TIME:
                sqlType = SQLDataType.TIME; break;
            case FBDataType.TIMESTAMP:
                sqlType = SQLDataType.DATETIME; break;
            case FBDataType.TEXT:
            case FBDataType.CHAR:
                sqlType = SQLDataType.CHAR; break;
            case FBDataType.BLOB:
                sqlType = SQLDataType.TEXT; break;
            default: sqlType = SQLDataType.VARCHAR; break;
        }
        return sqlType.ToString().ToLower();

    }
    /// <summary>
    /// The name is bracket-quoted with each ] doubled, e.g. a]b becomes [a]]b].
    /// </summary>
    public static void CreateDatabase(string dbName, string connectString)
    {
        try
        {
            string sql = "CREATE DATABASE [" + dbName.Replace("]", "]]") + "]";

            SqlConnection conn = new SqlConnection(connectString);
            conn.Open();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
        catch (Exception ex)
        {
            logger.Error(ex);
        }
    }

}
}
