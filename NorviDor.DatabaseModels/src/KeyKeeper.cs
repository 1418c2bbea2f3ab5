using System;
using Castle.ActiveRecord;
using NHibernate;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Hands out the assigned primary keys: one row per key name holding the next id. Each call
    /// takes its own session and transaction and locks the row, so that two callers never get
    /// the same id and a caller's rollback does not give an id back.
    /// </summary>
    [ActiveRecord("KEY_KEEPER")]
    public class KeyKeeper : ActiveRecordBase
    {
        [PrimaryKey(PrimaryKeyType.Assigned, "KEY_NAME")]
        public string Key { get; set; }

        [Property("NEXT_ID")]
        public int NextID { get; set; }

        /// <summary>
        /// The next id of the key; the first id of a key is 1.
        /// </summary>
        public static int GetNextID(string key)
        {
            ISessionFactory factory = ActiveRecordMediator.GetSessionFactoryHolder().GetSessionFactory(typeof(KeyKeeper));
            using (ISession session = factory.OpenSession())
            using (ITransaction tx = session.BeginTransaction())
            {
                KeyKeeper row = session.Get<KeyKeeper>(key, LockMode.Upgrade);
                if (row == null)
                {
                    row = new KeyKeeper { Key = key, NextID = 1 };
                    session.Save(row);
                }
                int id = row.NextID;
                row.NextID = id + 1;
                tx.Commit();
                return id;
            }
        }
    }
}
