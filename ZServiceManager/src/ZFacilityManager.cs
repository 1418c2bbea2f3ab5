/*
 * Checks whether a nursing home code exists in the NursingHomes table. ZPatientManager uses the
 * answer to decide whether to filter its patient query by that code.
 */
using System;
using System.Linq;
using System.Data.SqlClient;

namespace ZService.Manager
{
    public class ZFacilityManager
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public static bool IsExistingNursingCode(SqlConnection zconn, string nhcode)
        {
            bool exist = false;
            try
            {
                string sql = "SELECT * from NursingHomes WHERE Code = @nhcode";
                SqlCommand command = zconn.CreateCommand();
                command.CommandText = sql;
                // A null code is sent as an empty string. One row read is enough to answer true,
                // and any error is logged and answered as false.
                command.Parameters.AddWithValue("@nhcode", nhcode ?? string.Empty);
                SqlDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    exist = true;
                }


                reader.Close();
                reader.Dispose();
                command.Dispose();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return exist;

        }
    }
}
