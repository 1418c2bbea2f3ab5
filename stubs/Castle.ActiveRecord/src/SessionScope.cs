// Stand-in replacement for Castle ActiveRecord, written from the callers in NorviDor.DatabaseModels:
// SessionScope and TransactionScope, one NHibernate session (and transaction) per thread while a scope
// is open. Scopes opened inside another scope share the outermost scope's session.
namespace Castle.ActiveRecord
{
    using System;
    using NHibernate;

    /// <summary>When a scope's session writes its changes.</summary>
    public enum FlushAction
    {
        /// <summary>Flush when needed and when the scope closes.</summary>
        Auto,
        /// <summary>Never flush: a read-only scope.</summary>
        Never
    }

    public class SessionScope : IDisposable
    {
        [ThreadStatic]
        private static SessionScope current;

        private readonly SessionScope parent;
        private readonly FlushAction flushAction;
        private ISession session;
        private ITransaction transaction;
        private bool failed;
        private bool disposed;

        public SessionScope() : this(FlushAction.Auto)
        {
        }

        public SessionScope(FlushAction flushAction)
        {
            this.flushAction = flushAction;
            parent = current;
            current = this;
        }

        /// <summary>The innermost open scope of this thread, or null.</summary>
        internal static SessionScope Current
        {
            get { return current; }
        }

        private SessionScope Root
        {
            get { return parent == null ? this : parent.Root; }
        }

        /// <summary>The scope's session, opened on first use (with a transaction unless FlushAction.Never).</summary>
        internal ISession GetSession(ISessionFactory sessionFactory)
        {
            SessionScope root = Root;
            if (root.session == null)
            {
                root.session = sessionFactory.OpenSession();
                if (root.flushAction == FlushAction.Never)
                {
                    root.session.FlushMode = FlushMode.Manual;
                }
                else
                {
                    root.session.FlushMode = FlushMode.Auto;
                    root.transaction = root.session.BeginTransaction();
                }
            }
            return root.session;
        }

        internal bool Owns(ISession candidate)
        {
            return candidate != null && ReferenceEquals(Root.session, candidate);
        }

        /// <summary>Marks the scope failed, so it rolls back instead of committing.</summary>
        internal void Fail()
        {
            Root.failed = true;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            current = parent;
            if (parent != null || session == null)
                return;

            try
            {
                if (!failed && flushAction != FlushAction.Never)
                {
                    session.Flush();
                    transaction.Commit();
                }
                else if (transaction != null)
                {
                    transaction.Rollback();
                }
            }
            catch
            {
                if (transaction != null && transaction.IsActive)
                    transaction.Rollback();
                throw;
            }
            finally
            {
                session.Dispose();
                session = null;
                transaction = null;
            }
        }
    }

    /// <summary>
    /// A scope whose work commits when it closes, unless VoteRollBack was called (or a call failed).
    /// </summary>
    public class TransactionScope : SessionScope
    {
        public TransactionScope() : base(FlushAction.Auto)
        {
        }

        /// <summary>Votes to commit; a rollback voted earlier still wins.</summary>
        public void VoteCommit()
        {
        }

        public void VoteRollBack()
        {
            Fail();
        }
    }
}
