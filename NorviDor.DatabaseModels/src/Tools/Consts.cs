/*
 * Shared values the models use instead of repeating literals: KeyKeeper key names, the 1900
 * no-date sentinel, codes stored in facility, drug and VPB history columns, the licensing endpoint
 * and the pack-format display names. All are const except EmptyDate and URL_BELBEVEX_API, which
 * are static readonly and set once, when the class is first touched. Const values are copied into
 * calling assemblies when those assemblies build, so changing one needs its callers rebuilt.
 */
using System;

namespace NorviDor.Tools
{
    /// <summary>
    /// Constants shared by the models: the KeyKeeper key names, the "no date" values and the codes
    /// stored in the tables.
    /// </summary>
    public static class Consts
    {
        // KeyKeeper keys, one per table with an assigned primary key.
        public const string KEY_DELIVERY_MANIFEST = "DELIVERY_MANIFEST";
        /// <summary>
        /// Each name is a KEY_NAME row that KeyKeeper.GetNextID locks and advances; renaming a key
        /// makes GetNextID create a fresh row starting at 1, so that table's ids would restart.
        /// </summary>
        public const string KEY_DIRECTION = "DIRECTION";
        public const string KEY_DOCTOR = "DOCTOR";
        public const string KEY_DRUG = "DRUG";
        public const string KEY_FACILITY = "FACILITY";
        public const string KEY_FOIL = "FOIL";
        public const string KEY_FREDNXT_RPTS_LEFT = "FREDNXT_RPTS_LEFT";
        public const string KEY_LICENSE = "LICENSE";
        public const string KEY_MAPPING_LOG = "MAPPING_LOG";
        public const string KEY_MEDCHANGE_HISTORY = "MEDCHANGE_HISTORY";
        public const string KEY_MED_PROFILE_COMMENT = "MED_PROFILE_COMMENT";
        public const string KEY_PATIENT = "PATIENT";
        public const string KEY_PATIENT_ALLERGY = "PATIENT_ALLERGY";
        public const string KEY_PATIENT_CHANGE_LOG = "PATIENT_CHANGE_LOG";
        public const string KEY_PATIENT_CHECK_LOG = "PATIENT_CHECK_LOG";
        public const string KEY_PATIENT_DOCUMENT = "PATIENT_DOCUMENT";
        public const string KEY_PATIENT_ORDER_LOG = "PATIENT_ORDER_LOG";
        public const string KEY_PHARMACY = "PHARMACY";
        public const string KEY_PHARMACY_SETTING = "PHARMACY_SETTING";
        public const string KEY_PRESCRIPTION = "PRESCRIPTION";
        public const string KEY_SACHET_ORDER = "SACHET_ORDER";
        public const string KEY_SCRIPT_TRACKING = "SCRIPT_TRACKING";
        public const string KEY_SUBSCRIPTION = "SUBSCRIPTION";
        public const string KEY_USER = "USER";
        public const string KEY_USER_ROLE = "USER_ROLE";
        public const string KEY_VERSION_INFORMATION = "VERSION_INFORMATION";
        public const string KEY_VPB_BALANCE = "VPB_BALANCE";
        public const string KEY_VPB_HISTORY = "VPB_HISTORY";

        /// <summary>
        /// The stored "no date" value; dates with a year at or below NULL_YEAR count as unset.
        /// </summary>
        public static readonly DateTime EmptyDate = new DateTime(1900, 1, 1);
        /// <summary>
        /// Keep this equal to EmptyDate.Year: Utils.toDT returns EmptyDate for unparsable text, and
        /// IsValidDate rejects that value only because its year is not above NULL_YEAR.
        /// </summary>
        public const int NULL_YEAR = 1900;

        // Facility.iCareHealth, Facility.ForCommunity and Facility.Manifest values.
        public const int CONNECT_TO_ICAREHEALTH = 1;
        /// <summary>
        /// The codes overlap across fields: FOR_NURSING_HOME, PICKUP and CONNECT_TO_ICAREHEALTH are
        /// all 1, so compare a column only with its own constants.
        /// </summary>
        public const int FOR_COMMUNITY_PATIENT = 0;
        public const int FOR_NURSING_HOME = 1;
        public const int PICKUP = 1;
        public const int DELIVERY = 2;

