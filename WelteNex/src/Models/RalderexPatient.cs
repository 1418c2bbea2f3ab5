/*
 * Holds one patient's identity, contact, concession and facility details as plain settable
 * properties. Note and ToString derive text from them.
 */
using System;
using NLog;

namespace WelteNex.Models
{
    public class RalderexPatient
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
             
        public Int32 PatientId { get; set; }
        public string Type { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string Suburb { get; set; }
        public string Postcode { get; set; }
        public string State { get; set; }
        public string PhoneNumer { get; set; }
        public string FaxNumber { get; set; }
        public string WorkNumer { get; set; }
        public DateTime? DOB { get; set; }
        public string Gender { get; set; }
        public string FacilityCode { get; set; }
        public string Ward { get; set; }
        public string MedicareCardNo { get; set; }
        public string ConcessionNo { get; set; }
        public string SafetyNetNo { get; set; }
        public string RepatNo { get; set; }
        public string DoctorCode { get; set; }
        public string Status { get; set; }
        public string Title { get; set; }
        public string IHI { get; set; }
        public string MedicareExpiry { get; set; }
        public string Email { get; set; }
        public bool AboriginalTorresStraitIslander { get; set; }


        /// <summary>
        /// Only Type and Status are preset to empty strings; every other string and DOB start null.
        /// </summary>
        public RalderexPatient()
        {
            Type = "";
            Status = "";
        }

        /// <summary>
        /// Wraps the doctor code; for example, DoctorCode "D17" gives "DC[D17]", and a null code
        /// gives "DC[]".
        /// </summary>
        public string Note { get { return String.Format("DC[{0}]", DoctorCode); } }

        /// <summary>
        /// Covers most properties but leaves out Title, IHI, MedicareExpiry and
        /// AboriginalTorresStraitIslander. A null DOB prints as empty.
        /// </summary>
        public override string ToString()
        {
            return
                String.Format(
                    "PatientId={0}, Type={1}, FirstName={2}, LastName={3}, \r\nAddress={4}, Suburb={5}, Postcode={6}, State={7}, PhoneNumer={8}, FaxNumber={9},\r\nWorkNumer={10}, DOB={11}, " +
                    "Gender={12}, FacilityCode={13}, Ward={14}, MedicareCardNo={15},\r\nConcessionNo={16}, SafetyNetNo={17}, RepatNo={18}, DoctorCode={19}, Status={20}, Email={21}",
                    PatientId, Type, FirstName, LastName, Address, Suburb, Postcode, State, PhoneNumer, FaxNumber,
                    WorkNumer, DOB, Gender, FacilityCode, Ward, MedicareCardNo,
                    ConcessionNo, SafetyNetNo, RepatNo, DoctorCode, Status, Email);
        }
    }
}
