using System;
using System.Collections.Generic;

namespace HealthDataModel
{
    /// <summary>
    /// One medication of a patient. Id is the reference number of the medication within the
    /// patient; ChangeType ("add", "update" or "ceased") tells what a batch save does with it.
    /// zDoseTimes is the JSON list of hdDose, e.g. [{"DoseTime":"08:00,12:00","Dosage":1}].
    /// </summary>
    public class hdMedication
    {
        public hdMedication()
        {
            Doses = new List<hdDose>();
        }

        public int Id { get; set; }
        public int PatientId { get; set; }
        public string ChangeType { get; set; }
        public hdDrug Drug { get; set; }
        public string Direction { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string PackType { get; set; }
        public int Frequency { get; set; }
        public int Dosedays { get; set; }
        public List<hdDose> Doses { get; set; }
        public string zDoseTimes { get; set; }
    }
}
