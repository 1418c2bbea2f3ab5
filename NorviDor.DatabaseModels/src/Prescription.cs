/*
 * Holds one medication order as an ActiveRecord row, keyed by an assigned integer id and linked to
 * a foil and a direction, with the patient reached through the foil. Most state sits in private
 * fields behind mapped properties. Derived getters turn pack-type codes, doses and timeslots into
 * display text, sort keys and flags, and several of them look up the drug table through
 * Drug.FindByCodeCaching. Scheduling starts in IsOnThisDay, which calls IsToAdministerThisDay,
 * while the week and period checks build WeekdaySwitch objects; all of them are anchored on the
 * short-course start date, which StartMedication and StopMedication set along with a frequency.
 * SmartSave stamps LastUpdate, takes a key from KeyKeeper when the id is 0, saves, and then
 * refreshes the cache that FindByIdCaching reads. The static helpers run HQL, SQL or ActiveRecord
 * finders: some borrow a session from the factory holder and release it in a finally block, and
 * others use the current session.
 */
using Castle.ActiveRecord;
using Castle.ActiveRecord.Framework;
using Castle.ActiveRecord.Queries;
using Newtonsoft.Json;
using NorviDor.DatabaseModels.Caching;
using NorviDor.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using NHibernate.Linq;
using System.Drawing;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Mapped by ActiveRecord from the attributed properties and ordered through CompareTo. JSON
    /// output reads every public property that lacks JsonIgnore, including derived ones such as
    /// DoNotCrush and Warnings, and these look up the drug table when they are read.
    /// </summary>
    [Serializable]
    [ActiveRecord]
    public class Prescription : ActiveRecordBase, IComparable
    {
        #region Fields
        // identity
        [JsonIgnore]
        private int _id;
        /// <summary>
        /// A separate reference from foil.Patient. IsOnThisDay reads the patient through the foil
        /// and not through this field, and Clone copies both.
        /// </summary>
        [JsonIgnore]
        private Patient patient;
        // data fields
        [JsonIgnore]
        private const int MAX_APPEARANCE_LEN = 20;
        /// <summary>
        /// Used by DoNotCrush only when the drug code is not found in the drug table. Otherwise the
        /// drug record's value is returned instead.
        /// </summary>
        [JsonIgnore]
        private Int16 doNotCrush;
        /// <summary>
        /// Set to 1 by the constructor. Exposed as PrintIt and copied by Clone through the
        /// property.
        /// </summary>
        [JsonIgnore]
        private Int16 _printIt;
        [JsonIgnore]
        private int number;
        /// <summary>
        /// Holds one pack-type code ("P", "U", "W" or "X"). IsPacked, IsPRN, IsUnpacked, SortOrder,
        /// RouteDescription and the foil-need checks all branch on it.
        /// </summary>
        [JsonIgnore]
        private string packType;
        [JsonIgnore]
        private string sameAs;
        [JsonIgnore]
        private string notes;
        [JsonIgnore]
        private string drugCode;
        [JsonIgnore]
        private string drugName;
        [JsonIgnore]
        private string altName;
        [JsonIgnore]
        private string description;
        [JsonIgnore]
        private string warning;
        [JsonIgnore]
        private string dir;
        [JsonIgnore]
        private string altbrands;
        [JsonIgnore]
        private string drugtype;
        [JsonIgnore]
        private Direction direction;
        /// <summary>
        /// Dose fields 1–4 fill the ordinary foil slots, and fields 5–8 count toward TotalDosage
        /// only on smart foils. Each one lines up with the timeslot and the foil heading that have
        /// the same number.
        /// </summary>
        [JsonIgnore]
        private double dose1;
        [JsonIgnore]
        private double dose2;
        [JsonIgnore]
        private double dose3;
        [JsonIgnore]
        private double dose4;
        [JsonIgnore]
        private double dose5;
        [JsonIgnore]
        private double dose6;
        [JsonIgnore]
        private double dose7;
        [JsonIgnore]
        private double dose8;
        /// <summary>
        /// Null means no short-course dose is stored. ShortCourseDose then reads 1.0, and
        /// SetDoseNByTimeslot then sets 1 for a named slot.
        /// </summary>
        [JsonIgnore]
        private double? shortcourseDose;
        [JsonIgnore]
        private double? sinemetDose;
        [JsonIgnore]
        private Foil foil;
        [JsonIgnore]
        private bool mon;
        [JsonIgnore]
        private bool tue;
        [JsonIgnore]
        private bool wed;
        [JsonIgnore]
        private bool thur;
        [JsonIgnore]
        private bool fri;
        [JsonIgnore]
        private bool sat;
        [JsonIgnore]
        private bool sun;
        /// <summary>
        /// When set, CalculateDosage, SetDoseNByTimeslot and AdminTime use timeslot text in place
        /// of the per-slot doses. Shortcourse wins over Sinemet wherever both are tested.
        /// </summary>
        [JsonIgnore]
        private bool shortcourse;
        [JsonIgnore]
        private bool sinemet;
        [JsonIgnore]
        private bool warfarin;
        [JsonIgnore]
        private bool insulin;
        [JsonIgnore]
        private bool s4n;
        /// <summary>
        /// Cleared by StartMedication. StopMedication moves the start date only while this is
        /// false. hasExpiredBetweenDates reads it for courses that have an end but no start.
        /// </summary>
        [JsonIgnore]
        private bool noStartDate;
        [JsonIgnore]
        private bool noEndDate;
        /// <summary>
        /// Has no Property attribute, so it is not mapped. Clone and CopyData still carry it from
        /// one object to another.
        /// </summary>
        [JsonIgnore]
        private Int32 specificDoseTime;
        [JsonIgnore]
        private double qtydispensed;
        [JsonIgnore]
        private string scriptnum;
        [JsonIgnore]
        private string batchnum;
        [JsonIgnore]
        private string route;
        [JsonIgnore]
        private string prescriber;
        /// <summary>
        /// Free text of up to 12 characters. CalculateDosage counts the non-blank slots,
        /// NeedFirstFoil parses slots 1–4 as numbers, and AdminTime shows the text for Shortcourse
        /// or Sinemet rows.
        /// </summary>
        [JsonIgnore]
        private string timeslot1;
        [JsonIgnore]
        private string timeslot2;
        [JsonIgnore]
        private string timeslot3;
        [JsonIgnore]
        private string timeslot4;
        [JsonIgnore]
        private string timeslot5;
        [JsonIgnore]
        private string timeslot6;
        [JsonIgnore]
        private string timeslot7;
        [JsonIgnore]
        private string timeslot8;
        /// <summary>
        /// A raw string that AdminFrequency.GetFrequency parses again on every use. StartMedication
        /// and StopMedication replace an unset or N/A value with the DAILY string.
        /// </summary>
        [JsonIgnore]
        private string freq;
        [JsonIgnore]
        private DateTime? datedispensed;
        [JsonIgnore]
        private DateTime? dateexpiry;
        /// <summary>
        /// The raw course start, which may include a time of day. ShortcourseStart returns it cut
        /// to midnight, while IsToAdministerThisDay and IsStartDateAfterPrintDate read this raw
        /// value directly.
        /// </summary>
        [JsonIgnore]
        private DateTime? stStartDate;
        /// <summary>
        /// The raw course end. ShortcourseEnd returns it at 23:59:59. StartMedication stores the
        /// 1899-12-31 sentinel here for open-ended courses.
        /// </summary>
        [JsonIgnore]
        private DateTime? stEndDate;
        /// <summary>
        /// The four font fields stay null until they are set, and their getters read an unset value
        /// as 0.
        /// </summary>
        [JsonIgnore]
        private int? fontColor = null;
        [JsonIgnore]
        private int? fontBlue = null;
        [JsonIgnore]
        private int? fontGreen = null;
        [JsonIgnore]
        private int? fontRed = null;
        /// <summary>
        /// Caches the decoded drug image so the drug lookup and decode run only once per object.
        /// Clone does not copy it, so a clone decodes the image again.
        /// </summary>
        [JsonIgnore]
        private System.Drawing.Image _DrugPhoto;
        [JsonIgnore]
        private int foilNumber = 0;

        /// <summary>
        /// Not mapped. When it is non-empty it overrides the flag-based result of PackAs, and Clone
        /// does not copy it.
        /// </summary>
        [JsonIgnore]
        private string packAs;

        /// <summary>
        /// Shared by every instance. Within this class only UpdateAllDataByDrugChange writes to it,
        /// when the update throws.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        
        #endregion

        #region Properties
        /// <summary>
        /// A plain string that is not mapped and is separate from the int key Id. Nothing in this
        /// class sets it, and Clone does not copy it.
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// Has no mapping attribute, so ActiveRecord does not save it. Code that needs the patient
        /// for scheduling reads foil.Patient instead.
        /// </summary>
        [JsonIgnore]
        public Patient Patient
        {
            get { return patient; }
            set { patient = value; }
        }

        /// <summary>
        /// Not mapped and not copied by Clone. It is set and read only by code outside this class.
        /// </summary>
        [JsonIgnore]
        public int TrayNo { get; set; }

        [JsonIgnore]
        public double TotalDosage
        {
            get
            {
                // Ordinary foils use only doses 1–4. Smart foils add doses 5–8. `foil` must be
                // set, or this throws.
                if (!foil.IsSmartFoil)
                    return dose1 + dose2 + dose3 + dose4;
                else
                    return dose1 + dose2 + dose3 + dose4 + dose5 + dose6 + dose7 + dose8;
            }
        }

        /// <summary>
        /// PackedTimeslot and zPackedTimeslot are plain, unmapped values that Clone does not copy.
        /// </summary>
        [JsonIgnore]
        public int PackedTimeslot { get; set; }
        [JsonIgnore]
        public string zPackedTimeslot { get; set; }

        [JsonIgnore]
        public Image DrugPhoto
        {
            get
            {
                if (_DrugPhoto != null)
                {
                    return _DrugPhoto;
                }
                // An empty or unknown code does not trigger a drug lookup and gives no photo.
                if (drugCode == null || drugCode == Consts.UNKNOWN_DRUG_CODE)
                {
                    return null;
                }
                // A missing drug or image is not cached, so each read in that case runs this
                // lookup again.
                var d = Drug.FindByCodeCaching(drugCode);
                
                
                if (d == null)
                {
                    return null;
                }
                if (d.Image == null)
                {
                    return null;
                }
                // The image is decoded once and kept in _DrugPhoto, so later reads skip the
                // lookup. It is read from the start of the stream, which stays open for the
                // image's lifetime.
                MemoryStream memStr = new MemoryStream();
                memStr.Write(d.Image, 0, d.Image.Length);
                memStr.Position = 0;
                _DrugPhoto = Image.FromStream(memStr);
                return _DrugPhoto;
            }
            set
            {
                // Setting null clears the cache, so the next read decodes the image from the drug
                // record again. SetFieldsBlank relies on this.
                _DrugPhoto = value;
            }
        }

        /// <summary>
        /// Mapped to NO_SUBSTITUTION and included in JSON. The constructor sets it to false.
        /// </summary>
        [Property("NO_SUBSTITUTION")]
        public bool NoSubstitution { get; set; }

        /// <summary>
        /// OwnBagDose1, OwnBagDose2 and the two own-bag timeslots are kept apart from the eight
        /// regular slots. None of the dose or time getters here read them.
        /// </summary>
        [JsonIgnore]
        [Property("OWNBAG_DOSE1")]
        public double OwnBagDose1 { get; set; }

        [JsonIgnore]
        [Property("OWNBAG_dose2")]
        public double OwnBagDose2 { get; set; }

        [JsonIgnore]
        [Property("OWNBAG_TIMESLOT1", Length = 12)]
        public string OwnBagTimeslot1 { get; set; }

        [JsonIgnore]
        [Property("OWNBAG_TIMESLOT2" ,Length = 12)]
        public string OwnBagTimeslot2 { get; set; }

        /// <summary>
        /// A 16-bit flag in which only the value 1 counts as set for IsS8Drug. Any other value,
        /// including 2 or -1, reads as false.
        /// </summary>
        [Property]
        public Int16 S8Drug { get; set; }

        [JsonIgnore]
        [Property]
        public Int16 OwnBag { get; set; }
        /// <summary>
        /// Also true only when OwnBag holds exactly 1.
        /// </summary>
        [JsonIgnore]
        public bool IsOwnBag
        {
            get
            {
                return OwnBag == 1;
            }
        }
        public bool IsS8Drug
        {
            get
            {
                return S8Drug == 1;
            }
        }
        [JsonIgnore]
        public bool IsPackedPRN 
        {
            get {
                return packType == "W";
            }
        }
        [JsonIgnore]
        public bool IsUnPackedPRN {
            get {
                return packType=="X";
            }
        }

        /// <summary>
        /// The 1-means-true rule is the same as for S8Drug. IsCytotoxic feeds SortOrder, PackAs and
        /// the flag label.
        /// </summary>
        [Property]
        public Int16 Cytotoxic { get; set; }
        public bool IsCytotoxic
        {
            get
            {
                return Cytotoxic == 1;
            }
        }
        /// <summary>
        /// Uses the same 1-means-true rule. Nothing else in this class reads IsMethotrexate.
        /// </summary>
        [Property]
        public Int16 Methotrexate { get; set; }
        public bool IsMethotrexate
        {
            get
            {
                return Methotrexate == 1;
            }
        }

        [JsonIgnore]
        [Property]
        public int? FontBlue
        {
            get {
                if (fontBlue.HasValue)
                    return fontBlue;
                return 0;
            }
            set {
                fontBlue = value;
            }
        }
        [JsonIgnore]
        [Property]
        public int? FontGreen
        {
            get {
                if (fontGreen.HasValue)
                    return fontGreen;
                return 0;
            }
            set {
                fontGreen = value;
            }
        }
        [JsonIgnore]
        [Property]
        public int? FontRed {
            get {
                if (fontRed.HasValue)
                    return fontRed;
                return 0;
            }
            set {
                fontRed = value;
            }
        }
        [JsonIgnore]
        [Property]
        public int? FontColor
        {
            get
            {
                if (fontColor.HasValue)
                    return fontColor;
                return 0;
            }
            set
            {
                fontColor = value;
            }
        }
        [Property]
        public string Route
        {
            get { return route; }
            set { route = value; }
        }
        public string RouteDescription
        {
            get
            {
                // A packed prescription with no route is shown as Oral. Unknown codes are shown as
                // stored.
                if (String.IsNullOrEmpty(route) && packType=="P") return "Oral";
                if ((route == "PO")) return "Oral";
                else if (route == "IN") return "Injection";
                else if (route == "NA") return "Nasal";
                else if (route == "EAR") return "Ear";
                else if (route == "EYE") return "Eye";
                else if (route == "SA") return "Skin Application";
                else if (route == "PR" || route == "RECTUM") return "Rectum";
                else if (route == "PV") return "Vaginal";
                else if (route == "IM") return "Intramuscular";
                else if (route == "IV") return "Intravenous";
                else if (route == "subling") return "Sublingual";
                else if (route == "IH") return "Inhaled";
                else if (route == "subcut") return "Subcutaneous";
                else if (route == "PEG") return "PEG";
                else if (route == "SYR") return "Syringe Driver";
                else if (route == "PEJ") return "PEJ";
                
                // This is reached by unknown codes and by an empty route on a pack type other than
                // "P". It can return null.
                return route;
            } 
            set
            {
                // Unknown descriptions leave the stored route unchanged. "RECTUM" is read but is
                // always written back as "PR".
                if (value == "Oral") route = "PO";
                else if (value == "Injection") route = "IN";
                else if (value == "Nasal") route = "NA";
                else if (value == "Ear") route = "EAR";
                else if (value == "Eye") route = "EYE";
                else if (value == "Skin Application") route = "SA";
                else if (value == "Rectum") route = "PR";
                else if (value == "Vaginal") route = "PV";
                else if (value == "Intramuscular") route = "IM";
                else if (value == "Intravenous") route = "IV";
                else if (value == "Sublingual") route = "subling";
                else if (value == "Inhaled") route = "IH";
                else if (value == "Subcutaneous") route = "subcut";
                else if (value == "PEG") route = "PEG";
                else if (value == "Syringe Driver") route = "SYR";
                else if (value == "PEJ") route = "PEJ";
                
            }
        }
        public string RouteShortDescription
        {
            // Maps every known code to itself except "RECTUM", which becomes "PR". Unlike
            // RouteDescription, it does not turn an empty route on a packed row into "PO".
            get
            {
                if ((route == "PO")) return "PO";
                else if (route == "IN") return "IN";
                else if (route == "NA") return "NA";
                else if (route == "EAR") return "EAR";
                else if (route == "EYE") return "EYE";
                else if (route == "SA") return "SA";
                else if (route == "PR" || route == "RECTUM") return "PR";
                else if (route == "PV") return "PV";
                else if (route == "IM") return "IM";
                else if (route == "IV") return "IV";
                else if (route == "subling") return "subling";
                else if (route == "IH") return "IH";
                else if (route == "subcut") return "subcut";
                else if (route == "PEG") return "PEG";
                else if (route == "SYR") return "SYR";
                else if (route == "PEJ") return "PEJ";
                 
                // An unknown code, an empty route or a null route is returned as stored.
                return route;
            }
        }
        [Property(Length = 100)]
        public string SameAs
        {
            get { return sameAs; }
            set { sameAs = value; }
        }
        [Property(Length = 100)]
        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }
        [JsonIgnore]
        [Property("DateDisp")]
        public DateTime? DateDispensed
        {
            get { return datedispensed; }
            set { datedispensed = value; }
        }
        [JsonIgnore]
        [Property]
        public DateTime? DateExpiry
        {
            get
            {
                if (dateexpiry.HasValue)
                {
                    DateTime valid = dateexpiry.Value;
                    // The expiry is pushed to 23:59:59, so the expiry day counts as valid through
                    // to its end.
                    return new DateTime(valid.Year, valid.Month, valid.Day, 23, 59, 59);
                }
                else
                    return null;
            }
            // Stores the raw value. Only the getter moves it to the end of the day.
            set { dateexpiry = value; }
        }
        [Property]
        public DateTime? ShortcourseStart
        {
            get
            {
                if (stStartDate.HasValue)
                {
                    DateTime start = stStartDate.Value;
                    // Start is cut to midnight and end is pushed to 23:59:59, so both boundary
                    // days count as fully inside the course.
                    return new DateTime(start.Year, start.Month, start.Day, 00, 00, 00);
                }
                else
                    return null;
            }
            // Stores the value with its time of day. For example, a value of 10:30 on the 5th
            // reads back as 00:00 on the 5th, while stStartDate still holds 10:30.
            set { stStartDate = value; }
        }
        [Property]
        public DateTime? ShortcourseEnd
        {
            get {
                if (stEndDate.HasValue)
                {
                    DateTime end = stEndDate.Value;
                    return new DateTime(end.Year, end.Month, end.Day, 23, 59, 59);
                }
                else
                    return null;
            }
            // Stores the value as given. The getter adds the 23:59:59 time only when the value is
            // read.
            set { stEndDate = value; }
        }
        [JsonIgnore]
        [Property("QtyDisp")]
        public double QtyDispensed
        {
            get { return qtydispensed; }
            set { qtydispensed = value; }
        }
        [JsonIgnore]
        [Property]
        public string ScriptNum
        {
            get { return scriptnum; }
            set { scriptnum = value; }
        }
        [JsonIgnore]
        [Property]
        public string BatchNum
        {
            get { return batchnum; }
            set { batchnum = value; }
        }
        [Property(Length = 512)]
        public string AltBrands
        {
            get { return altbrands; }
            set { altbrands = value; }
        }
        [JsonIgnore]
        [Property(Length = 50)]
        public string DrugType
        {
            get { return drugtype; }
            set { drugtype = value; }
        }
        #endregion


        /// <summary>
        /// This copies every field and the key, so the copy has the same Id, patient and foil.
        /// Saving it updates the original row instead of adding a new one.
        /// </summary>
        public Prescription Clone()
        {
            // Starts from the constructor defaults, so members that are not copied keep them.
            // Location stays "", QtyPacked stays 0, PrintInFoil and PrintInFrontLabel stay true,
            // and rowVersion stays null, which makes RowVersion return null on the clone.
            Prescription p = new Prescription();
            p.altbrands = this.altbrands;
            p.altName = this.altName;
            p.batchnum = this.batchnum;
            p.description = this.description;
            p.Cytotoxic = this.Cytotoxic;
            p.DateCeaseCurrentDrug = this.DateCeaseCurrentDrug;
            p.datedispensed = this.datedispensed;
            p.dateexpiry = this.dateexpiry;
            p.DateStartSubstituteDrug = this.DateStartSubstituteDrug;
            p.dir = this.dir;
            p.doNotCrush = this.doNotCrush;
            p.dose1 = this.dose1;
            p.dose2 = this.dose2;
            p.dose3 = this.dose3;
            p.dose4 = this.dose4;
            p.dose5 = this.dose5;
            p.dose6 = this.dose6;
            p.dose7 = this.dose7;
            p.dose8 = this.dose8;
            p.drugtype = this.drugtype;
            p.direction = this.direction;
            p.drugCode = this.drugCode;
            p.drugName = this.drugName;
            // The Foil and Patient objects are shared by reference and not duplicated. A change
            // through the clone, such as SetFieldsBlank clearing Foil.Label, also shows on the
            // original.
            p.foil = this.foil;
            p.foilNumber = this.foilNumber;
            p.fontColor = this.fontColor;
            p.fontBlue = this.fontBlue;
            p.fontGreen = this.fontGreen;
            p.fontRed = this.fontRed;
            p.freq = this.freq;
            p.fri = this.fri;
            p._id = this._id;
            p.insulin = this.insulin;
            p.s4n = this.s4n;
            p.mon = this.mon;
            p.noEndDate = this.noEndDate;
            p.noStartDate = this.noStartDate;
            p.NoSubstitution = this.NoSubstitution;
            p.number = this.number;
            p.OwnBag = this.OwnBag;
            p.OwnBagDose1 = this.OwnBagDose1;
            p.OwnBagDose2 = this.OwnBagDose2;
            p.OwnBagTimeslot1 = this.OwnBagTimeslot1;
            p.OwnBagTimeslot2 = this.OwnBagTimeslot2;
            p.packType = this.packType;
            p.patient = this.patient;
            p.prescriber = this.prescriber;
            p.PrintIt = this.PrintIt;
            p.qtydispensed = this.qtydispensed;
            p.route = this.route;
            p.S8Drug = this.S8Drug;
            p.sameAs = this.sameAs;
            p.sat = this.sat;
            p.scriptnum = this.scriptnum;
            p.shortcourse = this.shortcourse;
            p.shortcourseDose = this.shortcourseDose;
            // These two go through the getters, which return the start at midnight and the end at
            // 23:59:59. The raw field copies further down overwrite them.
            p.ShortcourseStart = this.ShortcourseStart;
            p.ShortcourseEnd = this.ShortcourseEnd;
            p.sinemet = this.sinemet;
            p.sinemetDose = this.sinemetDose;
            p.specificDoseTime = this.specificDoseTime;
            p.sun = this.sun;
            p.shortcourse = this.shortcourse;
            p.sinemet = this.sinemet;
            p.SameAs = this.SameAs;
            p.State = this.State;
            // Copying the raw fields after the property copies brings back the stored time of day.
            // Without these lines the clone's dates would keep the normalized times from the
            // getters.
            p.stStartDate = this.stStartDate;
            p.stEndDate = this.stEndDate;
            p.SubstituteCode = this.SubstituteCode;
            p.SubstituteTradeName = this.SubstituteTradeName;
            p.OriginalCode = this.OriginalCode;
            p.OriginalTradeName = this.OriginalTradeName;
            p.SubstituteGenericName = this.SubstituteGenericName;
            p.TemporarySubstitute = this.TemporarySubstitute;
            p.thur = this.thur;
            p.timeslot1 = this.timeslot1;
            p.timeslot2 = this.timeslot2;
            p.timeslot3 = this.timeslot3;
            p.timeslot4 = this.timeslot4;
            p.timeslot5 = this.timeslot5;
            p.timeslot6 = this.timeslot6;
            p.timeslot7 = this.timeslot7;
            p.timeslot8 = this.timeslot8;
            p.tue = this.tue;
            p.warfarin = this.warfarin;
            p.warning = this.warning;
            p.wed = this.wed;
            p.ONDays = this.ONDays;
            p.OFFDays = this.OFFDays;
            p.HandPacked = this.HandPacked;
            p.Patches = this.Patches;
            p.ChangeEvery = this.ChangeEvery;
            p.OnDose1 = this.OnDose1;
            p.OnDose2 = this.OnDose2;
            p.OnDose3 = this.OnDose3;
            p.OnDose4 = this.OnDose4;
            p.OnDose5 = this.OnDose5;
            p.OnDose6 = this.OnDose6;
            p.OnDose7 = this.OnDose7;
            p.OnDose8 = this.OnDose8;
            p.FreqXDate = this.FreqXDate;
            p.FreqXWeek = this.FreqXWeek;
            p.Unit = this.Unit;
            p.Notes = this.Notes;
            p.Methotrexate = this.Methotrexate;
            // LastUpdate is copied as it is. SmartSave stamps a new time when the clone is saved.
            p.LastUpdate = this.LastUpdate;
            p.Indication = this.Indication;
            p.SwappedBalance = this.SwappedBalance;
            p.Swapped = this.Swapped;
            p.NrmcScript = this.NrmcScript;
            p.EmmaExternalProfileId = this.EmmaExternalProfileId;
            return p;
        }

        /// <summary>
        /// This is the total daily amount. Shortcourse/Sinemet use a fixed dose times the number of
        /// named timeslots, PRN uses dose1 only, and everything else uses TotalDosage.
        /// </summary>
        public double CalculateDosage()
        {
            // A slot counts only when its text is not null, empty or whitespace. Slots 5–8 count
            // even on ordinary foils.
            int timesPerDay = 0;
            // For example, Shortcourse with ShortCourseDose 2 and three non-blank timeslots gives
            // 6. Shortcourse takes priority over Sinemet when both are set.
            if (Shortcourse || Sinemet)
            {
                if (!string.IsNullOrWhiteSpace(Timeslot1))
                    timesPerDay++;
                if (!string.IsNullOrWhiteSpace(Timeslot2))
                    timesPerDay++;
                if (!string.IsNullOrWhiteSpace(Timeslot3))
                    timesPerDay++;
                if (!string.IsNullOrWhiteSpace(Timeslot4))
                    timesPerDay++;
                if (!string.IsNullOrWhiteSpace(Timeslot5))
                    timesPerDay++;
                if (!string.IsNullOrWhiteSpace(Timeslot6))
                    timesPerDay++;
                if (!string.IsNullOrWhiteSpace(Timeslot7))
                    timesPerDay++;
                if (!string.IsNullOrWhiteSpace(Timeslot8))
                    timesPerDay++;
                // For example, Sinemet with no stored SinemetDose and two named slots gives 1.0 ×
                // 2 = 2.
                if (Shortcourse)
                    return ShortCourseDose * timesPerDay;
                else
                    return SinemetDose * timesPerDay;
            }
            else
                if (IsPRN)
                    return dose1;
                else
                    return TotalDosage;
        }

        /// <summary>
        /// This resets the drug and dose fields for a new entry. `Foil` must be set, because its
        /// label is cleared as well.
        /// </summary>
        public void SetFieldsBlank()
        {
            // Shortcourse, the timeslots, the frequency, the course dates and the pack type keep
            // their values. Nothing is saved here.
            DrugName = "";
            // Clearing the cached image makes the next DrugPhoto read look up the new drug code.
            DrugPhoto = null;
            AltName = "";
            Foil.Label = "";
            insulin = false;
            s4n = false;
            sinemet = false;
            warfarin = false;
            dose1 = 0;
            dose2 = 0;
            dose3 = 0;
            dose4 = 0;
            dose5 = 0;
            dose6 = 0;
            dose7 = 0;
            dose8 = 0;
            description = "";
            route = "";
            drugCode = "";
            dir = "";
            // The state is reset to New, so IsActive and IsNew report true again.
            State = PrescriptionState.New;
            ONDays = 0;
            OFFDays = 0;
        }

        /// <summary>
        /// The defaults give a new, packed ("P"), printable prescription with no doses, and no
        /// substitution dates (EmptyDate).
        /// </summary>
        public Prescription()
        {
            // After construction foil is null. TotalDosage, AdminTime with doses and IsOnThisDay
            // all need Foil to be set before use.
            drugCode = "";
            dose1 = 0;
            dose2 = 0;
            dose3 = 0;
            dose4 = 0;
            dose5 = 0;
            dose6 = 0;
            dose7 = 0;
            dose8 = 0;
            altName = "";
            drugName = "";
            sameAs = "";
            // New rows are printable by default, and PrintInFoil and PrintInFrontLabel below both
            // start as true.
            PrintIt = 1;
            PrintInFoil = true;
            PrintInFrontLabel = true;
            OwnBagDose1 = 0;
            OwnBagDose2 = 0;
            OwnBagTimeslot1 = "";
            OwnBagTimeslot2 = "";
            State = PrescriptionState.New;
            dir = "";
            NoSubstitution = false;
            // These two are non-nullable, so the EmptyDate constant is used instead of null.
            // HasSubstitutionNotStartedYet compares against the substitution start date.
            DateCeaseCurrentDrug = Consts.EmptyDate;
            DateStartSubstituteDrug = Consts.EmptyDate;
            TemporarySubstitute = false;
            // New rows start as packed, so IsPacked is true and SortOrder gives 10 or 20.
            packType = "P";
            description = string.Empty;
            ONDays = 0;
            OFFDays = 0;
            Patches = false;
            ChangeEvery = 0;
            OnDose1 = false;
            OnDose2 = false;
            OnDose3 = false;
            OnDose4 = false;
            OnDose5 = false;
            OnDose6 = false;
            OnDose7 = false;
            OnDose8 = false;
            // Location and QtyPacked are not mapped. They get their starting values here and
            // nowhere else in this class.
            Location = string.Empty;
            QtyPacked = 0;
        }

        #region ActiveRecord Properties

        /// <summary>
        /// The key is Assigned, so the database does not generate it. SmartSave sets it from
        /// KeyKeeper before the first insert, and a row saved with Id 0 would use 0 as its key.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "presId")]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [JsonIgnore]
        [Property]
        public int Number
        {
            get { return number; }
            set { number = value; }
        }
        [Property(Length = 1)]
        public string PackType
        {
            get { return packType; }
            set { packType = value; }
        }
        public string zPackType
        {
            get
            {
                // The pack-type codes are P = Packed, U = Unpacked, W = PRN and X = Unpacked PRN.
                // Any other code shows blank, and the setter ignores text it does not know.
                if (packType == "P")
                    return "Packed";
                else if (packType == "U")
                    return "Unpacked";
                else if (packType == "W")
                    return "PRN";
                else if (packType == "X")
                    return "Unpacked PRN";
                // Null, empty and unknown codes all show as "".
                return "";
            }
            set
            {
                if (value == "Packed")
                    packType = "P";
                else if (value == "Unpacked")
                    packType = "U";
                else if (value == "PRN")
                    packType = "W";
                else if (value == "Unpacked PRN")
                    packType = "X";
            }
        }
        [Property(Length = 32)]
        public string DrugCode
        {
            get { return drugCode; }
            set { drugCode = value; }
        }

        [Property(Length = 250)]
        public string DrugName
        {
            get { return drugName; }
            set { drugName = value; }
        }
        [JsonIgnore]
        public string zDrugName
        {
            get
            {
                // For example, drugName "X" and altName "Y" give "X-Y", with each part passed
                // through ToZ. A null altName takes the first branch.
                if (String.IsNullOrEmpty(altName))
                {
                    return String.Format("{0}", drugName.ToZ());
                }
                else
                {
                    return String.Format("{0}-{1}", drugName.ToZ(), altName.ToZ());
                }
            }
        }

        [JsonIgnore]
        public string zDrugName2
        {
            get
            {
                if (string.IsNullOrEmpty(altName))
                {
                    return string.Format("{0}", drugName.ToZ());
                }
                // Uses the same rule, but with the generic name in brackets: "X (Y)".
                return string.Format("{0} ({1})", drugName.ToZ(), altName.ToZ());
            }
        }
        [JsonIgnore]
        public string zDrugName3
        {
            get
            {
                if (String.IsNullOrEmpty(altName))
                {
                    // Takes the name from PrintingDrugName, so a drug record with a printing name
                    // replaces drugName here.
                    return String.Format("{0}", PrintingDrugName().ToZ());
                }
                else
                {
                    return String.Format("{0}-{1}", PrintingDrugName().ToZ(), altName.ToZ());
                }
            }
        }
        [JsonIgnore]
        public string DrugNameWithCode
        {
            get
            {
                if (string.IsNullOrEmpty(drugCode))
                {
                    // With no drug code, the raw drugName is returned without ToZ. With a code,
                    // ToZ is applied to the whole formatted string.
                    return drugName;
                }
                return string.Format("{0} ({1})", drugName, drugCode).ToZ();
            }
        }

        [JsonIgnore]
        public string DrugNameWithCodeAndSymbol
        {
            get
            {
                string suffix = "";
                // A leading " * " marks prescriptions that are ceased or expired before today.
                if (this.hasExpiredOrCeasedToToday)
                {
                    suffix = " * ";
                }
                if (string.IsNullOrEmpty(drugCode))
                {
                    return suffix + drugName;
                }
                return suffix + string.Format("{0} ({1})", drugName, drugCode).ToZ();
            }
        }

        [JsonIgnore]
        public string GenericBeforeTradeName
        {
            get
            {
                // There is no empty check, so an empty altName gives a result that starts with
                // "-".
                return string.Format("{0}-{1}", altName, drugName).ToZ();

            }
        }
        [JsonIgnore]
        public string GenericFullName
        {
            get
            {
                // With no drug record, this falls back to the generic name, then the trade name.
                Drug d = Drug.FindByCodeCaching(drugCode);
                if (d == null)
                {
                    if (string.IsNullOrEmpty(altName))
                    {
                        return string.Format("{0}", drugName).ToZ();
                    }
                    return string.Format("{0}", altName).ToZ();
                }
                // A drug record, when found, supplies all three parts, and altName and drugName
                // are not used.
                return string.Format("{0} {1} {2}", d.Genname, d.Strength, d.Formulation).ToZ();
            }
        }

        [JsonIgnore]
        public string cuiDrugName
        {
            get
            {
                // altName must not be null here, or Length throws.
                if (altName.Length == 0)
                {
                    // An empty altName gives the trade name in upper case. Otherwise the result is
                    // the generic name in lower case, " - ", and the trade name in upper case.
                    return String.Format("{0}", drugName.ToUpper()).ToZ();
                }
                else
                {
                    return String.Format("{0} - {1}", altName.ToLower(), drugName.ToUpper()).ToZ();
                }
            }
        }
        [Property(Length = 250)]
        public string AltName
        {
            get { return altName; }
            set { altName = value; }
        }
        [Property(Length = 150)]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        [Property(Length = 100)]
        public string Warning
        {
            get { return warning; }
            set { warning = value; }
        }
        [Property(Length = 200)]
        public string Dir
        {
            get { return dir; }
            set { dir = value; }
        }

        [JsonIgnore]
        public bool IsEmptyDirection
        {
            get {
                // True for a null or empty dir. Whitespace alone counts as a direction.
                return string.IsNullOrEmpty(dir);
            }
        }
        [JsonIgnore]
        [Property(Length=255)]
        public string Prescriber
        {
            get { return prescriber; }
            set { prescriber = value; }
        }
        /// <summary>
        /// Loaded through the dirId column. CopyData and Clone copy the reference, so the original
        /// and the copy point at the same Direction object.
        /// </summary>
        [BelongsTo("dirId")]
        public Direction Direction
        {
            get { return direction; }
            set { direction = value; }
        }
        [Property]
        public double Dose1
        {
            get { return dose1; }
            set { dose1 = value; }
        }
        [Property]
        public double Dose2
        {
            get { return dose2; }
            set { dose2 = value; }
        }
        [Property]
        public double Dose3
        {
            get { return dose3; }
            set { dose3 = value; }
        }
        [Property]
        public double Dose4
        {
            get { return dose4; }
            set { dose4 = value; }
        }
        [Property]
        public double Dose5
        {
            get { return dose5; }
            set { dose5 = value; }
        }
        [Property]
        public double Dose6
        {
            get { return dose6; }
            set { dose6 = value; }
        }
        [Property]
        public double Dose7
        {
            get { return dose7; }
            set { dose7 = value; }
        }
        [Property]
        public double Dose8
        {
            get { return dose8; }
            set { dose8 = value; }
        }
        [Property(Length = 10)]
        public string Unit { get; set; }

        [Property]
        public double ShortCourseDose
        {
            get
            {
                // An unset short-course or Sinemet dose reads as 1.0, so CalculateDosage counts
                // one unit per slot.
                return (shortcourseDose.HasValue ? shortcourseDose.Value : 1.0);
            }
            // The setter always stores a value, so the 1.0 default applies only to rows that were
            // never set or were loaded as null.
            set { shortcourseDose = value; }
        }
        [Property]
        public double SinemetDose
        {
            get
            {
                return (sinemetDose.HasValue ? sinemetDose.Value : 1.0);
            }
            set { sinemetDose = value; }
        }

        [JsonIgnore]
        [BelongsTo("foilId")]
        public Foil Foil
        {
            get {
                return foil;
            }
            set {
                foil = value;
            }
        }
        [JsonIgnore]
        [Property]
        public int FoilNumber
        {
            get
            {
                return foilNumber;
            }
            set
            {
                foilNumber = value;
            }
        }
        [Property]
        public bool Mon
        {
            get
            {
                return mon;
            }
            set
            {
                mon = value;
            }
        }
        [Property]
        public bool Tue
        {
            get
            {
                return tue;
            }
            set
            {
                tue = value;
            }
        }
        [Property]
        public bool Wed
        {
            get
            {
                return wed;
            }
            set
            {
                wed = value;
            }
        }
        [Property]
        public bool Thur
        {
            get
            {
                return thur;
            }
            set
            {
                thur = value;
            }
        }
        [Property]
        public bool Fri
        {
            get
            {
                return fri;
            }
            set
            {
                fri = value;
            }
        }
        [Property]
        public bool Sat
        {
            get
            {
                return sat;
            }
            set
            {
                sat = value;
            }
        }
        [Property]
        public bool Sun
        {
            get
            {
                return sun;
            }
            set { sun = value; }
        }
        [Property]
        public bool Shortcourse
        {
            get
            {
                return shortcourse;
            }
            set { shortcourse = value; }
        }
        [Property]
        public bool Sinemet
        {
            get
            {
                return sinemet;
            }
            set { sinemet = value; }
        }
        [Property]
        public bool Warfarin
        {
            get
            {
                return warfarin;
            }
            set { warfarin = value; }
        }
        [Property]
        public bool Insulin
        {
            get
            {
                return insulin;
            }
            set { insulin = value; }
        }
        [Property]
        public bool S4N
        {
            get
            {
                return s4n;
            }
            set { s4n = value; }
        }
        [Property]
        public bool NoStartDate
        {
            get { return noStartDate; }
            set { noStartDate = value; }
        }
        [Property]
        public bool NoEndDate
        {
            get
            {
                // A real end date (later than EmptyDate) always wins over the stored flag. The
                // getter clears the flag, so reading this property can change state.
                if (stEndDate.HasValue && stEndDate.Value > Consts.EmptyDate)
                    noEndDate = false;
                // Apart from the clearing above, this returns the stored flag. StartMedication
                // sets it to true together with the 1899 sentinel end date.
                return noEndDate;
            }
            set { noEndDate = value; }
        }
        [Property]
        public string Freq
        {
            get
            {
                return freq;
            }
            set { freq = value; }
        }
        [Property("FREQ_X_DATE")]
        public int? FreqXDate
        { 
            get;
            set; 
        }
        [Property("FREQ_X_WEEK")]
        public int? FreqXWeek
        {
            get;
            set;
        }
        [Property(Length = 12)]
        public string Timeslot1
        {
            get { return timeslot1; }
            set { timeslot1 = value; }
        }
        [Property(Length = 12)]
        public string Timeslot2
        {
            get { return timeslot2; }
            set { timeslot2 = value; }
        }
        [Property(Length = 12)]
        public string Timeslot3
        {
            get { return timeslot3; }
            set { timeslot3 = value; }
        }
        [Property(Length = 12)]
        public string Timeslot4
        {
            get { return timeslot4; }
            set { timeslot4 = value; }
        }
        [Property(Length = 12)]
        public string Timeslot5
        {
            get { return timeslot5; }
            set { timeslot5 = value; }
        }
        [Property(Length = 12)]
        public string Timeslot6
        {
            get { return timeslot6; }
            set { timeslot6 = value; }
        }
        [Property(Length = 12)]
        public string Timeslot7
        {
            get { return timeslot7; }
            set { timeslot7 = value; }
        }
        [Property(Length = 12)]
        public string Timeslot8
        {
            get { return timeslot8; }
            set { timeslot8 = value; }
        }
        #region  Do Not Crush in Drug Database

        [Property]
        public Int16 DoNotCrush
        {
            get {
                // The drug table's value wins. The stored field is used only when the code is not
                // found there.
                Drug drug = Drug.FindByCodeCaching(drugCode);
                if (drug == null) return doNotCrush;
                // The setter stores a value in the field, but a read returns the drug table's
                // value whenever the code is found there.
                return drug.DoNotCrush;
            }
            set
            {
                doNotCrush = value;
            }
        }
        #endregion
        #region  Hidden Printing Prescriptions attribute
        [JsonIgnore]
        [Property]
        public Int16 PrintIt
        {
            get { return _printIt; }
            set { _printIt = value; }
        }
        #endregion
        
        // Prescription State Information
        [Property("PSTATE", Length = 1)]
        public string State { get; set; }
        #region Years.2010-2014 - SmartDispense
        [JsonIgnore]
        [Property("SUB_DRUG_CODE", Length = 20)]
        public string SubstituteCode{ get; set; }
        [JsonIgnore]
        [Property("SUB_TRADE_NAME", Length = 250)]
        public string SubstituteTradeName{ get; set; }
        [JsonIgnore]
        [Property("ORIGIN_DRUG_CODE", Length = 20)]
        public string OriginalCode{ get; set; }
        [JsonIgnore]
        [Property("ORIGIN_TRADE_NAME", Length = 250)]
        public string OriginalTradeName{ get; set; }
        [JsonIgnore]
        [Property("SUB_GEN_NAME", Length = 512)]
        public string SubstituteGenericName{ get; set; }

        [JsonIgnore]
        [Property("DATE_CEASE_CURR_DRUG")]
        public DateTime DateCeaseCurrentDrug { get; set; }

        [JsonIgnore]
        [Property("DATE_START_SUB_DRUG")]
        public DateTime DateStartSubstituteDrug { get; set; }

        [JsonIgnore]
        [Property("TEMP_SUB")]
        public bool TemporarySubstitute { get; set; }
        [JsonIgnore]
        [Property("LAST_UPDATE")]
        public DateTime? LastUpdate { get; set; }
        [JsonIgnore]
        [Property("ON_DAYS")]
        public int? ONDays { get; set; }
        [JsonIgnore]
        [Property("OFF_DAYS")]
        public int? OFFDays { get; set; }

        [JsonIgnore]
        [Property("INDICATION", Length = 250)]
        public string Indication { get; set; }
        #endregion
        #region Years 2014-2016

        [JsonIgnore]
        [Property("PATCHES")]
        public bool Patches { get; set; }
        [JsonIgnore]
        [Property("CHANGE_EVERY")]
        public int? ChangeEvery { get; set; }
        [JsonIgnore]
        [Property("ON_DOSE1")]
        public bool OnDose1 { get; set; }
        [JsonIgnore]
        [Property("ON_DOSE2")]
        public bool OnDose2 { get; set; }
        [JsonIgnore]
        [Property("ON_DOSE3")]
        public bool OnDose3 { get; set; }
        [JsonIgnore]
        [Property("ON_DOSE4")]
        public bool OnDose4 { get; set; }
        [JsonIgnore]
        [Property("ON_DOSE5")]
        public bool OnDose5 { get; set; }
        [JsonIgnore]
        [Property("ON_DOSE6")]
        public bool OnDose6 { get; set; }
        [JsonIgnore]
        [Property("ON_DOSE7")]
        public bool OnDose7 { get; set; }
        [JsonIgnore]
        [Property("ON_DOSE8")]
        public bool OnDose8 { get; set; }

        [Property("IN_STORE")]
        public bool HandPacked { get; set; }

        #endregion
        #region Years.2018-2019 - swapped balance

        [JsonIgnore]
        [Property("SWAPPED_BALANCE")]
        public double SwappedBalance { get; set; }

        #endregion

        #region Year.2019 - swapped prescription

        [JsonIgnore]
        [Property("SWAPPED")]
        public bool Swapped { get; set; }

        #endregion

        #region NRMC flag

        [JsonIgnore]
        [Property("NRMC_Script")]
        public bool NrmcScript { get; set; }

        #endregion

        #region Year.2020 external profile id mapping

        [JsonIgnore]
        [Property("EMMA_EXTERNAL_PROFILE_ID", Length = 50)]
        public string EmmaExternalProfileId { get; set; }

        #endregion

        #region Years.2010-2017

        
        [JsonIgnore]
        [Property("RowVersion", Update = false, Insert = false)]
        protected byte[] rowVersion { get; set; }
        /// <summary>
        /// The row version is read-only, because it is never inserted or updated. It is exposed as
        /// Base64 so it can travel as text.
        /// </summary>
        public string RowVersion
        {
            get
            {
                if (rowVersion != null)
                {
                    // Base64 turns the raw bytes into text. For example, a two-byte value always
                    // encodes to four characters.
                    return Convert.ToBase64String(rowVersion);
                }
                else
                {
                    return null;
                }
            }
        }

        [JsonIgnore]
        public bool IsActive
        {
            get
            {
                // A blank state counts as new and active.
                return String.IsNullOrEmpty(this.State) || this.State == PrescriptionState.New || this.State == PrescriptionState.Update;
            }
        }
        [JsonIgnore]
        public bool IsNew
        {
            get
            {
                // A blank state counts as new, which matches IsActive.
                return String.IsNullOrEmpty(this.State) || this.State == PrescriptionState.New;
            }
        }
        [JsonIgnore]
        public bool IsUpdated
        {
            get
            {
                // The empty check cannot change the result, because an empty string never equals
                // the Update code.
                return !string.IsNullOrEmpty(this.State) && this.State == PrescriptionState.Update;
            }
        }
        [JsonIgnore]
        public bool IsCeased 
        {
            get {
                // Ceased rows are treated as expired by the hasExpiredOrCeased methods and are
                // never reported as having a pending substitution.
                return !String.IsNullOrEmpty(this.State) && this.State == PrescriptionState.Ceased;
            }
        }
        #endregion
        #endregion
        #region ActiveRecord inherited methods


        public static Prescription FindById(int id)
        {
            // Goes through the ActiveRecord base finder for this type's primary key.
            return FindByPrimaryKey(typeof(Prescription), id) as Prescription;
        }

        public static Prescription FindByIdCaching(int id)
        {
            // Reads through the cache, which SmartSave refreshes after each save.
            return CacheManager.GetItem(new PrescriptionCacheItem(id));
        }

        public static Prescription GetById(int id) {
            var session = Utils.GetCurrentSession();
            // Queries through LINQ on the current session. FirstOrDefault returns null when no row
            // has this key.
            return session.Query<Prescription>()
                        .Where(x => x.Id == id).FirstOrDefault();
        }

        public static List<Prescription> FindByIds(List<int> ids)
        {
            var session = Utils.GetCurrentSession();
            // The list is turned into an IN clause, and ids that have no row are simply left out
            // of the result.
            return session.Query<Prescription>()
                        .Where(x => ids.Contains(x.Id)).ToList();
        }

        public static Prescription[] FindAll()
        {
            // Loads every prescription row into one array.
            return FindAll(typeof(Prescription)) as Prescription[];
        }

        public static void DeleteAll()
        {
            // Removes every prescription row through the ActiveRecord base.
            DeleteAll(typeof(Prescription));
        }

        #endregion
        #region Dose formatting

        // eg '0 000.50' --> '000½'  default rounding..
        public static String doseStr(double d, bool isTrifoldRound = false)
        {
            // Trifold rounding turns fractions into whole units before formatting. For example,
            // 2.5 goes to "2½" and comes back as 3. Quarters round up by 1 and three-quarters by
            // 2.
            if (isTrifoldRound)
                d = DoseStrToD(DoseStrFormat(d), isTrifoldRound);
            string s = DoseStrFormat(d);
            //remove on leading zero where it will be added again by Crystal to create correct spacing.
            if (((s.EndsWith("½")) ||
                 (s.EndsWith("¼")) ||
                 (s.EndsWith("¾")) ||
                 (s.EndsWith("⅓"))))
            {
                // Only one leading zero is removed. For example, "0½" becomes "½", while "10½"
                // keeps its "1" and stays as it is.
                if (s.StartsWith("0"))
                {
                    s = s.Substring(1);
                }
            }
            // Clear the zero
            if (s.Equals("0"))
            {
                s = "";
            }
            return s;
        }

        public static double DoseStrToD(string p, bool isTrifoldRound = false)
        {
            // Starts at 0, so empty or unparseable input always gives at least the value of any
            // fraction glyph already added.
            double r = 0.0;
            try
            {
                // Only one trailing glyph is read, and it is replaced by ".0" so the rest parses
                // as the whole part. For example, "2¾" gives 2 + 0.75. Unparseable text gives the
                // fraction part or 0, because the exception is swallowed. "⅓" is not read back.
                if (p.EndsWith("¼"))
                {
                    if (isTrifoldRound)
                        r += 1;
                    else
                        r += 0.25;
                    // Turning the glyph into ".0" keeps the whole part parseable. For example,
                    // "3½" becomes "3.0", which parses to 3, and then 0.5 is added.
                    p = p.Replace("¼", ".0");
                }
                else if (p.EndsWith("½"))
                {
                    if (isTrifoldRound)
                        r += 1;
                    else
                        r += 0.50;
                    p = p.Replace("½", ".0");
                }
                else if (p.EndsWith("¾"))
                {
                    if (isTrifoldRound)
                        r += 2;
                    else
                        r += 0.75;
                    p = p.Replace("¾", ".0");
                }

                // A glyph alone, such as "½", becomes ".0", which parses as 0, so the result is
                // 0.5, or 1 with trifold rounding.
                r += Convert.ToDouble(p);
            }
            catch{}

            return r;
        }

        private static string DoseStrFormat(double d)
        {
            // Only .00, .5/.50, .25, .75 and .33 become glyphs. Any other fraction keeps its
            // decimal digits.
            string s = Utils.ToZ(d);
            // The pattern is anchored to the end of the string, so only the final decimal part is
            // tested. Any text that fails the test is returned exactly as ToZ produced it.
            if (!System.Text.RegularExpressions.Regex.IsMatch(s, @"\.(00|50?|25|75|33)$")) return s;
            // ".50" is replaced before ".5", so "2.50" becomes "2½" and not "2½0". ".00" is
            // removed completely, so "3.00" becomes "3".
            return s
                .Replace(".00", "")
                .Replace(".50", "½")
                .Replace(".5", "½")
                .Replace(".25", "¼")
                .Replace(".75", "¾")
                .Replace(".33", "⅓");
        }

        #endregion

        #region Pharmacy Decision - Use Description vs GenericName

        [JsonIgnore]
        public string ShortDrugName
        {
            get
            {
                // altName must not be null, because Length is read without a null check. An empty
                // generic name falls back to the trade name.
                if (altName.Length == 0)
                    return drugName;
                return altName;
                
            }
        }
        #endregion

        /// <summary>
        /// for PRN, U.. the synonym is 'issueqty'
        /// </summary>
        public double QtyPack { get; set; }
        /// <summary>
        /// QtyChanged and ManuallyPack are unmapped flags that Clone does not copy. They are set by
        /// callers outside this class.
        /// </summary>
        public bool QtyChanged { get; set; }
        public bool ManuallyPack { get; set; }

        [JsonIgnore]
        public string Dose1z
        {
            get
            {
                // Uses default rounding, so a dose of 0 formats as "" and then gets no unit.
                string d = doseStr(dose1);
                // Unpacked items get the unit appended. For example, dose 2 with unit "mL" gives
                // "2 mL". Blank doses stay blank.
                if (IsUnpacked)
                {
                    if (!String.IsNullOrWhiteSpace(d))
                    {
                        d = string.Format("{0} {1}", d, Unit);
                    }
                }
                return d;
            }
        }
        [JsonIgnore]
        public string Dose2z
        {
            get
            {
                // Follows the same rule as Dose1z for slot 2. Dose3z to Dose8z repeat it for their
                // own slots.
                string d = doseStr(dose2);
                if (IsUnpacked)
                {
                    if (!String.IsNullOrWhiteSpace(d))
                    {
                        d = string.Format("{0} {1}", d, Unit);
                    }
                }
                return d;
            }
        }
        [JsonIgnore]
        public string Dose3z
        {
            get
            {
                string d =doseStr(dose3);
                if (IsUnpacked)
                {
                    if (!String.IsNullOrWhiteSpace(d))
                    {
                        d = string.Format("{0} {1}", d, Unit);
                    }
                }
                return d;
            }
        }
        [JsonIgnore]
        public string Dose4z
        {
            get
            {
                string d = doseStr(dose4);
                if (IsUnpacked)
                {
                    if (!String.IsNullOrWhiteSpace(d))
                    {
                        d = string.Format("{0} {1}", d, Unit);
                    }
                }
                return d;
            }
        }
        [JsonIgnore]
        public string Dose5z
        {
            get
            {
                string d = doseStr(dose5);
                if (IsUnpacked)
                {
                    if (!String.IsNullOrWhiteSpace(d))
                    {
                        d = string.Format("{0} {1}", d, Unit);
                    }
                }
                return d;
            }
        }
        [JsonIgnore]
        public string Dose6z
        {
            get
            {
                string d = doseStr(dose6);
                if (IsUnpacked)
                {
                    if (!String.IsNullOrWhiteSpace(d))
                    {
                        d = string.Format("{0} {1}", d, Unit);
                    }
                }
                return d;
            }
        }
        [JsonIgnore]
        public string Dose7z
        {
            get
            {
                string d =doseStr(dose7);
                if (IsUnpacked)
                {
                    if (!String.IsNullOrWhiteSpace(d))
                    {
                        d = string.Format("{0} {1}", d, Unit);
                    }
                }
                return d;
            }
        }
        [JsonIgnore]
        public string Dose8z
        {
            get
            {
                string d = doseStr(dose8);
                if (IsUnpacked)
                {
                    if (!String.IsNullOrWhiteSpace(d))
                    {
                        d = string.Format("{0} {1}", d, Unit);
                    }
                }
                return d;
            }
        }


        [JsonIgnore]
        public string Appearance
        {
            get {

                // Gives the description with its outer whitespace removed. LogEntry uses this
                // value.
                if (!string.IsNullOrEmpty(description))
                    return description.Trim();
                return string.Empty;
            }
        }

        [JsonIgnore]
        public string Appearance1
        {
            get
            {
                string sDesc = string.IsNullOrEmpty(description) ? string.Empty : description;

                // The description is split at 20 characters: the first 20 go to line 1 and the
                // rest to line 2.
                if (sDesc.Length >= MAX_APPEARANCE_LEN)
                {
                    // For example, a 25-character description gives characters 0–19 here and the
                    // last 5 in Appearance2. A description of exactly 20 gives all 20 here and ""
                    // there.
                    return sDesc.Substring(0, MAX_APPEARANCE_LEN);
                }
                else
                {
                    return sDesc;
                }
            }
        }
        
        [JsonIgnore]
        public string Appearance2
        {
            get
            {
                string sDesc = string.IsNullOrEmpty(description) ? string.Empty : description;

                if (sDesc.Length >= MAX_APPEARANCE_LEN)
                {
                    // Uses the same test as Appearance1, so a description of exactly 20 characters
                    // leaves this line empty.
                    return sDesc.Substring(MAX_APPEARANCE_LEN);
                }
                else
                {
                    return "";
                }
            }
        }


        /// <summary>
        /// For specifying a time to administer in a day when frequency is at a specific time
        /// </summary>
        [JsonIgnore]
        public Int32 SpecificDoseTime
        {
            // Not mapped. The value is carried between objects by Clone and CopyData.
            get
            {
                return specificDoseTime;
            }
            set
            {
                specificDoseTime = value;
            }
        }


        #region Prescription Specific Days of the Week (Only)
        
        [JsonIgnore]
        public string zSun {
            get {
                // Each of these seven getters turns one weekday flag into "Y" or "N", whatever the
                // frequency.
                if (sun) { return "Y"; }
                return "N";
            }
        }
        [JsonIgnore]
        public string zMon {
            get {
                if (mon) { return "Y"; }
                return "N";
            }
        }
        [JsonIgnore]
        public string zTue {
            get {
                if (tue) { return "Y"; }
                return "N";
            }
        }
        [JsonIgnore]
        public string zWed {
            get {
                if (wed) { return "Y"; }
                return "N";
            }
        }
        [JsonIgnore]
        public string zThur {
            get {
                if (thur) { return "Y"; }
                return "N";
            }
        }
        [JsonIgnore]
        public string zFri {
            get {
                if (fri) { return "Y"; }
                return "N";
            }
        }
        [JsonIgnore]
        public string zSat {
            get {
                if (sat) { return "Y"; }
                return "N";
            }
        }

        [JsonIgnore]
        public string DrugScannedSameGenericAsThePackedOne { get; set; }

        #endregion
        public string GetFrequencyMarker(double dose)
        {
            // Parses the current frequency. For example, ALT_DAY with a dose of 1 gives "*", and
            // DAILY with the same dose gives "".
            AdminFrequency.Frequency previousfreq = AdminFrequency.GetFrequency(freq);
             

            // A "*" marks a nonzero dose given on a non-daily frequency.
            if (previousfreq == AdminFrequency.Frequency.NA || previousfreq == AdminFrequency.Frequency.DAILY || previousfreq == AdminFrequency.Frequency.NOT_SET || dose==0)
                return "";
            else
                return "*";
        }

        /// <summary>
        /// This builds a dotted week strip. CalculateNumberOfDayUseDrugInWeek splits it on '.', so
        /// the '.' separators and the "_" filler must stay as they are.
        /// </summary>
        public string WeekdaysDescription(DateTime? packStartDate)
        {
            StringBuilder sb = new StringBuilder();
            // With no course start or no pack start there is no anchor for the pattern, so the
            // description is empty.
            if (ShortcourseStart == null || packStartDate == null)
            {
                return sb.ToString();
            }

            #region Original generate 

            // SET_DAYS prints all seven slots from Monday to Sunday, with "_." for days not taken.
            // For example, Mon and Wed only gives "M._.W._._._._.".
            if (AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.SET_DAYS)
            {
                // Every slot, whether taken or not, ends in ".", which is what the dot split in
                // CalculateNumberOfDayUseDrugInWeek counts on.
                sb.Append(mon ? "M." : "_.");
                sb.Append(tue ? "T." : "_.");
                sb.Append(wed ? "W." : "_.");
                sb.Append(thur ? "Th." : "_.");
                sb.Append(fri ? "F." : "_.");
                sb.Append(sat ? "Sa." : "_.");
                sb.Append(sun ? "Su." : "_.");
            }
            else
            {
                List<WeekdaySwitch> ws = new List<WeekdaySwitch>();
                for (int i = 0; i < 7; i++)
                {
                    // This choice does not depend on i, so every switch in the loop gets the same
                    // interval value.
                    int? FreqX = (AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.EVERY_X_WEEKS)?FreqXWeek: FreqXDate;
                    // Each of the 7 days from the pack start gets its own switch relative to the
                    // course start. EVERY_X_WEEKS passes FreqXWeek and every other frequency
                    // passes FreqXDate.
                    WeekdaySwitch w = new WeekdaySwitch(packStartDate.Value.Date.AddDays(i), ShortcourseStart.Value, AdminFrequency.GetFrequency(freq),  FreqX);
                    if (AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.ON_AND_OFF_DAYS)
                    {
                        // Only ON_AND_OFF_DAYS needs the on/off counts on each switch. A null
                        // count is passed as 0.
                        w.ONDays = ONDays.HasValue ? ONDays.Value : 0;
                        w.OFFDays = OFFDays.HasValue ? OFFDays.Value : 0;
                    }
                    ws.Add(w);
                }
                // Switches are sorted, so the label order follows WeekdaySwitch's own comparison,
                // not the order in which the dates were added.
                ws.Sort();
                foreach (WeekdaySwitch ww in ws)
                {
                    sb.Append(ww.Label);
                }
            }
            #endregion

            // Trim removes only whitespace. A trailing "." stays and splits into an empty segment,
            // which the day count skips.
            return sb.ToString().Trim();

        }

        public string GetSpecificDaysDescription()
        {
            // Only SET_DAYS produces text. Every other frequency returns "".
            StringBuilder sb = new StringBuilder();

            if (AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.SET_DAYS)
            {
                // All seven days show as "Everyday". Otherwise the days are listed Mon to Sun,
                // separated by commas.
                if (mon && tue && wed && thur && fri && sat && sun)
                {
                    sb.Append("Everyday");
                }
                else
                {
                    if (mon) sb.Append("Mon,");
                    if (tue) sb.Append("Tue,");
                    if (wed) sb.Append("Wed,");
                    if (thur) sb.Append("Thur,");
                    if (fri) sb.Append("Fri,");
                    if (sat) sb.Append("Sat,");
                    if (sun) sb.Append("Sun,");
                }
            }

            // Removes the last comma. For example, Mon and Wed give "Mon,Wed", and no days give
            // "".
            return sb.ToString().TrimEnd(new char[]{','}).Trim();
        }
        #region Class Methods


        public static Prescription[] FoilPrescriptions(int foilId)
        {
            // Filters on the foil's Id through the "Foil.Id" property path.
            return FindAllByProperty(typeof(Prescription), "Foil.Id", foilId) as Prescription[];
        }

        public static DataTable FindOutdatePrescriptions() //ok
        {
            DataTable dataTable = new DataTable();
            // This selects prescriptions whose drug code no longer exists in the drug table (count
            // = 0).
            string sqlPres = @"select fac.facid, fac.name, pre.presid as PreId, pat.firstname as FirstName, pat.lastname as LastName, pre.drugcode as DrugCode,
pre.drugname as DrugTradeName, pre.altname as DrugGenName, pat.fac_patid as FacId from prescription pre
join foil f on pre.foilid = f.foilid
join patient pat on f.patid = pat.patid
join facility fac on pat.fac_patid = fac.facid
left join drug on drug.code = pre.drugcode where (select count(*) from drug where drug.code = pre.drugcode) = 0";

            ISessionFactoryHolder sessionHolder = ActiveRecordMediator.GetSessionFactoryHolder();
            // The type passed to CreateSession picks which session factory the holder uses. The
            // command then runs on that session's connection.
            NHibernate.ISession session = sessionHolder.CreateSession(typeof(PrescriptionData));
            try
            {
                System.Data.IDbCommand cmd = session.Connection.CreateCommand();
                cmd.CommandText = sqlPres;
                IDataReader reader = cmd.ExecuteReader();
                // FullName and FacilityName are added after loading, because they are built from
                // columns the query already returned.
                dataTable.Load(reader, LoadOption.Upsert);
                dataTable.Columns.Add("FullName");
                dataTable.Columns.Add("FacilityName");
                foreach (DataRow row in dataTable.Rows)
                {
                    // The two added columns are filled row by row from values the query already
                    // returned.
                    row["FullName"] = string.Format("{0} {1}", Utils.ToZ(row, "FirstName"), Utils.ToZ(row, "LastName"));
                    row["FacilityName"] = Utils.ToZ(row, "name");
                }
            }
            finally
            {
                // The session is taken from the holder and always handed back, even when the query
                // throws.
                sessionHolder.ReleaseSession(session);
            }
            return dataTable; 
        }

        //ok
        public static IList<PrescriptionData> FindNewlyImportedPrescriptions()
        {
            IList<PrescriptionData> result = null;
            // Each alias must match a PrescriptionData property name for AliasToBean to fill it.
            // The paths through Foil.Patient.Facility are implicit joins, so they need a patient
            // and a facility for each row.
            string sqlHql = @"select pre.Id as PreId, pre.Foil.Patient.Firstname as FirstName, pre.Foil.Patient.Lastname as LastName, pre.Foil.Patient.Dob as Dob,
                pre.DrugCode as DrugCode, pre.DrugName as DrugTradeName, pre.AltName as DrugGenName, pre.Foil.Id as FoilId, pre.Foil.Patient.Id as PatId,
                pre.LastUpdate as LastUpdate, pre.Foil.Patient.Facility.Name as FacName, pre.Foil.Patient.Facility.Id as FacId
                from Prescription pre where pre.Foil.FoilType = :type";
            ISessionFactoryHolder sessionHolder = ActiveRecordMediator.GetSessionFactoryHolder();
            NHibernate.ISession session = sessionHolder.CreateSession(typeof(PrescriptionData));
            try
            {
                // The foil type is bound as a parameter, so only foils whose type equals
                // FoilTypes.NewlyImported are searched.
                result = session.CreateQuery(sqlHql).SetString("type", FoilTypes.NewlyImported).SetResultTransformer(NHibernate.Transform.Transformers.AliasToBean<PrescriptionData>()).List<PrescriptionData>();
            }
            finally
            {
                sessionHolder.ReleaseSession(session);
            }
            return result;
        }

        //ok
        public static IList<string> FindDrugCodesByPatientId(int patientId)
        {
            IList<string> drugCodes = null;
            // The query has no distinct, so a drug that appears on two of the patient's foils is
            // listed twice.
            string sqlHql = @"select pre.DrugCode as DrugCode
                            from Prescription pre where pre.Foil.Patient.Id = :patientId";
            ISessionFactoryHolder sessionHolder = ActiveRecordMediator.GetSessionFactoryHolder();
            NHibernate.ISession session = sessionHolder.CreateSession(typeof(string));
            try
            {
                drugCodes = session.CreateQuery(sqlHql).SetInt32("patientId", patientId).List<string>();
            }
            finally
            {
                sessionHolder.ReleaseSession(session);
            }
            return drugCodes;
        }

        //ok
        public static IList<string> FindConfirmedDrugCodesByPatientId(int patientId)
        {
            IList<string> drugCodes = null;
            // Foils of type 'I' and untyped foils are handled differently: rows on 'I' foils are
            // left out, and rows on untyped foils are kept.
            string sqlHql = @"select pre.DrugCode as DrugCode
                            from Prescription pre where (pre.Foil.FoilType <> 'I' or pre.Foil.FoilType is null)  and pre.Foil.Patient.Id = :patientId";
            ISessionFactoryHolder sessionHolder = ActiveRecordMediator.GetSessionFactoryHolder();
            NHibernate.ISession session = sessionHolder.CreateSession(typeof(string));
            try
            {
                // Returns codes in whatever order the database gives. Duplicates are kept here
                // too.
                drugCodes = session.CreateQuery(sqlHql).SetInt32("patientId", patientId).List<string>();
            }
            finally
            {
                sessionHolder.ReleaseSession(session);
            }
            return drugCodes;
        }

        public static Prescription[] FindByDrugCode(string drugCode)
        {
            // Matches the drug code exactly and returns every row, across all patients, that uses
            // it.
            return FindAllByProperty(typeof(Prescription), "DrugCode", drugCode) as Prescription[];
        }

        /// <summary>
        /// This copies the clinical fields from `_p` into `p`. Key, foil, patient, substitution,
        /// notes and fonts keep their values in `p`.
        /// </summary>
        public static void CopyData(Prescription _p, ref Prescription p)
        {
            // Route, Unit, the ON/OFF day counts, FreqXDate and FreqXWeek are not copied, so p
            // keeps its own values for these even when freq changes.
            p.number = _p.number;
            p.packType = _p.packType;
            p.drugCode = _p.drugCode;
            p.drugName = _p.drugName;
            p.altName = _p.altName;
            p.description = _p.description;
            p.warning = _p.warning;
            p.dir = _p.dir;
            p.direction = _p.direction;
            p.dose1 = _p.dose1;
            p.dose2 = _p.dose2;
            p.dose3 = _p.dose3;
            p.dose4 = _p.dose4;
            p.dose5 = _p.dose5;
            p.dose6 = _p.dose6;
            p.dose7 = _p.dose7;
            p.dose8 = _p.dose8;
            p.mon = _p.mon;
            p.tue = _p.tue;
            p.wed = _p.wed;
            p.thur = _p.thur;
            p.fri = _p.fri;
            p.sat = _p.sat;
            p.sun = _p.sun;
            p.specificDoseTime = _p.specificDoseTime;
            p.shortcourse = _p.shortcourse;
            p.sinemet = _p.sinemet;
            p.warfarin = _p.warfarin;
            p.insulin = _p.insulin;
            p.s4n = _p.s4n;
            p.timeslot1 = _p.timeslot1;
            p.timeslot2 = _p.timeslot2;
            p.timeslot3 = _p.timeslot3;
            p.timeslot4 = _p.timeslot4;
            p.timeslot5 = _p.timeslot5;
            p.timeslot6 = _p.timeslot6;
            p.timeslot7 = _p.timeslot7;
            p.timeslot8 = _p.timeslot8;
            // The raw date fields are copied, so the stored time of day carries over unchanged.
            p.stStartDate = _p.stStartDate;
            p.stEndDate = _p.stEndDate;
            p.freq = _p.freq;
            p.noEndDate = _p.noEndDate;
            p.noStartDate = _p.noStartDate;
            p.shortcourseDose = _p.shortcourseDose;
            p.sinemetDose = _p.sinemetDose;
            p.S8Drug = _p.S8Drug;
            p.SameAs = _p.SameAs;
            p.Cytotoxic = _p.Cytotoxic;
            // The state is copied too, so a ceased source makes p ceased.
            p.State = _p.State;
            p.HandPacked = _p.HandPacked;
        }

        public static Prescription FindByPatientIdAndDrugCode(int patId, string drugCode, Foil f = null)
        {
            // The patient is loaded before the branch, but it is used only when no foil is given.
            Patient p = Patient.FindByIdCaching(patId);

            // When a foil is given, only that foil is searched. Otherwise every foil of the
            // patient is searched. In both cases the first drug code match is returned.
            if (f != null)
            {
                foreach (Prescription pp in f.Prescriptions)
                {
                    // Codes are compared with ordinal ==, so a difference in letter case means no
                    // match.
                    if (pp.drugCode == drugCode)
                        return pp;
                }
            }
            else
            {
                // With no foil given, patId must match a patient, because p.Foils is read without
                // a null check.
                foreach (Foil ff in p.Foils)
                {
                    foreach (Prescription pp in ff.Prescriptions)
                    {
                        if (pp.drugCode == drugCode)
                            return pp;
                    }
                }
            }

            return null;
        }
        [JsonIgnore]
        private string zKey {
            get {
                string state = "";
                string packed = "";
                // Any state other than Ceased, including blank, sorts in the active group.
                if (State == PrescriptionState.Ceased)
                    state = "2";
                else
                    state = "1";
                if (IsPacked)
                    packed = "1";
                else
                    packed = "2";
                // The sort key puts active before ceased ("1" before "2"), then packed before
                // others, then drug name. For example, "11Aspirin" sorts before "21Aspirin".
                return String.Format("{0}{1}{2}", state, packed, this.drugName);
            }
        }
        public int CompareTo(object obj)
        {
            if (obj is Prescription)
            {
                Prescription p = (Prescription)obj;
                // Uses string.CompareTo, which compares with the current culture and not
                // ordinally.
                return this.zKey.CompareTo(p.zKey);
            }
            else
            {
                // A non-Prescription compares as equal.
                return 0;
            }
        }
        /// <summary>
        /// SetDose1ByTimeslot to SetDose4ByTimeslot cover slots 1–4 only. No such setter exists for
        /// slots 5–8.
        /// </summary>
        public void SetDose1ByTimeslot(string timeslot)
        {
            if (timeslot != "" && timeslot != "N/A")
            {
                // Shortcourse/Sinemet use their own dose only when a value is stored. Otherwise
                // any named slot gets 1. A blank or "N/A" slot gets 0. Null does not match "", so
                // a null slot is treated as named.
                if (Shortcourse && shortcourseDose.HasValue)
                    dose1 = shortcourseDose.Value;
                else if (Sinemet && sinemetDose.HasValue)
                    dose1 = sinemetDose.Value;
                else
                    dose1 = 1;
            }
            else
                dose1 = 0;
        }
        public void SetDose2ByTimeslot(string timeslot)
        {
            // Follows the same rule for slot 2. For example, Shortcourse with a stored dose of 2
            // and slot "08:00" sets dose2 to 2.
            if (timeslot != "" && timeslot != "N/A")
            {
                if (Shortcourse && shortcourseDose.HasValue)
                    dose2 = shortcourseDose.Value;
                else if (Sinemet && sinemetDose.HasValue)
                    dose2 = sinemetDose.Value;
                else
                    dose2 = 1;
            }
            else
                dose2 = 0;
        }
        public void SetDose3ByTimeslot(string timeslot)
        {
            if (timeslot != "" && timeslot != "N/A")
            {
                if (Shortcourse && shortcourseDose.HasValue)
                    dose3 = shortcourseDose.Value;
                else if (Sinemet && sinemetDose.HasValue)
                    dose3 = sinemetDose.Value;
                else
                    dose3 = 1;
            }
            else
                dose3 = 0;
        }
        public void SetDose4ByTimeslot(string timeslot)
        {
            if (timeslot != "" && timeslot != "N/A")
            {
                if (Shortcourse && shortcourseDose.HasValue)
                    dose4 = shortcourseDose.Value;
                else if (Sinemet && sinemetDose.HasValue)
                    dose4 = sinemetDose.Value;
                else
                    dose4 = 1;
            }
            else
                dose4 = 0;
        }

        [JsonIgnore]
        public string LogEntry
        {
            get
            {
                try
                {
                    // Any null name or direction throws, and the exception turns into an empty
                    // entry.
                    return string.Format("{3} - {0} ({1}) {2}, {4}", altName.Trim(), drugName.Trim(), Appearance.Trim(), zPackType, dir.Trim());
                }
                catch {
                    return "";
                }
            }
        }

        public bool IsStartDateAfterPrintDate(DateTime printDate)
        {
            // Starts as false, so unset and N/A frequencies never report a later start.
            bool ret = false;
            AdminFrequency.Frequency ffreq = AdminFrequency.GetFrequency(freq);
            if (ffreq == AdminFrequency.Frequency.NOT_SET || ffreq == AdminFrequency.Frequency.NA)
                return ret;

            if (stStartDate.HasValue )
            {
                // Uses the raw start with its time of day. For example, a start at 14:00 on the
                // print day counts as later than a print time of 09:00 that day.
                if (stStartDate.Value.Year > Consts.NULL_YEAR && stStartDate > printDate)
                    ret = true;
            }

            return ret;
        }

        /// <summary>
        /// A day is a pack day only when the weekday (for SET_DAYS), the frequency/date window and
        /// the patient's packing suspension all allow it.
        /// </summary>
        public bool IsOnThisDay(DateTime day)
        {
            bool ret = true;
            // Only SET_DAYS looks at the weekday flags. For every other frequency the weekday has
            // no effect and the date pattern alone decides.
            if (Frequency == AdminFrequency.Frequency.SET_DAYS)
            {
                if (day.DayOfWeek == DayOfWeek.Monday)
                    ret = mon;
                else if (day.DayOfWeek == DayOfWeek.Tuesday)
                    ret = tue;
                else if (day.DayOfWeek == DayOfWeek.Wednesday)
                    ret = wed;
                else if (day.DayOfWeek == DayOfWeek.Thursday)
                    ret = thur;
                else if (day.DayOfWeek == DayOfWeek.Friday)
                    ret = fri;
                else if (day.DayOfWeek == DayOfWeek.Saturday)
                    ret = sat;
                else if (day.DayOfWeek == DayOfWeek.Sunday)
                    ret = sun;
            }
            // The date window and frequency are checked only when the weekday check passed. Both
            // must allow the day.
            if (ret)
            {
                ret = IsToAdministerThisDay(day);
            }
            // The suspension range is compared at midnight, so a suspension that ends on a given
            // day still covers that whole day.
            day = day.ToStartOfDay();
            bool suspend = false;
            // The dates need a year above 1900 to count as set. The range is inclusive at both
            // ends. This line needs `foil` and `foil.Patient` to be non-null.
            if (foil.Patient.SuspendPackingFromDate.Year > Consts.NULL_YEAR)
            {
                if (foil.Patient.SuspendPackingToDate.Year > Consts.NULL_YEAR &&
                    foil.Patient.SuspendPackingFromDate <= day && day <= foil.Patient.SuspendPackingToDate)
                {
                    suspend = true;
                }
            }
            // A day must pass the weekday check, the date check and the suspension check.
            return ret && (!suspend);
        }


        [JsonIgnore] 
        public AdminFrequency.Frequency Frequency
        {
            get
            {
                // Each read parses freq again, so a change to freq takes effect at once.
                return AdminFrequency.GetFrequency(freq);
            }
        }
        
        public bool IsDailyMedication
        {
            get
            {
                // Covers the same three frequencies as IsPackedDaily and as the early return in
                // hasExpiredOrCeasedInPartWeek.
                return (Frequency == AdminFrequency.Frequency.NOT_SET ||
                AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.DAILY ||
                AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.NA);
            }
        }

        public bool IsSpecificDayMedication
        {
            get
            {
                // True for every parsed frequency other than NOT_SET, DAILY and NA, including
                // SET_DAYS.
                return !IsDailyMedication;
            }
        }

        /// <summary>
        /// This decides whether the frequency and the start/end window put a dose on `day`. Weekday
        /// flags and packing suspension are handled by the caller, IsOnThisDay.
        /// </summary>
        private bool IsToAdministerThisDay(DateTime day) //ok
        {
            bool ret = true;

            day = day.ToStartOfDay();
            AdminFrequency.Frequency ffreq = AdminFrequency.GetFrequency(freq);
            // No frequency, or N/A, means the drug is given daily with no date window applied
            // here.
            if (ffreq == AdminFrequency.Frequency.NOT_SET || ffreq == AdminFrequency.Frequency.NA)
                return ret;

            // If the frequency needs a start date and none is set, every day counts as a dose day
            // rather than none.
            if (!stStartDate.HasValue)
            {
                return ret;
            }
            // Days before the course start are never dose days, whatever the frequency.
            if (day < stStartDate.Value.ToStartOfDay()) return false;
            if (stEndDate.HasValue)
            {
                // A year of 1900 or less is treated as "no end date", for example the 1899-12-31
                // value that StartMedication writes.
                if (stEndDate.Value.Year > Consts.NULL_YEAR)
                {
                    // `day` is at midnight and the stored end date is not, so the end day itself
                    // still counts as a dose day.
                    if (day > stEndDate.Value)
                        return false;
                }
            }
            // Both sides are cut to midnight so that `Days` is a whole day count, whatever time of
            // day was stored in the start date.
            TimeSpan difftime = day.ToStartOfDay() - stStartDate.Value.ToStartOfDay();
            // This is a whole-month difference that ignores the day of the month. For example, Jan
            // 31 to Feb 1 counts as 1. The monthly branches below also require the same day number
            // as the start, so a start on the 31st never matches in a month with fewer days.
            int monthdifftime = ((day.Year - stStartDate.Value.Year) * 12 + (day.Month - stStartDate.Value.Month));
            if (ffreq == AdminFrequency.Frequency.DAILY)
            {
                ret = true;
            }
            else if (ffreq == AdminFrequency.Frequency.ALT_DAY)
            {
                // Day offsets count from the start of the short course, so the start day itself is
                // always a dose day (offset 0). For example, with a start on the 1st, ALT_DAY
                // gives doses on the 1st, 3rd and 5th.
                ret = (difftime.Days % 2 == 0);
            }
            else if (ffreq == AdminFrequency.Frequency.EVERY_3RD_DAY)
            {
                ret = (difftime.Days % 3 == 0);
            }
            else if (ffreq == AdminFrequency.Frequency.ON_AND_OFF_DAYS)
            {
                int on = ONDays.HasValue ? ONDays.Value : 0;
                int off = OFFDays.HasValue ? OFFDays.Value : 0;
                // An on+off cycle of 0 would be a divide by zero in the modulo below, so that case
                // gives no dose days.
                if (on + off == 0)
                    ret = false;
                else
                    ret = ((difftime.Days % (on + off)) < on);
            }
            else if (ffreq == AdminFrequency.Frequency.FORTNIGHTLY)
            {
                // For example, a start on the 1st gives doses on the 1st, 15th and 29th.
                ret = (difftime.Days % 14 == 0);
            }
            else if (ffreq == AdminFrequency.Frequency.BI_MONTHLY)
            {
                // BI_MONTHLY here means every second month on the same day of the month as the
                // start: monthdifftime 0, 2, 4 and so on.
                ret = (monthdifftime % 2 == 0 && day.Day == stStartDate.Value.Day);
            }
            else if (ffreq == AdminFrequency.Frequency.HALF_YEARLY)
            {
                ret = (monthdifftime % 6 == 0 && day.Day == stStartDate.Value.Day);
            }
            else if (ffreq == AdminFrequency.Frequency.MONTHLY)
            {
                // MONTHLY checks only the day number, so every month counts from the start month
                // onward.
                ret = (day.Day == stStartDate.Value.Day);
            }
            else if (ffreq == AdminFrequency.Frequency.QUARTERLY)
            {
                ret = (monthdifftime % 3 == 0 && day.Day == stStartDate.Value.Day);
            }
            else if (ffreq == AdminFrequency.Frequency.FOUR_MONTHLY)
            {
                ret = (monthdifftime % 4 == 0 && day.Day == stStartDate.Value.Day);
            }
            else if (ffreq == AdminFrequency.Frequency.FIVE_MONTHLY)
            {
                ret = (monthdifftime % 5 == 0 && day.Day == stStartDate.Value.Day);
            }
            else if (ffreq == AdminFrequency.Frequency.YEARLY)
            {
                ret = (monthdifftime % 12 == 0 && day.Day == stStartDate.Value.Day);
            }
            else if (ffreq == AdminFrequency.Frequency.SET_DAYS)
            {
                // no op - set above before this point.
                ret = true;
            }
            else if (ffreq == AdminFrequency.Frequency.EVERY_28_DAYS)
            {
                // EVERY_28_DAYS, EVERY_21_DAYS and EVERY_8_WEEKS are fixed day cycles counted from
                // the start, like FORTNIGHTLY.
                ret = (difftime.Days % 28 == 0);
            }
            else if (ffreq == AdminFrequency.Frequency.EVERY_21_DAYS)
            {
                ret = (difftime.Days % 21 == 0);
            }
            else if (ffreq == AdminFrequency.Frequency.EVERY_8_WEEKS)
            {
                ret = (difftime.Days % 56 == 0);
            }
            else if (ffreq == AdminFrequency.Frequency.EVERY_X_DAYS)
            {
                if (FreqXDate.HasValue) 
                    ret = (difftime.Days % FreqXDate == 0);
                else
                    ret = difftime.Days % 1 == 0;
            }
            else if (ffreq == AdminFrequency.Frequency.EVERY_X_WEEKS)
            {
                if (FreqXWeek.HasValue)
                    ret = (difftime.Days % (7 * FreqXWeek) == 0);
                else
                    ret = difftime.Days % 1 == 0;
            }
            // A frequency that matches none of the branches keeps ret true, so it counts every day
            // from the start.
            return ret;
        }

        public bool NeedFirstFoil(bool onlyImportDrugWithDosage)
        {
            if (onlyImportDrugWithDosage)
            {
                // A slot counts only when its timeslot text parses to a number greater than 0.
                // Without the import restriction, any non-"P" pack type always needs the foil.
                return (Utils.toD(timeslot1) + Utils.toD(timeslot2) + Utils.toD(timeslot3) + Utils.toD(timeslot4) > 0);
            }
            else return (PackType != "P" || Utils.toD(timeslot1) + Utils.toD(timeslot2) + Utils.toD(timeslot3) + Utils.toD(timeslot4) > 0);
        }
        public bool NeedSecondFoil(bool onlyImportDrugWithDosage)
        {
            if (onlyImportDrugWithDosage)
            {
                // This is the same rule for the second foil, which holds slots 5–8.
                return (Utils.toD(timeslot5) + Utils.toD(timeslot6) + Utils.toD(timeslot7) + Utils.toD(timeslot8) > 0);
            }
            else return (packType != "P" || Utils.toD(timeslot5) + Utils.toD(timeslot6) + Utils.toD(timeslot7) + Utils.toD(timeslot8) > 0);
        }

        public void EnableEveryWeekdays()
        { 
            // Sets only the flags and leaves freq unchanged. With SET_DAYS,
            // GetSpecificDaysDescription then gives "Everyday".
            mon = true;
            tue = true;
            wed = true;
            thur = true;
            fri = true;
            sat = true;
            sun = true;
        }
        /// <summary>
        /// `headings` must hold at least 8 entries, in slot order.
        /// </summary>
        public void ResetAllTimeslots(List<string> headings)
        {
            // Overwrites all eight slot texts but not the doses. Entries after the eighth are
            // ignored.
            timeslot1 = headings[0];
            timeslot2 = headings[1];
            timeslot3 = headings[2];
            timeslot4 = headings[3];
            timeslot5 = headings[4];
            timeslot6 = headings[5];
            timeslot7 = headings[6];
            timeslot8 = headings[7];
        }
        [JsonIgnore]
        public string LabelForSinemetShortCourseWarfarinS8Cytotoxic
        {
            get
            {
                // Only the first matching flag is shown, in this order: Sinemet, Shortcourse,
                // Warfarin, S8, Cytotoxic.
                if (sinemet) return "Sinemet";
                else
                    if (shortcourse) return "Shortcourse";
                    else
                        if (warfarin) return "Warfarin";
                        else
                            if (IsS8Drug) return "S8";
                            else if (IsCytotoxic) return "Cytotoxic";
                return "";
            }
        }
        public bool IsPRN
        {
            get
            {
                // True for both PRN codes, so "X" rows are PRN and also unpacked.
                return (packType == "W" || packType == "X");
            }
        }
       
        public bool IsPacked
        {
            get {
                // True only for "P". The constructor's default makes new rows packed.
                return (packType == "P");
            }
        }
        public bool IsUnpacked
        {
            get
            {
                // Counts "X" as well as "U". Dose1z to Dose8z add the unit for either code.
                return (packType == "U" || packType == "X");
            }
        }
        /// <summary>
        /// An explicit PackAs value wins. Otherwise the first matching flag decides, in this order:
        /// Insulin, Warfarin, S8, Cytotoxic, Shortcourse, Sinemet.
        /// </summary>
        public string PackAs
        {
            get {
                if (!string.IsNullOrEmpty(packAs))
                    return packAs;
                else if (this.Insulin)
                    return "Insulin";
                else if (this.Warfarin)
                    return "Warfarin";
                else if (this.IsS8Drug)
                    return "S8 Drug";
                else if (this.IsCytotoxic)
                    return "Cytotoxic";
                else if (this.Shortcourse)
                    return "Shortcourse";
                else if (this.Sinemet)
                    return "Sinemet";
                else if (this.IsShortcourseSinemetS8WarfarinCytotoxic)
                    return "Standard";
                else
                    return "Standard";
            }
            set {
                // Setting an empty string or null turns the flag-based result back on.
                packAs = value;
            }
        }
        #endregion

        public int SmartSave() {
            // LastUpdate is in UTC and is stamped on every save.
            this.LastUpdate = DateTime.UtcNow;
            if (this._id == 0)
            {
                // New records take their key from KeyKeeper, because the primary key is Assigned
                // and is not generated by the database. Existing records are merged into the
                // current session.
                _id = KeyKeeper.GetNextID(Consts.KEY_PRESCRIPTION);
                // CreateAndFlush inserts the row at once with the key just taken.
                CreateAndFlush();
                
            }
            else
            {
                var session = Utils.GetCurrentSession();
                // Merge copies this object's state onto the instance held by the session. It does
                // not attach this object, and Flush writes the update.
                session.Merge(this);
                session.Flush();
            }
            // The cache is refreshed after the flush, so FindByIdCaching returns the saved state.
            CacheManager.UpdateCache<Prescription>(new PrescriptionCacheItem(this._id), this);
            // Returns the key, which is the new one for a first save.
            return this._id;

        }
        public static bool IsExistingID(int id)
        {
            bool retValue = false;
            // The int id is formatted into the HQL text. Any returned row means the key is already
            // in use.
            string condition = String.Format("select p.Id from Prescription p where p.Id = {0}", id);
            object[] rs = new SimpleQuery<Object>(typeof(Facility), condition).Execute();

            if (rs.Length != 0)
            {
                retValue = true;
            }
            return retValue;
        }
        [JsonIgnore]
        public bool hasExpired {
            get {
                if (ShortcourseEnd != null) 
                {   
                    if (ShortcourseEnd.Value.Year > Consts.NULL_YEAR)
                    {
                        // This compares against the current time, not the day. Because
                        // ShortcourseEnd is pushed to 23:59:59, expiry starts after the last
                        // second of the end day.
                        return (ShortcourseEnd.Value < DateTime.Now);
                    }
                }
                return false;
            }
        }

        [JsonIgnore]
        public bool hasExpiredOrCeasedToToday
        {
            get
            {
                if (IsCeased)
                    return true;
                // This compares against midnight today. ShortcourseEnd is 23:59:59 of its day, so
                // a course ending yesterday shows as expired, and one ending today does not.
                if (ShortcourseEnd != null)
                {
                    if (ShortcourseEnd.Value.Year > Consts.NULL_YEAR)
                    {
                        return (ShortcourseEnd.Value < DateTime.Today);
                    }
                }
                return false;
            }
        }

        //Use hasExpiredOrCeasedOnThisDay for more accurate
        [JsonIgnore]
        public bool hasExpiredOrCeased
        {
            get {
                // Uses the current time, so the result can change during the day on a start or end
                // boundary.
                return hasExpiredOrCeasedOnThisDay(DateTime.Now);
            }
        }
        /// <summary>
        /// A year at or below Consts.NULL_YEAR counts as unset for these date rules. Ceased always
        /// counts as expired.
        /// </summary>
        public bool hasExpiredOrCeasedOnThisDay(DateTime day)
        {
            if (IsCeased)
                return true;

            // This applies when both dates are set: the prescription counts as expired before the
            // start and after the end. End is 23:59:59 of its day, so the whole end day is active.
            if (ShortcourseStart != null && ShortcourseEnd != null &&
                ShortcourseStart.Value.Year> Consts.NULL_YEAR && ShortcourseEnd.Value.Year > Consts.NULL_YEAR )
            {
                // The start is at midnight and the end at 23:59:59. For a course from the 5th to
                // the 10th, 15:00 on the 10th is active and 00:00 on the 11th is expired.
                if (ShortcourseStart.Value <= day)
                {
                    if (ShortcourseEnd.Value < day)
                        return true;
                    return false;
                }
                else {
                    return true;
                }
             }
            // With no end date, the prescription is expired only before the start.
            if (ShortcourseStart != null && ShortcourseStart.Value.Year > Consts.NULL_YEAR && NoEndDate)
            {
                // The 1899 sentinel end set by StartMedication falls through to here, because the
                // branch above needs an end year above NULL_YEAR.
                return (ShortcourseStart.Value > day);
            }
            // Covers a start with no end and no NoEndDate flag. It gives the same result as the
            // branch above.
            if (ShortcourseStart != null && ShortcourseEnd == null && ShortcourseStart.Value.Year > Consts.NULL_YEAR)
            {
                return (ShortcourseStart.Value > day);
            }
            // With only an end date, the prescription is expired after that end.
            if (ShortcourseStart == null && ShortcourseEnd != null && ShortcourseEnd.Value.Year > Consts.NULL_YEAR)
            {
                return (ShortcourseEnd.Value < day);
            }

            // With no usable start or end, the prescription counts as running.
            return false;
        }
        public bool hasExpiredOrCeasedInThisWeek(DateTime packStartDate)
        {
            // A week is seven days from the pack start, so the period checked ends at
            // packStartDate plus 7.
            return this.hasExpiredOrCeasedInPartWeek(packStartDate, 7);
        }
        /// <summary>
        /// This returns true when the course is ceased, when it lies outside [packStartDate,
        /// packStartDate+days], or when no day in that range is a pack day.
        /// </summary>
        public bool hasExpiredOrCeasedInPartWeek(DateTime packStartDate, int days)
        {
            bool ret = false;
            // The date window is checked first. Then, for daily-type frequencies, it is the only
            // check made.
            ret = this.hasExpiredOrCeasedBetweenDates(packStartDate, packStartDate.AddDays(days));
            // Daily-type frequencies are decided by the date window alone. Other frequencies also
            // count as expired when the period has no pack day.
            if(AdminFrequency.GetFrequency(this.freq) == AdminFrequency.Frequency.NA || 
            AdminFrequency.GetFrequency(this.freq) == AdminFrequency.Frequency.NOT_SET || 
            AdminFrequency.GetFrequency(this.freq) == AdminFrequency.Frequency.DAILY)
                return ret;
             int numPackDay = 0;

            for(int k = 0; k < days; k++)
            {
                // The course start is read with .Value, so for non-daily frequencies
                // ShortcourseStart must be set, or this throws.
                WeekdaySwitch w = new WeekdaySwitch(packStartDate.Date.AddDays(k), this.ShortcourseStart.Value, AdminFrequency.GetFrequency(this.freq), Frequency == AdminFrequency.Frequency.EVERY_X_WEEKS ? FreqXWeek : FreqXDate);
                if (AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.ON_AND_OFF_DAYS)
                {
                    w.ONDays = this.ONDays.HasValue ? this.ONDays.Value : 0;
                    w.OFFDays = this.OFFDays.HasValue ? this.OFFDays.Value : 0;
                }
                // Counts the days in the period that WeekdaySwitch accepts as pack days.
                if (w.IsPackDay())
                    numPackDay++;
            }
            // A period with no pack day at all is reported as expired or ceased, even though the
            // course itself is still running.
            if(numPackDay == 0)
                ret = true;
            
            return ret;
        }
       
        internal bool   hasExpiredOrCeasedWithinTheseWeeks(DateTime packStartDate, int numOfWeek)
        {
            // For example, a numOfWeek of 2 checks from the pack start to 14 days later.
            return this.hasExpiredOrCeasedBetweenDates(packStartDate, (packStartDate.AddDays(7*numOfWeek)));
        }

        /// <summary>
        /// This returns true when the prescription is ceased, or does not overlap [packStartDate,
        /// packEndDate]. Both bounds are cut to midnight first.
        /// </summary>
        public bool hasExpiredOrCeasedBetweenDates(DateTime packStartDate, DateTime packEndDate)
        {
            packStartDate = packStartDate.Date;
            packEndDate = packEndDate.Date;
            bool ret = true;
            if (IsCeased)
                return ret;
            if (ShortcourseStart != null && ShortcourseEnd != null
                && ShortcourseStart.Value.Year > Consts.NULL_YEAR && ShortcourseEnd.Value.Year > Consts.NULL_YEAR)
            {
                // Active if the course starts inside the period (the start date included, the end
                // date excluded), or if the course already covers the period's first day.
                if (ShortcourseStart.Value >= packStartDate.Date && packEndDate.Date > ShortcourseStart.Value)
                {
                    // For example, with a pack from the 1st to the 8th and a course from the 3rd
                    // to the 20th, this first test passes and the row is active. A course from the
                    // 1st to the 5th with a pack from the 6th matches neither test and is expired.
                    ret = false;
                }
                else if (ShortcourseStart.Value <= packStartDate.Date && packStartDate.Date <= ShortcourseEnd.Value)
                {
                    ret = false;
                }
            }
            else if (ShortcourseStart != null &&
                            ShortcourseStart.Value.Year > Consts.NULL_YEAR && NoEndDate)
            {
                // For example, an open-ended start on the 8th with a pack from the 1st to the 8th
                // fails both tests, because the pack end is not after the start, so it counts as
                // expired.
                if (ShortcourseStart.Value >= packStartDate.Date && packEndDate.Date > ShortcourseStart.Value)
                {
                    ret = false;
                }
                else if (packStartDate.Date >= ShortcourseStart.Value && packEndDate.Date >= ShortcourseStart.Value)
                {
                    ret = false;
                }
            }
            else
                ret = false;
            return ret;
        }

        /// <summary>
        /// This uses the same overlap rules as hasExpiredOrCeasedBetweenDates, with no ceased check
        /// and an extra rule for courses with an end date but no start date.
        /// </summary>
        internal bool hasExpiredBetweenDates(DateTime packStartDate, DateTime packEndDate)
        {
            packStartDate = packStartDate.Date;
            packEndDate = packEndDate.Date;
            bool ret = true;
            if (ShortcourseStart != null && ShortcourseEnd != null
                && ShortcourseStart.Value.Year > Consts.NULL_YEAR && ShortcourseEnd.Value.Year > Consts.NULL_YEAR)
            {
                if (ShortcourseStart.Value >= packStartDate.Date && packEndDate.Date > ShortcourseStart.Value)
                {
                    ret = false;
                }
                else if (ShortcourseStart.Value <= packStartDate.Date && packStartDate.Date <= ShortcourseEnd.Value)
                {
                    ret = false;
                }
            }
            else if (ShortcourseStart != null &&
                            ShortcourseStart.Value.Year > Consts.NULL_YEAR && NoEndDate)
            {
                if (ShortcourseStart.Value >= packStartDate.Date && packEndDate.Date > ShortcourseStart.Value)
                {
                    ret = false;
                }
                else if (packStartDate.Date >= ShortcourseStart.Value && packEndDate.Date >= ShortcourseStart.Value)
                {
                    ret = false;
                }
            }
            else
                if (NoStartDate && !NoEndDate)
            {
                if (packStartDate.Date <= ShortcourseEnd.Value) //does pack start date fall before cease date
                {
                    ret = false;
                }
            }
            else
                ret = false;
            return ret;
        }
        [JsonIgnore]
        public bool PrintInFoil{
            get;
            set;
        }

        [JsonIgnore]
        public bool PrintInFrontLabel { 
            get; 
            set; 
        }

        [JsonIgnore]
        public bool IsShortcourseSinemetS8WarfarinCytotoxic {
            get { 
                // Insulin and S4N are not part of this set, although SortOrder counts them as
                // special.
                return (shortcourse || sinemet || warfarin  || IsS8Drug || IsCytotoxic ); 
            }
        }

        [JsonIgnore]
        public DateTime? PackStartDate { get; set; }
        [JsonIgnore]
        public bool IsPackedDaily
        {
            get
            {
                // Gives the same result as IsDailyMedication.
                return (AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.NOT_SET || AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.NA || AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.DAILY);
                
            }
        }

        private string _frequencyDescription = "";
        public string FrequencyDescription
        {
            get {
                // Each read computes the value again, which overwrites whatever the setter stored.
                _frequencyDescription = AdminFrequency.GetFrequencyDescription(this, false);
                return _frequencyDescription;
            }
            set { _frequencyDescription = value; }
        }

        [JsonIgnore]
        public string PackingDays
        {
            get
            {
                // Daily-type frequencies have no packing-day text.
                if (AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.NOT_SET || 
                    AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.NA || AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.DAILY)
                    return string.Empty;

                if (AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.ALT_DAY ||
                    AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.EVERY_3RD_DAY ||
                    AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.ON_AND_OFF_DAYS ||
                    AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.FORTNIGHTLY ||
                    AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.SET_DAYS ||
                    AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.EVERY_28_DAYS ||
                    AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.EVERY_8_WEEKS ||
                    AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.MONTHLY)
                {
                    if (ShortcourseStart == null)
                        return AdminFrequency.GetFrequencyDescription(this, false);

                    // A null PackStartDate gives an empty strip, and the result then ends in a
                    // space. Frequencies not listed above, such as QUARTERLY, get only the
                    // description.
                    return string.Format("{0} {1}", AdminFrequency.GetFrequencyDescription(this, false), WeekdaysDescription(PackStartDate));
                }

                else
                    return AdminFrequency.GetFrequencyDescription(this, false);

            }
        }

        [JsonIgnore]
        public int SortOrder
        {
            get
            {
                // Sort groups: packed normal 10, packed special 20, PRN 30, unpacked PRN 35, other
                // special 40, everything else 50.
                if (packType == "P" )
                    if (IsCytotoxic || IsS8Drug || warfarin || sinemet || shortcourse || insulin || s4n)
                        return 20;
                    else
                        return 10;
                if (packType == "W")
                    return 30;
                if (packType == "X")
                    return 35;
                if (IsCytotoxic || IsS8Drug || warfarin || sinemet || shortcourse || insulin || s4n)
                    return 40;
                return 50;
            }
        }

        [JsonIgnore]
        public string TradeNameDrugCode
        {
            get
            {
                // Has no empty check, so a missing code gives "name ()". Unlike DrugNameWithCode,
                // ToZ is not applied.
                return String.Format("{0} ({1})", drugName, drugCode);
            }
        }

        [JsonIgnore]
        public bool UnexpectedDose
        {
            get {
                // One slot outside quarter steps is enough to flag the whole row, and all eight
                // slots are checked whatever the foil type.
                return !_acceptableDose(dose1) || !_acceptableDose(dose2) || !_acceptableDose(dose3) || !_acceptableDose(dose4) ||
                    !_acceptableDose(dose5) || !_acceptableDose(dose6) || !_acceptableDose(dose7) || !_acceptableDose(dose8);
            }
        }
        private bool  _acceptableDose(double dose)
        {
            // A dose is "expected" only when its two-decimal form ends in .00, .25, .50 or .75.
            // For example, 0.33 or 1.1 sets UnexpectedDose.
            string doseStr = string.Format("{0:.00}", dose);
            return doseStr.EndsWith(".00") || doseStr.EndsWith(".50") || doseStr.EndsWith(".75") || doseStr.EndsWith(".25");
        }

        [JsonIgnore]
        public bool IsPackedOrPRN
        {
            get
            {
                // Only "P" and "W" pass, so unpacked rows, including unpacked PRN, are excluded.
                return this.packType == "P" || this.packType == "W";
            }
        }

        [JsonIgnore]
        public string AdminTime
        {
            get 
            {
                // For example, Shortcourse with slot 1 "08:00", slot 2 blank with dose 0, and slot
                // 3 blank with dose 1 gives "08:00, " followed by foil.Heading3.
                StringBuilder sb = new StringBuilder();
                // For Shortcourse/Sinemet, named timeslots are listed. Other slots are listed by
                // foil heading when the dose is above 0. All entries are joined with ", ".
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot1) && timeslot1 != "N/A")
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + timeslot1);
                    }
                    else
                    {
                        sb.Append(timeslot1);
                    }
                } else if(dose1 > 0)
                {
                    if (sb.Length > 0)
                    {
                        // `foil` is read only when a slot falls back to its heading, so rows that
                        // only name slots do not need it.
                        sb.Append(", " + foil.Heading1);
                    }
                    else
                    {
                        sb.Append(foil.Heading1);
                    }
                }
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot2) && timeslot2 != "N/A")
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + timeslot2);
                    }
                    else
                    {
                        sb.Append(timeslot2);
                    }
                }else if(dose2 > 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + foil.Heading2);
                    }
                    else
                    {
                        sb.Append(foil.Heading2);
                    }
                }
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot3) && timeslot3 != "N/A")
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + timeslot3);
                    }
                    else
                    {
                        sb.Append(timeslot3);
                    }
                }  
                else if(dose3 > 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + foil.Heading3);
                    }
                    else
                    {
                        sb.Append(foil.Heading3);
                    }
                }
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot4) && timeslot4 != "N/A")
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + timeslot4);
                    }
                    else
                    {
                        sb.Append(timeslot4);
                    }
                }    
                else if(dose4 > 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + foil.Heading4);
                    }
                    else
                    {
                        sb.Append(foil.Heading4);
                    }
                }   
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot5) && timeslot5 != "N/A")
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + timeslot5);
                    }
                    else
                    {
                        sb.Append(timeslot5);
                    }
                     
                }else if(dose5 > 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + foil.Heading5);
                    }
                    else
                    {
                        sb.Append(foil.Heading5);
                    }
                }       
        
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot6) && timeslot6 != "N/A")
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + timeslot6);
                    }
                    else
                    {
                        sb.Append(timeslot6);
                    }
                }   
                else if(dose6 > 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + foil.Heading6);
                    }
                    else
                    {
                        sb.Append(foil.Heading6);
                    }
                } 
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot7) && timeslot7 != "N/A")
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + timeslot7);
                    }
                    else
                    {
                        sb.Append(timeslot7);
                    }
                }   
                else if(dose7 > 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + foil.Heading7);
                    }
                    else
                    {
                        sb.Append(foil.Heading7);
                    }
                }   
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot8) && timeslot8 != "N/A")
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + timeslot8);
                    }
                    else
                    {
                        sb.Append(timeslot8);
                    }
                }       
                else if(dose8 > 0)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(", " + foil.Heading8);
                    }
                    else
                    {
                        sb.Append(foil.Heading8);
                    }
                }         
              
                return sb.ToString();
            }
        }

        [JsonIgnore]
        public string AdminTime1
        {
            get
            {
                // This uses the same rule as AdminTime for one slot. `foil` must be set when the
                // dose is above 0.
                if ((shortcourse || sinemet) && !String.IsNullOrEmpty(timeslot1) && timeslot1 != "N/A")
                    {
                        return timeslot1;
                    }
                if (dose1 > 0)
                    {
                        // The foil heading for slot 1 is used only because dose1 is above 0 and no
                        // named slot was chosen.
                        return foil.Heading1;
                    }
                return string.Empty;
                
            }
        }

        [JsonIgnore]
        public string AdminTime2
        {
            get
            {
                if ((shortcourse || sinemet) && !String.IsNullOrEmpty(timeslot2) && timeslot2 != "N/A")
                    {
                        return timeslot2;
                    }
                if (dose2 > 0)
                    {
                        return foil.Heading2;
                    }
                return string.Empty;
               
            }
        }

        [JsonIgnore]
        public string AdminTime3
        {
            get
            {
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot3) && timeslot3 != "N/A")
                {
                    return timeslot3;
                }
                if (dose3 > 0)
                {
                    return foil.Heading3;
                }
                return string.Empty;
                
            }
        }

        [JsonIgnore]
        public string AdminTime4
        {
            get
            {
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot4) && timeslot4 != "N/A")
                {
                    return timeslot4;
                }
                if (dose4 > 0)
                {
                    return foil.Heading4;
                }
                return string.Empty;
               
            }
        }

        [JsonIgnore]
        public string AdminTime5
        {
            get
            {
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot5) && timeslot5 != "N/A")
                {
                    return timeslot5;
                }
                if (dose5 > 0)
                {
                    return foil.Heading5;
                }
                return string.Empty;
                
            }
        }

        [JsonIgnore]
        public string AdminTime6
        {
            get
            {
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot6) && timeslot6 != "N/A")
                {
                    return timeslot6;
                }
                if (dose6 > 0)
                {
                    return foil.Heading6;
                }
                return string.Empty;
                
            }
        }

        [JsonIgnore]
        public string AdminTime7
        {
            get
            {
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot7) && timeslot7 != "N/A")
                {
                    return timeslot7;
                }
                if (dose7 > 0)
                {
                    return foil.Heading7;
                }
                return string.Empty;
               
            }
        }

        [JsonIgnore]
        public string AdminTime8
        {
            get
            {
                if ((shortcourse || sinemet) && !string.IsNullOrEmpty(timeslot8) && timeslot8 != "N/A")
                {
                    return timeslot8;
                }
                if (dose8 > 0)
                {
                    return foil.Heading8;
                }
                return string.Empty;
               
            }
        }

        [JsonIgnore]
        public string Location
        {
            get;
            set;
        }

        [JsonIgnore]
        public double QtyPacked
        {
            get;
            set;
        }

        [JsonIgnore]
        public double CurrentBalance { get; set; }

        /// <summary>
        /// This ends the course at `dateTime`, clears no-end-date, records the cease date and makes
        /// sure a frequency is set.
        /// </summary>
        public void StopMedication(DateTime dateTime)
        {
            if (noEndDate)
                noEndDate = false;
            // Goes through the property, so the raw time is stored but reads back as 23:59:59 of
            // that day.
            ShortcourseEnd = dateTime;
            if (!noStartDate) {
                // The start is never left after the new stop date. For example, stopping on the
                // 5th a course that starts on the 10th moves the start to the 5th. A nullable
                // compare with a missing start is false, so a missing start is left unchanged.
                if (ShortcourseStart > ShortcourseEnd)
                     ShortcourseStart = ShortcourseEnd;
             }
            // The exact stop time is stored without the end-of-day change.
            DateCeaseCurrentDrug = dateTime;
            if (AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.NOT_SET || 
                AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.NA)
                this.freq = AdminFrequency.GetFrequencyStr(AdminFrequency.Frequency.DAILY);
        }

        /// <summary>
        /// This sets the course start, and the end date when one is given. A null end means
        /// open-ended: the sentinel end date plus noEndDate.
        /// </summary>
        public void StartMedication(DateTime startDate, DateTime? endDate)
        {
            if (noStartDate)
            {
                // Both branches set the same start. The only difference is that this one also
                // clears noStartDate.
                noStartDate = false;
                ShortcourseStart = startDate;
            }
            else
            { 
                ShortcourseStart = startDate;
            }
            if (endDate != null)
            {
                noEndDate = false;
                // The end is stored raw, so it reads back as 23:59:59 of that day.
                ShortcourseEnd = endDate;
            }
            else
            {
                // The 1899-12-31 sentinel has a year below 1900. The date checks in this class
                // treat that as "no end date", in step with noEndDate = true.
                ShortcourseEnd = new DateTime(1899, 12, 31);
                noEndDate = true;
            }
            // A course with dates needs a real frequency, so unset or N/A becomes DAILY. The same
            // rule applies in StopMedication.
            if (AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.NOT_SET || 
                AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.NA)
                this.freq = AdminFrequency.GetFrequencyStr(AdminFrequency.Frequency.DAILY);
        }

        public DateTime CalculateStartDate(DateTime newStartDate)
        {
            // Daily, unset and SET_DAYS frequencies can start on any day, so the given date is
            // kept.
            if (Frequency != AdminFrequency.Frequency.NA
                && Frequency != AdminFrequency.Frequency.DAILY
                && Frequency != AdminFrequency.Frequency.NOT_SET
                && Frequency != AdminFrequency.Frequency.SET_DAYS
                && ShortcourseStart != null)
            {
                // This searches up to 366 days ahead for the first day that WeekdaySwitch accepts
                // as a pack start. If none is found, the given date is returned unchanged.
                for (int i = 0; i < 366; i++)
                {
                    // Keeps the time of day of newStartDate, because only whole days are added.
                    DateTime dt = newStartDate.AddDays(i);
                    WeekdaySwitch w = new WeekdaySwitch(newStartDate.AddDays(i), this.ShortcourseStart.Value, Frequency, Frequency == AdminFrequency.Frequency.EVERY_X_WEEKS ? FreqXWeek : FreqXDate);
                    if (Frequency == AdminFrequency.Frequency.ON_AND_OFF_DAYS)
                    {
                        w.ONDays = this.ONDays.HasValue ? this.ONDays.Value : 0;
                        w.OFFDays = this.OFFDays.HasValue ? this.OFFDays.Value : 0;
                    }
                    // The first day that WeekdaySwitch accepts ends the search at once.
                    if (w.IsPackStartDay())
                        return dt;
                }
            }
            return newStartDate;
        }

        public bool HasPackDay(DateTime startDate, DateTime endDate)
        {
            bool result = false;
            // With no course start there is no anchor, so this always reports no pack day.
            if (ShortcourseStart != null)
            {
                int i = 0;
                WeekdaySwitch w;
                // The end date is exclusive. For example, the 1st to the 8th tests 7 days. Equal
                // or reversed dates test nothing, and the result is false.
                while (i < (endDate - startDate).Days)
                {
                    // Each day tested gets a fresh switch with the same course start and interval.
                    w = new WeekdaySwitch(startDate.AddDays(i), this.ShortcourseStart.Value, AdminFrequency.GetFrequency(freq), Frequency == AdminFrequency.Frequency.EVERY_X_WEEKS ? FreqXWeek : FreqXDate);
                    if (AdminFrequency.GetFrequency(freq) == AdminFrequency.Frequency.ON_AND_OFF_DAYS)
                    {
                        w.ONDays = this.ONDays.HasValue ? this.ONDays.Value : 0;
                        w.OFFDays = this.OFFDays.HasValue ? this.OFFDays.Value : 0;
                    }
                    if (w.IsPackDay())
                    {
                        result = true;
                        break;
                    }
                    i++;
                }
            }
            return result;
        }

        public string GetWarning(Patient pat)
        {
            if (foil!=null)
            {
                // A foil warning label applies to non-smart foils, or to smart foils when the
                // facility has DosePak. Otherwise the drug's own warning text is searched.
                if ((foil.IsSmartFoil && pat.Facility.DosePak) || !foil.IsSmartFoil)
                {
                    if (!String.IsNullOrWhiteSpace(foil.WarningLabel))
                    {
                        return foil.WarningLabel;
                    }


                }
               
            }
            List<string> result = new List<string>();

            // Without a drug record, no warning is returned, even if the row has its own warning
            // field.
            Drug drug = Drug.FindByCodeCaching(this.drugCode);
            if (drug == null)
                return string.Empty;
            if (!string.IsNullOrWhiteSpace(drug.Warning))
            {
                // The match is case-insensitive, and only these three fixed phrases are ever
                // returned.
                if (drug.Warning.ToUpper().Contains("May cause drowsiness and increase effects of alcohol".ToUpper()) && !result.Contains("May cause drowsiness and increase effects of alcohol"))
                {
                    result.Add("May cause drowsiness and increase effects of alcohol");
                }
                if (drug.Warning.ToUpper().Contains("This preparation is to aid sleep. Drowsiness may continue".ToUpper()) && !result.Contains("This preparation is to aid sleep. Drowsiness may continue"))
                {
                    result.Add("This preparation is to aid sleep. Drowsiness may continue");
                }
                if (drug.Warning.ToUpper().Contains("May affect alertness and/or co-ordination".ToUpper()) && !result.Contains("May affect alertness and/or co-ordination"))
                {
                    result.Add("May affect alertness and/or co-ordination");
                }
            }

            // The list holds at most one of each phrase, so every count is 0 or 1. The tie is
            // resolved by phrase order, and the first phrase found in the list above is returned.
            if (result.Count > 0)
            {
                int[] sum = new int[3];
                sum[0] = result.Where(x => x == "May cause drowsiness and increase effects of alcohol").Count();
                sum[1] = result.Where(x => x == "This preparation is to aid sleep. Drowsiness may continue").Count();
                sum[2] = result.Where(x => x == "May affect alertness and/or co-ordination").Count();
                // For example, a warning containing the second and third phrases gives sums 0, 1
                // and 1, and the second phrase is returned.
                int max = sum.Max();
                for (int k = 0; k < 3; k++)
                {
                    if (sum[k] == max)
                    {
                        if (k == 0)
                            return "May cause drowsiness and increase effects of alcohol";
                        if (k == 1)
                            return "This preparation is to aid sleep. Drowsiness may continue";
                        if (k == 2)
                            return "May affect alertness and/or co-ordination";
                    }
                }
            }
            return string.Empty;
        }
        

        /// <summary>
        /// Unlike GetWarning, this ignores the foil label and joins every matched phrase with ';'.
        /// </summary>
        public string Warnings
        {
            get {
                List<string> result = new List<string>();

                // Without a drug record, this returns "".
                Drug drug = Drug.FindByCodeCaching(this.drugCode);

                if (drug == null)
                    return string.Empty;
                if (!string.IsNullOrWhiteSpace(drug.Warning))
                {
                    if (drug.Warning.ToUpper().Contains("May cause drowsiness and increase effects of alcohol".ToUpper()) && !result.Contains("May cause drowsiness and increase effects of alcohol"))
                    {
                        result.Add("May cause drowsiness and increase effects of alcohol");
                    }
                    if (drug.Warning.ToUpper().Contains("This preparation is to aid sleep. Drowsiness may continue".ToUpper()) && !result.Contains("This preparation is to aid sleep. Drowsiness may continue"))
                    {
                        result.Add("This preparation is to aid sleep. Drowsiness may continue");
                    }
                    if (drug.Warning.ToUpper().Contains("May affect alertness and/or co-ordination".ToUpper()) && !result.Contains("May affect alertness and/or co-ordination"))
                    {
                        result.Add("May affect alertness and/or co-ordination");
                    }
                }

                // Phrases follow the fixed order above. For example, the first and third phrases
                // give "first;third".
                return string.Join(";", result);
            }
        }

        public bool HasSubstitutionNotStartedYet(DateTime ?specificTime = null)
        {
            if (IsCeased)
                return false;

            // A prescription without a substitute code never has a pending substitution.
            if (SubstituteCode == null)
                return false;

            // With no time given, or one on or before EmptyDate, "not started" means the
            // substitute start is today or later. Otherwise it compares with the given day. The
            // start day itself counts as not started.
            if (specificTime == null || specificTime <= Consts.EmptyDate)
                if (DateStartSubstituteDrug.Date >= DateTime.Now.Date)
                    return true;
                else
                    return false;
            if (DateStartSubstituteDrug.Date >= specificTime.Value.Date)
                return true;
            return false;
        }

        public string PrintingDrugName()
        {
            // Falls back to the stored drugName when there is no drug record or no printing name.
            Drug drug = Drug.FindByCodeCaching(this.DrugCode);
            if (drug == null)
                return drugName;

            if (string.IsNullOrEmpty(drug.PrintingDrugName))
                return drugName;
            else return drug.PrintingDrugName;
        }

        public string PrintingDrugName2()
        {
            Drug drug = Drug.FindByCodeCaching(this.DrugCode);
            // Unlike PrintingDrugName, this returns null instead of falling back, so callers can
            // tell that no printing name exists.
            if (drug == null)
                return null;

            if (string.IsNullOrEmpty(drug.PrintingDrugName))
                return null;
            else return drug.PrintingDrugName;
        }

       
        public int CalculateNumberOfDayUseDrugInWeek(DateTime? _packStartDate = null)
        {
            // A missing pack start, or one on or before EmptyDate, falls back to now, so the count
            // is for the current week.
            if (_packStartDate == null || _packStartDate <= Consts.EmptyDate)
            {
                _packStartDate = DateTime.Now;
            }

            // A null ShortcourseStart makes WeekdaysDescription return "", so the count is 0.
            var result = WeekdaysDescription(_packStartDate);
            // This counts the segments that are neither "_" nor empty. For example,
            // "M._.W._._._._." gives 2. It relies on the dotted format from WeekdaysDescription.
            string[] values = result.Split('.');
            int cnt = 0;
            foreach (string value in values)
            {
                if (value != "_" && !string.IsNullOrEmpty(value))
                    cnt++;
            }
            return cnt;
        }
        #region Static Methods

        public static Prescription[] FindPrescriptionByFoil(Foil foil)
        {
            // The foil is bound as a positional parameter, and rows are matched on the Foil
            // association.
            return ExecuteQuery(new SimpleQuery(typeof(Prescription), "from Prescription p where p.Foil = ?", foil)) as Prescription[];
        }

        public static Prescription[] FindPrescriptionByFoils(List<int> foilIds, string drugCode, bool nrmc) 
        {
            // The foil ids and the flag are written into the query text. The drug code is passed
            // as a parameter, and null becomes an empty string.
            return ExecuteQuery(new SimpleQuery(typeof(Prescription), $"from Prescription p where DrugCode = ? and p.Foil.Id In ({string.Join(",", foilIds)}) and p.NrmcScript = {Convert.ToInt32(nrmc)}", drugCode ?? string.Empty)) as Prescription[];
        }

        /// <summary>
        /// Every prescription with the old code is rewritten from `data`, and the code is changed
        /// too. Errors are logged and not rethrown.
        /// </summary>
        public static void UpdateAllDataByDrugChange(System.Data.Common.DbConnection conn, Drug data, string drugCode)
        {
            try
            {
                // Uses the caller's connection as given, without opening or closing it, and adds
                // no transaction of its own.
                System.Data.Common.DbCommand cmd = conn.CreateCommand();
                string sql = "update PRESCRIPTION set DRUGCODE = @code , DRUGNAME = @name" + 
                                            ",ALTBRANDS = @altBrands, DRUGTYPE = @type , ALTNAME = @altName , DIR = @dir ," +
                                            "WARNING = @warning , DESCRIPTION = @description where DRUGCODE = @oldCode ";
                cmd.CommandText = sql;
                AddParameter(cmd, "@code", data.Code);
                AddParameter(cmd, "@name", data.Name);
                AddParameter(cmd, "@altBrands", data.AltBrands);
                AddParameter(cmd, "@type", data.Type);
                // The generic name and direction columns take their values from the drug record's
                // Genname and Direction.
                AddParameter(cmd, "@altName", data.Genname);
                AddParameter(cmd, "@dir", data.Direction);
                AddParameter(cmd, "@warning", data.Warning);
                AddParameter(cmd, "@description", data.Description);
                // Only rows that still carry the old code are changed. If the new code equals the
                // old one, the other columns are simply refreshed.
                AddParameter(cmd, "@oldCode", drugCode);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so the caller cannot tell whether any
                // rows changed.
                logger.Error(e);
                // do no thing..
             }            
            
        }

        private static void AddParameter(System.Data.Common.DbCommand cmd, string name, object value)
        {
            // Each parameter is created by the command, so it matches the provider behind the
            // connection.
            System.Data.Common.DbParameter parameter = cmd.CreateParameter();
            parameter.ParameterName = name;
            // A null value is stored as an empty string, so these columns get '' instead of NULL.
            parameter.Value = value ?? string.Empty;
            cmd.Parameters.Add(parameter);
        }
        #endregion

    }
}
