// Stand-in replacement for Castle ActiveRecord, written from the callers in NorviDor.DatabaseModels:
// HQL queries with positional ('?') and named parameters, run in a session of the holder.
namespace Castle.ActiveRecord.Queries
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using NHibernate;

    public class HqlBasedQuery : IActiveRecordQuery
    {
        private readonly string query;
        private readonly object[] positionalParameters;
        private readonly List<KeyValuePair<string, object>> namedParameters = new List<KeyValuePair<string, object>>();

        public HqlBasedQuery(Type targetType, string query, params object[] positionalParameters)
        {
            RootType = targetType;
            this.query = query;
            this.positionalParameters = positionalParameters;
        }

        public Type RootType { get; private set; }

        /// <summary>Sets the named parameter ':name' of the query.</summary>
        public void SetParameter(string parameterName, object value)
        {
            namedParameters.Add(new KeyValuePair<string, object>(parameterName, value));
        }

        protected IQuery CreateQuery(ISession session)
        {
            IQuery hql = session.CreateQuery(query);
            if (positionalParameters != null)
            {
                for (int i = 0; i < positionalParameters.Length; i++)
                    hql.SetParameter(i, positionalParameters[i]);
            }
            foreach (KeyValuePair<string, object> parameter in namedParameters)
                hql.SetParameter(parameter.Key, parameter.Value);
            return hql;
        }

        public virtual object Execute(ISession session)
        {
            return CreateQuery(session).List();
        }
    }

    /// <summary>An HQL query whose rows are returned as an array of returnType.</summary>
    public class SimpleQuery : HqlBasedQuery
    {
        private readonly Type returnType;

        public SimpleQuery(Type returnType, string hql, params object[] positionalParameters)
            : base(returnType, hql, positionalParameters)
        {
            this.returnType = returnType;
        }

        public override object Execute(ISession session)
        {
            return ActiveRecordBase.BuildArray(returnType, CreateQuery(session).List());
        }
    }

    /// <summary>An HQL query whose rows are returned as T[] (rows must be of type T).</summary>
    public class SimpleQuery<T> : HqlBasedQuery
    {
        public SimpleQuery(string hql, params object[] positionalParameters)
            : this(typeof(T), hql, positionalParameters)
        {
        }

        public SimpleQuery(Type targetType, string hql, params object[] positionalParameters)
            : base(targetType, hql, positionalParameters)
        {
        }

        public override object Execute(ISession session)
        {
            return ActiveRecordBase.BuildArray(typeof(T), CreateQuery(session).List());
        }

        public T[] Execute()
        {
            return (T[])ActiveRecordBase.ExecuteQuery(this);
        }
    }
}
