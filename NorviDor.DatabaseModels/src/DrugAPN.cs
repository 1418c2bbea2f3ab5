using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// One barcode (APN) of a drug; a drug may have several.
    /// </summary>
    [ActiveRecord("DRUGAPN")]
    public class DrugAPN : ActiveRecordBase
    {
        [PrimaryKey(PrimaryKeyType.Native, "ID")]
        public int Id { get; set; }

        [Property("DRUGCODE", Length = 50)]
        public string Code { get; set; }

        [Property("DRUGAPN", Length = 50)]
        public string APN { get; set; }

        public static DrugAPN[] FindByDrugCode(string code)
        {
            return (DrugAPN[])FindAll(typeof(DrugAPN), Restrictions.Eq("Code", code));
        }

        /// <summary>
        /// The row of the barcode, or null when no drug has it.
        /// </summary>
        public static DrugAPN FindByAPN(string apn)
        {
            return (DrugAPN)FindFirst(typeof(DrugAPN), Restrictions.Eq("APN", apn));
        }

        public static DrugAPN FindByCodeAndAPN(string code, string apn)
        {
            return (DrugAPN)FindFirst(typeof(DrugAPN), Restrictions.Eq("Code", code), Restrictions.Eq("APN", apn));
        }

        public int SmartSave()
        {
            if (Id == 0)
                CreateAndFlush();
            else
                UpdateAndFlush();
            return Id;
        }
    }
}
