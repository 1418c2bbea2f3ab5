using System.Collections.Generic;

namespace HealthDataModel
{
    /// <summary>
    /// One medication profile of a patient.
    /// </summary>
    public class hdPatientProfile
    {
        public hdPatientProfile()
        {
            Medications = new List<hdMedication>();
        }

        public List<hdMedication> Medications { get; set; }
    }
}
