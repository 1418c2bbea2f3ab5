/*
 * Stores one packing facility through Castle ActiveRecord: its address, default and short-course
 * timeslots, pack type, frequency code and the packing-cycle settings used for scheduling. The
 * Frequency column holds a short code that the Is* flags test and _freq turns into display text.
 * GetFrequency swaps an APA* or other code for an MPK* code when UseMyPakBlisterFormat is on, and
 * GetFacilityDataList shows that swapped code. BlisterNextPackCycle and SachetNextPackCycle step a
 * start date forward by whole cycles and cache the result in private fields. NextPackCycle picks
 * between them by PackType, and CalculateDateRange builds on it to find the next packing window.
 * SmartSave clears both cached dates, stamps LastUpdate and takes a new key from KeyKeeper before
 * an insert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NorviDor.Tools;
using Castle.ActiveRecord;
using Castle.ActiveRecord.Queries;
using NHibernate.Cfg;
using NHibernate.Criterion;
using NHibernate.Tool;
using NHibernate.Linq;
using NHibernate.Linq.Functions;
using NHibernate.Tool.hbm2ddl;

using System.Data.SqlClient;
using Newtonsoft.Json;
using NLog;

namespace NorviDor.DatabaseModels
{
    [ActiveRecordAttribute]
    [Serializable]
    public class Facility : ActiveRecordBase, IComparable<Facility>
    {        
        /// <summary>
        /// Pack type codes stored in the one-letter PackType column; IsBlister, IsSachet and
        /// IsAnyPackType compare against them, and NextPackCycle chooses its date by them.
        /// </summary>
        public const string BLISTER_TYPE = "B";
        public const string SACHET_TYPE = "S";
        public const string ANY_TYPE = "A";
        /// <summary>
        /// Cycle codes held in PackingCycle and BlisterPackingCycle. DaysInCycle turns them into 7,
        /// 14 and 28 days, and the next-cycle getters step by the same amounts.
        /// </summary>
        public const string WEEKLY_PACKING_CYCLE = "W";
        public const string FORTNIGHTLY_PACKING_CYCLE = "F";
        public const string MONTHLY_PACKING_CYCLE = "M";
        
        /// <summary>
        /// Backing field of the assigned primary key; 0 marks a record not yet saved, which
        /// SmartSave replaces with a key from KeyKeeper before inserting.
        /// </summary>
        private int _id = 0;
        private int startday = 0;
        private int hidestartday = 0;
        /// <summary>
        /// Starts at the community-patient value, so IsCommunityPacking is true for a new facility
        /// until ForCommunity is set to something else.
        /// </summary>
        private int forCommunity = Consts.FOR_COMMUNITY_PATIENT;
        private int manifest = 0;
        private string code = null;
        private string name = null;
        private string frequency = null;
        private string address = null;
        private string suburb = null;
        private string state = null;
        private string postcode = null;
        private string country = null;
        private string telephone = null;
        private string fax = null;
        private string contact = null;
        private string dispenseCode = null;
        /// <summary>
        /// The default timeslot fields stay null until set; their properties hand them out through
        /// ToZ, while IsTimeSlotSet tests the property values.
        /// </summary>
        private string _DefaultTimeslot1 = null;
        private string _DefaultTimeslot2 = null;
        private string _DefaultTimeslot3 = null;
        private string _DefaultTimeslot4 = null;
        private string _DefaultTimeslot5 = null;
        private string _DefaultTimeslot6 = null;
        private string _DefaultTimeslot7 = null;
        private string _DefaultTimeslot8 = null;
        /// <summary>
        /// Cached results of BlisterNextPackCycle and SachetNextPackCycle; null means not worked
        /// out yet, and SmartSave resets both to null.
        /// </summary>
        private DateTime? _blisterNextPackCycle = null;
        private DateTime? _sachetNextPackCycle = null;
        private int beds = 0;

        /// <summary>
        /// Backing list of the lazy Patients relation; a facility built in code starts with an
        /// empty list.
        /// </summary>
        IList patients = new ArrayList();


        /// <summary>
        /// Kept out of JSON, like the AssignedUsers property that exposes it.
        /// </summary>
        [JsonIgnore]
        IList<User> _assignedUsers = new List<User>();

        /// <summary>
        /// Sets the defaults a new facility starts with: community packing, no manifest, send day
        /// and first day 1, no lead time, the brand name kept as drug name, and an empty
        /// out-of-cycle send time from Consts.EmptyDate.
        /// </summary>
        public Facility()
        {
            forCommunity = Consts.FOR_COMMUNITY_PATIENT;
            manifest = 0;
            RegularSendDay = 1;
            FirstDayToUse = 1;
            LeadTime = 0;
            UseGenericAsDrugName = false;
            OutOfCycleSendTime = Consts.EmptyDate;
            
        }

        //Needs for deserialization
        public string id { get; set; }
                        
        /// <summary>
        /// Short-course timeslots 1 to 8, one 32-character column each; unlike the default
        /// timeslots they are returned exactly as stored, null included, and IsTimeSlotSet does not
        /// look at them.
        /// </summary>
        [Property(Column = "SC_TIMESLOT1", Length = 32)]
        public string ShortcourseTimeslot1 { get;  set;}

        [Property(Column = "SC_TIMESLOT2", Length = 32)]
        public string ShortcourseTimeslot2 { get; set;}

        [Property(Column = "SC_TIMESLOT3", Length = 32)]
        public string ShortcourseTimeslot3 { get; set; }

        [Property(Column = "SC_TIMESLOT4", Length = 32)]
        public string ShortcourseTimeslot4 { get; set; }

        [Property(Column = "SC_TIMESLOT5", Length = 32)]
        public string ShortcourseTimeslot5 { get; set; }

        [Property(Column = "SC_TIMESLOT6", Length = 32)]
        public string ShortcourseTimeslot6 { get; set; }

        [Property(Column = "SC_TIMESLOT7", Length = 32)]
        public string ShortcourseTimeslot7 { get; set; }

        [Property(Column = "SC_TIMESLOT8", Length = 32)]
        public string ShortcourseTimeslot8 { get; set; }
                
        /// <summary>
        /// Default timeslots 1 to 8, one 32-character column each; IsTimeSlotSet reports true when
        /// any one of them holds text.
        /// </summary>
        [Property(Column = "DEFAULTTIMESLOT1", Length = 32)]
        public string DefaultTimeslot1 { get { return _DefaultTimeslot1.ToZ(); } set { _DefaultTimeslot1 = value; } }

        [Property(Column = "DEFAULTTIMESLOT2", Length = 32)]
        public string DefaultTimeslot2 { get { return _DefaultTimeslot2.ToZ(); } set { _DefaultTimeslot2 = value; } }

        [Property(Column = "DEFAULTTIMESLOT3", Length = 32)]
        public string DefaultTimeslot3 { get { return _DefaultTimeslot3.ToZ(); } set { _DefaultTimeslot3 = value; } }

        [Property(Column = "DEFAULTTIMESLOT4", Length = 32)]
        public string DefaultTimeslot4 { get { return _DefaultTimeslot4.ToZ(); } set { _DefaultTimeslot4 = value; } }

        [Property(Column = "DEFAULTTIMESLOT5", Length = 32)]
        public string DefaultTimeslot5 { get { return _DefaultTimeslot5.ToZ(); } set { _DefaultTimeslot5 = value; } }

        [Property(Column = "DEFAULTTIMESLOT6", Length = 32)]
        public string DefaultTimeslot6 { get { return _DefaultTimeslot6.ToZ(); } set { _DefaultTimeslot6 = value; } }

        [Property(Column = "DEFAULTTIMESLOT7", Length = 32)]
        public string DefaultTimeslot7 { get { return _DefaultTimeslot7.ToZ(); } set { _DefaultTimeslot7 = value; } }

        [Property(Column = "DEFAULTTIMESLOT8", Length = 32)]
        public string DefaultTimeslot8 { get { return _DefaultTimeslot8.ToZ(); } set { _DefaultTimeslot8 = value; } }

        /// <summary>
        /// Days of warning before a packing start. CalculateDateRange moves a candidate start
        /// nearer than this by one full cycle, and both IsPackingDue properties count back this
        /// many days from the range start.
        /// </summary>
        [Property(Column = "LEAD_TIME")]
        public int LeadTime { get; set; }

        /// <summary>
        /// With no dispense code of its own, the facility Code is returned in its place, and the
        /// queries that filter on DispenseCode use the stored column.
        /// </summary>
        [Property(Column = "DISPENSE_CODE")]
        public string DispenseCode { get { return (string.IsNullOrEmpty(dispenseCode)? code: dispenseCode); } set { dispenseCode = value; } }

        [Property(Column="RACF_ID")]
        public string RACFID { get; set; }
        
        /// <summary>
        /// The pharmacy the facility belongs to; FindFacilityByPharmacy filters on it and
        /// FindAllFacilityData copies it into FacilityData.
        /// </summary>
        [Property(Column = "UPLOADPHARMACYID")]
        public Guid PharmacyGuid { get; set; }
        
        [Property(Column="EXCLUDE_FROM_SCRIPT_TRACKER")]
        public bool ExcludeFromScriptTracker { get; set; }

        [Property(Column="EXCLUDE_FROM_PATIENT_BAL")]
        public bool ExcludeFromPatientBal { get; set; }

        [Property(Column="AUTO_IMPORT_PATIENTS_SCRIPTS")]
        public bool AutoImportPatientsScripts { get; set; }

        [Property(Column="NOT_SHOW_DATE_ON_FOIL")]
        public bool NotShowDateOnFoil { get; set; }

        [Property(Column="REVERSE_FOIL_TIMESLOTS")]
        public bool ReverseFoilTimeslots { get; set; }

        [Property(Column="DOSEPAK")]
        public bool DosePak { get; set; }

        [Property(Column = "IS_DOSEASSIST_V2")]
        public bool IsDoseAssistv2 { get; set; }

        [Property(Column = "COMBI_S8")]
        public bool CombiS8 { get; set; }

        [Property(Column="B_FILE_NAME")]
        public bool BFileName { get; set; }

        [Property(Column="PRISON_FRONT_HEADER_LABELS")]
        public bool PrisonFrontHeaderLabels { get; set; }

        [Property(Column="REVERSER_FOIL_ORIENTATION")]
        public bool ReverseFoilOrientation { get; set; }

        /// <summary>
        /// Raw image bytes kept in one column, mapped with a length of 5000000.
        /// </summary>
        [Property(Column = "LOGO_IMG", Length = 5000000)]
        public Byte[] LogoIMG { get; set; }

        [Property(Column = "AUTO_MARK_S8_TO_PACK_SEPARATE")]
        public bool AutoMarkS8ToPackSeparate { get; set; }

        /// <summary>
        /// Works together with MyPakBlisterFormat: only when this is on does GetFrequency map the
        /// stored code and do IsMyPakTrifold and IsMyPakTrifoldAutoAlpaca look at the format.
        /// </summary>
        [Property(Column = "USE_MYPAK_BLISTER_FORMAT")]
        public bool UseMyPakBlisterFormat { get; set; }
        
        /// <summary>
        /// Up to six characters. GetFrequency acts on MPKS, MPKP and MPKT; IsMyPakTrifold and
        /// IsMyPakTrifoldAutoAlpaca accept MPKT, MPKTF and MPKTM.
        /// </summary>
        [Property(Column = "MYPAK_BLISTER_FORMAT", Length = 6)]
        public string MyPakBlisterFormat { get; set; }

        [Property(Column = "EMMA_EXTERNAL_FACILITY_ID", Length = 50)]
        public string EmmaExternalFacilityId { get; set; }

        /// <summary>
        /// Takes the next range start, counts back LeadTime days, and measures the gap to today
        /// without its sign, so a due day one day behind is counted too. Example: range from the
        /// 10th with LeadTime 2 gives the 8th; on the 7th, 8th or 9th the gap is 1, 0 or 1 and the
        /// result is true.
        /// </summary>
        [JsonIgnore]
        public  bool IsPackingDueYesterdayTodayOrTomorrow         
        {
            get
            {
                DateTime today = Utils.ToStartOfDay(DateTime.Now);
                // Reading this property calls CalculateDateRange, which also overwrites Reminder
                // and PotentialStartDate on this object.
                TimeSpan ss = CalculateDateRange(today, DaysInCycle).FromDate.AddDays(LeadTime * -1) - today;
                var delta = Math.Abs(ss.Days);
                return (delta == 0 || delta == 1);
            }
        }
        
        /// <summary>
        /// Same sum as the property above but signed: only a due day today (0) or tomorrow (1)
        /// counts, so one that fell yesterday (-1) gives false.
        /// </summary>
        [JsonIgnore]
        public  bool IsPackingDueTodayOrTomorrow
        {
            get
            {
                DateTime today = Utils.ToStartOfDay(DateTime.Now);                
                TimeSpan ss = CalculateDateRange(today, DaysInCycle).FromDate.AddDays(LeadTime * -1) - today;
                return (ss.Days == 0 || ss.Days == 1);
            }
        }

        /// <summary>
        /// Based on the older PackingCycle column, not BlisterPackingCycle; F gives 14, M gives 28,
        /// and any other value, null included, gives a 7-day week.
        /// </summary>
        [JsonIgnore]
        public int DaysInCycle
        {
            get
            {
                if (PackingCycle == Facility.FORTNIGHTLY_PACKING_CYCLE)
                    return 14;
                else if (PackingCycle == Facility.MONTHLY_PACKING_CYCLE)
                    return 28;

                return 7;
            }
        }

        /// <summary>
        /// Written by CalculateDateRange as the days since PackingStartDate modulo the cycle
        /// length; it has no Property attribute, so it is not stored.
        /// </summary>
        public int Reminder { get; set; }

        /// <summary>
        /// Also written by CalculateDateRange: the candidate start date before the LeadTime check
        /// moves it on.
        /// </summary>
        public DateTime PotentialStartDate { get; set; }

        /// <summary>
        /// Finds the next packing window of daysInCycle days. The candidate start is the next-cycle
        /// date when one exists, otherwise the next cycle boundary from PackingStartDate after
        /// today. A candidate fewer than LeadTime days away moves one cycle on. Example with no
        /// next-cycle date: start Monday the 1st, weekly, today Thursday the 11th gives 10 % 7 = 3
        /// and candidate 11 + 4 = the 15th; with LeadTime 5, 4 &lt; 5, so the window runs from the
        /// 22nd to the 28th.
        /// </summary>
        public PackingDateRange CalculateDateRange(DateTime today, int daysInCycle, bool isSachetOrder = false) 
        {
            // Both dates are cut to the start of the day so the day count below ignores the time
            // of day.
            today = Utils.ToStartOfDay(today);
            DateTime pkStart = Utils.ToStartOfDay(PackingStartDate);

            PackingDateRange range = new PackingDateRange();
            // Whole days between the two start-of-day dates, taken modulo the cycle; 0 means today
            // is itself a cycle boundary.
            Reminder = (today - pkStart).Days % daysInCycle;

            // A sachet order uses only the sachet date; any other call uses NextPackCycle, whose
            // choice follows PackType.
            if (isSachetOrder && SachetNextPackCycle.HasValue)
            {
                PotentialStartDate = SachetNextPackCycle.Value;
            }
            else if (!isSachetOrder && NextPackCycle.HasValue)
            {
                PotentialStartDate = NextPackCycle.Value;
            }
            else
            {
                // On a boundary day the next boundary, one full cycle on, is used, so this branch
                // never starts the window on today.
                if (Reminder == 0)
                {
                    PotentialStartDate = today.AddDays(daysInCycle);
                }
                else
                {
                    PotentialStartDate = today.AddDays(daysInCycle - Reminder);
                }
            }

            // Whole days from today to the candidate; a next-cycle date of today gives 0, which is
            // below any positive LeadTime and so moves the start one cycle on.
            if ((PotentialStartDate - today).Days < LeadTime)
            {
                range.FromDate = PotentialStartDate.AddDays(daysInCycle);
            }
            else
            {
                range.FromDate = PotentialStartDate;
            }

            // The window is inclusive of both ends: a 7-day cycle from the 15th ends on the 21st.
            range.ToDate = range.FromDate.AddDays(daysInCycle - 1);
            return range;
        }

        private PackingDateRange doMonthly(DateTime today, PackingDateRange range, int days)
        {
            range = doWeekly(today, range);

            // Lines the weekly result up with a 28-day boundary counted from PackingStartDate.
            // ToDate here is 28 days on, not 27.
            TimeSpan ts = Utils.ToStartOfDay(range.FromDate) - Utils.ToStartOfDay(this.PackingStartDate);
            int calc = ts.Days % 28;
            if (calc > 0)
                range.FromDate = range.FromDate.AddDays(28 - calc);
            range.ToDate = range.FromDate.AddDays(28);

            return range;
        }

        private PackingDateRange doFortnightly(DateTime today, PackingDateRange range, int days)
        {
            TimeSpan ts = Utils.ToStartOfDay(today) - Utils.ToStartOfDay(this.PackingStartDate);
            
            // The fraction of the cycle that has passed, in thousandths. Example: 10 days into a
            // 14-day cycle gives 714. Each band of about 71 thousandths is one day. Example: 714
            // falls in the 714–786 band, so rem is 4.
            int calc = Convert.ToInt32(((double)ts.Days / (double)days) * 1000) % 1000;
            int rem = 1;
            if (calc >= 71 && calc < 143)
                rem = -1;
            else if (calc >= 143 && calc < 214)
                rem = -2;
            else if (calc >= 214 && calc < 286)
                rem = -3;
            else if (calc >= 286 && calc < 357)
                rem = -4;
            else if (calc >= 357 && calc < 429)
                rem = -5;
            else if (calc >= 429 && calc < 500)
                rem = -6;
            else if (calc >= 500 && calc < 571)
                rem = -7;
            else if (calc >= 571 && calc < 643)
                rem = 6;
            else if (calc >= 643 && calc < 714)
                rem = 5;
            else if (calc >= 714 && calc < 786)
                rem = 4;
            else if (calc >= 786 && calc < 857)
                rem = 3;
            else if (calc >= 857 && calc < 929)
                rem = 2;
            else if (calc >= 929)
                rem = 1;
            else
                rem = 0;

            range.FromDate = today.AddDays(rem);
            // A negative offset lands before today and is moved on by one full cycle.
            if (range.FromDate < today)
                range.FromDate = range.FromDate.AddDays(days);
            range.ToDate = range.FromDate.AddDays(days - 1);

            return range;
        }

        private PackingDateRange doWeekly(DateTime today, PackingDateRange range)
        {
            int adjDay = toDayOfWeekAdjusted(today);
            int adjExp = toDayOfWeekAdjusted(this.PackingStartDate);
            // Weekday gap on a Monday=1 to Sunday=7 scale. Example: today Thursday (4), start
            // Monday (1): days is 3, so the next start is 4 days away. A matching weekday gives a
            // full week, never today.
            int days = adjDay - adjExp;
            if (days < 0)
            {
                range.FromDate = today.AddDays(Math.Abs(days));
            }
            else if (days == 0)
            {
                range.FromDate = today.AddDays(7);
            }
            else
            {
                range.FromDate = today.AddDays(7 - days);
            }

            range.ToDate = range.FromDate.AddDays(6);
            return range;
        }

        private int toDayOfWeekAdjusted(DateTime today)
        {
            if (today.DayOfWeek == DayOfWeek.Tuesday)
                return 2;
            else if (today.DayOfWeek == DayOfWeek.Wednesday)
                return 3;
            else if (today.DayOfWeek == DayOfWeek.Thursday)
                return 4;
            else if (today.DayOfWeek == DayOfWeek.Friday)
                return 5;
            else if (today.DayOfWeek == DayOfWeek.Saturday)
                return 6;
            else if (today.DayOfWeek == DayOfWeek.Sunday)
                return 7;
            // Monday, and any value not matched above, maps to 1.
            return 1;
        }
        /////////////////////Blister
        /// <summary>
        ///Deprecated.
        /// </summary>
        [Property(Column = "PACKING_START_DATE")]
        public DateTime PackingStartDate { get; set; }
        /////////////////////Blister
        /// <summary>
        ///thiscolumn will be deprecated use BlisterPackingCycle
        /// </summary>
        [Property(Column = "PACKING_CYCLE", Length = 1)]
        public string PackingCycle { get; set; }
        
        /// <summary>
        ///Not null when a facility use customize blister start date.
        /// </summary>
        [Property(Column = "BLISTER_PACKING_START_DATE")]
        public DateTime? BlisterPackingStartDate { get; set; }

        /// <summary>
        ///Not null when a facility use customize blister Cycle.
        /// </summary>
        [Property(Column = "BLISTER_PACKING_CYCLE", Length = 1)]
        public string BlisterPackingCycle { get; set; }
        

        /// <summary>
        /// Int16 columns; the constructor sets both RegularSendDay and FirstDayToUse to 1 for a new
        /// facility.
        /// </summary>
        [Property(Column = "REGULAR_SEND_DAY")]
        public Int16 RegularSendDay { get; set; }

        [Property(Column = "REGULAR_SEND_TIME")]
        public DateTime RegularSendTime { get; set; }

        [Property(Column = "OUTOFCYCLE_SEND_TIME")]
        public DateTime OutOfCycleSendTime { get; set; }

        /// <summary>
        /// Shown by FirstDayToUseText, where the default 1 reads Monday and any value outside 0 to
        /// 6 gives an empty string.
        /// </summary>
        [Property(Column = "FIRSTDAY_TO_USE")]
        public Int16 FirstDayToUse { get; set; }
        
        [Property(Column = "USE_GENERIC_AS_DRUG_NAME")]
        public bool UseGenericAsDrugName { get; set; }

        /// <summary>
        /// Checks only PackingCycle; a facility with nothing but BlisterPackingCycle set reports
        /// false here.
        /// </summary>
        public bool IsPackingCycleSetup
        {
            get
            {
                return (PackingCycle == WEEKLY_PACKING_CYCLE || PackingCycle == FORTNIGHTLY_PACKING_CYCLE || PackingCycle == MONTHLY_PACKING_CYCLE);
            }
        }

        /// <summary>
        /// Display text of PackingCycle; null or an unknown code gives an empty string, matching
        /// the false case of IsPackingCycleSetup.
        /// </summary>
        public string PackingCycleText 
        {
            get
            {
                if (PackingCycle == WEEKLY_PACKING_CYCLE)
                    return "Weekly";

                if (PackingCycle == FORTNIGHTLY_PACKING_CYCLE)
                    return "Fortnightly";

                if (PackingCycle == MONTHLY_PACKING_CYCLE)
                    return "Monthly";

                return "";
            }
        }

        public string FirstDayToUseText
        {
            get
            {
                // This scale starts at Sunday=0, unlike zStartDay, which runs Monday=1 to
                // Sunday=7.
                if (FirstDayToUse == 0)
                    return "Sunday";
                else if (FirstDayToUse == 1)
                    return "Monday";
                else if (FirstDayToUse == 2)
                    return "Tuesday";
                else if (FirstDayToUse == 3)
                    return "Wednesday";
                else if (FirstDayToUse == 4)
                    return "Thursday";
                else if (FirstDayToUse == 5)
                    return "Friday";
                else if (FirstDayToUse == 6)
                    return "Saturday";
                else
                    return "";
            }
        }

        ////////////////////////////////////////////////////////Blister
        [Property(Length = 1)]
        public string PackType { get; set; }

        public bool IsBlister
        {
            get { return PackType == Facility.BLISTER_TYPE; }
        }

        public bool IsAnyPackType
        {
            // A null PackType counts as the any pack type.
            get { return (PackType == null || PackType == Facility.ANY_TYPE); }
        }

        public bool IsSachet
        {
            get { return (PackType != null && PackType == Facility.SACHET_TYPE); }
        }

        /// <summary>
        /// These write the codes that IsBlister, IsSachet and IsAnyPackType test, and so also
        /// decide which date NextPackCycle returns.
        /// </summary>
        public void SetPackTypeBlister()
        {
            this.PackType = Facility.BLISTER_TYPE;
        }

        public void SetPackTypeSachet()
        {
            this.PackType = Facility.SACHET_TYPE;
        }

        public void SetPackTypeAny()
        {
            this.PackType = Facility.ANY_TYPE;
        }

        // ----- FACILITY itself settings
        [Property(Column = "Contact", Length = 200)]
        public string Contact { get { return contact; } set { contact = value; } }

        [Property(Column = "Fax", Length = 20)]
        public string Fax { get { return fax; } set { fax = value; } }

        [Property(Length = 20)]
        public string Telephone { get { return telephone; } set { telephone = value; } }

        [Property(Column = "Country", Length = 20)]
        public string Country { get { return country; } set { country = value; } }

        [Property(Column = "Postcode", Length = 6)]
        public string Postcode { get { return postcode; } set { postcode = value; } }

        [Property(Column = "State", Length = 20)]
        public string State { get { return state; } set { state = value; } }

        [Property(Column = "Suburb", Length = 120)]
        public string Suburb { get { return suburb; } set { suburb = value; } }

        [Property(Column = "Address", Length = 250)]
        public string Address { get { return address; } set { address = value; } }

        /// <summary>
        /// The stored frequency code, such as PWU or MPKSF, that the Is* flags, zFreq and
        /// GetFrequency read; the flags compare it exactly and case-sensitively.
        /// </summary>
        [Property(Column = "Frequency", Length = 6)]
        public string Frequency { get { return frequency; } set { frequency = value; } }

        /// <summary>
        /// Facility code; DispenseCode falls back to it, FindByCode filters on it, and ToString
        /// trims it when the frequency is recognised.
        /// </summary>
        [Property(Column = "Code", Length = 32)]
        public string Code { get { return code; } set { code = value; } }

        [Property(Column = "Name", Length = 250)]
        public string Name { get { return name; } set { name = value; } }

        [Property]
        public int Beds { get { return beds; } set { beds = value; } }

        /// <summary>
        /// Shown by zStartDay on a Monday=1 to Sunday=7 scale.
        /// </summary>
        [Property]
        public int StartDay { get { return startday; } set { startday = value; } }

        /// <summary>
        ///0-Using Weekly Rotating menu (the start date is the packing start date - 7 days then rotate)
        ///1- Using Fortnightly Rotating menu (the start date is the packing start date - 14 days then rotate)
        /// </summary>
        [Property]
        public int HideStartDay { get { return hidestartday; } set { hidestartday = value; } }
        /// <summary>
        /// Patient = 0, 
        /// Nursing Home = 1,
        ///Residential community = 2,
        /// Juvenile custodial = 3,
        /// Adult custodial = 4,
        /// Other = 5
        /// defaults to 0
        /// </summary>
        [Property]
        public int ForCommunity { get { return forCommunity; } set { forCommunity = value; } }
        
        /// <summary>
        ///Manifest=0 - no manifesting, 
        ///Manifest=1 - Pick up manifests 
        ///Manifest==2 -Delivery manifests
        /// default 0
        /// </summary>
        [Property]
        public int Manifest { get { return manifest; } set { manifest = value; } }

        /// <summary>
        ///1- IS iCareHealth
        ///0- Not iCareHealth
        /// </summary>
        [Property]
        public int iCareHealth { get; set; }
        
        /// <summary>
        /// Is “Print same as on front label”    
        ///1- Yes, 
        ///0- No, 
        ///defaults to 0
        /// </summary>
        [Property(Column = "PRN_SAMEAS_FLABEL")]
        public int PrintSameAsOnFrontLabel { get; set; }

        /// <summary>
        /// Bool view of PrintSameAsOnFrontLabel: only the value 1 reads as true, and setting writes
        /// back 1 or 0.
        /// </summary>
        public bool IsPrintSameAsOnFrontLabel { get { return PrintSameAsOnFrontLabel == 1; } set { if (value) PrintSameAsOnFrontLabel = 1; else PrintSameAsOnFrontLabel = 0; } }
        
        /// <summary>
        /// List Patients by room flag
        ///1- Yes, 
        ///0- No,
        ///Defaults to 0
        /// </summary>
        [Property]
        public Int16 ListPatientByRoom { get; set; }

        /// <summary>
        ///Language of fac whcih is used in the barcode report
        /// defaults to English
        /// </summary>
        [Property]
        public string Language { get; set; }

        [Property(Column = "LOW_QUALITY_SCAN")]
        public bool UseLowQualityScan { get; set; }

        /// <summary>
        /// Many-to-one through the PackingBayId column; FindAvailablePackingFac and
        /// FindFacilitiesByPackingId query on it. Kept out of JSON.
        /// </summary>
        [JsonIgnore]
        [BelongsTo("PackingBayId")]
        public PackingBay PackingBay { get; set; }


        /// <summary>
        /// Set to the current UTC time by SmartSave on both insert and update.
        /// </summary>
        [Property(Column = "LAST_UPDATE")]
        public DateTime? LastUpdate { get; set; }

        [Property(Column = "PB_Date_Assigned")]
        public DateTime? PB_DateAssigned { get; set; }

        [Property(Column = "WARD_CODE")]
        public string Ward_Code { get; set; }        

        /// <summary>
        /// Many-to-many through PB_FACILITY_USER_ASSIGNMENT, with FacilityId pointing at this
        /// facility and UserId at each user.
        /// </summary>
        [HasAndBelongsToMany(typeof(User), Table = "PB_FACILITY_USER_ASSIGNMENT", ColumnKey = "FacilityId", ColumnRef = "UserId")]
        [JsonIgnore]
        public IList<User> AssignedUsers
        {
            get { return _assignedUsers; }
            set { _assignedUsers = value; }
        }

        /// <summary>
        /// Only a ListPatientByRoom of 1 sorts by room; 0 and any other value do not.
        /// </summary>
        public bool IsSortPatientByRoom { get { return ListPatientByRoom == 1; } }
        
        ////////////////////////////
        public bool IsConnectedToiCare { get { return iCareHealth == Consts.CONNECT_TO_ICAREHEALTH; } }
        /// <summary>
        /// These compare the backing fields against Consts values; with the constructor defaults a
        /// new facility is community packing and has neither manifest type.
        /// </summary>
        public bool IsCommunityPacking { get { return forCommunity == Consts.FOR_COMMUNITY_PATIENT; } }
        public bool IsNursingHomePacking { get { return forCommunity == Consts.FOR_NURSING_HOME; } }
        public bool IsPickupManifest { get { return manifest == Consts.PICKUP; } }
        public bool IsDeliveryManifest { get { return manifest == Consts.DELIVERY; } }
        /// <summary>
        /// Each covers three codes that _freq labels RPAK or PPAK; the unit-dose and multi-dose
        /// variants among them are told apart by IsWeeklyUnitDose, IsMonthlyUnitDose and
        /// IsWeeklyMultiDose.
        /// </summary>
        public bool IsRPak { get { return (frequency == "RMU" || frequency == "RWM" || frequency == "RWU"); } }
        public bool IsPPak { get { return (frequency == "PMU" || frequency == "PWM" || frequency == "PWU"); } }

        public String zStartDay
        {
            get
            {
                // Any startday other than 2 to 7 shows as Monday.
                String day = "Monday";
                if (startday == 2)
                {
                    day = "Tuesday";
                }
                else if (startday == 3)
                {
                    day = "Wednesday";
                }
                else if (startday == 4)
                {
                    day = "Thursday";
                }
                else if (startday == 5)
                {
                    day = "Friday";
                }
                else if (startday == 6)
                {
                    day = "Saturday";
                }
                else if (startday == 7)
                {
                    day = "Sunday";
                }
                return day;
            }
        }

        /// <summary>
        /// Assigned key in column facId: the database does not generate it, so SmartSave fetches
        /// one for a new record.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "facId")]
        public int Id { get { return _id; } set { _id = value; } }

        /// <summary>
        /// One-to-many on Patient.fac_patId, loaded lazily; AllDeleteOrphan cascades saves and
        /// deletes to the patients and deletes a patient taken out of the list.
        /// </summary>
        [JsonIgnore]
        [HasMany(typeof(Patient), Table = "Patient", Lazy = true, ColumnKey = "fac_patId", Cascade = ManyRelationCascadeEnum.AllDeleteOrphan)]
        public IList Patients { get { return patients; } set { patients = value; } }

        public static Facility FindById(int id)
        {
            return (Facility)FindByPrimaryKey(typeof(Facility), id);
        }

        public static Facility[] FindAll()
        {
            return (Facility[])FindAll(typeof(Facility));
        }
        
        /// <summary>
        /// Reads only ten columns through an HQL projection instead of whole Facility entities, and
        /// builds one FacilityData per row. Freq holds the display text from _freq of the stored
        /// code, without the format mapping that GetFacilityDataList applies.
        /// </summary>
        public static FacilityData[] FindAllFacilityData()
        {
            // The column order here must match the indexes read in the loop below.
            var objArr = new SimpleQuery<object[]>(typeof(Facility), "select f.Id,f.Code,f.Name,f.Address,f.Suburb, f.Frequency, f.PharmacyGuid, f.DispenseCode, f.AutoImportPatientsScripts, f.PackType from Facility f ").Execute();
            List<FacilityData> facData = new List<FacilityData>();
            foreach (object[] arr in objArr)
            {
                FacilityData fd = new FacilityData();
                // Id is an int key, so it is cast straight; the other cells go through conversions
                // or explicit null checks before they are used.
                fd.ID = (int)arr[0];
                fd.Code = arr[1].ToZ();
                fd.Name = arr[2].ToZ();
                fd.Address = (arr[3] != null ? arr[3].ToString() : string.Empty);
                fd.Suburb = (arr[4] != null ? arr[4].ToString() : string.Empty);
                // A null frequency gives empty text, and so does a code that _freq does not know.
                fd.Freq = (arr[5] != null? _freq(arr[5].ToString()): "");
                fd.PharmacyGuid = arr[6].ToGuid();
                fd.DispenseCode = arr[7].ToZ();
                fd.AutoImportPatientsScripts = arr[8].ToBool();
                fd.PackType = arr[9].ToZ();
                facData.Add(fd);
            }
            return facData.ToArray();
        }

        /// <summary>
        /// Returns an array because Code is not the key; several facilities may share one.
        /// </summary>
        public static Facility[] FindByCode(String code)
        {
            return (Facility[])FindAll(typeof(Facility), Restrictions.Eq("Code", code));
        }

        public static Facility[] FindByDispenseCode(String dispenseCode)
        {
            return (Facility[])FindAll(typeof(Facility), Restrictions.Eq("DispenseCode", dispenseCode));
        }

        public override String ToString()
        {
            // Without a recognised frequency, only the name is shown. Otherwise the code is
            // trimmed, and a null Code would throw.
            if (this.zFreq == "")
                return String.Format("{0}", name);

            return String.Format("{0} - {1}", code.Trim(), name);
        }

        /// <summary>
        /// Display text of the stored frequency without the format mapping of GetFrequency;
        /// ToString uses it to decide whether to show the code.
        /// </summary>
        public String zFreq
        {
            get
            {
                return _freq(frequency);
            }
        }

        /// <summary>
        /// Maps a frequency code to its display text by exact, case-sensitive comparison; null or
        /// an unknown code gives an empty string. The P and R codes and SPAK have literal text, the
        /// rest come from Consts tags.
        /// </summary>
        private static string _freq(string freq)
        {
            if (freq == "PMU")
                return "Monthly Unit-Dose PPAK";
            if (freq == "PWM")
                return "Weekly Multi-Dose PPAK";
            if (freq == "PWU")
                return "Weekly Unit-Dose PPAK";
            if (freq == "RMU")
                return "Monthly Unit-Dose RPAK";
            if (freq == "RWM")
                return "Weekly Multi-Dose RPAK";
            if (freq == "RWU")
                return "Weekly Unit-Dose RPAK";
            if (freq == "SPAK")
                return "Spak";
            if (freq == "MPAK")
                return Consts.TAG_MEDICOPAK_WEEKLY;
            if (freq == "MPAKF")
                return Consts.TAG_MEDICOPAK_FORTNIGHTLY;
            if (freq == "MPAKM")
                return Consts.TAG_MEDICOPAK_MONTHLY;
            if (freq == "APAW")
                return Consts.TAG_ALPACA_WEEKLY;
            if (freq == "APAWU")
                return Consts.TAG_ALPACA_WEEKLY_UNITDOSE;
            if (freq == "APAF")
                return Consts.TAG_ALPACA_FORTNIGHTLY;
            if (freq == "APAM")
                return Consts.TAG_ALPACA_MONTHLY;
            if (freq == "MPKS")
                return Consts.TAG_MYPAK_SOILD_WEEKLY;
            if (freq == "MPKSF")
                return Consts.TAG_MYPAK_SOILD_FORTNIGHTLY;
            if (freq == "MPKSM")
                return Consts.TAG_MYPAK_SOILD_MONTHLY;
            if (freq == "MPKSU")
                return Consts.TAG_MYPAK_SOILD_WEEKLY_UNITDOSE;
            if (freq == "MPKP")
                return Consts.TAG_MYPAK_PERF_WEEKLY;
            if (freq == "MPKPF")
                return Consts.TAG_MYPAK_PERF_FORTNIGHTLY;
            if (freq == "MPKPM")
                return Consts.TAG_MYPAK_PERF_MONTHLY;
            if (freq == "MPKPU")
                return Consts.TAG_MYPAK_PERF_WEEKLY_UNITDOSE;
            if (freq == "MPKT")
                return Consts.TAG_MYPAK_TRIFOLD_WEEKLY;
            if (freq == "MPKTF")
                return Consts.TAG_MYPAK_TRIFOLD_FORTNIGHTLY;
            if (freq == "MPKTM")
                return Consts.TAG_MYPAK_TRIFOLD_MONTHLY;

            return "";
        }

        public bool IsUnitDose
        {
            get
            {
                // Only the P and R weekly or monthly unit-dose codes qualify. The exclusions never
                // change the result, because those codes are not Spak, MedicoPak or Alpaca.
                return ((IsWeeklyUnitDose || IsMonthlyUnitDose) && !IsSpak && ! IsMedicoPak && !IsAlpaca);
            }
        }

        public bool IsPackingUnitDose
        {
            get
            {
                // Adds the Alpaca and MyPak weekly unit-dose codes to the packing check.
                return ((IsPackingWeeklyUnit || IsMonthlyUnitDose) && !IsSpak && !IsMedicoPak);
            }
        }

        /// <summary>
        /// Narrower than IsPackingWeeklyUnitDose: only PWU and RWU count here.
        /// </summary>
        public bool IsWeeklyUnitDose
        {
            get { return (frequency == "PWU" || frequency == "RWU" ); }
        }

        /// <summary>
        /// IsPackingWeeklyUnitDose and IsPackingWeeklyUnit test the same five codes, so they always
        /// agree.
        /// </summary>
        public bool IsPackingWeeklyUnitDose
        {
            get { return (frequency == "PWU" || frequency == "RWU" || frequency == "APAWU" || frequency == "MPKSU" || frequency == "MPKPU"); }
        }
        
        public bool IsPackingWeeklyUnit
        {
            get { return (frequency == "PWU" || frequency == "RWU" || frequency == "APAWU" || frequency == "MPKSU" || frequency == "MPKPU"); }
        }

        public bool IsMonthlyUnitDose
        {
            get { return (frequency == "PMU" || frequency == "RMU"); }
        }

        public bool IsWeeklyMultiDose
        {
            get { return (frequency == "PWM" || frequency == "RWM"); }
        }
        public bool IsSpak
        {
            get { return frequency == "SPAK"; }
        }

        /// <summary>
        /// The four APA* codes; APAWU is also one of the packing weekly unit-dose codes.
        /// </summary>
        public bool IsAlpaca
        {
            get { return frequency == "APAM" || frequency == "APAF" || frequency == "APAW" || frequency == "APAWU"; }
        }

        public bool IsMedicoPak
        {
            get { return (frequency == "MPAK" || frequency == "MPAKF" || frequency == "MPAKM"); }
        }

        public bool IsMyPakSolid
        {
            get { return frequency == "MPKS" || frequency == "MPKSU" || frequency == "MPKSF" || frequency == "MPKSM"; }
        }

        public bool IsMyPakPerf
        {
            get { return frequency == "MPKP" || frequency == "MPKPU" || frequency == "MPKPF" || frequency == "MPKPM"; }
        }

        public bool IsMyPakTrifold
        {
            get
            {
                // Trifold is true either from the frequency itself, or from a trifold MyPak format
                // when UseMyPakBlisterFormat is on.
                return (frequency == "MPKT" || frequency == "MPKTF" || frequency == "MPKTM" ||
                      ((MyPakBlisterFormat == "MPKT" || MyPakBlisterFormat == "MPKTF" || MyPakBlisterFormat == "MPKTM") && UseMyPakBlisterFormat)
                      );
            }
        }

        /// <summary>
        /// Only the format half of IsMyPakTrifold: true for a trifold format with
        /// UseMyPakBlisterFormat on, whatever the stored frequency.
        /// </summary>
        public bool IsMyPakTrifoldAutoAlpaca
        {
            get { return ((MyPakBlisterFormat == "MPKT" || MyPakBlisterFormat == "MPKTF" || MyPakBlisterFormat == "MPKTM") && UseMyPakBlisterFormat); }
        }       

        /// <summary>
        /// As IsMyPakTrifold includes the format test, a facility stored as APAW with format MPKT
        /// and the flag on counts as IsMyPak while IsAlpaca is still true.
        /// </summary>
        public bool IsMyPak
        {
            get { return IsMyPakTrifold || IsMyPakSolid || IsMyPakPerf; }
        }

        /// <summary>
        /// These read the stored frequency only; PMU and RMU are not counted as monthly here,
        /// though IsMonthlyUnitDose is true for them.
        /// </summary>
        public bool IsFortnightly
        {
            get { return (frequency == "APAF" || frequency == "MPKSF" || frequency == "MPKPF" || frequency == "MPKTF" || frequency == "MPAKF"); }
        }
        
        public bool IsMonthly
        {
            get { return (frequency == "APAM" || frequency == "MPKSM" || frequency == "MPKPM" || frequency == "MPKTM" || frequency == "MPAKM"); }
        }

        /// <summary>
        /// True for the APA*, SPAK, MPAK* and MPKP* codes; the solid and trifold MPK* codes and the
        /// P and R codes give false.
        /// </summary>
        public bool IsShowAsBottomUpInBlisterView()
        {
            if (this.IsAlpaca || this.IsSpak || this.IsMedicoPak || this.IsMyPakPerf)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Joins address, suburb, state and postcode with ", ", leaving out blank parts after the
        /// first. Example: address "A", suburb "B", blank state and postcode "C" give "A, B, C"; a
        /// null address with suburb "B" gives ", B".
        /// </summary>
        public String FullAddress
        {
            get
            {
                String addrs = address;

                if (!string.IsNullOrWhiteSpace(suburb))
                {
                    addrs = String.Format("{0}, {1}", addrs, suburb);
                }

                if (!string.IsNullOrWhiteSpace(state))
                {
                    addrs = String.Format("{0}, {1}", addrs, state);
                }

                if (!string.IsNullOrWhiteSpace(postcode))
                {
                    addrs = String.Format("{0}, {1}", addrs, postcode);
                }

                return addrs;
            }
        }

        /// <summary>
        /// Allows to save new Facility record with pre-defined unique ID
        /// </summary>
        /// <returns>Facility primary key</returns>
        public int SmartSave()
        {
            // Stamped in UTC before either the insert or the update path runs.
            LastUpdate = DateTime.UtcNow;
            // The cached next-cycle dates are cleared before saving so later reads work them out
            // again from the saved settings.
            _sachetNextPackCycle = null; //Need to flush next PackCycle calculation otherwise other prop will get old value
            _blisterNextPackCycle = null;
            // The key is assigned, not generated by the database, so a new record takes its next
            // ID from KeyKeeper before it is inserted.
            if (_id == 0)
            {
                _id = KeyKeeper.GetNextID(Consts.KEY_FACILITY);

                this.CreateAndFlush();
            }
            else
            {
                this.UpdateAndFlush();
            }

            // Returns the key in use, whether newly taken or already set.
            return _id;
        }

        /// <summary>
        /// Checks whether Facility record exist in database for given ID value
        /// </summary>
        /// <param name="id">ID value to look for </param>
        /// <returns>TRUE  - if record found, 
        ///          FALSE - otherwise</returns>
        public static bool IsExistingID(int id)
        {
            // Runs a scalar HQL query for the key; any returned row means the record exists.
            bool isExisting = false;

            // The ID is an int, so formatting it into the query text cannot add anything beyond
            // digits.
            string query = string.Format("select p.Id from Facility p where p.Id = {0}", id);

            var objectList = new SimpleQuery<object>(typeof(Facility), query).Execute();



            if (objectList.Count() > 0)
            {
                isExisting = true;
            }

            return isExisting;
        }

        /// <summary>
        /// Implement CompareTo method of IComparable interface to provide default Facility sorting by Name
        /// </summary>
        public int CompareTo(Facility other)
        {
            // Sorts by name. A null name on this object throws.
            return this.name.CompareTo(other.name);
        }

        /// <summary>
        /// Queries for the last sachet order on every read; the answer is not cached.
        /// </summary>
        [JsonIgnore]
        public bool HasSachetOrders
        {
            get { return SachetOrder.FindLastOrder(this) != null; }
        }

        /// <summary>
        /// Builds a LINQ query on the current NHibernate session; the pharmacy filter is added only
        /// when one is given, and the query runs at ToList.
        /// </summary>
        public static List<DatabaseModels.Facility> FindFacilityByPharmacy(Guid? pharmacyGuId = null)

        {
            var session = Utils.GetCurrentSession();
            var query = from f in session.Query<Facility>() select f;
            // With no pharmacy given, every facility is returned.
            if (pharmacyGuId != null)
            {
                query = query.Where(f => f.PharmacyGuid == pharmacyGuId);
            }
            return query.ToList();
        }

        /// <summary>
        /// Looks only at the default timeslots, not the short-course ones; a single non-empty slot
        /// is enough to return true.
        /// </summary>
        public bool IsTimeSlotSet()
        {
            if (!string.IsNullOrEmpty(DefaultTimeslot1)
                || !string.IsNullOrEmpty(DefaultTimeslot2)
                || !string.IsNullOrEmpty(DefaultTimeslot3)
                || !string.IsNullOrEmpty(DefaultTimeslot4)
                || !string.IsNullOrEmpty(DefaultTimeslot5)
                || !string.IsNullOrEmpty(DefaultTimeslot6)
                || !string.IsNullOrEmpty(DefaultTimeslot7)
                || !string.IsNullOrEmpty(DefaultTimeslot8)
                )

                return true;
            else
                return false;

        }
        public static Facility[] FindAvailablePackingFac()
        {
            // Facilities with no packing bay assigned are the ones free to be given one.
            return (Facility[])FindAll(typeof(Facility), Restrictions.IsNull(("PackingBay")));
        }
        /// <summary>
        /// Filters on the id of the related PackingBay through the association path, so facilities
        /// with no bay never match.
        /// </summary>
        public static Facility[] FindFacilitiesByPackingId(int packBayId)
        {
            return (Facility[])FindAll(typeof(Facility), Restrictions.Eq(("PackingBay.PackingBayId"),packBayId));
        }

        /// <summary>
        /// Returns the stored Frequency unchanged unless UseMyPakBlisterFormat is on and a format
        /// is set. Within the MPKS and MPKP formats, APAF, APAM and APAWU become the fortnightly,
        /// monthly and unit-dose forms and every other code becomes the weekly form.
        /// </summary>
        public string GetFrequency() 
        {
            
            string freq = "";
            
            // The MyPak format changes the APA* frequency into the matching MyPak code. Example:
            // format MPKP with frequency APAF gives MPKPF. Any other format string gives an empty
            // result.
            if (UseMyPakBlisterFormat && !string.IsNullOrEmpty(MyPakBlisterFormat))
            {
                if (MyPakBlisterFormat == "MPKS") 
                {
                    // Frequency here is whatever code is stored, not only an APA* one; PWU, for
                    // instance, falls to the default and becomes MPKS.
                    switch (Frequency)
                    {
                        case "APAF":
                            freq = "MPKSF";
                            break;
                        case "APAM":
                            freq = "MPKSM";
                            break;
                        case "APAWU":
                            freq = "MPKSU";
                            break;
                        default:
                            freq = "MPKS";
                            break;
                    }

                } 
                else if (MyPakBlisterFormat == "MPKP")
                {
                    switch (Frequency)
                    {
                        case "APAF":
                            freq = "MPKPF";
                            break;
                        case "APAM":
                            freq = "MPKPM";
                            break;
                        case "APAWU":
                            freq = "MPKPU";
                            break;
                        default:
                            freq = "MPKP";
                            break;
                    }
                }
                else if (MyPakBlisterFormat == "MPKT")
                {
                    switch (Frequency)
                    {
                        case "APAF":
                            freq = "MPKTF";
                            break;
                        case "APAM":
                            freq = "MPKTM";
                            break;
                        // The trifold format has no unit-dose form, so APAWU and every other
                        // frequency map to the weekly MPKT.
                        case "APAW":
                        default:
                            freq = "MPKT";
                            break;
                    }
                }

                return freq;

            }
            else
            {
                return Frequency;
            }
        }

        /// <summary>
        /// Loads every Facility entity, then builds a FacilityData from each and replaces its Freq
        /// with the display text of the mapped frequency.
        /// </summary>
        public static FacilityData[] GetFacilityDataList()
        {
            Facility[] facArr = FindAll();
            List<FacilityData> facDataList = new List<FacilityData>();
            foreach(Facility fac in facArr)
            {
                // The list shows the mapped code; the loaded facility keeps its own Frequency, so
                // a later flush of the session does not write the mapped value to the database.
                FacilityData fd = new FacilityData(fac);
                fd.Freq = _freq(fac.GetFrequency());
                facDataList.Add(fd);
            }
            return facDataList.ToArray();
        }

        /// <summary>
        /// Insert and Update are off in the mapping, so the database value is only loaded, never
        /// written back.
        /// </summary>
        [Property(Column = "RowVersion", Update = false, Insert = false)]
        protected byte[] rowVersion { get; set; }

        public string RowVersion
        {
            get
            {
                // The version is set only by the database and is sent as Base64 text.
                if (rowVersion != null)
                    return Convert.ToBase64String(rowVersion);
                else
                    return null;
            }
        }

        /// <summary>
        /// Example: blister start Monday the 1st, weekly, today Thursday the 11th: the loop gives
        /// the 8th, still before today, then the 15th, which is returned and cached.
        /// </summary>
        public DateTime? BlisterNextPackCycle
        {
            get
            {
                // Cached result. SmartSave clears it so the value is worked out again after the
                // start date or cycle changes.
                if (_blisterNextPackCycle != null)
                    return _blisterNextPackCycle;

                // Years of 1900 or earlier are taken as "no date set".
                if (BlisterPackingStartDate.HasValue && BlisterPackingStartDate.Value.Year > Consts.NULL_YEAR)
                {
                    // A start date with no cycle code gives no date and caches nothing, so the
                    // check runs again on the next read.
                    if(string.IsNullOrEmpty(BlisterPackingCycle))
                        return null;

                    DateTime PackStartDate = Utils.ToStartOfDay(BlisterPackingStartDate.Value);
                    // Steps forward whole cycles until the date reaches today or later, so a start
                    // date of today is returned unchanged. Only W, F and M step it; an unknown
                    // cycle code gives no date.
                    while (PackStartDate.Date < DateTime.Now.Date)
                    {
                        switch (BlisterPackingCycle)
                        {
                            case WEEKLY_PACKING_CYCLE:
                                PackStartDate = PackStartDate.AddDays(7);
                                break;
                            case FORTNIGHTLY_PACKING_CYCLE:
                                PackStartDate = PackStartDate.AddDays(14);
                                break;
                            case MONTHLY_PACKING_CYCLE:
                                PackStartDate = PackStartDate.AddDays(28);
                                break;
                            default:
                                return null;
                        }
                    }
                    // Kept until SmartSave clears it; a read on a later day on the same object
                    // returns this same date even once it has passed.
                    _blisterNextPackCycle = PackStartDate;
                    return PackStartDate;
                }
                return null;
            }
        }

        /// <summary>
        /// Built from the non-nullable PackingStartDate and PackingCycle, the same columns that
        /// CalculateDateRange and DaysInCycle read.
        /// </summary>
        public DateTime? SachetNextPackCycle
        {
            get
            {
                if (_sachetNextPackCycle != null)
                    return _sachetNextPackCycle;

                // A non-nullable date of 1900 or earlier means the sachet start date was never
                // set.
                if (PackingStartDate.Year <= Consts.NULL_YEAR)
                {
                    return null;
                }

                // A set start date without a cycle code gives no date and caches nothing.
                if (string.IsNullOrEmpty(PackingCycle))
                    return null;

                DateTime PackStartDate = Utils.ToStartOfDay(PackingStartDate);
                // Same stepping as the blister date, but driven by PackingCycle and
                // PackingStartDate. Any code other than W, F or M gives no date.
                while (PackStartDate.Date < DateTime.Now.Date)
                {
                    switch (PackingCycle)
                    {
                        case WEEKLY_PACKING_CYCLE:
                            PackStartDate = PackStartDate.AddDays(7);
                            break;
                        case FORTNIGHTLY_PACKING_CYCLE:
                            PackStartDate = PackStartDate.AddDays(14);
                            break;
                        case MONTHLY_PACKING_CYCLE:
                            PackStartDate = PackStartDate.AddDays(28);
                            break;
                        default:
                            return null;
                    }
                }
                _sachetNextPackCycle = PackStartDate;
                return PackStartDate;
            }
        }
        /// <summary>
        /// Return nextpackcycle base on packType With null sefty
        /// </summary>
        public DateTime? NextPackCycle
        {
            // Blister and sachet facilities get only their own date. For the any type, example:
            // blister the 15th and sachet the 12th give the 12th; a null blister date gives the
            // sachet date, which may itself be null.
            get
            {
                if (IsBlister)
                {
                    return BlisterNextPackCycle;
                }
                else if (IsSachet)
                {
                    return SachetNextPackCycle;
                }
                else if (IsAnyPackType)
                {
                    //When it is anytype return the older one;
                    var bpDate = BlisterNextPackCycle;
                    var spDate = SachetNextPackCycle;
                    // When both dates exist, the earlier one is returned; otherwise the one that exists.
                    if (bpDate == null || (spDate != null && bpDate > spDate))
                        return SachetNextPackCycle;
                    // A second read of the getter; a date found by the first read comes back from
                    // the cache without stepping again.
                    return BlisterNextPackCycle;
                }
                // Reached only for a PackType other than B, S, A or null.
                return null;
            }
        }
    }

}
