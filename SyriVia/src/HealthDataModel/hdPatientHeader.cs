using System;
using System.Collections.Generic;

namespace HealthDataModel
{
    /// <summary>
    /// A patient as the health-data side sends and receives it: identity, facility and the
    /// medication profiles. Facility is never null after construction.
    /// </summary>
    public class hdPatientHeader
    {
        public hdPatientHeader()
        {
            Facility = new hdFacility();
            PatientProfiles = new List<hdPatientProfile>();
        }

        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Gender { get; set; }
        public string Status { get; set; }
        public DateTime Dob { get; set; }
        public string FacilityCode { get; set; }
        public string Room { get; set; }
        public string PhotoFileName { get; set; }
        public hdFacility Facility { get; set; }
        public List<hdPatientProfile> PatientProfiles { get; set; }

        /// <summary>
        /// First and last name joined by a space.
        /// </summary>
        public string Fullname
        {
            get { return string.Format("{0} {1}", FirstName, LastName); }
        }
    }
}
