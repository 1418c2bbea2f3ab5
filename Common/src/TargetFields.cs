/*
 * Reads column metadata from information_schema.columns into a dictionary keyed by DbField.GetKey,
 * so callers can ask with Contains whether a given column exists. The two LoadFields overloads run
 * the same query and mapping, one for SqlConnection and one for any IDbConnection; the compiler
 * picks the SqlConnection one when the argument's static type is SqlConnection. Neither opens the
 * connection, so it must already be open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;

namespace Common
{
    public class TargetFields
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Add and Contains both go through GetKey, so two fields with equal keys cannot coexist.
        /// </summary>
        Dictionary<string, DbField> data;
        #region Constructors
        public TargetFields()
        {
            data = new Dictionary<string, DbField>();
        }
        #endregion

        #region Methods
        public void Add(DbField fld)
        {
            // Dictionary.Add throws ArgumentException if the key is already present.
            data.Add(fld.GetKey(), fld);
        }
        public static TargetFields LoadFields(SqlConnection conn)
        {
            TargetFields fields = new TargetFields();
            SqlCommand dbCmd = null;
            SqlDataReader dr = null;
            try
            {
                // ORDER BY only fixes reading order; lookups go through the dictionary.
                string sqlCmd = @"select TABLE_NAME, COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, IS_NULLABLE, COLUMN_DEFAULT
from information_schema.columns a
ORDER BY TABLE_NAME, COLUMN_NAME";
                dbCmd = conn.CreateCommand();
                dbCmd.CommandText = sqlCmd;
                dr = dbCmd.ExecuteReader();
                while (dr.Read())
                {
                    DbField fld = new DbField();
                    fld._TABLE_NAME = dr.GetString(0);
                    fld.COLUMN_NAME = dr.GetString(1);
                    fld.DATA_TYPE = dr.GetString(2);
                    // Length is kept as text, with a database null stored as "NULL".
                    if (dr.IsDBNull(3))
                        fld.CHARACTER_MAXIMUM_LENGTH = "NULL";
                    else
                        fld.CHARACTER_MAXIMUM_LENGTH = Convert.ToString(dr.GetInt32(3));
                    fld.IS_NULLABLE = dr.GetString(4);
                    // Both a database null and the literal text "(NULL)" become "NULL"; the
                    // IsDBNull check runs first so GetString is never called on a null.
                    if (dr.IsDBNull(5) || dr.GetString(5) == "(NULL)")
                        fld.COLUMN_DEFAULT = "NULL";
                    else
                        fld.COLUMN_DEFAULT = dr.GetString(5);
                    fields.Add(fld);
                }
                dr.Close();
                dr.Dispose();
                dbCmd.Dispose();
            }
            catch (Exception exc)
            {
                // Errors are logged and swallowed: the caller gets whatever rows were added before
                // the failure, possibly none, with no exception. A duplicate key from Add ends
                // loading the same way.
                logger.Error(exc);
            }
            finally
            {
                // Disposes again so the reader and command are released even when an exception
                // skips the cleanup inside try.
                if (dr != null)
                    dr.Dispose();
                if (dbCmd != null)
                    dbCmd.Dispose();
            }
            return fields;
        }
        /// <summary>
        /// Same query and mapping as the SqlConnection overload, for any ADO.NET provider whose
        /// schema exposes information_schema.columns.
        /// </summary>
        public static TargetFields LoadFields(IDbConnection conn)
        {
            TargetFields fields = new TargetFields();
            IDbCommand dbCmd = null;
            IDataReader dr = null;
            try
            {
                string sqlCmd = @"select TABLE_NAME, COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH, IS_NULLABLE, COLUMN_DEFAULT
from information_schema.columns a
ORDER BY TABLE_NAME, COLUMN_NAME";
                dbCmd = conn.CreateCommand();
                dbCmd.CommandText = sqlCmd;
                dr = dbCmd.ExecuteReader();
                while (dr.Read())
                {
                    DbField fld = new DbField();
                    fld._TABLE_NAME = dr.GetString(0);
                    fld.COLUMN_NAME = dr.GetString(1);
                    fld.DATA_TYPE = dr.GetString(2);
                    if (dr.IsDBNull(3))
                        fld.CHARACTER_MAXIMUM_LENGTH = "NULL";
                    else
                        fld.CHARACTER_MAXIMUM_LENGTH = Convert.ToString(dr.GetInt32(3));
                    fld.IS_NULLABLE = dr.GetString(4);
                    if (dr.IsDBNull(5) || dr.GetString(5) == "(NULL)")
                        fld.COLUMN_DEFAULT = "NULL";
                    else
                        fld.COLUMN_DEFAULT = dr.GetString(5);
                    fields.Add(fld);
                }
                dr.Close();
                dr.Dispose();
                dbCmd.Dispose();
            }
            catch (Exception exc)
            {
                logger.Error(exc);
            }
            finally
            {
                if (dr != null)
                    dr.Dispose();
                if (dbCmd != null)
                    dbCmd.Dispose();
            }
            return fields;
        }
        public bool Contains(DbField fld)
        {
            // Uses the same GetKey as Add, so matching depends on how DbField builds its key.
            return data.ContainsKey(fld.GetKey());
        }
        #endregion
    }
}
