/*
 * Looks up one POSGEN record whose key is type "H" plus the given gencode, using the legacy
 * data-access client, and builds a display name from the record's name and name2 fields. The
 * result is an empty string when no record matches, when both fields are blank, or when the lookup
 * throws; a thrown exception is logged.
 */
using System;
using WelteNex.DataAccessApi;
using NLog;

namespace WelteNex.Manager
{
    public class RalderexGenericManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        internal static string GetGenericName(LegacyDataAccessServiceClient ralderexConn, string gencode)
        {
            var genericName = string.Empty;

            try
            {
                var req = new FindRecordsRequest()
                {
                    Table = "POSGEN",
                    KeyNumber = 1,
                    MaximumCount = 1,
                    BeginKeyFields = new Field[]
                                  {
                                      new Field(){Name = "type", Value = "H"},
                                      new Field(){Name = "seqnumb", Value = gencode}
                                  }
                };

                // Giving the same fields as both range ends limits the search to an exact key
                // match.
                req.EndKeyFields = req.BeginKeyFields;
                var resp = ralderexConn.LegacyFindRecords(req);

                if (resp.Records != null)
                {
                    // Every branch below ends in break, so only the first record is ever read. For
                    // example, name "ABC" with name2 "XYZ" gives "ABC XYZ". A blank name2 gives
                    // name alone, a blank name gives name2 alone, and two blanks leave the empty
                    // string.
                    foreach (var record in resp.Records)
                    {
                        var name = mUtils.ToZ(record, "name").Trim();
                        var name2 = mUtils.ToZ(record, "name2").Trim();

                        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(name2))
                        {
                            genericName = string.Format("{0} {1}", name, name2);
                            break;
                        }
                        if (!string.IsNullOrEmpty(name) && string.IsNullOrEmpty(name2))
                        {
                            genericName = name;
                            break;
                        }
                        if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(name2))
                        {
                            break;
                        }

                        genericName = name2;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // genericName is set only just before a break, so a failure leaves it empty and
                // the caller gets an empty string instead of the exception.
                logger.Error(ex);
            }

            return genericName;
        }
    }
}
