/*
 * Stores a registration string and saves it under a key taken from KeyKeeper on first save.
 */
using NorviDor.Tools;
using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord]
    public class License : ActiveRecordBase
    {
        [PrimaryKey(PrimaryKeyType.Assigned)]
        public int ID { get; set; }

        [Property("REGISTRATION")]
        public string Registration { get; set; }

        public static License GetLincense()
        {
            // An empty criteria array matches every row, so this returns whichever row comes
            // first, or null if the table is empty.
            var lic = FindFirst(typeof(License), new ICriterion[0]);

            return (License)lic;
        }

        public int SmartSave()
        {
            if (this.ID == 0)
            {
                this.ID = KeyKeeper.GetNextID(Consts.KEY_LICENSE);
                this.CreateAndFlush();
            }
            else
            {
                this.UpdateAndFlush();
            }
            return this.ID;
        }
    }
}
