/*
 * Each test instance empties the patient-related tables and saves two facilities, Rose Court and
 * Oak Lodge, with dispense codes RC and OL. The static helpers build data for the facts:
 * NewPatient saves a patient with an active flag, Med makes an unsaved prescription that is on
 * every weekday with no start or end date, and NewFoil saves a foil and then saves and links each
 * prescription to it. The facts then check the finders, the list DTOs, the side effects of saving,
 * and questions on the medication profile against rows made inside the fact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.ActiveRecord;
using NorviDor.DatabaseModels;
using NorviDor.DatabaseModels.Dto;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Finding patients, patient lists, saving a patient and questions on its profile.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class PatientTests
    {
        private readonly ModelsDatabase db;
        /// <summary>
        /// A new GUID per instance, so the pharmacy-scoped finders only see patients given it in
        /// that fact.
        /// </summary>
        private readonly Guid pharmacy = Guid.NewGuid();
        private readonly Facility rose;
        private readonly Facility oak;

        public PatientTests(ModelsDatabase db)
        {
            this.db = db;
            // Clearing comes first because Facility is among the cleared types, and clearing
            // afterwards would remove the two facilities.
            Clear(db);
            rose = new Facility { Name = "Rose Court", DispenseCode = "RC" };
            rose.SmartSave();
            oak = new Facility { Name = "Oak Lodge", DispenseCode = "OL" };
            oak.SmartSave();
        }

        internal static void Clear(ModelsDatabase db)
        {
            // The list goes from history, prescription, foil and allergy rows to the patients,
            // doctors, facilities and users they point at.
            db.Clear(typeof(MedChangeHistory), typeof(VPB_History), typeof(Prescription), typeof(Foil), typeof(PatientAllergy),
                typeof(Patient), typeof(Doctor), typeof(Facility), typeof(User));
        }

        internal static Patient NewPatient(string first, string last, Facility fac, bool active = true)
        {
            var p = new Patient { Firstname = first, Lastname = last, Facility = fac, Status = active };
            p.SmartSave();
            return p;
        }

        /// <summary>A saved foil holding the given prescriptions (drug code, pack type, morning dose).</summary>
        internal static Foil NewFoil(Patient patient, string label, params Prescription[] items)
        {
            // The foil is saved before its prescriptions so that each can reference it, and each
            // is also added to Prescriptions so the returned object holds them without a reload.
            var foil = new Foil { Patient = patient, Label = label, Heading1 = "Morning", Heading2 = "Noon", Heading3 = "Evening", Heading4 = "Bedtime" };
            foil.SmartSave();
            foreach (Prescription p in items)
            {
                p.Foil = foil;
                p.SmartSave();
                foil.Prescriptions.Add(p);
            }
            return foil;
        }

        internal static Prescription Med(string code, string packType, double dose1, double dose2 = 0)
        {
            // Dir is Take plus the code, which later asserts read back through the patient-on-drug
            // list and GetDrugDirection.
            return new Prescription { DrugCode = code, DrugName = code + " tablet", PackType = packType, Dose1 = dose1, Dose2 = dose2,
                Dir = "Take " + code, NoStartDate = true, NoEndDate = true, Mon = true, Tue = true, Wed = true, Thur = true, Fri = true, Sat = true, Sun = true };
        }

        [Fact]
        public void PatientsAreFoundByIdNamesFacilityDoctorPharmacyAndExternalIds()
        {
            var doctor = new Doctor { Firstname = "Gail", Lastname = "House" };
            doctor.SmartSave();
            // Only this patient carries a doctor, a pharmacy GUID, external ids and consent, so
            // each finder on those fields must return it alone.
            var ann = new Patient { Firstname = "Ann", Lastname = "Smith", Facility = rose, Doctor = doctor, PharmacyGuid = pharmacy,
                WebsterId = 11, MMPatientId = 21, iCarePatientID = 31, SolreniaPatientId = 41, Consent6CPAHealthOutcomeInfo = true };
            ann.SmartSave();
            Patient bob = NewPatient("Bob", "Smithers", rose, active: false);
            Patient cai = NewPatient("Cai", "Jones", oak);

            Assert.Equal("Smith", Patient.FindById(ann.Id).Lastname);
            Assert.Null(Patient.FindById(cai.Id + 1000));
            // The caching finder returns the same instance on repeated calls.
            Assert.Same(Patient.FindByIdCaching(ann.Id), Patient.FindByIdCaching(ann.Id));
            Assert.Equal(ann.Id, Assert.Single(Patient.FindByIdByProperty(ann.Id)).Id);
            Assert.Equal(ann.Id, Assert.Single(Patient.FindByWebsterId(11)).Id);
            Assert.Equal(ann.Id, Assert.Single(Patient.FindByMMPatientId(21)).Id);
            Assert.Equal(ann.Id, Assert.Single(Patient.FindByiCarePatientId(31)).Id);
            Assert.Equal(ann.Id, Assert.Single(Patient.FindBySolreniaPatientId(41, pharmacy)).Id);
            // The Solrenia id is scoped by pharmacy: another GUID finds nothing, and the overload
            // without a GUID returns one patient rather than an array.
            Assert.Empty(Patient.FindBySolreniaPatientId(41, Guid.NewGuid()));
            Assert.Equal(ann.Id, Patient.FindBySolreniaPatientId(41).Id);
            Assert.Equal(ann.Id, Patient.FindByPatientId(ann.Id, pharmacy).Id);
            // Bob was saved without this pharmacy's GUID and is inactive, so the pharmacy-scoped
            // lookup gives null.
            Assert.Null(Patient.FindByPatientId(bob.Id, pharmacy));
            Assert.Equal(ann.Id, Assert.Single(Patient.FindByLastname("Smith")).Id);
            Assert.Equal(ann.Id, Assert.Single(Patient.FindByDoctor(doctor)).Id);
            Assert.Equal(bob.Id, Assert.Single(Patient.FindByFistNameAndLastName("Bob", "Smithers")).Id);
            // The partial name matches Smith and Smithers, including the inactive patient.
            Assert.Equal(new[] { ann.Id, bob.Id }, Patient.FindByFistNameOrLastName("Smi").Select(p => p.Id).OrderBy(i => i));
            Assert.Equal(ann.Id, Assert.Single(Patient.FindPatientsConsent6CPAHealthOutcomeInfo()).Id);
            Assert.Equal(ann.Id, Assert.Single(Patient.FindAllByFacility(rose)).Id);
            // Without the flag only active patients come back; true adds the inactive one.
            Assert.Equal(2, Patient.FindAllByFacility(rose, true).Length);
            Assert.Equal(new[] { ann.Id, cai.Id }, Patient.FindAllByFacilityIds(new[] { rose.Id, oak.Id }).Select(p => p.Id).OrderBy(i => i));
            Assert.Equal(2, Patient.FindAll(false).Length);
            Assert.Equal(3, Patient.FindAll(true).Length);
            Assert.Equal(bob.Id, Assert.Single(Patient.FindAllInactive(false, rose)).Id);
            // In Rose Court only the first patient has an MM id, so the other one is the unmatched
            // patient.
            Assert.Equal(bob.Id, Assert.Single(Patient.FindAllUnmatchedMM(rose)).Id);
            Assert.Equal(2, Patient.FindPatientByFacility(rose).Count);
            Assert.Equal(new[] { ann.Id, cai.Id }, Patient.FindByIds(new List<int> { ann.Id, cai.Id }).Select(p => p.Id).OrderBy(i => i));
            // The same finders also work inside an explicit SessionScope.
            using (new SessionScope())
            {
                Assert.Single(Patient.FindByIds(new List<int> { ann.Id }));
                Assert.Equal("Smith", Patient.FindById(ann.Id).Lastname);
            }
        }

        [Fact]
        public void PatientListsShowActivePatientsWithTheirFacilityName()
        {
            var doctor = new Doctor { Firstname = "Gail", Lastname = "House" };
            doctor.SmartSave();
            Patient ann = NewPatient("Ann", "Smith", rose);
            ann.Room = "12";
            ann.Doctor = doctor;
            ann.Doctor3 = doctor;
            ann.DateImported = new DateTime(2024, 3, 5, 14, 0, 0);
            ann.SmartSave();
            Patient bob = NewPatient("Bob", "Smithers", rose, active: false);
            Patient cai = NewPatient("Cai", "Jones", rose);
            cai.Room = "3";
            cai.InHospital = true;
            cai.SmartSave();
            Patient dee = NewPatient("Dee", "Brown", oak);
            dee.Doctor = doctor;
            dee.SmartSave();
            NewFoil(ann, "Foil 1", Med("M2PAN", "P", 1));
            // Migrated rows may hold no in-hospital flag at all.
            using (var session = db.SessionFactory.OpenSession())
                session.CreateSQLQuery("update Patient set InHospital = null where patId = :id").SetInt32("id", dee.Id).ExecuteUpdate();

            // This overload lists the in-hospital patient too and sorts by last name, giving
            // Brown, Jones, Smith; the first row carries Oak Lodge as its FacilityName.
            PatientData[] all = Patient.FindAllPatientData(false, false, "", null);
            Assert.Equal(new[] { "Brown", "Jones", "Smith" }, all.Select(p => p.LastName));
            Assert.Equal("Oak Lodge", all[0].FacilityName);
            Assert.Equal(new[] { "Smith", "Jones" }, Patient.FindAllPatientData(false, true, "", rose.Id).Select(p => p.LastName));
            // The first flag admits the inactive patient, and the search ignores case.
            Assert.Equal(new[] { "Smith", "Smithers" }, Patient.FindAllPatientData(true, false, "SMI", null).Select(p => p.LastName));
            // Without a name, patients in hospital are left out; rows with no flag count as not in hospital.
            Assert.Equal(new[] { "Brown", "Smith" }, Patient.FindAllPatientData(false, "", false).Select(p => p.LastName));
            PatientData[] named = Patient.FindAllPatientData(true, "smithers", false);
            Assert.Equal("Rose Court", Assert.Single(named).FacilityName);
            // A name search with inactive patients included returns the inactive patient with
            // Status false.
            Assert.False(named[0].Status);
            Assert.Equal("Rose Court", Assert.Single(Patient.FindFacilityPatientData(true, rose.Id, "smithers", false)).FacilityName);
            Assert.Equal(new[] { "Jones", "Smith" }, Patient.FindFacilityPatientData(false, rose.Id, "", false).Select(p => p.LastName));
            // Facility id 0 applies no facility filter: the in-hospital patient drops out and the
            // one with a null flag stays.
            Assert.Equal(new[] { "Brown", "Smith" }, Patient.FindFacilityPatientData(0, false).Select(p => p.LastName));
            // Only Smith matches: Smithers is inactive and Jones does not match.
            Assert.Equal(new[] { "Smith" }, Patient.FindFacilityPatientData(rose.Id, false, false, "sm").Select(p => p.LastName));
            Assert.Equal("Smith", Patient.FindPatientData(ann.Id).LastName);
            // The single-patient DTO lookup returns null for an inactive patient.
            Assert.Null(Patient.FindPatientData(bob.Id));
            Assert.Equal(new[] { "Jones", "Smith" }, Patient.FindFacilityPatients(false, rose.Id, false).Select(p => p.LastName));
            // The flag true counts all three Rose Court patients, the inactive and the in-hospital
            // ones included.
            Assert.Equal(3, Patient.FindFacilityAllPatientData(rose.Id, true).Length);
            Assert.Equal(new[] { "Brown", "Smith" }, Patient.FindDoctorPatients(false, doctor.Id, false).Select(p => p.LastName));
            // Doctor3 is set only on the first patient, while Doctor is set on two.
            Assert.Equal("Smith", Assert.Single(Patient.FindDoctor3Patients(false, doctor.Id, false)).LastName);
            Assert.Equal("Smith", Patient.FindPatientsImported(new DateTime(2024, 3, 1), new DateTime(2024, 3, 9)).First(p => p.Id == ann.Id).LastName);
            // The last day of the range counts whole.
            Assert.Contains(Patient.FindPatientsImported(new DateTime(2024, 3, 1), new DateTime(2024, 3, 5)), p => p.Id == ann.Id);
            // The drug code is matched case-insensitively, and the DTO carries the prescription's
            // direction in its Telephone field.
            PatientData onDrug = Assert.Single(Patient.FindPatientsOnThisDrugForMYDA(rose.Id, "m2pan", false, true));
            Assert.Equal(ann.Id, onDrug.Id);
            Assert.Equal("Take M2PAN", onDrug.Telephone);
            // Two history rows of the drug: the N row repeats the profile's Add, the U row is new.
            var pan = new Prescription { Foil = new Foil { Patient = ann, Label = "Foil 1" }, DrugCode = "M2PAN" };
            MedChangeHistory.Save(null, pan, MedChangeHistory.NEW, "", null);
            MedChangeHistory.Save(pan, pan, MedChangeHistory.UPDATE, "", null);
            // With the last flag false the entries come from the change history: the NEW row reads
            // Add and the UPDATE row reads Changed.
            Assert.Equal(new[] { "Add", "Changed" }, Patient.FindPatientsOnThisDrugForMYDA(rose.Id, "m2pan", false, false).Select(p => p.Action).OrderBy(a => a));
            // The rows are ordered by patient id, and the first patient was saved first, so RC
            // precedes OL.
            Assert.Equal(new[] { "RC", "OL" }, Patient.FindFacilityDisPenseCodeByPatientId(new List<int> { ann.Id, dee.Id }).OrderBy(p => p.Id).Select(p => p.Facility.DispenseCode));
        }

        [Fact]
        public void SavingAPatientKeepsItsSoundexAndMedsAndCeasesThemWhenMadeInactive()
        {
            var drug = new Drug { Code = "M2ATO", Name = "Atorvastatin 20mg", Genname = "atorvastatin", Description = "white round" };
            drug.SmartSave();
            var ann = new Patient { Firstname = "Ann", Lastname = "Smith", Facility = rose };
            int id = ann.SmartSave();
            // SmartSave computes the Soundex code of the last name, S530 for Smith, and stamps
            // LastUpdate in UTC.
            Assert.Equal("S530", ann.LastNameSoundex);
            Assert.True((DateTime.UtcNow - ann.LastUpdate.Value).TotalMinutes < 1);

            Prescription added = ann.AddMed("M2ATO", null, "S100", "One at night");
            // An unknown drug code gives null and creates no foil, as the single foil asserted
            // next shows.
            Assert.Null(ann.AddMed("NOSUCH", null, "S101", "One daily"));
            // AddMed placed its prescription in a new foil labelled Sachet Foil 1.
            Assert.Equal("Sachet Foil 1", Assert.Single(Foil.FindByPatientId(id)).Label);
            Assert.Equal("One at night", Prescription.FindById(added.Id).Dir);
            Prescription hand = Med("M2MET", "P", 1);
            hand.HandPacked = true;
            NewFoil(ann, "Foil 2", hand);

            Patient copy = Patient.FindById(id);
            copy.Lastname = "Smyth";
            copy.SmartSave();
            Assert.Equal("Smyth", Patient.FindById(id).Lastname);
            // After SmartSave the cache hands back the very instance that was saved.
            Assert.Same(copy, Patient.FindByIdCaching(id));
            copy.Telephone = "5550101";
            // Plain Save also persists the change.
            copy.Save();
            Assert.Equal("5550101", Patient.FindById(id).Telephone);

            using (new SessionScope())
                Patient.FindById(id).DisableHandPackedItems(null);
            // The flag is cleared in the store once the scope ends.
            Assert.False(Prescription.FindById(hand.Id).HandPacked);
            using (new SessionScope())
            {
                Patient inactive = Patient.FindById(id);
                inactive.Status = false;
                // Saving the patient as inactive ceases both of its prescriptions to today.
                inactive.SmartSave();
            }
            Assert.True(Prescription.FindById(added.Id).hasExpiredOrCeasedToToday);
            Assert.True(Prescription.FindById(hand.Id).hasExpiredOrCeasedToToday);
            // The day's history holds one N, one U and two Z states, sorted for comparison.
            Assert.Equal(new[] { "N", "U", "Z", "Z" }, MedChangeHistory.FindByDate(DateTime.Today, DateTime.Today.AddDays(1), ann)
                .Select(h => h.State).OrderBy(x => x));
        }

        [Fact]
        public void ProfileQuestionsAnswerFromThePatientsFoils()
        {
            var ann = new Patient { Firstname = "Annabelle", Lastname = "Smith", Facility = rose, PharmacyGuid = pharmacy, SolreniaPatientId = 77 };
            ann.SmartSave();
            Prescription ceased = Med("M2WAR", "P", 1);
            // This prescription ended two days ago, so the profile questions below skip it.
            ceased.ShortcourseEnd = DateTime.Today.AddDays(-2);
            Prescription whole = Med("M2ASP", "P", 1);
            whole.DoNotCrush = 1;
            // M2PAN appears in both foils, with pack types P and U.
            NewFoil(ann, "Foil 1", Med("M2PAN", "P", 1), Med("M2PAR", "W", 2), ceased);
            NewFoil(ann, "Foil 2", Med("M2PAN", "U", 0, 1), whole);

            new Drug { Code = "M2PAR", Name = "Paracetamol 500mg", Genname = "paracetamol" }.SmartSave();
            // FlushAction.Never keeps the reads below from flushing anything to the store.
            using (new SessionScope(FlushAction.Never))
            {
                Patient p = Patient.FindById(ann.Id);
                Assert.True(p.IsDrugInProfile("M2PAN"));
                Assert.False(p.IsDrugInProfile("M2WAR"));
                Assert.False(p.IsDrugInProfile("NOSUCH"));
                Assert.Equal(new[] { "P", "U" }, p.GetDrugsInProfile("M2PAN").Select(d => d.PackType).OrderBy(t => t));
                Assert.Equal("M2PAR", p.GetDrugInProfile("M2PAR").DrugCode);
                Assert.Null(p.GetDrugInProfile("NOSUCH"));
                // The property is read twice and must give the same answer both times.
                Assert.True(p.HasNotToBeCrushedMed && p.HasNotToBeCrushedMed);
                // Only the med with DoNotCrush set is listed, by its zDrugName3 followed by a
                // newline.
                Assert.Equal(whole.zDrugName3 + Environment.NewLine, p.DoNotCrushMedications);
            }
            // The patient is found by Solrenia id within the pharmacy, and the drug's Dir is
            // returned; an unknown patient gives the empty string.
            Assert.Equal("Take M2PAR", Patient.GetDrugDirection(new QuickDispense { SolreniaPatientID = 77, DrugCode = "M2PAR" }, pharmacy));
            Assert.Equal("", Patient.GetDrugDirection(new QuickDispense { SolreniaPatientID = 78, DrugCode = "M2PAR" }, pharmacy));
            Assert.Equal("Annabelle Smith", ann.Fullname);
            Assert.Equal("Smith, Annabelle", ann.LastNameFirstName);
            // Trace: Annabelle Smith is 15 characters; keeping Smith and the space leaves 10 - 6 =
            // 4 for the first name, giving Anna.
            Assert.Equal("Anna Smith", ann.FirstNameLastNameWithMaxLength(10));
            // The patient is built without saving, and only the facility and the room feed the
            // text.
            Assert.Equal("Facility: Rose Court, Room: 4", new Patient { Facility = rose, Room = "4" }.NursingHomeRoom);
        }
    }
}
