namespace HealthDataModel
{
    /// <summary>
    /// A dosage given at one or more times of day. DoseTime holds the times separated by commas,
    /// e.g. "08:00,12:00".
    /// </summary>
    public class hdDose
    {
        public string DoseTime { get; set; }
        public double Dosage { get; set; }
    }
}
