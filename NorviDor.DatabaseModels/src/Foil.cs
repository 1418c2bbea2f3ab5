/*
 * Stores a patient's medication foil through Castle ActiveRecord and derives from its prescription
 * list the headings, warnings, pack groupings and packing status that other code reads. Most
 * instance members loop over the private prescriptions list and filter it by expiry, pack-type
 * codes and drug flags, often looking up the Drug record by code through the caching finder.
 * Headings come from two stored sets, the Heading fields and the BlisterPak headings;
 * CalculatedHeading picks between them and sHeading shortens the result. Static finders run HQL or
 * criteria queries. SmartSave assigns a key on the first save, merges later saves through the
 * current session, and then refreshes the cache entry that FindByIdCaching reads.
 */
namespace NorviDor.DatabaseModels
{
    using Castle.ActiveRecord;
    using Castle.ActiveRecord.Queries;
    using Newtonsoft.Json;
    using NHibernate.Criterion;
    using NLog;
    using NorviDor.DatabaseModels.Caching;
    using NorviDor.Tools;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// CompareTo orders foils by patient name, or by room and then name when SortByRoom is set on
    /// the foil the comparison is called on.
    /// </summary>
    [Serializable]
    [ActiveRecord]
    public class Foil : ActiveRecordBase, IComparable
    {
        /// <summary>
        /// Shared by all instances; only the two pack-status methods write to it, logging the
        /// exceptions they swallow.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Backs both Id and FoilId, so setting either one changes the primary key; zero marks a
        /// foil that SmartSave has not yet inserted.
        /// </summary>
        private int _id;
        private string comment;
        private string cycle;
        private string heading1;
        private string heading2;
        private string heading3;
        private string heading4;
        private string alert;
        private string label; 
        private string heading5;
        private string heading6;
        private string heading7;
        private string heading8;
        private string blisterSize;
        /// <summary>
        /// The constructor sets this to true; PatientFoils returns only foils whose stored Status
        /// is 1.
        /// </summary>
        private bool status;
        /// <summary>
        /// LogEntry, CompareTo, GetWarning on smart foils, the pack-status checks and the
        /// checking-sheet pack builders dereference this without a null check; the BlisterPak
        /// heading getters are the members that test it for null first.
        /// </summary>
        private Patient patient;
        /// <summary>
        /// Mapped by the Prescriptions property with cascade AllDeleteOrphan, so removing an item
        /// from the list deletes that prescription when the foil is flushed. Methods below read
        /// this field directly, which skips the sort that the Prescriptions getter performs.
        /// </summary>
        private IList prescriptions = new ArrayList();


        /// <summary>
        /// DO NOT SET THIS TO TRUE BY DEFAULT
        /// WE HAVE MULTIPLE PLACES TO SET THIS
        /// NEED TO BE EXPLICIT
        /// </summary>
        public bool SortByRoom {get;set;}


        /// <summary>
        /// Raw values of the four DOSEPAK_HEADING columns; the public getters can return fixed
        /// per-language text instead when these are blank.
        /// </summary>
        private string blisterPakHeading1;
        private string blisterPakHeading2;
        private string blisterPakHeading3;
        private string blisterPakHeading4;

        /// <summary>
        /// THIS IS NOT A REAL PROPERTY.
        /// THIS IS A CALCULATED, VIRTUAL PROPERTY.
        /// 
        /// IF YOU SHOULD ADD THIS TO ANY QUERIES
        /// JUST MAKE IT A LOCAL VAR
        /// </summary>
        public Int32 MaxItemInAllTimeslot
        {
            get
            {
                // One counter per dose slot, Dose1 to Dose8; each prescription adds one to every
                // slot where its dose is positive. Example: A with Dose1=1 and Dose3=2, B with
                // Dose1=0.5, and C with Dose3=1 give counts 2,0,2,0,0,0,0,0 before they are passed
                // to MaxValue.
                int[] countPerSlot = new int[8];
                foreach (Prescription p in prescriptions)
                {
                    if (p.Dose1 > 0)
                        countPerSlot[0]++;
                    if (p.Dose2 > 0)
                        countPerSlot[1]++;
                    if (p.Dose3 > 0)
                        countPerSlot[2]++;
                    if (p.Dose4 > 0)
                        countPerSlot[3]++;
                    if (p.Dose5 > 0)
                        countPerSlot[4]++;
                    if (p.Dose6 > 0)
                        countPerSlot[5]++;
                    if (p.Dose7 > 0)
                        countPerSlot[6]++;
                    if (p.Dose8 > 0)
                        countPerSlot[7]++;
                }
                return Common.Extensions.MaxValue(countPerSlot);
            }
        }



        public Foil()
        {
            // Strings start empty rather than null because the sHeading getters read Length and
            // the heading comparisons read values directly; cycle starts at A, which matches the
            // Cycle getter's fallback.
            label = "";
            status = true;
            SortByRoom = false;
            cycle = "A";
            comment = "";
            alert = "";
            heading1 = "";
            heading2 = "";
            heading3 = "";
            heading4 = "";
            heading5 = "";
            heading6 = "";
            heading7 = "";
            heading8 = "";
            blisterSize = "";
            // These four go through the property setters, which only store the value; the getters
            // can still return language defaults for these empty values once a patient with a
            // facility is attached.
            BlisterPakHeading1 = string.Empty;
            BlisterPakHeading2 = string.Empty;
            BlisterPakHeading3 = string.Empty;
            BlisterPakHeading4 = string.Empty;
        }

        /// <summary>
        /// A separate string value with no link to _id or to the mapped primary key.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// The key type is Assigned, so the key must be set before the insert; SmartSave does this
        /// from KeyKeeper when _id is zero.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "foilId")]
        public int Id
        {
            get { return _id; }
            set { this._id = value; }
        }

        /// <summary>
        /// Same backing field as Id under a second name; it is not mapped itself.
        /// </summary>
        public int FoilId
        {
            get { return _id; }
            set { this._id = value; }
        }

        [Property]
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        [Property]
        public string Cycle
        {
            get
            {
                // A null or empty stored value reads back as A, so callers see a non-empty cycle
                // even for rows saved without one.
                if (cycle == null || cycle == "")
                    return "A";
                else
                    return cycle;
            }
            set { cycle = value; }
        }

        [Property]
        public string BLISTER_SIZE
        {
            get { return blisterSize; }
            set { blisterSize = value; }
        }

        [Property]
        public bool Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Length 32 is the mapped column length used for each of the eight time-slot headings.
        /// </summary>
        [Property(Length = 32)]
        public string Heading1
        {
            get { return heading1; }
            set { heading1 = value; }
        }

        [Property(Length = 32)]
        public string Heading2
        {
            get { return heading2; }
            set { heading2 = value; }
        }

        [Property(Length = 32)]
        public string Heading3
        {
            get { return heading3; }
            set { heading3 = value; }
        }

        [Property(Length = 32)]
        public string Heading4
        {
            get { return heading4; }
            set { heading4 = value; }
        }

        [Property(Length = 32)]
        public string Heading5
        {
            get { return heading5; }
            set { heading5 = value; }
        }

        [Property(Length = 32)]
        public string Heading6
        {
            get { return heading6; }
            set { heading6 = value; }
        }

        [Property(Length = 32)]
        public string Heading7
        {
            get { return heading7; }
            set { heading7 = value; }
        }

        [Property(Length = 32)]
        public string Heading8
        {
            get { return heading8; }
            set { heading8 = value; }
        }

        [Property(Length = 250)]
        public string Alert
        {
            get { return alert; }
            set { alert = value; }
        }

        [Property(Length = 32)]
        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        /// <summary>
        /// One-character code; IsSmartFoil compares it with FoilTypes.Smart, and SetAsSmartFoil and
        /// SetAsNormalFoil write FoilTypes values into it.
        /// </summary>
        [Property(Length = 1)]
        public string FoilType { get; set; }

        /// <summary>
        /// Holds M or A as written by SetSmartManualPack and SetSmartRoboticPack, and the IsSmart
        /// pack checks read it.
        /// </summary>
        [Property(Length = 1)]
        public string PackType { get; set; }



        /// <summary>
        /// for custom blister headings
        /// we want to hide this field for normal foil system
        /// </summary>
        [Property("DOSEPAK_HEADING1", Length = 32)]
        public string BlisterPakHeading1
        {
            get
            {
                // A blank or whitespace stored value is replaced by the fixed text for the
                // facility's Language (English gives Morning). An unlisted language, or a missing
                // patient or facility, returns the stored value unchanged, which may be null or
                // whitespace.
                if (string.IsNullOrWhiteSpace(blisterPakHeading1) && patient != null && patient.Facility != null)
                {
                    switch (patient.Facility.Language)
                    {
                        case "Chinese":
                            return "早上";
                        case "Arabic":
                            return "صباح";
                        case "Italian":
                            return "Mattina";
                        case "Greek":
                            return "πρωί";
                        case "English":
                            return "Morning";
                        default:
                            return blisterPakHeading1;
                    }
                }
                return blisterPakHeading1;
            }
            set { blisterPakHeading1 = value; }
        }

        [Property("DOSEPAK_HEADING2", Length = 32)]
        public string BlisterPakHeading2
        {
            get
            {
                // Same fallback as BlisterPakHeading1, using the second slot's texts; English
                // gives Noon.
                if (string.IsNullOrWhiteSpace(blisterPakHeading2) && patient != null && patient.Facility != null)
                {
                    switch (patient.Facility.Language)
                    {
                        case "Chinese":
                            return "午餐";
                        case "Arabic":
                            return "منتصف النهار";
                        case "Italian":
                            return "Pranzo";
                        case "Greek":
                            return "μεσημέρι";
                        case "English":
                            return "Noon";
                        default:
                            return blisterPakHeading2;
                    }
                }
                return blisterPakHeading2;
            }
            set { blisterPakHeading2 = value; }
        }

