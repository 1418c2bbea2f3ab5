namespace NorviDor.DatabaseModels.Dto
{
    /// <summary>
    /// One line of the drug usage report: how much of a drug the chosen patients use.
    /// </summary>
    public class DrugUsageData
    {
        public string GenericName { get; set; }
        public string Strength { get; set; }
        public string Brand { get; set; }
        public double Usage { get; set; }
    }
}
