using Castle.ActiveRecord;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// A patient's adverse drug reaction (allergy): the substance and the reaction it causes. Rows
    /// belong to the patient (Patient.ADR, column PAT_Id).
    /// </summary>
    [ActiveRecord("AdverseDrugReaction")]
    public class AdverseDrugReaction : ActiveRecordBase
    {
        /// <summary>
        /// State of a reaction that still applies; others are kept as history.
        /// </summary>
        public const string ACTIVE_ADR = "A";

        [PrimaryKey(PrimaryKeyType.Native, "ADR_Id")]
        public int Id { get; set; }

        [Property(Length = 1)]
        public string State { get; set; }

        [Property(Length = 250)]
        public string Substance { get; set; }

        [Property(Length = 500)]
        public string Reaction { get; set; }
    }
}
