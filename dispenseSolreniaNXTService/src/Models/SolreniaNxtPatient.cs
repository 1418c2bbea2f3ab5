/*
 * Holds one patient record: identity, addresses, contact details, Medicare, concession and
 * safety-net numbers, and facility placement down to ward, room and bed. Most fields are strings,
 * including flags such as IsCTG and dates such as DateOfBirth, so their format is whatever the
 * producer supplies. PatientFullName is the only computed member.
 */
using System;

namespace dispenseSolreniaNXTService.Models
{
    public class SolreniaNXTPatient
    {
        public string StoreNumber { get; set; }
        public long Id { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// PreferredPrescriberId and FacililityId are non-nullable longs, so a patient without one
        /// holds 0 unless a value is set.
        /// </summary>
        public long PreferredPrescriberId { get; set; }
        public long FacililityId { get; set; }
        /// <summary>
        /// FamilyId is a Guid, which stays Guid.Empty until a value is assigned.
        /// </summary>
        public Guid FamilyId { get; set; }
        public string IsHospitalorFacilityPatient { get; set; }
        public string ModifiedDateTime { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Title { get; set; }
        public string Gender { get; set; }
        public string StreetAddress { get; set; }
        public string Suburb { get; set; }
        public string State { get; set; }
        public string Postcode { get; set; }
        public string DateOfBirth { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string MedicareNumber { get; set; }
        public string MedicareExpiryDate { get; set; }
        public string MedicareLastName { get; set; }
        public string MedicareFirstName { get; set; }
        public string IsCTG { get; set; }
        public string ConcessionNumber { get; set; }
        public string ConcessionExpiryDate { get; set; }
        public string RepatType { get; set; }
        public string RepatNumber { get; set; }
        public string SafetyNetNumber { get; set; }
        public string PreviousSafetyNetNumber { get; set; }
        public string Note { get; set; }
        public string RepeatsHeldAtPharmacy { get; set; }
        public string IsAboriginal { get; set; }
        public string IsTorresStraitIslander { get; set; }
        public string Status { get; set; }
        public string GenericOnly { get; set; }
        public string PreferredPrescriberName { get; set; }
        public string FacilityName { get; set; }
        public string FacilityType { get; set; }
        public string FacilityNumber { get; set; }
        public string Category { get; set; }
        public string WardNumber { get; set; }
        public string RoomNumber { get; set; }
        public string BedNumber { get; set; }
        public int URNumber { get; set; }
        public string MedChartEndDate { get; set; }

        /// <summary>
        /// Read-only and rebuilt on each read as first name, one space, last name. A null part
        /// becomes empty, so FirstName "A" with LastName null gives "A " with a trailing space, and
        /// both null give a single space.
        /// </summary>
        public string PatientFullName
        {
            get
            {
                return $@"{FirstName} {LastName}";
            }
        }
    }
}
