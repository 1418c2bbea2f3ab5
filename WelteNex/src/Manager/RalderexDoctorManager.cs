/*
 * Looks up one prescriber record through the legacy data-access client and returns it as a DataRow
 * with a fixed eleven-column layout. GetDoctorNew queries the PRESCRIBERS table by seqnumb alone.
 * GetDoctorOld queries RXPERS with a type of "2" ahead of seqnumb. Both methods build their table
 * with populateColumns, map the first returned record through their own populate method, and copy
 * the values into the row. Both paths produce the same columns, so callers can treat either result
 * the same way. The old path fills DRPRESCTYP from co_code, while the new path leaves it empty.
 */
using System;
using System.Data;
using WelteNex.DataAccessApi;
using WelteNex.Models;
using NLog;

namespace WelteNex.Manager
{
    public class RalderexDoctorManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Searches PRESCRIBERS for seqnumb = drcode. Returns null when there is none.
        /// </summary>
        public static DataRow GetDoctorNew(LegacyDataAccessServiceClient ralderexConn, string drcode)
        {
            // The table only supplies the returned row's column schema. populateColumns must run
            // before NewRow, or the named column assignments below would throw because those
            // columns would not exist.
            var tb = new DataTable();
            populateColumns(tb);

            FindRecordsRequest findReq;
            FindRecordsResponse findResp;

            findReq = new FindRecordsRequest
            {
                Table = "PRESCRIBERS",
                KeyNumber = 1, 
                MaximumCount = 10,
                BeginKeyFields = new Field[] { 
                    new Field { Name = "seqnumb", Value = drcode }  }
            };
            // Begin and end keys share the same array, so both bounds of the lookup hold the same
            // seqnumb value.
            findReq.EndKeyFields = findReq.BeginKeyFields;
            findResp = ralderexConn.LegacyFindRecords(findReq);

            // A null Records array leaves tb empty, which makes the method return null.
            if (findResp.Records != null)
                foreach (var record in findResp.Records)
                {
                    RalderexDoctorNew doctor = populateDoctorNew(record);
                    
                    var dr = tb.NewRow();
                    dr["DRCODE"] = doctor.Id;
                    dr["DRSNAME"] = doctor.LastName;
                    dr["DRFNAME"] = doctor.FirstName;
                    dr["DRADDRESS"] = doctor.Address;
                    // Suburb, postcode, mobile and DRPRESCNO are always written as empty strings,
                    // so the suburb and postcode read by populateDoctorNew never reach the row.
                    dr["DRSUBURB"] = string.Empty;
                    dr["DRPOSTCODE"] = string.Empty;
                    dr["DRPHONENO"] = doctor.PhoneNumber;
                    dr["DRFAXNO"] = doctor.FaxNumber;
                    dr["DRMOBILE"] = string.Empty;
                    // populateDoctorNew always sets RegistrationNumber to empty, so DRPRESCTYP is
                    // empty on this path.
                    dr["DRPRESCTYP"] = doctor.RegistrationNumber;
                    dr["DRPRESCNO"] = string.Empty;
                    tb.Rows.Add(dr);
                    // The loop exits after the first record, so any further matches allowed by
                    // MaximumCount = 10 are ignored.
                    break;
                }
            return tb.Rows.Count > 0 ? tb.Rows[0] : null;
        }
        /// <summary>
        /// Reads each field by name through mUtils. Only Code is trimmed; the other text fields
        /// keep their returned form.
        /// </summary>
        private static RalderexDoctorNew populateDoctorNew(Record record)
        {
            return new RalderexDoctorNew
            {
                Id = mUtils.ToInt(record, "seqnumb"),
                Code = mUtils.ToZ(record, "rcode").Trim(),
                FirstName = mUtils.ToZ(record, "name2"),
                LastName = mUtils.ToZ(record, "name"),
                Address = mUtils.ToZ(record, "street"),
                Address2 = mUtils.ToZ(record, "street2"),
                Suburb = mUtils.ToZ(record, "suburb"),
                Postcode = mUtils.ToZ(record, "postcode"),
                State = mUtils.ToZ(record, "state"),
                PhoneNumber = mUtils.ToZ(record, "phone"),
                FaxNumber = mUtils.ToZ(record, "fax"),
                RegistrationNumber = string.Empty
            };
        }

