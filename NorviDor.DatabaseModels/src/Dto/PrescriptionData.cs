using System;

namespace NorviDor.DatabaseModels.Dto
{
    /// <summary>
    /// One prescription row of a report, filled by name from the query's aliases.
    /// </summary>
    public class PrescriptionData
    {
        public int PreId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime? Dob { get; set; }
        public string DrugCode { get; set; }
        public string DrugTradeName { get; set; }
        public string DrugGenName { get; set; }
        public int FoilId { get; set; }
        public int PatId { get; set; }
        public DateTime? LastUpdate { get; set; }
        public string FacName { get; set; }
        public int FacId { get; set; }
    }
}
