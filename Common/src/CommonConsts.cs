/*
 * Names the pharmacy settings by text key. Every constant's value is the same text as its
 * identifier, so a setting stored under a key is found again only while that text stays as it is,
 * and the 65 keys are listed in ordinal order of their names.
 */
namespace Common
{
    /// <summary>
    /// Keys of the pharmacy settings, as read and written by name (UserSettings.Get/Set).
    /// </summary>
    public static class CommonConsts
    {
        /// <summary>
        /// Being const, each value is copied into the calling code when that code is built, so
        /// changing a value takes effect in a caller only after the caller is rebuilt.
        /// </summary>
        public const string DAA_VOLUME_MAX_YEAR = "DAA_VOLUME_MAX_YEAR";
        public const string DRUG_PHOTO_DOWNLOAD_URL = "DRUG_PHOTO_DOWNLOAD_URL";
        /// <summary>
        /// Both FOIL_ and FRONT_LABEL_ keys hold a drug-name length and a maximum item count per
        /// blister; they are separate keys, so setting one label's values leaves the other's
        /// unchanged.
        /// </summary>
        public const string FOIL_DRUG_NAME_LENGTH = "FOIL_DRUG_NAME_LENGTH";
        public const string FOIL_MAX_ITEM_PER_BLISTER = "FOIL_MAX_ITEM_PER_BLISTER";
        public const string FREDPAK_DBFS_FOLDER = "FREDPAK_DBFS_FOLDER";
        public const string FRONT_LABEL_DRUG_NAME_LENGTH = "FRONT_LABEL_DRUG_NAME_LENGTH";
        public const string FRONT_LABEL_MAX_ITEM_PER_BLISTER = "FRONT_LABEL_MAX_ITEM_PER_BLISTER";
        public const string FRONT_LABEL_PRN_DRUG_NAME_LENGTH = "FRONT_LABEL_PRN_DRUG_NAME_LENGTH";
        public const string FRONT_LABEL_SHOW_PACK_START_DATE = "FRONT_LABEL_SHOW_PACK_START_DATE";
        public const string FRONT_LABEL_UNIT_DOSE_DRUG_NAME_LENGTH = "FRONT_LABEL_UNIT_DOSE_DRUG_NAME_LENGTH";
        public const string HIDE_DOCTOR_SIGNATURE_IN_PATIENT_CHECKING_SHEET = "HIDE_DOCTOR_SIGNATURE_IN_PATIENT_CHECKING_SHEET";
        public const string LIST_PATIENT_BY_ROOM = "LIST_PATIENT_BY_ROOM";
        /// <summary>
        /// The LOTS_ keys hold a database folder and SQL connection values side by side, with
        /// LOTS_USE_SQL as a key of its own, so both sets can be stored at once.
        /// </summary>
        public const string LOTS_DATABASE_FOLDER = "LOTS_DATABASE_FOLDER";
        public const string LOTS_SQL_DATABASE = "LOTS_SQL_DATABASE";
        public const string LOTS_SQL_HOST = "LOTS_SQL_HOST";
        public const string LOTS_SQL_PASSWORD = "LOTS_SQL_PASSWORD";
        public const string LOTS_SQL_USERNAME = "LOTS_SQL_USERNAME";
        public const string LOTS_SQL_USE_TRUSTED_CONNECTION = "LOTS_SQL_USE_TRUSTED_CONNECTION";
        public const string LOTS_USE_SQL = "LOTS_USE_SQL";
        public const string MAX_DAYS_FOR_LOTS_SCRIPT = "MAX_DAYS_FOR_LOTS_SCRIPT";
        /// <summary>
        /// The key text must stay exactly as written, letter for letter, since a lookup by name
        /// matches only this spelling.
        /// </summary>
        public const string NO_PRINTING_UNPACKITEMS_IN_FRONTLABLES = "NO_PRINTING_UNPACKITEMS_IN_FRONTLABLES";
        public const string PRACTICOUNT_PACKING_FOR_UNIT_DOSE = "PRACTICOUNT_PACKING_FOR_UNIT_DOSE";
        public const string PRACTICOUNT_RECORD_DATE_PACKED_BY_PACKER = "PRACTICOUNT_RECORD_DATE_PACKED_BY_PACKER";
        public const string PRINT_DIRECTION_IN_UNIT_DOSE_FRONT_LABEL = "PRINT_DIRECTION_IN_UNIT_DOSE_FRONT_LABEL";
        /// <summary>
        /// Among the PRINT_ keys, ordinal order puts PRINT_DOB and
        /// PRINT_DOSAGE_IN_UNIT_DOSE_FRONT_LABEL before PRINT_DO_NOT_CRUSH, because the underscore
        /// sorts after the letters; a new key goes where its full text falls.
        /// </summary>
        public const string PRINT_DOB = "PRINT_DOB";
        public const string PRINT_DOSAGE_IN_UNIT_DOSE_FRONT_LABEL = "PRINT_DOSAGE_IN_UNIT_DOSE_FRONT_LABEL";
        public const string PRINT_DO_NOT_CRUSH = "PRINT_DO_NOT_CRUSH";
        public const string PRINT_FOIL_IN_REVERSE = "PRINT_FOIL_IN_REVERSE";
        public const string PRINT_FOIL_LABEL = "PRINT_FOIL_LABEL";
        public const string PRINT_GENERIC_NAME_FIRST = "PRINT_GENERIC_NAME_FIRST";
        public const string PRINT_GENERIC_NAME_STRENGTH_FORM_ONLY = "PRINT_GENERIC_NAME_STRENGTH_FORM_ONLY";
        /// <summary>
        /// As with the unpack key above, this text is matched as spelled, so changing it would
        /// leave the value stored under the old text unread.
        /// </summary>
        public const string PRINT_NURSENAMES_INITITALS_IN_SIGNINGSHEETS = "PRINT_NURSENAMES_INITITALS_IN_SIGNINGSHEETS";
        public const string PRINT_PACK_NUMBER = "PRINT_PACK_NUMBER";
        public const string PRINT_SPAK_FOIL_IN_REVERSE = "PRINT_SPAK_FOIL_IN_REVERSE";
        public const string PRINT_SPECIFIC_DAY_FRONT_LABEL = "PRINT_SPECIFIC_DAY_FRONT_LABEL";
        public const string PRINT_TRADE_NAME_STRENGTH_FORM_ONLY = "PRINT_TRADE_NAME_STRENGTH_FORM_ONLY";
        public const string SACHET_DAT_FILE_EXPORT_FOLDER = "SACHET_DAT_FILE_EXPORT_FOLDER";
        public const string SETTING_DAA_COMMUNITY_PATIENT_ONLY = "SETTING_DAA_COMMUNITY_PATIENT_ONLY";
        public const string SETTING_DAA_FOIL = "SETTING_DAA_FOIL";
        public const string SETTING_DAA_FRONTLABEL = "SETTING_DAA_FRONTLABEL";
        public const string SHOW_DATES_IN_WEEKLY_PPAK = "SHOW_DATES_IN_WEEKLY_PPAK";
        public const string SOLRENIA_DBFS_FOLDER = "SOLRENIA_DBFS_FOLDER";
        public const string SOLRENIA_DRUG_ONLY = "SOLRENIA_DRUG_ONLY";
        /// <summary>
        /// The SPAK_ keys hold bubble font, gap, size and position, margins, paper size and a
        /// drug-photo choice, each under its own key.
        /// </summary>
        public const string SPAK_BUBBLE_FONT = "SPAK_BUBBLE_FONT";
        public const string SPAK_BUBBLE_GAP = "SPAK_BUBBLE_GAP";
        public const string SPAK_BUBBLE_HEIGHT = "SPAK_BUBBLE_HEIGHT";
        public const string SPAK_BUBBLE_LEFT = "SPAK_BUBBLE_LEFT";
        public const string SPAK_BUBBLE_TOP = "SPAK_BUBBLE_TOP";
        public const string SPAK_BUBBLE_WIDTH = "SPAK_BUBBLE_WIDTH";
        public const string SPAK_LEFT_MARGIN = "SPAK_LEFT_MARGIN";
        public const string SPAK_PAPER_HEIGHT = "SPAK_PAPER_HEIGHT";
        public const string SPAK_PAPER_WIDTH = "SPAK_PAPER_WIDTH";
        public const string SPAK_PRINT_DRUG_PHOTO = "SPAK_PRINT_DRUG_PHOTO";
        public const string SPAK_TOP_MARGIN = "SPAK_TOP_MARGIN";
        public const string TURN_OFF_SMART_FOIL = "TURN_OFF_SMART_FOIL";
        public const string TURN_ON_BLISTER = "TURN_ON_BLISTER";
        public const string USE_ACROBAT_FOR_PREVIEW = "USE_ACROBAT_FOR_PREVIEW";
        public const string USE_PRINTER_PAPER_SIZE_FOR_SPAK = "USE_PRINTER_PAPER_SIZE_FOR_SPAK";
        public const string WANT_TO_IMPORT_NEW_DRUGS_FROM_SOLRENIA = "WANT_TO_IMPORT_NEW_DRUGS_FROM_SOLRENIA";
        /// <summary>
        /// The WEBSTER_ keys hold SQL database and login values next to two separate choice keys,
        /// WEBSTER_USE_ACCESS and WEBSTER_USE_SQL.
        /// </summary>
        public const string WEBSTER_SQL_DATABASE = "WEBSTER_SQL_DATABASE";
        public const string WEBSTER_SQL_PASSWORD = "WEBSTER_SQL_PASSWORD";
        public const string WEBSTER_SQL_TRUSTED_CONNECTION = "WEBSTER_SQL_TRUSTED_CONNECTION";
        public const string WEBSTER_SQL_USERNAME = "WEBSTER_SQL_USERNAME";
        public const string WEBSTER_USE_ACCESS = "WEBSTER_USE_ACCESS";
        public const string WEBSTER_USE_SQL = "WEBSTER_USE_SQL";
    }
}
