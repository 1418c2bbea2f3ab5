/*
 * Looks up RXPERS records of type "4" by key 2, which holds type plus rcode, through the legacy
 * client. GetNusingHomeNum maps a code to its seqnumb, and IsExistingNursingCode turns that lookup
 * into a yes or no. GetAllNusingHomes returns seqnumb-to-code pairs for up to 100 records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelteNex.DataAccessApi;

using NLog;

namespace WelteNex.Manager
{
    public class RalderexFacilityManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// True only when a matching record exists and its seqnumb text is non-empty.
        /// </summary>
        public static bool IsExistingNursingCode(LegacyDataAccessServiceClient ralderexConn, string nhcode)
        {
            return !string.IsNullOrEmpty(GetNusingHomeNum(ralderexConn, nhcode));
        }

        public static string GetNusingHomeNum(LegacyDataAccessServiceClient ralderexConn, string nhcode)
        {
            // The code is upper-cased and left-padded with spaces to ten characters before it is
            // used as the key; for example, "abc" becomes seven spaces followed by "ABC". Longer
            // codes are not cut, and a null nhcode throws here.
            nhcode = nhcode.ToUpper().PadLeft(10);

            FindRecordsRequest findReq;
            FindRecordsResponse findResp;

            string result = null;

            findReq = new FindRecordsRequest
            {
                Table = "RXPERS",
                KeyNumber = 2,

                MaximumCount = 100,

                BeginKeyFields = new Field[] { 
                    new Field { Name = "type", Value = "4" }, 
                    new Field { Name = "rcode", Value = nhcode} },

                EndKeyFields = new Field[] { 
                    new Field { Name = "type", Value = "4"},
                    new Field { Name = "rcode", Value = nhcode} }
            };

            findResp = ralderexConn.LegacyFindRecords(findReq);

            // Returns null when nothing matches. With several matches, only the first seqnumb is
            // used.
            if (findResp.Records != null && findResp.Records.Any())
                result = mUtils.ToZ(findResp.Records[0], "seqnumb");
            return result;
        }

        public static Dictionary<string, string> GetAllNusingHomes(LegacyDataAccessServiceClient ralderexConn)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();


            FindRecordsRequest findReq;
            FindRecordsResponse findResp;



            findReq = new FindRecordsRequest
            {
                Table = "RXPERS",
                KeyNumber = 2,

                MaximumCount = 100,

                BeginKeyFields = new Field[] { 
                    new Field { Name = "type", Value = "4" }},

                EndKeyFields = new Field[] { 
                    new Field { Name = "type", Value = "4"}}
            };

            findResp = ralderexConn.LegacyFindRecords(findReq);

            if (findResp.Records != null)
                foreach (var rec in findResp.Records)
                {
                    // seqnumb is the dictionary key, so a repeated seqnumb makes Add throw
                    // ArgumentException. rcode values are trimmed, unlike the padded form that
                    // GetNusingHomeNum queries with.
                    result.Add(mUtils.ToZ(rec, "seqnumb"), mUtils.ToZ(rec, "rcode").Trim());
                }
            return result;
        }
    }
}
