// Stand-in replacement for Castle ActiveRecord, written from the callers in 001_NorviDorDatabaseModels:
// LINQ access to the entities through NHibernate's LINQ provider.
namespace Castle.ActiveRecord.Framework
{
    using System;
    using System.Linq;
    using NHibernate.Linq;

    [Serializable]
    public abstract class ActiveRecordLinqBase<T> : ActiveRecordBase<T> where T : class
    {
        /// <summary>
        /// A query over T in the current scope's session; outside a scope in a new session, which
        /// NHibernate hands its connection back after each query.
        /// </summary>
        public static IOrderedQueryable<T> Queryable
        {
            get { return (IOrderedQueryable<T>)ActiveRecordMediator.GetSessionFactoryHolder().CreateSession(typeof(T)).Query<T>(); }
        }
    }

    public static class ActiveRecordLinq
    {
        public static IOrderedQueryable<T> AsQueryable<T>() where T : class
        {
            return ActiveRecordLinqBase<T>.Queryable;
        }
    }
}
