/*
 * Loads patient records from the customer web service into DataTables that share one fixed set of
 * column names. LoadAllPatients gathers customer codes by facility, LoadPatients gathers them by
 * name, and GetPatient uses a single code. Each of these opens one client at servicePath, collects
 * the codes, and hands them to GetPatients. GetPatients fetches the customers, optionally keeps
 * only those at a given facility, drops deceased ones through populatePatient, and adds a row for
 * each remaining patient. Exceptions are logged rather than thrown, so callers get whatever rows
 * were added before the failure, or an empty table.
 */
using WelteNex;
using WelteNex.Models;
using NLog;
using System;
using System.Data;
using System.Linq;
using System.ServiceModel;
using NewWelteNex.CustomerService;

namespace NewWelteNex.Manager
{
    public class NewRalderexPatientManager
    {
        /// <summary>
        /// This path is appended directly to serverURL, without trimming a trailing slash.
        /// </summary>
        private const string servicePath = "/Customer/CustomerService";
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public static DataTable LoadAllPatients(string serverURL, string userName, string password, string nhcode, string patname)
        {
            // The columns are added before anything that can fail, so every return carries the
            // same schema even when it has no rows.
            DataTable nullTb = new DataTable();
            populateColumns(nullTb);

            int _nhcode = 0;
            // A non-numeric facility code is logged, and an empty table is returned without
            // contacting the service.
            if (!Int32.TryParse(nhcode, out _nhcode))
            {
                logger.Error("Invalid facility code: " + nhcode);
                return nullTb;
            }

            try
            {
                System.Collections.Generic.List<int> patCodes = new System.Collections.Generic.List<int>();
                using (NewWelteNex.CustomerService.CustomerServiceClient customerServiceClient = new NewWelteNex.CustomerService.CustomerServiceClient())
                {
                    customerServiceClient.Endpoint.Address = new EndpointAddress(serverURL + servicePath);
                    customerServiceClient.ClientCredentials.UserName.UserName = userName;
                    customerServiceClient.ClientCredentials.UserName.Password = password;

                    //retrieve for residential patients
                    NewWelteNex.CustomerService.SearchForCustomersByFacilityRequest request = new NewWelteNex.CustomerService.SearchForCustomersByFacilityRequest();
                    // The four requests below differ only in FacilityKey.Type, so a patient is
                    // found whichever facility type they are recorded under.
                    request.FacilityKey = new FacilityKey();
                    request.FacilityKey.Code = _nhcode;
                    request.FacilityKey.Type = FacilityType.None;

                    NewWelteNex.CustomerService.CustomerIdentifier[] result = customerServiceClient.SearchForCustomersByFacility(request);
                    if (result != null && result.Any())
                    {
                        patCodes.AddRange(result.Select(x => x.Code));
                    }

                    //retrieve for hospital patients
                    request = new NewWelteNex.CustomerService.SearchForCustomersByFacilityRequest();
                    request.FacilityKey = new FacilityKey();
                    request.FacilityKey.Code = _nhcode;
                    request.FacilityKey.Type = FacilityType.Hospital;

                    result = customerServiceClient.SearchForCustomersByFacility(request);
                    if (result != null && result.Any())
                    {
                        patCodes.AddRange(result.Select(x => x.Code));
                    }

                    //retrieve for nursing home patients
                    request = new NewWelteNex.CustomerService.SearchForCustomersByFacilityRequest();
                    request.FacilityKey = new FacilityKey();
                    request.FacilityKey.Code = _nhcode;
                    request.FacilityKey.Type = FacilityType.NursingHome;

                    result = customerServiceClient.SearchForCustomersByFacility(request);
                    if (result != null && result.Any())
                    {
                        patCodes.AddRange(result.Select(x => x.Code));
                    }

                    //retrieve for third party patients
                    request = new NewWelteNex.CustomerService.SearchForCustomersByFacilityRequest();
                    request.FacilityKey = new FacilityKey();
                    request.FacilityKey.Code = _nhcode;
                    request.FacilityKey.Type = FacilityType.ThirdParty;

                    result = customerServiceClient.SearchForCustomersByFacility(request);
                    if (result != null && result.Any())
                    {
                        patCodes.AddRange(result.Select(x => x.Code));
                    }

                    // Duplicates are removed because the same customer can be returned by more
                    // than one type search.
                    patCodes = patCodes.Distinct().ToList();

                    logger.Info(String.Join(",", patCodes));

                    // The codes are sent 500 at a time, so 1,234 codes become calls of 500, 500
                    // and 234. nhcode is passed as null because these codes already came from the
                    // facility search.
                    while (patCodes.Count > 0)
                    {
                        int[] patNumArray = patCodes.Take(500).ToArray();
                        GetPatients(nullTb, customerServiceClient, patNumArray, null);
                        patCodes = patCodes.Skip(500).ToList();
                    }
                }
            }
            catch (Exception ex)
            {

                // If a later batch fails, the rows from earlier batches stay in the returned
                // table.
                logger.Error(ex);
            }

            return nullTb;
        }