        [Property("DOSEPAK_HEADING3", Length = 32)]
        public string BlisterPakHeading3
        {
            get
            {
                // Same fallback as BlisterPakHeading1, using the third slot's texts; English gives
                // Evening.
                if (string.IsNullOrWhiteSpace(blisterPakHeading3) && patient != null && patient.Facility != null)
                {
                    switch (patient.Facility.Language)
                    {
                        case "Chinese":
                            return "晚餐";
                        case "Arabic":
                            return "مساء";
                        case "Italian":
                            return "Cena";
                        case "Greek":
                            return "απόγευμα";
                        case "English":
                            return "Evening";
                        default:
                            return blisterPakHeading3;
                    }
                }
                return blisterPakHeading3;
            }
            set { blisterPakHeading3 = value; }
        }

        [Property("DOSEPAK_HEADING4", Length = 32)]
        public string BlisterPakHeading4
        {
            get
            {
                // Same fallback, but this slot is the only one with a Vietnamese entry. A
                // Vietnamese-language facility therefore gets a default here while its blank first
                // three headings stay blank, so HasBlisterPakHeadings stays false for it.
                if (string.IsNullOrWhiteSpace(blisterPakHeading4) && patient != null && patient.Facility != null)
                {
                    switch (patient.Facility.Language)
                    {
                        case "Chinese":
                            return "睡前";
                        case "Arabic":
                            return "وقت النوم";
                        case "Italian":
                            return "Ora Di Dormire";
                        case "Greek":
                            return "ώρα ύπνου";
                        case "English":
                            return "Bedtime";
                        case "Vietnamese":
                            return "Tối";
                        default:
                            return blisterPakHeading4;
                    }
                }
                return blisterPakHeading4;
            }
            set { blisterPakHeading4 = value; }
        }


        /// <summary>
        /// Insert and Update are false, so the database value is loaded into this property but
        /// never written from it.
        /// </summary>
        [Property("RowVersion", Update = false, Insert = false)]
        protected byte[] rowVersion { get; set; }

        public String RowVersion
        {
            get
            {
                // Returns the loaded version bytes as a Base64 string, or null when none were
                // loaded, as on a foil built in memory.
                if (rowVersion != null)
                {
                    return Convert.ToBase64String(rowVersion);
                }
                else
                {
                    return null;
                }
            }
        }

        public string CalculatedHeading1
        {
            get
            {
                // Uses the BlisterPak heading only when HasBlisterPakHeadings holds for all four.
                // A smart foil with even one blank custom heading therefore falls back to the
                // Heading fields for every slot, not slot by slot.
                if (HasBlisterPakHeadings())
                    return this.BlisterPakHeading1;
                else
                    return this.Heading1;
            }
        }


        public string CalculatedHeading2
        {
            get
            {
                if (HasBlisterPakHeadings())
                    return this.BlisterPakHeading2;
                else
                    return this.Heading2;
            }
        }

        public string CalculatedHeading3
        {
            get
            {
                if (HasBlisterPakHeadings())
                    return this.BlisterPakHeading3;
                else
                    return this.Heading3;
            }
        }

        public string CalculatedHeading4
        {
            get
            {
                if (HasBlisterPakHeadings())
                    return this.BlisterPakHeading4;
                else
                    return this.Heading4;
            }
        }

        /// <summary>
        /// A foil from the constructor has a null FoilType, so it reads as not smart until
        /// SetAsSmartFoil or GetDefaultFoil sets the code.
        /// </summary>
        public bool IsSmartFoil => FoilType != null && FoilType == FoilTypes.Smart;

        /// <summary>
        /// M is the code SetSmartManualPack writes, and A is the code SetSmartRoboticPack writes,
        /// so IsSmartAutomaticPack is the check that pairs with the robotic setter.
        /// </summary>
        public bool IsSmartManualPack => PackType != null && PackType == "M";

        public bool IsSmartAutomaticPack => PackType != null && PackType == "A";

        public void SetAsSmartFoil()
        {
            this.FoilType = FoilTypes.Smart;
        }

        public void SetAsNormalFoil()
        {
            this.FoilType = FoilTypes.Normal;
        }

        /// <summary>
        /// set manual pack
        /// </summary>
        public void SetSmartManualPack()
        {
            this.PackType = "M";
        }

        /// <summary>
        /// set ROBOTIC pack
        /// </summary>
        public void SetSmartRoboticPack()
        {
            this.PackType = "A";
        }


        /// <summary>
        /// Many-to-one through the patId column; DeleteAllByPatientID filters on the same column
        /// name.
        /// </summary>
        [BelongsTo("patId")]
        public Patient Patient
        {
            get { return patient; }
            set { patient = value; }
        }

        [Property("WARNING_LABEL", Length = 100)]
        public string WarningLabel { get; set; }

        [Property("COLOUR")]
        public Nullable<int> Colour { get; set; }

        /// <summary>
        /// Every read of the getter sorts the stored list in place through an ArrayList adapter
        /// using the prescriptions' own comparison. The list object itself is reordered, and the
        /// elements must be comparable or Sort throws.
        /// </summary>
        [HasMany(typeof(Prescription), Table = "Prescription", ColumnKey = "foilId",
            Cascade = ManyRelationCascadeEnum.AllDeleteOrphan)]
        public IList Prescriptions
        {
            get
            {
                ArrayList.Adapter(prescriptions).Sort();
                return prescriptions;
            }
            set { prescriptions = value; }
        }

        [Property("LAST_UPDATE")]
        public Nullable<DateTime> LastUpdate { get; set; }

        /// <summary>
        /// Check whether the foil has custom blister pak headings
        /// </summary>
        /// <returns></returns>
        public bool HasBlisterPakHeadings()
        {
            // All four custom headings are read through their getters, so language fallbacks
            // count. Example: a smart foil of an English-language facility with four blank stored
            // headings reads Morning, Noon, Evening and Bedtime and returns true. A foil that is
            // not smart returns false.
            if (IsSmartFoil && !string.IsNullOrEmpty(this.BlisterPakHeading1) &&
                  !string.IsNullOrEmpty(this.BlisterPakHeading2) &&
                  !string.IsNullOrEmpty(this.BlisterPakHeading3) &&
                  !string.IsNullOrEmpty(this.BlisterPakHeading4))
            {
                return true;
            }

            return false;
        }

        public static Foil[] PatientFoils(int patId)
        {
            string q;
            // Selects only Id and Label for the patient's foils with Status 1; patId is an int
            // concatenated into the HQL.
            q = "select f.Id, f.Label from Foil f where f.Patient.Id = " + patId + " and f.Status = 1 ";
            SimpleQuery<object[]> s = new SimpleQuery<object[]>(typeof(Foil), q);
            object[][] result = s.Execute();

            List<Foil> list = new List<Foil>();
            foreach (object[] o in result)
            {
                // Each result is a new Foil with only Id and label filled; every other member
                // keeps its constructor default, so passing one to SmartSave would merge those
                // defaults over the stored row.
                Foil foil = new Foil();
                foil.Id = (int)o[0];
                foil.label = o[1].ToString();
                list.Add(foil);
            }
            return list.ToArray();
        }


        public static Foil[] FindAll()
        {
            return (Foil[])FindAll(typeof(Foil));
        }

        public static Foil[] FindByPatientId(int patientId)
        {
            // Criteria on Patient.Id; returns the patient's foils whatever their Status.
            return (Foil[])FindAllByProperty(typeof(Foil), "Patient.Id", patientId);
        }

        public static Foil[] FindByPatientFoilType(int patientId, string foilType)
        {
            // Both restrictions must hold, and foilType is compared with the stored one-character
            // code.
            return (Foil[])FindAll(typeof(Foil),
                                   Restrictions.And(Restrictions.Eq("Patient.Id", patientId),
                                                    Restrictions.Eq("FoilType", foilType)));
        }

        public static Foil FindById(int id)
        {
            try
            {
                // Any exception is turned into null, so callers cannot tell a missing row from a
                // failed query.
                return (Foil)FindByPrimaryKey(typeof(Foil), id);
            }
            catch
            {
                return null;
            }
        }

        public static Foil FindByIdCaching(int id)
        {
            // Reads through CacheManager keyed by FoilCacheItem(id); SmartSave refreshes the same
            // key, so saves made through SmartSave are what this returns.
            return CacheManager.GetItem<Foil>(new FoilCacheItem(id));
        }

        public static void DeleteAllByPatientID(int patientID)
        {
            // Bulk delete of Foil rows using a raw condition on the patId column.
            DeleteAll(typeof(Foil), String.Format(" patId = {0}", patientID));
        }

        public string sHeading1
        {
            get
            {
                // Two exact heading names map to fixed short forms; otherwise a heading longer
                // than six characters is cut to its first seven, so seven-character text comes
                // back whole. Example: Afternoon gives Afterno, and Supper with six characters is
                // returned unchanged. A null CalculatedHeading1 gets past the comparisons and
                // throws at Length.
                if (this.CalculatedHeading1 == "BREAKFAST" || this.CalculatedHeading1 == "Morning")
                    return "Morn";
                else if (CalculatedHeading1.Length > 6)
                    return CalculatedHeading1.Substring(0, 7);
                else
                    return CalculatedHeading1;
            }
        }

        public string sHeading2
        {
            get
            {
                // Same rule as sHeading1, with LUNCH and Noon mapped to Noon.
                if (this.CalculatedHeading2 == "LUNCH" || this.CalculatedHeading2 == "Noon")
                    return "Noon";
                else if (CalculatedHeading2.Length > 6)
                    return CalculatedHeading2.Substring(0, 7);
                else
                    return CalculatedHeading2;
            }
        }

        public string sHeading3
        {
            get
            {
                // Same rule as sHeading1, with DINNER and Evening mapped to Even.
                if (this.CalculatedHeading3 == "DINNER" || this.CalculatedHeading3 == "Evening")
                    return "Even";
                else if (CalculatedHeading3.Length > 6)
                    return CalculatedHeading3.Substring(0, 7);
                else
                    return CalculatedHeading3;
            }
        }

        public string sHeading4
        {
            get
            {
                // Same rule as sHeading1, with BEDTIME and Bedtime mapped to Btime.
                if (this.CalculatedHeading4 == "BEDTIME" || this.CalculatedHeading4 == "Bedtime")
                    return "Btime";
                else if (CalculatedHeading4.Length > 6)
                    return CalculatedHeading4.Substring(0, 7);
                else
                    return CalculatedHeading4;
            }
        }

