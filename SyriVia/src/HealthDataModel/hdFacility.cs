namespace HealthDataModel
{
    /// <summary>
    /// A facility with the text of its eight dose time slots, from before breakfast to night.
    /// </summary>
    public class hdFacility
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string TimeSlot1 { get; set; }
        public string TimeSlot2 { get; set; }
        public string TimeSlot3 { get; set; }
        public string TimeSlot4 { get; set; }
        public string TimeSlot5 { get; set; }
        public string TimeSlot6 { get; set; }
        public string TimeSlot7 { get; set; }
        public string TimeSlot8 { get; set; }
    }
}
