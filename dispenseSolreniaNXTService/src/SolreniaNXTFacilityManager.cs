/*
 * Checks facility codes against the local FREDNXT_FACILITYs table and downloads the facility list
 * from the Solrenia NXT API. The database check logs errors and answers false, while the API call
 * rethrows them, so callers must handle failures differently for each.
 */
using dispenseSolreniaNXTService.Models;
using NorviDor.Data.DomainModels;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace dispenseSolreniaNXTService
{
    public class SolreniaNXTFacilityManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Returns true only when some facility's FastCode equals nhcode under the database's
        /// comparison. A missing code and a database error both give false.
        /// </summary>
        public static bool IsExistingNursingCode(string connectString, string nhcode)
        {
            bool ret = false;
            try
            {
                using (var ppm = new PppModel(connectString))
                {
                    var fac = ppm.FREDNXT_FACILITYs.Where(x => x.FastCode == nhcode).FirstOrDefault();
                    if (fac != null)
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return ret;
        }

        /// <summary>
        /// Follows the same pattern as the prescriber download: an optional modifiedDateTime filter
        /// in "s" format, an empty list on a non-success status, and exceptions passed to the
        /// caller.
        /// </summary>
        public async static Task<List<SolreniaNXTFacility>> GetAllFacilities(string apiURL, string solreniaAccessKey, string subscriptionKey, DateTime? lastUpdatedTime, bool isSolreniaDispensePlus)
        {
            List<SolreniaNXTFacility> facList = new List<SolreniaNXTFacility>();
            try
            {
                NameValueCollection newUrl = HttpUtility.ParseQueryString(string.Empty);

                if (lastUpdatedTime != null)
                {
                    newUrl["modifiedDateTime"] = ((DateTime)lastUpdatedTime).ToString("s");
                }

                // With no date the URL ends in a bare "?", because the empty collection renders as
                // an empty string.
                string URL = apiURL + "/Facilities" + "?" + newUrl;

                using (var client = HttpHelper.GetHttpClient(solreniaAccessKey, subscriptionKey, isSolreniaDispensePlus))
                {
                   
                    HttpResponseMessage response = await client.GetAsync(URL);
                    if (response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        facList = JsonConvert.DeserializeObject<List<SolreniaNXTFacility>>(result); 
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return facList;
        }

    }
}
