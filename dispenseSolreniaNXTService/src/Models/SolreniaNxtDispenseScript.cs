/*
 * Carries one dispensed script as returned by the dispense API. SolreniaNXTScriptManager fills
 * lists of it with JsonConvert from the response body, and its DataTable methods copy selected
 * fields into a row through addScriptToSolreniaNXTScriptDataTable. The type has no behaviour of
 * its own, so values land only in properties whose names match the JSON keys, which Newtonsoft
 * compares without regard to case.
 */
using System;

namespace dispenseSolreniaNXTService.Models
{
    public class SolreniaNXTDispenseScript
    {
        public string StoreNumber { get; set; }
        public string IsHospitalOrFacilityPatient { get; set; }
        public string ApprovalNumber { get; set; }
        public long Id { get; set; }
        public long ScriptId { get; set; }
        /// <summary>
        /// ScriptNumber is copied into both the SRXNO and ScriptNumber columns of a mapped row.
        /// </summary>
        public int ScriptNumber { get; set; }
        public DateTime ModifiedDateTime { get; set; }
        public string OperatorId { get; set; }
        public string OperatorName { get; set; }
        public long PatientId { get; set; }
        public string PatientCategory { get; set; }
        public string MedicareNumber { get; set; }
        /// <summary>
        /// Yes/no fields such as this one are typed string and kept as sent. Only IsOwing and
        /// IsDeferred are bool, and those two decide the SSTATUS override.
        /// </summary>
        public string IsMedicareNumberValid { get; set; }
        public string RepatNumber { get; set; }
        public string ConcessionNumber { get; set; }
        public string PatientTitle { get; set; }
        public string PatientName { get; set; }
        public string PatientStreetAddress { get; set; }
        public string PatientSuburb { get; set; }
        public string PatientPostalState { get; set; }
        public string PatientPostcode { get; set; }
        public string PatientDateOfBirth { get; set; }
        public string PatientGender { get; set; }
        public long PrescriberId { get; set; }
        public string PrescriberName { get; set; }
        public string PrescriberNumber { get; set; }
        public string PrescriberStreetAddress { get; set; }
        public string PrescriberSuburb { get; set; }
        public string PrescriberPostalState { get; set; }
        public string PrescriberPostcode { get; set; }
        public string PrescriberPhone { get; set; }
        public string PrescriberType { get; set; }
        public string ItemId { get; set; }
        public string DrugSchedule { get; set; }
        /// <summary>
        /// PackSize and MaxDispenseQuantity are nullable, so a JSON null leaves them null. The
        /// other numeric fields are not nullable, and an absent key leaves them at zero.
        /// </summary>
        public double? PackSize { get; set; }
        public string IsS8Report { get; set; }
        public string DrugCode { get; set; }
        public string ManufacturerCode { get; set; }
        public string Description { get; set; }
        public string AlternateDescription { get; set; }
        public string GenericIngredient { get; set; }
        public string Barcode { get; set; }
        public string PBSCode { get; set; }
        public string NhsDispensedCode { get; set; }
        public string ScriptClass { get; set; }
        /// <summary>
        /// ScriptStatus goes through Common.Helper.ConvertStatusTracking.GetStatus to give the base
        /// SSTATUS, before the deferred and owing flags can override it.
        /// </summary>
        public string ScriptStatus { get; set; }
        public string DirectionsFull { get; set; }
        public double Quantity { get; set; }
        public double? MaxDispenseQuantity { get; set; }
        public int Repeats { get; set; }
        public int RepeatNumber { get; set; }
        public int RepeatsLeft { get; set; }
        public string FastRepeatCode { get; set; }
        /// <summary>
        /// The ErxScriptId column of a mapped row is filled from ERXScriptSCID, not from this
        /// property.
        /// </summary>
        public string ErxScriptId { get; set; }
        public string IsReg24Dispensing { get; set; }
        public string IsImmediateSupply { get; set; }
        public string AuthorityNumber { get; set; }
        /// <summary>
        /// When IsOwing and IsDeferred are both true, the mapped status is "O", because the owing
        /// check runs last.
        /// </summary>
        public bool IsOwing { get; set; }
        public bool IsDeferred { get; set; }
        public string IsPreviouslyDeferred { get; set; }
        public string IsAuthorityScript { get; set; }
        public string IsPBS { get; set; }
        public string IsGenericSubstitutionUsed { get; set; }
        public string DispenseClaimCategory { get; set; }
        /// <summary>
        /// PrescribedDate stays a string while DispenseDate is a DateTime. The row mapping writes
        /// PrescribedDate into both PrescribedDate and SRXDATE.
        /// </summary>
        public string PrescribedDate { get; set; }
        public DateTime DispenseDate { get; set; }
        public string ScriptType { get; set; }
        public string ScriptTypeHotKey { get; set; }
        public string OriginalScriptNumber { get; set; }
        public string OriginalPharmacyNumber { get; set; }
        public double PatientPrice { get; set; }
        public double GovernmentEstimatedRebate { get; set; }
        public double CtgCoPaymentRelief { get; set; }
        public double EScriptIncentive { get; set; }
        public double PremiumFreeIncentive { get; set; }
        public double Cost { get; set; }
        public double CoPaymentDiscount { get; set; }
        public double PrfSafetyNetContribution { get; set; }
        public double PrivateTax { get; set; }
        public string Classification { get; set; }
        public string ERXScriptSCID { get; set; }
        public string ERXRepeatSCID { get; set; }
    }
}
