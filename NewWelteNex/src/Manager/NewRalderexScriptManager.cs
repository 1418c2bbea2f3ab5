/*
 * Reads scripts from the script web service and turns them into DataTables or single rows with the
 * legacy script columns, or into repeat summaries; it can also queue a repeat. Each public method
 * opens its own ScriptServiceClient with endpoint serverURL plus servicePath and user-name
 * credentials. Search calls return script ids. These are fetched in batches of `maximum` by
 * GetRalderexScripts, mapped by populateScript, and written by addToDataRow into a table shaped by
 * populateColumns. Most methods log exceptions and return whatever they gathered; QueueRepeat logs
 * and rethrows.
 */
using WelteNex.Manager;
using WelteNex.Models;
using NewWelteNex.ScriptService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using Repeat = Common.Repeat;

namespace NewWelteNex.Manager
{
    public class NewRalderexScriptManager
    {
        private const string servicePath = "/Script/ScriptService";
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// A separate named logger, so every queue-repeat event is written both to the class log
        /// and to the "QScript" log.
        /// </summary>
        private static readonly NLog.Logger QScriptLogger = NLog.LogManager.GetLogger("QScript");
        /// <summary>
        /// Largest number of script codes sent in one GetScripts call.
        /// </summary>
        private const int maximum = 500;

