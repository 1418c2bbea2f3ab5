// Stand-in replacement for Castle ActiveRecord, written from the callers in NorviDor.DatabaseModels:
// LINQ access to the entities through NHibernate's LINQ provider.
namespace Castle.ActiveRecord.Framework
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using NHibernate;
    using NHibernate.Linq;

    [Serializable]
    public abstract class ActiveRecordLinqBase<T> : ActiveRecordBase<T> where T : class
    {
        /// <summary>
        /// A query over T: inside a scope in the scope's session; outside a scope each run of the
        /// query gets its own session, closed once the results are read (as the finders do).
        /// </summary>
        public static IOrderedQueryable<T> Queryable
        {
            get
            {
                if (SessionScope.Current != null)
                    return (IOrderedQueryable<T>)ActiveRecordMediator.GetSessionFactoryHolder().CreateSession(typeof(T)).Query<T>();
                return new SessionPerQueryable<T>();
            }
        }
    }

    public static class ActiveRecordLinq
    {
        public static IOrderedQueryable<T> AsQueryable<T>() where T : class
        {
            return ActiveRecordLinqBase<T>.Queryable;
        }
    }

    /// <summary>
    /// The root of a query built outside a scope. Running it opens a session, runs the same
    /// expression over that session's NHibernate query and closes the session again.
    /// </summary>
    internal class SessionPerQueryable<T> : IOrderedQueryable<T>, IQueryProvider
    {
        private readonly Type rootType;
        private readonly Func<ISession, IQueryable> rootQuery;
        private readonly ConstantExpression root;

        public SessionPerQueryable()
        {
            rootType = typeof(T);
            rootQuery = session => session.Query<T>();
            root = Expression.Constant(this);
            Expression = root;
        }

        private SessionPerQueryable(Type rootType, Func<ISession, IQueryable> rootQuery, ConstantExpression root, Expression expression)
        {
            this.rootType = rootType;
            this.rootQuery = rootQuery;
            this.root = root;
            Expression = expression;
        }

        public Expression Expression { get; private set; }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public IQueryProvider Provider
        {
            get { return this; }
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            return new SessionPerQueryable<TElement>(rootType, rootQuery, root, expression);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            Type elementType = expression.Type.GetGenericArguments().Last();
            return (IQueryable)Activator.CreateInstance(
                typeof(SessionPerQueryable<>).MakeGenericType(elementType),
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null,
                new object[] { rootType, rootQuery, root, expression }, null);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            return (TResult)Run(expression, false);
        }

        public object Execute(Expression expression)
        {
            return Run(expression, false);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)Run(Expression, true)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private object Run(Expression expression, bool sequence)
        {
            return ActiveRecordBase.Execute(rootType, "Queryable", delegate(ISession session, object instance)
            {
                IQueryable nhRoot = rootQuery(session);
                Expression rewritten = new RootReplacer(root, nhRoot.Expression).Visit(expression);
                if (sequence)
                    return nhRoot.Provider.CreateQuery<T>(rewritten).ToList();
                return nhRoot.Provider.Execute(rewritten);
            }, null);
        }

        private class RootReplacer : ExpressionVisitor
        {
            private readonly ConstantExpression from;
            private readonly Expression to;

            public RootReplacer(ConstantExpression from, Expression to)
            {
                this.from = from;
                this.to = to;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                return node == from ? to : base.VisitConstant(node);
            }
        }
    }
}
