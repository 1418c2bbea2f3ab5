/*
 * Maps a patient record for Castle ActiveRecord and NHibernate, and holds the queries and profile
 * checks built on it. Static finders read patients through criteria, LINQ, or HQL strings run by
 * SimpleQuery. Most HQL finders copy each object[] row into a PatientData by column position.
 * Instance helpers walk the lazily loaded Foils and each foil's Prescriptions, so they need an
 * open session. Save and SmartSave fill the soundex codes, stamp LastUpdate and take a new key
 * from KeyKeeper when the id is zero. After persisting, for an inactive patient that is not newly
 * imported, they cease each current prescription and log a MedChangeHistory entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Text;
using Castle.ActiveRecord;
using Castle.ActiveRecord.Framework;
using Castle.ActiveRecord.Queries;
using Common;
using Newtonsoft.Json;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NLog;
using NorviDor.DatabaseModels.Caching;
using NorviDor.Tools;
namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Entity for the patient table. JSON output comes from the public properties that lack
    /// JsonIgnore. Many properties wrap a private field only so the mapping attribute can sit on
    /// the property.
    /// </summary>
    [Serializable]
    [ActiveRecord]
    public class Patient : ActiveRecordLinqBase<Patient>
    {
        /// <summary>
        /// Backing field for the assigned primary key Id. Zero is the unsaved marker: Save and
        /// SmartSave take a new key from KeyKeeper when they see it, and UpdateSoundex returns
        /// without doing anything.
        /// </summary>
        [JsonIgnore]
        private int _id;
        [JsonIgnore]
        private long solreniaPatientId;
        [JsonIgnore]
        string title;
        [JsonIgnore]
        string firstname;
        [JsonIgnore]
        string lastname;
        [JsonIgnore]
        string address;
        [JsonIgnore]
        string suburb;
        [JsonIgnore]
        string state;
        [JsonIgnore]
        string postcode;
        [JsonIgnore]
        string country;
        [JsonIgnore]
        string telephone;
        [JsonIgnore]
        string room;
        [JsonIgnore]
        string notes;
        [JsonIgnore]
        string contact;
        [JsonIgnore]
        string chemist;
        [JsonIgnore]
        string allergies;
        [JsonIgnore]
        string concession;
        [JsonIgnore]
        string heading1;
        [JsonIgnore]
        string heading2;
        [JsonIgnore]
        string heading3;
        [JsonIgnore]
        string heading4;
        [JsonIgnore]
        string gender;
        [JsonIgnore]
        string adverseReactions;
        [JsonIgnore]
        string diagnosis;
        [JsonIgnore]
        string medicareNum;
        [JsonIgnore]
        string concessionNum;
        [JsonIgnore]
        string repatNum;
        [JsonIgnore]
        string dvaNum;
        [JsonIgnore]
        string safetyNetNum;
        [JsonIgnore]
        string diabeticNum;
        [JsonIgnore]
        bool status;
        [JsonIgnore]
        DateTime? dob;
        [JsonIgnore]
        DateTime? photoTakenDate;
        [JsonIgnore]
        Doctor doctor;
        [JsonIgnore]
        Facility facility;

        /// <summary>
        /// This lowercase id is a plain string with no mapping attribute, so it is never persisted
        /// and has no link to the numeric key Id. It exists only in memory and, being public
        /// without JsonIgnore, in JSON output.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Starts as an empty ArrayList so that every foil helper can walk a freshly constructed
        /// patient without a null check. Assigning Foils replaces this list outright.
        /// </summary>
        [JsonIgnore]
        IList foils = new ArrayList();

        /// <summary>
        /// Mapped to ICARE_PATIENT_ID. FindByiCarePatientId matches it through the property name
        /// string iCarePatientID, so the C# name and that string must stay identical.
        /// </summary>
        [Property("ICARE_PATIENT_ID")]
        public long iCarePatientID { get; set; }
        [Property("UPLOADPHARMACYID")]
        public Guid PharmacyGuid { get; set; }
        [Property("DATE_IMPORTED")]
        public DateTime? DateImported { get; set; }
        /// <summary>
        /// The suspend dates are non-nullable DateTime values. The constructor therefore starts
        /// both at Consts.EmptyDate rather than at DateTime's default. Several HQL finders copy
        /// them into PatientData.
        /// </summary>
        [Property("SUSPEND_FROM_DATE")]
        public DateTime SuspendPackingFromDate { get; set; }
        [Property("SUSPEND_to_DATE")]
        public DateTime SuspendPackingToDate { get; set; }
        [Property]
        public bool InHospital { get; set; }
        [Property("WARD")]
        public string Ward { get; set; }

        /// <summary>
        /// Returns an empty string when Ward is null or empty. Otherwise it returns Ward
        /// upper-cased with the current culture, so b2 becomes B2.
        /// </summary>
        public string WardUppercase()
        {
            if (String.IsNullOrEmpty(Ward))
                return string.Empty;
            return Ward.ToUpper();
        }

        [Property]
        public bool Deceased { get; set; }
        /// <summary>
        /// A plain int column mapped under its own name. Nothing in this class reads or writes it.
        /// </summary>
        [Property]
        public int MasterPatientID { get; set; }
        [Property]
        public DateTime? LastMedChange { get; set; }
        /// <summary>
        /// The criteria finders look this value up through the string SolreniaPatientId. Renaming
        /// the property without updating those strings breaks them at run time, not at compile
        /// time.
        /// </summary>
        [Property]
        public long SolreniaPatientId
        {
            get { return solreniaPatientId; }
            set
            {
                solreniaPatientId = value;
            }
        }
        /// <summary>
        /// FindAllUnmatchedMM treats a value of zero or below, or a null column, as no match.
        /// FindByMMPatientId looks it up through the property name string.
        /// </summary>
        [Property]
        public long MMPatientId { get; set; }
        [Property]
        public string CarerPhone { get; set; }

        /// <summary>
        /// These Length values go to the mapping as a 32-character column size. The setters store
        /// whatever they are given without checking its length.
        /// </summary>
        [Property(Length = 32)]
        public string MedicareNum { get { return medicareNum; } set { medicareNum = value; } }
        [Property(Length = 32)]
        public string ConcessionNum { get { return concessionNum; } set { concessionNum = value; } }
        [Property(Length = 32)]
        public string RepatNum { get { return repatNum; } set { repatNum = value; } }
        [Property(Length = 32)]
        public string DVANum { get { return dvaNum; } set { dvaNum = value; } }
        [Property(Length = 32)]
        public string SafetyNetNum { get { return safetyNetNum; } set { safetyNetNum = value; } }
        [Property(Length = 32)]
        public string DiabeticNum { get { return diabeticNum; } set { diabeticNum = value; } }
        /// <summary>
        /// Mapped to WEBSTER_ID and matched by FindByWebsterId through the property name string
        /// WebsterId.
        /// </summary>
        [Property("WEBSTER_ID")]
        public int WebsterId { get; set; }
        /// <summary>
        /// Patient 6CPA status, basic, active
        /// </summary>
        [Property("DAA_FUNDING")]
        public int? DAAFunding { get; set; }
        /// <summary>
        /// ability to receive healthcare outcome
        /// </summary>
        [Property("CONSENT_HEALTH_OUTCOME_INFO")]
        public bool Consent6CPAHealthOutcomeInfo { get; set; }
        /// <summary>
        /// Indicate one drug pack should include 2 weeks of drugs
        /// </summary>
        [Property("PACKED_TWO_WEEKS")]
        public bool PackedTwoWeeksInOnePack { get; set; }
        /// <summary>
        /// Indicate one drug pack should include 4 weeks of drugs
        /// </summary>
        [Property("PACKED_4_WEEKS")]
        public bool Packed4WeeksInOnePack { get; set; }
        private bool hasNotToBeCrushedMed;
        [JsonIgnore]
        public bool HasNotToBeCrushedMed
        {
            get
            {
                bool result = false;
                // Clearing first keeps repeated reads from piling the same names into the builder
                // again. It also means DoNotCrushMedications always reflects only the latest read
                // of this property.
                doNotCrushMeds.Clear();

                // Each read rescans every foil and gathers every do-not-crush drug name into
                // doNotCrushMeds afresh. The setter's stored value is never consulted here.
                foreach (Foil foil in foils)
                {
                    foreach (Prescription p in foil.Prescriptions)
                        if (p.DoNotCrush == 1)
                        {
                            result = true;
                            // Names are appended one per line and repeats are not removed, so the
                            // same drug sitting in two foils shows up twice in
                            // DoNotCrushMedications.
                            doNotCrushMeds.AppendLine(p.zDrugName3);
                        }
                }

                return result;
            }
            set
            {
                hasNotToBeCrushedMed = value;
            }
        }

        /// <summary>
        /// Created once in the constructor and refilled by each read of HasNotToBeCrushedMed. It is
        /// not mapped, so it is never stored.
        /// </summary>
        private StringBuilder doNotCrushMeds;

        [JsonIgnore]
        public string DoNotCrushMedications
        {
            get
            {
                return doNotCrushMeds.ToString();
            }
        }

        [JsonIgnore]
        public bool PackedMultipleWeekInOnePack
        {
            get
            {
                return PackedTwoWeeksInOnePack || Packed4WeeksInOnePack;
            }
        }

        /// <summary>
        /// Sets defaults for a new patient: active status, the four English timeslot headings, and
        /// empty strings for title, room, telephone, suburb, state, postcode and Ward. Firstname,
        /// lastname and address stay null. FullAddress relies on suburb, state and postcode being
        /// non-null, which these defaults give a new instance.
        /// </summary>
        public Patient()
        {
            doNotCrushMeds = new StringBuilder();
            // New patients start active. Clearing Status later is what lets Save and SmartSave
            // cease the patient's prescriptions.
            status = true;
            heading1 = "Morning";
            heading2 = "Noon";
            heading3 = "Evening";
            heading4 = "Bedtime";
            title = "";
            room = "";
            telephone = "";
            suburb = "";
            state = "";
            postcode = "";
            Ward = "";
            // Both suspend dates are set here because DateTime cannot be null. Code that checks
            // for a suspend period sees Consts.EmptyDate when none was entered.
            SuspendPackingFromDate = Consts.EmptyDate;
            SuspendPackingToDate = Consts.EmptyDate;
        }

        /// <summary>
        /// Stored as a short, so values run from -32768 to 32767. The column takes its name from
        /// the property by default.
        /// </summary>
        [Property]
        public short AllocatedTable
        {
            get;
            set;
        }

        /// <summary>
        /// The key is assigned, so NHibernate never generates it. The Save methods set _id from
        /// KeyKeeper.GetNextID before CreateAndFlush, and an entity created with an id of zero
        /// keeps zero unless one of them runs.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "patId")]
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
            }
        }
        /// <summary>
        /// The primary doctor, stored in doc_patId. DoctorFullname, DoctorLastName, DoctorPhone,
        /// FindByDoctor and FindDoctorPatients use only this one. Doctor2 to Doctor4 sit in their
        /// own columns and have their own finders.
        /// </summary>
        [JsonIgnore]
        [BelongsTo("doc_patId")]
        public Doctor Doctor
        {
            get { return doctor; }
            set
            {
                doctor = value;
            }
        }

        [JsonIgnore]
        [BelongsTo("doc_patId2")]
        public Doctor Doctor2
        {
            get;
            set;
        }

        [JsonIgnore]
        [BelongsTo("doc_patId3")]
        public Doctor Doctor3
        {
            get;
            set;
        }

        [JsonIgnore]
        [BelongsTo("doc_patId4")]
        public Doctor Doctor4
        {
            get;
            set;
        }

        /// <summary>
        /// Besides linking the patient to a facility, this drives the Heading getters through
        /// Facility.Language. NursingHomeRoom, GetSortOrder and Has4DistinctTimeslots read it
        /// without a null check, so they need a patient that has a facility.
        /// </summary>
        [JsonIgnore]
        [BelongsTo("fac_patId")]
        public Facility Facility
        {
            get { return facility; }
            set
            {
                facility = value;
            }
        }

        /// <summary>
        /// Inverse means the foil's own patId column defines the link, so a Foil added here without
        /// pointing at this patient stores no link. SaveUpdate cascade saves and updates foils
        /// together with the patient. Lazy loading means iterating Foils after the session has
        /// closed throws, which is why FindByIds fetches it eagerly.
        /// </summary>
        [JsonIgnore]
        [HasMany(typeof(Foil), Table = "Foil", ColumnKey = "patId", Lazy = true, Inverse = true, Cascade = ManyRelationCascadeEnum.SaveUpdate)]
        public IList Foils
        {
            get { return foils; }
            set
            {
                foils = value;
            }
        }

        /// <summary>
        /// The constructor does not set this, so it is null on a new instance until it is loaded or
        /// assigned, and SmartAllergies checks for that. Unlike Foils it is not inverse, and it
        /// cascades saves and updates to the reaction rows.
        /// </summary>
        [JsonIgnore]
        [HasMany(typeof(AdverseDrugReaction), Table = "AdverseDrugReaction", ColumnKey = "PAT_Id", Cascade = ManyRelationCascadeEnum.SaveUpdate)]    
        public IList ADR { get; set; }



        /// <summary>
        /// Documents and DrugsInAllergies have no mapping attribute. They live only in memory and
        /// start empty on every patient, including loaded ones.
        /// </summary>
        private List<PatientDocument> documents = new List<PatientDocument>();
        [JsonIgnore]
        public List<PatientDocument> Documents { get { return documents; } set { documents = value; } }
        private List<PatientAllergy> drugsInAllergies = new List<PatientAllergy>();
        [JsonIgnore]
        public List<PatientAllergy> DrugsInAllergies { get { return drugsInAllergies; } set { drugsInAllergies = value; } }

        /// <summary>
        /// The mapping limits this column to four characters.
        /// </summary>
        [Property("LINKEDPHYDB", Length = 4)]
        public string LinkedPharmacyDatabase { get; set; }

        /// <summary>
        /// When set, Save and SmartSave skip ceasing prescriptions even for an inactive patient.
        /// The pharmacy-wide FindAllPatientData overload also lists these patients when inactive
        /// ones are hidden.
        /// </summary>
        [Property("NEWLY_IMPORTED")]
        public bool NewlyImported { get; set; }

        /// <summary>
        /// True marks an active patient. Setting it false and then calling Save or SmartSave ceases
        /// the current prescriptions unless NewlyImported is set. Most HQL finders keep only rows
        /// with Status = 1.
        /// </summary>
        [Property]
        public bool Status
        {
            set
            {
                status = value;
            }

            get
            {
                return status;
            }
        }

        [Property]
        public DateTime? Dob { get { return dob; } set { dob = value; } }
        [Property]
        public DateTime? PhotoTakenDate { get { return photoTakenDate; } set { photoTakenDate = value; } }
        [Property(Length = 32)]
        public string Title { get { return title; } set { title = value; } }
        [Property(Length = 100)]
        public string Firstname { get { return firstname; } set { firstname = value; } }
        [Property(Length = 100)]
        public string Lastname { get { return lastname; } set { lastname = value; } }
        /// <summary>
        /// Mapped with a one-character column length.
        /// </summary>
        [Property(Length = 1)]
        public string Gender { get { return gender; } set { gender = value; } }
        [Property(Length = 250)]
        public string Address { get { return address; } set { address = value; } }
        [Property(Length = 100)]
        public string Suburb { get { return suburb; } set { suburb = value; } }
        [Property(Length = 32)]
        public string State { get { return state; } set { state = value; } }
        [Property(Length = 6)]
        public string Postcode { get { return postcode; } set { postcode = value; } }
        [Property(Length = 32)]
        public string Country { get { return country; } set { country = value; } }
        [Property(Length = 32)]
        public string Telephone { get { return telephone; } set { telephone = value; } }
        [Property(Length = 32)]
        public string Room { get { return room; } set { room = value; } }
        [Property(Length = 1024)]
        public string Notes { get { return notes; } set { notes = value; } }
        [Property(Length = 120)]
        public string Contact { get { return contact; } set { contact = value; } }
        /// <summary>
        /// An unmapped alias over the same contact field as Contact. Writing either one changes
        /// both, and only Contact is persisted.
        /// </summary>
        public string CarerName { get { return contact; } set { contact = value; } }
        [Property(Length = 120)]
        public string Chemist { get { return chemist; } set { chemist = value; } }
        [Property(Length = 250)]
        public string Allergies { get { return allergies; } set { allergies = value; } }
        [Property(Length = 512)]
        public string AdverseReactions { get { return adverseReactions; } set { adverseReactions = value; } }
        /// <summary>
        /// A prefixed display form. A null allergies value gives just the prefix, because
        /// String.Format renders a null argument as empty text.
        /// </summary>
        public string zAllergies { get { return String.Format("Allergies: {0}", allergies); } }
        [Property(Length = 32)]
        public string Concession { get { return concession; } set { concession = value; } }
        /// <summary>
        /// The getter returns a fixed translation when Facility.Language is one of the names in the
        /// switch, and the stored heading1 otherwise. The setter always writes heading1. Any reader
        /// of this property therefore sees the translated text for those languages, not only
        /// display code.
        /// </summary>
        [Property(Length = 32)]
        public string Heading1
        {
            get
            {
                if (facility != null)
                {
                    // The comparison is an exact, case-sensitive string match. A Language of
                    // chinese with a lower-case c falls through to heading1.
                    switch (facility.Language)
                    {
                        case "Chinese":
                            return "早上";
                        case "Arabic":
                            return "صباح";
                        case "Italian":
                            return "Mattina";
                        case "Greek":
                            return "πρωί";
                        default:
                            return heading1;
                    }
                }

                return heading1;
            }
            set
            {
                heading1 = value;
            }
        }
        /// <summary>
        /// Uses the same selection as Heading1, for the second timeslot. A null facility or a
        /// language not in the switch returns heading2.
        /// </summary>
        [Property(Length = 32)]
        public string Heading2
        {
            get
            {
                if (facility != null)
                {
                    switch (facility.Language)
                    {
                        case "Chinese":
                            return "午餐";
                        case "Arabic":
                            return "منتصف النهار";
                        case "Italian":
                            return "Pranzo";
                        case "Greek":
                            return "μεσημέρι";
                        default:
                            return heading2;
                    }
                }

                return heading2;
            }
            set
            {
                heading2 = value;
            }
        }
        /// <summary>
        /// Uses the same selection as Heading1, for the third timeslot, with heading3 as the
        /// fallback.
        /// </summary>
        [Property(Length = 32)]
        public string Heading3
        {
            get
            {
                if (facility != null)
                {
                    switch (facility.Language)
                    {
                        case "Chinese":
                            return "晚餐";
                        case "Arabic":
                            return "مساء";
                        case "Italian":
                            return "Cena";
                        case "Greek":
                            return "απόγευμα";
                        default:
                            return heading3;
                    }
                }

                return heading3;
            }
            set
            {
                heading3 = value;
            }
        }
        /// <summary>
        /// Heading4 is the only heading with a Vietnamese case. For that language Heading1 to
        /// Heading3 return their stored values while this one is translated.
        /// </summary>
        [Property(Length = 32)]
        public string Heading4
        {
            get
            {
                if (facility != null)
                {
                    switch (facility.Language)
                    {
                        case "Chinese":
                            return "睡前";
                        case "Arabic":
                            return "وقت النوم";
                        case "Italian":
                            return "Ora Di Dormire";
                        case "Greek":
                            return "ώρα ύπνου";
                        case "Vietnamese":
                            return "Tối";
                        default:
                            return heading4;
                    }
                    
                }

                return heading4;
            }
            set
            {
                heading4 = value;
            }
        }

        /// <summary>
        /// Mapped as a binary blob of up to 5,000,000 bytes and left out of JSON. PhotoBase64 is a
        /// separate unmapped property, and nothing in this class fills it from Photo.
        /// </summary>
        [JsonIgnore]
        [Property(ColumnType = "BinaryBlob", Length = 5000000)]
        public byte[] Photo { get { return photo; } set { photo = value; } }

        /// <summary>
        /// Read the profile photo as base64 string
        /// </summary>
        public string PhotoBase64 { get; set; }

        byte[] photo;

        [Property(Length = 1024)]
        public string Diagnosis { get { return diagnosis; } set { diagnosis = value; } }
        /// <summary>
        /// Stored in the MAXITEM column as a short, so 32767 is the largest value it can hold.
        /// </summary>
        [Property("MAXITEM")]
        public short MaxItemPerBlister { get; set; }
        [Property]
        public DateTime? DateLastChecked { get; set; }
        [Property("LAST_PACKED_DATE")]
        public DateTime? LastPackedDate { get; set; }
        [Property]
        public int? CheckedByUser { get; set; }
        /// <summary>
        /// Kept as text. IsDirty writes 1 or 0 into it and parses it back as a number.
        /// </summary>
        [Property]
        public string NeedCheck { get; set; }
        [Property("SWALLOW_DIFFTY")]
        public bool SwallowDifficulties { get; set; }

        [Property("COGNITIVE_IMPAIR")]
        public bool CognitiveImpairment { get; set; }

        [Property("DEXTERITY_DIFFTY")]
        public bool DexterityDifficulties { get; set; }

        [Property("NIL_BY_MOUTH")]
        public bool NilByMouth { get; set; }

        [Property("SELF_ADMIN")]
        public bool SelfAdminister { get; set; }

        [Property("CONSIDERN_OTHER", Length = 500)]
        public string OtherConsideration { get; set; }

        [Property("URN")]
        public string URN { get; set; }

        [Property("IHI")]
        public string IHI { get; set; }

        [Property("NHI")]
        public string NHI { get; set; }

        /// <summary>
        /// No Known Allergies
        /// </summary>
        [Property("NKA")]
        public bool NoKnownAllergies { get; set; }

        [Property("FIRST_NAME_SOUNDEX")]
        public string FirstNameSoundex { get; set; }

        [Property("LAST_NAME_SOUNDEX")]
        public string LastNameSoundex { get; set; }

        [Property("PREFERRED_NAME")]
        public string PreferredName { get; set; }

        /// <summary>
        /// Among patient to indicate whether the patient is resisted to medicine
        /// </summary>
        [Property("RESISTIVE_TO_MEDICINE")]
        public bool ResistiveToMedicine { get; set; }
        /// <summary>
        /// from date user specified for the clinical review
        /// </summary>
        [JsonIgnore]
        [Property("REVIEW_FROM")]
        public DateTime? ReviewFrom { get; set; }
        /// <summary>
        /// to date user specified for the clinical review in the future
        /// </summary>
        [JsonIgnore]
        [Property("REVIEW_TO")]
        public DateTime? ReviewTo { get; set; }

        [JsonIgnore]
        [Property("NEED_UPLOAD_TO_EMMA")]
        public bool NeedUploadToEmma { get; set; }

        [JsonIgnore]
        [Property("VISION_IMPAIRED")]
        public bool VisionImpaired { get; set; }

        [JsonIgnore]
        [HasMany(typeof(VPB_Balance), Table = "VPB_Balance", ColumnKey = "PAT_NUM")]
        public IList<VPB_Balance> VPB_Balances { get; set; }

        [JsonIgnore]
        private List<VPB_Balance> vpb_Balances = new List<VPB_Balance>();

        /// <summary>
        /// Setting true stores 1 in NeedCheck and setting false stores 0. The getter parses
        /// NeedCheck back, so the flag survives a save and reload.
        /// </summary>
        public bool IsDirty
        {
            set
            {
                NeedCheck = value ? "1" : "0";
            }
            get
            {
                // Null or empty NeedCheck counts as 0. A value of 1 or 2 gives true, 0 or -1 gives
                // false, and a non-numeric value such as Y makes int.Parse throw FormatException.
                return (String.IsNullOrEmpty(NeedCheck) ? 0 : int.Parse(NeedCheck)) > 0;
            }
        }

        //flag the last updated date
        [Property("LAST_UPDATE")]
        public DateTime? LastUpdate { get; set; }

        [Property("MEDICARE_EXPIRY_DATE")]
        public DateTime? MedicareExpiryDate { get; set; }

        [Property("MEDICARE_EXPIRY_DATE_STR")]
        public String MedicareExpiryDateStr { get; set; }

        [Property("LAST_RMMR_DATE")]
        public DateTime? LastRMMRDate { get; set; }

        [Property("NEXT_RMMR_DATE")]
        public DateTime? NextRMMRDate { get; set; }

        /// <summary>
        /// Automatically managed by the database, useful for concurrency control
        /// </summary>
        [Property("RowVersion", Update = false, Insert = false)]
        protected byte[] rowVersion { get; set; }

        /// <summary>
        /// Exposes the database-managed version bytes as base64, so an 8-byte version becomes a
        /// 12-character string. It returns null when rowVersion was never loaded, as on a new
        /// patient. The mapping neither inserts nor updates that column.
        /// </summary>
        public string RowVersion
        {
            get
            {
                if (rowVersion != null)
                    return Convert.ToBase64String(rowVersion);
                else
                    return null;
            }
        }

        /// <summary>
        /// A newly calculated patient profile, based on patient profile changed date
        /// </summary>
        [JsonIgnore]
        public bool IsNeedCheck
        {
            // True only when both dates pass Utils.IsValidDate and the last medication change is
            // later than the last check. For example, checked on day 1 and changed on day 2 gives
            // true, while an invalid or null date on either side gives false.
            get
            {
                if (Utils.IsValidDate(DateLastChecked) && Utils.IsValidDate(LastMedChange))
                    if (LastMedChange > DateLastChecked)
                        return true;
                return false;
            }
        }

        [Property("COMPLEX_VARIABLE_DOSE")]
        public bool ComplexVariableDose { get; set; }

        [Property("COMPLEX_INSULIN")]
        public bool ComplexInsulin { get; set; }

        [Property("COMPLEX_OTHER")]
        public bool ComplexOther { get; set; }

        #region caching for PatientProfileForm app perf

        /// <summary>
        /// One static NLog logger shared by every finder and save method here that catches and logs
        /// exceptions.
        /// </summary>
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Any exception from the lookup is logged and turned into null, so a caller cannot tell a
        /// failed query from an id that has no row.
        /// </summary>
        public static Patient FindById(int id)
        {
            try
            {
                return (Patient)FindByPrimaryKey(typeof(Patient), id);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Retrieve the patient item using inMemory caching
        /// </summary>
        /// <param name="Id">
        /// id value</param>
        /// <returns>
        /// Patient item in memory cache
        /// </returns>
        public static Patient FindByIdCaching(int Id)
        {
            // The cache key is a PatientCacheItem built from the id. SmartSave stores the saved
            // instance under the same kind of key, so a lookup after SmartSave returns that
            // instance. Save does not touch the cache.
            var patIC = new PatientCacheItem(Id);
            return CacheManager.GetItem<Patient>(patIC);
        }

        #endregion caching for PatientProfileForm app perf

        /// <summary>
        /// The same id lookup done through FindAllByProperty. It returns an array, empty when no
        /// patient has the id, and does not catch exceptions.
        /// </summary>
        public static Patient[] FindByIdByProperty(int id)
        {
            return (Patient[])FindAllByProperty(typeof(Patient), "Id", id);
        }

        /// <summary>
        /// Criteria property names are plain strings that must match the C# property names. The
        /// result holds every matching patient, active or not, with no ordering.
        /// </summary>
        public static Patient[] FindByMMPatientId(long mmPatientId)
        {
            return (Patient[])FindAllByProperty(typeof(Patient), "MMPatientId", mmPatientId);
        }

        public static Patient[] FindByWebsterId(int websterId)
        {
            return (Patient[])FindAllByProperty(typeof(Patient), "WebsterId", websterId);
        }

        public static Patient[] FindByiCarePatientId(long iCarePatientId)
        {
            return (Patient[])FindAllByProperty(typeof(Patient), "iCarePatientID", iCarePatientId);
        }

        public static Patient[] FindBySolreniaPatientId(long solreniaPatientId, Guid pharmacyGuid)
        {
            try
            {
                logger.Debug("FindBySolreniaPatientNumber, solreniaPatientId={0}", solreniaPatientId);

                // Both the pharmacy GUID and the Solrenia id must match. Errors are logged and
                // returned as null.
                return (Patient[])FindAll(typeof(Patient),
                    Restrictions.And
                    (
                        Restrictions.Eq("PharmacyGuid", pharmacyGuid),
                        Restrictions.Eq("SolreniaPatientId", solreniaPatientId)
                    )
                );
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        public static Patient FindBySolreniaPatientId(long solreniaPatientId)
        {
            try
            {
                logger.Debug("FindBySolreniaPatientNumber, solreniaPatientId={0}", solreniaPatientId);

                // This returns the first match across all pharmacies, so a Solrenia id shared between
                // pharmacies gives an arbitrary patient.
                return (Patient)FindFirst(typeof(Patient),
                  Restrictions.Eq("SolreniaPatientId", solreniaPatientId)
                );
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Matches on both the pharmacy GUID and the key. A patient whose id exists under another
        /// pharmacy gives null, and any exception is logged and also gives null.
        /// </summary>
        public static Patient FindByPatientId(int patientId, Guid pharmacyGuid)
        {
            try
            {
                return (Patient)FindFirst(typeof(Patient),
                    Restrictions.And
                    (
                        Restrictions.Eq("PharmacyGuid", pharmacyGuid),
                        Restrictions.Eq("Id", patientId)
                    )
                );
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }


        /// <summary>
        /// An exact equality match on Lastname, not a pattern, covering active and inactive
        /// patients alike.
        /// </summary>
        public static Patient[] FindByLastname(string lastname)
        {
            return (Patient[])FindAllByProperty(typeof(Patient), "Lastname", lastname);
        }

        /// <summary>
        /// Compares only the primary Doctor association. Patients linked through Doctor2 to Doctor4
        /// are not returned.
        /// </summary>
        public static Patient[] FindByDoctor(Doctor doc)
        {
            return (Patient[])FindAllByProperty(typeof(Patient), "Doctor", doc);
        }

        /// <summary>
        /// Both names must match exactly, and no status filter applies.
        /// </summary>
        public static Patient[] FindByFistNameAndLastName(string firstName, string lastName)
        {
            return (Patient[])FindAll(typeof(Patient),
                    Restrictions.And
                    (
                        Restrictions.Eq("Firstname", firstName),
                        Restrictions.Eq("Lastname", lastName)
                    )
                );
        }

        /// <summary>
        /// MatchMode.Start turns the name into a prefix pattern, so Jo finds a first name John or a
        /// surname Jones. Inactive patients are included.
        /// </summary>
        public static Patient[] FindByFistNameOrLastName(string name)
        {
            return (Patient[])FindAll(typeof(Patient),
                    Restrictions.Or
                    (
                        Restrictions.Like("Firstname", name, MatchMode.Start),
                        Restrictions.Like("Lastname", name, MatchMode.Start)
                    )
                );
        }
        /// <summary>
        /// Returns every patient with the consent flag set, whatever their Status.
        /// </summary>
        public static Patient[] FindPatientsConsent6CPAHealthOutcomeInfo()
        {
            return (Patient[])FindAllByProperty(typeof(Patient), "Consent6CPAHealthOutcomeInfo", true);
        }

        /// <summary>
        /// Restricts to the given facility and to active status. No ordering is applied.
        /// </summary>
        public static Patient[] FindByFacility(Facility fac)
        {
            return (Patient[])FindAll(typeof(Patient),
                    Restrictions.And
                    (
                        Restrictions.Like("Facility", fac),
                        Restrictions.Like("Status", true)
                      )
                 );
        }

        /// <summary>
        /// By default it returns only active patients
        /// </summary>
        public static Patient[] FindAllByFacility(Facility fac, bool showInactive = false)
        {
            // fac must not be null, because its Id is read while building the query. The query
            // runs only at ToArray, after the optional Status filter has been chained on.
            var q = Queryable.Where(p => p.Facility.Id == fac.Id);
            if (!showInactive)
                q = q.Where(p => p.Status == true);
            return q.ToArray();
        }

        public static Patient[] FindAllByFacilityIds(int[] facilityIds, bool showInactive = false)
        {
            // Contains on the id array becomes an IN test on the facility id. Inactive patients
            // are dropped unless showInactive is set.
            var q = Queryable.Where(p => facilityIds.Contains(p.Facility.Id));
            if (!showInactive)
                q = q.Where(p => p.Status == true);
            return q.ToArray();
        }

        /// <summary>
        /// Returns only active patients of the pharmacy, with no ordering.
        /// </summary>
        public static Patient[] FindByPharmacyGuid(Guid pharmacyGuid)
        {
            return (Patient[])FindAll(typeof(Patient),
                    Restrictions.And
                    (
                        Restrictions.Eq("PharmacyGuid", pharmacyGuid),
                        Restrictions.Like("Status", true)
                      )
                 );
        }

        /// <summary>
        /// Both branches order by the Facility association and then Lastname. The only difference
        /// is the Status restriction.
        /// </summary>
        public static Patient[] FindAll(bool showInactive)
        {
            if (!showInactive)
                return (Patient[])FindAll(typeof(Patient),
                    new Order[] { Order.Asc("Facility"),
                        Order.Asc("Lastname")},
                      new ICriterion[] { Restrictions.Eq("Status", true) }
                    );
            else
                return (Patient[])FindAll(typeof(Patient), new Order[] { Order.Asc("Facility"),
                        Order.Asc("Lastname")});
        }

        /// <summary>
        /// Builds a 25-column HQL projection of patients. It starts with 1=1 so each optional
        /// filter can begin with and. It returns one PatientData per row with every selected column
        /// copied.
        /// </summary>
        public static PatientData[] FindAllPatientData(bool showInactive, bool sortByRoom, string patName, int? facilityId)
        {
            StringBuilder hql = new StringBuilder();
            hql.Append("select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.InHospital, p.Deceased, p.LastMedChange, p.Notes, p.DateLastChecked, p.PharmacyGuid, p.Ward, p.NewlyImported, p.FirstNameSoundex, p.LastNameSoundex, p.ReviewFrom, p.ReviewTo, p.LastPackedDate, p.DAAFunding, p.VisionImpaired, p.SuspendPackingFromDate, p.SuspendPackingToDate from Patient p  where 1=1 ");
            if (!showInactive)
                hql.AppendLine(" and p.Status = 1 ");

            string patNameLike = null;
            string firstNameLike = null;
            string lastNameLike = null;
            // A null, empty or whitespace-only name skips the name filter entirely, and its three
            // parameters are then never bound.
            if (!String.IsNullOrEmpty(patName) && !String.IsNullOrWhiteSpace(patName))
            {
                // The name is split on single spaces only. John Smith gives [John, Smith], and a
                // single word gets a blank second entry so arr[1] always exists. A double space
                // yields an empty middle entry, so arr[1] is blank and any third word is ignored.
                List<string> arr = patName.Split(' ').ToList();
                if (arr.Count == 1)
                {
                    arr.Add("");
                }

                // patName is upper-cased and wrapped in wildcards, while the two words keep the
                // case the user typed. The third branch of the filter tests Lastname against the
                // first word and Firstname against the second. So Smith John gives %Smith% for the
                // surname and %John% for the first name.
                patNameLike = "%" + patName.ToUpper() + "%";
                firstNameLike = "%" + arr[0] + "%";
                lastNameLike = "%" + arr[1] + "%";
                hql.AppendLine("and(upper(p.Lastname) like :patName or upper(p.Firstname) like :patName  or (upper(p.Lastname) like :firstName and upper(p.Firstname) like :lastName))");
            }

            // A null facilityId leaves every facility in. A value is written into the HQL text as
            // a number.
            if (facilityId.HasValue)
                hql.AppendLine(" and p.Facility.Id= " + facilityId.ToString());

            // Both orders start with the facility name. sortByRoom puts Room before the
            // upper-cased surname and first name. Room is text, so room 10 sorts before room 9.
            if (sortByRoom)
                hql.AppendLine(" Order by p.Facility.Name,p.Room, Upper(p.Lastname), Upper(p.Firstname)");
            else
                hql.AppendLine(" Order by p.Facility.Name, Upper(p.Lastname), Upper(p.Firstname)");

            var query = new SimpleQuery<object[]>(typeof(Patient), hql.ToString());
            // The three name parameters are bound only when the name clause was appended. Binding
            // them without the clause, or the reverse, would make the query fail.
            if (patNameLike != null)
            {
                query.SetParameter("patName", patNameLike);
                query.SetParameter("firstName", firstNameLike);
                query.SetParameter("lastName", lastNameLike);
            }
            // Each row is an object[] in select-list order, so any change to the select must move
            // the indexes below with it.
            object[][] data = query.Execute();

            List<PatientData> list = new List<PatientData>();
            PatientData p;
            foreach (var o in data)
            {
                p = new PatientData();
                // Index 0 is cast straight to int. The other columns go through the ToZ, ToI,
                // toDT, ToGuid and ToBool helpers.
                p.Id = (int)o[0];
                p.Title = o[1].ToZ();
                p.FirstName = o[2].ToString();
                p.LastName = o[3].ToString();
                p.Room = o[4].ToZ();
                p.Telephone = o[5].ToZ();
                p.FacilityName = o[6].ToString();
                // Status, InHospital and Deceased become true only when the converted value equals
                // 1.
                p.Status = o[7].ToI() == 1;
                p.InHospital = o[8].ToI() == 1;
                p.Deceased = o[9].ToI() == 1;
                p.LastMedChange = o[10].toDT();
                p.Notes = o[11].ToZ();
                p.LastChecked = o[12].toDT();
                p.PharmacyGuid = o[13].ToGuid();
                p.Ward = o[14].ToZ();
                p.NewlyImported = o[15].ToBool();
                p.FirstNameSoundex = o[16].ToZ();
                p.LastNameSoundex = o[17].ToZ();
                p.ReviewFrom = o[18].toDT();
                p.ReviewTo = o[19].toDT();
                p.LastPacked = o[20].toDT();
                p.DAAFunding = o[21].ToI();
                p.VisionImpaired = o[22].ToBool();
                p.SuspendPackingFromDate = o[23].toDT();
                p.SuspendPackingToDate = o[24].toDT();
                list.Add(p);
            }
            return list.ToArray();
        }

        /// <summary>
        /// This overload returns fewer columns than the one above. It hides in-hospital patients
        /// when no name is given, and honours showInactive only together with a name.
        /// </summary>
        public static PatientData[] FindAllPatientData(bool showInactive, string patName, bool sortByRoom, int? facilityId = default(int?))
        {
            // patName must not be null, since Trim is called on it before any emptiness check. An
            // all-space name counts as no name.
            var hasNoPatName = patName.Trim().Length == 0;

            // The base query keeps only Status = 1. Without a name, showInactive has no effect.
            string hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.InHospital, p.LastMedChange, p.Notes, p.DateLastChecked, p.PharmacyGuid, p.Ward, p.DAAFunding from Patient p  where p.Status = 1";
            string patNameLike = null;
            string firstNameLike = null;
            string lastNameLike = null;
            if (!String.IsNullOrEmpty(patName) && !String.IsNullOrWhiteSpace(patName))
            {
                List<string> arr = patName.Split(' ').ToList();
                if (arr.Count == 1)
                {
                    arr.Add("");
                }

                patNameLike = "%" + patName.ToUpper() + "%";
                firstNameLike = "%" + arr[0] + "%";
                lastNameLike = "%" + arr[1] + "%";
                hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.InHospital, p.LastMedChange, p.Notes, p.DateLastChecked, p.PharmacyGuid, p.Ward, p.DAAFunding from Patient p  where p.Status = 1 " +
                                        " and (upper(p.Lastname) like :patName or upper(p.Firstname) like :patName " +
                                        " or (upper(p.Lastname) like :firstName and upper(p.Firstname) like :lastName))";

                // With showInactive and a name, the Status filter is dropped.
                if (showInactive)
                    hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.InHospital, p.LastMedChange, p.Notes, p.DateLastChecked, p.PharmacyGuid, p.Ward, p.DAAFunding from Patient p  where (upper(p.Lastname) like :patName or upper(p.Firstname) like :patName " +
                                        " or (upper(p.Lastname) like :firstName and upper(p.Firstname) like :lastName))";
            }
            // With or without a name the WHERE clause already holds a condition, so the facility
            // filter can be appended with and.
            if (facilityId.HasValue)
                hql += " and p.Facility.Id= " + facilityId;


            // Only when no name is given are in-hospital patients hidden, so a name search returns
            // them too. A null InHospital counts as not in hospital.
            if (hasNoPatName)
            {
                var inHospStr = " and (p.InHospital is null or p.InHospital = 0)";
                hql += inHospStr;
            }
            if (sortByRoom)
                hql += " order by p.Facility.Name,p.Room, Upper(p.Lastname), Upper(p.Firstname)";
            else
                hql += " Order by p.Facility.Name, Upper(p.Lastname), Upper(p.Firstname)";

            // The name parameters are bound under the same condition that added the name clause.
            var query = new SimpleQuery<object[]>(typeof(Patient), hql);
            if (patNameLike != null)
            {
                query.SetParameter("patName", patNameLike);
                query.SetParameter("firstName", firstNameLike);
                query.SetParameter("lastName", lastNameLike);
            }
            object[][] data = query.Execute();

            List<PatientData> list = new List<PatientData>();
            PatientData p;
            foreach (var o in data)
            {
                // This overload selects 15 columns, so LastMedChange is index 9 here, unlike the
                // 25-column overload.
                p = new PatientData
                {
                    Id = (int)o[0],
                    Title = o[1].ToZ(),
                    FirstName = o[2].ToString(),
                    LastName = o[3].ToString(),
                    Room = o[4].ToZ(),
                    Telephone = o[5].ToZ(),
                    FacilityName = o[6].ToString(),
                    Status = o[7].ToI() == 1,
                    InHospital = o[8].ToI() == 1,
                    LastMedChange = o[9].toDT(),
                    Notes = o[10].ToZ(),
                    LastChecked = o[11].toDT(),
                    PharmacyGuid = o[12].ToGuid(),
                    Ward = o[13].ToZ(),
                    DAAFunding = o[14].ToI(),
                };
                list.Add(p);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Lists one facility's patients, optionally filtered by name, with the name rules of
        /// FindAllPatientData. showInactive is honoured only when a name is given.
        /// </summary>
        public static PatientData[] FindFacilityPatientData(bool showInactive, int facId, string patName, bool sortByRoom)
        {
            // Without a name the base query keeps Status = 1 and the facility condition. facId is
            // written into the text as a number.
            string hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.PharmacyGuid, p.InHospital from Patient p  where p.Status = 1 and p.Facility.Id = " + facId;

            string patNameLike = null;
            string firstNameLike = null;
            string lastNameLike = null;
            if (!String.IsNullOrEmpty(patName) && !String.IsNullOrWhiteSpace(patName))
            {
                List<string> arr = patName.Split(' ').ToList();
                if (arr.Count == 1)
                {
                    arr.Add("");
                }

                patNameLike = "%" + patName.ToUpper() + "%";
                firstNameLike = "%" + arr[0] + "%";
                lastNameLike = "%" + arr[1] + "%";
                hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.PharmacyGuid, p.InHospital from Patient p  where p.Status = 1 " +
                                        " and (upper(p.Lastname) like :patName or upper(p.Firstname) like :patName " +
                                        " or (upper(p.Lastname) like :firstName and upper(p.Firstname) like :lastName))" +
                                        " and p.Facility.Id = " + facId;

                // With showInactive, the Status filter is dropped. The facility restriction is kept.
                if (showInactive)
                    hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.PharmacyGuid, p.InHospital from Patient p  where (upper(p.Lastname) like :patName or upper(p.Firstname) like :patName " +
                                        " or (upper(p.Lastname) like :firstName and upper(p.Firstname) like :lastName)) and p.Facility.Id = " + facId;
            }

            // Ordering by facility name first has no effect within a single facility, so rows
            // effectively sort by Room when asked, then by upper-cased names.
            if (sortByRoom)
                hql += " Order by p.Facility.Name, p.Room, Upper(p.Lastname), Upper(p.Firstname)";
            else
                hql += " Order by p.Facility.Name, Upper(p.Lastname), Upper(p.Firstname)";

            var query = new SimpleQuery<object[]>(typeof(Patient), hql);
            if (patNameLike != null)
            {
                query.SetParameter("patName", patNameLike);
                query.SetParameter("firstName", firstNameLike);
                query.SetParameter("lastName", lastNameLike);
            }
            object[][] data = query.Execute();

            List<PatientData> list = new List<PatientData>();
            PatientData p;
            foreach (var o in data)
            {
                // Ten columns are selected. PharmacyGuid is at index 8 and InHospital at index 9.
                p = new PatientData();
                p.Id = (int)o[0];
                p.Title = o[1].ToZ();
                p.FirstName = o[2].ToString();
                p.LastName = o[3].ToString();
                p.Room = o[4].ToZ();
                p.Telephone = o[5].ToZ();
                p.FacilityName = o[6].ToString();
                p.Status = o[7].ToI() == 1;
                p.PharmacyGuid = o[8].ToGuid();
                p.InHospital = o[9].ToI() == 1;
                list.Add(p);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Returns the summary row for one active patient. Only nine columns are read, so fields
        /// such as Ward and InHospital stay unset.
        /// </summary>
        public static PatientData FindPatientData(int patientId)
        {
            string hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.PharmacyGuid from Patient p "
                + " where p.Status = 1 "
                + " and p.Id = " + patientId;

            object[][] data = new SimpleQuery<object[]>(typeof(Patient), hql).Execute();

            List<PatientData> list = new List<PatientData>();
            PatientData p;
            foreach (var o in data)
            {
                p = new PatientData();
                p.Id = (int)o[0];
                p.Title = o[1].ToZ();
                p.FirstName = o[2].ToString();
                p.LastName = o[3].ToString();
                p.Room = o[4].ToZ();
                p.Telephone = o[5].ToZ();
                p.FacilityName = o[6].ToString();
                p.Status = o[7].ToI() == 1;
                p.PharmacyGuid = o[8].ToGuid();
                list.Add(p);
            }

            // An inactive id and a missing id both give null. The key is unique, so at most one
            // row comes back.
            if (list.Count == 0)
                return null;
            else
                return list[0];
        }

        /// <summary>
        /// Lists a facility's patients with doctor-free filters. showInactive swaps in a query
        /// without the Status condition, and the facility condition is kept in both versions.
        /// </summary>
        public static PatientData[] FindFacilityPatients(bool showInactive, int facilityID, bool sortByRoom)
        {
            string hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.InHospital, p.Deceased, p.LastMedChange, p.Notes, p.DateLastChecked, p.PharmacyGuid, p.Ward from Patient p  where p.Status = 1 " +
                " and p.Facility.Id= " + facilityID.ToString();
            if (showInactive)
                hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.InHospital, p.Deceased, p.LastMedChange, p.Notes, p.DateLastChecked, p.PharmacyGuid, p.Ward "
                    + " from Patient p  where p.Facility.Id= " + facilityID.ToString();
            if (sortByRoom)
                hql += " Order by p.Facility.Name, p.Room, Upper(p.Lastname), Upper(p.Firstname)";
            else
                hql += " Order by p.Facility.Name, Upper(p.Lastname), Upper(p.Firstname)";

            object[][] data = new SimpleQuery<object[]>(typeof(Patient), hql).Execute();

            List<PatientData> list = new List<PatientData>();
            PatientData p;
            foreach (var o in data)
            {
                p = new PatientData();
                p.Id = (int)o[0];
                p.Title = o[1].ToZ();
                p.FirstName = o[2].ToString();
                p.LastName = o[3].ToString();
                p.Room = o[4].ToZ();
                p.Telephone = o[5].ToZ();
                p.FacilityName = o[6].ToString();
                p.Status = o[7].ToI() == 1;
                p.InHospital = o[8].ToI() == 1;
                p.Deceased = o[9].ToI() == 1;
                p.LastMedChange = o[10].toDT();
                p.Notes = o[11].ToZ();
                p.LastChecked = o[12].toDT();
                p.PharmacyGuid = o[13].ToGuid();
                p.Ward = o[14].ToZ();
                list.Add(p);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Lists active patients imported within a day range, plus every active patient with no
        /// import date. Rows are ordered by import date.
        /// </summary>
        public static PatientData[] FindPatientsImported(DateTime fromDate, DateTime toDate)
        {
            // The bounds are written as yyyy-MM-dd literals. For fromDate D and toDate E the test
            // is DateImported > D and < E+1. A patient imported exactly at midnight of D is
            // therefore excluded, while anything during day E is kept.
            string hql = "select p.Id,p.Firstname,p.Lastname,p.Facility.Name, p.DateImported, p.DAAFunding "
                + " from Patient p  where p.Status = 1 "
                + " and ((p.DateImported >  '" + fromDate.ToString("yyyy-MM-dd") + "' and p.DateImported < '" + toDate.AddDays(1).ToString("yyyy-MM-dd") + "') or p.DateImported is null) order by p.DateImported ";


            object[][] data = new SimpleQuery<object[]>(typeof(Patient), hql).Execute();

            List<PatientData> list = new List<PatientData>();
            PatientData p;
            foreach (var o in data)
            {
                p = new PatientData();
                p.Id = (int)o[0];
                p.FirstName = o[1].ToString();
                p.LastName = o[2].ToString();
                p.FacilityName = o[3].ToString();
                p.DateImported = o[4].toDT();
                p.DAAFunding = o[5].ToI();
                list.Add(p);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Matches the primary Doctor by id. The default facId of -1, or any value up to zero,
        /// leaves every facility in.
        /// </summary>
        public static PatientData[] FindDoctorPatients(bool showInactive, int doctorId, bool sortByRoom, int facId = -1)
        {
            string hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.InHospital, p.Deceased, p.LastMedChange, p.Notes, p.PharmacyGuid, p.Ward from Patient p  where p.Status = 1 " +
                " and p.Doctor.Id= " + doctorId.ToString();
            if (showInactive)
                hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.InHospital, p.Deceased, p.LastMedChange, p.Notes, p.PharmacyGuid, p.Ward "
                    + " from Patient p  where p.Doctor.Id= " + doctorId.ToString();

            if (facId > 0)
                hql += " and p.Facility.Id= " + facId.ToString();

            if (sortByRoom)
                hql += " Order by p.Facility.Name, p.Room, Upper(p.Lastname), Upper(p.Firstname)";
            else
                hql += " Order by p.Facility.Name, Upper(p.Lastname), Upper(p.Firstname)";

            object[][] data = new SimpleQuery<object[]>(typeof(Patient), hql).Execute();

            List<PatientData> list = new List<PatientData>();
            PatientData p;
            foreach (var o in data)
            {
                p = new PatientData();
                // This projection has 14 columns with no DateLastChecked, so PharmacyGuid is index
                // 12 and Ward index 13.
                p.Id = (int)o[0];
                p.Title = o[1].ToZ();
                p.FirstName = o[2].ToString();
                p.LastName = o[3].ToString();
                p.Room = o[4].ToZ();
                p.Telephone = o[5].ToZ();
                p.FacilityName = o[6].ToString();
                p.Status = o[7].ToI() == 1;
                p.InHospital = o[8].ToI() == 1;
                p.Deceased = o[9].ToI() == 1;
                p.LastMedChange = o[10].toDT();
                p.Notes = o[11].ToZ();
                p.PharmacyGuid = o[12].ToGuid();
                p.Ward = o[13].ToZ();
                list.Add(p);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Does the same as FindDoctorPatients but keys on the Doctor2 association.
        /// </summary>
        public static PatientData[] FindDoctor2Patients(bool showInactive, int doctorId, bool sortByRoom, int facId = -1)
        {
            string hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.InHospital, p.Deceased, p.LastMedChange, p.Notes, p.PharmacyGuid, p.Ward from Patient p  where p.Status = 1 " +
                " and p.Doctor2.Id= " + doctorId.ToString();
            if (showInactive)
                hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.InHospital, p.Deceased, p.LastMedChange, p.Notes, p.PharmacyGuid, p.Ward"
                    + " from Patient p  where p.Doctor2.Id= " + doctorId.ToString();

            if (facId > 0)
                hql += " and p.Facility.Id= " + facId.ToString();

            if (sortByRoom)
                hql += " Order by p.Facility.Name, p.Room, Upper(p.Lastname), Upper(p.Firstname)";
            else
                hql += " Order by p.Facility.Name, Upper(p.Lastname), Upper(p.Firstname)";

            object[][] data = new SimpleQuery<object[]>(typeof(Patient), hql).Execute();

            List<PatientData> list = new List<PatientData>();
            PatientData p;
            foreach (var o in data)
            {
                p = new PatientData();
                p.Id = (int)o[0];
                p.Title = o[1].ToZ();
                p.FirstName = o[2].ToString();
                p.LastName = o[3].ToString();
                p.Room = o[4].ToZ();
                p.Telephone = o[5].ToZ();
                p.FacilityName = o[6].ToString();
                p.Status = o[7].ToI() == 1;
                p.InHospital = o[8].ToI() == 1;
                p.Deceased = o[9].ToI() == 1;
                p.LastMedChange = o[10].toDT();
                p.Notes = o[11].ToZ();
                p.PharmacyGuid = o[12].ToGuid();
                p.Ward = o[13].ToZ();
                list.Add(p);
            }
            return list.ToArray();
        }


        /// <summary>
        /// Uses LINQ instead of HQL. The filters and sort are chained onto the query and run
        /// together at ToList, and the loaded entities are then copied into PatientData.
        /// </summary>
        public static IList<PatientData> FindDoctor3Patients(bool showInactive, int doctorId, bool sortByRoom, int facId = -1)
        {
            var q = Queryable.Where(p => p.Doctor3.Id == doctorId);
            if (!showInactive)
                q = q.Where(p => p.Status == true);
            if (facId > 0)
                q = q.Where(p => p.Facility.Id == facId);

            if (sortByRoom)
                q = q.OrderBy(p => p.Facility.Name).ThenBy(p => p.Room).ThenBy(p => p.Lastname.ToUpper()).ThenBy(p => p.Firstname.ToUpper());
            else
                q = q.OrderBy(p => p.Facility.Name).ThenBy(p => p.Lastname.ToUpper()).ThenBy(p => p.Firstname.ToUpper());


            // ToList loads whole Patient entities. The loop then reads Facility.Name from each
            // patient's facility.
            var pOS = q.ToList();

            var pDs = new List<PatientData>();
            foreach (var p in pOS)
            {
                var pD = new PatientData();
                pD.Id = p.Id;
                pD.Title = p.Title;
                pD.FirstName = p.Firstname;
                pD.LastName = p.Lastname;
                pD.Room = p.Room;
                pD.Telephone = p.Telephone;
                pD.FacilityName = p.Facility.Name;
                pD.Status = p.Status;
                pD.InHospital = p.InHospital;
                pD.Deceased = p.Deceased;
                // LastMedChange is copied only when present. Otherwise PatientData keeps its own
                // default for that field.
                if (p.LastMedChange.HasValue)
                    pD.LastMedChange = p.LastMedChange.Value;
                pD.Notes = p.Notes;
                pD.PharmacyGuid = p.PharmacyGuid;
                pD.Ward = p.Ward;
                pDs.Add(pD);
            }

            return pDs;
        }


        /// <summary>
        /// The same as FindDoctor3Patients but keyed on the Doctor4 association.
        /// </summary>
        public static IList<PatientData> FindDoctor4Patients(bool showInactive, int doctorId, bool sortByRoom, int facId = -1)
        {
            var q = Queryable.Where(p => p.Doctor4.Id == doctorId);
            if (!showInactive)
                q = q.Where(p => p.Status == true);
            if (facId > 0)
                q = q.Where(p => p.Facility.Id == facId);

            if (sortByRoom)
                q = q.OrderBy(p => p.Facility.Name).ThenBy(p => p.Room).ThenBy(p => p.Lastname.ToUpper()).ThenBy(p => p.Firstname.ToUpper());
            else
                q = q.OrderBy(p => p.Facility.Name).ThenBy(p => p.Lastname.ToUpper()).ThenBy(p => p.Firstname.ToUpper());


            var pOS = q.ToList();

            var pDs = new List<PatientData>();
            foreach (var p in pOS)
            {
                var pD = new PatientData();
                pD.Id = p.Id;
                pD.Title = p.Title;
                pD.FirstName = p.Firstname;
                pD.LastName = p.Lastname;
                pD.Room = p.Room;
                pD.Telephone = p.Telephone;
                pD.FacilityName = p.Facility.Name;
                pD.Status = p.Status;
                pD.InHospital = p.InHospital;
                pD.Deceased = p.Deceased;
                if (p.LastMedChange.HasValue)
                    pD.LastMedChange = p.LastMedChange.Value;
                pD.Notes = p.Notes;
                pD.PharmacyGuid = p.PharmacyGuid;
                pD.Ward = p.Ward;
                pDs.Add(pD);
            }
            return pDs;
        }

        /// <summary>
        /// Reports patients on a drug in two phases: current prescriptions first, then
        /// MedChangeHistory rows. With isSimpleList only the first phase runs. Otherwise each row
        /// also carries an event date and an action.
        /// </summary>
        public static PatientData[] FindPatientsOnThisDrugForMYDA(int facilityId, string drugcode, bool sortByRoom, bool isSimpleList)
        {
            //first check current patients
            List<String> keyArr = new List<String>();
            // Phase one joins Prescription to Foil to Patient for active, non-deceased patients. A
            // patient holding the drug in two foils yields two rows, and both are kept.
            string hql = @"select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,
                 p.Facility.Name, p.Status, d.Dir, d.DateDispensed , p.PharmacyGuid
                 from Prescription d, Foil f, Patient p 
                 where (upper(d.DrugCode) = :drugCode) 
                 and d.Foil.Id = f.Id and f.Patient.Id  = p.Id and p.Status = 1 and p.Deceased = 0 ";

            if (facilityId > 0)
            {
                hql = string.Format("{0}  and p.Facility.Id = {1} ", hql, facilityId);
            }
            if (sortByRoom)
                hql += " Order by p.Facility.Name, p.Room, Upper(p.Lastname), Upper(p.Firstname)";
            else
                hql += " order by p.Facility.Name, Upper(p.Lastname), Upper(p.Firstname)";

            var query = new SimpleQuery<object[]>(typeof(Patient), hql);
            // The code is upper-cased to match upper(d.DrugCode), so the lookup ignores case.
            query.SetParameter("drugCode", drugcode.ToUpper());
            object[][] data = query.Execute();

            var list = new List<PatientData>();
            PatientData p;
            foreach (var o in data)
            {
                p = new PatientData();
                p.Id = (int)o[0];
                p.Title = o[1].ToZ();
                p.FirstName = o[2].ToString();
                p.LastName = o[3].ToString();
                p.Room = o[4].ToZ();
                p.Telephone = o[8].ToZ(); //dispense code
                p.FacilityName = o[6].ToString();
                p.Status = o[7].ToI() == 1;
                p.PharmacyGuid = o[10].ToGuid();

                // A simple list leaves EventDate and Action unset, and returns before the history
                // query runs.
                if (!isSimpleList)
                {
                    p.EventDate = o[9].toDT();
                    p.Action = "Add";
                }
                list.Add(p);

                // Every phase-one key is recorded, duplicates included, so the history rows can be
                // checked against them.
                keyArr.Add(p.CompareKey);
            }

            if (isSimpleList)
                return list.ToArray();


            //see if it used to be on a profile and has now been deleted or changed.
            hql = @"select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone, p.Facility.Name, p.Status, f.ModDate, f.State , p.PharmacyGuid from MedChangeHistory f, Patient p " +
            " where (upper(f.Dcode) = :drugCode) " +
            " and f.PatientID  = p.Id and p.Status = 1 and p.Deceased = 0";

            if (facilityId > 0)
            {
                hql = string.Format("{0}  and p.Facility.Id = {1} ", hql, facilityId);
            }
            if (sortByRoom)
                hql += " Order by p.Facility.Name, p.Room, Upper(p.Lastname), Upper(p.Firstname)";
            else
                hql += " order by p.Facility.Name, Upper(p.Lastname), Upper(p.Firstname)";

            // Phase two reads MedChangeHistory rows for the same code with the same patient,
            // facility and order rules. It reports additions, changes and deletions.
            var query2 = new SimpleQuery<object[]>(typeof(Patient), hql);
            query2.SetParameter("drugCode", drugcode.ToUpper());
            object[][] data2 = query2.Execute();
            foreach (var o in data2)
            {
                int id = (int)o[0];

                // Despite its name, modDate holds column 9, the history row's State. The event
                // date comes from ModDate at index 8.
                var modDate = o[9].ToString();

                p = new PatientData();
                p.Id = id;
                p.Title = o[1].ToZ();
                p.FirstName = o[2].ToString();
                p.LastName = o[3].ToString();
                p.Room = o[4].ToZ();
                p.Telephone = ""; //dispense code
                p.FacilityName = o[6].ToString();
                p.Status = o[7].ToI() == 1;
                p.EventDate = o[8].toDT();

                // A State of N maps to Add, U to Changed, D to Deleted, and anything else to an
                // empty action.
                if (modDate == "N")
                    p.Action = "Add";
                else if (modDate == "U")
                    p.Action = "Changed";
                else if (modDate == "D")
                    p.Action = "Deleted";
                else
                    p.Action = ""; //possibly crashed records
                p.PharmacyGuid = o[10].ToGuid();

                // History rows are skipped when their key (patient id and action) matches a row already listed.
                if (keyArr.Contains(p.CompareKey))
                    continue;

                list.Add(p);

                // Each kept history key is recorded too, so a later history row with the same key
                // is skipped as well.
                keyArr.Add(p.CompareKey);
            }
            keyArr.Clear();
            keyArr = null;
            return list.ToArray();
        }

        /// <summary>
        /// Lists patients holding a drug whose prescription has not expired within the date range.
        /// There is one row per matching prescription, so a patient with the drug in two foils
        /// appears twice. Deceased patients are not filtered out here.
        /// </summary>
        public static PatientData[] FindPatientsOnThisDrugForDEVP(int facilityId, string drugcode, bool sortByRoom, bool sortByFirstName, DateTime fromDate, DateTime toDate)
        {
            var list = new List<PatientData>();

            string hql = @"select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,
                 p.Facility.Name, p.Status, d.Dir, d.DateDispensed , p.PharmacyGuid, d.Id , p.InHospital
                 from Prescription d, Foil f, Patient p 
                 where (upper(d.DrugCode) = :drugCode) 
                 and d.Foil.Id = f.Id and f.Patient.Id  = p.Id and p.Status = true";

            if (facilityId > 0)
            {
                hql = string.Format("{0}  and p.Facility.Id = {1} ", hql, facilityId);
            }
            if (sortByRoom)
                hql += " Order by p.Facility.Name, p.Room, Upper(p.Lastname), Upper(p.Firstname)";
            else
                hql += " order by p.Facility.Name, Upper(p.Lastname), Upper(p.Firstname)";


            var query = new SimpleQuery<object[]>(typeof(Patient), hql);
            query.SetParameter("drugCode", drugcode.ToUpper());
            object[][] data = query.Execute();
            foreach (var o in data)
            {
                // Column 11 is the prescription id. Each row triggers a cached Prescription
                // lookup, and a null result drops the row.
                var pid = o[11].ToI();
                var prescription = Prescription.FindByIdCaching(pid);

                //filter out one that has expired between date
                if (prescription != null && !prescription.hasExpiredBetweenDates(fromDate.ToStartOfDay(), toDate.ToEndOfDay()))
                {
                    var p = new PatientData();
                    p.Id = (int)o[0];
                    p.Title = o[1].ToZ();
                    p.FirstName = o[2].ToString();
                    p.LastName = o[3].ToString();
                    p.Room = o[4].ToZ();
                    p.Telephone = o[8].ToZ(); //dispense code
                    p.FacilityName = o[6].ToString();
                    p.Status = o[7].ToI() == 1;
                    p.PharmacyGuid = o[10].ToGuid();
                    p.InHospital = o[12].ToBool();
                    
                    // For surname Lee and first name Ann the sort name is LeeAnn, or AnnLee with
                    // sortByFirstName, with no separator.
                    var fname = p.LastName + p.FirstName;
                    if (sortByFirstName)
                        fname = p.FirstName + p.LastName;

                    p.Notes = fname; //using Notes as full name

                    // Here Deceased flags a prescription that has expired or ceased as of today,
                    // not the patient.
                    if (prescription.hasExpiredOrCeasedToToday)
                        p.Deceased = true;

                    // EndDate is filled only for a course with an end date on or before toDate,
                    // formatted day/month/year. A course ending after toDate, or marked NoEndDate,
                    // leaves it empty.
                    if (!prescription.NoEndDate && prescription.ShortcourseEnd.HasValue && prescription.ShortcourseEnd.Value.Date <= toDate.Date)
                    {
                        p.EndDate = prescription.ShortcourseEnd.Value.Date.ToString("dd/MM/yyyy");
                    }

                    list.Add(p);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Find all patients for a facility. If there are special names, showInactive, sortByRoom
        /// </summary>
        /// <param name="facilityId"></param>
        /// <param name="includedDeceased">only if advanced search</param>
        /// <param name="patientAlpha">only if advanced search</param>
        /// <param name="sortByRoom">only if no sort header clicked</param>
        public static PatientData[] FindFacilityPatientData(int facilityId, bool sortByRoom, bool includedDeceased = false, string patientAlpha = null, bool filterOutInHospital = true)
        {
            string hql = string.Empty;

            // 1 = 1 lets each optional filter start with and. includedDeceased only removes the
            // Status = 1 filter, and the Deceased column is never tested here.
            hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone, p.Facility.Name, p.Status, p.PharmacyGuid, p.Ward, p.NewlyImported, p.SuspendPackingFromDate, p.SuspendPackingToDate from Patient p where 1 = 1";
            // A facilityId of zero or below leaves patients of every facility in.
            if (facilityId > 0)
            {
                string fac = " and p.Facility.Id = " + facilityId;
                hql += fac;
            }

            if (filterOutInHospital)
            {
                //includes both null and 0 since migrated records could have null
                var inHospStr = " and (p.InHospital is null or p.InHospital = 0)";
                hql += inHospStr;
            }

            if (!includedDeceased)
            {
                hql += " and  p.Status = 1";
            }

            // patientAlpha is a surname prefix, so mc becomes MC% and matches McDonald through
            // upper(p.Lastname). A blank value adds no filter and binds no parameter.
            if (!string.IsNullOrWhiteSpace(patientAlpha))
                hql += " and upper(p.Lastname) like :patientAlpha";


            //clicking on sort column overwrittes the sortByRoom, in that case, we need sortByRoom = false
            if (sortByRoom)
                hql += " order by p.Room, Upper(p.Lastname), Upper(p.Firstname) ";
            else
                hql += " order by Upper(p.Lastname), Upper(p.Firstname) ";


            var query = new SimpleQuery<object[]>(typeof(Patient), hql);
            if (!string.IsNullOrWhiteSpace(patientAlpha))
                query.SetParameter("patientAlpha", patientAlpha.ToUpper() + "%");
            object[][] data = query.Execute();

            var list = new List<PatientData>();
            PatientData pd;
            // Thirteen columns are read. The suspend dates are at indexes 11 and 12.
            foreach (var p in data)
            {
                pd = new PatientData();
                pd.Id = (int)p[0];
                pd.Title = p[1].ToZ();
                pd.FirstName = p[2].ToString();
                pd.LastName = p[3].ToString();
                pd.Room = p[4].ToZ();
                pd.Telephone = p[5].ToZ();
                pd.FacilityName = p[6].ToString();
                pd.Status = p[7].ToI() == 1;
                pd.PharmacyGuid = p[8].ToGuid();
                pd.Ward = p[9].ToZ();
                pd.NewlyImported = p[10].ToBool();
                pd.SuspendPackingFromDate = p[11].toDT();
                pd.SuspendPackingToDate = p[12].toDT();
                list.Add(pd);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Returns every patient of the facility with no status, deceased or in-hospital filter. It
        /// sorts by Room first when asked.
        /// </summary>
        public static PatientData[] FindFacilityAllPatientData(int facilityId, bool sortByRoom)
        {
            string hql = "select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone, p.Facility.Name, p.Status, p.InHospital, p.Deceased, p.PharmacyGuid, p.Ward, p.SuspendPackingFromDate, p.SuspendPackingToDate "
                + " from Patient p where p.Facility.Id = " + facilityId;

            if (sortByRoom)
                hql += " order by p.Room, Upper(p.Lastname), Upper(p.Firstname) ";
            else
                hql += " order by Upper(p.Lastname), Upper(p.Firstname) ";


            object[][] data = new SimpleQuery<object[]>(typeof(Patient), hql).Execute();

            List<PatientData> list = new List<PatientData>();
            PatientData p;
            foreach (var o in data)
            {
                p = new PatientData();
                p.Id = (int)o[0];
                p.Title = o[1].ToZ();
                p.FirstName = o[2].ToString();
                p.LastName = o[3].ToString();
                p.Room = o[4].ToZ();
                p.Telephone = o[5].ToZ();
                p.FacilityName = o[6].ToString();
                p.Status = o[7].ToI() == 1;
                p.InHospital = o[8].ToI() == 1;
                p.Deceased = o[9].ToI() == 1;
                p.PharmacyGuid = o[10].ToGuid();
                p.Ward = o[11].ToZ();
                p.SuspendPackingFromDate = o[12].toDT();
                p.SuspendPackingToDate = o[13].toDT();
                list.Add(p);
            }
            return list.ToArray();
        }



        /// <summary>
        /// Both branches keep only patients of fac with Status false. isDeceased additionally
        /// requires Deceased true. Otherwise inactive patients are returned whether deceased or
        /// not.
        /// </summary>
        public static Patient[] FindAllInactive(bool isDeceased, Facility fac)
        {
            if (isDeceased)
                return (Patient[])FindAll(typeof(Patient),
                    new Order[] { Order.Asc("Facility"),
                           Order.Asc("Lastname"),
                         },
                    new ICriterion[] { Restrictions.Eq("Facility", fac), 
                                Restrictions.Eq("Status", false),
                                 Restrictions.Eq("Deceased", true)}
                    );
            else
                return (Patient[])FindAll(typeof(Patient),
                    new Order[] { Order.Asc("Facility"),
                           Order.Asc("Lastname"),
                         },
                    new ICriterion[] { Restrictions.Eq("Facility", fac), 
                                Restrictions.Eq("Status", false)}
                    );
        }

        /// <summary>
        /// Finds the facility's patients with no usable MMPatientId. That means a value of zero or
        /// below, or a NULL column, which the non-nullable property cannot show directly.
        /// </summary>
        public static Patient[] FindAllUnmatchedMM(Facility fac)
        {
            return (Patient[])FindAll(typeof(Patient),
                    new Order[] { Order.Asc("Facility"),
                           Order.Asc("Lastname"),
                         },
                    new ICriterion[] { Restrictions.Eq("Facility", fac), 
                                Restrictions.Or(Restrictions.Le("MMPatientId", 0L),
                                Restrictions.IsNull("MMPatientId")) }
                    );

        }

        /// <summary>
        /// The ids are joined with commas straight into the IN list, so patientIds must hold at
        /// least one id.
        /// </summary>
        public static PatientData[] FindFacilityDisPenseCodeByPatientId(List<int> patientIds)
        {
            string hql = "select  p.Facility.DispenseCode , p.Facility.Id , p.Id , p.SolreniaPatientId from Patient p where p.Id IN( " + string.Join(",", patientIds) + ")";
            object[][] data = new SimpleQuery<object[]>(typeof(Patient), hql).Execute();

            List<PatientData> list = new List<PatientData>();
            PatientData p;
            foreach (var o in data)
            {
                p = new PatientData();
                p.Facility.DispenseCode = Convert.ToString(o[0]);
                p.Facility.Id = Convert.ToInt32(o[1]);
                p.Id = Convert.ToInt32(o[2]);
                // Convert.ToInt32 throws OverflowException for a stored id above Int32.MaxValue.
                p.SolreniaPatientId = Convert.ToInt32(o[3]);
                list.Add(p);
            }
            return list.ToArray();
        }

        #region a few helpers properties

        /// <summary>
        /// Fullname and the two LastName helpers pass each part through ToZ. FirstNameLastName and
        /// ToString format the raw fields, where String.Format shows a null name as empty text.
        /// </summary>
        public string Fullname
        {
            get
            {
                return String.Format("{0} {1}", firstname.ToZ(), lastname.ToZ());
            }
        }

        public string LastNameFirstName
        {
            get
            {
                return String.Format("{0}, {1}", lastname.ToZ(), firstname.ToZ());
            }
        }

        public string LastNameFirstNameNoComma
        {
            get
            {
                return String.Format("{0} {1}", lastname.ToZ(), firstname.ToZ());
            }
        }

        public string FirstNameLastName
        {
            get
            {
                return String.Format("{0} {1}", firstname, lastname);
            }
        }

        /// <summary>
        /// Trims the first name to fit. For Alexandra Smith and maxLength 12, the full 15
        /// characters are too many, so the first name keeps 12-5-1 = 6 characters and the result is
        /// Alexan Smith.
        /// </summary>
        public string FirstNameLastNameWithMaxLength(int maxLength)
        {
            string result = FirstNameLastName;
            if (result.Length > maxLength)
            {
                // When the surname alone fills the limit, only the surname is returned, cut by the
                // ToZ overload that takes maxLength.
                if (lastname.Length >= maxLength)
                {
                    return lastname.ToZ(maxLength);
                }
                int firstNameNewMaxLength = maxLength - lastname.Length - 1; //minus blank space
                if (firstname.Length > firstNameNewMaxLength)
                {
                    return String.Format("{0} {1}", firstname.Substring(0, firstNameNewMaxLength), lastname);
                }
                return String.Format("{0} {1}", firstname, lastname);
            }
            return result;
        }

        /// <summary>
        /// Cuts the surname to maxLength-2 once it reaches that length, then appends the whole
        /// first name. With maxLength 10, Richardson becomes Richards followed by the first name,
        /// so the result can exceed maxLength. A maxLength below 2 makes Substring throw.
        /// </summary>
        public string LastNameFirstNameWithMaxLength(int maxLength)
        {
            if (lastname.Length >= (maxLength - 2))
            {
                return String.Format("{0} {1}", lastname.Substring(0, maxLength - 2), firstname);
            }
            return LastNameFirstNameNoComma;
        }

        /// <summary>
        /// Use this to replace constant Consts.Cap2 in Pdf Report
        /// </summary>
        public string FirstNameLastNameCap
        {
            get
            {
                string fname2 = firstname;
                string lname2 = lastname;
                if (firstname.Length > 32)
                    fname2 = firstname.Substring(0, 32);
                if (lastname.Length > 32)
                    lname2 = lastname.Substring(0, 32);
                return String.Format("{0} {1}", fname2, lname2);
            }
        }

        /// <summary>
        /// These doctor helpers use only the primary Doctor and return an empty string when there
        /// is none.
        /// </summary>
        public string DoctorFullname
        {
            get
            {
                if (doctor == null)
                    return "";
                else
                    return doctor.Fullname;
            }
        }
        public string DoctorLastName
        {
            get
            {
                if (doctor == null)
                    return "";
                else
                    return doctor.Lastname;
            }
        }
        public string DoctorPhone
        {
            get
            {
                if (doctor == null)
                    return "";
                else
                    return doctor.Mobile;
            }
        }
        /// <summary>
        /// Starts from address and appends each non-empty suburb, state and postcode after a comma.
        /// For address A, suburb S, empty state and postcode P it gives A, S, P.
        /// </summary>
        [JsonIgnore]
        public string FullAddress
        {
            get
            {
                string result = address;
                if (suburb.Length > 0)
                    result = String.Format("{0}, {1}", result, suburb);
                if (state.Length > 0)
                    result = String.Format("{0}, {1}", result, state);
                if (postcode.Length > 0)
                    result = String.Format("{0}, {1}", result, postcode);
                return result;
            }
        }
        /// <summary>
        /// Facility must be set. Ward and Room are added only when non-empty, so a facility F with
        /// room 12 and no ward gives Facility: F, Room: 12.
        /// </summary>
        [JsonIgnore]
        public string NursingHomeRoom
        {
            get
            {
                string result = string.Format("Facility: {0}", Facility.Name);
                if (!String.IsNullOrEmpty(Ward))
                    result = string.Format("{0}, Ward: {1}", result, Ward);
                if (!String.IsNullOrEmpty(Room))
                    result = String.Format("{0}, Room: {1}", result, Room);
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Returns true when the projection yields a row. Status is not tested, so inactive
        /// patients count as existing.
        /// </summary>
        public static bool IsExistingID(int id)
        {
            bool result = false;
            string hql = String.Format(@"select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status from Patient p where p.Id = {0}", id);

            object[][] data = new SimpleQuery<object[]>(typeof(Patient), hql).Execute();

            if (data.Length > 0)
                result = data[0].Length > 0;

            return result;
        }

        /// <summary>
        /// Does nothing for an unsaved patient with id 0. Otherwise it recomputes both soundex
        /// codes and writes the patient with UpdateAndFlush. Any failure is logged and swallowed.
        /// </summary>
        public void UpdateSoundex()
        {
            if (_id == 0)
                return;
            try
            {
                Soundex sd = new Soundex();
                FirstNameSoundex = sd.For(firstname);
                LastNameSoundex = sd.For(lastname);
                UpdateAndFlush();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Computes soundex codes, stamps LastUpdate in UTC and persists. It then refreshes the
        /// cache and, for an inactive patient that is not newly imported, ceases current
        /// prescriptions. It returns the id, which is new when the patient had none.
        /// </summary>
        public int SmartSave(User currentUser = null)
        {
            Soundex sd = new Soundex();
            FirstNameSoundex = sd.For(firstname);
            LastNameSoundex = sd.For(lastname);

            // LastUpdate uses UTC, while the ceasing below uses local DateTime.Now.
            LastUpdate = DateTime.UtcNow;

            // Zero means unsaved, so a key is taken from KeyKeeper before the insert, as the
            // assigned key requires.
            if (_id == 0)
            {
                _id = KeyKeeper.GetNextID(Consts.KEY_PATIENT);
                CreateAndFlush();
            }
            else
            {
                // Merge copies this object's state onto the instance the session tracks, loading
                // it when needed, instead of attaching this object. It therefore works even when
                // another instance with the same id is already in the session.
                var session = Utils.GetCurrentSession();
                session.Merge(this);
                session.Flush();
            }

            // The cache is refreshed with this instance after the write, so a later
            // FindByIdCaching returns it.
            CacheManager.UpdateCache(new PatientCacheItem(_id), this);

            try
            {
                // The ceasing errors are logged and swallowed. The patient row has already been
                // flushed, so a failure partway leaves earlier prescriptions ceased and later ones
                // untouched.
                if (!status && !NewlyImported)
                {
                    // when a patient is setting to inactive, all the drugs in the ProductInfoProfile will ceased now

                    var ids = new List<int>();
                    // Ids are gathered from this patient's foils first. Each prescription is then
                    // fetched through the cache, so the instances changed are the cached ones, not
                    // the objects in Foils.
                    foreach (Foil f in foils)
                    {
                        // Foils of type NewlyImported are skipped, so their prescriptions are
                        // never ceased here.
                        if (f.FoilType == FoilTypes.NewlyImported)
                            continue;

                        foreach (Prescription p in f.Prescriptions)
                        {
                            ids.Add(p.Id);
                        }
                    }

                    foreach (var id in ids)
                    {
                        var p = Prescription.FindByIdCaching(id);
                        // Prescriptions already expired or ceased are left alone, so running this
                        // twice does not stop or log them again.
                        if (p != null && !p.hasExpiredOrCeasedToToday)
                        {
                            var before = p.Clone();
                            // The stop date is yesterday at midnight local time. Run on day D, it
                            // becomes D-1 at 00:00.
                            p.StopMedication(DateTime.Now.AddDays(-1).Date);
                            p.SmartSave();
                            // The clone taken before the change lets the history entry record the
                            // prescription state before and after, under the code Z.
                            MedChangeHistory.Save(before, p, "Z", "Ceased as patient made inactive", currentUser);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }


            return _id;
        }

        /// <summary>
        /// Follows the same steps as SmartSave, except for how an existing patient is written and
        /// that the cache is never refreshed.
        /// </summary>
        public int Save(User currentUser = null)
        {
            Soundex sd = new Soundex();
            FirstNameSoundex = sd.For(firstname);
            LastNameSoundex = sd.For(lastname);

            LastUpdate = DateTime.UtcNow;

            // An existing patient is written with UpdateAndFlush, which attaches this instance,
            // not with Merge. Because the cache is not updated, FindByIdCaching can keep returning
            // an older copy after Save.
            if (_id == 0)
            {
                _id = KeyKeeper.GetNextID(Consts.KEY_PATIENT);
                CreateAndFlush();
            }
            else
                UpdateAndFlush();

            try
            {
                if (!status && !NewlyImported)
                {
                    // when a patient is setting to inactive, all the drugs in the ProductInfoProfile will ceased now

                    var ids = new List<int>();
                    foreach (Foil f in foils)
                    {
                        if (f.FoilType == FoilTypes.NewlyImported)
                            continue;

                        foreach (Prescription p in f.Prescriptions)
                        {
                            ids.Add(p.Id);
                        }
                    }

                    foreach (var id in ids)
                    {
                        var p = Prescription.FindByIdCaching(id);
                        if (p != null && !p.hasExpiredOrCeasedToToday)
                        {
                            var before = p.Clone();
                            p.StopMedication(DateTime.Now.AddDays(-1).Date);
                            p.SmartSave();
                            MedChangeHistory.Save(before, p, "Z", "Ceased as patient made inactive", currentUser);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }


            return _id;
        }

        /// <summary>
        /// Collects distinct, non-blank drug codes across every foil, including inactive foils and
        /// ceased prescriptions, in order of first appearance.
        /// </summary>
        [JsonIgnore]
        public List<string> AllDrugCodesUsed
        {
            get
            {
                List<string> result = new List<string>();
                foreach (Foil foil in foils)
                {
                    foreach (Prescription p in foil.Prescriptions)
                        if (!result.Contains(p.DrugCode) && !String.IsNullOrWhiteSpace(p.DrugCode))
                            result.Add(p.DrugCode);
                }
                return result;

            }
        }

        /// <summary>
        /// Skips ceased prescriptions but walks inactive foils too. Unlike AllDrugCodesUsed it does
        /// not drop blank codes, so a null code can appear once.
        /// </summary>
        public List<string> GetAllDrugCodesUsedExcludeCeased()
        {
            List<string> result = new List<string>();
            foreach (Foil foil in foils)
            {
                foreach (Prescription p in foil.Prescriptions)
                    if (!p.hasExpiredOrCeasedToToday && !result.Contains(p.DrugCode))
                        result.Add(p.DrugCode);
            }
            return result;
        }

        /// <summary>
        /// Only foils with Status true are walked, and ceased prescriptions are dropped. The same
        /// drug in two foils appears twice.
        /// </summary>
        public List<Prescription> GetAllDrugsUsedExcludeCeased()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Foil foil in foils)
            {
                if (foil.Status)
                {
                    foreach (Prescription p in foil.Prescriptions)
                    {
                        if (!p.hasExpiredOrCeasedToToday)
                            result.Add(p);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Walks active foils and sorts by the ceased flag. Since false sorts before true, current
        /// prescriptions come first, and OrderBy keeps foil order within each group.
        /// </summary>
        public List<Prescription> GetAllDrugsUsed()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Foil foil in foils)
            {
                if (foil.Status)
                {
                    foreach (Prescription p in foil.Prescriptions)
                    {
                            result.Add(p);
                    }
                }
            }

            return result.OrderBy(p => p.hasExpiredOrCeasedToToday).ToList();
        }

        /// <summary>
        /// Checks every foil, active or not, and stops at the first one that reports the drug.
        /// </summary>
        public bool IsDrugInProfile(string drugcode)
        {
            bool result = false;
            foreach (Foil foil in foils)
            {
                result = foil.IsDrugInFoil(drugcode);
                if (result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Looks only in foils of type NewlyImported.
        /// </summary>
        public bool IsDrugInNewlyImported(string drugcode)
        {
            bool result = false;
            foreach (Foil foil in foils)
                if (foil.FoilType == FoilTypes.NewlyImported)
                {
                    result = foil.IsDrugInFoil(drugcode);
                    if (result)
                        break;
                }
            return result;
        }

        /// <summary>
        /// Concatenates each foil's matches, so the list can hold several prescriptions of the same
        /// drug.
        /// </summary>
        public List<Prescription> GetDrugsInProfile(string drugcode)
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Foil foil in foils)
            {
                result.AddRange(foil.GetDrugsInFoil(drugcode));
            }
            return result;
        }

        /// <summary>
        /// drug must not be null. A null or blank GenericCode returns an empty list without
        /// consulting any foil.
        /// </summary>
        public List<Prescription> GetGenericsInProfile(Drug drug)
        {
            List<Prescription> result = new List<Prescription>();
            if (drug.GenericCode != null && drug.GenericCode.Trim().Length > 0)
            {
                foreach (Foil foil in foils)
                {
                    result.AddRange(foil.GetGenericsInFoil(drug));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first match in foil order, or null when no foil has the drug.
        /// </summary>
        public Prescription GetDrugInProfile(string drugcode)
        {
            Prescription result = null;
            foreach (Foil foil in foils)
            {
                result = foil.GetDrugInFoil(drugcode);
                if (result != null)
                    break;
            }
            return result;
        }

        /// <summary>
        /// This and the generic lookups below share one guard: a blank GenericCode returns null or
        /// false at once. Otherwise they stop at the first foil that answers.
        /// </summary>
        public Prescription GetGenericInProfile(Drug drug)
        {
            Prescription result = null;
            if (drug.GenericCode != null && drug.GenericCode.Trim().Length > 0)
            {
                foreach (Foil foil in foils)
                {
                    result = foil.GetGenericInFoil(drug);
                    if (result != null)
                        break;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Returns the first foil's generic match that is also packed, or null.
        /// </summary>
        public Prescription GetGenericAndPackedInProfile(Drug drug)
        {
            Prescription result = null;
            if (drug.GenericCode != null && drug.GenericCode.Trim().Length > 0)
            {
                foreach (Foil foil in foils)
                {
                    result = foil.GetGenericAndPackedInFoil(drug);
                    if (result != null)
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the first foil's generic match that is unpacked, or null.
        /// </summary>
        public Prescription GetGenericAndUnpackedInProfile(Drug drug)
        {
            Prescription result = null;
            if (drug.GenericCode != null && drug.GenericCode.Trim().Length > 0)
            {
                foreach (Foil foil in foils)
                {
                    result = foil.GetGenericAndUnpackedInFoil(drug);
                    if (result != null)
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// True when any foil holds a prescription of the same generic.
        /// </summary>
        public bool IsGenericInProfile(Drug drug)
        {
            Prescription result = null;
            if (drug.GenericCode != null && drug.GenericCode.Trim().Length > 0)
            {
                foreach (Foil foil in foils)
                {
                    result = foil.GetGenericInFoil(drug);
                    if (result != null)
                        break;
                }
            }
            return result != null;
        }

        /// <summary>
        /// True when a same-generic prescription is packed in any foil.
        /// </summary>
        public bool IsGenericAndPackedInProfile(Drug drug)
        {
            Prescription result = null;
            if (drug.GenericCode != null && drug.GenericCode.Trim().Length > 0)
            {
                foreach (Foil foil in foils)
                {
                    result = foil.GetGenericAndPackedInFoil(drug);
                    if (result != null)
                        break;
                }
            }
            return result != null;
        }
        /// <summary>
        /// True when a same-generic prescription is unpacked in any foil.
        /// </summary>
        public bool IsGenericAndUnpackedInProfile(Drug drug)
        {
            Prescription result = null;
            if (drug.GenericCode != null && drug.GenericCode.Trim().Length > 0)
            {
                foreach (Foil foil in foils)
                {
                    result = foil.GetGenericAndUnpackedInFoil(drug);
                    if (result != null)
                        break;
                }
            }
            return result != null;
        }

        /// <summary>
        /// True when any foil reports the drug as active and packed. Foil Status is not checked
        /// here.
        /// </summary>
        public bool IsDrugActiveAndPacked(string drugcode)
        {
            bool result = false;
            foreach (Foil foil in foils)
            {
                result = foil.IsDrugActiveAndPacked(drugcode);
                if (result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Delegates to each foil's IsDrugActiveAndUnPacked and stops at the first true.
        /// </summary>
        public bool IsDrugActiveAndUnpacked(string drugcode)
        {
            bool result = false;
            foreach (Foil foil in foils)
            {
                result = foil.IsDrugActiveAndUnPacked(drugcode);
                if (result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// True when any foil holds a same-generic prescription that is PRN.
        /// </summary>
        public bool IsGenericAndPRNInProfile(Drug drug)
        {
            Prescription result = null;
            if (drug.GenericCode != null && drug.GenericCode.Trim().Length > 0)
            {
                foreach (Foil foil in foils)
                {
                    result = foil.GetGenericAndPRNInFoil(drug);
                    if (result != null)
                        break;
                }
            }
            return result != null;
        }

        /// <summary>
        /// Delegates to each foil's IsDrugActiveAndPRN and stops at the first true.
        /// </summary>
        public bool IsDrugActiveAndPRN(string drugcode)
        {
            bool result = false;
            foreach (Foil foil in foils)
            {
                result = foil.IsDrugActiveAndPRN(drugcode);
                if (result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// True when any foil holds a same-generic prescription that is not PRN.
        /// </summary>
        public bool IsGenericAndUnPRNInProfile(Drug drug)
        {
            Prescription result = null;
            if (drug.GenericCode != null && drug.GenericCode.Trim().Length > 0)
            {
                foreach (Foil foil in foils)
                {
                    result = foil.GetGenericAndUnPRNInFoil(drug);
                    if (result != null)
                        break;
                }
            }
            return result != null;
        }
        /// <summary>
        /// The same search as IsGenericAndPRNInProfile, returning the prescription found, or null.
        /// </summary>
        public Prescription GetGenericAndPRNInProfile(Drug drug)
        {
            Prescription result = null;
            if (drug.GenericCode != null && drug.GenericCode.Trim().Length > 0)
            {
                foreach (Foil foil in foils)
                {
                    result = foil.GetGenericAndPRNInFoil(drug);
                    if (result != null)
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Delegates to each foil's IsDrugActiveAndUnPRN and stops at the first true.
        /// </summary>
        public bool IsDrugActiveAndUnPRN(string drugcode)
        {
            bool result = false;
            foreach (Foil foil in foils)
            {
                result = foil.IsDrugActiveAndUnPRN(drugcode);
                if (result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Walks only active foils. With onlySmartFoil false every active foil counts; with true
        /// only smart foils do.
        /// </summary>
        public List<Prescription> MedicinesWithGenericCode(bool onlySmartFoil)
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Foil foil in foils)
            {
                if (foil.Status)
                {
                    if (!onlySmartFoil || foil.IsSmartFoil)
                    {
                        var ms = foil.MedicinesWithGenericCode();
                        if (ms.Count > 0)
                            result.AddRange(ms);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Active manual-pack foils are always excluded. onlySmartFoil further limits the search to
        /// smart foils.
        /// </summary>
        public List<Prescription> UnauthorisedMedicines(bool onlySmartFoil)
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Foil foil in foils)
            {
                if (foil.Status)
                {
                    if (!foil.IsSmartManualPack)
                    {
                        if (!onlySmartFoil || foil.IsSmartFoil)
                        {
                            var ms = foil.UnauthorisedMedicines();
                            if (ms.Count > 0)
                                result.AddRange(ms);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads only active smart foils that are not manual-pack, with no parameter to widen the
        /// search.
        /// </summary>
        public List<Prescription> RestockedMedicines()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Foil foil in foils)
            {
                if (foil.Status)
                {
                    if (!foil.IsSmartManualPack)
                    {
                        if (foil.IsSmartFoil)
                        {
                            var ms = foil.RestockedMedicines();
                            if (ms.Count > 0)
                                result.AddRange(ms);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Passes the date range and dose-aid flag to each active foil and joins what they return.
        /// </summary>
        public List<Prescription> GetBrandSwappedMedicines(DateTime fromDate, DateTime toDate, bool forDoseAid)
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Foil foil in foils)
            {
                if (foil.Status)
                {
                    var ms = foil.GetBrandSwappedMedicines(fromDate, toDate, forDoseAid);
                    if (ms.Count > 0)
                        result.AddRange(ms);
                }
            }
            return result;
        }

        /// <summary>
        /// Starts at true and turns false once a current prescription has exactly this code,
        /// compared case-sensitively. A drug absent from every foil counts as ceased. The break
        /// leaves only the inner loop, so later foils are still scanned, but the result stays
        /// false.
        /// </summary>
        public bool HasDrugCeased(string drugCode)
        {
            bool result = true;
            foreach (Foil foil in foils)
            {
                foreach (Prescription p in foil.Prescriptions)
                {
                    if (!p.hasExpiredOrCeasedToToday)
                        if (p.DrugCode == drugCode)
                        {
                            result = false;
                            break;
                        }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks at current prescriptions in every foil, whatever the foil's Status.
        /// </summary>
        public bool HasNonPackedMedicines()
        {
            bool result = false;
            foreach (Foil foil in foils)
            {
                foreach (Prescription p in foil.Prescriptions)
                {
                    if (!p.hasExpiredOrCeasedToToday)
                        if (p.IsUnpacked)
                        {
                            result = true;
                            break;
                        }
                }
            }
            return result;
        }

        /// <summary>
        /// True when any current prescription is unpacked or PRN.
        /// </summary>
        public bool HasUnPackedOrPRNMedicines()
        {
            bool result = false;
            foreach (Foil foil in foils)
            {
                foreach (Prescription p in foil.Prescriptions)
                {
                    if (!p.hasExpiredOrCeasedToToday)
                        if (p.IsUnpacked || p.IsPRN)
                        {
                            result = true;
                            break;
                        }
                }
            }
            return result;
        }

        /// <summary>
        /// True when any current prescription is both packed and an S8 drug.
        /// </summary>
        public bool HasPackedS8Medicines()
        {
            bool result = false;
            foreach (Foil foil in foils)
            {
                foreach (Prescription p in foil.Prescriptions)
                {
                    if (!p.hasExpiredOrCeasedToToday)
                        if (p.IsPacked && p.IsS8Drug)
                        {
                            result = true;
                            break;
                        }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks at the foil-level manual-pack flag. HasHandPackedItems looks instead at each
        /// prescription's HandPacked flag.
        /// </summary>
        public bool HasHandPackedFoils()
        {
            bool result = false;
            foreach (Foil foil in foils)
            {
                if (foil.IsSmartManualPack)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Ceased prescriptions are ignored, so a hand-packed item that has ended does not count.
        /// </summary>
        public bool HasHandPackedItems()
        {
            bool result = false;
            foreach (Foil foil in foils)
            {
                foreach (Prescription p in foil.Prescriptions)
                {
                    if (!p.hasExpiredOrCeasedToToday)
                        if (p.HandPacked)
                        {
                            result = true;
                            break;
                        }
                }
            }
            return result;
        }

        /// <summary>
        /// Any item that either does not have a defined start date or has started (or will start in the future)
        /// and does not have an end date defined or has not yet finished is included. (Empty medication profiles are excluded.)
        /// </summary>
        public bool HasDrugsBetweenDate(DateTime fromDate, DateTime toDate)
        {
            bool result = false;
            foreach (Foil foil in foils)
            {
                if (foil.Status)
                {
                    bool currentHit = false;
                    foreach (Prescription p in foil.Prescriptions)
                    {
                        if (p.ShortcourseEnd.HasValue)
                            if (p.ShortcourseEnd.Value.Year > AdminFrequency.NULL_YEAR)
                                if (p.ShortcourseEnd.Value < fromDate.ToStartOfDay())
                                    continue;
                        if (p.ShortcourseStart.HasValue)
                            if (p.ShortcourseStart.Value.Year > AdminFrequency.NULL_YEAR)
                                if (p.ShortcourseStart.Value > toDate.ToEndOfDay())
                                    continue;

                        currentHit = true;
                        break;
                    }
                    if (currentHit)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// This method should only used in Firefly
        /// </summary>
        /// <param name="currentUser"></param>
        public void DisableHandPackedItems(User currentUser)
        {
            // Every prescription is visited, ceased ones too, through the cache. Each one found
            // hand-packed is cleared, saved and logged under the code U.
            var ids = new List<int>();
            foreach (Foil foil in foils)
            {
                foreach (Prescription p in foil.Prescriptions)
                {
                    ids.Add(p.Id);
                }
            }

            foreach (var id in ids)
            {
                var p = Prescription.FindByIdCaching(id);
                if (p != null && p.HandPacked)
                {
                    var before = p.Clone();
                    p.HandPacked = false;
                    p.SmartSave();
                    var logMsg = "Removed 'Hand Packed'";
                    MedChangeHistory.Save(before, p, "U", logMsg, currentUser);
                }
            }
        }

        /// <summary>
        /// Formats the raw name fields, so a null first name gives a leading space.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} {1}", firstname, lastname);
        }

        /// <summary>
        /// Deceased overrides Status, so a deceased patient is never active even with Status true.
        /// </summary>
        [JsonIgnore]
        public bool IsActive
        {
            get
            {
                if (Deceased)
                    return false;
                if (status)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Looks the drug up by code through the cache and returns null for an unknown code. With
        /// no foils, a default foil is created and saved before the drug is added. Otherwise the
        /// drug goes into the first foil in list order.
        /// </summary>
        public Prescription AddMed(string drugcode, User user, string scriptNum, string direction)
        {
            Prescription result;
            Drug d = Drug.FindByCodeCaching(drugcode);
            if (d == null)
                return null;
            if (foils.Count == 0)
            {
                Foil f = Foil.GetDefaultFoil(this);
                f.SmartSave();
                result = f.AddMed(d, user, scriptNum, direction);
                // The new foil is added to this in-memory list only after it has been saved. The
                // inverse mapping stores the link on the foil side.
                foils.Add(f);
            }
            else
                result = ((Foil)foils[0]).AddMed(d, user, scriptNum, direction);

            return result;
        }

        public static string GetDrugDirection(QuickDispense qd, Guid pharmacyGuid)
        {
            string result = "";
            // The SessionScope keeps one session open while the foils load lazily.
            // FlushAction.Never stops the scope from writing changes when it closes.
            using (SessionScope scope = new SessionScope(FlushAction.Never))
            {
                // Only the first patient matched by this Solrenia id and pharmacy is used. Inactive
                // foils are skipped, and the first non-empty direction wins.
                Patient[] patients = FindBySolreniaPatientId(qd.SolreniaPatientID, pharmacyGuid);
                if (patients != null && patients.Length > 0)
                {
                    foreach (Foil f in patients[0].foils)
                    {
                        if (!f.Status)
                            continue;
                        result = f.GetDrugDirection(qd.DrugCode);
                        if (!String.IsNullOrEmpty(result))
                            break;
                    }
                }
            }
            return result;
        }

        //This is used for  checking onlt legacy(second profile) plan
        internal static bool IsCurrentDrug(Patient patient, string drugcode)
        {
            // Every foil must report the drug as active for a true result. One foil without it
            // gives false, and a patient with no foils gives true.
            bool result = true;
            foreach (Foil foil in patient.Foils)
            {
                if (!foil.IsDrugActive(drugcode))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Only active smart foils that use automatic packing are asked, and the search stops at
        /// the first foil that answers yes.
        /// </summary>
        public bool IsAnyPharmacistInsert()
        {
            bool result = false;

            foreach (Foil foil in foils)
            {
                if (foil.Status)
                {
                    if (foil.IsSmartFoil && foil.IsSmartAutomaticPack)
                    {
                        result = foil.IsAnyPharmacistInsert();
                        if (result)
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the same foils as IsAnyPharmacistInsert and passes the hand-packed flag on to
        /// each.
        /// </summary>
        public List<Prescription> PharmacistInsertMedicines(bool includedHandPacked = false)
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Foil foil in foils)
            {
                if (foil.Status)
                {
                    if (foil.IsSmartFoil && foil.IsSmartAutomaticPack)
                    {
                        var ps = foil.PharmacistInsertMedicines(includedHandPacked);
                        if (ps.Count > 0)
                            result.AddRange(ps);
                    }
                }
            }
            return result;
        }

        [JsonIgnore]
        public string SmartAllergies
        {
            get
            {
                // Only an empty Allergies with no reaction rows gives the fixed text. The
                // NoKnownAllergies column is not consulted.
                if (String.IsNullOrEmpty(Allergies))
                    if (ADR == null || ADR.Count == 0)
                        return "No known allergies";
                // Build the allergies string based on the General summary, user should have been select to the allergies
                StringBuilder allergies = new StringBuilder();
                allergies.Append(Allergies);

                if (ADR != null && ADR.Count > 0)
                {
                    // Only reactions in the active state are appended. An Allergies value of
                    // Penicillin plus one active reaction X with rash gives Penicillin, X - rash.
                    // Empty Allergies with only inactive reactions gives an empty string.
                    foreach (AdverseDrugReaction r in ADR)
                    {
                        if (r.State == AdverseDrugReaction.ACTIVE_ADR)
                        {
                            if (allergies.Length == 0)
                                allergies.Append(String.Format("{0} - {1}", r.Substance, r.Reaction));
                            else
                                allergies.Append(String.Format(", {0} - {1}", r.Substance, r.Reaction));
                        }
                    }
                }
                return allergies.ToString();
            }
        }

        /// <summary>
        /// Builds a text key of surname then first name, or the reverse. When the facility or the
        /// caller asks for room order, the ToN value of room is prefixed as five digits. Room 12
        /// for Lee Ann gives 00012LeeAnn, so rooms sort in number order as text.
        /// </summary>
        public string GetSortOrder(bool sortByFirstName, bool sortByRoom)
        {
            string n = lastname + firstname;
            if (sortByFirstName)
                n = firstname + lastname;

            if (facility.IsSortPatientByRoom || sortByRoom)
                n = string.Format("{0:00000}", room.ToN()) + n;

            return n;
        }

        /// <summary>
        /// Including deceased or not active, not need check new later
        /// </summary>
        public List<Prescription> PackedMedicines()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Foil foil in foils)
            {
                var ps = foil.PackedMedicines();
                if (ps.Count > 0)
                {
                    result.AddRange(ps);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first prescription, across all foils, whose Number matches, or null.
        /// </summary>
        public Prescription GetDrugByNumber(int number)
        {
            foreach (Foil foil in foils)
            {
                foreach (Prescription p in foil.Prescriptions)
                    if (p.Number == number)
                        return p;
            }
            return null;
        }

        /// <summary>
        /// True when a current prescription has PrintIt set to 0.
        /// </summary>
        public bool HasPrescriptionNoPrint()
        {
            foreach (Foil foil in foils)
            {
                foreach (Prescription p in foil.Prescriptions)
                {
                    if (p.PrintIt == 0 && !p.hasExpiredOrCeasedToToday)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Facilities that are not DoseAssistv2 always pass. Otherwise each Smart foil must have
        /// all four headings non-empty. Equal headings still pass, and other foil types are not
        /// checked.
        /// </summary>
        public bool Has4DistinctTimeslots()
        {
            if (!Facility.IsDoseAssistv2)
                return true;

            foreach (Foil foil in foils)
            {
                if (foil.FoilType == FoilTypes.Smart)
                    if (String.IsNullOrEmpty(foil.Heading1) || String.IsNullOrEmpty(foil.Heading2) || String.IsNullOrEmpty(foil.Heading3) || String.IsNullOrEmpty(foil.Heading4))
                    {
                        return false;
                    }
            }
            return true;
        }

        /// <summary>
        /// Ids are gathered first, then each prescription is loaded with the uncached FindById.
        /// Only those with PrintIt 0 are set to 1 and saved.
        /// </summary>
        public void SetToPrintAllPrescriptions()
        {
            var ids = new List<int>();
            foreach (Foil foil in foils)
            {
                foreach (Prescription p in foil.Prescriptions)
                {
                    ids.Add(p.Id);
                }
            }

            foreach (var id in ids)
            {
                var p = Prescription.FindById(id);
                if (p != null && p.PrintIt == 0)
                {
                    p.PrintIt = 1;
                    p.SmartSave();
                }
            }
        }

        /// <summary>
        /// Using in the patient profile form
        /// </summary>
        public bool IsNeedReviewDrugs(DateTime fromDate, DateTime toDate)
        {
            // Both review dates are needed. The test is an inclusive overlap by date, so a review
            // from day 5 to day 10 gives false for days 1 to 4 and true for days 8 to 12.
            bool result = true;

            if (!(ReviewFrom.HasValue && ReviewTo.HasValue))
            {
                result = false;
            }
            else if (ReviewTo.Value.Date < fromDate.Date || ReviewFrom.Value.Date > toDate.Date)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Filters on the facility's PharmacyGuid, not the patient's own column. A null GUID
        /// returns every patient.
        /// </summary>
        public static List<Patient> FindPatientByPharmacy(Guid? pharmacyGuId)
        {
            var tmpSession = Utils.GetCurrentSession();
            var tmpquery = tmpSession.Query<Patient>();
            if (pharmacyGuId.HasValue)
            {
                tmpquery = tmpquery.Where(p => p.Facility.PharmacyGuid == pharmacyGuId);
            }
            return tmpquery.ToList();
        }
        /// <summary>
        /// A null facility returns every patient. Otherwise the facility is compared as an entity,
        /// by its key.
        /// </summary>
        public static List<Patient> FindPatientByFacility(Facility fac)
        {
            var tmpSession = Utils.GetCurrentSession();
            var tmpquery = tmpSession.Query<Patient>();
            if (fac != null)
                tmpquery = tmpquery.Where(p => p.Facility == fac);

            return tmpquery.ToList();
        }

        public static List<Patient> FindByIds(List<int> listIds)
        {
            // The session is released when it finishes (inside a scope it is the scope's and stays
            // open), so Foils are fetched eagerly before the list is returned. A null or empty id
            // list returns every patient.
            var session = Utils.GetCurrentSession();
            try
            {
                var tmpquery = session.Query<Patient>();
                if (listIds != null && listIds.Count > 0)
                {
                    tmpquery = tmpquery.Where(p => listIds.Contains(p.Id));
                }
                return tmpquery.Fetch(p => p.Foils).ToList();
            }
            finally
            {
                ActiveRecordMediator.GetSessionFactoryHolder().ReleaseSession(session);
            }
        }

        /// <summary>
        /// Calculate the total document length that stored in database
        /// </summary>
        public long CalTotalDocsLength()
        {
            var session = Utils.GetCurrentSession();
            String sql = @"select SUM(LEN(DOC_CONTENT)) as Length from PATIENT_DOCUMENT where PATIENT_ID = :ID";
            return session.CreateSQLQuery(sql).SetInt32("ID", this.Id).UniqueResult<long>();
        }

        /// <summary>
        /// The pharmacy-scoped listing, with 32 columns that include facility packing fields. A
        /// named sort column overrides the default facility-then-name order.
        /// </summary>
        public static PatientData[] FindAllPatientData(bool showInactive, bool sortByRoom, string patName, int? facilityId, Guid pharmacyGuid, bool checkProfile, string sortValue = null, int? sortOrder = null)
        {
            StringBuilder hql = new StringBuilder();
            hql.Append("select p.Id,p.Title,p.Firstname,p.Lastname,p.Room,p.Telephone,p.Facility.Name, p.Status, p.InHospital, p.Deceased, p.LastMedChange, p.Notes, p.DateLastChecked, p.PharmacyGuid, p.Ward, p.NewlyImported, p.FirstNameSoundex, p.LastNameSoundex, p.ReviewFrom, p.ReviewTo, p.LastPackedDate, p.DAAFunding, p.VisionImpaired, p.Facility.PackType, p.Facility.PackingStartDate, p.Facility.PackingCycle, p.Facility.RegularSendDay, p.Facility.RegularSendTime, p.Facility.BlisterPackingStartDate, p.Facility.BlisterPackingCycle ,p.SuspendPackingFromDate, p.SuspendPackingToDate from Patient p  where 1=1 and lower(p.PharmacyGuid) = :pharmacyGuid");
            // Hiding inactive patients still keeps newly imported ones, so a freshly imported
            // patient shows even before it is active.
            if (!showInactive)
                hql.AppendLine(" and (p.Status = 1 or p.NewlyImported = 1)");
            // checkProfile keeps only patients whose DateLastChecked is later than
            // Consts.EmptyDate, so profiles never checked drop out.
            if (checkProfile)
                hql.AppendLine(" and p.DateLastChecked > :emptyDate");

            string patNameLike = null;
            string firstNameLike = null;
            string lastNameLike = null;
            if (!String.IsNullOrEmpty(patName) && !String.IsNullOrWhiteSpace(patName))
            {
                List<string> arr = patName.Split(' ').ToList();
                if (arr.Count == 1)
                {
                    arr.Add("");
                }

                patNameLike = "%" + patName.ToUpper() + "%";
                firstNameLike = "%" + arr[0] + "%";
                lastNameLike = "%" + arr[1] + "%";
                hql.AppendLine(" and(upper(p.Lastname) like :patName or upper(p.Firstname) like :patName  or (upper(p.Lastname) like :firstName and upper(p.Firstname) like :lastName))");
            }

            if (facilityId.HasValue)
                hql.AppendLine(" and p.Facility.Id= " + facilityId.ToString());

            // Each case adds a single sort column with no tie-breaker. The names are matched
            // case-sensitively, and an unknown name adds no ORDER BY at all.
            if(!String.IsNullOrEmpty(sortValue)){
                switch (sortValue) {
                    case "firstname":
                        // A sortOrder of 1 sorts ascending. Any other value, null included, sorts
                        // descending.
                        if(sortOrder == 1){
                            hql.AppendLine(" Order by Upper(p.Firstname)");
                        }else {
                            hql.AppendLine(" Order by Upper(p.Firstname) DESC");
                        }
                        break;
                    case "lastname":
                        if (sortOrder == 1)
                        {
                            hql.AppendLine(" Order by Upper(p.Lastname)");
                        }
                        else
                        {
                            hql.AppendLine(" Order by Upper(p.Lastname) DESC");
                        }
                        break;
                    case "facilityName":
                        if (sortOrder == 1)
                        {
                            hql.AppendLine(" Order by p.Facility.Name");
                        }
                        else
                        {
                            hql.AppendLine(" Order by p.Facility.Name DESC");
                        }
                        break;
                    case "room":
                        if (sortOrder == 1)
                        {
                            hql.AppendLine(" Order by p.Room");
                        }
                        else
                        {
                            hql.AppendLine(" Order by p.Room DESC");
                        }
                        break;
                    case "Ward":
                        if (sortOrder == 1)
                        {
                            hql.AppendLine(" Order by p.Ward");
                        }
                        else
                        {
                            hql.AppendLine(" Order by p.Ward DESC");
                        }
                        break;
                    case "nextPackCycle":
                        if(sortOrder == 1){
                            hql.AppendLine(" Order by p.Facility.PackingStartDate");
                        }else{
                            hql.AppendLine(" Order by p.Facility.PackingStartDate DESC");
                        }
                        break;
                    case "status":
                        if (sortOrder == 1)
                        {
                            hql.AppendLine(" Order by p.Status");
                        }
                        else
                        {
                            hql.AppendLine(" Order by p.Status DESC");
                        }
                        break;
                    case "LastModified":
                        if (sortOrder == 1)
                        {
                            hql.AppendLine(" Order by p.LastMedChange");
                        }
                        else
                        {
                            hql.AppendLine(" Order by p.LastMedChange DESC");
                        }
                        break;
                    case "LastChecked":
                        if (sortOrder == 1)
                        {
                            hql.AppendLine(" Order by p.DateLastChecked");
                        }
                        else
                        {
                            hql.AppendLine(" Order by p.DateLastChecked DESC");
                        }
                        break;
                    case "Note":
                        if (sortOrder == 1)
                        {
                            hql.AppendLine(" Order by p.Notes");
                        }
                        else
                        {
                            hql.AppendLine(" Order by p.Notes DESC");
                        }
                        break;
                    case "Status6CPA":
                        if (sortOrder == 1)
                        {
                            hql.AppendLine(" Order by p.DAAFunding");
                        }
                        else
                        {
                            hql.AppendLine(" Order by p.DAAFunding DESC");
                        }
                        break;
                }
            } else {
                if (sortByRoom)
                    hql.AppendLine(" Order by p.Facility.Name,p.Room, Upper(p.Lastname), Upper(p.Firstname)");
                else
                    hql.AppendLine(" Order by p.Facility.Name, Upper(p.Lastname), Upper(p.Firstname)");
            }

            SimpleQuery<object[]> query = new SimpleQuery<object[]>(typeof(Patient), hql.ToString());

            // Each parameter is bound only when its clause was added, so the bindings must follow
            // the same conditions as the HQL built above.
            if(checkProfile)
                query.SetParameter("emptyDate", Consts.EmptyDate);
            query.SetParameter("pharmacyGuid", pharmacyGuid);
            if (patNameLike != null)
            {
                query.SetParameter("patName", patNameLike);
                query.SetParameter("firstName", firstNameLike);
                query.SetParameter("lastName", lastNameLike);
            }

            object[][] data = query.Execute();

            List<PatientData> list = new List<PatientData>();
            PatientData p;
            foreach (var o in data)
            {
                p = new PatientData();
                p.Id = (int)o[0];
                p.Title = o[1].ToZ();
                p.FirstName = o[2].ToString();
                p.LastName = o[3].ToString();
                p.Room = o[4].ToZ();
                p.Telephone = o[5].ToZ();
                p.FacilityName = o[6].ToString();
                p.Status = o[7].ToI() == 1;
                p.InHospital = o[8].ToI() == 1;
                p.Deceased = o[9].ToI() == 1;
                p.LastMedChange = o[10].toDT();
                p.Notes = o[11].ToZ();
                p.LastChecked = o[12].toDT();
                p.PharmacyGuid = o[13].ToGuid();
                p.Ward = o[14].ToZ();
                p.NewlyImported = o[15].ToBool();
                p.FirstNameSoundex = o[16].ToZ();
                p.LastNameSoundex = o[17].ToZ();
                p.ReviewFrom = o[18].toDT();
                p.ReviewTo = o[19].toDT();
                p.LastPacked = o[20].toDT();
                p.DAAFunding = o[21].ToI();
                p.VisionImpaired = o[22].ToBool();
                // Facility packing values are written into the PatientData's Facility, taken from
                // indexes 23 to 25 and 28 to 29. The suspend dates follow at 30 and 31.
                p.Facility.PackType = o[23].ToZ();
                p.Facility.PackingStartDate = o[24].toDT();
                p.Facility.PackingCycle = o[25].ToZ();
                p.Facility.BlisterPackingStartDate = o[28].toDT();
                p.Facility.BlisterPackingCycle = o[29].ToZ();
                p.SuspendPackingFromDate = o[30].toDT();
                p.SuspendPackingToDate = o[31].toDT();
                list.Add(p);
            }
            return list.ToArray();
        }
        
        /// <summary>
        /// Clears the ward code on every patient of a facility whose Ward equals the given value,
        /// through a raw ADO.NET command on Utils.GetConnection.
        /// </summary>
        public static void RemoveWardCodeByFamarcy(int facId, string ward)
        {
            try
            {
                var sql = string.Format("Update PATIENT  set Ward = NULL where FAC_PATID = {0} and WARD = @ward", facId);

                IDbCommand cmd = Utils.GetConnection().CreateCommand();
                cmd.CommandText = sql;
                IDbDataParameter wardParam = cmd.CreateParameter();
                wardParam.ParameterName = "@ward";
                // A null ward is sent as an empty string, so it clears wards stored as empty text.
                // Rows whose Ward is already NULL never equal the parameter.
                wardParam.Value = ward ?? "";
                cmd.Parameters.Add(wardParam);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace, so callers see the same
                // exception they would get without the try block.
                throw;
            }
        }
    }
}
