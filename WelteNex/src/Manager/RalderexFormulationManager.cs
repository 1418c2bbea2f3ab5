/*
 * Turns a code into a name with one keyed find on the legacy data service, logging failures
 * instead of passing them to the caller.
 */
using System;
using WelteNex.DataAccessApi;

using NLog;

namespace WelteNex.Manager
{
    public class RalderexFormulationManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

      
        /// <summary>
        /// Returns the trimmed name of the RXPERS type "8" record with seqnumb = rxform. Gives an
        /// empty string when nothing is found or on any logged exception.
        /// </summary>
        internal static string GetForm(LegacyDataAccessServiceClient ralderexConn, string rxform)
        {
            var result = string.Empty;
            try
            {
        
                FindRecordsRequest findReq;
                FindRecordsResponse findResp;

                // MaximumCount of 1 asks for at most one record, so the loop below reads only the
                // first.
                findReq = new FindRecordsRequest
                {
                    Table = "RXPERS",
                    KeyNumber = 1,

                    MaximumCount = 1,

                    BeginKeyFields = new Field[] { 
                    new Field { Name = "type", Value = "8" }, 
                    new Field { Name = "seqnumb", Value = rxform} }
                };

                // Sharing the begin key array as the end key limits the range to an exact type "8"
                // plus rxform match.
                findReq.EndKeyFields = findReq.BeginKeyFields;
                findResp = ralderexConn.LegacyFindRecords(findReq);
                if (findResp.Records != null)
                {
                    foreach (Record record in findResp.Records)
                    {
                        result = mUtils.ToZ(record, "name").Trim();
                        break;
                    }
                }
            }

            catch (Exception ex)
            {
                // A null connection or a failed service call ends up here, so the result stays
                // empty.
                logger.Error(ex);
            }

            return result;
        }
    }
}
