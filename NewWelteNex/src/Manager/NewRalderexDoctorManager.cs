/*
 * Looks up one prescriber by code through the prescriber web service and returns it as a DataRow
 * that uses the legacy doctor column names. GetDoctor first builds the table schema with
 * populateColumns. It then points a PrescriberServiceClient at serverURL plus servicePath, sets
 * user-name credentials, and requests the single code. The first prescriber returned goes through
 * populateDoctor into a RalderexDoctorOld, whose fields are copied into the row. An empty result
 * gives null, and so does any exception, which is only logged.
 */
using WelteNex.Models;
using NewWelteNex.PrescriberService;
using System;
using System.Data;
using System.Linq;
using System.ServiceModel;

namespace NewWelteNex.Manager
{
    public class NewRalderexDoctorManager
    {
        /// <summary>
        /// Joined to serverURL with no separator, so a serverURL that ends in a slash produces a
        /// double slash in the endpoint address.
        /// </summary>
        private const string servicePath = "/Prescriber/PrescriberService";
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The returned row belongs to a local table created here. Callers get null both when no
        /// prescriber matches and when the call fails, so the two cases cannot be told apart.
        /// </summary>
        public static DataRow GetDoctor(string serverURL, string userName, string password, string drcode)
        {
            DataTable dtDoctor = new DataTable();
            populateColumns(dtDoctor);

            try
            {
                using (PrescriberServiceClient client = new PrescriberServiceClient())
                {
                    client.Endpoint.Address = new EndpointAddress(string.Format("{0}{1}", serverURL, servicePath));
                    client.ClientCredentials.UserName.UserName = userName;
                    client.ClientCredentials.UserName.Password = password;

                    // Convert.ToInt32 throws FormatException for a non-numeric drcode, which the
                    // catch below logs, giving null. A null drcode converts to 0, so code 0 is
                    // requested.
                    var request = new GetPrescribersRequest { PrescriberCodes = new[] { Convert.ToInt32(drcode) } };
                    var result = client.GetPrescribers(request);

                    if (result != null && result.Any())
                    {
                        foreach (var pres in result)
                        {
                            // populateDoctor reads prescriber.Address without a null check, so a
                            // prescriber with no address throws here and the whole call returns
                            // null.
                            var doctor = populateDoctor(pres);

                            DataRow dr = dtDoctor.NewRow();
                            dr["DRCODE"] = doctor.Id;
                            dr["DRSNAME"] = doctor.LastName;
                            dr["DRFNAME"] = doctor.FirstName;
                            dr["DRADDRESS"] = doctor.Address;
                            dr["DRSUBURB"] = doctor.Suburb;
                            dr["DRPOSTCODE"] = doctor.Postcode;
                            dr["DRPHONENO"] = doctor.PhoneNumber;
                            dr["DRFAXNO"] = doctor.FaxNumber;
                            // DRMOBILE is always empty because the prescriber data carries no
                            // mobile number.
                            dr["DRMOBILE"] = "";
                            // populateDoctor always sets RegistrationNumber to string.Empty, so
                            // DRPRESCTYP is always empty.
                            dr["DRPRESCTYP"] = doctor.RegistrationNumber;
                            dr["DRPRESCNO"] = doctor.PrescriberNumber;
                            dr["DRSTATE"] = doctor.State;
                            dr["DREMAIL"] = doctor.Email;

                            dtDoctor.Rows.Add(dr);

                            // The loop only serves to take the first element; any further
                            // prescribers are ignored.
                            break; // take only 1st one
                        }
                    }

                    if (dtDoctor.Rows.Count > 0)
                    {
                        return dtDoctor.Rows[0];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return null;
        }

        /// <summary>
        /// Copies address, phone and prescriber-number fields from the service object. Id takes the
        /// numeric prescriber Code, while Code and RegistrationNumber are left empty.
        /// </summary>
        private static RalderexDoctorOld populateDoctor(Prescriber prescriber)
        {
            return new RalderexDoctorOld
            {
                Id = prescriber.Code,
                Code = string.Empty,
                Name = prescriber.FullName,
                Address = prescriber.Address.Line1,
                Address2 = prescriber.Address.Line2,
                Suburb = prescriber.Address.Town,
                Postcode = prescriber.Address.PostCode,
                State = prescriber.Address.State,
                PhoneNumber = prescriber.WorkPhone,
                FaxNumber = prescriber.FaxNumber,
                RegistrationNumber = string.Empty,
                PrescriberNumber = prescriber.PrescriberNumber,
                Email = prescriber.Email
            };
        }

        /// <summary>
        /// Every name written in GetDoctor must appear here, because assigning an unknown column
        /// name on a DataRow throws ArgumentException. The columns are created untyped, so they
        /// hold strings.
        /// </summary>
        private static void populateColumns(DataTable tb)
        {
            string[] fields = { "DRCODE", "DRSNAME", "DRFNAME", "DRADDRESS", "DRSUBURB", "DRPOSTCODE", "DRPHONENO", 
                                  "DRFAXNO", "DRMOBILE", "DRPRESCTYP", "DRPRESCNO", "DRSTATE", "DREMAIL"};
            foreach (var field in fields)
            {
                tb.Columns.Add(new System.Data.DataColumn(field));
            }
        }
    }
}
