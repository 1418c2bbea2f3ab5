/*
 * Asks the facility web service whether a nursing-home code exists. It requests one FacilityKey of
 * type NursingHome and answers true if the service returns any facility. Every failure, including
 * a non-numeric nhcode that Convert.ToInt32 rejects, is logged and reported as false, the same as
 * a code that was not found.
 */
using NewWelteNex.FacilityService;
using System;
using System.Linq;
using System.ServiceModel;

namespace NewWelteNex.Manager
{
    public class NewRalderexFacilityManager
    {
        private const string servicePath = "/Facility/FacilityService";
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public static bool IsExistingNursingCode(string serverURL, string userName, string password, string nhcode)
        {
            bool ret = false;

            try
            {
                using (FacilityServiceClient client = new FacilityServiceClient())
                {
                    client.Endpoint.Address = new EndpointAddress(string.Format("{0}{1}", serverURL, servicePath));
                    client.ClientCredentials.UserName.UserName = userName;
                    client.ClientCredentials.UserName.Password = password;

                    // Only the NursingHome facility type is included in the key, so this is not a
                    // general code lookup.
                    var key = new FacilityKey() { Code = Convert.ToInt32(nhcode), Type = FacilityType.NursingHome };
                    var request = new GetFacilitiesRequest() { FacilityKeys = new[] { key } };
                    var result = client.GetFacilities(request);

                    if (result != null && result.Any())
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return ret;
        }
    }
}
