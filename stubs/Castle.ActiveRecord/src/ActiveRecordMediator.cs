// Stand-in replacement for Castle ActiveRecord, written from the callers in NorviDor.DatabaseModels:
// the mediator calls the models make besides their base classes.
namespace Castle.ActiveRecord
{
    using System;
    using Castle.ActiveRecord.Framework;
    using NHibernate.Criterion;

    public class ActiveRecordMediator
    {
        /// <summary>The holder of the session factory built by ActiveRecordStarter.Initialize.</summary>
        public static ISessionFactoryHolder GetSessionFactoryHolder()
        {
            return ActiveRecordStarter.Holder;
        }

        public static object FindFirst(Type targetType, params ICriterion[] criteria)
        {
            return ActiveRecordBase.FindFirst(targetType, criteria);
        }
    }

    public class ActiveRecordMediator<T> : ActiveRecordMediator where T : class
    {
        /// <summary>Runs the call in a session of the holder, as the finders do.</summary>
        public static object Execute(NHibernateDelegate call, T instance)
        {
            return ActiveRecordBase.Execute(typeof(T), "Execute", call, instance);
        }
    }
}
