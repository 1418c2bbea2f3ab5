namespace NorviDor.Data.DomainModels
{
    using System.Data.Entity;

    /// <summary>
    /// EF6 context over the product database's FREDNXT_* tables, which mirror the SolreniaNXT API.
    /// The connection string is handed in by the caller (SQL Server provider).
    /// </summary>
    public partial class PppModel : DbContext
    {
        public PppModel(string connectString)
            : base(connectString)
        {
        }

        public virtual DbSet<FREDNXT_FACILITY> FREDNXT_FACILITYs { get; set; }
        public virtual DbSet<FREDNXT_PATIENT> FREDNXT_PATIENTs { get; set; }
        public virtual DbSet<FREDNXT_DOCTOR> FREDNXT_DOCTORs { get; set; }
        public virtual DbSet<FREDNXT_SCRIPT> FREDNXT_SCRIPTs { get; set; }
    }
}
