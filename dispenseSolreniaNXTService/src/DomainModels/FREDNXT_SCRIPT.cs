/*
 * Maps one dispensed script row of the FREDNXT_SCRIPT table, with its drug, quantity, repeats,
 * owing and deferred flags and dates, and ties it to a patient through PatientId.
 */
namespace NorviDor.Data.DomainModels
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// A dispensed script copied from the SolreniaNXT DispenseScripts endpoint. The same table is
    /// mapped by NorviDor.DatabaseModels.SolreniaNXTScript; names and types follow it.
    /// </summary>
    [Table("FREDNXT_SCRIPT")]
    public partial class FREDNXT_SCRIPT
    {
        /// <summary>
        /// The database does not generate this key, so the Id must be set before the row is added.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        public int ScriptNumber { get; set; }

        public DateTime ModifiedDateTime { get; set; }

        /// <summary>
        /// Holds a FREDNXT_PATIENT Id as a plain long; EF builds no relationship or navigation from
        /// it.
        /// </summary>
        public long PatientId { get; set; }

        public string DrugSchedule { get; set; }

        public double PackSize { get; set; }

        public string DrugCode { get; set; }

        public string Description { get; set; }

        public string AlternateDescription { get; set; }

        public string Barcode { get; set; }

        public string ScriptStatus { get; set; }

        public string DirectionsFull { get; set; }

        public double Quantity { get; set; }

        public int Repeats { get; set; }

        public int RepeatNumber { get; set; }

        public bool IsOwing { get; set; }

        public bool IsDeferred { get; set; }

        public DateTime DispenseDate { get; set; }

        public string ScriptType { get; set; }

        /// <summary>
        /// This is text while ScriptNumber is an int, so comparing the two needs a conversion.
        /// </summary>
        public string OriginalScriptNumber { get; set; }
    }
}
