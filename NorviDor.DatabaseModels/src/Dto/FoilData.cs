namespace NorviDor.DatabaseModels.Dto
{
    /// <summary>
    /// One foil of a patient, with the patient's names.
    /// </summary>
    public class FoilData
    {
        public int FoilId { get; set; }
        public int PatId { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Label { get; set; }
        public string Cycle { get; set; }
        public bool Status { get; set; }
    }
}
