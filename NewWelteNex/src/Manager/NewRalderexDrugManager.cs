/*
 * Fetches one product by code from the product web service and converts it either to a
 * RalderexDrug or to a DataRow that uses the legacy drug and script column names. GetDrug sets the
 * endpoint and credentials and asks for the product together with its form attributes. It logs
 * both the request and the response as JSON, then maps the first product through popDrug.
 * GetDrugDataRow builds the column schema, calls GetDrug, and fills only the drug-related columns.
 * Failures are logged and turn into null.
 */
using WelteNex.Models;
using NewWelteNex.ProductService;
using Newtonsoft.Json;
using System;
using System.Data;
using System.ServiceModel;

namespace NewWelteNex.Manager
{
    public class NewRalderexDrugManager
    {
        private const string servicePath = "/Product/ProductService";
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public static RalderexDrug GetDrug(string serverURL, string userName, string password, string prod_no)
        {
            try
            {
                using (ProductServiceClient client = new ProductServiceClient())
                {
                    client.Endpoint.Address = new EndpointAddress(string.Format("{0}{1}", serverURL, servicePath));
                    client.ClientCredentials.UserName.UserName = userName;
                    client.ClientCredentials.UserName.Password = password;

                    // Form attributes are requested so that popDrug can take Form from
                    // FormAttributes.FormShortName. A non-numeric prod_no makes Convert.ToInt32
                    // throw, and the catch below turns that into null.
                    var request = new GetProductsRequest { IncludeFormAttributes = true, ProductCodes = new[] { Convert.ToInt32(prod_no) } };
                    logger.Info("Drug Request: {0}", JsonConvert.SerializeObject(request));
                    var result = client.GetProducts(request);

                    // Only the first product is used even when several come back. Null or empty
                    // results fall through to the final return null.
                    if (result != null && result.Length > 0)
                    {
                        logger.Info("Drug Response: {0}", JsonConvert.SerializeObject(result));
                        return popDrug(result[0]);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return null;
        }

        private static RalderexDrug popDrug(Product product)
        {
            RalderexDrug ralderexDrug = new RalderexDrug();

            // The drug code is the Mnpn when it is present and not -1. Otherwise it is "Z"
            // followed by the product code. For example, Mnpn null with Code 1234 gives "Z1234",
            // while Mnpn 5678 gives "5678".
            if (!product.Mnpn.HasValue || product.Mnpn.Value == -1)
            {
                ralderexDrug.Code = string.Format("Z{0}", product.Code);
            }
            else
            {
                ralderexDrug.Code = Convert.ToString(product.Mnpn.Value);
            }
            ralderexDrug.Barcode = product.PrimaryBarcode;
            ralderexDrug.DrugName = product.Name;
            // Each nullable numeric field becomes its string form, or an empty string when it has
            // no value.
            ralderexDrug.GenericCode = product.GenericCode.HasValue ? Convert.ToString(product.GenericCode.Value) : string.Empty;
            ralderexDrug.Form = product.FormCode.HasValue ? Convert.ToString(product.FormCode.Value) : string.Empty;
            ralderexDrug.AUSTR = product.AustralianDrugNumber.HasValue ? Convert.ToString(product.AustralianDrugNumber.Value) : string.Empty;
            ralderexDrug.PackSize = product.QuantityPerPackage;
            ralderexDrug.Schedule = product.DrugSchedule.HasValue ? Convert.ToString(product.DrugSchedule.Value) : string.Empty;
            ralderexDrug.AltName = product.GenericName;
            // This overwrites the FormCode value set above. Form therefore ends up as the form
            // short name, or as empty when no form attributes came back.
            ralderexDrug.Form = product.FormAttributes == null ? string.Empty : product.FormAttributes.FormShortName;
            return ralderexDrug;
        }

        /// <summary>
        /// The columns match the first 18 columns of the script table in NewRalderexScriptManager,
        /// but only the drug columns get values here. The script columns stay DBNull. The row is
        /// created from dtDrug but never added to dtDrug.Rows.
        /// </summary>
        public static DataRow GetDrugDataRow(string serverURL, string userName, string password, string prod_no)
        {
            DataTable dtDrug = new DataTable();

            string[] fields = {"SDRUGCODE",     "SDRUGDESC",  "SALTDESC",     "SSIGS", "SRXNO",     "SSTATUS", 
                                      "SDISPDATE",     "SQTY",       "SPATNO", 
                                      "SORIGRXNO",      "SMAXDISP",     "SDISPNO",        "AUSTR",        "BARCODE",   "STRENGTH",      
                                      "PACKSIZE",    "FORM",    "SCHEDULE" };
            foreach (var field in fields)
            {
                dtDrug.Columns.Add(new System.Data.DataColumn(field));
            }
            // Called only after the schema is built. A null result, meaning not found or failed,
            // is passed on as null.
            var ralderexDrug = GetDrug(serverURL, userName, password, prod_no);
            if (ralderexDrug == null)
            {
                return null;
            }

            DataRow dr = dtDrug.NewRow();
            dr["SDRUGCODE"] = ralderexDrug.Code;
            dr["SDRUGDESC"] = ralderexDrug.DrugName;
            dr["SALTDESC"] = ralderexDrug.AltName;
            dr["PACKSIZE"] = ralderexDrug.PackSize;
            dr["FORM"] = ralderexDrug.Form;
            dr["SCHEDULE"] = ralderexDrug.Schedule;

            dr["AUSTR"] = ralderexDrug.AUSTR;
            dr["BARCODE"] = ralderexDrug.Barcode;
            // popDrug never sets Strength, so this copies whatever the RalderexDrug object holds
            // by default.
            dr["STRENGTH"] = ralderexDrug.Strength;

            return dr;
        }
    }
}