        public static FoilData[] FindFoilData(int patId)
        {
            string q;
            // Joins Patient and Foil for one patient with no Status filter, so inactive foils are
            // included and each row reports its own Status.
            q = "select f.Id, p.Firstname,p.Lastname, f.Label, f.Cycle, p.Id, f.Status  from Patient p, Foil f where p.Id = f.Patient.Id  and p.Id = " + patId;
            SimpleQuery<object[]> s = new SimpleQuery<object[]>(typeof(Foil), q);
            object[][] result = s.Execute();

            List<FoilData> list = new List<FoilData>();
            foreach (object[] o in result)
            {
                // Columns are read by position in the select list; a null name, label or cycle
                // makes ToString throw.
                FoilData foil = new FoilData();
                foil.FoilId = (int)o[0];
                foil.Firstname = o[1].ToString();
                foil.Lastname = o[2].ToString();
                foil.Label = o[3].ToString();
                foil.Cycle = o[4].ToString();
                foil.PatId = (int)o[5];
                foil.Status = (bool)o[6];
                list.Add(foil);
            }
            return list.ToArray();
        }




        public override string ToString()
        {
            // Returns the label, so a foil shows as its label wherever it is turned into text.
            return label;
        }

        /// <summary>
        /// Check whether the drug has expired or ceased today, if yes, ignore it
        /// </summary>
        public bool hasSinemetOrShourtcourse
        {
            get
            {
                bool result = false;
                foreach (Prescription p in prescriptions)
                {
                    // Counts only prescriptions still active today with pack type P; the first
                    // Sinemet or short-course prescription ends the scan.
                    if (!p.hasExpiredOrCeasedToToday && p.PackType == "P")
                    {
                        if (p.Sinemet || p.Shortcourse)
                        {
                            result = true;
                            break;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Check whether the drug has expired or ceased today, if yes, ignore it
        /// </summary>
        public bool hasSinemetOrShourtcourseOrWarfarinOrS8Cytotoxic
        {
            get
            {
                bool result = false;
                foreach (Prescription p in prescriptions)
                {
                    // Unlike hasSinemetOrShourtcourse, this ignores pack type and also counts
                    // warfarin, S4N, S8 and cytotoxic, which is the set that
                    // computeShortcourseForPatientCheckingSheet groups separately.
                    if (!p.hasExpiredOrCeasedToToday)
                    {
                        if (p.Sinemet || p.Shortcourse || p.Warfarin || p.S4N || p.IsS8Drug || p.IsCytotoxic)
                        {
                            result = true;
                            break;
                        }
                    }
                }

                return result;
            }
        }


        public void SetSinemetOrShortcourseUnpacked()
        {
            // Moves every Sinemet or short-course prescription from P to U in memory only; nothing
            // is saved here. ResetSinemetAndShortcoursePackType reverses the change.
            foreach (Prescription p in prescriptions)
            {
                if (p.PackType == "P")
                {
                    if (p.Sinemet || p.Shortcourse)
                    {
                        p.PackType = "U";
                    }
                }
            }
        }

        public void ResetSinemetAndShortcoursePackType()
        {
            // Turns every Sinemet or short-course prescription in U back to P, including any that
            // were already U before SetSinemetOrShortcourseUnpacked ran, because no record of the
            // earlier state is kept.
            foreach (Prescription p in prescriptions)
            {
                if (p.PackType == "U")
                {
                    if (p.Sinemet || p.Shortcourse)
                    {
                        p.PackType = "P";
                    }
                }
            }
        }

        public void SetHeading1ByDose(Double dose, string timeslot)
        {
            // Only an exactly empty timeslot leaves heading1 untouched. A positive dose stores the
            // timeslot, and a zero or negative dose clears the heading to empty. The three methods
            // below follow the same rule for slots two to four.
            if (timeslot == "")
                return;
            if (dose > 0)
                this.heading1 = timeslot;
            else
                this.heading1 = "";
        }

        public void SetHeading2ByDose(Double dose, string timeslot)
        {
            if (timeslot == "")
                return;
            if (dose > 0)
                this.heading2 = timeslot;
            else
                this.heading2 = "";
        }

        public void SetHeading3ByDose(Double dose, string timeslot)
        {
            if (timeslot == "")
                return;
            if (dose > 0)
                this.heading3 = timeslot;
            else
                this.heading3 = "";
        }

        public void SetHeading4ByDose(Double dose, string timeslot)
        {
            if (timeslot == "")
                return;
            if (dose > 0)
                this.heading4 = timeslot;
            else
                this.heading4 = "";
        }

        /// <summary>
        /// Return information about this foil
        /// In log entry format
        /// </summary>
        public string LogEntry
        {
            get
            {
                // Dereferences patient, so a foil without a patient throws here.
                return $"{this.patient.FirstNameLastName}, Foil={this.label}";
            }
        }

        public void CloneHeadings(Foil f)
        {
            // Copies onto f, not onto this. The heading fields and comment are copied raw, but the
            // BlisterPak values come through this foil's getters, so f stores any language
            // fallback as a real value.
            f.heading1 = this.heading1;
            f.heading2 = this.heading2;
            f.heading3 = this.heading3;
            f.heading4 = this.heading4;
            f.heading5 = this.heading5;
            f.heading6 = this.heading6;
            f.heading7 = this.heading7;
            f.heading8 = this.heading8;
            f.BlisterPakHeading1 = this.BlisterPakHeading1;
            f.BlisterPakHeading2 = this.BlisterPakHeading2;
            f.BlisterPakHeading3 = this.BlisterPakHeading3;
            f.BlisterPakHeading4 = this.BlisterPakHeading4;
            f.FoilType = this.FoilType;
            f.comment = this.comment;
        }

        public int CompareTo(object obj)
        {
            int result = 0;
            // obj must be a Foil with a Patient, and this foil needs one too, or the cast or the
            // name access throws. Only this instance's SortByRoom chooses the mode, so a list
            // sorts consistently only if every foil in it has the same flag.
            Foil x = (Foil)obj;
            if (SortByRoom)
            {
                // Rooms are compared after conversion by Utils.ToN, and equal rooms fall through
                // to the name comparison. Example: converted rooms 3 and 12 give -1, so the room-3
                // foil sorts first.
                if (Utils.ToN(this.patient.Room) > Utils.ToN(x.Patient.Room))
                    result = 1;
                else if (Utils.ToN(this.patient.Room) == Utils.ToN(x.Patient.Room))
                    result = 0;
                else
                    result = -1;

                if (result == 0)
                {
                    result = this.patient.LastNameFirstName.CompareTo(x.Patient.LastNameFirstName);
                }
            }
            else
            {
                result = this.patient.LastNameFirstName.CompareTo(x.Patient.LastNameFirstName);
            }

            return result;
        }

        /// <summary>
        /// TO BE USED WHEN EXPORING TIMESLOT FOILPACK CHECKING SHEET
        /// </summary>
        /// <returns></returns>
        public List<FoilPack> FoilTimeslotPacksRequired()
        {
            // Sorts the list first, so each pack holds its prescriptions in the prescriptions' own
            // sort order.
            System.Collections.ArrayList.Adapter(prescriptions).Sort();

            List<FoilPack> packs = new List<FoilPack>();

            // The order of calls sets the order of the result: regular packs for slots one to
            // four, then U packs per slot, then the W pack, then the flagged group per slot. Each
            // call adds at most one FoilPack, so the list holds at most thirteen.
            computePacksForPatientCheckingSheet(packs, Timeslot.FIRST);
            computePacksForPatientCheckingSheet(packs, Timeslot.SECOND);
            computePacksForPatientCheckingSheet(packs, Timeslot.THIRD);
            computePacksForPatientCheckingSheet(packs, Timeslot.FOURTH);
            computeUnPackedOrPRNForPatientCheckingSheet(packs, Timeslot.FIRST, "U");
            computeUnPackedOrPRNForPatientCheckingSheet(packs, Timeslot.SECOND, "U");
            computeUnPackedOrPRNForPatientCheckingSheet(packs, Timeslot.THIRD, "U");
            computeUnPackedOrPRNForPatientCheckingSheet(packs, Timeslot.FOURTH, "U");
            // W is requested for FIRST only, so a W prescription appears only when its Dose1 is
            // positive.
            computeUnPackedOrPRNForPatientCheckingSheet(packs, Timeslot.FIRST, "W");
            computeShortcourseForPatientCheckingSheet(packs, Timeslot.FIRST);
            computeShortcourseForPatientCheckingSheet(packs, Timeslot.SECOND);
            computeShortcourseForPatientCheckingSheet(packs, Timeslot.THIRD);
            computeShortcourseForPatientCheckingSheet(packs, Timeslot.FOURTH);

            return packs;
        }

        private void computePacksForPatientCheckingSheet(List<FoilPack> _packs, Timeslot timeslot)
        {
            // The local list never holds more than one pack: the first matching prescription
            // creates it, and later matches are added to packs[packs.Count - 1], which is that
            // same pack.
            List<FoilPack> packs = new List<FoilPack>();

            foreach (Prescription p in this.prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday)
                {
                    // Prescriptions with any of the six special flags are left to
                    // computeShortcourseForPatientCheckingSheet, so none lands in both a regular
                    // pack and the flagged group.
                    if (!p.Sinemet && !p.Shortcourse && !p.Warfarin && !p.S4N && !p.IsS8Drug && !p.IsCytotoxic)
                    {
                        if (p.IsPacked)
                        {
                            // A non-positive dose for the requested slot skips the prescription.
                            // Example: Dose1=0 and Dose2=1 put it in the SECOND pack only.
                            if (timeslot == Timeslot.FIRST && p.Dose1 <= 0)
                                continue;
                            if (timeslot == Timeslot.SECOND && p.Dose2 <= 0)
                                continue;
                            if (timeslot == Timeslot.THIRD && p.Dose3 <= 0)
                                continue;
                            if (timeslot == Timeslot.FOURTH && p.Dose4 <= 0)
                                continue;

                            if (packs.Count == 0)
                            {
                                FoilPack f = new FoilPack();
                                f.FoilLabel = this.label;
                                f.PatientID = this.Patient.Id;
                                f.PackType = FOILPACK_TYPE.REGULAR;
                                // Fixed order values across the helpers: regular 300, PRN 400,
                                // unpacked 450 and flagged 500.
                                f.PackOrder = 300;
                                // The pack name comes from the raw heading field, not from
                                // CalculatedHeading, so custom BlisterPak headings are not used
                                // here.
                                if (timeslot == Timeslot.FIRST)
                                    f.PackName = this.heading1;
                                else if (timeslot == Timeslot.SECOND)
                                    f.PackName = this.heading2;
                                else if (timeslot == Timeslot.THIRD)
                                    f.PackName = this.heading3;
                                else if (timeslot == Timeslot.FOURTH)
                                    f.PackName = this.heading4;
                                f.Prescriptions.Add(p);
                                f.Timeslot = timeslot;
                                packs.Add(f);
                            }
                            else
                            {
                                packs[packs.Count - 1].Prescriptions.Add(p);
                            }
                        }
                    }
                }
            }

            if (packs.Count > 0)
                _packs.AddRange(packs);
        }

        private void computeUnPackedOrPRNForPatientCheckingSheet(List<FoilPack> _packs, Timeslot timeslot, String packType)
        {
            List<FoilPack> packs = new List<FoilPack>();

            foreach (Prescription p in this.prescriptions)
            {
                // Sinemet, short-course, warfarin and S4N prescriptions never enter these packs.
                if (!p.hasExpiredOrCeasedToToday && !p.Sinemet && !p.Shortcourse && !p.Warfarin && !p.S4N)
                {
                    // S8 and cytotoxic prescriptions pass only when neither IsPacked nor
                    // IsUnpacked holds.
                    if (p.IsS8Drug || p.IsCytotoxic)
                    {
                        if (p.IsPacked || p.IsUnpacked)
                            continue;
                    }

                    // The prescription's pack type must equal the requested code exactly: U for
                    // unpacked packs and W for the PRN pack.
                    if (p.PackType != packType)
                        continue;

                    if (timeslot == Timeslot.FIRST && p.Dose1 <= 0)
                        continue;
                    if (timeslot == Timeslot.SECOND && p.Dose2 <= 0)
                        continue;
                    if (timeslot == Timeslot.THIRD && p.Dose3 <= 0)
                        continue;
                    if (timeslot == Timeslot.FOURTH && p.Dose4 <= 0)
                        continue;

                    if (packs.Count == 0)
                    {
                        FoilPack f = new FoilPack();
                        f.FoilLabel = this.label;
                        f.PatientID = this.Patient.Id;
                        // W gives a PRN pack named PRN whatever the slot; any other code gives an
                        // UNPACK pack named after the slot heading.
                        if (packType == "W")
                        {
                            f.PackType = FOILPACK_TYPE.PRN;
                            f.PackOrder = 400;
                            f.PackName = "PRN";
                        }
                        else
                        {
                            f.PackType = FOILPACK_TYPE.UNPACK;
                            f.PackOrder = 450;
                            if (timeslot == Timeslot.FIRST)
                                f.PackName = this.heading1;
                            else if (timeslot == Timeslot.SECOND)
                                f.PackName = this.heading2;
                            else if (timeslot == Timeslot.THIRD)
                                f.PackName = this.heading3;
                            else if (timeslot == Timeslot.FOURTH)
                                f.PackName = this.heading4;
                        }

                        f.Prescriptions.Add(p);
                        f.Timeslot = timeslot;
                        packs.Add(f);
                    }
                    else
                    {
                        packs[packs.Count - 1].Prescriptions.Add(p);
                    }
                }
            }

            if (packs.Count > 0)
                _packs.AddRange(packs);
        }

        private void computeShortcourseForPatientCheckingSheet(List<FoilPack> _packs, Timeslot timeslot)
        {
            List<FoilPack> packs = new List<FoilPack>();

            foreach (Prescription p in this.prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday)
                {
                    // Any of the six flags puts the prescription here whatever its pack type, so
                    // an S8 or cytotoxic prescription that also passes the filter in
                    // computeUnPackedOrPRNForPatientCheckingSheet appears in both groups.
                    if (p.Sinemet || p.Shortcourse || p.Warfarin || p.S4N || p.IsS8Drug || p.IsCytotoxic)
                    {
                        if (timeslot == Timeslot.FIRST && p.Dose1 <= 0)
                            continue;
                        if (timeslot == Timeslot.SECOND && p.Dose2 <= 0)
                            continue;
                        if (timeslot == Timeslot.THIRD && p.Dose3 <= 0)
                            continue;
                        if (timeslot == Timeslot.FOURTH && p.Dose4 <= 0)
                            continue;

                        if (packs.Count == 0)
                        {
                            FoilPack f = new FoilPack();
                            f.FoilLabel = this.label;
                            f.PatientID = this.Patient.Id;
                            f.PackType = FOILPACK_TYPE.SHORTCOURSE;
                            f.PackOrder = 500;
                            if (timeslot == Timeslot.FIRST)
                                f.PackName = this.heading1;
                            else if (timeslot == Timeslot.SECOND)
                                f.PackName = this.heading2;
                            else if (timeslot == Timeslot.THIRD)
                                f.PackName = this.heading3;
                            else if (timeslot == Timeslot.FOURTH)
                                f.PackName = this.heading4;

                            f.Prescriptions.Add(p);
                            f.Timeslot = timeslot;
                            packs.Add(f);
                        }
                        else
                        {
                            packs[packs.Count - 1].Prescriptions.Add(p);
                        }
                    }

                }
            }

            if (packs.Count > 0)
                _packs.AddRange(packs);
        }

        public Foil Clone()
        {
            // Copies the listed fields into a new Foil. patient and the prescriptions list are
            // shared references, so changes to the clone's list also appear in this foil. The
            // clone keeps the same _id, so SmartSave on it merges onto the same row. FoilType,
            // PackType, blisterSize and the stored BlisterPak headings keep their constructor
            // values.
            return new Foil
            {
                comment = comment,
                alert = alert,
                cycle = cycle,
                heading1 = heading1,
                heading2 = heading2,
                heading3 = heading3,
                heading4 = heading4,
                heading5 = heading5,
                heading6 = heading6,
                heading7 = heading7,
                heading8 = heading8,
                _id = _id,
                label = label,
                patient = patient,
                prescriptions = prescriptions,
                status = status,
                WarningLabel = WarningLabel
            };
        }

        /// <summary>
        /// For Morning Label only
        /// calculate total number of doses in last foil (morning column) 
        /// in order to print a warning indicator on morning label
        /// </summary>
        public Double TotalMorningDose
        {
            get
            {
                // Sums Dose1 over prescriptions with pack type P that are daily medications;
                // ceased and expired ones are not excluded here. Example: Dose1 values of 1, 0.5
                // and 2 on three such prescriptions give 3.5.
                Double total = 0;

                foreach (Prescription p in this.prescriptions)
                {
                    if (p.PackType == "P" && p.IsDailyMedication)
                        total += p.Dose1;
                }
                return total;
            }
        }

        /// <summary>
        /// For Noon Label only
        /// calculate total number of doses in second last foil (noon column)
        /// in order to print a warning indicator on noon label
        /// </summary>
        public Double TotalNoonDose
        {
            get
            {
                // Same filter as TotalMorningDose, summing Dose2.
                Double total = 0;

                foreach (Prescription p in this.prescriptions)
                {
                    if (p.PackType == "P" && p.IsDailyMedication)
                        total += p.Dose2;
                }
                return total;
            }
        }

        /// <summary>
        /// For Afternoon Label only
        /// calculate total number of doses in third last foil (afternoon column)
        /// in order to print a warning indicator on afternoon label
        /// </summary>
        public Double TotalAfternoonDose
        {
            get
            {
                // Same filter as TotalMorningDose, summing Dose3.
                Double total = 0;

                foreach (Prescription p in this.prescriptions)
                {
                    if (p.PackType == "P" && p.IsDailyMedication)
                        total += p.Dose3;
                }
                return total;
            }
        }

        /// <summary>
        /// For Bedtime Label only
        /// calculate total number of doses in fourth last foil (bedtime column)
        /// in order to print a warning indicator on bedtime label
        /// </summary>
        public Double TotalBedtimeDose
        {
            get
            {
                // Same filter as TotalMorningDose, summing Dose4.
                Double total = 0;

                foreach (Prescription p in this.prescriptions)
                {
                    if (p.PackType == "P" && p.IsDailyMedication)
                        total += p.Dose4;
                }
                return total;
            }
        }


        public static bool IsExistingID(int id)
        {
            bool result = false;
            // Interpolates the int id into HQL and reports true if any row comes back.
            string q = $"select p.Id from Foil p where p.Id = {id}";
            SimpleQuery<object> s = new SimpleQuery<object>(typeof(Foil), q);
            object[] os = s.Execute();
            if (os.Length != 0)
                result = true;
            return result;
        }

        public Int32 SmartSave()
        {
            // LastUpdate is stamped in UTC before either branch, so it is part of both the insert
            // and the merge.
            this.LastUpdate = DateTime.UtcNow;
            // Zero means the foil is not yet stored. Because the key type is Assigned, a new key
            // is drawn from KeyKeeper under KEY_FOIL, and the row is then inserted and flushed at
            // once.
            if (_id == 0)
            {                
                this._id = KeyKeeper.GetNextID(Consts.KEY_FOIL);
                this.CreateAndFlush();
            }
            else
            {
                // For an existing row, Merge copies this object's state onto the session's
                // persistent instance and the flush writes it; Merge does not attach this object
                // itself to the session.
                var s = Utils.GetCurrentSession();
                s.Merge(this);
                s.Flush();
            }
            // The cache is refreshed with this object under the same key that FindByIdCaching
            // reads.
            CacheManager.UpdateCache<Foil>(new FoilCacheItem(this._id), this);

            return this._id;
        }

        /// <summary>
        /// Check the drug existing in foil, and active
        /// ignore all ceased ones
        /// </summary>
        /// <param name="drugcode"></param>
        /// <returns></returns>
        internal bool IsDrugInFoil(string drugcode)
        {
            // Returns true at the first prescription active today whose DrugCode equals drugcode;
            // IsDrugActive uses the same test.
            bool result = false;
            foreach (Prescription p in prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday && p.DrugCode == drugcode)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        internal List<Prescription> GetDrugsInFoil(string drugcode)
        {
            // The local list shadows the field: this.prescriptions is the source and the local
            // list is the result, holding every active match, not just the first.
            List<Prescription> prescriptions = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday && p.DrugCode == drugcode)
                {
                    prescriptions.Add(p);
                }
            }
            return prescriptions;
        }


        internal List<Prescription> GetGenericsInFoil(Drug _drug)
        {
            // Finds other drugs with the same generic code: the prescription's drug must share
            // _drug's GenericCode but have a different Code, so _drug itself is excluded.
            // Prescriptions whose code has no Drug record are skipped, and two null generic codes
            // compare as equal.
            List<Prescription> prescriptions = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday)
                {
                    Drug drug = Drug.FindByCodeCaching(p.DrugCode);
                    if (drug != null)
                    {
                        if (drug.GenericCode == _drug.GenericCode && drug.Code != _drug.Code)
                        {
                            prescriptions.Add(p);
                        }
                    }
                }
            }
            return prescriptions;
        }




