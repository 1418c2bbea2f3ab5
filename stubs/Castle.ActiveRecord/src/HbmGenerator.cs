// Stand-in replacement for Castle ActiveRecord, written from the callers in NorviDor.DatabaseModels:
// turns the mapping attributes of a class into an NHibernate hbm XML document. Defaults: classes and
// collections not lazy, tables and columns named after classes and properties, collections as bags,
// DateTime without milliseconds.
namespace Castle.ActiveRecord
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;

    internal static class HbmGenerator
    {
        private static readonly XNamespace Ns = "urn:nhibernate-mapping-2.2";

        // The largest length the dialects map to a clob column (nvarchar(max), text).
        private const int MaxLength = 1073741823;

        public static string Generate(Type type, Type[] mappedTypes)
        {
            ActiveRecordAttribute ar = (ActiveRecordAttribute)type.GetCustomAttributes(typeof(ActiveRecordAttribute), false)[0];
            XElement cls = new XElement(Ns + "class",
                new XAttribute("name", TypeName(type)),
                new XAttribute("table", ar.Table ?? type.Name),
                new XAttribute("lazy", "false"));

            List<PropertyInfo> properties = MappedProperties(type);

            foreach (PropertyInfo p in properties)
            {
                PrimaryKeyAttribute pk = Attr<PrimaryKeyAttribute>(p);
                if (pk == null)
                    continue;
                XElement id = new XElement(Ns + "id",
                    new XAttribute("name", p.Name),
                    new XAttribute("column", pk.Column ?? p.Name));
                if (pk.ColumnType != null)
                    id.Add(new XAttribute("type", pk.ColumnType));
                id.Add(new XElement(Ns + "generator", new XAttribute("class", Generator(pk.Generator))));
                cls.Add(id);
            }

            foreach (PropertyInfo p in properties)
            {
                VersionAttribute version = Attr<VersionAttribute>(p);
                if (version == null)
                    continue;
                cls.Add(new XElement(Ns + "version",
                    new XAttribute("name", p.Name),
                    new XAttribute("column", version.Column ?? p.Name),
                    new XAttribute("type", "Int64")));
            }

            foreach (PropertyInfo p in properties)
            {
                PropertyAttribute prop = Attr<PropertyAttribute>(p);
                if (prop == null)
                    continue;
                XElement e = new XElement(Ns + "property",
                    new XAttribute("name", p.Name),
                    new XAttribute("column", prop.Column ?? p.Name));
                string columnType = PropertyType(prop.ColumnType, p.PropertyType);
                if (columnType != null)
                    e.Add(new XAttribute("type", columnType));
                if (prop.Length > 0)
                    e.Add(new XAttribute("length", Math.Min(prop.Length, MaxLength)));
                if (!prop.Insert)
                    e.Add(new XAttribute("insert", "false"));
                if (!prop.Update)
                    e.Add(new XAttribute("update", "false"));
                cls.Add(e);
            }

            foreach (PropertyInfo p in properties)
            {
                BelongsToAttribute belongsTo = Attr<BelongsToAttribute>(p);
                if (belongsTo == null)
                    continue;
                XElement e = new XElement(Ns + "many-to-one",
                    new XAttribute("name", p.Name),
                    new XAttribute("class", TypeName(p.PropertyType)),
                    new XAttribute("column", belongsTo.Column ?? p.Name));
                if (belongsTo.NotFoundBehaviour == NotFoundBehaviour.Ignore)
                    e.Add(new XAttribute("not-found", "ignore"));
                cls.Add(e);
            }

            foreach (PropertyInfo p in properties)
            {
                HasManyAttribute hasMany = Attr<HasManyAttribute>(p);
                if (hasMany != null)
                {
                    XElement bag = Bag(p, hasMany.Lazy);
                    if (hasMany.Inverse)
                        bag.Add(new XAttribute("inverse", "true"));
                    if (hasMany.Cascade == ManyRelationCascadeEnum.SaveUpdate)
                        bag.Add(new XAttribute("cascade", "save-update"));
                    else if (hasMany.Cascade == ManyRelationCascadeEnum.AllDeleteOrphan)
                        bag.Add(new XAttribute("cascade", "all-delete-orphan"));
                    bag.Add(new XElement(Ns + "key", new XAttribute("column", hasMany.ColumnKey ?? InferKey(type, hasMany.MapType, p))));
                    bag.Add(new XElement(Ns + "one-to-many", new XAttribute("class", TypeName(hasMany.MapType))));
                    cls.Add(bag);
                }

                HasAndBelongsToManyAttribute habtm = Attr<HasAndBelongsToManyAttribute>(p);
                if (habtm != null)
                {
                    XElement bag = Bag(p, false);
                    bag.Add(new XAttribute("table", habtm.Table));
                    bag.Add(new XElement(Ns + "key", new XAttribute("column", habtm.ColumnKey)));
                    bag.Add(new XElement(Ns + "many-to-many",
                        new XAttribute("class", TypeName(habtm.MapType)),
                        new XAttribute("column", habtm.ColumnRef)));
                    cls.Add(bag);
                }
            }

            XElement mapping = new XElement(Ns + "hibernate-mapping",
                new XAttribute("default-lazy", "false"),
                cls);
            return new XDocument(mapping).ToString();
        }

        private static XElement Bag(PropertyInfo p, bool lazy)
        {
            XElement bag = new XElement(Ns + "bag",
                new XAttribute("name", p.Name),
                new XAttribute("lazy", lazy ? "true" : "false"));
            if (!p.PropertyType.IsGenericType)
                bag.Add(new XAttribute("collection-type", TypeName(typeof(ListCollectionType))));
            return bag;
        }

        /// <summary>The column of the child's BelongsTo that refers to the parent class.</summary>
        private static string InferKey(Type parent, Type child, PropertyInfo collection)
        {
            foreach (PropertyInfo p in MappedProperties(child))
            {
                BelongsToAttribute belongsTo = Attr<BelongsToAttribute>(p);
                if (belongsTo != null && p.PropertyType.IsAssignableFrom(parent))
                    return belongsTo.Column ?? p.Name;
            }
            throw new ActiveRecordException(string.Format(
                "{0}.{1}: HasMany names no ColumnKey and {2} has no BelongsTo of {0}", parent.Name, collection.Name, child.Name));
        }

        private static string Generator(PrimaryKeyType generator)
        {
            switch (generator)
            {
                // Native becomes NHibernate's identity generator in this stub, which suits only
                // identity-column dialects; Castle ActiveRecord maps PrimaryKeyType.Native to
                // NHibernate's native generator, which picks identity, sequence or hilo according
                // to the dialect.
                case PrimaryKeyType.Native:
                    return "identity";
                case PrimaryKeyType.HiLo:
                    return "hilo";
                default:
                    return "assigned";
            }
        }

        private static string PropertyType(string columnType, Type propertyType)
        {
            if (columnType == "DateTime")
                return "DateTimeNoMs";
            if (columnType != null)
                return columnType;
            if (propertyType == typeof(DateTime) || propertyType == typeof(DateTime?))
                return "DateTimeNoMs";
            return null;
        }

        /// <summary>Mapped properties, most derived first, up to the ActiveRecord base classes.</summary>
        private static List<PropertyInfo> MappedProperties(Type type)
        {
            List<PropertyInfo> result = new List<PropertyInfo>();
            HashSet<string> seen = new HashSet<string>();
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(HbmGenerator).Assembly; t = t.BaseType)
            {
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (seen.Add(p.Name))
                        result.Add(p);
                }
            }
            return result;
        }

        private static T Attr<T>(PropertyInfo p) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(p, typeof(T), true);
        }

        private static string TypeName(Type type)
        {
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }
    }
}
