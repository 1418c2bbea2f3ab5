/*
 * Holds one script entry with patient, prescriber and repeat details flattened into fields. Most
 * names match the extra columns that SolreniaNXTScriptManager.populateColumns adds after its
 * S-prefixed ones. FacilityName, PackingGroup, DirectionsFull and ScriptFormat have no column of
 * that name there.
 */
namespace dispenseSolreniaNXTService.Models
{
    public class SolreniaNXTQQueue
    {
        public string ErxScriptId { get; set; }
        public int ScriptNumber { get; set; }
        public string DispenseDate { get; set; }
        public string PrescriberName { get; set; }
        public string PrescribedDate { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientAddress { get; set; }
        public string PatientGender { get; set; }
        public string PatientDateOfBirth { get; set; }
        public string StoreNumber { get; set; }
        public string FacilityName { get; set; }
        public string PackingGroup { get; set; }
        public int RepeatNumber { get; set; }
        public int Repeats { get; set; }
        public string Description { get; set; }
        public string DirectionsFull { get; set; }
        public int ScriptFormat { get; set; }
    }
}
