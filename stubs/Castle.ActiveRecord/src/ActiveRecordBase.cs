// Stand-in replacement for Castle ActiveRecord, written from the callers in NorviDor.DatabaseModels:
// the entity base classes with the static finders and instance persistence calls the models use.
// Every call runs in a session from the holder (the scope's session inside a SessionScope).
namespace Castle.ActiveRecord
{
    using System;
    using System.Collections;
    using Castle.ActiveRecord.Framework;
    using NHibernate;
    using NHibernate.Criterion;

    /// <summary>Work run in a session; instance is the entity handed to the call, if any.</summary>
    public delegate object NHibernateDelegate(ISession session, object instance);

    /// <summary>A query that can run in a session of the holder.</summary>
    public interface IActiveRecordQuery
    {
        /// <summary>The type whose session the query runs in.</summary>
        Type RootType { get; }

        object Execute(ISession session);
    }

    /// <summary>
    /// The only instance persistence calls here are Save, CreateAndFlush, Update, UpdateAndFlush
    /// and Refresh. Castle ActiveRecord's ActiveRecordBase also offers Create, SaveAndFlush, Delete
    /// and DeleteAndFlush.
    /// </summary>
    [Serializable]
    public abstract class ActiveRecordBase
    {
        /// <summary>
        /// Runs the call in a session of the holder. A failure marks the session failed and is
        /// rethrown wrapped; outside a scope the session is flushed and closed afterwards.
        /// </summary>
        internal static object Execute(Type targetType, string action, NHibernateDelegate call, object instance)
        {
            ISessionFactoryHolder holder = ActiveRecordMediator.GetSessionFactoryHolder();
            ISession session = holder.CreateSession(targetType);
            try
            {
                return call(session, instance);
            }
            catch (NotFoundException)
            {
                holder.FailSession(session);
                throw;
            }
            catch (Exception ex)
            {
                holder.FailSession(session);
                throw new ActiveRecordException(string.Format("Could not perform {0} for {1}", action, targetType.Name), ex);
            }
            finally
            {
                holder.ReleaseSession(session);
            }
        }

        internal static Array BuildArray(Type type, IList list)
        {
            Array array = Array.CreateInstance(type, list.Count);
            list.CopyTo(array, 0);
            return array;
        }

        protected internal static Array FindAll(Type targetType)
        {
            return (Array)Execute(targetType, "FindAll", delegate(ISession session, object instance)
            {
                ICriteria criteria = session.CreateCriteria(targetType);
                criteria.SetResultTransformer(CriteriaSpecification.DistinctRootEntity);
                return BuildArray(targetType, criteria.List());
            }, null);
        }

        protected internal static Array FindAll(Type targetType, params ICriterion[] criteria)
        {
            return FindAll(targetType, (Order[])null, criteria);
        }

        protected internal static Array FindAll(Type targetType, Order[] orders, params ICriterion[] criteria)
        {
            return (Array)Execute(targetType, "FindAll", delegate(ISession session, object instance)
            {
                ICriteria query = CreateCriteria(session, targetType, orders, criteria);
                return BuildArray(targetType, query.List());
            }, null);
        }

        protected internal static Array FindAll(Type targetType, DetachedCriteria detachedCriteria, params Order[] orders)
        {
            return (Array)Execute(targetType, "FindAll", delegate(ISession session, object instance)
            {
                ICriteria query = detachedCriteria.GetExecutableCriteria(session);
                if (orders != null)
                {
                    foreach (Order order in orders)
                        query.AddOrder(order);
                }
                return BuildArray(targetType, query.List());
            }, null);
        }

        protected internal static Array FindAllByProperty(Type targetType, string property, object value)
        {
            ICriterion criterion = value == null ? Restrictions.IsNull(property) : Restrictions.Eq(property, value);
            return FindAll(targetType, criterion);
        }

        protected internal static object FindFirst(Type targetType, params ICriterion[] criteria)
        {
            return FindFirst(targetType, (Order[])null, criteria);
        }

