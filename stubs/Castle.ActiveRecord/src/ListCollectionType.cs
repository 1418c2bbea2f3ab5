// Stand-in replacement for Castle ActiveRecord, written from the callers in NorviDor.DatabaseModels:
// lets NHibernate keep a bag in a non-generic IList property (the models fill such properties with an
// ArrayList), which NHibernate's own bag type only takes as IList<T>.
namespace Castle.ActiveRecord
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using NHibernate.Collection;
    using NHibernate.Collection.Generic;
    using NHibernate.Engine;
    using NHibernate.Persister.Collection;
    using NHibernate.UserTypes;

    internal class ListCollectionType : IUserCollectionType
    {
        public IPersistentCollection Instantiate(ISessionImplementor session, ICollectionPersister persister)
        {
            return new PersistentGenericBag<object>(session);
        }

        public IPersistentCollection Wrap(ISessionImplementor session, object collection)
        {
            return new PersistentGenericBag<object>(session, ((IEnumerable)collection).Cast<object>().ToList());
        }

        public IEnumerable GetElements(object collection)
        {
            return (IEnumerable)collection;
        }

        public bool Contains(object collection, object entity)
        {
            return ((IList)collection).Contains(entity);
        }

        public object IndexOf(object collection, object entity)
        {
            return ((IList)collection).IndexOf(entity);
        }

        public object ReplaceElements(object original, object target, ICollectionPersister persister, object owner, IDictionary copyCache, ISessionImplementor session)
        {
            // As NHibernate's own collections do on a merge: the target takes each element's merged copy.
            List<object> elements = ((IEnumerable)original).Cast<object>()
                .Select(element => persister.ElementType.Replace(element, null, session, owner, copyCache)).ToList();
            IList result = (IList)target;
            result.Clear();
            foreach (object element in elements)
                result.Add(element);
            return result;
        }

        public object Instantiate(int anticipatedSize)
        {
            // The bag keeps its elements in what this returns, as an IList<object>.
            return anticipatedSize > 0 ? new List<object>(anticipatedSize) : new List<object>();
        }
    }
}