        /// <summary>
        /// Drug.Status of drugs taken over from the Solrenia drug file.
        /// </summary>
        public const string SOLRENIA_DATA = "S";
        public const string UNKNOWN_DRUG_CODE = "UNKNOWN";
        public const string BLANK_SUBSTITUTED_DRUG_CODE = "0";
        public const string SYSTEM_USER = "SYSTEM";
        public const string CATEGORY_PRESCRIPTION = "PRESCRIPTION";

        /// <summary>
        /// Base URL of the licensing API, a setting (environment BELBEVEX_API_URL).
        /// </summary>
        public static readonly string URL_BELBEVEX_API = Environment.GetEnvironmentVariable("BELBEVEX_API_URL") ?? "http://127.0.0.1/api/";
        /// <summary>
        /// Relative path with no leading slash; the base URL's default keeps a trailing "/". A
        /// BELBEVEX_API_URL value is read only once, so changing it needs a restart, and if the two
        /// are concatenated, that value needs its own trailing slash.
        /// </summary>
        public const string ACTION_CHECK_PHARMACY = "pharmacy/check";

        // VPB_HISTORY.TRANS_TYPE values (at most 4 characters).
        public const string VPB_PACKING = "PAK";
        /// <summary>
        /// SWAP is the only four-letter code; the rest use three.
        /// </summary>
        public const string VPB_DISPENSING = "DIS";
        public const string VPB_ADJUST = "ADJ";
        public const string VPB_SWAP = "SWAP";
        public const string VPB_MERGE = "MRG";

        // Display names of the pack formats (Facility.zFreq).
        public const string TAG_MEDICOPAK_WEEKLY = "Weekly MedicoPak";
        /// <summary>
        /// Values read frequency, an optional Unit-Dose, then format, e.g. "Weekly Unit-Dose
        /// Alpaca"; only weekly packs have a unit-dose variant, and MedicoPak and MyPak Trifold
        /// have none. Facility.zFreq stores these texts, so renaming a value stops it matching rows
        /// already saved.
        /// </summary>
        public const string TAG_MEDICOPAK_FORTNIGHTLY = "Fortnightly MedicoPak";
        public const string TAG_MEDICOPAK_MONTHLY = "Monthly MedicoPak";
        public const string TAG_ALPACA_WEEKLY = "Weekly Alpaca";
        public const string TAG_ALPACA_WEEKLY_UNITDOSE = "Weekly Unit-Dose Alpaca";
        public const string TAG_ALPACA_FORTNIGHTLY = "Fortnightly Alpaca";
        public const string TAG_ALPACA_MONTHLY = "Monthly Alpaca";
        public const string TAG_MYPAK_SOILD_WEEKLY = "Weekly MyPak Solid";
        public const string TAG_MYPAK_SOILD_FORTNIGHTLY = "Fortnightly MyPak Solid";
        public const string TAG_MYPAK_SOILD_MONTHLY = "Monthly MyPak Solid";
        public const string TAG_MYPAK_SOILD_WEEKLY_UNITDOSE = "Weekly Unit-Dose MyPak Solid";
        public const string TAG_MYPAK_PERF_WEEKLY = "Weekly MyPak Perforated";
        public const string TAG_MYPAK_PERF_FORTNIGHTLY = "Fortnightly MyPak Perforated";
        public const string TAG_MYPAK_PERF_MONTHLY = "Monthly MyPak Perforated";
        public const string TAG_MYPAK_PERF_WEEKLY_UNITDOSE = "Weekly Unit-Dose MyPak Perforated";
        public const string TAG_MYPAK_TRIFOLD_WEEKLY = "Weekly MyPak Trifold";
        public const string TAG_MYPAK_TRIFOLD_FORTNIGHTLY = "Fortnightly MyPak Trifold";
        public const string TAG_MYPAK_TRIFOLD_MONTHLY = "Monthly MyPak Trifold";
    }
}