        protected internal static object FindFirst(Type targetType, Order[] orders, params ICriterion[] criteria)
        {
            return Execute(targetType, "FindFirst", delegate(ISession session, object instance)
            {
                ICriteria query = CreateCriteria(session, targetType, orders, criteria);
                query.SetFirstResult(0).SetMaxResults(1);
                IList list = query.List();
                return list.Count > 0 ? list[0] : null;
            }, null);
        }

        /// <summary>Loads the row with this key; a missing row raises NotFoundException.</summary>
        protected internal static object FindByPrimaryKey(Type targetType, object id)
        {
            return FindByPrimaryKey(targetType, id, true);
        }

        /// <summary>Loads the row with this key; a missing row gives null unless throwOnNotFound.</summary>
        protected internal static object FindByPrimaryKey(Type targetType, object id, bool throwOnNotFound)
        {
            return Execute(targetType, "FindByPrimaryKey", delegate(ISession session, object instance)
            {
                if (!throwOnNotFound)
                    return session.Get(targetType, id);
                try
                {
                    object loaded = session.Load(targetType, id);
                    NHibernateUtil.Initialize(loaded);
                    return loaded;
                }
                catch (ObjectNotFoundException ex)
                {
                    throw new NotFoundException(string.Format("Could not find {0} with id {1}", targetType.Name, id), ex);
                }
            }, null);
        }

        protected internal static void DeleteAll(Type targetType)
        {
            DeleteAll(targetType, null);
        }

        /// <summary>Loads and deletes the rows the HQL where text selects, so cascades apply.</summary>
        protected internal static void DeleteAll(Type targetType, string where)
        {
            Execute(targetType, "DeleteAll", delegate(ISession session, object instance)
            {
                string hql = "from " + targetType.FullName;
                if (!string.IsNullOrEmpty(where))
                    hql += " where " + where;
                session.Delete(hql);
                session.Flush();
                return null;
            }, null);
        }

        public static object ExecuteQuery(IActiveRecordQuery query)
        {
            return Execute(query.RootType, "ExecuteQuery", delegate(ISession session, object instance)
            {
                return query.Execute(session);
            }, null);
        }

        private static ICriteria CreateCriteria(ISession session, Type targetType, Order[] orders, ICriterion[] criteria)
        {
            ICriteria query = session.CreateCriteria(targetType);
            if (criteria != null)
            {
                foreach (ICriterion criterion in criteria)
                    query.Add(criterion);
            }
            if (orders != null)
            {
                foreach (Order order in orders)
                    query.AddOrder(order);
            }
            return query;
        }

        /// <summary>Saves a new entity or updates a known one (flushed with the session).</summary>
        public virtual void Save()
        {
            Execute(GetType(), "Save", delegate(ISession session, object instance)
            {
                session.SaveOrUpdate(instance);
                return null;
            }, this);
        }

        public virtual void CreateAndFlush()
        {
            Execute(GetType(), "CreateAndFlush", delegate(ISession session, object instance)
            {
                session.Save(instance);
                session.Flush();
                return null;
            }, this);
        }

        public virtual void Update()
        {
            Execute(GetType(), "Update", delegate(ISession session, object instance)
            {
                session.Update(instance);
                return null;
            }, this);
        }

        public virtual void UpdateAndFlush()
        {
            Execute(GetType(), "UpdateAndFlush", delegate(ISession session, object instance)
            {
                session.Update(instance);
                session.Flush();
                return null;
            }, this);
        }

        /// <summary>Reloads the entity's state from the database.</summary>
        public virtual void Refresh()
        {
            Execute(GetType(), "Refresh", delegate(ISession session, object instance)
            {
                session.Refresh(instance);
                return null;
            }, this);
        }
    }

    /// <summary>
    /// The only typed static here is FindAllByProperty. Castle's ActiveRecordBase&lt;T&gt; also has
    /// typed finders such as FindAll, Find, TryFind and Exists.
    /// </summary>
    [Serializable]
    public abstract class ActiveRecordBase<T> : ActiveRecordBase where T : class
    {
        public static T[] FindAllByProperty(string property, object value)
        {
            return (T[])FindAllByProperty(typeof(T), property, value);
        }
    }
}
