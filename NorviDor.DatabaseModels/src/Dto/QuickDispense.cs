namespace NorviDor.DatabaseModels.Dto
{
    /// <summary>
    /// A quick-dispense request from the dispensing system: which patient and which drug.
    /// </summary>
    public class QuickDispense
    {
        public long SolreniaPatientID { get; set; }
        public string DrugCode { get; set; }
    }
}
