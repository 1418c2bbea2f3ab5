using Castle.ActiveRecord;
using Common;
using NHibernate.Criterion;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Maps a dispensing system's own drug code to the drug code of this database.
    /// </summary>
    [ActiveRecord("LOTS_DRUG_MAPPING")]
    public class LotsDrugMapping : ActiveRecordBase
    {
        [PrimaryKey(PrimaryKeyType.Native, "MAPPING_ID")]
        public int Id { get; set; }

        [Property("DISPENSING_SYSTEM")]
        public int DispensingSystem { get; set; }

        [Property("FOREIGN_DRUG_CODE", Length = 50)]
        public string ForeignDrugCode { get; set; }

        [Property("DRUG_CODE", Length = 50)]
        public string DrugCode { get; set; }

        /// <summary>
        /// Our drug code for the system's drug code, or "" when it is not mapped.
        /// </summary>
        public static string FindByForeignDrugCode(string foreignDrugCode, DispensingSystem dispensingSystem)
        {
            LotsDrugMapping m = (LotsDrugMapping)FindFirst(typeof(LotsDrugMapping),
                Restrictions.Eq("ForeignDrugCode", foreignDrugCode),
                Restrictions.Eq("DispensingSystem", (int)dispensingSystem));
            return m == null ? "" : m.DrugCode;
        }
    }
}
