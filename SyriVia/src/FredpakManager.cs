/*
 * Copies patient, medication and drug data from HealthDataModel objects into the Solrenia tables
 * through the PatientManager, MedManager and DrugManager helpers. An instance holds two
 * connections: patient and drug rows go through conn, while UpdatePatient rewrites medications
 * through solreniaPakconn. UpdatePatient first inserts or updates the patient, then deletes the
 * patient's medications and inserts them again from every profile with fresh reference numbers.
 * The static SaveMedsChanges instead applies individual add, update and ceased changes on the
 * caller's connection, placing each dose by matching its times against the facility's time slots.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using HealthDataModel;
using Common;

namespace SyriVia
{
    public class FredpakManager
    {
        OleDbConnection conn;
        OleDbConnection solreniaPakconn;
        dbSOLRENIA solreniaDs;  //temp holder when running sql
        dbSOLRENIA solreniaPakDs;
        string solreniaConnection;
        string solreniaPakConnection;

        /// <summary>
        /// Only builds the connections and datasets; the connections are not opened here. Any
        /// exception is logged and not rethrown, so fields after the failing step stay null.
        /// </summary>
        public FredpakManager( String solreniaConnection, String solreniaPakConnection)
        {
            try
            {
                this.solreniaConnection = solreniaConnection;
                this.solreniaPakConnection = solreniaPakConnection;
                conn = new OleDbConnection(solreniaConnection);
                solreniaDs = new dbSOLRENIA();

                solreniaPakconn = new OleDbConnection(solreniaPakConnection);
                solreniaPakDs = new dbSOLRENIA();
                logger.Trace("connected to SOLRENIA {0}", solreniaConnection);
                logger.Trace("connected to FREDPAK {0}", solreniaPakConnection);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Looks up the patient by Id. When the patient is absent, a new row is filled by
        /// FillDBNull and the patient fields, including pnumber, and then added. When present, only
        /// the names, birth date, facility code and status are changed. imgGuid is not used here.
        /// </summary>
        public void UpdatePatient(hdPatientHeader patient, Guid imgGuid)
        {
            logger.Trace("Update Patient {0} {1}", patient.Id, patient.Fullname);
            #region update patient details
            dbSOLRENIA.patientRow p = PatientManager.GetPatientRow(conn, patient.Id);
            if (p == null)
            {
                p = solreniaDs.patient.NewpatientRow();
                SolreniaServiceUtils.FillDBNull(ref p);
                p.pnumber = (decimal)patient.Id;
                p.pfirstname = patient.FirstName;
                p.psurname = patient.LastName;
                p.pbirthdate = patient.Dob;
                p.pnursecode = patient.FacilityCode;
                p.pstatus = patient.Status;
                PatientManager.AddPatient(conn, solreniaDs, p);
            }
            else
            {
                p.pfirstname = patient.FirstName;
                p.psurname = patient.LastName;
                p.pbirthdate = patient.Dob;
                p.pnursecode = patient.FacilityCode;
                p.pstatus = patient.Status;
                PatientManager.UpdatePatient(conn, p);
            }
            #endregion

            logger.Trace("Updating med {0} {1}", patient.Id, patient.Fullname);
            #region update medication
            // DeletePatientMed runs before any insert, which is what lets reference numbers
            // restart at 1 below.
            this.removePatientMedicationProfiles(patient);
            // Reference numbers run on across the patient's profiles, so each is unique within
            // the patient, for example 1, 2 and then 3, 4.
            int refNo = 1;
            foreach (hdPatientProfile profile in patient.PatientProfiles)
            {
                foreach (hdMedication med in profile.Medications)
                {
                    // FillDBNull runs before copyMedData, so the copied values are written over
                    // whatever that call set. Dose columns that copyMedData skips keep the values
                    // FillDBNull gave them.
                    dbSOLRENIA.medRow m = solreniaDs.med.NewmedRow();
                    SolreniaServiceUtils.FillDBNull(ref m);
                    copyMedData(patient, profile, med, ref m);                    
                    m.mrefno = refNo++;
                    MedManager.AddMed(solreniaPakconn, solreniaDs, m);
                }
            }
            #endregion
            logger.Trace("Patient {0} {1} updated", patient.Id, patient.Fullname);
        }

        /// <summary>
        /// Maps one medication onto a med row. The drug name joins the trade name, strength and
        /// form abbreviation with spaces; for example "X", "10mg" and "tab" give "X 10mg tab". A
        /// missing start date becomes 1899-12-30, and so does every end date.
        /// </summary>
        private void copyMedData(hdPatientHeader patient, hdPatientProfile profile, hdMedication med, ref dbSOLRENIA.medRow mRow)
        {
            #region copy med data
            mRow.mpnumber = patient.Id;
            mRow.mpaktray = 1;
            mRow.msdrugcode = med.Drug.Code;
            mRow.msdrugname = string.Format("{0} {1} {2}", med.Drug.TradeName, med.Drug.Strength,med.Drug.FormAbbrev);
            mRow.msaltname = med.Drug.AltName;
            mRow.mssigs = med.Direction;
            if (med.StartDate != null)
            {
                mRow.mstartdate = (DateTime)med.StartDate;
            }
            else
            {
                mRow.mstartdate = new DateTime(1899, 12, 30);
            }
            mRow.menddate = new DateTime(1899, 12, 30);
            mRow.mstatus = med.PackType;
            mRow.mfrequency = med.Frequency;
            mRow.mdosedays = med.Dosedays;
            // Doses map by position onto the eight dose columns, from mbeforeb at index 0 to
            // matnight at index 7, and only positive dosages are written. For example, doses 1, 0
            // and 0.5 set mbeforeb to 1 and mbeforel to 0.5 and leave mafterb untouched. Entries
            // after the eighth are ignored.
            if (med.Doses.Count > 0 && med.Doses[0].Dosage > 0) mRow.mbeforeb = (decimal)med.Doses[0].Dosage;
            if (med.Doses.Count > 1 && med.Doses[1].Dosage > 0) mRow.mafterb = (decimal)med.Doses[1].Dosage;
            if (med.Doses.Count > 2 && med.Doses[2].Dosage > 0) mRow.mbeforel = (decimal)med.Doses[2].Dosage;
            if (med.Doses.Count > 3 && med.Doses[3].Dosage > 0) mRow.mafterl = (decimal)med.Doses[3].Dosage;
            if (med.Doses.Count > 4 && med.Doses[4].Dosage > 0) mRow.mbefored = (decimal)med.Doses[4].Dosage;
            if (med.Doses.Count > 5 && med.Doses[5].Dosage > 0) mRow.mafterd = (decimal)med.Doses[5].Dosage;
            if (med.Doses.Count > 6 && med.Doses[6].Dosage > 0) mRow.mbedtime = (decimal)med.Doses[6].Dosage;
            if (med.Doses.Count > 7 && med.Doses[7].Dosage > 0) mRow.matnight = (decimal)med.Doses[7].Dosage;
            #endregion
        }

        private void copyMedData(hdMedication med, ref dbSOLRENIA.medRow mRow)
        {
        }

        private void removePatientMedicationProfiles(hdPatientHeader patient)
        {
            MedManager.DeletePatientMed(solreniaPakconn, patient.Id);
        }

        /// <summary>
        /// Replaces a drug by deleting it and then adding a fresh row with its code, names,
        /// strength and form abbreviation.
        /// </summary>
        public void UpdateDrug(hdDrug drug)
        {
            DrugManager.DeleteDrug(conn, drug);
            dbSOLRENIA.drugRow drugRow = solreniaDs.drug.NewdrugRow();
            SolreniaServiceUtils.FillDBNull(ref drugRow);
            // A code longer than six characters is only logged; the row is still built and passed
            // to AddDrug.
            if (drug.Code.Length > 6)
            {
                logger.Error("drug code is longer than 6 letters [{0}] {1}",drug.Code, drug.TradeName);
            }
            drugRow.dcode = drug.Code;
            drugRow.dname = drug.TradeName;
            drugRow.dgenname = drug.AltName;
            drugRow.dstrength = drug.Strength;
            drugRow.dformabb = drug.FormAbbrev;
            DrugManager.AddDrug(conn, solreniaDs, drugRow);
        }

        #region Save Changes in bulk

        /// <summary>
        /// Applies a batch of medication changes by ChangeType: "add" and "update" build a full med
        /// row, "ceased" deletes one row, and any other value is skipped. The first exception stops
        /// the loop, is logged and is returned in the response, so changes made before it remain
        /// applied.
        /// </summary>
        public static hdResponse SaveMedsChanges(OleDbConnection conn, List<hdMedication> meds, hdFacility facility, Guid imgGuid)
        {
            logger.Trace("SaveMedsChanges");
            System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            hdResponse response = new hdResponse();
            try
            {
                foreach (hdMedication med in meds)
                {
                    if (med.ChangeType == "add" || med.ChangeType == "update")
                    {
                        dbSOLRENIA ds = new dbSOLRENIA();
                        dbSOLRENIA.medRow dr = ds.med.NewmedRow();

                        dr.mpnumber = med.PatientId;
                        dr.mstatus = med.PackType;
                        dr.mpaktray = 1;

                        dr.msdrugcode = med.Drug.Code;
                        // Unlike copyMedData, this stores the trade name alone as the drug name.
                        dr.msdrugname = med.Drug.TradeName;
                        dr.msaltname = med.Drug.AltName;
                        dr.mfrequency = med.Frequency;
                        dr.mssigs = med.Direction;
                        if (med.StartDate != null)
                        {
                            dr.mstartdate = (DateTime)med.StartDate;
                        }
                        else
                        {
                            dr.mstartdate = new DateTime(1899, 12, 30);     // Solrenia stores null dates as this date.
                        }

                        if (med.EndDate != null)
                        {
                            dr.menddate = (DateTime)med.EndDate;
                        }
                        else
                        {
                            dr.menddate = new DateTime(1899, 12, 30);
                        }

                        dr.mfrequency = med.Frequency;
                        dr.mdosedays = med.Dosedays;

                        // An update reuses the medication's own Id as mrefno so that it targets
                        // the existing row.
                        if (med.ChangeType == "update")
                        {
                            // refNo is unique key per patient
                            dr.mrefno = med.Id;
                        }
                        else
                        {
                           // An add takes the patient's highest stored reference number plus one;
                           // for example, a last number of 4 gives 5.
                           int lastRefNo = MedManager.GetLastRefNo(conn,med.PatientId);
                           dr.mrefno = lastRefNo + 1;
                        }

                        logger.Trace(string.Format("sorting out doses [{0}]", med.zDoseTimes));
                        // zDoseTimes holds a JSON list of hdDose. A null result skips dose mapping
                        // and leaves the dose columns to FillDBNull.
                        List<hdDose> doses = jss.Deserialize<List<hdDose>>(med.zDoseTimes);

                        #region DoseTimes
                        if (doses != null)
                        {
                            foreach (hdDose dose in doses)
                            {
                                // A dose may list several comma-separated times. Each time is
                                // searched for as a substring of TimeSlot1 through TimeSlot8 in
                                // order, and the first slot that contains it receives the dosage,
                                // so a time found in no slot is dropped. For example, a time
                                // contained in TimeSlot2 but not TimeSlot1 sets mafterb. When two
                                // doses land in one slot, the later one wins.
                                string[] doseTimes = dose.DoseTime.Split(new char[] { ',' });
                                foreach (var doseTime in doseTimes)
                                {
                                    if (facility.TimeSlot1.IndexOf(doseTime) >= 0)      // BReakfAST
                                    {
                                        dr.mbeforeb = Convert.ToDecimal(dose.Dosage);
                                    }
                                    else if (facility.TimeSlot2.IndexOf(doseTime) >= 0)
                                    {
                                        dr.mafterb = Convert.ToDecimal(dose.Dosage);
                                    }
                                    else if (facility.TimeSlot3.IndexOf(doseTime) >= 0)
                                    {
                                        dr.mbeforel = Convert.ToDecimal(dose.Dosage);
                                    }
                                    else if (facility.TimeSlot4.IndexOf(doseTime) >= 0)
                                    {
                                        dr.mafterl = Convert.ToDecimal(dose.Dosage);
                                    }
                                    else if (facility.TimeSlot5.IndexOf(doseTime) >= 0)
                                    {
                                        dr.mbefored = Convert.ToDecimal(dose.Dosage);
                                    }
                                    else if (facility.TimeSlot6.IndexOf(doseTime) >= 0)
                                    {
                                        dr.mafterd = Convert.ToDecimal(dose.Dosage);
                                    }
                                    else if (facility.TimeSlot7.IndexOf(doseTime) >= 0)
                                    {
                                        dr.mbedtime = Convert.ToDecimal(dose.Dosage);
                                    }
                                    else if (facility.TimeSlot8.IndexOf(doseTime) >= 0)
                                    {
                                        dr.matnight = Convert.ToDecimal(dose.Dosage);
                                    }
                                }
                            }
                        }
                        #endregion

                        // FillDBNull runs after the fields above are set, and mdescrptn is
                        // assigned after it, so the stored value is the image guid.
                        SolreniaServiceUtils.FillDBNull(ref dr);
                        dr.mdescrptn = imgGuid.ToString();

                        if (med.ChangeType == "update")
                        {
                            MedManager.UpdateMed(conn, dr);
                        }
                        else
                        {
                            MedManager.AddMed(conn, ds, dr);
                        }

                    }
                    else if (med.ChangeType == "ceased")
                    {
                        // Ceasing deletes the row identified by patient, reference number and drug
                        // code.
                        MedManager.DeleteMed(conn, med.PatientId, med.Id, med.Drug.Code);
                    }

                }

            }
            catch (Exception e)
            {
                logger.Error(e);
                response.SetException(e);
            }
            return response;
        }
        #endregion
    }
}
