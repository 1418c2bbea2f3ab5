namespace NorviDor.Data.DomainModels
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// A facility copied from the SolreniaNXT Facilities endpoint; FastCode is the nursing home code.
    /// </summary>
    [Table("FREDNXT_FACILITY")]
    public partial class FREDNXT_FACILITY
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        public string FastCode { get; set; }
    }
}
