/*
 * Reads patients from the CUSTOMER table through the legacy data-access client and returns them as
 * rows of a DataTable with a fixed set of columns. The three bulk loaders request customers 500 at
 * a time by key 1. Each next request starts one past the highest number in the second field of the
 * last batch. They keep only records with "1" in the care field's position-19 slice and a facility
 * slice that matches a known nursing home. Every loader calls populateColumns first, converts
 * records with populatePatient, and appends them with addPatientToDataTable. populatePatient
 * returns null for a nonzero notes_07 status, and that record is skipped. GetPatient fetches one
 * customer and can add the IHI from ORDNOTES.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WelteNex.DataAccessApi;
using WelteNex.Models;
using NLog;
using Newtonsoft.Json;

namespace WelteNex.Manager
{
    public class RalderexPatientManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns at most max rows for one facility, and none when max is zero or less or the
        /// facility has no nursing-home number. patname must be non-null because it is upper-cased.
        /// An empty patname pages through every customer of the business code. A non-empty patname
        /// does a single key-2 request over the name range.
        /// </summary>
        public static DataTable LoadPatients(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, string facilityCode, string patname, int max)
        {
            var patientsTable = new DataTable();
            populateColumns(patientsTable);
            // The care field's facility slice is compared with this number, not with facilityCode,
            // so an empty lookup would match nothing useful; the method returns an empty table at
            // once.
            var facilityNoHome = RalderexFacilityManager.GetNusingHomeNum(ralderexConn, facilityCode);
            if (string.IsNullOrEmpty(facilityNoHome))
            {
                return patientsTable;
            }

            var starIndex = 0;
            var patnameToUpper = patname.ToUpper();
            var take = 500;

            do
            {
                if (patientsTable.Rows.Count >= max)
                {
                    break;
                }

                var req = new FindRecordsRequest()
                {
                    Table = "CUSTOMER",
                    MaximumCount = take
                };

                // With no name filter, the range is all customers of the business code from
                // cust_code starIndex upward. Because starIndex advances after each batch, every
                // request continues where the last one stopped.
                if (string.IsNullOrEmpty(patnameToUpper))
                {
                    req.KeyNumber = 1;
                    req.BeginKeyFields = new Field[]
                                  {
                                      new Field(){Name = "phcode", Value = ralderexBusinessCode},
                                      new Field(){Name = "cust_code", Value = starIndex.ToString()}
                                  };
                    req.EndKeyFields = new Field[]
                                  {
                                      new Field(){Name = "phcode", Value = ralderexBusinessCode}
                                  };
                }
                else
                {
                    // Padding gives the top of the name range. For example, "SMI" becomes
                    // "SMIZZZZZZZ", so every namekey that starts with SMI falls between the two
                    // ends. namekey2 runs from empty to ten Z's to cover all values.
                    var nameKeyEnd = patnameToUpper.PadRight(10, 'Z');
                    req.KeyNumber = 2;
                    req.BeginKeyFields = new Field[]
                                  {
                                      new Field(){Name = "phcode", Value = ralderexBusinessCode},
                                      new Field(){Name = "namekey", Value = patnameToUpper},
                                      new Field(){Name = "namekey2", Value = string.Empty},
                                  };
                    req.EndKeyFields = new Field[]
                                  {
                                      new Field(){Name = "phcode", Value = ralderexBusinessCode},
                                      new Field(){Name = "namekey", Value = nameKeyEnd},
                                      new Field(){Name = "namekey2", Value = "ZZZZZZZZZZ"},
                                  };
                }

                var resp = ralderexConn.LegacyFindRecords(req);

                if (resp.Records != null && resp.Records.Any())
                {
                    // The next page starts one past the highest value. For example, if the highest
                    // is 1234, the next request begins at 1235. int.Parse throws if that field is
                    // not numeric. In name mode this value is computed but not used, because the
                    // loop stops after one batch.
                    starIndex = resp.Records.Max(x => int.Parse(x.Fields[1].Value)) + 1;
                    if (resp.Records != null)
                    {
                        foreach (var record in resp.Records)
                        {
                            string carefield = mUtils.ToZ(record, "care");

                            bool bistempnlt = mUtils.ToZ(carefield, 19, 19) == "1";
                            if (!bistempnlt)
                            {
                                continue;
                            }

                            // The facility is the trimmed slice of care from 0 to 9. A record is
                            // kept only when this slice equals the facility's nursing-home number.
                            var facilityCodeRalderex = mUtils.ToZ(carefield, 0, 9).Trim();
                            if (facilityNoHome != facilityCodeRalderex)
                            {
                                continue;
                            }

                            // This passes the caller's facilityCode, so the patient's FacilityCode
                            // is that value. The next test only drops a record when facilityCode
                            // is empty or has leading or trailing spaces.
                            RalderexPatient patient = populatePatient(record, facilityCode);
                            if (patient != null && !string.IsNullOrEmpty(patient.FacilityCode))
                            {
                                if (patient.FacilityCode.Trim() != facilityCode)
                                {
                                    continue;
                                }
                                addPatientToDataTable(patientsTable, patient);
                                // Stops partway through a batch so that the table never holds more
                                // than max rows.
                                if (patientsTable.Rows.Count >= max)
                                {
                                    break;
                                }
                            }
                        }

                        // A name search makes one request only, so at most 500 records in the name
                        // range are looked at.
                        if (!string.IsNullOrEmpty(patnameToUpper))
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // An empty or null batch means the key range is used up.
                    break;
                }

            } while (patientsTable.Rows.Count < max);

            return patientsTable;
        }

        /// <summary>
        /// Returns every matching customer of the business code in all known nursing homes, with no
        /// row limit. It pages until a request comes back empty. mapNursingHomes is keyed by the
        /// care field's facility slice, and its value becomes the patient's FacilityCode.
        /// </summary>
        public static DataTable LoadAllNhPatients(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode)
        {
            var patientsTable = new DataTable();
            populateColumns(patientsTable);
            var mapNursingHomes = RalderexFacilityManager.GetAllNusingHomes(ralderexConn);
            var starIndex = 0;
            var take = 500;

            do
            {
                var req = new FindRecordsRequest()
                {
                    Table = "CUSTOMER",
                    KeyNumber = 1,
                    MaximumCount = take,
                    BeginKeyFields = new Field[]
                                  {
                    new Field(){Name = "phcode", Value = ralderexBusinessCode},
                    new Field(){Name = "cust_code", Value = starIndex.ToString()}
                                  },

                    EndKeyFields = new Field[]
                                  {
                    new Field(){Name = "phcode", Value = ralderexBusinessCode}
                                  }
                };

                var resp = ralderexConn.LegacyFindRecords(req);

                if (resp.Records != null && resp.Records.Any())
                {
                    // The next page starts one past the highest second-field value in this batch.
                    // For example, a highest value of 900 makes the next request begin at 901.
                    starIndex = resp.Records.Max(x => int.Parse(x.Fields[1].Value)) + 1;
                }
                else
                {
                    break;
                }

                foreach (var record in resp.Records)
                {
                    var carefield = mUtils.ToZ(record, "care");

                    //all status
                    if (mUtils.ToZ(carefield, 19, 19) != "1")
                    {
                        continue;
                    }

                    var facilityCodeRalderex = mUtils.ToZ(carefield, 0, 9).Trim();
                    // Customers whose facility slice is not a key in the nursing-home map are
                    // skipped, which also avoids a missing-key exception on the next lookup.
                    if (!mapNursingHomes.ContainsKey(facilityCodeRalderex))
                    {
                        continue;
                    }

                    // The facility code stored for the patient is the map's value, not the raw
                    // slice from care.
                    RalderexPatient patient = populatePatient(record, mapNursingHomes[facilityCodeRalderex]);

                    if (patient != null)
                    {
                        addPatientToDataTable(patientsTable, patient);
                    }
                }
            } while (true);

            return patientsTable;
        }

        /// <summary>
        /// Works like LoadAllNhPatients, but keeps only customers whose mapped facility code is in
        /// facilityCodes. facilityCodes must be non-null once any record passes the earlier
        /// filters, because Contains is called on it.
        /// </summary>
        public static DataTable LoadAllNhPatientsByFacilities(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, List<string> facilityCodes)
        {
            var patientsTable = new DataTable();
            populateColumns(patientsTable);
            var mapNursingHomes = RalderexFacilityManager.GetAllNusingHomes(ralderexConn);
            var starIndex = 0;
            var take = 500;

            do
            {
                var req = new FindRecordsRequest()
                            {
                                Table = "CUSTOMER",
                                KeyNumber = 1,
                                MaximumCount = take,
                                BeginKeyFields = new Field[]
                    {
                        new Field(){Name = "phcode", Value = ralderexBusinessCode},
                        new Field(){Name = "cust_code", Value = starIndex.ToString()}
                    },

                                EndKeyFields = new Field[]
                    {
                        new Field(){Name = "phcode", Value = ralderexBusinessCode}
                    }
                            };

                var resp = ralderexConn.LegacyFindRecords(req);

                if (resp.Records != null && resp.Records.Any())
                {
                    starIndex = resp.Records.Max(x => int.Parse(x.Fields[1].Value)) + 1;
                }
                else
                {
                    break;
                }

                foreach (var record in resp.Records)
                {
                    var carefield = mUtils.ToZ(record, "care");

                    //all status
                    if (mUtils.ToZ(carefield, 19, 19) != "1")
                    {
                        continue;
                    }

                    var facilityCodeRalderex = mUtils.ToZ(carefield, 0, 9).Trim();
                    if (!mapNursingHomes.ContainsKey(facilityCodeRalderex))
                    {
                        continue;
                    }

                    // List.Contains uses exact, case-sensitive string equality against the mapped
                    // value, not against the raw care slice.
                    if (!facilityCodes.Contains(mapNursingHomes[facilityCodeRalderex]))
                    {
                        continue;
                    }

                    RalderexPatient patient = populatePatient(record, mapNursingHomes[facilityCodeRalderex]);

                    if (patient != null)
                    {
                        addPatientToDataTable(patientsTable, patient);
                    }
                }
            } while (true);

            return patientsTable;
        }

        /// <summary>
        /// The table must already have the columns from populateColumns, or the column indexers
        /// throw. PALLERGY, PROOMNO and PCONCTYPE are always left blank, and ALREADYIMPORTED is
        /// always 0.
        /// </summary>
        private static void addPatientToDataTable(DataTable tb, RalderexPatient patient)
        {
            var dr = tb.NewRow();
            dr["PNUMBER"] = patient.PatientId;
            dr["PSURNAME"] = patient.LastName;
            dr["PFIRSTNAME"] = patient.FirstName;
            dr["PADDRESS"] = patient.Address;
            dr["PSUBURB"] = patient.Suburb;
            dr["PSEX"] = patient.Gender;
            dr["PNURSECODE"] = patient.FacilityCode;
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
            dr["PIHI"] = patient.IHI;
            dr["MedicareExpiryDate"] = patient.MedicareExpiry;
            tb.Rows.Add(dr);
        }

        /// <summary>
        /// Creates 24 columns. All of them have the default string type except ALREADYIMPORTED,
        /// which is switched to int before any rows are added.
        /// </summary>
        private static void populateColumns(DataTable tb)
        {
            var col = new string[]{"PNUMBER","PSURNAME","PFIRSTNAME","PADDRESS","PSUBURB","PSEX","PNURSECODE","PALLERGY",
			"PTITLE","PPOSTCODE","PPHONENO","PBIRTHDATE","PROOMNO","PMEDICARE","ALREADYIMPORTED","PCONCTYPE","PCONCNO",
			"PSAFENTNO","PWARDNO","PTYPE","PREPATNO","PNOTES","PIHI","MedicareExpiryDate"};

            foreach (string c in col)
            {
                tb.Columns.Add(new DataColumn(c));
            }
            tb.Columns["ALREADYIMPORTED"].DataType = typeof(int);
        }

        /// <summary>
        /// Builds a patient from one CUSTOMER record. Scalar fields are read by name. Title, ward,
        /// Medicare, concession, safety-net, repat and doctor values are cut from fixed slices of
        /// care, notes_05, notes_07 and notes_09. FacilityCode comes from the trimmed care slice 0
        /// to 9. Ward joins care slices 10–14 and 40–49 with no separator.
        /// </summary>
        private static RalderexPatient populatePatient(Record record)
        {
            string carefield = mUtils.ToZ(record, "care");
            string notesfield_05 = mUtils.ToZ(record, "notes_05");
            string notesfield_07 = mUtils.ToZ(record, "notes_07");
            string notesfield_09 = mUtils.ToZ(record, "notes_09");

            // The leading two-character slice of notes_07 is the status. Any value that
            // mUtils.ToInt reads as nonzero makes the method return null, and callers then skip
            // the record.
            var bstatustempnlt = mUtils.ToInt(mUtils.ToZ(notesfield_07, 0, 1));

            if (bstatustempnlt != 0)
            {
                return null;
            }

            return new RalderexPatient()
            {
                PatientId = mUtils.ToInt(record, "cust_code"),
                Type = mUtils.ToZ(notesfield_07, 0, 1),
                FirstName = mUtils.ToZ(record, "first_n"),
                LastName = mUtils.ToZ(record, "last_n"),
                Address = mUtils.ToZ(record, "street"),
                Suburb = mUtils.ToZ(record, "suburb"),
                Postcode = mUtils.ToZ(record, "postcode"),
                State = mUtils.ToZ(record, "state"),
                PhoneNumer = mUtils.ToZ(record, "phone"),
                FaxNumber = mUtils.ToZ(record, "fax"),
                WorkNumer = mUtils.ToZ(record, "phone_w"),
                DOB = mUtils.ToDateTime(record, "dob"),
                Gender = mUtils.ToZ(record, "sex"),
                FacilityCode = mUtils.ToZ(carefield, 0, 9).Trim(),
                Title = mUtils.ToZ(notesfield_05, 0, 5),
                Ward = mUtils.ToZ(carefield, 10, 14) + mUtils.ToZ(carefield, 40, 49),
                MedicareCardNo = mUtils.ToZ(notesfield_07, 10, 24),
                ConcessionNo = mUtils.ToZ(notesfield_07, 35, 49),
                SafetyNetNo = mUtils.ToZ(notesfield_09, 0, 14),
                RepatNo = mUtils.ToZ(notesfield_09, 35, 49),
                DoctorCode = mUtils.ToZ(notesfield_05, 40, 49).Trim(),
                Status = mUtils.ToZ(notesfield_07, 0, 1) == "05" ? "X" : "A",
                MedicareExpiry = mUtils.ToZ(notesfield_07, 25, 34),
            };
        }

        /// <summary>
        /// Same as the overload above, but stores the caller's facilityCode.
        /// </summary>
        private static RalderexPatient populatePatient(Record record, string facilityCode)
        {
            string carefield = mUtils.ToZ(record, "care");
            string notesfield_05 = mUtils.ToZ(record, "notes_05");
            string notesfield_07 = mUtils.ToZ(record, "notes_07");
            string notesfield_09 = mUtils.ToZ(record, "notes_09");

            // Uses the same status gate as the other overload, so both overloads reject the same
            // records.
            var bstatustempnlt = mUtils.ToInt(mUtils.ToZ(notesfield_07, 0, 1));

            if (bstatustempnlt != 0)
            {
                return null;
            }

            return new RalderexPatient()
            {
                PatientId = mUtils.ToInt(record, "cust_code"),
                Type = mUtils.ToZ(notesfield_07, 0, 1),
                FirstName = mUtils.ToZ(record, "first_n"),
                LastName = mUtils.ToZ(record, "last_n"),
                Address = mUtils.ToZ(record, "street"),
                Suburb = mUtils.ToZ(record, "suburb"),
                Postcode = mUtils.ToZ(record, "postcode"),
                State = mUtils.ToZ(record, "state"),
                PhoneNumer = mUtils.ToZ(record, "phone"),
                FaxNumber = mUtils.ToZ(record, "fax"),
                WorkNumer = mUtils.ToZ(record, "phone_w"),
                DOB = mUtils.ToDateTime(record, "dob"),
                Gender = mUtils.ToZ(record, "sex"),
                FacilityCode = facilityCode,
                Title = mUtils.ToZ(notesfield_05, 0, 5),
                Ward = mUtils.ToZ(carefield, 10, 14) + mUtils.ToZ(carefield, 40, 49),
                MedicareCardNo = mUtils.ToZ(notesfield_07, 10, 24),
                ConcessionNo = mUtils.ToZ(notesfield_07, 35, 49),
                SafetyNetNo = mUtils.ToZ(notesfield_09, 0, 14),
                RepatNo = mUtils.ToZ(notesfield_09, 35, 49),
                DoctorCode = mUtils.ToZ(notesfield_05, 40, 49).Trim(),
                Status = mUtils.ToZ(notesfield_07, 0, 1) == "05" ? "X" : "A",
                MedicareExpiry = mUtils.ToZ(notesfield_07, 25, 34),
            };
        }

        /// <summary>
        /// Looks up one customer by exact business code and customer number. It returns the first
        /// row, or null when nothing matches or populatePatient rejects the record. The returned
        /// row belongs to a DataTable created just for this call.
        /// </summary>
        public static DataRow GetPatient(LegacyDataAccessServiceClient ralderexConn, string ralderexBusinessCode, int patNum, bool includeIhiData = false)
        {
            var patientsDT = new DataTable();
            populateColumns(patientsDT);

            var req = new FindRecordsRequest()
            {
                Table = "CUSTOMER",
                KeyNumber = 1,
                MaximumCount = 1,
                BeginKeyFields = new Field[]
                                  {
                                      new Field(){Name = "phcode", Value = ralderexBusinessCode},
                                      new Field(){Name = "cust_code", Value = patNum.ToString()}
                                  }
            };

            // Equal begin and end keys restrict the search to that exact customer number.
            req.EndKeyFields = req.BeginKeyFields;
            var resp = ralderexConn.LegacyFindRecords(req);
            if (resp.Records != null)
            {
                foreach (var record in resp.Records)
                {
                    RalderexPatient patient = populatePatient(record);

                    if (patient != null)
                    {
                        if (includeIhiData)
                        {
                            // The IHI is only fetched for a patient that passed the status gate,
                            // and it costs a second request to the service.
                            var ihiNumber = GetIhiPatient(ralderexConn, patNum);
                            patient.IHI = ihiNumber;
                        }
                        addPatientToDataTable(patientsDT, patient);
                    }
                }
            }
            if (patientsDT.Rows.Count > 0)
            {
                return patientsDT.Rows[0];
            }
            return null;

        }

        /// <summary>
        /// Reads ORDNOTES by key 2 with an exact cust_code, taking at most one record. It logs the
        /// serialized records at Debug and returns the healthcare_identifier of the last record
        /// read, or an empty string when none came back.
        /// </summary>
        private static string GetIhiPatient(LegacyDataAccessServiceClient ralderexConn, int patNum)
        {
            var req = new FindRecordsRequest()
            {
                Table = "ORDNOTES",
                KeyNumber = 2,
                MaximumCount = 1,
                BeginKeyFields = new Field[]
                                  {
                                      new Field(){Name = "cust_code", Value = patNum.ToString()}
                                  }
            };

            req.EndKeyFields = req.BeginKeyFields;
            var resp = ralderexConn.LegacyFindRecords(req);

            string ihiNumber = string.Empty;

            var json = JsonConvert.SerializeObject(resp.Records);
            logger.Debug("IHI {0}", json);
            if (resp.Records != null)
                foreach (var record in resp.Records)
                {
                    ihiNumber = mUtils.ToZ(record, "healthcare_identifier");
                }

            return ihiNumber;
        }
    }

}