        /// <summary>
        /// Follows the same flow as GetDoctorNew but against RXPERS, where the key starts with type
        /// fixed to "2" before seqnumb. Returns null when no record comes back.
        /// </summary>
        public static DataRow GetDoctorOld(LegacyDataAccessServiceClient ralderexConn, string drcode)
        {
            var tb = new DataTable();
            populateColumns(tb);

            FindRecordsRequest findReq;
            FindRecordsResponse findResp;

            findReq = new FindRecordsRequest
            {
                Table = "RXPERS",
                KeyNumber = 1,
                MaximumCount = 10,
                BeginKeyFields = new Field[] { 
                    new Field { Name = "type", Value = "2" }, 
                    new Field { Name = "seqnumb", Value = drcode }  }
            };
            findReq.EndKeyFields = findReq.BeginKeyFields;
            findResp = ralderexConn.LegacyFindRecords(findReq);

            if (findResp.Records != null)
                foreach (var record in findResp.Records)
                {
                    RalderexDoctorOld doctor = populateDoctorOld(record);
                    var dr = tb.NewRow();
                    dr["DRCODE"] = doctor.Id;
                    dr["DRSNAME"] = doctor.LastName;
                    dr["DRFNAME"] = doctor.FirstName;
                    dr["DRADDRESS"] = doctor.Address;
                    dr["DRSUBURB"] = string.Empty;
                    dr["DRPOSTCODE"] = string.Empty;
                    dr["DRPHONENO"] = doctor.PhoneNumber;
                    dr["DRFAXNO"] = doctor.FaxNumber;
                    dr["DRMOBILE"] = string.Empty;
                    // On this path DRPRESCTYP carries the co_code value read by populateDoctorOld.
                    dr["DRPRESCTYP"] = doctor.RegistrationNumber;
                    dr["DRPRESCNO"] = string.Empty;
                    tb.Rows.Add(dr);
                    break;
                }
            return tb.Rows.Count > 0 ? tb.Rows[0] : null;
        }

        /// <summary>
        /// Unlike populateDoctorNew, this reads one name field into Name and takes
        /// RegistrationNumber from co_code.
        /// </summary>
        private static RalderexDoctorOld populateDoctorOld(Record record)
        {
            return new RalderexDoctorOld
            {
                Id = mUtils.ToInt(record, "seqnumb"),
                Code = mUtils.ToZ(record, "rcode").Trim(),
                Name = mUtils.ToZ(record, "name"),
                Address = mUtils.ToZ(record, "street"),
                Address2 = mUtils.ToZ(record, "street2"),
                Suburb = mUtils.ToZ(record, "suburb"),
                Postcode = mUtils.ToZ(record, "postcode"),
                State = mUtils.ToZ(record, "state"),
                PhoneNumber = mUtils.ToZ(record, "phone"),
                FaxNumber = mUtils.ToZ(record, "fax"),
                RegistrationNumber = mUtils.ToZ(record, "co_code")
            };
        }

        /// <summary>
        /// Adds the eleven DR* columns as default string-typed columns. Both Get methods write to
        /// these exact names, so renaming one here breaks their row filling.
        /// </summary>
        private static void populateColumns(DataTable tb)
        {
            string[] colNames = new string[] {
                        "DRCODE", "DRSNAME", "DRFNAME", "DRADDRESS", "DRSUBURB", "DRPOSTCODE",
                        "DRPHONENO", "DRFAXNO", "DRMOBILE", "DRPRESCTYP", "DRPRESCNO" };
            foreach (string colName in colNames)
            {
                tb.Columns.Add(new DataColumn(colName));
            }
        }
    }
}
