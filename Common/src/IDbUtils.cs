using System;
using System.Data;

namespace Common
{
    /// <summary>
    /// Provider-neutral ADO.NET helpers.
    /// </summary>
    public static class IDbUtils
    {
        /// <summary>
        /// Makes a parameter of the command's own provider; null is sent as DBNull. The caller adds it
        /// to the command.
        /// </summary>
        public static IDbDataParameter CreateParameter(IDbCommand cmd, string name, object value)
        {
            IDbDataParameter p = cmd.CreateParameter();
            p.ParameterName = name;
            p.Value = value ?? DBNull.Value;
            return p;
        }
    }
}
