/*
 * Maps one row of the FREDNXT_PATIENT table to an Entity Framework entity: a patient's identity,
 * address, Medicare, concession and repatriation numbers, and the facility and preferred
 * prescriber it points to.
 */
namespace NorviDor.Data.DomainModels
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// A patient copied from the SolreniaNXT Patients endpoint; FacililityId keeps the API's spelling.
    /// </summary>
    [Table("FREDNXT_PATIENT")]
    public partial class FREDNXT_PATIENT
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        /// <summary>
        /// Holds a FREDNXT_FACILITY Id as a plain long; it has no navigation property, so EF builds
        /// no relationship from it and does not load the facility.
        /// </summary>
        public long FacililityId { get; set; }

        /// <summary>
        /// Holds a FREDNXT_DOCTOR Id in the same way, with no relationship mapped.
        /// </summary>
        public long PreferredPrescriberId { get; set; }

        public int URNumber { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string Title { get; set; }

        public string Gender { get; set; }

        public string StreetAddress { get; set; }

        public string Suburb { get; set; }

        public string Postcode { get; set; }

        public string Phone { get; set; }

        /// <summary>
        /// Stored as text, not DateTime, so nothing parses or checks the date when the row is saved
        /// or read.
        /// </summary>
        public string DateOfBirth { get; set; }

        public string MedicareNumber { get; set; }

        public string ConcessionNumber { get; set; }

        public string SafetyNetNumber { get; set; }

        public string RepatType { get; set; }

        public string RepatNumber { get; set; }

        public string FacilityNumber { get; set; }

        public string WardNumber { get; set; }
    }
}
