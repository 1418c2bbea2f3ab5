/*
 * Holds the program's per-pharmacy settings in memory and moves them between a pharmacy record,
 * two local text files and the print margin registry. Most options live in one PPPConfig object
 * that is stored as JSON on CurrentPharmacy. The many wrapper properties and the string-keyed Get
 * and Set pair all read or write that object, while only Save, SavePPPConfig and a few setters
 * persist it. The dose-aid config is loaded on its own path, which tries two stored byte sources
 * and then a JSON file. LoadPPPConfig must run after CurrentPharmacy is set: it replaces
 * PPPConfiguration, then syncs the SQL details with MyScript.txt and applies the print margins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Data;
using System.Collections;
using System.Windows.Forms;

using NorviDor.Tools;
using Common;
using NLog;

namespace NorviDor.DatabaseModels.Services
{
    /// <summary>
    /// Most members dereference PPPConfiguration or CurrentPharmacy without a null check. The
    /// constructor creates a default PPPConfiguration and LoadPPPConfig never leaves it null, so
    /// only code that assigns that property directly can put a null there.
    /// </summary>
    public class UserSettings
    {
        private const String SETTING_FILE = "ppp.settings";

        /// <summary>
        /// Folder passed to the constructor; LoadMyScriptSetting reads and writes MyScript.txt
        /// here, so the process needs write access to it when the dispensing system is MyScript.
        /// </summary>
        private String fpath;
        /// <summary>
        /// Shared by all instances; Set logs rejected values through it, and SavePPPConfig and
        /// loadPharmacySetting write debug lines with it.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts as an empty User created by the constructor, so readers get an object rather than
        /// null until a real user is assigned.
        /// </summary>
        public User CurrentUser { get; set; }
        Hashtable settings = new Hashtable();

        /// <summary>
        /// The margin fields are filled by LoadPrinterSetting, either from the .margin file beside
        /// the executable or from PPPConfiguration. They hold zero until the first load.
        /// </summary>
        private decimal foilTop;
        public decimal FoilTop
        {
            // Every read reruns LoadPrinterSetting, so the value reflects the margin file at the
            // moment of the call and all template margins are pushed to NGraphics again as a side
            // effect; reading in a loop rereads the file each time.
            get
            {
                LoadPrinterSetting();
                return foilTop;
            }
        }

        private decimal foilLeft;
        public decimal FoilLeft
        {
            get
            {
                LoadPrinterSetting();
                return foilLeft;
            }
        }

        private decimal frontLabelTop;
        public decimal FrontLabelTop
        {
            get
            {
                LoadPrinterSetting();
                return frontLabelTop;
            }
        }
        private decimal frontLabelLeft;
        public decimal FrontLabelLeft
        {
            get
            {
                LoadPrinterSetting();
                return frontLabelLeft;
            }
        }
        /// <summary>
        /// Read by LoadPrinterSetting and passed only to the divider label template; no property
        /// exposes them.
        /// </summary>
        private decimal dividerTop;
        private decimal dividerLeft;

        /// <summary>
        /// Filled only from a margin file of at least 14 lines or from the PPPConfiguration trifold
        /// values; used for the trifold front label template.
        /// </summary>
        private decimal trifoldTop;
        private decimal trifoldLeft;

        //
        // Signing
        //
        private decimal signingTop;
        private decimal signingLeft;

        /// <summary>
        /// Backs nearly every option below. Most wrappers use it without a null check, unlike
        /// ForBelveNix, ForCoPharmacy and ForDoseAid, which test for null first.
        /// </summary>
        public Common.PPPConfig PPPConfiguration { set; get; }
        /// <summary>
        /// Filled only by LoadDoseAidConfig and written out by Save; it stays null until one of
        /// LoadDoseAidConfig's branches assigns it.
        /// </summary>
        public Common.DoseAidConfig DoseAidConfigurations { set; get; }

        /// <summary>
        /// Every Pharmacy* wrapper and PractiCountLicenceGranted read it. The wrappers throw when
        /// it is null, while the load and save methods check it and skip their work.
        /// </summary>
        public Pharmacy CurrentPharmacy { get; set; }
        public String UpdaterProcessName { get; set; }
        public bool IsUsingFirebird { get; set; }
        public string DatabaseName { get; set; }
        public string SqlConnectionString { get; set; }
        /// <summary>
        /// Set from the stored PharmacySettings row by LoadPPPConfig or LoadDoseAidConfig; it stays
        /// null while no row has been found.
        /// </summary>
        public DateTime? LastUpdate { get; set; }


        #region Wrapers for PPPConfiguration
        /// <summary>
        /// These setters change only the in-memory config; a caller must follow with Save or
        /// SavePPPConfig to keep the change.
        /// </summary>
        public String BackupPath
        {
            get { return PPPConfiguration.BackupPath; }
            set { PPPConfiguration.BackupPath = value; }
        }
        public bool IsShowingInactivePatients
        {
            get { return PPPConfiguration.IsShowingInactivePatients; }
            set { PPPConfiguration.IsShowingInactivePatients = value; }
        }
        public bool IsUsingLongInstruction
        {
            get { return PPPConfiguration.IsUsingLongInstruction; }
            set { PPPConfiguration.IsUsingLongInstruction = value; }
        }
        public bool IsUsingColdSeal
        {
            get { return PPPConfiguration.IsUsingColdSeal; }
            set { PPPConfiguration.IsUsingColdSeal = value; }
        }

        public bool IsPrintGenericName
        {
            get { return PPPConfiguration.IsPrintGenericName; }
            set { PPPConfiguration.IsPrintGenericName = value; }
        }

        /// <summary>
        /// Read-only here; the value comes from whatever JSON LoadPPPConfig deserialized, and
        /// LoadMyScriptSetting acts only when it is MyScript.
        /// </summary>
        public DispensingSystem DispensingSystem
        {
            get { return PPPConfiguration.DispensingSystem; }
        }

        public bool IsPrintFoilInResverse
        {
            set { PPPConfiguration.IsPrintFoilInResverse = value; }
            get { return PPPConfiguration.IsPrintFoilInResverse; }
        }

        /// <summary>
        /// True for exactly the three systems compared. Example: DispensingSystem.MyScript gives
        /// false, even though LoadMyScriptSetting fills the Lots SQL fields for that system.
        /// </summary>
        public bool IsLinkedToLots
        {
            get
            {
                return DispensingSystem == DispensingSystem.Lots_MSAccess || DispensingSystem == DispensingSystem.Lots_SQL || DispensingSystem == DispensingSystem.VIPCare;
            }
        }

        #endregion

        /// <summary>
        /// The given path becomes both fpath and StartupDirectory. The object is usable for reads
        /// of defaults right away, but pharmacy data arrives only after CurrentPharmacy is assigned
        /// and the load methods run.
        /// </summary>
        public UserSettings(String _fpath)
        {
            CurrentUser = new User();

            IsUsingFirebird = false;
            fpath = _fpath;
            StartupDirectory = _fpath;
            // CurrentPharmacy has not been assigned yet, so this call returns without loading
            // anything, and DoseAidConfigurations stays null until LoadDoseAidConfig runs with a
            // pharmacy set.
            LoadDoseAidConfig();

            // Gives the unguarded wrappers a default object before any pharmacy is loaded;
            // LoadPPPConfig later replaces it with the pharmacy's stored settings.
            PPPConfiguration = new PPPConfig();
        }

        #region Pharmacy setting
        /// <summary>
        /// All Pharmacy* properties forward to CurrentPharmacy and throw NullReferenceException
        /// when it is null. Setting them edits the pharmacy record, which is written out only when
        /// Save or SavePPPConfig calls SmartSave.
        /// </summary>
        public String PharmacyID
        {
            get { return CurrentPharmacy.PharmacyID; }
            set { CurrentPharmacy.PharmacyID = value; }
        }

        public String PharmacyName
        {
            get { return CurrentPharmacy.Name; }
            set { CurrentPharmacy.Name = value; }
        }

        public String PharmacyPhone
        {
            get { return CurrentPharmacy.Phone; }
            set { CurrentPharmacy.Phone = value; }
        }

        public String PharmacyAddress
        {
            get { return CurrentPharmacy.Address; }
            set { CurrentPharmacy.Address = value; }
        }

        /// <summary>
        /// Despite its name, this wraps the licence key that PractiCountLicenceGranted compares
        /// against the name hash.
        /// </summary>
        public String PharmacyHashCode
        {
            get { return CurrentPharmacy.PractiCountLicenceKey; }
            set { CurrentPharmacy.PractiCountLicenceKey = value; }
        }

        public String PharmacyApprovalNumber
        {
          get { return CurrentPharmacy.ApprovalNumber; }
          set { CurrentPharmacy.ApprovalNumber = value; }
        }
        
        public String PharmacyFax
        {
          get { return CurrentPharmacy.Fax; }
          set { CurrentPharmacy.Fax = value; }
        }
        
        public String PharmacyEmail
        {
          get { return CurrentPharmacy.Email; }
          set { CurrentPharmacy.Email = value; }
        }

        #endregion
        /// <summary>
        /// With a pharmacy set, each assignment reads a field of CurrentPharmacy and writes it back
        /// through the matching wrapper, so the record keeps the same values.
        /// </summary>
        public void loadPharmacySetting()
        {
            logger.Debug("enter loadPharmacySetting");
            if (CurrentPharmacy != null)
            {
                PharmacyApprovalNumber = CurrentPharmacy.ApprovalNumber;
                PharmacyID = CurrentPharmacy.PharmacyID;
                PharmacyName = CurrentPharmacy.Name;
                PharmacyPhone = CurrentPharmacy.Phone;
                PharmacyAddress = CurrentPharmacy.Address;
                PharmacyHashCode = CurrentPharmacy.PractiCountLicenceKey;
                PharmacyFax = CurrentPharmacy.Fax;
            }
            else
            {
                PharmacyApprovalNumber = "";
                PharmacyID = "";
                PharmacyName = "";
                PharmacyPhone = "";
                PharmacyAddress = "";
                PharmacyHashCode = "";
                PharmacyFax = string.Empty;
            }
        }

        /// <summary>
        /// Maps a CommonConsts key to the matching PPPConfiguration value as text. Booleans come
        /// back as True or False and numbers through ToString with the current culture, so the
        /// result can be passed straight back to Set. Keys are compared with ordinal,
        /// case-sensitive equality; key must not be null, because Equals is called on it.
        /// </summary>
        public String Get(String key)
        {
            if (key.Equals(CommonConsts.LIST_PATIENT_BY_ROOM))
            {
                // Example: with IsSortPatientByRoom true this returns "True", which Set accepts
                // unchanged.
                return PPPConfiguration.IsSortPatientByRoom.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_SPAK_FOIL_IN_REVERSE))
            {
                return PPPConfiguration.IsPrintSpakFoilInReverse.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_FOIL_IN_REVERSE))
            {
                return PPPConfiguration.IsPrintFoilInResverse.ToString();
            }
            else if (key.Equals(CommonConsts.USE_PRINTER_PAPER_SIZE_FOR_SPAK))
            {
                return PPPConfiguration.UsePrinterPaperSizeForSpak.ToString();
            }
            else if (key.Equals(CommonConsts.SOLRENIA_DBFS_FOLDER))
            {
                // String settings are returned as stored, so a null in the config comes back as
                // null rather than as an empty string.
                return PPPConfiguration.SolreniaDataBaseFolder;
            }
            else if (key.Equals(CommonConsts.FREDPAK_DBFS_FOLDER))
            {
                // The FREDPAK key reads SolreniaPakPath, the same folder IsLinkedToSolreniaPak
                // checks for patdet.dbf.
                return PPPConfiguration.SolreniaPakPath;
            }
            else if (key.Equals(CommonConsts.LOTS_DATABASE_FOLDER))
            {
                return PPPConfiguration.LotsDataBaseFolder;
            }
            else if (key.Equals(CommonConsts.SOLRENIA_DRUG_ONLY))
            {
                return PPPConfiguration.IsSearchSolreniaDrugOnly.ToString();
            }
            else if (key.Equals(CommonConsts.FOIL_MAX_ITEM_PER_BLISTER))
            {
                // Example: a stored value of 10 returns "10"; a value of zero cannot appear
                // through Set, which replaces it with 10.
                return PPPConfiguration.FoilMaxItemPerBlister.ToString();
            }
            else if (key.Equals(CommonConsts.FRONT_LABEL_MAX_ITEM_PER_BLISTER))
            {
                return PPPConfiguration.FrontLabelMaxItemPerBlister.ToString();
            }
            else if (key.Equals(CommonConsts.MAX_DAYS_FOR_LOTS_SCRIPT))
            {
                return PPPConfiguration.MaxDaysToCheckScript.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_SPECIFIC_DAY_FRONT_LABEL))
            {
                return PPPConfiguration.IsToPrintSpecificDayFrontLabel.ToString();
            }
            else if (key.Equals(CommonConsts.USE_ACROBAT_FOR_PREVIEW))
            {
                return PPPConfiguration.IsToUseAcrobatForPreview.ToString();
            }
            else if (key.Equals(CommonConsts.NO_PRINTING_UNPACKITEMS_IN_FRONTLABLES))
            {
                return PPPConfiguration.IsToPrintUnpackedItemInFrontLabel.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_GENERIC_NAME_STRENGTH_FORM_ONLY))
            {
                return PPPConfiguration.IsToPrintGenericNameStrengthFormOnly.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_GENERIC_NAME_FIRST))
            {
                return PPPConfiguration.IsToPrintGenericNameFirst.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_FOIL_LABEL))
            {
                return PPPConfiguration.IsToPrintFoilLabel.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_PACK_NUMBER))
            {
                return PPPConfiguration.IsToPrintPackNumber.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_DOB))
            {
                return PPPConfiguration.IsToPrintDOB.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_DO_NOT_CRUSH))
            {
                return PPPConfiguration.IsToPrintDonotCrush.ToString();
            }
            else if (key.Equals(CommonConsts.HIDE_DOCTOR_SIGNATURE_IN_PATIENT_CHECKING_SHEET))
            {
                return PPPConfiguration.HideDoctorSignatureAreaInPatientCheckingSheet.ToString();
            }
            else if (key.Equals(CommonConsts.SHOW_DATES_IN_WEEKLY_PPAK))
            {
                return PPPConfiguration.ShowDatesInWeeklyPPAK.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_DOSAGE_IN_UNIT_DOSE_FRONT_LABEL))
            {
                return PPPConfiguration.PrintDosageInUnitDoseFrontLabel.ToString();
            }
            else if (key.Equals(CommonConsts.PRACTICOUNT_PACKING_FOR_UNIT_DOSE))
            {
                return PPPConfiguration.PractiCountPackingForUnitDose.ToString();
            }
            else if (key.Equals(CommonConsts.PRACTICOUNT_RECORD_DATE_PACKED_BY_PACKER))
            {
                return PPPConfiguration.PractiCountRecordDatePackedByPacker.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_DIRECTION_IN_UNIT_DOSE_FRONT_LABEL))
            {
                return PPPConfiguration.PrintDirectionInUnitDoseFrontLabel.ToString();
            }
            else if (key.Equals(CommonConsts.WANT_TO_IMPORT_NEW_DRUGS_FROM_SOLRENIA))
            {
                return PPPConfiguration.WantToImportNewDrugsFromSOLRENIA.ToString();
            }
            else if (key.Equals(CommonConsts.TURN_OFF_SMART_FOIL))
            {
                return PPPConfiguration.TurnOffSmartFoil.ToString();
            }
            else if (key.Equals(CommonConsts.SACHET_DAT_FILE_EXPORT_FOLDER))
            {
                return PPPConfiguration.SachetDATFileExportFolder;
            }
            else if (key.Equals(CommonConsts.LOTS_USE_SQL))
            {
                return PPPConfiguration.LotsUseSQL.ToString();
            }
            else if (key.Equals(CommonConsts.LOTS_SQL_USE_TRUSTED_CONNECTION))
            {
                return PPPConfiguration.LotsSQLUseTrustedConnection.ToString();
            }
            else if (key.Equals(CommonConsts.LOTS_SQL_USERNAME))
            {
                return PPPConfiguration.LotsSQLUserName;
            }
            else if (key.Equals(CommonConsts.LOTS_SQL_HOST))
            {
                return PPPConfiguration.LotsSQLHost;
            }
            else if (key.Equals(CommonConsts.LOTS_SQL_PASSWORD))
            {
                return PPPConfiguration.LotsSQLPassword;
            }
            else if (key.Equals(CommonConsts.LOTS_SQL_DATABASE))
            {
                return PPPConfiguration.LotsSQLDatabase;
            }
            else if (key.Equals(CommonConsts.WEBSTER_USE_ACCESS))
            {
                return PPPConfiguration.WebsterUseAccess.ToString();
            }
            else if (key.Equals(CommonConsts.WEBSTER_USE_SQL))
            {
                return PPPConfiguration.WebsterUseSQL.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_NURSENAMES_INITITALS_IN_SIGNINGSHEETS))
            {
                return PPPConfiguration.PrintNurseNamesInititalsInSigningSheets.ToString();
            }
            else if (key.Equals(CommonConsts.WEBSTER_SQL_TRUSTED_CONNECTION))
            {
                return PPPConfiguration.WebsterUseTrustedConnection.ToString();
            }
            else if (key.Equals(CommonConsts.WEBSTER_SQL_USERNAME))
            {
                return PPPConfiguration.WebsterSQLUsername;
            }
            else if (key.Equals(CommonConsts.WEBSTER_SQL_PASSWORD))
            {
                return PPPConfiguration.WebsterSQLPassword;
            }
            else if (key.Equals(CommonConsts.WEBSTER_SQL_DATABASE))
            {
                return PPPConfiguration.WebsterSQLDatabase;
            }
            else if (key.Equals(CommonConsts.TURN_ON_BLISTER))
            {
                return PPPConfiguration.TurnOnBlister.ToString();
            }
            else if (key.Equals(CommonConsts.SETTING_DAA_COMMUNITY_PATIENT_ONLY))
            {
                return PPPConfiguration.DaaCommunityPatientOnly.ToString();
            }
            else if (key.Equals(CommonConsts.SETTING_DAA_FOIL))
            {
                return PPPConfiguration.DaaFoil.ToString();
            }
            else if (key.Equals(CommonConsts.SETTING_DAA_FRONTLABEL))
            {
                return PPPConfiguration.DaaFrontLabel.ToString();
            }
            else if (key.Equals(CommonConsts.DAA_VOLUME_MAX_YEAR))
            {
                // A decimal, formatted with the current culture's separator, so it round-trips
                // through Set only under the same culture.
                return PPPConfiguration.DaaVolumnMaxYear.ToString();
            }
            else if (key.Equals(CommonConsts.DRUG_PHOTO_DOWNLOAD_URL))
            {
                return PPPConfiguration.DrugPhotoDownloadUrl;
            }
            else if(key.Equals(CommonConsts.SPAK_PAPER_HEIGHT))
            {
                return PPPConfiguration.SpakPaperHeight.ToString();
            }
            else if(key.Equals(CommonConsts.SPAK_PAPER_WIDTH))
            {
                return PPPConfiguration.SpakPaperWidth.ToString();
            }
            else if(key.Equals(CommonConsts.SPAK_TOP_MARGIN))
            {
                return PPPConfiguration.SpakTopMargin.ToString();
            }
            else if(key.Equals(CommonConsts.SPAK_LEFT_MARGIN))
            {
                return PPPConfiguration.SpakLeftMargin.ToString();
            }
            else if (key.Equals(CommonConsts.SPAK_PRINT_DRUG_PHOTO))
            {
                return PPPConfiguration.SpakPrintDrugPhoto.ToString();
            }
            else if (key.Equals(CommonConsts.SPAK_BUBBLE_FONT))
            {
                return PPPConfiguration.SpakBubbleFont;
            }
            else if (key.Equals(CommonConsts.FRONT_LABEL_SHOW_PACK_START_DATE))
            {
                return PPPConfiguration.FrontLabelShowPackStartDate.ToString();
            }
            else if (key.Equals(CommonConsts.SPAK_BUBBLE_TOP))
            {
                return PPPConfiguration.SpakBubbleTop.ToString();
            }
            else if (key.Equals(CommonConsts.SPAK_BUBBLE_LEFT))
            {
                return PPPConfiguration.SpakBubbleLeft.ToString();
            }
            else if (key.Equals(CommonConsts.SPAK_BUBBLE_WIDTH))
            {
                return PPPConfiguration.SpakBubbleWidth.ToString();
            }
            else if (key.Equals(CommonConsts.SPAK_BUBBLE_HEIGHT))
            {
                return PPPConfiguration.SpakBubbleHeight.ToString();
            }
            else if (key.Equals(CommonConsts.SPAK_BUBBLE_GAP))
            {
                return PPPConfiguration.SpakBubbleGap.ToString();
            }
            else if (key.Equals(CommonConsts.FRONT_LABEL_DRUG_NAME_LENGTH))
            {
                return PPPConfiguration.FrontLabelDrugNameLength.ToString();
            }
            else if (key.Equals(CommonConsts.FRONT_LABEL_PRN_DRUG_NAME_LENGTH))
            {
                return PPPConfiguration.FrontLabelPrnDrugNameLenght.ToString();
            }
            else if (key.Equals(CommonConsts.FRONT_LABEL_UNIT_DOSE_DRUG_NAME_LENGTH))
            {
                return PPPConfiguration.FrontLabelUnitDoseDrugNameLength.ToString();
            }
            else if (key.Equals(CommonConsts.FOIL_DRUG_NAME_LENGTH))
            {
                return PPPConfiguration.FoilDrugNameLengthSolid.ToString();
            }
            else if (key.Equals(CommonConsts.PRINT_TRADE_NAME_STRENGTH_FORM_ONLY))
            {
                return PPPConfiguration.IsToPrintTradeNameStrengthFormOnly.ToString();
            }
            // Reached only when no branch matched; a caller cannot tell an unknown key from a
            // string setting whose value is empty.
            return String.Empty;
        }

        /// <summary>
        /// Parses val according to the setting's type and stores it in PPPConfiguration only;
        /// nothing is saved here. Any exception is logged and swallowed, leaving the previous value
        /// in place: a FormatException from a bad number or boolean, or a NullReferenceException
        /// from a null key, val or config. An unknown key is ignored without any log entry.
        /// </summary>
        public void Set(String key, String val)
        {
            try
            {
                // Y and N are first turned into True and False so that bool.Parse accepts them.
                // Example: "Y" becomes "True", while "y" or "yes" is left as is and fails
                // bool.Parse for a boolean key. The rewrite runs for string keys too, so a folder
                // or password of exactly "Y" is stored as "True".
                val = val.Equals("Y") ? "True" : val;
                val = val.Equals("N") ? "False" : val;
                if (key.Equals(CommonConsts.LIST_PATIENT_BY_ROOM))
                {
                    // bool.Parse ignores case and surrounding spaces, so "true" and " False " are
                    // accepted; anything else throws and ends in the catch below.
                    PPPConfiguration.IsSortPatientByRoom = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_SPAK_FOIL_IN_REVERSE))
                {
                    PPPConfiguration.IsPrintSpakFoilInReverse = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_FOIL_IN_REVERSE))
                {
                    PPPConfiguration.IsPrintFoilInResverse = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.USE_PRINTER_PAPER_SIZE_FOR_SPAK))
                {
                    PPPConfiguration.UsePrinterPaperSizeForSpak = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.SOLRENIA_DBFS_FOLDER))
                {
                    // Folder and text settings are stored as given with no existence or format
                    // check.
                    PPPConfiguration.SolreniaDataBaseFolder = val;
                }
                else if (key.Equals(CommonConsts.FREDPAK_DBFS_FOLDER))
                {
                    PPPConfiguration.SolreniaPakPath = val;
                }
                else if (key.Equals(CommonConsts.LOTS_DATABASE_FOLDER))
                {
                    PPPConfiguration.LotsDataBaseFolder = val;
                }
                else if (key.Equals(CommonConsts.SOLRENIA_DRUG_ONLY))
                {
                    PPPConfiguration.IsSearchSolreniaDrugOnly = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.FOIL_MAX_ITEM_PER_BLISTER))
                {
                    // Zero is treated as unset and replaced by 10. Example: "0" stores 10 and "12"
                    // stores 12; "-1" is kept, because only zero is replaced.
                    PPPConfiguration.FoilMaxItemPerBlister = int.Parse(val);
                    if (PPPConfiguration.FoilMaxItemPerBlister == 0)
                    {
                        PPPConfiguration.FoilMaxItemPerBlister = 10;
                    }
                }
                else if (key.Equals(CommonConsts.FRONT_LABEL_MAX_ITEM_PER_BLISTER))
                {
                    // Same rule as the foil limit: an input of "0" is stored as 10.
                    PPPConfiguration.FrontLabelMaxItemPerBlister = int.Parse(val);
                    if (PPPConfiguration.FrontLabelMaxItemPerBlister == 0)
                    {
                        PPPConfiguration.FrontLabelMaxItemPerBlister = 10;
                    }
                }
                else if (key.Equals(CommonConsts.MAX_DAYS_FOR_LOTS_SCRIPT))
                {
                    // int.Parse throws on empty text or decimals, which the catch logs while
                    // keeping the old value.
                    PPPConfiguration.MaxDaysToCheckScript = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_SPECIFIC_DAY_FRONT_LABEL))
                {
                    PPPConfiguration.IsToPrintSpecificDayFrontLabel = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.USE_ACROBAT_FOR_PREVIEW))
                {
                    PPPConfiguration.IsToUseAcrobatForPreview = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.NO_PRINTING_UNPACKITEMS_IN_FRONTLABLES))
                {
                    PPPConfiguration.IsToPrintUnpackedItemInFrontLabel = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_GENERIC_NAME_STRENGTH_FORM_ONLY))
                {
                    PPPConfiguration.IsToPrintGenericNameStrengthFormOnly = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_GENERIC_NAME_FIRST))
                {
                    PPPConfiguration.IsToPrintGenericNameFirst = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_FOIL_LABEL))
                {
                    PPPConfiguration.IsToPrintFoilLabel = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_PACK_NUMBER))
                {
                    PPPConfiguration.IsToPrintPackNumber = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_DOB))
                {
                    PPPConfiguration.IsToPrintDOB = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_DO_NOT_CRUSH))
                {
                    PPPConfiguration.IsToPrintDonotCrush = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.HIDE_DOCTOR_SIGNATURE_IN_PATIENT_CHECKING_SHEET))
                {
                    PPPConfiguration.HideDoctorSignatureAreaInPatientCheckingSheet = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.SHOW_DATES_IN_WEEKLY_PPAK))
                {
                    PPPConfiguration.ShowDatesInWeeklyPPAK = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_DOSAGE_IN_UNIT_DOSE_FRONT_LABEL))
                {
                    PPPConfiguration.PrintDosageInUnitDoseFrontLabel = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRACTICOUNT_PACKING_FOR_UNIT_DOSE))
                {
                    PPPConfiguration.PractiCountPackingForUnitDose = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRACTICOUNT_RECORD_DATE_PACKED_BY_PACKER))
                {
                    PPPConfiguration.PractiCountRecordDatePackedByPacker = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_DIRECTION_IN_UNIT_DOSE_FRONT_LABEL))
                {
                    PPPConfiguration.PrintDirectionInUnitDoseFrontLabel = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.WANT_TO_IMPORT_NEW_DRUGS_FROM_SOLRENIA))
                {
                    PPPConfiguration.WantToImportNewDrugsFromSOLRENIA = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.TURN_OFF_SMART_FOIL))
                {
                    PPPConfiguration.TurnOffSmartFoil = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.SACHET_DAT_FILE_EXPORT_FOLDER))
                {
                    PPPConfiguration.SachetDATFileExportFolder = val;
                }
                else if (key.Equals(CommonConsts.LOTS_USE_SQL))
                {
                    PPPConfiguration.LotsUseSQL = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.LOTS_SQL_USE_TRUSTED_CONNECTION))
                {
                    PPPConfiguration.LotsSQLUseTrustedConnection = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.LOTS_SQL_USERNAME))
                {
                    PPPConfiguration.LotsSQLUserName = val;
                }
                else if (key.Equals(CommonConsts.LOTS_SQL_HOST))
                {
                    PPPConfiguration.LotsSQLHost = val;
                }
                else if (key.Equals(CommonConsts.LOTS_SQL_PASSWORD))
                {
                    PPPConfiguration.LotsSQLPassword = val;
                }
                else if (key.Equals(CommonConsts.LOTS_SQL_DATABASE))
                {
                    PPPConfiguration.LotsSQLDatabase = val;
                }
                else if (key.Equals(CommonConsts.WEBSTER_USE_ACCESS))
                {
                    PPPConfiguration.WebsterUseAccess = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.WEBSTER_USE_SQL))
                {
                    PPPConfiguration.WebsterUseSQL = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_NURSENAMES_INITITALS_IN_SIGNINGSHEETS))
                {
                    PPPConfiguration.PrintNurseNamesInititalsInSigningSheets = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.WEBSTER_SQL_TRUSTED_CONNECTION))
                {
                    PPPConfiguration.WebsterUseTrustedConnection = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.WEBSTER_SQL_USERNAME))
                {
                    PPPConfiguration.WebsterSQLUsername = val;
                }
                else if (key.Equals(CommonConsts.WEBSTER_SQL_PASSWORD))
                {
                    PPPConfiguration.WebsterSQLPassword = val;
                }
                else if (key.Equals(CommonConsts.WEBSTER_SQL_DATABASE))
                {
                    PPPConfiguration.WebsterSQLDatabase = val;
                }
                else if (key.Equals(CommonConsts.TURN_ON_BLISTER))
                {
                    PPPConfiguration.TurnOnBlister = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.SETTING_DAA_COMMUNITY_PATIENT_ONLY))
                {
                    PPPConfiguration.DaaCommunityPatientOnly = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.SETTING_DAA_FOIL))
                {
                    PPPConfiguration.DaaFoil = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.SETTING_DAA_FRONTLABEL))
                {
                    PPPConfiguration.DaaFrontLabel = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.DAA_VOLUME_MAX_YEAR))
                {
                    // decimal.Parse follows the current culture's decimal separator, the same
                    // culture Get uses when formatting this value.
                    PPPConfiguration.DaaVolumnMaxYear = decimal.Parse(val);
                }
                else if (key.Equals(CommonConsts.DRUG_PHOTO_DOWNLOAD_URL))
                {
                    PPPConfiguration.DrugPhotoDownloadUrl = val;
                }
                else if (key.Equals(CommonConsts.SPAK_PAPER_HEIGHT))
                {
                    // Paper and margin sizes take whole numbers only; "2.5" fails int.Parse and is
                    // logged with no change made.
                    PPPConfiguration.SpakPaperHeight = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.SPAK_PAPER_WIDTH))
                {
                    PPPConfiguration.SpakPaperWidth = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.SPAK_TOP_MARGIN))
                {
                    PPPConfiguration.SpakTopMargin = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.SPAK_LEFT_MARGIN))
                {
                    PPPConfiguration.SpakLeftMargin = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.SPAK_PRINT_DRUG_PHOTO))
                {
                    PPPConfiguration.SpakPrintDrugPhoto = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.SPAK_BUBBLE_FONT))
                {
                    PPPConfiguration.SpakBubbleFont = val;
                }
                else if (key.Equals(CommonConsts.FRONT_LABEL_SHOW_PACK_START_DATE))
                {
                    PPPConfiguration.FrontLabelShowPackStartDate = bool.Parse(val);
                }
                else if (key.Equals(CommonConsts.SPAK_BUBBLE_TOP))
                {
                    PPPConfiguration.SpakBubbleTop = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.SPAK_BUBBLE_LEFT))
                {
                    PPPConfiguration.SpakBubbleLeft = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.SPAK_BUBBLE_WIDTH))
                {
                    PPPConfiguration.SpakBubbleWidth = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.SPAK_BUBBLE_HEIGHT))
                {
                    PPPConfiguration.SpakBubbleHeight = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.SPAK_BUBBLE_GAP))
                {
                    PPPConfiguration.SpakBubbleGap = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.FRONT_LABEL_DRUG_NAME_LENGTH))
                {
                    PPPConfiguration.FrontLabelDrugNameLength = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.FRONT_LABEL_PRN_DRUG_NAME_LENGTH))
                {
                    PPPConfiguration.FrontLabelPrnDrugNameLenght = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.FRONT_LABEL_UNIT_DOSE_DRUG_NAME_LENGTH))
                {
                    PPPConfiguration.FrontLabelUnitDoseDrugNameLength = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.FOIL_DRUG_NAME_LENGTH))
                {
                    PPPConfiguration.FoilDrugNameLengthSolid = int.Parse(val);
                }
                else if (key.Equals(CommonConsts.PRINT_TRADE_NAME_STRENGTH_FORM_ONLY))
                {
                    PPPConfiguration.IsToPrintTradeNameStrengthFormOnly = bool.Parse(val);
                }
            }
            catch (Exception ex)
            {
                // Logged only; the caller gets no signal that the value was rejected.
                logger.Error(ex);
            }
        }

        public bool IsSortPatientByRoom { get { return PPPConfiguration.IsSortPatientByRoom; } }

        public bool IsPrintSpakFoilInReverse { get { return PPPConfiguration.IsPrintSpakFoilInReverse; } }

        public bool UsePrinterPaperSizeForSpak { get { return PPPConfiguration.UsePrinterPaperSizeForSpak; } }

        /// <summary>
        /// Comes from a constant, not from the stored config, so loading another pharmacy never
        /// changes it.
        /// </summary>
        public String BelbeVexApiURL
        {
            get
            {
                return Consts.URL_BELBEVEX_API;
            }
        }

        public String BelbeVexApiCheckPharmacyURL
        {
            get
            {
                // Plain concatenation of the base URL and the action constant; no separator is
                // inserted between them.
                return String.Format("{0}{1}", BelbeVexApiURL, Consts.ACTION_CHECK_PHARMACY);
            }
        }

        /// <summary>
        /// Set once by the constructor to the same folder as fpath; LoadMyScriptSetting uses fpath,
        /// so reassigning this property does not move MyScript.txt.
        /// </summary>
        public String StartupDirectory { get; set; }

        /// <summary>
        /// Grants the licence when the pharmacy's key, converted by Utils.ToI, equals the hash code
        /// of the pharmacy name plus 12345. Example: a name whose hash is 1000 needs a key that
        /// converts to 13345. Without a pharmacy the result is false, and a pharmacy with a null
        /// Name throws when its hash is taken.
        /// </summary>
        public bool PractiCountLicenceGranted
        {
            get
            {
                bool result = false;
                if (CurrentPharmacy != null)
                {
                    int hashCode = CurrentPharmacy.Name.GetHashCode();
                    result = Utils.ToI(CurrentPharmacy.PractiCountLicenceKey) == (hashCode + 12345);
                }
                return result;
            }
        }

        /// <summary>
        /// True only when SolreniaPakPath is an existing folder that contains patdet.dbf; a null or
        /// missing path gives false, because Directory.Exists returns false for it.
        /// </summary>
        public bool IsLinkedToSolreniaPak { 
            get
            {
                bool result = false;
                String path = PPPConfiguration.SolreniaPakPath;
                if (Directory.Exists(path))
                {
                    result = File.Exists(String.Format("{0}\\patdet.dbf", path));
                }
                return result;
            } 
        }

        public String SolreniaDataBaseFolder
        {
            get
            {
                return PPPConfiguration.SolreniaDataBaseFolder;
            }
        }

        public String LotsDataBaseFolder
        {
            get
            {
                return PPPConfiguration.LotsDataBaseFolder;
            }
        }

        public bool IsSearchSolreniaDrugOnly
        {
            get
            {
                return PPPConfiguration.IsSearchSolreniaDrugOnly;
            }
        }

        public int FrontLabelMaxItemPerBlister
        {
            get
            {
                return PPPConfiguration.FrontLabelMaxItemPerBlister;
            }
        }

        public String SolreniaPakPath
        {
            get
            {
                return PPPConfiguration.SolreniaPakPath;
            }
        }

        public bool IsToPrintSpecificDayFrontLabel
        {
            get { return PPPConfiguration.IsToPrintSpecificDayFrontLabel; }
        }

        public bool IsToUseAcrobatForPreview
        {
            get { return PPPConfiguration.IsToUseAcrobatForPreview; }
        }

        public bool IsToPrintUnpackedItemInFrontLabel
        {
            get { return PPPConfiguration.IsToPrintUnpackedItemInFrontLabel; }
        }

        public bool IsToPrintGenericNameStrengthFormOnly
        {
            get { return PPPConfiguration.IsToPrintGenericNameStrengthFormOnly; }
        }
        public bool IsToPrintTradeNameStrengthFormOnly
        {
            get { return PPPConfiguration.IsToPrintTradeNameStrengthFormOnly; }
        }

        public bool IsToPrintGenericNameFirst
        {
            get { return PPPConfiguration.IsToPrintGenericNameFirst; }
        }

        public bool IsToPrintDonotCrush
        {
            get { return PPPConfiguration.IsToPrintDonotCrush; }
        }

        public bool HideDoctorSignatureAreaInPatientCheckingSheet
        {
            get { return PPPConfiguration.HideDoctorSignatureAreaInPatientCheckingSheet; }
        }

        public bool ShowDatesInWeeklyPPAK
        {
            get { return PPPConfiguration.ShowDatesInWeeklyPPAK; }
        }

        public bool PrintDosageInUnitDoseFrontLabel
        {
            get { return PPPConfiguration.PrintDosageInUnitDoseFrontLabel; }
        }

        /// <summary>
        /// Unlike most wrappers this one tolerates a null PPPConfiguration: the getter returns
        /// false and the setter does nothing. A successful set saves at once through SavePPPConfig,
        /// which writes only when a pharmacy is set.
        /// </summary>
        public bool ForBelveNix
        {
            get { return PPPConfiguration == null ? false : PPPConfiguration.ForBelveNix; }
            set
            {
                if (PPPConfiguration != null)
                {
                    PPPConfiguration.ForBelveNix = value;
                    SavePPPConfig();
                }
            }
        }
        /// <summary>
        /// Setting it also copies the value into the patient report and signing sheet flags, so all
        /// three are equal after any set through this property; edits made directly on
        /// PPPConfiguration can still make them differ.
        /// </summary>
        public bool ForCoPharmacy
        {
            get { return PPPConfiguration == null ? false : PPPConfiguration.ForCoPharmacy; }
            set
            {
                if (PPPConfiguration != null)
                {
                    PPPConfiguration.ForCoPharmacy = value;
                    PPPConfiguration.PatientReportForCoPharmacy = value;
                    PPPConfiguration.SigningSheetForCoPharmacy = value;
                    SavePPPConfig();
                }
            }
        }

        /// <summary>
        /// Same null handling and immediate save as ForBelveNix.
        /// </summary>
        public bool ForDoseAid
        {
            get { return PPPConfiguration == null ? false : PPPConfiguration.ForDoseAid; }
            set
            {
                if (PPPConfiguration != null)
                {
                    PPPConfiguration.ForDoseAid = value;
                    SavePPPConfig();
                }
            }
        }

        public bool PractiCountPackingForUnitDose
        {
            get { return PPPConfiguration.PractiCountPackingForUnitDose; }
        }

        public bool PractiCountRecordDatePackedByPacker
        {
            get { return PPPConfiguration.PractiCountRecordDatePackedByPacker; }
        }

        public bool PrintDirectionInUnitDoseFrontLabel
        {
            get { return PPPConfiguration.PrintDirectionInUnitDoseFrontLabel; }
        }

        /// <summary>
        /// This setter and the one for WantToImportNewDrugsFromSOLRENIA persist at once, whereas
        /// Set with MAX_DAYS_FOR_LOTS_SCRIPT changes the same value without saving.
        /// </summary>
        public int MaxDaysToCheckScript
        {
            get { return PPPConfiguration.MaxDaysToCheckScript; }
            set { PPPConfiguration.MaxDaysToCheckScript = value; SavePPPConfig(); }
        }

        public bool WantToImportNewDrugsFromSOLRENIA
        {
            get { return PPPConfiguration.WantToImportNewDrugsFromSOLRENIA; }
            set { PPPConfiguration.WantToImportNewDrugsFromSOLRENIA = value; SavePPPConfig(); }
        }

        public String SachetDATFileExportFolder
        {
            get
            {
                return PPPConfiguration.SachetDATFileExportFolder;
            }
        }

        /// <summary>
        /// The Lots SQL setters only change memory. When the dispensing system is MyScript, each
        /// LoadPPPConfig overwrites these fields from MyScript.txt if that file exists.
        /// </summary>
        public bool LotsUseSQL
        {
            get { return PPPConfiguration.LotsUseSQL; }
            set { PPPConfiguration.LotsUseSQL = value; }
        }

        public bool LotsSQLUseTrustedConnection
        {
            get { return PPPConfiguration.LotsSQLUseTrustedConnection; }
            set { PPPConfiguration.LotsSQLUseTrustedConnection = value; }
        }
        /// <summary>
        /// returns the url of the SQL Server.
        /// </summary>
        public String LotsSQLHost
        {
            get { return PPPConfiguration.LotsSQLHost; }
            set { PPPConfiguration.LotsSQLHost = value; }
        }

        public String LotsSQLUserName
        {
            get { return PPPConfiguration.LotsSQLUserName; }
            set { PPPConfiguration.LotsSQLUserName = value; }
        }
        public String LotsSQLPassword
        {
            get { return PPPConfiguration.LotsSQLPassword; }
            set { PPPConfiguration.LotsSQLPassword = value; }
        }
        /// <summary>
        /// returns the database name.
        /// </summary>
        public String LotsSQLDatabase
        {
            get { return PPPConfiguration.LotsSQLDatabase; }
            set { PPPConfiguration.LotsSQLDatabase = value; }
        }

        /// <summary>
        /// Same shape as the Lots SQL group, but Get and Set have no keys for these fields, so only
        /// these properties and the stored JSON reach them.
        /// </summary>
        public bool DispensingWorksUseSQL
        {
            get { return PPPConfiguration.DispensingWorksUseSQL; }
            set { PPPConfiguration.DispensingWorksUseSQL = value; }
        }

        public bool DispensingWorksSQLUseTrustedConnection
        {
            get { return PPPConfiguration.DispensingWorksSQLUseTrustedConnection; }
            set { PPPConfiguration.DispensingWorksSQLUseTrustedConnection = value; }
        }
        /// <summary>
        /// returns the url of the SQL Server.
        /// </summary>
        public String DispensingWorksSQLHost
        {
            get { return PPPConfiguration.DispensingWorksSQLHost; }
            set { PPPConfiguration.DispensingWorksSQLHost = value; }
        }

        public String DispensingWorksSQLUserName
        {
            get { return PPPConfiguration.DispensingWorksSQLUserName; }
            set { PPPConfiguration.DispensingWorksSQLUserName = value; }
        }
        public String DispensingWorksSQLPassword
        {
            get { return PPPConfiguration.DispensingWorksSQLPassword; }
            set { PPPConfiguration.DispensingWorksSQLPassword = value; }
        }
        /// <summary>
        /// returns the database name.
        /// </summary>
        public String DispensingWorksSQLDatabase
        {
            get { return PPPConfiguration.DispensingWorksSQLDatabase; }
            set { PPPConfiguration.DispensingWorksSQLDatabase = value; }
        }


        /// <summary>
        /// With a trusted connection only host and database must be non-empty; otherwise user name
        /// and password are required as well. Example: trusted, host "srv" and an empty database
        /// give false.
        /// </summary>
        public bool IsLotsSQLSettingsComplete
        {
            get
            {
                if (LotsSQLUseTrustedConnection)
                {
                    return !String.IsNullOrEmpty(LotsSQLHost) &&
                           !String.IsNullOrEmpty(LotsSQLDatabase);
                }
                return !String.IsNullOrEmpty(LotsSQLUserName) &&
                       !String.IsNullOrEmpty(LotsSQLPassword) &&
                       !String.IsNullOrEmpty(LotsSQLHost) &&
                       !String.IsNullOrEmpty(LotsSQLDatabase);
            }
        }

        public int UseSmallerFontIfMaxItemIsOver
        {
            get { return PPPConfiguration.UseSmallerFontIfMaxItemIsOver; }
            set { PPPConfiguration.UseSmallerFontIfMaxItemIsOver = value; }
        }

        /// <summary>
        /// Builds an OLE DB string for the sqloledb provider. Example: trusted connection, host srv
        /// and database lots give Provider=sqloledb;Data Source=srv;Initial Catalog=lots;Integrated
        /// Security=SSPI. It does not consult IsLotsSQLSettingsComplete, so empty fields produce
        /// empty parts in the string.
        /// </summary>
        public String LotsSQLConnectionStringOleDB
        {
            get
            {
                if (LotsSQLUseTrustedConnection)
                {
                    return String.Format("Provider=sqloledb;Data Source={0};Initial Catalog={1};Integrated Security=SSPI",
                                                                            LotsSQLHost,
                                                                            LotsSQLDatabase);
                }
                return String.Format("Provider=sqloledb;Data Source={0};Initial Catalog={1};User Id={2};Password={3}",
                                      LotsSQLHost,
                                      LotsSQLDatabase,
                                      LotsSQLUserName,
                                      LotsSQLPassword);
            }
        }

        public bool WebsterUseAccess
        {
            get { return PPPConfiguration.WebsterUseAccess; }
            set { PPPConfiguration.WebsterUseAccess = value; }
        }

        public bool WebsterUseSQL
        {
            get { return PPPConfiguration.WebsterUseSQL; }
            set { PPPConfiguration.WebsterUseSQL = value; }
        }

        public bool PrintNurseNamesInititalsInSigningSheets
        {
            get { return PPPConfiguration.PrintNurseNamesInititalsInSigningSheets; }
            set { PPPConfiguration.PrintNurseNamesInititalsInSigningSheets = value; }
        }

        public bool WebsterUseTrustedConnection
        {
            get { return PPPConfiguration.WebsterUseTrustedConnection; }
            set { PPPConfiguration.WebsterUseTrustedConnection = value; }
        }

        public String WebsterSQLUsername
        {
            get { return PPPConfiguration.WebsterSQLUsername; }
            set { PPPConfiguration.WebsterSQLUsername = value; }
        }

        public String WebsterSQLPassword
        {
            get { return PPPConfiguration.WebsterSQLPassword; }
            set { PPPConfiguration.WebsterSQLPassword = value; }
        }
        /// <summary>
        /// returns the url of the SQL Server.
        /// </summary>
        public String WebsterSQLServer
        {
            // Get and Set have no key for the server, so it changes only through this property or
            // the stored JSON, while the Webster user name, password and database also have Get
            // and Set keys.
            get { return PPPConfiguration.WebsterSQLServer; }
            set { PPPConfiguration.WebsterSQLServer = value; }
        }
        /// <summary>
        /// returns the database name.
        /// </summary>
        public String WebsterSQLDatabase
        {
            get { return PPPConfiguration.WebsterSQLDatabase; }
            set { PPPConfiguration.WebsterSQLDatabase = value; }
        }


        /// <summary>
        /// Returns true if all SQL settings for Webster have been entered
        /// </summary>
        public bool IsWebsterSQLSettingsComplete
        {
            get
            {
                // Completeness is judged only when WebsterUseSQL is on; the trusted branch then
                // needs server and database, and the other branch also needs user name and
                // password.
                if (WebsterUseSQL)
                {
                    if (WebsterUseTrustedConnection)
                    {
                        return !String.IsNullOrEmpty(WebsterSQLServer) &&
                               !String.IsNullOrEmpty(WebsterSQLDatabase);
                    }
                    return !String.IsNullOrEmpty(WebsterSQLUsername) &&
                           !String.IsNullOrEmpty(WebsterSQLPassword) &&
                           !String.IsNullOrEmpty(WebsterSQLServer) &&
                           !String.IsNullOrEmpty(WebsterSQLDatabase);
                }
                // Not using SQL so just return true
                return true;
            }
        }

        /// <summary>
        /// Returns a SQL Server connection string to the Webster Database
        /// </summary>
        public String WebsterSQLConnectionString
        {
            get
            {
                // Uses SqlClient-style keywords rather than the OLE DB form used for Lots, and
                // does not check WebsterUseSQL. Example: server srv, database web and a trusted
                // connection give Server=srv;Database=web;Trusted_Connection=True;.
                if (WebsterUseTrustedConnection)
                {
                    return String.Format("Server={0};Database={1};Trusted_Connection=True;",
                                                                            WebsterSQLServer,
                                                                            WebsterSQLDatabase);
                }
                return String.Format("Server={0};Database={1};User Id={2};Password={3};",
                                      WebsterSQLServer,
                                      WebsterSQLDatabase,
                                      WebsterSQLUsername,
                                      WebsterSQLPassword);
            }
        }

        public bool TurnOnBlister
        {
            get { return PPPConfiguration.TurnOnBlister; }
            set { PPPConfiguration.TurnOnBlister = value; }
        }

        /// <summary>
        /// Writes both the dose-aid and the PPP settings as JSON onto the pharmacy record and
        /// stores it with SmartSave. Without a pharmacy nothing is written and no error is raised.
        /// </summary>
        public void Save()
        {
            if (CurrentPharmacy != null)
            {
                CurrentPharmacy.DoseAidSettingsJson = CommUtils.ConvertDoseAidConfigToJson(DoseAidConfigurations);
                CurrentPharmacy.PPPSettingsJson = CommUtils.ConvertPPPConfigToJson(PPPConfiguration);
                CurrentPharmacy.SmartSave();                
            }
        }

        /// <summary>
        /// Stores only the PPP part and leaves the pharmacy's dose-aid JSON field as it was; the
        /// self-saving setters and LoadMyScriptSetting rely on it.
        /// </summary>
        public void SavePPPConfig()
        {
            if (CurrentPharmacy != null)
            {
                CurrentPharmacy.PPPSettingsJson = CommUtils.ConvertPPPConfigToJson(PPPConfiguration);
                CurrentPharmacy.SmartSave();
                // Reads ForCoPharmacy only to label the log line.
                logger.Debug(String.Format("Pharmacy settings saved! {0}", ForCoPharmacy ? "CoPharmacy" : "Other"));
            }
        }

        /// <summary>
        /// Call after CurrentPharmacy is assigned. Without a pharmacy the current PPPConfiguration
        /// is kept and only the MyScript and margin steps run against it.
        /// </summary>
        public void LoadPPPConfig()
        {
            if (PPPConfiguration == null)
            {
                PPPConfiguration = new PPPConfig();
            }

            if (CurrentPharmacy != null)
            {
                // Attaches the stored settings row to the pharmacy and records its LastUpdate; the
                // JSON parsed next is read from CurrentPharmacy.PPPSettingsJson, not taken from
                // this row directly.
                PharmacySettings pharmacySetting = PharmacySettings.FindByPharmacy(CurrentPharmacy);
                if (pharmacySetting != null)
                {
                    CurrentPharmacy.PharmacySettings = pharmacySetting;
                    LastUpdate = pharmacySetting.LastUpdate;
                }

                // Replaces the whole object, so in-memory edits made before this call and not yet
                // saved are lost.
                PPPConfiguration = CommUtils.ConvertJsonToPPPConfig(CurrentPharmacy.PPPSettingsJson);

                // If the conversion returns null, defaults are created so that the unguarded
                // wrappers keep working.
                if (PPPConfiguration == null)
                {
                    PPPConfiguration = new PPPConfig();
                }
            }

            // Runs after the JSON load because it checks the loaded DispensingSystem and may
            // overwrite the Lots SQL fields and save. The margin step comes last, so that its
            // fallback reads margins from the config just loaded.
            LoadMyScriptSetting();

            LoadPrinterSetting();
        }

        /// <summary>
        /// Takes the dose-aid settings from the first source available: the stored PharmacySettings
        /// row's JSON bytes, then the pharmacy's own DoseAidSettings bytes, then a JSON file in the
        /// company working folder. Text from either byte source is also copied to
        /// CurrentPharmacy.DoseAidSettingsJson, so a later Save writes it back. Without a pharmacy
        /// the method does nothing.
        /// </summary>
        public void LoadDoseAidConfig()
        {
            if(CurrentPharmacy != null)
            {
                PharmacySettings pharmacySetting = PharmacySettings.FindByPharmacy(CurrentPharmacy);
                // A row without dose-aid JSON falls through to the pharmacy bytes; in that case
                // the row is not attached here and LastUpdate is not set.
                if (pharmacySetting != null && pharmacySetting.DoseAidSettingsJson != null)
                {
                    CurrentPharmacy.PharmacySettings = pharmacySetting;
                    LastUpdate = pharmacySetting.LastUpdate;
                    // Encoding.GetEncoding returns a decoder with replacement fallback, so invalid
                    // byte sequences become replacement characters instead of throwing.
                    string json = Encoding.GetEncoding("utf-8").GetString(pharmacySetting.DoseAidSettingsJson);
                    CurrentPharmacy.DoseAidSettingsJson = json;
                    DoseAidConfigurations = CommUtils.ConvertJsonToDoseAidConfig(json);
                }
                else if (CurrentPharmacy.DoseAidSettings != null)
                {
                    // Same decoding as above, applied to bytes held on the pharmacy record itself;
                    // LastUpdate is left unchanged on this path.
                    string json = Encoding.GetEncoding("utf-8").GetString(CurrentPharmacy.DoseAidSettings);
                    CurrentPharmacy.DoseAidSettingsJson = json;
                    DoseAidConfigurations = CommUtils.ConvertJsonToDoseAidConfig(json);
                }
                else 
                { 
                    //
                    // It's very likely that the ppp config is not set the first time the app starts up.
                    //

                    if (DoseAidConfigurations == null)
                    {
                        // The file step runs only when no dose-aid config is in memory yet; an
                        // already loaded config is kept and nothing is saved. This new instance
                        // only supplies its type name for the file path and is then replaced by
                        // the result of LoadConfigFromFile.
                        DoseAidConfigurations = new DoseAidConfig();
                        //
                        // See if there's existing settings
                        //
                        String dc_file = String.Format("{0}\\{1}.json", Utils.GetCompanyWorkingFolder(), DoseAidConfigurations.GetType().ToString());
                        // The path is the company working folder, then the full name of the config
                        // type, then .json.
                        DoseAidConfigurations = DoseAidConfig.LoadConfigFromFile(dc_file);

                        CurrentPharmacy.DoseAidSettingsJson = CommUtils.ConvertDoseAidConfigToJson(DoseAidConfigurations);

                        // Stores the converted JSON on the pharmacy record right away, rather than
                        // waiting for Save.
                        CurrentPharmacy.SmartSave();

                    }
                    

                }
            }
        }

        /// <summary>
        /// Throws NullReferenceException when no dose-aid config has been loaded, for example when
        /// only the constructor has run.
        /// </summary>
        public bool IsDoseAidSettingComplete()
        {
            return DoseAidConfigurations.IsSettingComplete();
        }

        //
        // Load settings from MyScript.txt for LOTSMed V6.0+
        //
        private void LoadMyScriptSetting()
        {

            // Only the MyScript dispensing system uses MyScript.txt; for every other system this
            // method changes nothing.
            if(PPPConfiguration.DispensingSystem == DispensingSystem.MyScript)
            {
                String myscript_file = Path.Combine(fpath, "MyScript.txt");
                // When the file exists its values replace the stored Lots SQL settings; when it is
                // missing, the current settings are written out to create it.
                if(File.Exists(myscript_file))
                {                    
                    var list = new List<String>();
                    // Reads the whole file at once; an empty file yields no values and so leaves
                    // the settings unchanged.
                    foreach(var s in File.ReadAllLines(myscript_file))
                    {
                        // Splits at the first equals sign only, so a password written as
                        // Password=a=b is read as a=b. The names before the sign are ignored and
                        // values are taken by position, so a line without an equals sign is
                        // dropped and the later values shift up one place.
                        var d = s.Split(new Char[] { '=' }, 2);
                        if(d.Length >= 2)
                        {
                            list.Add(d[1]);
                        }
                    }
                    //
                    // The first 3 settings are necessary. 
                    //
                    if(list.Count >= 3)
                    {                        
                        // Positions 0 to 2 are server, database and trusted flag, the order the
                        // else branch writes. Example: Server=db1, Database=lots and
                        // TrustedConnection=True set host db1, database lots and a trusted
                        // connection.
                        PPPConfiguration.LotsSQLHost = Utils.ToZ(list[0]);
                        PPPConfiguration.LotsSQLDatabase = Utils.ToZ(list[1]);
                        PPPConfiguration.LotsSQLUseTrustedConnection = Utils.ToBool(list[2]);
                        //
                        // Load Userid/Password if needed. Otherwise just set them empty. 
                        //
                        if(!PPPConfiguration.LotsSQLUseTrustedConnection && list.Count >= 5)
                        {
                            // User name and password are read only for a non-trusted connection
                            // with at least five values; otherwise both are cleared, so a trusted
                            // or short file blanks any stored credentials.
                            PPPConfiguration.LotsSQLUserName = Utils.ToZ(list[3]);
                            PPPConfiguration.LotsSQLPassword = Utils.ToZ(list[4]);                            
                        }
                        else
                        {
                            PPPConfiguration.LotsSQLUserName = String.Empty;
                            PPPConfiguration.LotsSQLPassword = String.Empty;

                        }

                        // Saves on every load that reads enough values, even when nothing changed;
                        // with no pharmacy the save is skipped.
                        SavePPPConfig();
                    }
                }
                else
                {
                    // Writes the five settings in the order the reader expects, one name=value
                    // pair per line with CRLF endings; the flag is written as True or False.
                    var sb = new StringBuilder();
                    sb.Append(String.Format("Server={0}\r\n", PPPConfiguration.LotsSQLHost));
                    sb.Append(String.Format("Database={0}\r\n", PPPConfiguration.LotsSQLDatabase));
                    sb.Append(String.Format("TrustedConnection={0}\r\n", PPPConfiguration.LotsSQLUseTrustedConnection));
                    sb.Append(String.Format("UserName={0}\r\n", PPPConfiguration.LotsSQLUserName));
                    sb.Append(String.Format("Password={0}\r\n", PPPConfiguration.LotsSQLPassword));
                    // Creates or overwrites the file in fpath; nothing here catches an I/O error,
                    // so it propagates out of LoadPPPConfig.
                    File.WriteAllText(myscript_file, sb.ToString());
                }
            }
        }

        //
        // Load printer setting margin
        //
        private void LoadPrinterSetting()
        {
            // The margin file sits beside the executable, with .margin appended to the
            // executable's full file name, such as app.exe.margin.
            String path = String.Format("{0}.margin", System.Windows.Forms.Application.ExecutablePath);

            if (File.Exists(path))
            {
                String[] lines = File.ReadAllLines(path);
                // A file with fewer than 8 lines leaves every cached margin as it was, which is
                // zero on the first call; the PPPConfiguration values are used only when the file
                // is absent.
                if (lines.Length >= 8)
                {
                    // Entries 0 to 7 are top and left pairs for foil, front label, divider and
                    // signing, in that order.
                    foilTop = Utils.toDC(lines[0]);
                    foilLeft = Utils.toDC(lines[1]);
                    frontLabelTop = Utils.toDC(lines[2]);
                    frontLabelLeft = Utils.toDC(lines[3]);
                    dividerTop = Utils.toDC(lines[4]);
                    dividerLeft = Utils.toDC(lines[5]);
                    signingTop = Utils.toDC(lines[6]);
                    signingLeft = Utils.toDC(lines[7]);
                    // Fourteen or more lines add trifold margins from entries 8 and 9 and the
                    // myPAK right-side margins from entries 12 and 13; entries 10 and 11 are not
                    // read. The myPAK values go into PPPConfiguration in memory and are kept only
                    // if something saves it later.
                    if (lines.Length >= 14)
                    {
                        trifoldTop = Utils.toDC(lines[8]);
                        trifoldLeft = Utils.toDC(lines[9]);
                        //
                        // Load myPAK rigth side margins
                        //
                        PPPConfiguration.FoilMyPakTop = Utils.toDC(lines[12]);
                        PPPConfiguration.FoilMyPakLeft = Utils.toDC(lines[13]);
                    }
                }
            }
            else
            {
                // Without the file, the margins come from the loaded config, so they follow
                // whichever pharmacy LoadPPPConfig loaded last.
                foilTop = PPPConfiguration.FoilTop;
                foilLeft = PPPConfiguration.FoilLeft;

                frontLabelTop = PPPConfiguration.FrontLabelTop;
                frontLabelLeft = PPPConfiguration.FrontLabelLeft;

                dividerTop = PPPConfiguration.DividerTop;
                dividerLeft = PPPConfiguration.DividerLeft;

                signingTop = PPPConfiguration.SigningTop;
                signingLeft = PPPConfiguration.SigningLeft;

                trifoldTop = PPPConfiguration.FoilMypakTrifoldTop;
                trifoldLeft = PPPConfiguration.FoilMypakTrifoldLeft;
            }

            // When the patient name is shown on the PPAK foil, both foil templates get a left
            // margin 15 larger. Example: foilLeft 5 becomes 20. The cached foilLeft and the
            // FoilLeft property keep the unshifted value.
            decimal foilAdjustment = PPPConfiguration.ShowPatientNameOnPPAK ? foilLeft + 15 : foilLeft;

            // Each call registers the margin for one template name. The same front label pair is
            // applied to all seven front label templates below, so changing that pair moves them
            // together.
            NGraphics.SetMargin("foil_ppak.xml", new MarginObj(foilTop, foilAdjustment));
            NGraphics.SetMargin("foil_rpak.xml", new MarginObj(foilTop, foilAdjustment));

            NGraphics.SetMargin("frontlabel.xml", new MarginObj(frontLabelTop, frontLabelLeft));
            NGraphics.SetMargin("frontlabel_prn.xml", new MarginObj(frontLabelTop, frontLabelLeft));
            NGraphics.SetMargin("frontlabel_rpak_unit.xml", new MarginObj(frontLabelTop, frontLabelLeft));
            NGraphics.SetMargin("prisonfrontlabel.xml", new MarginObj(frontLabelTop, frontLabelLeft));
            NGraphics.SetMargin("prisonfrontlabel_prn.xml", new MarginObj(frontLabelTop, frontLabelLeft));
            NGraphics.SetMargin("frontandbacklabel.xml", new MarginObj(frontLabelTop, frontLabelLeft));
            NGraphics.SetMargin("frontandbacklabel_prn.xml", new MarginObj(frontLabelTop, frontLabelLeft));

            // The divider template is the only place the divider margins are used.
            NGraphics.SetMargin("dividerlabel.xml", new MarginObj(dividerTop, dividerLeft));

            // The trifold margins stay zero unless a margin file of 14 or more lines or the config
            // supplied them.
            NGraphics.SetMargin("mypaktrifoldfrontlabel.xml", new MarginObj(trifoldTop, trifoldLeft));
        }
    }
}
