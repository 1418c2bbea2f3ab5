/*
 * Builds drug data for a product number from several legacy lookups. GetDrug first resolves an
 * MNPN from PRODUCT7, then reads the PRODUCT1 record for the given business code and product.
 * popDrug turns that record into a RalderexDrug and calls the generic and formulation managers to
 * fill AltName and Form. GetDrugDataRow wraps GetDrug and copies the result into a DataRow with an
 * eighteen-column layout.
 */
using System;
using System.Data;
using WelteNex.DataAccessApi;
using WelteNex.Models;
using NLog;

namespace WelteNex.Manager
{
    public class RalderexDrugManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public static RalderexDrug GetDrug(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, string prod_no)
        {
         
            // GetMNPN runs before the product lookup, even when PRODUCT1 has no match. A result of
            // -1 selects the Z-prefixed code in popDrug.
            int mnpn = GetMNPN(ralderexConn, prod_no);

            FindRecordsRequest findReq;
            FindRecordsResponse findResp;

            findReq = new FindRecordsRequest
            {
                Table = "PRODUCT1",
                KeyNumber = 1,
                BeginKeyFields = new Field[] { 
                    new Field { Name = "phcode", Value = ralderexBusinessCode }, 
                    new Field { Name = "prod_no", Value = prod_no } },
                EndKeyFields = new Field[] { 
                    new Field { Name = "phcode", Value = ralderexBusinessCode }, 
                    new Field { Name = "prod_no", Value = prod_no } },
                MaximumCount = 1
            };
            findResp = ralderexConn.LegacyFindRecords(findReq);
            // Returns null when no PRODUCT1 record matches. Otherwise only the first record is
            // used.
            return findResp.Records==null || findResp.Records.Length==0 ? null : popDrug(ralderexConn,  findResp.Records[0], mnpn);
        }

 
        private static RalderexDrug popDrug(LegacyDataAccessServiceClient ralderexConn,  Record record, int mnpn)
        {
            var dispSet = mUtils.ToZ(record, "dispset").Trim();

            var info = new RalderexDrug();

            // Without an MNPN, the code falls back to Z plus the trimmed product number; for
            // example, prod_no " 4711 " becomes "Z4711".
            if (mnpn == -1)
            {
                info.Code = String.Format("Z{0}", mUtils.ToZ(record, "prod_no").Trim());
            }
            else
            {
                info.Code = mnpn.ToString();
            }
            info.Barcode = mUtils.ToZ(record, "prdbar").Trim();
            info.DrugName = mUtils.ToZ(record, "name").Trim();
            info.GenericCode = mUtils.SetEmptyIfTooShort(mUtils.ToZ(record, "_generic").Trim(),1);
            info.Form = mUtils.ToZ(record, "rxform").Trim();
            info.AUSTR = mUtils.SetEmptyIfTooShort(mUtils.ToZ(record, "pm").Trim(),1);
            info.PackSize = mUtils.ToInt(record, "qty1");
            // Schedule is the third character of the trimmed dispset; for example, "AB5X" gives
            // "5". Shorter values leave Schedule at its constructor default of empty.
            if (dispSet.Length >= 3)
                info.Schedule = dispSet.Substring(2, 1);

            // These calls must follow the assignments above. GetGenericName uses the GenericCode
            // just set, and GetForm receives the raw rxform value, whose result then replaces
            // Form.
            info.AltName = RalderexGenericManager.GetGenericName(ralderexConn, info.GenericCode);
            info.Form = RalderexFormulationManager.GetForm(ralderexConn, info.Form);

            return info;
        }
        /// <summary>
        /// Returns the seqnumb of the first PRODUCT7 record for prod_no. It returns -1 when there
        /// is no record or when the lookup throws; the exception is logged and not rethrown.
        /// </summary>
        public static int GetMNPN(LegacyDataAccessServiceClient ralderexConn, string prod_no)
        {
            int result = -1;
            try
            {

                FindRecordsRequest findReq;
                FindRecordsResponse findResp;
                findReq = new FindRecordsRequest
                {
                    Table = "PRODUCT7",
                    KeyNumber = 1,
                    BeginKeyFields = new Field[] {
                    new Field { Name = "prod_no", Value = prod_no } },
                    EndKeyFields = new Field[] { 
                    new Field { Name = "prod_no", Value = prod_no } },
                    MaximumCount = 1
                };
                findResp = ralderexConn.LegacyFindRecords(findReq);
                if (findResp.Records != null && findResp.Records.Length > 0)
                {
                    result = mUtils.ToInt(findResp.Records[0], "seqnumb");
                }


            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Returns null when GetDrug finds nothing. The row comes from tb but is never added to
        /// tb.Rows, so it is returned detached. Columns not assigned below, such as SSIGS or SQTY,
        /// stay DBNull. STRENGTH holds the constructor's empty string because popDrug does not set
        /// it.
        /// </summary>
        public static DataRow GetDrugDataRow(LegacyDataAccessServiceClient ralderexConn,string ralderexBusinessCode, string prod_no)
        {
            var tb = new DataTable();
         
            string[] colNames = new string[]{
                    "SDRUGCODE", "SDRUGDESC", "SALTDESC", "SSIGS",
                    "SRXNO", "SSTATUS", "SDISPDATE", "SQTY", "SPATNO",
                    "SORIGRXNO", "SMAXDISP", "SDISPNO",
                    "AUSTR", "BARCODE", "STRENGTH", "PACKSIZE", "FORM", "SCHEDULE"};
            foreach (string colName in colNames)
            {
                tb.Columns.Add(new DataColumn(colName));
            }

            RalderexDrug info = GetDrug(ralderexConn, ralderexBusinessCode, prod_no);
            if (info == null) return null;

            var dr = tb.NewRow();

            dr["SDRUGCODE"] = info.Code;
            dr["SDRUGDESC"] = info.DrugName;
            dr["SALTDESC"] = info.AltName;
            dr["PACKSIZE"] = info.PackSize;
            dr["FORM"] = info.Form;
            dr["SCHEDULE"] = info.Schedule;
            dr["AUSTR"] = info.AUSTR;
            dr["BARCODE"] = info.Barcode;
            dr["STRENGTH"] = info.Strength;
            return dr;
        }
    }
}
