// Stand-in replacement for Castle ActiveRecord, written from the callers in NorviDor.DatabaseModels:
// the holder of the one NHibernate session factory, handing out the current scope's session or a
// fresh one.
namespace Castle.ActiveRecord.Framework
{
    using System;
    using NHibernate;

    /// <summary>Hands out sessions of the single session factory, whatever type they are asked for.</summary>
    public interface ISessionFactoryHolder
    {
        /// <summary>The session factory built by ActiveRecordStarter.Initialize (one for every type).</summary>
        ISessionFactory GetSessionFactory(Type type);

        /// <summary>Inside a SessionScope the scope's session, else a new session.</summary>
        ISession CreateSession(Type type);

        /// <summary>Outside a scope flushes and closes the session; inside a scope does nothing.</summary>
        void ReleaseSession(ISession session);

        /// <summary>Inside a scope marks it failed (it rolls back); outside clears the session.</summary>
        void FailSession(ISession session);
    }

    internal class SessionFactoryHolder : ISessionFactoryHolder
    {
        private readonly ISessionFactory sessionFactory;

        // The newest session opened outside a scope on this thread. NHibernate's LINQ provider holds
        // its session only weakly, so a query built on a session nobody else holds could lose it to
        // the garbage collector before it runs.
        [ThreadStatic]
        private static ISession lastOutsideScope;

        public SessionFactoryHolder(ISessionFactory sessionFactory)
        {
            this.sessionFactory = sessionFactory;
        }

        public ISessionFactory GetSessionFactory(Type type)
        {
            return sessionFactory;
        }

        public ISession CreateSession(Type type)
        {
            SessionScope scope = SessionScope.Current;
            if (scope != null)
                return scope.GetSession(sessionFactory);
            return lastOutsideScope = sessionFactory.OpenSession();
        }

        public void ReleaseSession(ISession session)
        {
            SessionScope scope = SessionScope.Current;
            if (scope != null && scope.Owns(session))
                return;
            try
            {
                session.Flush();
            }
            finally
            {
                session.Dispose();
            }
        }

        public void FailSession(ISession session)
        {
            SessionScope scope = SessionScope.Current;
            if (scope != null && scope.Owns(session))
                scope.Fail();
            else
                session.Clear();
        }
    }
}