        internal Prescription GetDrugInFoil(string drugcode)
        {
            // Matches on the Code of the looked-up Drug rather than on p.DrugCode directly, so a
            // prescription whose code has no Drug record is never returned.
            Prescription drug = null;
            foreach (Prescription p in prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday)
                {
                    Drug d = Drug.FindByCodeCaching(p.DrugCode);
                    if (d != null)
                    {
                        if (drugcode == d.Code)
                        {
                            drug = p;
                            break;
                        }
                    }
                }
            }

            return drug;
        }


        internal Prescription GetGenericInFoil(Drug _drug)
        {
            // Returns the first active prescription that passes the same test as in
            // GetGenericsInFoil, or null.
            Prescription drug = null;
            foreach (Prescription p in prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday)
                {
                    Drug d = Drug.FindByCodeCaching(p.DrugCode);
                    if (d != null)
                    {
                        if (d.GenericCode == _drug.GenericCode && d.Code != _drug.Code)
                        {
                            drug = p;
                            break;
                        }
                    }
                }
            }

            return drug;
        }


        internal Prescription GetGenericAndPackedInFoil(Drug _drug)
        {
            // Same as GetGenericInFoil, limited to prescriptions where IsPacked holds.
            Prescription drug = null;
            foreach (Prescription p in prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday && p.IsPacked)
                {
                    Drug d = Drug.FindByCodeCaching(p.DrugCode);
                    if (d != null)
                    {
                        if (d.GenericCode == _drug.GenericCode && d.Code != _drug.Code)
                        {
                            drug = p;
                            break;
                        }
                    }
                }
            }

            return drug;
        }


        internal Prescription GetGenericAndUnpackedInFoil(Drug _drug)
        {
            // Same as GetGenericInFoil, limited to prescriptions where IsUnpacked holds.
            Prescription drug = null;
            foreach (Prescription p in prescriptions)
            {
                if (p.IsUnpacked && !p.hasExpiredOrCeasedToToday)
                {
                    Drug d = Drug.FindByCodeCaching(p.DrugCode);
                    if (d != null)
                    {
                        if (d.GenericCode == _drug.GenericCode && d.Code != _drug.Code)
                        {
                            drug = p;
                            break;
                        }
                    }
                }
            }

            return drug;
        }

        /// <summary>
        /// Check the drug existing in foil, and Active and packed
        /// </summary>
        /// <param name="drugcode"></param>
        /// <returns></returns>
        internal bool IsDrugActiveAndPacked(string drugcode)
        {
            // Packed here means pack type P tested directly, rather than through IsPacked.
            bool result = false;
            foreach (Prescription p in prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday && p.PackType == "P" &&
                    p.DrugCode == drugcode)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Check the drug existing in foil, and Active and unpacked
        /// </summary>
        /// <param name="drugcode"></param>
        /// <returns></returns>
        internal bool IsDrugActiveAndUnPacked(string drugcode)
        {
            // Uses IsUnpacked rather than a pack-type code, unlike the P, W and X checks beside
            // it.
            bool result = false;
            foreach (Prescription p in prescriptions)
            {
                if (p.IsUnpacked && !p.hasExpiredOrCeasedToToday && p.DrugCode == drugcode)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }


        internal Prescription GetGenericAndPRNInFoil(Drug _drug)
        {
            // Same as GetGenericInFoil, limited to pack type W.
            Prescription drug = null;
            foreach (Prescription p in prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday && p.PackType == "W")
                {
                    Drug d = Drug.FindByCodeCaching(p.DrugCode);
                    if (d != null)
                    {
                        if (d.GenericCode == _drug.GenericCode && d.Code != _drug.Code)
                        {
                            drug = p;
                            break;
                        }
                    }
                }
            }

            return drug;
        }


        /// <summary>
        /// Check the drug existing in foil, and Active and PRN
        /// </summary>
        /// <param name="drugcode"></param>
        /// <returns></returns>
        internal bool IsDrugActiveAndPRN(string drugcode)
        {
            bool result = false;
            foreach (Prescription p in prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday && p.PackType == "W" && p.DrugCode == drugcode)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        internal Prescription GetGenericAndUnPRNInFoil(Drug _drug)
        {
            // Same as GetGenericInFoil, limited to pack type X.
            Prescription drug = null;
            foreach (Prescription p in prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday && p.PackType == "X")
                {
                    Drug d = Drug.FindByCodeCaching(p.DrugCode);
                    if (d != null)
                    {
                        if (d.GenericCode == _drug.GenericCode && d.Code != _drug.Code)
                        {
                            drug = p;
                            break;
                        }
                    }
                }
            }

            return drug;
        }


        /// <summary>
        /// Check the drug existing in foil, and Active and UnPRN
        /// </summary>
        /// <param name="drugcode"></param>
        /// <returns></returns>
        internal bool IsDrugActiveAndUnPRN(string drugcode)
        {
            bool result = false;
            foreach (Prescription p in prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday && p.PackType == "X" && p.DrugCode == drugcode)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }


        /// <summary>
        /// Check the drug existing in foil, and Active
        /// </summary>
        /// <param name="drugcode"></param>
        /// <returns></returns>
        internal bool IsDrugActive(string drugcode)
        {
            bool result = false;
            foreach (Prescription p in prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday && p.DrugCode == drugcode)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// return a list of medicines that has generic code
        /// </summary>
        /// <returns></returns>
        internal List<Prescription> MedicinesWithGenericCode()
        {
            // Keeps active P or W prescriptions whose Drug record has a non-empty GenericCode; a
            // missing Drug record drops the prescription.
            List<Prescription> medicines = new List<Prescription>();
            foreach (Prescription p in prescriptions)
            {
                if (p.PackType == "P" || p.PackType == "W")
                {
                    if (!p.hasExpiredOrCeasedToToday)
                    {
                        Drug d = Drug.FindByCodeCaching(p.DrugCode);
                        if (d != null)
                        {
                            if (!string.IsNullOrEmpty(d.GenericCode))
                            {
                                medicines.Add(p);
                            }
                        }
                    }
                }
            }
            return medicines;
        }

        internal List<Prescription> UnauthorisedMedicines()
        {
            // Uses the same pack-type and activity filter as MedicinesWithGenericCode, but looks
            // drugs up through FindByCode2 and keeps those that are not authorised or have no
            // generic code.
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in prescriptions)
            {
                if (p.PackType == "P" || p.PackType == "W")
                {
                    if (!p.hasExpiredOrCeasedToToday)
                    {
                        Drug d = Drug.FindByCode2(p.DrugCode);
                        if (d != null)
                        {
                            if (!d.AuthorisedMedicine || string.IsNullOrEmpty(d.GenericCode))
                            {
                                result.Add(p);
                            }
                        }
                    }
                }
            }
            return result;
        }

        internal List<Prescription> RestockedMedicines()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in prescriptions)
            {
                // Keeps active P, U or X prescriptions that are temporary substitutes with an
                // original code, are not hand packed, and whose original drug exists and is
                // authorised.
                if (p.PackType == "P" || p.PackType == "U" ||
                    p.PackType == "X")
                {
                    if (!p.hasExpiredOrCeasedToToday)
                    {
                        if (p.TemporarySubstitute && !string.IsNullOrEmpty(p.OriginalCode) && !p.HandPacked)
                        {
                            Drug d = Drug.FindByCodeCaching(p.OriginalCode);
                            if (d != null && d.AuthorisedMedicine)
                                result.Add(p);
                        }
                    }
                }
            }
            return result;
        }

        internal List<Prescription> GetBrandSwappedMedicines(DateTime fromDate, DateTime toDate, bool forDoseAid)
        {
            // Both dates are compared by day only, so the window includes all of fromDate's day
            // and all of toDate's day. Example: a substitute started at 23:00 on toDate's day is
            // kept.
            var result = new List<Prescription>();
            foreach (Prescription p in prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday)
                {
                    if (!string.IsNullOrEmpty(p.OriginalCode))
                    {
                        // With forDoseAid false, every substitute in the window counts; with true,
                        // only those marked Swapped count.
                        if (!forDoseAid || p.Swapped)
                        {
                            if (p.DateStartSubstituteDrug.Date >= fromDate.Date)
                            {
                                if (p.DateStartSubstituteDrug.Date <= toDate.Date)
                                {
                                    if (Drug.FindByCodeCaching(p.OriginalCode) != null)
                                        result.Add(p);
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        internal static Foil GetDefaultFoil(Patient patient)
        {
            Foil foil = new Foil();
            // Builds the foil but does not save it, and patient.Facility must be set. Blister
            // facilities get a normal foil whose four headings each come from Utils.ToZ of the
            // patient heading and the facility default; other facilities get a smart robotic foil
            // with all eight facility default timeslots.
            if (patient.Facility.IsBlister)
            {
                foil.SetAsNormalFoil();
                foil.label = "Foil 1";
                foil.Heading1 = Utils.ToZ(patient.Heading1, patient.Facility.DefaultTimeslot1);
                foil.Heading2 = Utils.ToZ(patient.Heading2, patient.Facility.DefaultTimeslot2);
                foil.Heading3 = Utils.ToZ(patient.Heading3, patient.Facility.DefaultTimeslot3);
                foil.Heading4 = Utils.ToZ(patient.Heading4, patient.Facility.DefaultTimeslot4);
                foil.cycle = "A";
                foil.patient = patient;
            }
            else
            {
                foil.SetAsSmartFoil();
                foil.SetSmartRoboticPack();
                foil.label = "Sachet Foil 1";
                foil.heading1 = patient.Facility.DefaultTimeslot1;
                foil.heading2 = patient.Facility.DefaultTimeslot2;
                foil.heading3 = patient.Facility.DefaultTimeslot3;
                foil.heading4 = patient.Facility.DefaultTimeslot4;
                foil.heading5 = patient.Facility.DefaultTimeslot5;
                foil.heading6 = patient.Facility.DefaultTimeslot6;
                foil.heading7 = patient.Facility.DefaultTimeslot7;
                foil.heading8 = patient.Facility.DefaultTimeslot8;
                foil.cycle = "A";
                foil.patient = patient;
            }
            return foil;
        }

        internal Prescription AddMed(Drug drug, User user, string scriptNum, string direction)
        {
            // The new prescription starts with pack type P, every weekday set, no start or end
            // date, and fields copied from drug; the route falls back to PO when drug has none.
            Prescription newDrug = new Prescription();
            newDrug.PackType = "P";
            newDrug.DrugCode = drug.Code;
            newDrug.DrugName = drug.Name;
            newDrug.AltName = drug.Genname;
            newDrug.Dir = direction;
            newDrug.Description = drug.Description;
            newDrug.Warning = drug.Warning;
            newDrug.AltBrands = drug.AltBrands;
            newDrug.DrugType = drug.Type;
            newDrug.DoNotCrush = drug.DoNotCrush;
            newDrug.Cytotoxic = drug.IsCytotoxic ? (short)1 : (short)0;
            newDrug.S8Drug = drug.IsSchedule8 ? (short)1 : (short)0;
            newDrug.ScriptNum = scriptNum;
            newDrug.NoStartDate = true;
            newDrug.NoEndDate = true;
            newDrug.Mon = true;
            newDrug.Tue = true;
            newDrug.Wed = true;
            newDrug.Thur = true;
            newDrug.Fri = true;
            newDrug.Sat = true;
            newDrug.Sun = true;
            // Links the prescription to this foil through its Foil reference before it is saved.
            newDrug.Foil = this;

            if (string.IsNullOrEmpty(drug.Route))
                newDrug.Route = "PO";
            else
                newDrug.Route = drug.Route;

            // The prescription is saved before the history entry is written; MedChangeHistory.Save
            // receives null as its first argument and N as the change code.
            newDrug.SmartSave();

            MedChangeHistory.Save(null, newDrug, "N", "Added via Script Tracking. Script #" + scriptNum, user, false);

            return newDrug;
        }

        public static void SortTimeslot(Foil foil)
        {
            // Pairs each heading's property name with its current value, so that after sorting
            // each key shows which old slot a value came from.
            KeyValuePair<string, string>[] orderList = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("Heading1", foil.heading1),
                new KeyValuePair<string, string>("Heading2", foil.heading2),
                new KeyValuePair<string, string>("Heading3", foil.heading3),
                new KeyValuePair<string, string>("Heading4", foil.heading4),
                new KeyValuePair<string, string>("Heading5", foil.heading5),
                new KeyValuePair<string, string>("Heading6", foil.heading6),
                new KeyValuePair<string, string>("Heading7", foil.heading7),
                new KeyValuePair<string, string>("Heading8", foil.heading8)
            };
            List<KeyValuePair<string, string>> oListNotHaveValues = new List<KeyValuePair<string, string>>();
            List<KeyValuePair<string, string>> oListWhichHaveValues = new List<KeyValuePair<string, string>>();

            // dotPosition ends as the number of non-blank headings. Blank headings are moved after
            // the filled ones in their original order and kept out of the sort, so Trim in the
            // comparer never sees null. Example: headings 20:00, 08:00 and six blanks give
            // dotPosition 2.
            Int32 dotPosition = orderList.Length;
            for (Int32 i = 0; i < orderList.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(orderList[i].Value))
                {
                    dotPosition--;
                    oListNotHaveValues.Add(orderList[i]);
                }
                else
                    oListWhichHaveValues.Add(orderList[i]);
            }
            oListWhichHaveValues.AddRange(oListNotHaveValues);
            var x = oListWhichHaveValues.ToArray();
            // Sorts only indexes 0 to dotPosition - 1, by trimmed value with culture-sensitive
            // string.Compare. Continuing the example, the result is 08:00 with key Heading2, then
            // 20:00 with key Heading1, then the blanks.
            QuickSortForFoilTimeslot(x, 0, dotPosition - 1);
            foil.heading1 = x[0].Value;
            foil.heading2 = x[1].Value;
            foil.heading3 = x[2].Value;
            foil.heading4 = x[3].Value;
            foil.heading5 = x[4].Value;
            foil.heading6 = x[5].Value;
            foil.heading7 = x[6].Value;
            foil.heading8 = x[7].Value;
            // The doses are remapped with the same sorted array before SmartSave runs, so headings
            // and dose columns move together.
            SortPrescriptionTimeslot(x, foil);
            foil.SmartSave();
        }

        private static void QuickSortForFoilTimeslot(KeyValuePair<string, string>[] items, int left, int right)
        {
            // Sorts items[left..right] in place by trimmed Value, recursing on each side of the
            // position that UnitSortForFoilTimeslot returns; a range of one item stops the
            // recursion.
            if (left < right)
            {
                int pivot = UnitSortForFoilTimeslot(items, left, right);
                if (pivot > 1)
                {
                    QuickSortForFoilTimeslot(items, left, pivot - 1);
                }
                if (pivot + 1 < right)
                {
                    QuickSortForFoilTimeslot(items, pivot + 1, right);
                }
            }
        }

        private static int UnitSortForFoilTimeslot(KeyValuePair<string, string>[] items, int left, int right)
        {
            // Partitions around items[left] by filling the hole the pivot leaves. From the right,
            // values greater than the pivot are skipped and the next value moves left; from the
            // left, values not greater are skipped and the next value moves right. The pivot is
            // written where the two ends meet, and that index is returned. Example: 20:00, 08:00
            // moves 08:00 to index 0, puts 20:00 at index 1 and returns 1.
            var pivot = items[left];
            while (left < right)
            {
                while (string.Compare(items[right].Value.Trim(), pivot.Value.Trim()) > 0 && right > left)
                {
                    right--;
                }
                if (left != right)
                {
                    items[left] = items[right];
                    left++;
                }
                while (string.Compare(items[left].Value.Trim(), pivot.Value.Trim()) <= 0 && right > left)
                {
                    left++;
                }
                if (left != right)
                {
                    items[right] = items[left];
                    right--;
                }
            }
            items[left] = pivot;
            return right;
        }


        /// <summary>
        /// Sort all doses of prescriptions, which have a relative timeslots
        /// </summary>
        private static void SortPrescriptionTimeslot(KeyValuePair<string, string>[] orderMappings, Foil foil)
        {
            // Prescriptions are changed in place, and PRN prescriptions keep their doses and
            // timeslots.
            foreach (Prescription pres in foil.prescriptions)
            {
                //dont sort if PRN;
                if (pres.IsPRN)
                    continue;

                // Snapshot of the eight original doses, keyed 1 to 8, taken before any Dose
                // property is overwritten so that each lookup reads the old value.
                KeyValuePair<Int32, Double>[] doseValues = new KeyValuePair<int, double>[8];
                doseValues[0] = new KeyValuePair<int, double>(1, pres.Dose1);
                doseValues[1] = new KeyValuePair<int, double>(2, pres.Dose2);
                doseValues[2] = new KeyValuePair<int, double>(3, pres.Dose3);
                doseValues[3] = new KeyValuePair<int, double>(4, pres.Dose4);
                doseValues[4] = new KeyValuePair<int, double>(5, pres.Dose5);
                doseValues[5] = new KeyValuePair<int, double>(6, pres.Dose6);
                doseValues[6] = new KeyValuePair<int, double>(7, pres.Dose7);
                doseValues[7] = new KeyValuePair<int, double>(8, pres.Dose8);
                var type = pres.GetType();
                for (int i = 0; i < orderMappings.Length; i++)
                {
                    // Short-course and Sinemet prescriptions skip every iteration, so their doses
                    // and timeslots stay as they were.
                    if (pres.Shortcourse || pres.Sinemet)
                        continue;

                    // The old slot number is parsed from the key, so Heading2 gives 2. Slot i+1
                    // then gets the sorted heading as its Timeslot and the old dose from that
                    // slot. Example: with key Heading2 at i=0, Timeslot1 becomes the old Heading2
                    // value and Dose1 becomes the old Dose2.
                    int timeslotIndex = int.Parse(orderMappings[i].Key.Replace("Heading", ""));
                    // Reflection needs properties named Timeslot1 to Timeslot8 and Dose1 to Dose8
                    // on the runtime type. A missing one makes GetProperty return null, which
                    // throws a NullReferenceException here, and a type mismatch makes SetValue
                    // throw.
                    type.GetProperty("Timeslot" + (i + 1)).SetValue(pres, orderMappings[i].Value);
                    type.GetProperty("Dose" + (i + 1)).SetValue(pres, doseValues[timeslotIndex - 1].Value);
                }
            }
        }


        /// <summary>
        /// Find the dosage direction of given drug in this foil
        /// </summary>
        /// <param name="drugcode"></param>
        /// <returns></returns>
        internal string GetDrugDirection(string drugcode)
        {
            // The first active P or W prescription for the code supplies Dir; no match returns an
            // empty string.
            string result = "";

            foreach (Prescription p in prescriptions)
            {
                if (!p.hasExpiredOrCeasedToToday && p.DrugCode == drugcode)
                {
                    if (p.PackType == "P" || p.PackType == "W")
                    {
                        result = p.Dir;
                        break;
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Check the foil has any Pharmacist Insert Meds or not
        /// ONLY IGNORE DRUG which is ceased or expired
        /// At below
        /// 1/ Manual pack  X
        /// 2/ Unpacked     O
        /// 3/ PRN          X
        /// 4/ A-HomeMed    O
        /// </summary>
        /// <returns></returns>
        public bool IsAnyPharmacistInsert()
        {
            bool result = false;
            foreach (Prescription p in this.prescriptions)
            {
                // Considers active prescriptions other than U and X, and stops at the first whose
                // Drug record is marked IsPharmacistInsert.
                if (!p.hasExpiredOrCeasedToToday && p.PackType != "U" &&
                     p.PackType != "X")
                {
                    Drug d = Drug.FindByCodeCaching(p.DrugCode);
                    if (d != null)
                    {
                        if (d.IsPharmacistInsert)
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Return all Pharmacist Insert Meds of this foil
        /// ONLY IGNORE DRUG which is ceased or expired
        /// At below
        /// 1/ Manual pack  X
        /// 2/ Unpacked     O
        /// 3/ PRN          X
        /// 4/ A-HomeMed    O
        /// </summary>
        /// <returns></returns>
        public List<Prescription> PharmacistInsertMedicines(bool includedHandPacked = false)
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                // With includedHandPacked, every hand-packed prescription is added and skips the
                // expiry, pack-type and drug checks; all others go through the same test as
                // IsAnyPharmacistInsert.
                if (includedHandPacked)
                {
                    if (p.HandPacked)
                    {
                        result.Add(p);
                        continue;
                    }
                }

                if (!p.hasExpiredOrCeasedToToday && p.PackType != "U" &&
                    p.PackType != "X")
                {
                    Drug d = Drug.FindByCodeCaching(p.DrugCode);
                    if (d != null)
                    {
                        if (d.IsPharmacistInsert)
                        {
                            result.Add(p);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Return all packed medicines of this foil
        /// </summary>
        /// <returns></returns>
        public List<Prescription> PackedMedicines()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                // Keeps every prescription where IsPacked holds, with no expiry or ceased check.
                if (p.IsPacked)
                {
                    result.Add(p);
                }
            }

            return result;
        }


        /// <summary>
        /// Return the warning text, base on the warning text of all drugs of this foil
        /// </summary>
        /// <returns></returns>
        public string GetWarning()
        {
            // The foil's own WarningLabel is returned when the foil is not smart, or its facility
            // has DosePak, provided the label is not blank and not one of the three standard
            // warnings; otherwise the warning is built from the drugs. patient and Facility are
            // read here only for smart foils.
            if ((IsSmartFoil && patient.Facility.DosePak) ||
                !IsSmartFoil)
            {
                if (!string.IsNullOrWhiteSpace(WarningLabel) &&
                    WarningLabel != "May cause drowsiness and increase effects of alcohol" &&
                    WarningLabel != "This preparation is to aid sleep. Drowsiness may continue" &&
                    WarningLabel != "May affect alertness and/or co-ordination")
                {
                    return WarningLabel;
                }
            }
            
            // Each of the three standard texts is added at most once, when some prescription that
            // is not ceased or expired (hasExpiredOrCeased, not the ToToday variant) has a drug
            // warning containing it; both sides are compared after ToUpper.
            List<String> foundWarnings = new List<string>();
            foreach (Prescription p in this.prescriptions)
            {
                if (!p.hasExpiredOrCeased)
                {
                    Drug drug = Drug.FindByCodeCaching(p.DrugCode);
                    if (drug != null)
                    {
                        if (!string.IsNullOrWhiteSpace(drug.Warning))
                        {
                            if (drug.Warning.ToUpper().Contains("May cause drowsiness and increase effects of alcohol".ToUpper()) &&
                                !foundWarnings.Contains("May cause drowsiness and increase effects of alcohol"))
                            {
                                foundWarnings.Add("May cause drowsiness and increase effects of alcohol");
                            }

                            if (drug.Warning.ToUpper().Contains("This preparation is to aid sleep. Drowsiness may continue".ToUpper()) &&
                                !foundWarnings.Contains("This preparation is to aid sleep. Drowsiness may continue"))
                            {
                                foundWarnings.Add("This preparation is to aid sleep. Drowsiness may continue");
                            }

                            if (drug.Warning.ToUpper().Contains("May affect alertness and/or co-ordination".ToUpper()) &&
                                !foundWarnings.Contains("May affect alertness and/or co-ordination"))
                            {
                                foundWarnings.Add("May affect alertness and/or co-ordination");
                            }
                        }
                    }
                }
            }

            // A short course starting after today adds the alertness warning even when no drug
            // text contains it.
            if (isAnyShortcourseStartInFuture() && !foundWarnings.Contains("May affect alertness and/or co-ordination"))
            {
                foundWarnings.Add("May affect alertness and/or co-ordination");
            }

            if (foundWarnings.Count > 0)
            {
                // Each text is in foundWarnings at most once, so every count is 0 or 1 and the
                // maximum is 1. The loop therefore returns the first present text in a fixed
                // order: alcohol, then sleep, then alertness. Example: drugs carrying the sleep
                // and alertness texts give the sleep text.
                int[] present = { foundWarnings.Where(x => x == "May cause drowsiness and increase effects of alcohol").Count(),
                            foundWarnings.Where(x => x == "This preparation is to aid sleep. Drowsiness may continue").Count(),
                            foundWarnings.Where(x => x == "May affect alertness and/or co-ordination").Count() };
                int maxValue = present.Max();
                for (int i = 0; i < 3; i++)
                {
                    if (present[i] == maxValue)
                    {
                        if (i == 0)
                            return "May cause drowsiness and increase effects of alcohol";
                        else if (i == 1)
                            return "This preparation is to aid sleep. Drowsiness may continue";
                        else if (i == 2)
                            return "May affect alertness and/or co-ordination";
                    }
                }
            }
            // When no standard warning is found, the result is an empty string, not null.
            return string.Empty;
        }

        /// <summary>
        /// Return foil pack status
        /// </summary>
        /// <returns></returns>
        internal Common.FoilPackStatus GetPackStatus(DateTime today, string packType, ref DateTime lastPackedDate, ref User packer)
        {
            // NotPacked is returned only when an exception is caught. Otherwise the status is
            // worked out from the counts below.
            Common.FoilPackStatus result = Common.FoilPackStatus.NotPacked;
            try
            {
                // Counts each qualifying prescription as packed or not packed; unpacked and ceased
                // prescriptions are skipped outright.
                int _packed = 0;
                int _NOTpacked = 0;


                foreach (Prescription p in this.prescriptions)
                {
                    if (!p.IsUnpacked && !p.IsCeased)
                    {
                        // Each nested test passes unless packType names that group. regular drops
                        // PRN, S8, warfarin and S4N prescriptions, while prn, s8, warfarin and s4n
                        // keep only the matching flag. A packType matching none of these names
                        // counts every remaining prescription.
                        if ( !packType.Equals("regular") || (!p.IsPRN && !p.IsS8Drug && !p.Warfarin && !p.S4N))
                        {
                            if (!packType.Equals("prn") || (p.IsPRN))
                            {
                                if (!packType.Equals("s8") || (p.IsS8Drug))
                                {
                                    if (!packType.Equals("warfarin") || (p.Warfarin))
                                    {
                                        if (!packType.Equals("s4n") || (p.S4N))
                                        {
                                            // Uses the latest pack transaction for this patient
                                            // and drug code, which counts as packed when its date,
                                            // by day, is today or later. Example: last packed
                                            // yesterday counts as not packed, and packed at any
                                            // time today counts as packed.
                                            VPB_History vpb = VPB_History.FindLastPackTransaction(this.patient.Id, p.DrugCode);
                                            if (vpb == null)
                                                _NOTpacked++;
                                            else
                                            {
                                                if (vpb.TransactionDate.Date >= today.Date)
                                                    _packed++;
                                                else
                                                    _NOTpacked++;
                                            }


                                            // lastPackedDate only moves forward across
                                            // prescriptions, but packer is overwritten for each
                                            // prescription that has history. It therefore ends as
                                            // the user of the last such prescription in list
                                            // order, not necessarily the user of the latest
                                            // transaction.
                                            if (vpb != null)
                                            {
                                                if (vpb.TransactionDate > lastPackedDate)
                                                    lastPackedDate = vpb.TransactionDate;

                                                packer = User.FindByIdCaching(vpb.UpdateUserID);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

                // Example counts: 3 packed and 0 not packed give FullPacked; 2 and 1 give PartiallyPacked; 0
                // and 0 give EmptyFoil. 0 packed with some not packed matches no branch and stays
                // NotPacked.
                if (_NOTpacked == 0 && _packed > 0)
                    result = Common.FoilPackStatus.FullPacked;
                else if (_NOTpacked > 0 && _packed > 0)
                    result = Common.FoilPackStatus.PartiallyPacked;
                else if (_NOTpacked == 0 && _packed == 0)
                    result = Common.FoilPackStatus.EmptyFoil;

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed lookup shows up to callers as
                // NotPacked, and the ref values may be only partly updated.
                logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Return foil pack status
        /// </summary>
        /// <returns></returns>
        internal Common.FoilPackStatus GetPackStatusForMypak(DateTime today,
                                                             string packType, ref User packer)
        {
            // Starts as NotPacked and keeps that value when an exception is caught, or when
            // nothing is packed but some items are not.
            Common.FoilPackStatus result = Common.FoilPackStatus.NotPacked;
            try
            {
                int _packed = 0;
                int _NOTpacked = 0;

                foreach (Prescription p in this.prescriptions)
                {
                    // Adds a check that the prescription has not expired or ceased on the given
                    // day, on top of the IsUnpacked and IsCeased checks.
                    if (!p.IsUnpacked && !p.IsCeased && !p.hasExpiredOrCeasedOnThisDay(today))
                    {
                        // Here regular also drops short-course, Sinemet and cytotoxic
                        // prescriptions, and cytotoxic, shortcourse, sinemet and insulin are extra
                        // group names; the other names work as in GetPackStatus.
                        if (!packType.Equals("regular") || (!p.IsPRN && !p.IsS8Drug && !p.Warfarin && !p.S4N && !p.Shortcourse && !p.Sinemet && !p.IsCytotoxic))
                        {
                            if (!packType.Equals("prn") || (p.IsPRN))
                            {
                                if (!packType.Equals("s8") || (p.IsS8Drug))
                                {
                                    if (!packType.Equals("warfarin") || (p.Warfarin))
                                    {
                                        if (!packType.Equals("cytotoxic") || (p.IsCytotoxic))
                                        {
                                            if (!packType.Equals("s4n") || (p.S4N))
                                            {
                                                if (!packType.Equals("shortcourse") || (p.Shortcourse))
                                                {
                                                    if (!packType.Equals("sinemet") || (p.Sinemet))
                                                    {
                                                        if (!packType.Equals("insulin") || (p.Insulin))
                                                        {
                                                            // Packed means at least one VPB_History transaction
                                                            // for this patient and drug on today's date, rather
                                                            // than a latest transaction on or after it. packer
                                                            // comes from the first entry of the last packed
                                                            // prescription checked.
                                                            List<VPB_History> historys = VPB_History.FindByTransactionDate(this.patient.Id, p.DrugCode, today.Date).ToList();
                                                            if (historys == null || historys.Count == 0)
                                                                _NOTpacked++;
                                                            else
                                                            {
                                                                packer = User.FindByIdCaching(historys[0].UpdateUserID);
                                                                _packed++;
                                                            }
                                                        }

                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }

                // Same mapping as GetPackStatus: all counted items packed gives FullPacked, a mix
                // gives PartiallyPacked, and nothing counted gives EmptyFoil.
                if (_NOTpacked == 0 && _packed > 0)
                    result = Common.FoilPackStatus.FullPacked;
                else if (_NOTpacked > 0 && _packed > 0)
                    result = Common.FoilPackStatus.PartiallyPacked;
                else if (_NOTpacked == 0 && _packed == 0)
                    result = Common.FoilPackStatus.EmptyFoil;

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Return foil pack status
        /// </summary>
        /// <returns></returns>
        public Common.FoilPackStatus GetRegularPackStatus(DateTime today, ref DateTime lastPackedDate, ref User packer)
        {
            // These fixed packType strings must match the names tested in GetPackStatus exactly,
            // including case, because string.Equals compares ordinally.
            return GetPackStatus(today, "regular", ref lastPackedDate, ref packer);
        }

        /// <summary>
        /// Return foil pack status
        /// </summary>
        /// <returns></returns>
        public Common.FoilPackStatus GetPRNPackStatus(DateTime today, ref DateTime lastPackedDate, ref User packer)
        {
            return GetPackStatus(today, "prn",ref lastPackedDate, ref packer);
        }

        /// <summary>
        /// Return foil pack status
        /// </summary>
        /// <returns></returns>
        public Common.FoilPackStatus GetS8PackStatus(DateTime today, ref DateTime lastPackedDate, ref User packer)
        {
            return GetPackStatus(today, "s8",ref lastPackedDate, ref packer);
        }

        /// <summary>
        /// Return foil pack status
        /// </summary>
        /// <returns></returns>
        public Common.FoilPackStatus GetWarfarinPackStatus(DateTime today, ref DateTime lastPackedDate, ref User packer)
        {
            return GetPackStatus(today, "warfarin",ref lastPackedDate, ref packer);
        }

        public Common.FoilPackStatus GetRegularPackStatusForMypak(DateTime today,  ref User packer)
        {
            // Same for GetPackStatusForMypak; each wrapper below passes one of the group names
            // that method tests.
            return GetPackStatusForMypak(today, "regular", ref packer);
        }

        /// <summary>
        /// Return foil pack status
        /// </summary>
        /// <returns></returns>
        public Common.FoilPackStatus GetPRNPackStatusForMypak(DateTime today,  ref User packer)
        {
            return GetPackStatusForMypak(today, "prn", ref packer);
        }

        /// <summary>
        /// Return foil pack status
        /// </summary>
        /// <returns></returns>
        public Common.FoilPackStatus GetS8PackStatusForMypak(DateTime today, ref User packer)
        {
            return GetPackStatusForMypak(today, "s8", ref packer);
        }

        /// <summary>
        /// Return foil pack status
        /// </summary>
        /// <returns></returns>
        public Common.FoilPackStatus GetWarfarinPackStatusForMypak(DateTime today, ref User packer)
        {
            return GetPackStatusForMypak(today, "warfarin", ref packer);
        }

        public Common.FoilPackStatus GetShortcoursePackStatusForMypak(DateTime today, ref User packer)
        {
            return GetPackStatusForMypak(today, "shortcourse", ref packer);
        }

        public Common.FoilPackStatus GetCytotoxicPackStatusForMypak(DateTime today, ref User packer)
        {
            return GetPackStatusForMypak(today, "cytotoxic", ref packer);
        }

        public Common.FoilPackStatus GetSinemetPackStatusForMypak(DateTime today, ref User packer)
        {
            return GetPackStatusForMypak(today, "sinemet", ref packer);
        }

        public Common.FoilPackStatus GetS4NPackStatusForMypak(DateTime today, ref User packer)
        {
            return GetPackStatusForMypak(today, "s4n", ref packer);
        }

        public Common.FoilPackStatus GetInsulinPackStatusForMypak(DateTime today, ref User packer)
        {
            return GetPackStatusForMypak(today, "insulin", ref packer);
        }

        public static HashSet<String> CheckDrugDescription(List<Foil> foils, Boolean checkPRN = false)
        {
            // Fills missing Description values from the drug record, skipping ceased, U and X
            // prescriptions, and skipping PRN ones unless checkPRN is true. Each filled
            // prescription is written at once with UpdateAndFlush. Codes whose drug also has no
            // description are returned as a set, so repeats collapse.
            HashSet<String> drugcodes = new HashSet<string>();
            foreach (Foil foil in foils)
            {
                // Reading foil.Prescriptions sorts each foil's list in place before the loop.
                foreach (Prescription p in foil.Prescriptions)
                {
                    if (!p.IsCeased && (p.PackType != "U") &&
                        (p.PackType != "X") && string.IsNullOrWhiteSpace(p.Description))
                    {
                        Drug drug = Drug.FindByCodeCaching(p.DrugCode);
                        if (drug != null)
                        {
                            if (checkPRN || !p.IsPRN)
                                if (!string.IsNullOrWhiteSpace(drug.Description))
                                {
                                    p.Description = drug.Description;
                                    p.UpdateAndFlush();
                                }
                                else
                                    drugcodes.Add(p.DrugCode);
                        }

                    }
                }
            }

            return drugcodes;
        }

        public List<Prescription> GetRegularPrescription()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                // Regular means not ceased, not unpacked and none of the seven special flags;
                // expiry is not checked, unlike the pack builders that use
                // hasExpiredOrCeasedToToday.
                if (!p.IsCeased && !p.IsUnpacked &&
                    !p.IsPRN && !p.IsS8Drug && !p.Warfarin && !p.S4N && !p.Shortcourse && !p.Sinemet && !p.IsCytotoxic)
                    result.Add(p);
            }

            return result;
        }

        public List<Prescription> GetPRNPrescription()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                // Each group getter from here on applies the same not-ceased, not-unpacked filter
                // plus its one flag, so a prescription with two flags appears in both groups.
                if (!p.IsCeased && !p.IsUnpacked && p.IsPRN)
                    result.Add(p);
            }

            return result;
        }

        public List<Prescription> GetS8Prescription()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                if (!p.IsCeased && !p.IsUnpacked && p.IsS8Drug)
                    result.Add(p);
            }

            return result;
        }

        public List<Prescription> GetWarfarinPrescription()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                if (!p.IsCeased && !p.IsUnpacked && p.Warfarin)
                    result.Add(p);
            }

            return result;
        }


        public List<Prescription> GetCytotoxicPrescription()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                if (!p.IsCeased && !p.IsUnpacked && p.IsCytotoxic)
                    result.Add(p);
            }

            return result;
        }

        public List<Prescription> GetS4NPrescription()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                if (!p.IsCeased && !p.IsUnpacked && p.S4N)
                    result.Add(p);
            }

            return result;
        }


        public List<Prescription> GetShortcoursePrescription()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                if (!p.IsCeased && !p.IsUnpacked && p.Shortcourse)
                    result.Add(p);
            }

            return result;
        }

        public List<Prescription> GetSinemetPrescription()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                if (!p.IsCeased && !p.IsUnpacked && p.Sinemet)
                    result.Add(p);
            }

            return result;
        }



        public List<Prescription> GetInsulinPrescription()
        {
            List<Prescription> result = new List<Prescription>();
            foreach (Prescription p in this.prescriptions)
            {
                if (!p.IsCeased && !p.IsUnpacked && p.Insulin)
                    result.Add(p);
            }

            return result;
        }


        public bool HasPrescriptionNoPrint()
        {
            bool result = false;
            foreach (Prescription p in prescriptions)
            {
                // True when any prescription active today has PrintIt equal to 0.
                if (p.PrintIt == 0 && !p.hasExpiredOrCeasedToToday)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Check whether any short course start date of medicine in this foil is in the future
        /// We need to show the warning text "May affect alertness and/or co-ordination"
        /// </summary>
        /// <returns></returns>
        private bool isAnyShortcourseStartInFuture()
        {
            foreach (Prescription p in prescriptions)
            {
                // Returns true as soon as any shortcourse start is after today.
                if (p.ShortcourseStart != null)
                {
                    if(p.ShortcourseStart.Value.Date > DateTime.Now.Date)
                        return true;
                }
            }

            return false;
        }
    }
}