        public static DataTable LoadPatients(string serverURL, string userName, string password, string nhcode, string patname)
        {
            DataTable nullTb = new DataTable();
            populateColumns(nullTb);
            try
            {
                System.Collections.Generic.List<int> patCodes = new System.Collections.Generic.List<int>();
                using (NewWelteNex.CustomerService.CustomerServiceClient customerServiceClient = new NewWelteNex.CustomerService.CustomerServiceClient())
                {
                    customerServiceClient.Endpoint.Address = new EndpointAddress(serverURL + servicePath);
                    customerServiceClient.ClientCredentials.UserName.UserName = userName;
                    customerServiceClient.ClientCredentials.UserName.Password = password;

                    // With commas removed as empty entries, "Last, First" splits into two parts
                    // and is read as last name then first name. A null patname throws here and is
                    // caught below, which leaves the table empty.
                    string[] name = patname.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    if (name != null && name.Length == 2)
                    {
                        string lastname = name[0].Trim();
                        string firstname = name[1].Trim();

                        NewWelteNex.CustomerService.SearchForCustomersByNameRequest request = new NewWelteNex.CustomerService.SearchForCustomersByNameRequest();
                        request.FirstName = firstname;
                        request.LastName = lastname;

                        NewWelteNex.CustomerService.CustomerIdentifier[] result = customerServiceClient.SearchForCustomersByName(request);
                        if (result != null && result.Any())
                        {
                            patCodes.AddRange(result.Select(x => x.Code));
                        }
                    }
                    else
                    {
                        // Any input that does not split into exactly two parts, such as a single
                        // word or "a,b,c", is searched in full once as a last name and once as a
                        // first name.
                        NewWelteNex.CustomerService.SearchForCustomersByNameRequest request = new NewWelteNex.CustomerService.SearchForCustomersByNameRequest();
                        request.LastName = patname;

                        NewWelteNex.CustomerService.CustomerIdentifier[] result = customerServiceClient.SearchForCustomersByName(request);
                        if (result != null && result.Any())
                        {
                            patCodes.AddRange(result.Select(x => x.Code));
                        }

                        request = new NewWelteNex.CustomerService.SearchForCustomersByNameRequest();
                        request.FirstName = patname;

                        result = customerServiceClient.SearchForCustomersByName(request);
                        if (result != null && result.Any())
                        {
                            patCodes.AddRange(result.Select(x => x.Code));
                        }
                    }

                    // Only the first 500 distinct codes are looked up, and GetPatients then keeps
                    // only those whose facility matches nhcode.
                    int[] patNumArray = patCodes.Distinct().Take(500).ToArray();
                    GetPatients(nullTb, customerServiceClient, patNumArray, nhcode);
                }
            }
            catch (Exception ex)
            {

                logger.Error(ex);
            }

            return nullTb;
        }

