using System;
using System.Collections.Concurrent;

namespace NorviDor.DatabaseModels.Caching
{
    /// <summary>
    /// A key in the in-memory cache of the entities of type T, and how to load the entity on a
    /// miss.
    /// </summary>
    public abstract class CacheItem<T> where T : class
    {
        protected CacheItem(object id)
        {
            Key = typeof(T).Name + "#" + id;
        }

        public string Key { get; private set; }

        internal abstract T Load();
    }

    /// <summary>
    /// In-memory cache of entities read often. GetItem loads from the database on a miss (a
    /// missing row is not cached); SmartSave puts the saved entity in with UpdateCache.
    /// </summary>
    public static class CacheManager
    {
        private static readonly ConcurrentDictionary<string, object> items = new ConcurrentDictionary<string, object>();

        public static T GetItem<T>(CacheItem<T> item) where T : class
        {
            object cached;
            if (items.TryGetValue(item.Key, out cached))
                return (T)cached;
            T value = item.Load();
            if (value != null)
                items[item.Key] = value;
            return value;
        }

        public static void UpdateCache<T>(CacheItem<T> item, T value) where T : class
        {
            items[item.Key] = value;
        }
    }

    public class DrugCacheItem : CacheItem<Drug>
    {
        private readonly string code;

        public DrugCacheItem(string code) : base(code)
        {
            this.code = code;
        }

        internal override Drug Load()
        {
            return Drug.FindByCode2(code);
        }
    }

    public class FoilCacheItem : CacheItem<Foil>
    {
        private readonly int id;

        public FoilCacheItem(int id) : base(id)
        {
            this.id = id;
        }

        internal override Foil Load()
        {
            return Foil.FindById(id);
        }
    }

    public class PatientCacheItem : CacheItem<Patient>
    {
        private readonly int id;

        public PatientCacheItem(int id) : base(id)
        {
            this.id = id;
        }

        internal override Patient Load()
        {
            return Patient.FindById(id);
        }
    }

    public class PrescriptionCacheItem : CacheItem<Prescription>
    {
        private readonly int id;

        public PrescriptionCacheItem(int id) : base(id)
        {
            this.id = id;
        }

        internal override Prescription Load()
        {
            return Prescription.FindById(id);
        }
    }

    public class UserCacheItem : CacheItem<User>
    {
        private readonly int id;

        public UserCacheItem(int id) : base(id)
        {
            this.id = id;
        }

        internal override User Load()
        {
            return User.FindByUserID(id);
        }
    }
}
