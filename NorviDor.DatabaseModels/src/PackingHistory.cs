/*
 * Holds one row of packing history for a facility and drug batch as plain properties, with no
 * database mapping.
 */
using System;

namespace NorviDor.DatabaseModels
{
    public class PackingHistory
    {
        public string FacilityCode { get; set; }
        public string FacilityName { get; set; }
        public DateTime DateRecorded { get; set; }
        public int BatchId { get; set; }
        public string DrugName { get; set; }
        public string DrugAPN { get; set; }
        public double DrugQty { get; set; }
    }
}
