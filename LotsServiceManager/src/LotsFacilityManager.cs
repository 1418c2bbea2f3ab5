/*
 * Checks whether an institution with a given lookup code exists, by running a parameterised query
 * and reporting whether the reader returns at least one row. Any failure is logged and reported as
 * false.
 */
using System;
using System.Linq;
using NLog;
using System.Data.OleDb;

namespace LotsService.Manager
{
    public class LotsFacilityManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();


        public static bool IsExistingNursingCode(OleDbConnection lotsconn, string nhcode, bool newLots = false)
        {
            string pre = "";
            if (newLots)
            {
                pre = "practicare.";
            }

            bool r = false;
            try
            {
                // OleDb binds the ? placeholder by position, using the single parameter added
                // below. The prefix, unlike the code, is concatenated into the text.
                String selectStmt = @"SELECT InstitutionID, LookupCode, InstitutionName, ADDRESS, SUBURB, PHONE 
                    from " + pre + "InstitutionNew WHERE LookupCode = ?";

                OleDbCommand sqlcom = lotsconn.CreateCommand();
                sqlcom.CommandText = selectStmt;
                // A null code is sent as an empty string, so it matches only rows whose LookupCode
                // is empty.
                sqlcom.Parameters.AddWithValue("LookupCode", nhcode ?? "");
                OleDbDataReader reader = sqlcom.ExecuteReader();
                if (reader.Read())
                {
                    r = true;
                }
                reader.Close();
                reader.Dispose();
                sqlcom.Dispose();
            }
            catch (System.Exception e)
            {
                logger.Error(e);
            }
            return r;
        }
    }
}