        public static DataRow GetPatient(string serverURL, string userName, string password, int patNum)
        {
            DataTable nullTb = new DataTable();
            populateColumns(nullTb);
            try
            {
                using (NewWelteNex.CustomerService.CustomerServiceClient customerServiceClient = new NewWelteNex.CustomerService.CustomerServiceClient())
                {
                    customerServiceClient.Endpoint.Address = new EndpointAddress(serverURL + servicePath);
                    customerServiceClient.ClientCredentials.UserName.UserName = userName;
                    customerServiceClient.ClientCredentials.UserName.Password = password;

                    // A deceased customer, or a code the service does not return, adds no row, so
                    // null is returned.
                    GetPatients(nullTb, customerServiceClient, new int[] { patNum }, null);

                    if (nullTb.Rows.Count > 0)
                    {
                        // The returned row still belongs to the local table, so its column names
                        // match populateColumns.
                        return nullTb.Rows[0];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {

                logger.Error(ex);
            }

            return null;

        }

        private static void GetPatients(DataTable tb, NewWelteNex.CustomerService.CustomerServiceClient ralderexConn, int[] patNumArray, string nhcode)
        {
            NewWelteNex.CustomerService.GetCustomersRequest getPatRequest = new NewWelteNex.CustomerService.GetCustomersRequest();
            getPatRequest.CustomerCodes = patNumArray;

            // All the codes in the array go to the service in one call.
            Customer[] patInfoArray = ralderexConn.GetCustomers(getPatRequest);
            
            if (patInfoArray != null && patInfoArray.Any())
            {   
                // The facility filter applies only when nhcode is given, and each customer's
                // FacilityKey.Code is compared with nhcode converted by mUtils.ToInt.
                if (!string.IsNullOrEmpty(nhcode))
                {
                    patInfoArray = patInfoArray.Where(x => x.FacilityKey.Code == mUtils.ToInt(nhcode)).ToArray();
                }
                
                foreach (Customer patInfo in patInfoArray)
                {
                    // populatePatient returns null for deceased customers, so no row is added for
                    // them.
                    RalderexPatient patient = populatePatient(patInfo);
                    if (patient != null)
                    {
                        addPatientToDataTable(tb, patient);
                        logger.Info(patient.ToString());
                    }
                }
            }
        }

        private static void addPatientToDataTable(DataTable tb, RalderexPatient patient)
        {
            DataRow dr = tb.NewRow();
            dr["PNUMBER"] = patient.PatientId;
            dr["PSURNAME"] = patient.LastName;
            dr["PFIRSTNAME"] = patient.FirstName;
            dr["PADDRESS"] = patient.Address;
            dr["PSUBURB"] = patient.Suburb;
            dr["PSEX"] = patient.Gender;
            dr["PNURSECODE"] = patient.FacilityCode;
            // Fields with no source in Customer are set to empty strings, and ALREADYIMPORTED
            // always starts as 0.
            dr["PALLERGY"] = "";
            dr["PTITLE"] = patient.Title;
            dr["PPOSTCODE"] = patient.Postcode;
            dr["PPHONENO"] = patient.PhoneNumer;
            dr["PBIRTHDATE"] = patient.DOB;
            dr["PROOMNO"] = "";
            dr["PMEDICARE"] = patient.MedicareCardNo;
            dr["ALREADYIMPORTED"] = 0;
            dr["PCONCTYPE"] = "";
            dr["PCONCNO"] = patient.ConcessionNo;
            dr["PSAFENTNO"] = patient.SafetyNetNo;
            dr["PWARDNO"] = patient.Ward;
            dr["PTYPE"] = patient.Type;
            dr["PREPATNO"] = patient.RepatNo;
            dr["PNOTES"] = patient.Note;
            dr["MedicareExpiryDate"] = patient.MedicareExpiry;
            dr["pstate"] = patient.State;
            dr["email"] = patient.Email;
            dr["AboriginalTorresStraitIslander"] = patient.AboriginalTorresStraitIslander;

            tb.Rows.Add(dr);
        }

        private static void populateColumns(DataTable tb)
        {
            // These names must match the keys used in addPatientToDataTable, or the DataRow
            // indexer throws. The columns are created without a type, so they default to string,
            // and values such as the integer PatientId are stored as text.
            string[] columns = "PNUMBER,PSURNAME,PFIRSTNAME,PADDRESS,PSUBURB,PSEX,PNURSECODE,PALLERGY,PTITLE,PPOSTCODE,PPHONENO,PBIRTHDATE,PROOMNO,PMEDICARE,ALREADYIMPORTED,PCONCTYPE,PCONCNO,PSAFENTNO,PWARDNO,PTYPE,PREPATNO,PNOTES,MedicareExpiryDate,pstate,email,AboriginalTorresStraitIslander".Split(',');

            foreach (string s in columns)
            {
                tb.Columns.Add(new DataColumn(s));
            }
        }

        private static RalderexPatient populatePatient(Customer customer)
        {
            // This logging happens before the deceased check, so deceased customers are logged as
            // well.
            logger.Info(string.Format("FirstName: {0} Email: {1}", customer.FirstName, customer.Email));

            if (customer.Status == CustomerStatus.Deceased)
            {
                return null;
            }

            // Type is always "00" and FaxNumber is always empty. Address, FacilityKey and the
            // other nested members are read without null checks.
            RalderexPatient patient = new RalderexPatient
            {
                Address = customer.Address.Street,
                ConcessionNo = customer.ConcessionCardNumber,
                FacilityCode = Convert.ToString(customer.FacilityKey.Code),
                FirstName = customer.FirstName,
                LastName = customer.LastName,
                MedicareCardNo = customer.MedicareCardNumber,
                PatientId = customer.Code,
                Type = "00",
                Title = customer.Title,
                Postcode = customer.Address.PostCode,
                State = customer.Address.State,
                RepatNo = customer.RepatCardNumber,
                PhoneNumer = customer.HomePhone,
                FaxNumber = string.Empty,
                WorkNumer = customer.WorkPhone,
                DOB = customer.DateOfBirth,
                Gender = convertGender(customer.Sex),
                SafetyNetNo = customer.SafetyNetNumber,
                Suburb = customer.Address.Town,
                Ward = customer.Ward
            };
            // When PrescriberCode has no value, DoctorCode becomes an empty string.
            patient.DoctorCode = customer.PrescriberCode.HasValue ? Convert.ToString(customer.PrescriberCode.Value) : string.Empty;
            patient.Status = customer.Status == CustomerStatus.Deceased ? "X" : "A";
            patient.MedicareExpiry = Convert.ToString(customer.MedicareCardExpiry);
            patient.AboriginalTorresStraitIslander = customer.AboriginalTorresStraitIslander;
            patient.Email = customer.Email;
            return patient;
        }

        /// <summary>
        /// Any Sex value other than Female or Male maps to "U".
        /// </summary>
        private static string convertGender(Sex sex)
        {
            switch (sex)
            {
                case Sex.Female:
                    return "F";
                case Sex.Male:
                    return "M";
                default:
                    return "U";
            }
        }
    }
}
