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
        private readonly Func<T> load;

        protected CacheItem(object id, Func<T> load)
        {
            Key = typeof(T).Name + "#" + id;
            this.load = load;
        }

        public string Key { get; private set; }

        internal T Load()
        {
            return load();
        }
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
        public DrugCacheItem(string code) : base(code, () => Drug.FindByCode2(code)) { }
    }

    public class FoilCacheItem : CacheItem<Foil>
    {
        public FoilCacheItem(int id) : base(id, () => Foil.FindById(id)) { }
    }

    public class PatientCacheItem : CacheItem<Patient>
    {
        public PatientCacheItem(int id) : base(id, () => Patient.FindById(id)) { }
    }

    public class PrescriptionCacheItem : CacheItem<Prescription>
    {
        public PrescriptionCacheItem(int id) : base(id, () => Prescription.FindById(id)) { }
    }

    public class UserCacheItem : CacheItem<User>
    {
        public UserCacheItem(int id) : base(id, () => User.FindByUserID(id)) { }
    }
}