        /// <summary>
        /// Loads one patient's scripts over a window that counts back lastMaxDays from today. On an
        /// error the table may be empty or only partly filled.
        /// </summary>
        public static DataTable LoadScripts(string serverURL, string userName, string password, long patNum, int lastMaxDays)
        {
            DataTable tb = new DataTable();
            populateColumns(tb);

            try
            {
                using (ScriptServiceClient client = new ScriptServiceClient())
                {
                    client.Endpoint.Address = new EndpointAddress(string.Format("{0}{1}", serverURL, servicePath));
                    client.ClientCredentials.UserName.UserName = userName;
                    client.ClientCredentials.UserName.Password = password;

                    // Both ends are cut to midnight. If today is day D and lastMaxDays is 30, the
                    // window runs from D-30 00:00 to D+1 00:00, so every dispense made today falls
                    // inside it.
                    var fromDate = DateTime.Now.AddDays(lastMaxDays * -1).Date;
                    var toDate = DateTime.Now.AddDays(1).Date;
                    LoadScriptsByPatients(client, tb, new[] { (int)patNum }, fromDate, toDate);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return tb;
        }

        /// <summary>
        /// Takes several patients and caller-supplied dates. Each long patient number is cast to
        /// int, and both dates are cut to midnight, so a toDate of D 15:00 is sent as D 00:00.
        /// </summary>
        public static DataTable LoadScripts(string serverURL, string userName, string password, long[] patNums, DateTime fromDate, DateTime toDate)
        {
            DataTable tb = new DataTable();
            populateColumns(tb);

            try
            {
                logger.Debug(string.Format("LoadScripts, from Date: {0}, to Date: {1}", fromDate.Date, toDate.Date));

                using (ScriptServiceClient client = new ScriptServiceClient())
                {
                    client.Endpoint.Address = new EndpointAddress(string.Format("{0}{1}", serverURL, servicePath));
                    client.ClientCredentials.UserName.UserName = userName;
                    client.ClientCredentials.UserName.Password = password;

                    LoadScriptsByPatients(client, tb, patNums.Select(item => (int)item).ToArray(), fromDate.Date, toDate.Date);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return tb;
        }

        /// <summary>
        /// Searches by dispense date across all patients, then fetches the found scripts in
        /// batches.
        /// </summary>
        public static DataTable LoadScripts(string serverURL, string userName, string password, DateTime fromDate, DateTime toDate)
        {
            DataTable tb = new DataTable();
            populateColumns(tb);

            try
            {
                logger.Debug(string.Format("LoadScripts, from Date: {0}, to Date: {1}", fromDate.Date, toDate.Date));

                using (ScriptServiceClient client = new ScriptServiceClient())
                {
                    client.Endpoint.Address = new EndpointAddress(string.Format("{0}{1}", serverURL, servicePath));
                    client.ClientCredentials.UserName.UserName = userName;
                    client.ClientCredentials.UserName.Password = password;

                    var request = new SearchForScriptsByDispenseDateRequest{FromDateTime = fromDate.Date, ToDateTime = toDate.Date};
                    var scriptIds = client.SearchForScriptsByDispenseDate(request);

                    if (scriptIds != null && scriptIds.Length > 0)
                    {
                        logger.Debug("LoadScripts, Script counts: " + scriptIds.Length);

                        // Integer division gives the number of full batches, and the loop runs one
                        // extra pass for the remainder. For example, 1200 ids give steps = 2 and
                        // batches of 0-499, 500-999 and 1000-1199. For 1000 ids the third pass has
                        // zero codes.
                        var steps = scriptIds.Length / maximum;
                        for (int i = 0; i <= steps; i ++)
                        {
                            int[] codes = scriptIds.Skip(i * maximum).Take(maximum).Select(x => x.Code).ToArray();
                            List<RalderexScript> scripts = GetRalderexScripts(client, codes);
                            if (scripts != null && (scripts.Any()))
                            {
                                foreach (var script in scripts)
                                {
                                    addToDataRow(tb, script);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return tb;
        }

        /// <summary>
        /// Queues a repeat of the given script. The service request needs the script's Mnpn, so the
        /// script is fetched first. If it is missing or has no Mnpn, the method logs a warning and
        /// returns without queuing.
        /// </summary>
        public static void QueueRepeat(string serverURL, string userName, string password, int scriptCode)
        {
            logger.Info("QueueRepeat enter, scriptCode={0}", scriptCode);
            QScriptLogger.Info("QueueRepeat enter, scriptCode={0}", scriptCode);

            try
            {
                using (ScriptServiceClient client = new ScriptServiceClient())
                {
                    client.Endpoint.Address = new EndpointAddress(string.Format("{0}{1}", serverURL, servicePath));
                    client.ClientCredentials.UserName.UserName = userName;
                    client.ClientCredentials.UserName.Password = password;

                    int[] scriptCodes = new[] { scriptCode };
                    GetScriptsRequest r0 = new GetScriptsRequest { ScriptCodes = scriptCodes };
                    Script[] scripts = client.GetScripts(r0);

                    // lookup for the Mnpn of the scriptCode, it's required by QueueRepeatRequest
                    if (scripts != null && scripts.Any() && scripts[0].Mnpn.HasValue)
                    {
                        int mnpn = scripts[0].Mnpn.Value;

                        QueueRepeatRequest request = new QueueRepeatRequest { Mnpn = mnpn, ScriptCode = scriptCode };
                        client.QueueRepeat(request);

                        logger.Info("QueueRepeat succeeded for scriptCode={0}, mnpn={1}", scriptCode, mnpn);
                        QScriptLogger.Info("QueueRepeat succeeded for scriptCode={0}, mnpn={1}", scriptCode, mnpn);
                    }
                    else
                    {
                        // The raw response is written as JSON so that a skipped request can be
                        // diagnosed from the logs.
                        string scriptsJson = scripts == null ? "(null)" : JsonConvert.SerializeObject(scripts);
                        logger.Warn("QueueRepeat skipped for scriptCode={0}: GetScripts response={1}", scriptCode, scriptsJson);
                        QScriptLogger.Warn("QueueRepeat skipped for scriptCode={0}: GetScripts response={1}", scriptCode, scriptsJson);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "QueueRepeat failed for scriptCode={0}", scriptCode);
                QScriptLogger.Error(e, "QueueRepeat failed for scriptCode={0}", scriptCode);
                // Unlike the other methods, failures reach the caller. A bare throw keeps the
                // original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Returns the first mapped script as a row, or null. A scriptNum outside int range makes
        /// Convert.ToInt32 throw OverflowException, which is logged and gives null.
        /// </summary>
        public static DataRow GetScript(string serverURL, string userName, string password, long scriptNum)
        {
            DataTable tb = new DataTable();
            populateColumns(tb);

            try
            {
                using (ScriptServiceClient client = new ScriptServiceClient())
                {
                    client.Endpoint.Address = new EndpointAddress(string.Format("{0}{1}", serverURL, servicePath));
                    client.ClientCredentials.UserName.UserName = userName;
                    client.ClientCredentials.UserName.Password = password;

                    int[] scriptCodes = new[] { Convert.ToInt32(scriptNum) };
                    List<RalderexScript> scripts = GetRalderexScripts(client, scriptCodes);
                    if (scripts != null && (scripts.Any()))
                    {
                        var script = scripts[0];
                        addToDataRow(tb, script);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            // This check sits outside the try, so both an error and an empty result lead to null.
            if (tb.Rows.Count > 0)
                return tb.Rows[0];
            else
                return null;
        }

        /// <summary>
        /// Builds a repeat summary for a patient. It collects all of the patient's scripts up to
        /// now, then keeps the most recent dispense for each original script number. Scripts with
        /// status "X" are skipped.
        /// </summary>
        public static RalderexRepeatManager GetRepeatsLeft(string serverURL, string userName, string password, long patNum)
        {
            RalderexRepeatManager mrm = new RalderexRepeatManager();

            var scriptsList = new List<RalderexScript>();

            try
            {
                logger.Debug("Testing Ralderex API: before calling");

                using (ScriptServiceClient client = new ScriptServiceClient())
                {
                    client.Endpoint.Address = new EndpointAddress(string.Format("{0}{1}", serverURL, servicePath));
                    client.ClientCredentials.UserName.UserName = userName;
                    client.ClientCredentials.UserName.Password = password;

                    // Only ToDateTime is set here, unlike LoadScriptsByPatients, which also sets
                    // FromDateTime.
                    var request = new SearchForScriptsByCustomerCodesRequest()
                    {
                        CustomerCodes = new[] { (int)patNum },
                        ToDateTime = DateTime.Now
                    };
                    var scriptIds = client.SearchForScriptsByCustomerCodes(request);

                    if (scriptIds != null && scriptIds.Length > 0)
                    {
                        logger.Debug("GetRepeatsLeft, Script counts: " + scriptIds.Length);

                        var steps = scriptIds.Length / maximum;
                        for (int i = 0; i <= steps; i++)
                        {
                            int[] codes = scriptIds.Skip(i * maximum).Take(maximum).Select(x => x.Code).ToArray();
                            // GetRalderexScripts returns a new list and never null, so AddRange is
                            // safe to call. If a later batch throws, the earlier batches stay in
                            // scriptsList.
                            scriptsList.AddRange(GetRalderexScripts(client, codes));
                        }
                    }
                }

                logger.Debug("Testing Ralderex API: after calling");
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            // The summary is still built after an error, from whatever scripts were collected
            // before the error.
            List<Repeat> rs = new List<Repeat>();
            var sCodes = new List<string>();

            if (scriptsList != null && scriptsList.Count > 0)
            {
                // Newest first, so the first script seen for each OriginalScriptNumber is the
                // latest dispense. For example, if original "100" was dispensed on the 1st and the
                // 10th, the 10th is kept. An "X" script is skipped before its number is recorded,
                // so an older non-"X" dispense of the same original can still be kept.
                foreach (var item in scriptsList.OrderByDescending(x => x.DateDispensed))
                {
                    if (sCodes.Contains(item.OriginalScriptNumber) || item.Status == "X")
                        continue;

                    var r = mrm.PopRepeat(item);
                    rs.Add(r);
                    // The key stored comes from the Repeat that PopRepeat returns, while the check
                    // above reads it from the script.
                    sCodes.Add(r.OriginalScriptNumber);
                }
            }

            mrm.Repeats.AddRange(rs);
            return mrm;
        }

        /// <summary>
        /// Shared by the first two LoadScripts overloads. It has no catch, so an error in a later
        /// batch goes to the caller's handler, and the rows already added stay in tb.
        /// </summary>
        private static void LoadScriptsByPatients(ScriptServiceClient client, DataTable tb, int[] patNums, DateTime fromDate, DateTime toDate)
        {
            var request = new SearchForScriptsByCustomerCodesRequest()
            {
                CustomerCodes = patNums,
                FromDateTime = fromDate,
                ToDateTime = toDate
            };
            var scriptIds = client.SearchForScriptsByCustomerCodes(request);
            if (scriptIds != null && scriptIds.Length > 0)
            {
                logger.Debug("LoadScripts, Script counts: " + scriptIds.Length);

                var steps = scriptIds.Length / maximum;
                for (int i = 0; i <= steps; i++)
                {
                    int[] codes = scriptIds.Skip(i * maximum).Take(maximum).Select(x => x.Code).ToArray();
                    List<RalderexScript> scripts = GetRalderexScripts(client, codes);
                    if (scripts != null && (scripts.Any()))
                    {
                        foreach (var script in scripts)
                        {
                            addToDataRow(tb, script);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends all the codes in one GetScripts call and maps each result with populateScript. It
        /// returns an empty list, never null, when nothing comes back.
        /// </summary>
        private static List<RalderexScript> GetRalderexScripts(ScriptServiceClient client, int[] scriptCodes)
        {
            logger.Debug("enter GetRalderexScripts, Script Codes: " + string.Join(",", scriptCodes));

            List<RalderexScript> scriptList = new List<RalderexScript>();

            var request = new GetScriptsRequest { ScriptCodes = scriptCodes };
            var scripts = client.GetScripts(request);

            if (scripts != null && scripts.Length > 0)
            {
                foreach (var script in scripts)
                {
                    var s1 = populateScript(script);
                    scriptList.Add(s1);
                }
            }

            return scriptList;
        }

        /// <summary>
        /// Writes only the script columns; the drug description, barcode and pack columns stay
        /// DBNull. Every name written here must exist in populateColumns, or the assignment throws.
        /// </summary>
        private static void addToDataRow(DataTable tb, RalderexScript script)
        {
            DataRow dr = tb.NewRow();
            dr["SDRUGCODE"] = script.DrugCode;
            dr["SSIGS"] = script.Direction1;
            dr["SRXNO"] = script.ScriptNumber;
            dr["SSTATUS"] = script.Status;
            dr["SDISPDATE"] = script.DateDispensed;
            dr["SQTY"] = script.Qty;
            dr["SPATNO"] = script.PatientId;
            dr["SORIGRXNO"] = script.OriginalScriptNumber;
            dr["SMAXDISP"] = script.NumOfRepeats;
            dr["SDISPNO"] = script.DispenseNo;
            dr["SISMEDCHART"] = script.IsMedChart;
            dr["SRXDATE"] = script.DateScripted;
            dr["SCRIPTCODE"] = script.ScriptCode;
            tb.Rows.Add(dr);
        }

        /// <summary>
        /// Maps a service script to RalderexScript. A mapping error is logged and a partly filled
        /// object is still returned, not skipped.
        /// </summary>
        private static RalderexScript populateScript(Script script)
        {
            RalderexScript ralderexScript = new RalderexScript();
            logger.Debug("enter populateScript");
            try
            {
                logger.Debug(string.Format("ScriptCode: {0}, ScriptNumber: {1}", script.Code, script.ScriptNumber));
                logger.Debug("OriginalScriptNumber: " + script.OriginalScriptNumber);
                ralderexScript.ScriptCode = script.Code;
                // If ScriptNumber is not numeric, this throws and the rest of the mapping is
                // skipped. The object is then returned with only ScriptCode set.
                ralderexScript.ScriptNumber = Convert.ToInt64(script.ScriptNumber);
                ralderexScript.DateDispensed = script.DispensedDate;
                ralderexScript.DateScripted = script.ScriptDate;
                ralderexScript.PatientId = script.CustomerCode;
                // Falls back to the script's own number when it has no original. An original
                // script therefore groups with its repeats under one key in GetRepeatsLeft.
                ralderexScript.OriginalScriptNumber = string.IsNullOrEmpty(script.OriginalScriptNumber) ?
                                                                                                                      script.ScriptNumber :
                                                                                                                      script.OriginalScriptNumber;
                ralderexScript.DrugCode = Convert.ToString(script.ProductCode);
                ralderexScript.GenericCode = string.Empty;
                ralderexScript.Qty = (double)script.DispensedQuantity;
                ralderexScript.DispenseNo = script.TimesDispensed;
                ralderexScript.NumOfRepeats = script.NumberOfRepeats;
                ralderexScript.FacilityCode = string.Empty;
                ralderexScript.Direction1 = script.ScriptInstructions;
                ralderexScript.Direction2 = string.Empty;
                ralderexScript.Direction3 = string.Empty;
                ralderexScript.IsCancelled = script.IsDeleted;
                ralderexScript.IsDeferred = script.IsDeferred;
                ralderexScript.IsOwing = script.IsOwing;
                ralderexScript.IsMedChart = script.IsMedChart;
                logger.Debug(string.Format("script IsMedChart : {0}, ScriptNumber: {1}", script.IsMedChart, script.ScriptNumber));
                // A deferred script gets one extra repeat. For example, NumberOfRepeats 2 on a
                // deferred script gives 3, and that value is written to SMAXDISP.
                if (ralderexScript.IsDeferred)
                {
                    ralderexScript.NumOfRepeats++;
                }
                logger.Debug(ralderexScript.ToString());
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return ralderexScript;
        }

        /// <summary>
        /// The first 18 columns match the layout in GetDrugDataRow. SISMEDCHART, SRXDATE and
        /// SCRIPTCODE are added because addToDataRow writes them. All the columns are created
        /// untyped, so they hold strings.
        /// </summary>
        private static void populateColumns(DataTable tb)
        {
            string[] fields = {"SDRUGCODE",      "SDRUGDESC",  "SALTDESC",     "SSIGS", "SRXNO",     "SSTATUS", 
                                      "SDISPDATE",     "SQTY",       "SPATNO", 
                                      "SORIGRXNO",      "SMAXDISP",     "SDISPNO",        "AUSTR",        "BARCODE",   "STRENGTH",       
                                      "PACKSIZE",    "FORM",    "SCHEDULE", "SISMEDCHART", "SRXDATE",  "SCRIPTCODE" };
            foreach (var field in fields)
            {
                tb.Columns.Add(new System.Data.DataColumn(field));
            }
        }
    }
}
