/*
 * Maps the Direction table through Castle ActiveRecord, with static finders by code, by key and
 * for all rows, and a save that chooses between insert and update. The key is assigned by the
 * application rather than the database, so SmartSave must take one from KeyKeeper before the first
 * insert. The Version column lets NHibernate turn down an update made from stale data.
 */
using Castle.ActiveRecord;
using NHibernate.Criterion;
using NorviDor.Tools;
using System;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord]
    public class Direction : ActiveRecordBase
    {
        private int id;
        private string code;
        private string instruction;
        private string description;
        private long version;

        public Direction ()
        {
        }

        /// <summary>
        /// Assigned means NHibernate never generates this value; a zero here marks an unsaved
        /// record for SmartSave.
        /// </summary>
        [PrimaryKey(Castle.ActiveRecord.PrimaryKeyType.Assigned, "dirId")]
        public int Id {
            get { return id; }
            set { id = value; }
        }

        [Property(Length = 32)]
        public string Code {
            get { return code; }
            set { code = value; }
        }
        
        [Property(Length = 250)]
        public string Instruction {
            get { return instruction; }
            set { instruction = value; }
        }

        [Property(Length = 250)]
        public string Description {
            get { return description; }
            set { description = value; }
        }

        [Version("updVersion")] // do not change updVersion columnName, it's important both for MSSQL and Oracle (as it's a reserved word)
        public long Version {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Shows only the description, so a record with a null description formats as an empty
        /// string.
        /// </summary>
        public override string ToString ()
        {
            return string.Format("{0}", description);
        }
        
        /// <summary>
        /// Matches the argument against Code, not the key, and returns an array that is empty when
        /// no row matches.
        /// </summary>
        public static Direction[] FindByCode(string id)
        {
            return (Direction[]) FindAllByProperty(typeof(Direction), "Code", id);
        }

        public static Direction FindById(int id)
        {
            return (Direction) FindByPrimaryKey(typeof(Direction), id);
        }

        public static Direction[] FindAll()
        {
            return (Direction[]) FindAll(typeof(Direction));
        }
        
        /// <summary>
        /// A zero id means a new record: it takes the next number from KeyKeeper and inserts, and
        /// any other id updates the existing row. Both paths flush at once, and the id is returned
        /// either way.
        /// </summary>
        public int SmartSave()
        {
            if (id == 0)
            {
                id = KeyKeeper.GetNextID(Consts.KEY_DIRECTION);
                CreateAndFlush();
            }
            else
            {
                UpdateAndFlush();                
            }
            return id;
        }

        public static bool IsExistingID (int id)
        {
            var qtext = string.Format ("select p.Id from Direction p where p.Id = {0}", id);
            var q = new Castle.ActiveRecord.Queries.SimpleQuery<object> (typeof(Direction), qtext);
            var ls = q.Execute ();
            return ls.Length > 0;
        }
    }
}
