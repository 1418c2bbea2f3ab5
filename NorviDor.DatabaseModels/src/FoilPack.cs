using System.Collections.Generic;

namespace NorviDor.DatabaseModels
{
    public enum FOILPACK_TYPE
    {
        REGULAR,
        PRN,
        UNPACK,
        SHORTCOURSE,
    }

    /// <summary>
    /// The four administration timeslots of a foil.
    /// </summary>
    public enum Timeslot
    {
        FIRST,
        SECOND,
        THIRD,
        FOURTH,
    }

    /// <summary>
    /// One pack of a patient checking sheet: the prescriptions packed together for a timeslot.
    /// </summary>
    public class FoilPack
    {
        public FoilPack()
        {
            Prescriptions = new List<Prescription>();
        }

        public string FoilLabel { get; set; }
        public int PatientID { get; set; }
        public FOILPACK_TYPE PackType { get; set; }
        public int PackOrder { get; set; }
        public string PackName { get; set; }
        public Timeslot Timeslot { get; set; }
        public List<Prescription> Prescriptions { get; private set; }
    }
}
