/*
 * Holds every product setting of a pharmacy as one object that is serialized to and from JSON with
 * Newtonsoft defaults, so each JSON name is the property name as written. A property absent from
 * the stored text keeps its type's default (null, false, 0, 0m), and a stored name with no
 * matching property is dropped; renaming a property therefore loses its stored value at the next
 * load.
 */
namespace Common
{
    /// <summary>
    /// The pharmacy's product settings. They are kept as JSON in the pharmacy's settings row
    /// (CommUtils.ConvertPPPConfigToJson / ConvertJsonToPPPConfig).
    /// </summary>
    public class PPPConfig
    {
        public DispensingSystem DispensingSystem { get; set; }

        /// <summary>
        /// Strings left out of the stored text stay null rather than "", so readers of these paths,
        /// hosts and logins meet null when nothing was set.
        /// </summary>
        public string BackupPath { get; set; }
        /// <summary>
        /// The DispensingWorks connection settings are split by type: these four strings here and
        /// the two DispensingWorks bools further down, all saved in the same JSON text.
        /// </summary>
        public string DispensingWorksSQLDatabase { get; set; }
        public string DispensingWorksSQLHost { get; set; }
        public string DispensingWorksSQLPassword { get; set; }
        public string DispensingWorksSQLUserName { get; set; }
        public string DrugPhotoDownloadUrl { get; set; }
        public string LotsDataBaseFolder { get; set; }
        public string LotsSQLDatabase { get; set; }
        public string LotsSQLHost { get; set; }
        public string LotsSQLPassword { get; set; }
        public string LotsSQLUserName { get; set; }
        public string SachetDATFileExportFolder { get; set; }
        public string SolreniaDataBaseFolder { get; set; }
        public string SolreniaPakPath { get; set; }
        public string SpakBubbleFont { get; set; }
        public string WebsterSQLDatabase { get; set; }
        public string WebsterSQLPassword { get; set; }
        public string WebsterSQLServer { get; set; }
        public string WebsterSQLUsername { get; set; }

        /// <summary>
        /// Bools default to false when missing from the stored text, so each such option reads as
        /// off until the pharmacy saves a value for it.
        /// </summary>
        public bool DaaCommunityPatientOnly { get; set; }
        public bool DaaFoil { get; set; }
        public bool DaaFrontLabel { get; set; }
        public bool DispensingWorksSQLUseTrustedConnection { get; set; }
        public bool DispensingWorksUseSQL { get; set; }
        public bool ForBelveNix { get; set; }
        public bool ForCoPharmacy { get; set; }
        public bool ForDoseAid { get; set; }
        public bool FrontLabelShowPackStartDate { get; set; }
        public bool HideDoctorSignatureAreaInPatientCheckingSheet { get; set; }
        /// <summary>
        /// Names such as IsPrintFoilInResverse are also the JSON names, so they must stay as they
        /// are for stored values to load.
        /// </summary>
        public bool IsPrintFoilInResverse { get; set; }
        public bool IsPrintGenericName { get; set; }
        public bool IsPrintSpakFoilInReverse { get; set; }
        public bool IsSearchSolreniaDrugOnly { get; set; }
        public bool IsShowingInactivePatients { get; set; }
        public bool IsSortPatientByRoom { get; set; }
        public bool IsToPrintDOB { get; set; }
        public bool IsToPrintDonotCrush { get; set; }
        public bool IsToPrintFoilLabel { get; set; }
        public bool IsToPrintGenericNameFirst { get; set; }
        public bool IsToPrintGenericNameStrengthFormOnly { get; set; }
        public bool IsToPrintPackNumber { get; set; }
        public bool IsToPrintSpecificDayFrontLabel { get; set; }
        public bool IsToPrintTradeNameStrengthFormOnly { get; set; }
        public bool IsToPrintUnpackedItemInFrontLabel { get; set; }
        public bool IsToUseAcrobatForPreview { get; set; }
        public bool IsUsingColdSeal { get; set; }
        public bool IsUsingLongInstruction { get; set; }
        public bool LotsSQLUseTrustedConnection { get; set; }
        public bool LotsUseSQL { get; set; }
        public bool PatientReportForCoPharmacy { get; set; }
        public bool PractiCountPackingForUnitDose { get; set; }
        public bool PractiCountRecordDatePackedByPacker { get; set; }
        public bool PrintDirectionInUnitDoseFrontLabel { get; set; }
        public bool PrintDosageInUnitDoseFrontLabel { get; set; }
        public bool PrintNurseNamesInititalsInSigningSheets { get; set; }
        public bool ShowDatesInWeeklyPPAK { get; set; }
        public bool ShowPatientNameOnPPAK { get; set; }
        public bool SigningSheetForCoPharmacy { get; set; }
        public bool SpakPrintDrugPhoto { get; set; }
        public bool TurnOffSmartFoil { get; set; }
        public bool TurnOnBlister { get; set; }
        public bool UsePrinterPaperSizeForSpak { get; set; }
        public bool WantToImportNewDrugsFromSOLRENIA { get; set; }
        public bool WebsterUseAccess { get; set; }
        public bool WebsterUseSQL { get; set; }
        public bool WebsterUseTrustedConnection { get; set; }

        /// <summary>
        /// Ints default to 0 when missing; a length or item count of 0 is what a reader gets for a
        /// pharmacy that never set one.
        /// </summary>
        public int FoilDrugNameLengthSolid { get; set; }
        public int FoilMaxItemPerBlister { get; set; }
        public int FrontLabelDrugNameLength { get; set; }
        public int FrontLabelMaxItemPerBlister { get; set; }
        public int FrontLabelPrnDrugNameLenght { get; set; }
        public int FrontLabelUnitDoseDrugNameLength { get; set; }
        public int MaxDaysToCheckScript { get; set; }
        public int SpakBubbleGap { get; set; }
        public int SpakBubbleHeight { get; set; }
        public int SpakBubbleLeft { get; set; }
        public int SpakBubbleTop { get; set; }
        public int SpakBubbleWidth { get; set; }
        public int SpakLeftMargin { get; set; }
        public int SpakPaperHeight { get; set; }
        public int SpakPaperWidth { get; set; }
        public int SpakTopMargin { get; set; }
        public int UseSmallerFontIfMaxItemIsOver { get; set; }

        /// <summary>
        /// Decimals keep stored JSON numbers such as 12.5 without binary rounding, and default to
        /// 0m when missing.
        /// </summary>
        public decimal DaaVolumnMaxYear { get; set; }
        /// <summary>
        /// Top and Left come in six pairs, FoilMyPak, Foil, FrontLabel, Divider, Signing and
        /// FoilMypakTrifold, each Top declared before its Left.
        /// </summary>
        public decimal FoilMyPakTop { get; set; }
        public decimal FoilMyPakLeft { get; set; }
        public decimal FoilTop { get; set; }
        public decimal FoilLeft { get; set; }
        public decimal FrontLabelTop { get; set; }
        public decimal FrontLabelLeft { get; set; }
        public decimal DividerTop { get; set; }
        public decimal DividerLeft { get; set; }
        public decimal SigningTop { get; set; }
        public decimal SigningLeft { get; set; }
        /// <summary>
        /// FoilMypakTrifold differs in case from FoilMyPak above; Newtonsoft matches JSON names
        /// without regard to case on reading, but writes them exactly as declared.
        /// </summary>
        public decimal FoilMypakTrifoldTop { get; set; }
        public decimal FoilMypakTrifoldLeft { get; set; }
    }
}
