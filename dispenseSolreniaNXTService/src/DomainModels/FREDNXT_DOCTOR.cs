/*
 * Maps one row of the FREDNXT_DOCTOR table to an Entity Framework entity that holds a prescriber's
 * name, number, type and contact details; PppModel exposes these rows as FREDNXT_DOCTORs.
 */
namespace NorviDor.Data.DomainModels
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// A prescriber copied from the SolreniaNXT Prescribers endpoint.
    /// </summary>
    [Table("FREDNXT_DOCTOR")]
    public partial class FREDNXT_DOCTOR
    {
        /// <summary>
        /// The database does not generate this key, so each row needs its Id set before it is
        /// added.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public int PrescriberNumber { get; set; }

        public string PrescriberType { get; set; }

        public string StreetAddress { get; set; }

        public string Suburb { get; set; }

        public string Postcode { get; set; }

        public string Phone { get; set; }

        public string Mobile { get; set; }

        public string Fax { get; set; }
    }
}
