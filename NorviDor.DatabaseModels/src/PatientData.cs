using System;
using NorviDor.Tools;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// In-memory patient record with no database mapping. Sorting uses the room only. Identity in a
    /// queue comes from CompareKey, not from CompareTo.
    /// </summary>
    public class PatientData : IComparable
    {
        private int _id;
        private string _title;
        private string _firstName;
        private string _lastName;
        private string _facilityName;
        private string _packingCycle;
        private DateTime _packingStartDate;
        private string _room;
        private string _telephone;
        private bool _status;
        private DateTime eventDate;
        private DateTime dateImported;
        private string action; // ADD/EDIT or other keyword

        /// <summary>
        /// At  last interface...
        /// </summary>
        public Boolean InHospital { get; set; }

        /// <summary>
        /// Patient is deceased, did not die in hospital
        /// </summary>
        public Boolean Deceased { get; set; }

        public bool NewlyImported { get; set; }

        /// <summary>
        /// Updated (locally) - Most recent updated time because of Recent Admitted or Recent Discharged or changes in coverage periods or Events
        /// </summary>
        public DateTime LastMedChange { get; set; }

        public DateTime LastChecked { get; set; }

        public DateTime LastPacked { get; set; }

        public String Notes { get; set; }

        public System.Guid PharmacyGuid { get; set; }

        public String FirstNameSoundex { get; set; }

        public String LastNameSoundex { get; set; }

        public Double Balance { get; set; }

        public String EndDate { get; set; }

        public int DoctorId { get; set; }
        public String DoctorName { get; set; }
        
        public int SolreniaPatientId { get; set; }

        public DateTime DateImported
        {
            get
            {
                return dateImported;
            }
            set
            {
                dateImported = value;
            }
        }

        /// <summary>
        /// Construct instance, initialize member variables
        /// </summary>
        public PatientData()
        {
            // Gives these dates a defined starting value that the Consts.NULL_YEAR checks below
            // compare against.
            eventDate = Consts.EmptyDate;
            LastMedChange = Consts.EmptyDate;
            LastChecked = Consts.EmptyDate;
            // -1 marks both "no funding value" and "no doctor".
            DAAFunding = -1;
            DoctorId = -1;
            DoctorName = "";

            // Facility is never null after construction unless a caller replaces it.
            Facility = new Facility();
        }

        /// <summary>
        /// Key Action
        /// </summary>
        public String Action
        {
            get { return action; }
            set { action = value; }
        }

        /// <summary>
        /// Either Admitted on or RecentDischarged Date
        /// </summary>
        public DateTime EventDate
        {
            get { return eventDate; }
            set { eventDate = value; }
        }

        /// <summary>
        /// True for Admission
        /// </summary>
        public bool Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Telephone of Patient
        /// </summary>
        public String Telephone
        {
            get { return _telephone; }
            set { _telephone = value; }
        }

        /// <summary>
        /// Room No
        /// </summary>
        public String Room
        {
            get { return _room; }
            set { _room = value; }
        }

        /// <summary>
        /// Ward
        /// </summary>
        public String Ward { get; set; }

        public string FacilityName
        {
            get { return _facilityName; }
            set { _facilityName = value; }
        }

        public Facility Facility { get; set; }

        /// <summary>
        /// Packing start date
        /// </summary>
        public DateTime PackingStartDate
        {
            get { return _packingStartDate; }
            set { _packingStartDate = value; }
        }

        /// <summary>
        /// PackType
        /// </summary>
        public String PackingCycle
        {
            get { return _packingCycle; }
            set { _packingCycle = value; }
        }

        /// <summary>
        /// PatientSurName
        /// </summary>
        public String LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }

        /// <summary>
        /// PatientFirstName
        /// </summary>
        public String FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        /// <summary>
        /// PatientTitle (Ms, Mr)
        /// </summary>
        public String Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// PatientId
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public DateTime ReviewFrom { get; set; }

        public DateTime ReviewTo { get; set; }

        public DateTime SuspendPackingFromDate { get; set; }

        public DateTime SuspendPackingToDate { get; set; }

        public int DAAFunding { get; set; }

        public bool VisionImpaired { get; set; }

        /// <summary>
        /// Key to access in the queue
        /// </summary>
        public string CompareKey
        {
            // The same patient gets a separate key for each Action. For example, Id 42 with "ADD"
            // gives "42_ADD" and with "EDIT" gives "42_EDIT". A null action gives "42_".
            get { return string.Format("{0}_{1}", _id, action);  }
        }

        /// <summary>
        /// To String
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, {1}", LastName.Trim(), FirstName.Trim());
        }

        /// <summary>
        /// Check If profile needs to be checked 
        /// </summary>
        public bool IsCheckProfileRequired()
        {
            // A check is needed only when a med change is recorded and either no check is recorded
            // or the change is later than the last check. Returns false when no med change is
            // recorded.
            bool rslt = false;
            if (LastMedChange.Year > Consts.NULL_YEAR)
            {
                if (LastChecked.Year > Consts.NULL_YEAR)
                {
                    rslt = LastMedChange > LastChecked;
                }
                else
                {
                    rslt = true;
                }
            }
            return rslt;
        }

        /// <summary>
        /// Check if profile requires Drug Review for certain drugs
        /// </summary>
        public bool IsNeedReviewDrugs()
        {
            // Both ends must be set. Only dates are compared, ignoring time, and both ends are
            // inclusive. For example, ReviewFrom and ReviewTo both on 1 March give true for all of
            // 1 March.
            bool rslt = false;
            if (ReviewFrom.Year > Consts.NULL_YEAR)
            {
                if (ReviewTo.Year > Consts.NULL_YEAR)
                {
                    if (ReviewFrom.Date <= DateTime.Today && DateTime.Today <= ReviewTo.Date)
                    {
                        rslt = true;
                    }
                }
            }
            return rslt;
        }

        /// <summary>
        /// Return true if patient's first name or last name soundex or both are missing
        /// </summary>
        public bool IsSoundexMissing
        {
            get
            {
                // Null and empty both count as missing.
                return string.IsNullOrEmpty(FirstNameSoundex) || string.IsNullOrEmpty(LastNameSoundex);
            }
        }

        /// <summary>
        /// Return Ward in string and transform to uppercase
        /// </summary>
        public String WardUppercase()
        {
            // Returns an empty string, never null, when Ward is unset.
            if (string.IsNullOrEmpty(Ward))
            {
                return string.Empty;
            }

            return Ward.ToUpper();
        }

        /// <summary>
        /// Compare to define sorting orders
        /// </summary>
        public int CompareTo(Object obj)
        {
            // Compares rooms as numbers via Utils.ToN, in ascending order. Equal room numbers
            // compare as 0, so a sort may order those patients either way. obj must be a
            // PatientData or the cast throws.
            int theirRoom = Utils.ToN(((PatientData)obj).Room);
            int thisRoom = Utils.ToN(this.Room);

            if (theirRoom > thisRoom)
            {
                return -1;
            }

            if (theirRoom == thisRoom)
            {
                return 0;
            }

            return 1;
        }

    } // end class
} // end namespace
